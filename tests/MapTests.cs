using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Amf;
using UnityEngine;
using Xunit;

// The map scene, reached through the Start scene as a player does, with the player's state made on the server.
public class MapTests : GameTest
{
	// A guest of the server, by device id; its user id.
	static string Guest(string device)
	{
		Dictionary<string, object> init = (Dictionary<string, object>)Play.Server.Game.RestInit(device, "mobi");
		return (string)((Dictionary<string, object>)init["userData"])["userId"];
	}

	/// <summary>
	/// The platform goes by the user id's first letter: "m" for the mobile guests, anything else
	/// for Facebook.
	/// </summary>
	static object Call(string user, string target, params object[] args) => Play.Server.Game.Call(target, user, user.StartsWith("m") ? "mobi" : "fb", args);

	// The player wins levels from..to on the server with these stars (the area's last level waits for its claim).
	static void Win(string user, int from, int to, int stars)
	{
		for (int level = from; level <= to; level++)
			Call(user, "UserService.saveUserData", level, 1000, stars, 0.0, 0.0, 0, new Amf3Array());
	}

	/// <summary>
	/// Lives come as a double; a caller takes its floor to compare whole lives.
	/// </summary>
	static double Lives(string user) => (double)((Amf3Object)Call(user, "LiveService.getLives"))["lives"];

	// What the game's init tells of the player now: "userData", "items", "areas"...
	static object Init(string user, string key) => ((Amf3Object)Call(user, "InitService.game", new Amf3Array(), "en", 0))[key];

	// The map's node of that level, if it is there.
	static LevelPlaceholder Node(int level)
	{
		// Nodes of levels not reached are never built, so null stands for a node not on the map.
		foreach (Object o in Object.FindSceneObjectsOfType(typeof(LevelPlaceholder)))
			if (((LevelPlaceholder)o).level_id == level)
				return (LevelPlaceholder)o;
		return null;
	}

	static GameObject Find(string name) => GameObject.Find(name);

	static string Text(string path) => Find(path).GetComponent<UILabel>().text;

	/// <summary>
	/// View.Click is repeated until it succeeds, that is until the object is there and takes the
	/// click.
	/// </summary>
	static void Click(string name) => Play.Until(() => View.Click(name));

	// The active object of that name (or path), once there.
	static GameObject Wait(string name)
	{
		Play.Until(() => Find(name) != null);
		return Find(name);
	}

	// Game time goes by, as a player looks before clicking.
	static void Pass(float seconds)
	{
		// Steps of 1/30 s; the float sum can add one step more than seconds × 30.
		for (float t = 0f; t < seconds; t += 1f / 30f)
			Engine.Step(1f / 30f);
	}

	// A level won with these stars, saved as the level scene saves it (the map then learns what came of it).
	static void Won(int level, int stars)
	{
		// levels_library is zero-based: level 5 is at index 4.
		LevelModel.Instance.level = AppModel.Instance.levels_library[level - 1];
		LevelModel.Instance.score = 1000;
		LevelModel.Instance.stars = stars;
		RemoteManager remote = new GameObject("Game").AddComponent<RemoteManager>();
		remote.AddHeader("Content-Type", "application/x-amf");
		remote.url = AppConfig.Instance.GATEWAY_URL;
		SaveUserProgressCommand save = new SaveUserProgressCommand();
		bool saved = false;
		save.OnResponse += gea => saved = true;
		// The save is sent through the gateway as AMF, the way the level scene sends it; Until
		// waits for the response.
		save.Execute(remote);
		Play.Until(() => saved);
	}

	static int Item(string user, string name)
	{
		foreach (object item in ((Amf3Array)Init(user, "items")).DenseArray)
			if ((string)((Amf3Object)item)["name"] == name)
				return (int)((Amf3Object)item)["quantity"];
		// -1 when the player has no such item.
		return -1;
	}

