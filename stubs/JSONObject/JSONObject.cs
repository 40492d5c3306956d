// Stand-in for the JSONObject library the game used, written from the game's calls; parsing is handed to System.Text.Json.
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

public class JSONObject
{
	public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

	public Type type = Type.NULL;
	public List<JSONObject> list;
	public List<string> keys;
	public string str;
	public float n;
	public bool b;

	static readonly JsonDocumentOptions options = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };

	public JSONObject(Type t)
	{
		type = t;
		if (t == Type.ARRAY || t == Type.OBJECT) list = new List<JSONObject>();
		if (t == Type.OBJECT) keys = new List<string>();
	}

	public JSONObject(string json)
	{
		using (var doc = JsonDocument.Parse(json, options)) Fill(doc.RootElement);
	}

	JSONObject(JsonElement e) { Fill(e); }

	void Fill(JsonElement e)
	{
		switch (e.ValueKind)
		{
			case JsonValueKind.Object:
				type = Type.OBJECT; list = new List<JSONObject>(); keys = new List<string>();
				foreach (var p in e.EnumerateObject()) { keys.Add(p.Name); list.Add(new JSONObject(p.Value)); }
				break;
			case JsonValueKind.Array:
				type = Type.ARRAY; list = new List<JSONObject>();
				foreach (var v in e.EnumerateArray()) list.Add(new JSONObject(v));
				break;
			case JsonValueKind.String: type = Type.STRING; str = e.GetString(); break;
			case JsonValueKind.Number: type = Type.NUMBER; n = e.GetSingle(); break;
			case JsonValueKind.True: type = Type.BOOL; b = true; break;
			case JsonValueKind.False: type = Type.BOOL; b = false; break;
			default: type = Type.NULL; break;
		}
	}

	public JSONObject this[string name]
	{
		get
		{
			int i = keys == null ? -1 : keys.IndexOf(name);
			return i < 0 ? null : list[i];
		}
	}

	public bool HasField(string name) => keys != null && keys.Contains(name);

	public void Add(JSONObject obj)
	{
		if (list == null) { type = Type.ARRAY; list = new List<JSONObject>(); }
		list.Add(obj);
	}

	public void AddField(string name, int val) => AddField(name, new JSONObject(Type.NUMBER) { n = val });
	public void AddField(string name, string val) => AddField(name, val == null ? new JSONObject(Type.NULL) : new JSONObject(Type.STRING) { str = val });

	public void AddField(string name, JSONObject obj)
	{
		if (keys == null) { type = Type.OBJECT; list = new List<JSONObject>(); keys = new List<string>(); }
		keys.Add(name);
		list.Add(obj);
	}

	public string print() { var sb = new StringBuilder(); Write(sb); return sb.ToString(); }

	void Write(StringBuilder sb)
	{
		switch (type)
		{
			case Type.STRING: WriteString(sb, str); break;
			case Type.NUMBER: sb.Append(float.IsFinite(n) ? n.ToString("R", CultureInfo.InvariantCulture) : "null"); break;
			case Type.BOOL: sb.Append(b ? "true" : "false"); break;
			case Type.OBJECT:
				sb.Append('{');
				for (int i = 0; i < list.Count; i++)
				{
					if (i > 0) sb.Append(',');
					WriteString(sb, keys[i]);
					sb.Append(':');
					WriteChild(sb, list[i]);
				}
				sb.Append('}');
				break;
			case Type.ARRAY:
				sb.Append('[');
				for (int i = 0; i < list.Count; i++) { if (i > 0) sb.Append(','); WriteChild(sb, list[i]); }
				sb.Append(']');
				break;
			default: sb.Append("null"); break;
		}
	}

	static void WriteChild(StringBuilder sb, JSONObject o)
	{
		if (o == null) sb.Append("null"); else o.Write(sb);
	}

	static void WriteString(StringBuilder sb, string s) => sb.Append('"').Append(JsonEncodedText.Encode(s ?? "", JavaScriptEncoder.UnsafeRelaxedJsonEscaping).Value).Append('"');
}
