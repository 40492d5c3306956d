// Stand-in for Prime31's Etcetera plugin for Android (device dialogs): it logs the dialog it would show and remembers it.
using UnityEngine;

public static class EtceteraAndroid
{
	// The last dialog asked for, for tests to read: its method's name, then its arguments as text. Null until one is asked.
	public static string[] lastDialog { get; private set; }

	public static void askForReviewNow(string title, string message, bool option)
	{
		Show(new[] { "askForReviewNow", title, message, option.ToString() });
	}

	public static void showEmailComposer(string toAddress, string subject, string text, bool isHTML)
	{
		Show(new[] { "showEmailComposer", toAddress, subject, text, isHTML.ToString() });
	}

	static void Show(string[] dialog)
	{
		lastDialog = dialog;
		Debug.Log("[EtceteraAndroid] " + dialog[0] + ": " + string.Join(" | ", dialog, 1, dialog.Length - 1));
	}
}