	[Fact]
	public void TheMapShowsTheLevelsPlayedTheFriendsAndTheAirship()
	{
		Play.Server.Game.RestInit("map-friend", "fb");
		Win("map-friend", 1, 6, 1);
		Play.Server.Game.RestInit("map-player", "fb");
		foreach (int level in new[] { 1, 2, 3, 4 })
			Win("map-player", level, level, new[] { 3, 2, 1, 3 }[level - 1]);
		// The map logs in as this Facebook user; the variable is cleared in finally so other tests
		// do not see it.
		System.Environment.SetEnvironmentVariable("FACEBOOK_USER_ID", "map-player");
		try
		{
			Play.ToMap("map-player", true, true);
		}
		finally
		{
			System.Environment.SetEnvironmentVariable("FACEBOOK_USER_ID", null);
		}

		// the area's pack: the levels played with their stars, the last one new with the player on it
		Assert.NotNull(Find("Levels Container/Placeholders Pack(Clone)"));
		// The new level 5 shows no stars, so its star sprite is hidden.
		Play.Until(() => !Node(5).starSprite.gameObject.activeSelf);
		Assert.Equal(new[] { "star_3", "star_2", "star_1", "star_3" }, new[] { 1, 2, 3, 4 }.Select(l => Node(l).starSprite.spriteName).ToArray());
		Assert.Equal("level_new", Node(5).background.spriteName);
		Intro map = Find("Map panel").GetComponent<Intro>();
		// Map coordinates are scaled by map_tex_height / 1258 and z comes back to -1: a height of
		// 2516 puts (200, 5073) at (400, 10146, -1).
		Assert.True(Vector3.Distance(new Vector3(200f, 5073f, -1f / map.map_tex_height * 1258f) * map.map_tex_height / 1258f, Node(3).transform.localPosition) < 0.01f);
		Play.Until(() => Find("Level 5/avatar(Clone)/photo") != null);

		// a level not reached is not on the map, but for a friend's: disabled, with the friend and a life to send
		Play.Until(() => Find("Level 7/avatar(Clone)/gift") != null);
		Assert.Null(Node(6));
		Assert.Equal("level_disabled", Node(7).background.spriteName);
		Assert.Equal("map-friend", PlayerModel.Instance.friendsToLevels[7].user_id);
		Assert.Null(Find("Level 5/avatar(Clone)/gift"));
		// 3 + 2 + 1 + 3 = 9 stars of the chest's 20.
		Assert.Equal("9/20", Text("Chests Container/Chest(Clone)/stars"));

		// level 5 won: the airship flies from it to level 6, which then shows
		Won(5, 2);
		Application.LoadLevel("MapScene");
		Wait("Levels Container/baloon(Clone)");
		Assert.Null(Node(6));
		// The airship's flight takes time, so the wait is up to 30 s.
		Play.Until(() => Node(6) != null && Find("Levels Container/baloon(Clone)") == null, 30f);
		Assert.Equal("level_new", Node(6).background.spriteName);
		Assert.Equal("star_2", Node(5).starSprite.spriteName);
	}

