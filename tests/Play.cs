using System;
using System.Diagnostics;
using System.IO;
using System.Text.Json.Nodes;
using Amf;
using UnityEngine;
using Xunit;

// The engine is one static world: the tests take turns in it.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from the same state.
public abstract class GameTest
{
	/// <summary>
	/// xUnit builds a new test class instance for every test, so this runs before each test.
	/// </summary>
	protected GameTest() { Play.Reset(); }
}

// Runs the game's code as the player does: a fresh world, then frames until something happens.
static class Play
{
	// The game server's stand-in, on a free loopback port, for the whole run; the game finds it through its setting.
	public static readonly GameServer Server = new GameServer(0);

	static Play()
	{
		// The data folders are named by process id, so two test runs at once do not share files.
		string data = Path.Combine(Path.GetTempPath(), "solitaire-tests-" + Environment.ProcessId);
		Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", data);
		Environment.SetEnvironmentVariable("FACEBOOK_REQUESTS_PATH", data + "-requests");
		// The port is picked when the server starts, so BaseUrl is read only after Start.
		Server.Start();
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", Server.BaseUrl);
	}

	// The server's clock in the tests: it moves only when a test moves it.
	public static readonly double Clock = new DateTimeOffset(2026, 6, 1, 12, 0, 0, TimeSpan.Zero).ToUnixTimeSeconds();

	// Where each test starts, what an earlier one left behind is undone: the settings it changed, the game's static
	// server URL and AMF header, the stand-ins' sign-in, app requests and purchases, the server's players and its clock.
	public static void Reset()
	{
		foreach (string setting in new[] { "DEVICE_ID", "FACEBOOK_USER_ID", "FACEBOOK_USER_NAME", "FACEBOOK_FRIENDS", "FACEBOOK_INVITABLE_FRIENDS", "FACEBOOK_PICTURE_URL", "WWW_REDIRECT" })
			Environment.SetEnvironmentVariable(setting, null);
		Environment.SetEnvironmentVariable("GAME_SERVER_MAX_LEVEL", "2");	// the tests' new players have played level 1
		AppConfig.SERVER_URL = Server.BaseUrl;
		// Clears the AMF header that an earlier test's sign-in left on every request.
		AMFRequest.addGlobalHeader(null, false, null);
		FacebookAndroid.logout();
		string requests = Environment.GetEnvironmentVariable("FACEBOOK_REQUESTS_PATH");
		// Directory.Delete throws on a missing folder, hence the check.
		if (Directory.Exists(requests))
			Directory.Delete(requests, true);
		GoogleIAB.Reset();
		Server.Game.Reset();
		Server.Game.Now = Clock;
	}

	// The game on a server of its own, whose data (data.json) is changed first, on the tests' clock.
	public static void OnServer(Action<JsonNode> change, Action<GameServer> play)
	{
		JsonNode data = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")));
		// A null change serves data.json as it is.
		change?.Invoke(data);
		string file = Path.GetTempFileName();
		File.WriteAllText(file, data.ToJsonString());
		GameServer server = new GameServer(0, file);
		server.Game.Now = Clock;
		server.Start();
		AppConfig.SERVER_URL = server.BaseUrl;
		try
		{
			play(server);
		}
		finally
		{
			AppConfig.SERVER_URL = Server.BaseUrl;
			server.Stop();
			File.Delete(file);
		}
	}

	public static void Fresh()
	{
		Engine.Reset();
		// Directory.Delete throws if the folder is missing, so it must exist here; the second
		// Reset starts the world on the emptied folder.
		Directory.Delete(Application.persistentDataPath, true);
		Engine.Reset();
	}

	// The game's first scene, for a device of its own (so its own player on the server), signed out of Facebook:
	// a fresh player, or (fresh false) the same one started anew, its PlayerPrefs kept.
	public static void Start(string device, bool fresh = true)
	{
		if (fresh)
		{
			Fresh();
			// the levels are taken as current: else the game fetches them again 5 s after a first start
			// (ApplicationInitCommand.DownloadLevels), and that call, landing in the middle of a test, resets the
			// AMF header to whoever the player is by then
			PlayerPrefs.SetString("levels_version", LevelsVersion);
		}
		else
			Engine.Reset();
		// Set after the engine reset, so the scene loaded below reads this device.
		Environment.SetEnvironmentVariable("DEVICE_ID", device);
		FacebookAndroid.logout();
		TextUtil.Instance.lang.Clear();	// a new start: the texts come with the game's init (else Login goes on by itself)
		Scenes.Register();
		Engine.LoadScene("Start");
		Engine.Step(0.1f);
		Engine.Step(0.1f);
	}

