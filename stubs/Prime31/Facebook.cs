// Stand-in for Prime31's Facebook graph client and helpers: graph requests answered for the local player of FacebookAndroid.
// Answers are what Facebook's JSON parses to (Dictionary<string, object>, List<object>, strings):
// "me" → {id, name, first_name[, last_name]}; "me/friends", "me/invitable_friends" → {data: [{id, name, picture: {data: {url}}}]}
// from the settings (a friend must not be in both: the game adds both lists to one dictionary); "me/apprequests" →
// {data: [{id, from, to, data}]} of the requests received; "{id}" with parameter method=delete → {success: true} and the
// request is forgotten (an unknown id is an error); any other path → {data: []}.
// An API version ("/v2.0/") and a query string are allowed in the path. Without a session the answer is an error.
// The requests that FacebookAndroid's dialog sends are kept where their recipient's run reads them: a file each in the
// folder of the setting FACEBOOK_REQUESTS_PATH ("facebook-requests" in the temporary folder when unset, so the Player
// runs of one machine share it).
// Test hook, for tests only: Facebook.ReceiveAppRequest(...) makes a friend's request (a gift) arrive for the local player.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Prime31
{
	public enum HTTPVerb { GET, POST }

	public class P31Error
	{
		public string message { get; private set; }
		internal P31Error(string message) { this.message = message; }
		public override string ToString() { return message; }
	}

	// Prime31's demo base class; the game uses only what MonoBehaviour has.
	public class MonoBehaviourGUI : MonoBehaviour {}

	public class Facebook
	{
		static Facebook _instance;

		public static Facebook instance { get { return _instance ?? (_instance = new Facebook()); } }

		// For tests only: the player fromId (fromName) sent the local player a request carrying data (the request's data
		// string, for a gift {"data":{"gift":"life","qty":"1"}}). me/apprequests lists it until it is deleted. Returns its id.
		public static string ReceiveAppRequest(string fromId, string fromName, string data)
		{
			return Send(FacebookAndroid.NextId(), fromId, fromName, FacebookAndroid.Setting("FACEBOOK_USER_ID", "100001"), data);
		}

		static string Store
		{
			get
			{
				string folder = FacebookAndroid.Setting("FACEBOOK_REQUESTS_PATH", Path.Combine(Path.GetTempPath(), "facebook-requests"));
				Directory.CreateDirectory(folder);
				return folder;
			}
		}

		// A request to one recipient, kept as [id, from id, from name, to id, data]; its id is the request's and the recipient's.
		internal static string Send(string request, string fromId, string fromName, string toId, string data)
		{
			string id = request + "_" + toId;
			File.WriteAllText(Path.Combine(Store, id), JsonSerializer.Serialize(new[] { id, fromId, fromName, toId, data }));
			return id;
		}

		// the local player's requests, the oldest first
		static List<string[]> Received()
		{
			List<string[]> received = new List<string[]>();
			foreach (string file in Directory.GetFiles(Store))
			{
				string[] r = JsonSerializer.Deserialize<string[]>(File.ReadAllText(file));
				if (r[3] == FacebookAndroid.userId)
					received.Add(r);
			}
			received.Sort((x, y) => string.CompareOrdinal(x[0], y[0]));
			return received;
		}

		public void graphRequest(string graphPath, HTTPVerb httpMethod, Action<string, object> completionHandler)
		{
			graphRequest(graphPath, httpMethod, null, completionHandler);
		}

		public void graphRequest(string graphPath, HTTPVerb httpMethod, Dictionary<string, object> parameters, Action<string, object> completionHandler)
		{
			string error = null;
			object result = null;
			if (!FacebookAndroid.sessionOpen)
				error = "An active access token must be used to query information about the current user.";
			else
				result = Answer(graphPath ?? "", httpMethod, parameters, out error);
			if (completionHandler == null)
				return;
			try { completionHandler(error, result); }
			catch (Exception e) { Debug.LogException(e); }
		}

		static object Answer(string path, HTTPVerb verb, Dictionary<string, object> parameters, out string error)
		{
			error = null;
			Dictionary<string, string> args = new Dictionary<string, string>();
			int q = path.IndexOf('?');
			if (q >= 0)
			{
				foreach (string pair in path.Substring(q + 1).Split('&'))
				{
					int eq = pair.IndexOf('=');
					if (eq > 0)
						args[Uri.UnescapeDataString(pair.Substring(0, eq))] = Uri.UnescapeDataString(pair.Substring(eq + 1));
				}
				path = path.Substring(0, q);
			}
			if (parameters != null)
				foreach (KeyValuePair<string, object> p in parameters)
					args[p.Key] = p.Value == null ? "" : p.Value.ToString();
			path = Regex.Replace(path.Trim('/'), @"^v\d+(\.\d+)?(/|$)", "");
			string method;
			if (!args.TryGetValue("method", out method))
				method = verb.ToString();
			method = method.ToLowerInvariant();

			if (method == "delete")
			{
				if (Received().Exists(r => r[0] == path))
				{
					File.Delete(Path.Combine(Store, path));
					return new Dictionary<string, object> { { "success", true } };
				}
				error = "(#803) Some of the aliases you requested do not exist: " + path;
				return null;
			}
			if (path == "me")
			{
				string name = FacebookAndroid.name;
				Dictionary<string, object> me = new Dictionary<string, object> { { "id", FacebookAndroid.userId }, { "name", name } };
				int space = name.IndexOf(' ');
				me["first_name"] = space < 0 ? name : name.Substring(0, space);
				if (space >= 0)
					me["last_name"] = name.Substring(space + 1).Trim();
				return me;
			}
			List<object> data = new List<object>();
			if (path == "me/friends" || path == "me/invitable_friends")
				foreach (KeyValuePair<string, string> friend in People(path == "me/friends" ? "FACEBOOK_FRIENDS" : "FACEBOOK_INVITABLE_FRIENDS"))
					data.Add(Person(friend.Key, friend.Value, true));
			else if (path == "me/apprequests")
				foreach (string[] r in Received())
				{
					Dictionary<string, object> request = new Dictionary<string, object>
					{
						{ "id", r[0] }, { "from", Person(r[1], r[2], false) }, { "to", Person(FacebookAndroid.userId, FacebookAndroid.name, false) }
					};
					if (r[4] != null)
						request["data"] = r[4];
					data.Add(request);
				}
			return new Dictionary<string, object> { { "data", data } };
		}

		static Dictionary<string, object> Person(string id, string name, bool picture)
		{
			Dictionary<string, object> person = new Dictionary<string, object> { { "id", id }, { "name", name } };
			if (picture)
			{
				string url = FacebookAndroid.Setting("FACEBOOK_PICTURE_URL", FacebookAndroid.Setting("GAME_SERVER_URL", "http://localhost:8099") + "/avatars/{id}.png").Replace("{id}", Uri.EscapeDataString(id));
				person["picture"] = new Dictionary<string, object> { { "data", new Dictionary<string, object> { { "url", url }, { "is_silhouette", false } } } };
			}
			return person;
		}

		// "id:Name,id:Name" (a name may hold spaces; an entry without a name is named by its id).
		static List<KeyValuePair<string, string>> People(string setting)
		{
			List<KeyValuePair<string, string>> people = new List<KeyValuePair<string, string>>();
			foreach (string entry in FacebookAndroid.Setting(setting, "").Split(','))
			{
				int colon = entry.IndexOf(':');
				string id = (colon < 0 ? entry : entry.Substring(0, colon)).Trim();
				if (id.Length > 0)
					people.Add(new KeyValuePair<string, string>(id, colon < 0 ? id : entry.Substring(colon + 1).Trim()));
			}
			return people;
		}
	}
}