	[Fact]
	public void ALevelStartsFromItsNodeWithTheChosenBoosters()
	{
		string user = Guest("map-start");
		Win(user, 1, 2, 2);
		// The open_boost_slot item opens the fourth slot.
		Play.Server.Game.Guest("map-start").Items["open_boost_slot"] = 1;
		Play.ToMap("map-start");
		int coins = PlayerModel.Instance.player.coins;

		// the popup: level, stars, the boosters with their prices (no extra time: no time task); the one owned is taken,
		// and three more fit (the fourth slot is open)
		Click("Level 2");
		PreLevelPuzzle panel = Wait("pre_level_puzzle_tablet").GetComponent<PreLevelPuzzle>();
		// Level 2 has no time task, so booster 5 (extra time) is hidden.
		Play.Until(() => !panel.booster_5.gameObject.activeSelf);
		Assert.Equal("Level 2", panel.label_txt.GetComponent<UILabel>().text);
		Assert.True(panel.star_2_go.GetComponent<UISprite>().enabled);
		Assert.False(panel.star_3_go.GetComponent<UISprite>().enabled);
		Assert.Equal("300", panel.booster_3.label.text);
		Assert.Equal("x1", panel.booster_1.qty_txt_go.GetComponent<UILabel>().text);
		Click("booster_3");
		Assert.Equal((coins - 300).ToString(), Text("HUD/coins"));
		// A second click on a chosen booster drops it and gives back its 300 coins.
		Click("booster_3");
		Assert.Equal(coins.ToString(), Text("HUD/coins"));
		Click("booster_4");
		Click("booster_2");
		Assert.Null(Find("Pop ups panel/coins"));
		Click("booster_3");
		Assert.Equal((coins - 900).ToString(), Text("HUD/coins"));
		// The coins shop is not open after two choices, and it is after the third.
		Assert.NotNull(Find("Pop ups panel/coins"));

		// Play: a life taken, the boosters bought (three each) and one of each used, the level scene asked for
		Click("play");
		Play.Until(() => Application.loadedLevelName == "LevelScene");
		// 5 lives less the one taken is 4; the floor drops any fraction.
		Assert.Equal(4.0, System.Math.Floor(Lives(user)));
		// The owned extra_cards is used up; each bought booster comes as three, one of them used,
		// leaving 2.
		Assert.Equal(new[] { 0, 2, 2 }, new[] { Item(user, "extra_cards"), Item(user, "wild_card"), Item(user, "extra_joker") });
		// removeItems with no items returns the server's coins, which must equal the client's.
		Assert.Equal(coins - 900, (int)((Amf3Object)Call(user, "StoreService.removeItems", new Amf3Array()))["coins"]);
		Assert.Equal(2, LevelModel.Instance.level.number);
		Assert.Equal(new[] { "extra_cards", "wild_card", "extra_joker" }, LevelModel.Instance.prelevel_boosters.ConvertAll(b => b.name).ToArray());

		// without lives a node opens the "life" panel
		for (int i = 0; i < 4; i++)
			Call(user, "LiveService.removeLife");
		Play.ToMap("map-start");
		Click("Level 1");
		Wait("Pop ups panel/life");
		Assert.Null(Find("pre_level_puzzle_tablet"));
	}

	// On a tablet the owned booster and two chosen fill the open slots: a third chosen has no slot (the fourth is locked).
	[Fact]
	public void TheTabletsLockedFourthSlotTakesNoBooster()
	{
		Play.Server.Game.Guest("map-slots").Coins = 2000;
		Play.ToMap("map-slots");
		Click("Level 2");
		PreLevelPuzzle panel = Wait("pre_level_puzzle_tablet").GetComponent<PreLevelPuzzle>();
		Play.Until(() => !panel.booster_5.gameObject.activeSelf);
		Click("booster_2");
		Click("booster_3");
		Click("booster_4");
		// Three boosters chosen from 2000 coins leave 1300.
		Assert.Equal("1300", Text("HUD/coins"));
		Assert.False(panel.slot_4.boosterIcon.enabled);
	}

	// A long press on a booster of the popup shows its tip, the release hides it.
	[Fact]
	public void ABoostersTipShowsWhileItIsHeld()
	{
		Play.ToMap("map-tip");
		Click("Level 2");
		Wait("pre_level_puzzle_tablet");
		Pass(1f);
		// Press returns true once it reached the booster.
		Assert.True(View.Press("booster_3", true));
		Pass(1f);
		Assert.NotNull(Find("booster_3/tooltip(Clone)"));
		View.Press("booster_3", false);
		Pass(0.1f);
		Assert.Null(Find("booster_3/tooltip(Clone)"));
		Assert.Null(Find("pre_level_puzzle_tablet/tooltip(Clone)"));
	}

	// Play without the server: the popup comes back from behind the wait, with the booster owned and the one chosen as
	// they were; closing it gives back the coins.
	[Fact]
	public void AStartThatFailsGivesThePopupAndTheBoostersBack()
	{
		Play.OnServer(null, server =>
		{
			Play.ToMap("map-fail");
			int coins = PlayerModel.Instance.player.coins;
			Click("Level 2");
			PreLevelPuzzle panel = Wait("pre_level_puzzle_tablet").GetComponent<PreLevelPuzzle>();
			Pass(1f);
			Click("booster_3");
			// The server is stopped after the booster is chosen, so only Play fails.
			server.Stop();	// the connection is lost
			Click("play");
			Wait("Pop ups panel/connection_problem");
			Pass(1f);
			Assert.False(panel.wManager.isActive);
			Assert.Equal(0f, panel.transform.localPosition.y);
			Assert.Equal(new[] { 1, 0 }, new[] { AppModel.Instance.items_library["extra_cards"].quantity, AppModel.Instance.items_library["save_card"].quantity });
			Click("close");
			Assert.Equal(coins.ToString(), Text("HUD/coins"));
		});
	}