	/// <summary>
	/// Read once per run; it must equal data.json's LEVELS_VERSION so the game takes its stored
	/// levels as current.
	/// </summary>
	static readonly string LevelsVersion = System.Text.Json.JsonDocument.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")))
		.RootElement.GetProperty("config").GetProperty("LEVELS_VERSION").GetString();

	public static void Click(string name)
	{
		Assert.True(View.Click(name), "no " + name + " to click");
	}

	public static void Until(Func<bool> done, float seconds = 10f)
	{
		Stopwatch clock = Stopwatch.StartNew();
		while (!done())
		{
			// Timed by the wall clock, not game time, and fails the test with "timed out".
			Assert.True(clock.Elapsed.TotalSeconds < seconds, "timed out");
			Engine.Step(1f / 30f);
		}
	}

	// What the server keeps once the game's calls in flight have reached it (the game goes on without their answers):
	// read until it is as expected, then asserted.
	public static void Eventually<T>(T expected, Func<T> read, float seconds = 10f)
	{
		Stopwatch clock = Stopwatch.StartNew();
		while (true)
		{
			try
			{
				Assert.Equal(expected, read());
				return;
			}
			catch (Xunit.Sdk.XunitException) when (clock.Elapsed.TotalSeconds < seconds)
			{
				Engine.Step(1f / 30f);
			}
		}
	}

	// An AMF answer as the game's server writes it: one body holding the content.
	public static byte[] Answer(object content)
	{
		MemoryStream stream = new MemoryStream();
		AmfWriter writer = new AmfWriter(stream);
		// An AMF packet: version 3, 0 headers, 1 body, as the tests in RemoteTests read it back.
		writer.WriteInt16(3);
		writer.WriteInt16(0);
		writer.WriteInt16(1);
		writer.Write(new AmfBody { Target = "/1/onResult", Response = "null", Content = content });
		return stream.ToArray();
	}

	public static Amf3Object Object(params object[] pairs)
	{
		Amf3Object o = new Amf3Object();
		// Keys and values alternate; an odd count runs past the end of the array.
		for (int i = 0; i < pairs.Length; i += 2)
			o[(string)pairs[i]] = pairs[i + 1];
		return o;
	}

	public static Amf3Array Array(params object[] items)
	{
		Amf3Array a = new Amf3Array();
		foreach (object item in items)
			a.DenseArray.Add(item);
		return a;
	}

	// A fresh player on this device (its server account kept), or the same one started anew, goes in as a guest
	// (or on Facebook) through the Start scene, up to the map with its last level's node placed.
	public static void ToMap(string device, bool fresh = true, bool facebook = false)
	{
		Start(device, fresh);
		// Clicking is retried, since the button appears only once the scene has set itself up.
		Until(() => View.Click(facebook ? "Play on Facebook" : "Play as Guest"));
		Until(() => Application.loadedLevelName == "MapScene" && System.Array.Exists(UnityEngine.Object.FindSceneObjectsOfType(typeof(LevelPlaceholder)),
			o => ((LevelPlaceholder)o).level_id == PlayerModel.Instance.player.max_level));
	}

	// A level started as the map starts it: the guest of this device (its levels open up to this one on the server)
	// reaches the map, clicks the level's node, then Play in the pre-level popup; the level scene loads.
	public static void ToLevel(string device, int level)
	{
		ServerGame.Player player = Server.Game.Guest(device);
		player.MaxLevel = Math.Max(player.MaxLevel, level);
		// Areas hold 11 levels each: level 11 needs 1 area and level 12 needs 2. Math.Max never
		// takes back what the player already has.
		player.Areas = Math.Max(player.Areas, (level - 1) / 11 + 1);
		ToMap(device);
		Until(() => View.Click("Level " + level));
		for (int i = 0; i < 30; i++)
			Engine.Step(1f / 30f);
		// The Play button is in the pre-level popup, so it is clicked only after the node click
		// has opened it.
		Until(() => View.Click("play"));
		Until(() => Application.loadedLevelName == "LevelScene");
	}
}
