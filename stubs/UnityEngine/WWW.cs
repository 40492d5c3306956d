// Stand-in for the Unity engine: WWW and WWWForm, over real HTTP (HttpClient). A coroutine that yields a WWW
// resumes when it is done. Setting: WWW_REDIRECT (below).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWWForm
	{
		List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }

		public byte[] data
		{
			get
			{
				List<string> pairs = new List<string>();
				foreach (KeyValuePair<string, string> f in fields)
					pairs.Add(WWW.EscapeURL(f.Key) + "=" + WWW.EscapeURL(f.Value));
				return Encoding.UTF8.GetBytes(string.Join("&", pairs));
			}
		}
	}

	public class WWW : IDisposable
	{
		static readonly HttpClient client = new HttpClient(new HttpClientHandler { AutomaticDecompression = DecompressionMethods.All });
		readonly Task task;
		byte[] _bytes;
		string _error;

		public string url { get; private set; }

		public WWW(string url) : this(url, null, null) {}
		public WWW(string url, WWWForm form) : this(url, form.data, new Hashtable { { "Content-Type", "application/x-www-form-urlencoded" } }) {}

		public WWW(string url, byte[] postData, Hashtable headers)
		{
			this.url = url;
			HttpRequestMessage request;
			try
			{
				request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, Redirect(url));
			}
			catch (Exception e)
			{
				_error = e.Message;
				task = Task.CompletedTask;
				return;
			}
			// one connection a request, as a WWW: none is kept open to a server that may have gone since
			request.Headers.ConnectionClose = true;
			if (postData != null)
				request.Content = new ByteArrayContent(postData);
			if (headers != null)
				foreach (DictionaryEntry h in headers)
					if (!request.Headers.TryAddWithoutValidation((string)h.Key, (string)h.Value) && request.Content != null)
						request.Content.Headers.TryAddWithoutValidation((string)h.Key, (string)h.Value);
			task = Send(request);
		}

		async Task Send(HttpRequestMessage request)
		{
			try
			{
				using (HttpResponseMessage response = await client.SendAsync(request))
				{
					_bytes = await response.Content.ReadAsByteArrayAsync();
					if (!response.IsSuccessStatusCode)
						_error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				_error = e.InnerException != null ? e.InnerException.Message : e.Message;
			}
		}

		// Setting WWW_REDIRECT, "from=to,from=to": a URL that starts with a "from" goes to its "to" instead (the rest
		// kept), so that the outside addresses the game names reach a stand-in on this machine.
		static string Redirect(string url)
		{
			foreach (string rule in (Environment.GetEnvironmentVariable("WWW_REDIRECT") ?? string.Empty).Split(','))
			{
				int eq = rule.IndexOf('=');
				if (eq > 0 && url.StartsWith(rule.Substring(0, eq), StringComparison.OrdinalIgnoreCase))
					return rule.Substring(eq + 1) + url.Substring(eq);
			}
			return url;
		}

		public bool isDone { get { return task.IsCompleted; } }
		public string error { get { task.Wait(); return _error; } }
		public byte[] bytes { get { task.Wait(); return _bytes ?? new byte[0]; } }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }

		public Texture2D texture
		{
			get
			{
				Texture2D t = new Texture2D(8, 8);
				t.LoadImage(bytes);
				return t;
			}
		}

		public static string EscapeURL(string s) { return Uri.EscapeDataString(s ?? string.Empty).Replace("%20", "+"); }
		public void Dispose() {}
	}
}