	// On a phone, the tutorial of level 5 takes its booster only, after level 6's popup (with a booster owned) was closed.
	[Fact]
	public void APhonesTutorialTakesNoBoosterOfAPopupClosedBefore()
	{
		ServerGame.Player player = Play.Server.Game.Guest("map-phone");
		player.MaxLevel = 6;
		// A screen height of 640 makes this a phone, whose popup is pre_level_puzzle; the variable
		// is cleared in finally.
		System.Environment.SetEnvironmentVariable("SCREEN_HEIGHT", "640");
		try
		{
			Play.ToMap("map-phone");
			Click("Level 6");
			Wait("pre_level_puzzle");
			Pass(1f);
			Click("close");
			Click("Level 5");
			Wait("tutorial_circle");
			Pass(0.5f);
			Click("tutorial_circle");
			Wait("tutorial_box");
			Pass(0.5f);
			Click("tutorial_box");
			Play.Until(() => Application.loadedLevelName == "LevelScene");
			Assert.Equal(new[] { "wild_card" }, LevelModel.Instance.prelevel_boosters.ConvertAll(b => b.name).ToArray());
			// The owned extra_cards stays with the player on the server.
			Assert.Equal(1, player.Items["extra_cards"]);
		}
		finally
		{
			System.Environment.SetEnvironmentVariable("SCREEN_HEIGHT", null);
		}
	}

	[Fact]
	public void TheHudCountsDownToTheNextLifeThatTheServerGives()
	{
		string user = Guest("map-lives");
		Call(user, "LiveService.removeLife");
		// A life comes every 1800 s here, so 1795 s ahead leaves 5 s.
		Play.Server.Game.Now += 1795;	// the next life comes in 5 s
		Play.ToMap("map-lives");
		Assert.Equal("4", Text("HUD/lives"));
		Assert.Equal("Next life in", Text("HUD/life_label"));
		Play.Until(() => Text("HUD/life_time") == "0:03");
		// 10 s more passes the life's time, and the lives fill to 5.
		Play.Server.Game.Now += 10;
		Play.Until(() => Text("HUD/lives") == "5");
		Assert.Equal("-", Text("HUD/life_time"));

		// a server that gives new players 10 s of unlimited lives: the HUD shows their time left, then the lives
		Play.OnServer(data => data["newPlayer"]["freeLives"] = 10, unlimited =>
		{
			Play.ToMap("map-unlimited");
			Assert.Equal("Unlimited lives", Text("HUD/life_label"));
			Assert.Null(Find("HUD/add_life"));
			Play.Until(() => Text("HUD/life_time") == "00:05 left");
			unlimited.Game.Now += 10;
			Play.Until(() => Text("HUD/lives") == "5");
			Assert.Equal("Next life in", Text("HUD/life_label"));
		});
	}

	[Fact]
	public void TheNextAreaOpensAndAChestThrowsItsTreasure()
	{
		string user = Guest("map-area");
		// 9 levels with 2 stars and level 10 with 1 make 19 stars.
		Win(user, 1, 9, 2);
		Win(user, 10, 10, 1);
		Play.ToMap("map-area");
		Chest chest = Wait("Chests Container/Chest(Clone)").GetComponent<Chest>();
		Assert.Equal("19/20", chest.label_txt.text);
		Assert.Equal("chest_closed", chest.sprite.spriteName);
		Assert.Null(Node(12));

		// level 11 won with 2 stars: 21 stars pass the first chest's 20
		Won(11, 2);
		int coins = PlayerModel.Instance.player.coins, cash = PlayerModel.Instance.player.cash;
		Application.LoadLevel("MapScene");

		// the map claims area 2 (its last level has stars) and opens level 12
		Play.Until(() => Node(12) != null);
		Assert.True(AppModel.Instance.areas_library[1].owned);
		Assert.Equal(12, PlayerModel.Instance.player.max_level);
		Assert.Equal("level_new", Node(12).background.spriteName);
		Assert.Equal("level_normal", Node(11).background.spriteName);
		Assert.Equal(12, ((Amf3Object)Init(user, "userData"))["maxLevel"]);

		// the open chest throws 300 coins and 2 cash, which fly to the HUD
		chest = Wait("Chests Container/Chest(Clone)").GetComponent<Chest>();
		Assert.Equal("chest_opened", chest.sprite.spriteName);
		Assert.Equal("20/20", chest.label_txt.text);
		Play.Until(() => Find("Levels Container/coin(Clone)") != null && Find("Levels Container/cash(Clone)") != null);
		Play.Until(() => Text("HUD/coins") == (coins + 300).ToString() && Text("HUD/cash") == (cash + 2).ToString());
	}

