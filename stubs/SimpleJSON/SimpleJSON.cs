// Stand-in for the SimpleJSON library the game used, written from the game's calls; parsing is handed to System.Text.Json.
using System.Collections.Generic;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace SimpleJSON
{
	public static class JSON
	{
		static readonly JsonDocumentOptions options = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };

		public static JSONNode Parse(string aJSON)
		{
			using (var doc = JsonDocument.Parse(aJSON, options)) return From(doc.RootElement);
		}

		static JSONNode From(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					var c = new JSONClass();
					foreach (var p in e.EnumerateObject()) c.Add(p.Name, From(p.Value));
					return c;
				case JsonValueKind.Array:
					var a = new JSONArray();
					foreach (var v in e.EnumerateArray()) a.items.Add(From(v));
					return a;
				case JsonValueKind.String: return new JSONNode(e.GetString(), false);
				case JsonValueKind.Null: return JSONNode.Null;
				default: return new JSONNode(e.GetRawText(), true);
			}
		}
	}

	// A plain JSONNode is a leaf: its value text (a number or bool keeps its JSON text, e.g. "52", "true").
	// A null value stands for JSON null and for any missing key or index; it compares equal to null.
	public class JSONNode
	{
		internal static readonly JSONNode Null = new JSONNode(null, true);
		readonly string value;
		readonly bool literal;

		internal JSONNode(string value, bool literal) { this.value = value; this.literal = literal; }
		internal JSONNode() { }

		bool IsNull => value == null && !(this is JSONClass) && !(this is JSONArray);

		public virtual JSONNode this[string aKey] => Null;
		public virtual JSONNode this[int aIndex] => Null;
		public JSONArray AsArray => this as JSONArray;

		public static implicit operator JSONNode(string s) => s == null ? Null : new JSONNode(s, false);
		public static implicit operator string(JSONNode d) => d?.value;

		public static bool operator ==(JSONNode a, object b)
		{
			if (b is null || (b is JSONNode nb && nb.IsNull)) return a is null || a.IsNull;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(JSONNode a, object b) => !(a == b);
		public override bool Equals(object obj) => this == obj;
		public override int GetHashCode() => IsNull ? 0 : base.GetHashCode();

		// A leaf prints as its text in double quotes (callers strip them with Substring(1, Length - 2)).
		public override string ToString() => IsNull ? "null" : "\"" + value + "\"";

		/// <summary>
		/// Numbers and bools are written bare here. SimpleJSON's JSONClass writes every leaf as a
		/// quoted string.
		/// </summary>
		internal virtual void Write(StringBuilder sb)
		{
			if (IsNull) sb.Append("null");
			else if (literal) sb.Append(value);
			else WriteString(sb, value);
		}

		internal static void WriteString(StringBuilder sb, string s) => sb.Append('"').Append(JsonEncodedText.Encode(s, JavaScriptEncoder.UnsafeRelaxedJsonEscaping).Value).Append('"');

		internal static void WriteChild(StringBuilder sb, JSONNode n)
		{
			if (n is null) sb.Append("null"); else n.Write(sb);
		}
	}

	public class JSONArray : JSONNode
	{
		internal readonly List<JSONNode> items = new List<JSONNode>();

		public int Count => items.Count;
		public override JSONNode this[int aIndex] => aIndex >= 0 && aIndex < items.Count ? items[aIndex] : Null;

		public override string ToString() { var sb = new StringBuilder(); Write(sb); return sb.ToString(); }

		internal override void Write(StringBuilder sb)
		{
			sb.Append('[');
			for (int i = 0; i < items.Count; i++) { if (i > 0) sb.Append(','); WriteChild(sb, items[i]); }
			sb.Append(']');
		}
	}

	public class JSONClass : JSONNode
	{
		readonly List<string> keys = new List<string>();
		readonly Dictionary<string, JSONNode> values = new Dictionary<string, JSONNode>();

		public JSONClass() { }

		/// <summary>
		/// A missing key gives the shared Null node in this stub, unlike SimpleJSON, whose
		/// JSONClass returns a lazy node that also equals null and adds itself under that key when
		/// a value is assigned into it. This indexer takes no assignment.
		/// </summary>
		public override JSONNode this[string aKey] => aKey != null && values.TryGetValue(aKey, out var n) ? n : Null;

		public void Add(string aKey, JSONNode aItem)
		{
			if (!values.ContainsKey(aKey)) keys.Add(aKey);
			values[aKey] = aItem;
		}

		public override string ToString() { var sb = new StringBuilder(); Write(sb); return sb.ToString(); }

		internal override void Write(StringBuilder sb)
		{
			sb.Append('{');
			for (int i = 0; i < keys.Count; i++)
			{
				if (i > 0) sb.Append(',');
				WriteString(sb, keys[i]);
				sb.Append(':');
				WriteChild(sb, values[keys[i]]);
			}
			sb.Append('}');
		}
	}
}
