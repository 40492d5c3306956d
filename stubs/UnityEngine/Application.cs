// Stand-in for the Unity engine: Application, Time, Debug, PlayerPrefs, Screen, SystemInfo, Resources.
// Settings (environment): PERSISTENT_DATA_PATH (the persistent data folder), DEVICE_ID (the device's id),
// SCREEN_WIDTH and SCREEN_HEIGHT (the screen, 1280x800 when unset).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public enum RuntimePlatform { Android, IPhonePlayer, WindowsEditor }

	public static class Application
	{
		public static string loadedLevelName { get; internal set; }
		/// <summary>
		/// Always Android here, unlike Unity, which reports the platform the player actually runs
		/// on.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
				if (string.IsNullOrEmpty(path))
					path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Solitaire");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		// Unity loads the scene at the end of the frame; so does this stand-in, through the Player's builders.
		public static void LoadLevel(string name) { Engine.RequestScene(name); }
		/// <summary>
		/// Only logs the URL, unlike Unity, which opens it on the device.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("[Application] OpenURL " + url); }

		public static void Quit()
		{
			Debug.Log("[Application] Quit");
			Engine.quitRequested = true;
		}
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		// Game time: the frame loop advances it as it advances Time.time.
		public static float realtimeSinceStartup { get { return time; } }
	}

	public enum KeyCode { Escape = 27 }

	// The keys: none is down but the one that Engine.PressKey reports for a frame (Escape: the device's back key).
	public static class Input
	{
		internal static KeyCode? down;
		public static bool GetKeyDown(KeyCode key) { return down == key; }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
		public static void LogException(Exception exception) { Console.WriteLine("Exception: " + exception); }
	}

	// Kept in a file under Application.persistentDataPath, so that a returning player is remembered.
	public static class PlayerPrefs
	{
		static Dictionary<string, string> prefs;
		static string loadedFrom;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		static Dictionary<string, string> Prefs
		{
			get
			{
				if (prefs == null || loadedFrom != FilePath)
					Reload();
				return prefs;
			}
		}

		internal static void Reload()
		{
			loadedFrom = FilePath;
			prefs = File.Exists(loadedFrom) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(loadedFrom)) : new Dictionary<string, string>();
		}

		static void Set(string key, string value)
		{
			Prefs[key] = value;
			File.WriteAllText(FilePath, JsonSerializer.Serialize(prefs));
		}

		static string Get(string key, char type)
		{
			string value;
			return Prefs.TryGetValue(key, out value) && value[0] == type ? value.Substring(1) : null;
		}

		public static bool HasKey(string key) { return Prefs.ContainsKey(key); }
		public static void SetInt(string key, int value) { Set(key, "i" + value); }
		public static void SetFloat(string key, float value) { Set(key, "f" + value.ToString("R", System.Globalization.CultureInfo.InvariantCulture)); }
		public static void SetString(string key, string value) { Set(key, "s" + value); }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { string v = Get(key, 'i'); return v == null ? defaultValue : int.Parse(v); }
		public static float GetFloat(string key) { string v = Get(key, 'f'); return v == null ? 0f : float.Parse(v, System.Globalization.CultureInfo.InvariantCulture); }
		public static string GetString(string key) { return Get(key, 's') ?? string.Empty; }

		public static void DeleteKey(string key)
		{
			if (Prefs.Remove(key))
				File.WriteAllText(FilePath, JsonSerializer.Serialize(prefs));
		}

		/// <summary>
		/// Empty, because every SetInt, SetFloat, SetString and DeleteKey already writes the file
		/// at once; Unity keeps changes in memory and writes them on Save or at quit.
		/// </summary>
		public static void Save() {}
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Screen
	{
		public static int width { get { return Setting("SCREEN_WIDTH", 1280); } }
		public static int height { get { return Setting("SCREEN_HEIGHT", 800); } }
		public static int sleepTimeout { get; set; }

		static int Setting(string name, int fallback)
		{
			int value;
			return int.TryParse(Environment.GetEnvironmentVariable(name), out value) && value > 0 ? value : fallback;
		}
	}

	public static class SystemInfo
	{
		public static string deviceModel { get { return "Player"; } }
		public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }

		public static string deviceUniqueIdentifier
		{
			get
			{
				string id = Environment.GetEnvironmentVariable("DEVICE_ID");
				return string.IsNullOrEmpty(id) ? Environment.MachineName.ToLowerInvariant() : id;
			}
		}
	}

	public static class Resources
	{
		// The game's data files, copied beside the program from src/Assets/Resources.
		public static string root = Path.Combine(AppContext.BaseDirectory, "Resources");

		public static Object Load(string path) { return Load(path, typeof(TextAsset)); }

		public static Object Load(string path, Type type)
		{
			// Any Texture request gives a new blank 2x2 Texture2D, whatever the path and even
			// where no such file exists, unlike Unity, which returns null for a missing asset.
			if (typeof(Texture).IsAssignableFrom(type))
				return new Texture2D(2, 2) { name = Path.GetFileName(path) };
			foreach (string extension in new[] { ".txt", ".json", ".bytes", ".xml" })
			{
				string file = Path.Combine(root, path + extension);
				if (File.Exists(file))
					return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
			}
			return null;
		}
	}
}