	[Fact]
	public void TheHudShowsTheMoneyAndLivesAndOpensThePanels()
	{
		string user = Guest("map-hud");
		Play.ToMap("map-hud");
		Assert.Equal(new[] { "20", "1000", "5" }, new[] { Text("HUD/cash"), Text("HUD/coins"), Text("HUD/lives") });

		// the permanent boosters: undo to buy (from level 1), the deck hint locked (level 5), the undo bought
		Assert.NotNull(Find("undo/dollar"));
		Assert.Null(Find("undo/padlock"));
		Assert.NotNull(Find("highlight_deck/padlock"));
		Click("highlight_deck");
		Assert.Equal("Unlocks at level 5", Text("highlight_deck/tip(Clone)/label"));
		Assert.Null(Find("Pop ups panel/permanent_booster"));
		Click("undo");
		Assert.Equal("2", Text("permanent_booster/price"));
		Click("permanent_booster/buy");
		// The undo costs 2 cash: 20 becomes 18.
		Play.Until(() => Text("HUD/cash") == "18");
		Assert.Null(Find("undo/dollar"));
		Assert.Equal(1, Item(user, "undo"));
		Assert.Equal(18, ((Amf3Object)Init(user, "userData"))["cash"]);

		// the shops, the settings (also the language button), the story
		Click("add_cash");
		Wait("Pop ups panel/cash");
		Click("add_coins");
		Wait("Pop ups panel/coins");
		Click("add_life");
		Wait("Pop ups panel/life");
		Click("language");
		Wait("Pop ups panel/settings");
		Pass(0.5f);
		Click("settings/close");
		Play.Until(() => Find("Pop ups panel/settings") == null);
		Click("settings");
		Wait("Pop ups panel/settings");

		// sound and music off, and so at the next start
		Click("sound");
		Click("music");
		Assert.True(Find("Pop ups panel").GetComponent<AudioSource>().mute);
		Assert.False(Find("HUD").GetComponent<AudioSource>().isPlaying);
		// false restarts on the same player, so the sound settings must have been kept.
		Play.ToMap("map-hud", false);
		Assert.False(AppModel.Instance.Sound || AppModel.Instance.Music);
		Assert.Equal("top_button_bg_disabled", Find("HUD/sound/background").GetComponent<UISprite>().spriteName);
		Assert.Equal("top_button_bg_disabled", Find("HUD/music/background").GetComponent<UISprite>().spriteName);
		Assert.False(Find("HUD").GetComponent<AudioSource>().isPlaying);
		Click("story");
		Play.Until(() => Application.loadedLevelName == "Story");
	}

