// Stand-in for Prime31's Facebook plugin for Android: plain sign-in of one local player, dialogs that complete.
// Settings (environment): FACEBOOK_USER_ID and FACEBOOK_USER_NAME (the local player; "100001" and "Local Player" when unset),
// FACEBOOK_FRIENDS and FACEBOOK_INVITABLE_FRIENDS (the player's friends who play and who may be invited: "id:Name,id:Name";
// none when unset), FACEBOOK_PICTURE_URL (a friend's picture, "{id}" replaced; the game server stand-in's avatars when unset),
// FACEBOOK_REQUESTS_PATH (the folder of the app requests sent and received: see Facebook).
// The session lives as long as the program. The events are raised during the call that causes them (every caller
// subscribes before it calls); a handler's exception is logged, as Unity logs the plugin's messages.
using System;
using System.Collections.Generic;
using Prime31;
using UnityEngine;

public enum FacebookSessionDefaultAudience { OnlyMe, Friends, Everyone }

public static class FacebookAndroid
{
	static string user, userName;
	static List<object> permissions = new List<object>();
	static long lastId = DateTime.UtcNow.Ticks / 10;	// ids of this run, after those of earlier runs

	internal static bool sessionOpen { get { return user != null; } }
	internal static string userId { get { return user; } }
	internal static string name { get { return userName; } }
	internal static string NextId() { return (++lastId).ToString(); }

	internal static string Setting(string name, string fallback)
	{
		string value = Environment.GetEnvironmentVariable(name);
		return string.IsNullOrEmpty(value) ? fallback : value;
	}

	public static void init(bool printDebug) {}

	public static void loginWithReadPermissions(string[] permissions)
	{
		user = Setting("FACEBOOK_USER_ID", "100001");
		userName = Setting("FACEBOOK_USER_NAME", "Local Player");
		FacebookAndroid.permissions = new List<object>();
		Grant(permissions);
		Debug.Log("[FacebookAndroid] session opened for " + userName + " (" + user + ")");
		FacebookManager.Raise(FacebookManager.sessionOpened);
	}

	static void Grant(string[] asked)
	{
		foreach (string permission in asked ?? new string[0])
			if (!permissions.Contains(permission))
				permissions.Add(permission);
	}

	public static bool isSessionValid() { return sessionOpen; }
	public static string getAccessToken() { return sessionOpen ? "local-token-" + user : string.Empty; }
	public static List<object> getSessionPermissions() { return new List<object>(permissions); }

	public static void reauthorizeWithPublishPermissions(string[] permissions, FacebookSessionDefaultAudience defaultAudience)
	{
		if (!sessionOpen)
		{
			FacebookManager.Raise(() => FacebookManager.reauthorizationFailed(new P31Error("The session is not open")));
			return;
		}
		Grant(permissions);
		FacebookManager.Raise(FacebookManager.reauthorizationSucceeded);
	}

	public static void logout()
	{
		user = userName = null;
		permissions = new List<object>();
	}

	// apprequests: sent to the friends in parameters["to"] (ids, comma-separated) with parameters["data"], kept where
	// their runs read them (Facebook's store); the URL names the request and them; with no "to" nobody is chosen and
	// nothing is sent. feed: posted, the URL names the post.
	public static void showDialog(string dialogType, Dictionary<string, string> parameters)
	{
		if (!sessionOpen)
		{
			FacebookManager.Raise(() => FacebookManager.dialogFailed(new P31Error("The session is not open")));
			return;
		}
		string url = "fbconnect://success", to, data;
		if (dialogType == "apprequests" && parameters != null && parameters.TryGetValue("to", out to))
		{
			string request = NextId();
			parameters.TryGetValue("data", out data);
			List<string> recipients = new List<string>();
			foreach (string id in to.Split(','))
				if (id.Trim().Length > 0)
				{
					recipients.Add("to%5B" + recipients.Count + "%5D=" + Uri.EscapeDataString(id.Trim()));
					Prime31.Facebook.Send(request, user, userName, id.Trim(), data);
				}
			if (recipients.Count > 0)
				url += "?request=" + request + "&" + string.Join("&", recipients);
		}
		else if (dialogType == "feed")
			url += "?post_id=" + user + "_" + NextId();
		Debug.Log("[FacebookAndroid] dialog " + dialogType + " completed: " + url);
		FacebookManager.Raise(() => FacebookManager.dialogCompletedWithUrl(url));
	}
}

public static class FacebookManager
{
#pragma warning disable 67
	public static event Action sessionOpenedEvent;
	public static event Action preLoginSucceededEvent;
	public static event Action<P31Error> loginFailedEvent;
	public static event Action reauthorizationSucceededEvent;
	public static event Action<P31Error> reauthorizationFailedEvent;
	public static event Action<object> graphRequestCompletedEvent;
	public static event Action<P31Error> graphRequestFailedEvent;
	public static event Action<string> dialogCompletedWithUrlEvent;
	public static event Action<P31Error> dialogFailedEvent;
#pragma warning restore 67

	internal static void sessionOpened() { if (sessionOpenedEvent != null) sessionOpenedEvent(); }
	internal static void reauthorizationSucceeded() { if (reauthorizationSucceededEvent != null) reauthorizationSucceededEvent(); }
	internal static void reauthorizationFailed(P31Error error) { if (reauthorizationFailedEvent != null) reauthorizationFailedEvent(error); }
	internal static void dialogCompletedWithUrl(string url) { if (dialogCompletedWithUrlEvent != null) dialogCompletedWithUrlEvent(url); }
	internal static void dialogFailed(P31Error error) { if (dialogFailedEvent != null) dialogFailedEvent(error); }

	internal static void Raise(Action raise)
	{
		try { raise(); }
		catch (Exception e) { Debug.LogException(e); }
	}
}
