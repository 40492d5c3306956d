using System.Collections.Generic;
using UnityEngine;

public class TextUtil : MonoBehaviour
{
	public string current_language = "en";
	public string default_language = "en";
	// the texts of the current language, by key (filled by the game init from the server's "locale")
	public Dictionary<string, string> lang = new Dictionary<string, string>();

	private static TextUtil _instance;

	public static TextUtil Instance{
		get{
			if (_instance == null)
			{
				GameObject textUtilGameObject = new GameObject("TextUtil");
				DontDestroyOnLoad(textUtilGameObject);
				_instance = textUtilGameObject.AddComponent<TextUtil>();
			}

			return _instance;
		}
	}

	// -------------------------------------------------------------------------
	// the text of a key, with {0}, {1}... replaced by args; a missing key gives the key itself
	public string GetText(string key, params string[] args)
	{
		string text;
		if (!lang.TryGetValue(key, out text))
			return key;
		for (int i = 0; i < args.Length; i++)
			text = text.Replace("{" + i + "}", args[i]);
		return text;
	}
}