	[Fact]
	public void ThePreLevelTutorialsTakeABoosterAndPlay()
	{
		string user = Guest("map-tutorials");
		Win(user, 1, 11, 1);
		Call(user, "StoreService.claimArea", 2);
		Win(user, 12, 16, 1);
		Play.ToMap("map-tutorials");
		// the level's tutorial circles the booster at that place, takes it (that item) and plays
		System.Action<int, int, string> tutorial = (level, booster, item) =>
		{
			Click("Level " + level);
			Wait("tutorial_circle");
			Pass(0.5f);
			Assert.Equal(Find("booster_" + booster).transform.localPosition.x, Find("tutorial_circle").transform.localPosition.x);
			Click("tutorial_circle");
			Wait("tutorial_box");
			Pass(0.5f);
			Assert.Equal(0.5f, Find("booster_" + booster + "/icon").GetComponent<UISprite>().alpha);
			Click("tutorial_box");
			Play.Until(() => Application.loadedLevelName == "LevelScene");
			Assert.Equal(item, LevelModel.Instance.prelevel_boosters[0].name);
		};
		tutorial(5, 4, "wild_card");
		Assert.Equal(4, (int)Lives(user));
		Engine.LoadScene("MapScene");
		tutorial(10, 2, "extra_joker");
		Engine.LoadScene("MapScene");
		tutorial(17, 1, "extra_cards");
		Assert.Equal(2, (int)Lives(user));

		// level 51's (extra time), on a server of 5 areas where the player starts at level 51
		Play.OnServer(data =>
		{
			JsonArray levels = data["levels"].AsArray(), areas = data["areas"].AsArray();
			for (int n = 34; n <= 55; n++)
			{
				// Levels 34..55 are copies of level 13; 11 levels make an area: 34 falls in area
				// 4, 51 and 55 in area 5.
				JsonNode level = levels[12].DeepClone();	// level 13 has a time task
				level["number"] = n;
				level["area"] = (n - 1) / 11 + 1;
				levels.Add(level);
			}
			for (int a = 4; a <= 5; a++)
			{
				// Areas 4 and 5 are copies of area 3.
				JsonNode area = areas[2].DeepClone();
				area["number"] = a;
				areas.Add(area);
			}
			data["newPlayer"]["areas"] = 5;
			System.Environment.SetEnvironmentVariable("GAME_SERVER_MAX_LEVEL", "51");
		}, server =>
		{
			Play.ToMap("map-51");
			tutorial(51, 5, "extra_time");
		});
	}

	// The map scrolled to show that slice of its background, and a moment later (as its checks are) told of it.
	static void ScrollTo(Intro map, int slice)
	{
		// Slice 4 at a height of 1000 with no corrector puts the map at y = 3000.
		map.transform.localPosition = new Vector3(0f, (slice - 1) * map.map_tex_height - map.mapPositionCorrector, 0f);
		map.UpdateSlices();
		// The map checks its slices a moment after a scroll, so 0.6 s passes.
		Pass(0.6f);
	}

	static UITexture[] Slices() => Find("Map panel/map").GetComponentsInChildren<UITexture>();

	[Fact]
	public void TheMapLetsGoOfTheBackgroundSlicesItScrollsAwayFrom()
	{
		// slices 3..11 not stored yet (a new player): scrolled near them and far away again
		Play.ToMap("map-slices");
		Intro map = Find("Map panel").GetComponent<Intro>();
		Play.Until(() => map.mapInited);
		ScrollTo(map, 4);
		ScrollTo(map, 10);
		Assert.Empty(Slices());

		// past level 20 they are stored: a slice scrolled away from lets go of its picture
		string user = Guest("map-slices-stored");
		Win(user, 1, 11, 1);
		Call(user, "StoreService.claimArea", 2);
		Win(user, 12, 20, 1);
		Play.ToMap("map-slices-stored");
		map = Find("Map panel").GetComponent<Intro>();
		Play.Until(() => map.mapInited);
		ScrollTo(map, 4);
		// The slice whose z is 4.
		Material material = Slices().Single(t => t.transform.localPosition.z == 4f).material;
		Texture picture = material.mainTexture;
		ScrollTo(map, 10);
		// A destroyed Unity object tests as false, so both the material and the picture must have
		// been destroyed.
		Assert.False(material || picture);
	}

	[Fact]
	public void PastLevel20TheMapBackgroundsAreStoredBeforeTheMap()
	{
		string user = Guest("map-backgrounds");
		Win(user, 1, 11, 1);
		Call(user, "StoreService.claimArea", 2);
		Win(user, 12, 20, 1);
		Play.ToMap("map-backgrounds");
		Intro map = Find("Map panel").GetComponent<Intro>();
		Play.Until(() => map.mapInited);
		Assert.Equal(0f, map.mapNotLoadedHeight);
		// Backgrounds are kept in a folder per device name.
		string folder = Path.Combine(Application.persistentDataPath, "MapBackgrounds_03_2015", retinaProAtlasController.realDeviceName);
		foreach (string file in new[] { "map03", "map04", "map05", "map06", "map07_", "map08", "map09", "map10", "map11" })
			Assert.True(File.Exists(Path.Combine(folder, file + ".jpg")), file);
		Assert.Equal(1, PlayerPrefs.GetInt("map_backgrounds_ready_12_2015"));
	}
}
