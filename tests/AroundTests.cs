/*
 * Checks the screens around the levels by driving the game as a player would, each test starting
 * from the map on its own device name. Time advances only through Engine.Step, so waits are either
 * whole frames or Play.Until polls. Results are read from the view's text, from files under
 * persistentDataPath, from PlayerPrefs, from captured console output or from components found by
 * their scene path.
 */
using System.IO;
using UnityEngine;
using Xunit;

// What the game offers around its levels: the story, the turn-off buttons, the messages, the console.
public class AroundTests : GameTest
{
	/// <summary>
	/// Advances count frames of 1/30 s each. For example, 3 frames move the game on by 0.1 s, which
	/// lets a panel lay out its labels before View.Show reads them.
	/// </summary>
	static void Frames(int count)
	{
		for (int i = 0; i < count; i++)
			Engine.Step(1f / 30f);
	}

	[Fact]
	public void TheStoryTurnsItsPagesAndKeepsItsPictures()
	{
		Play.ToMap("story-device");
		Application.LoadLevel("Story");
		// The story page's picture is saved as story_1.png under persistentDataPath, so the file
		// appearing marks the page as loaded.
		Play.Until(() => File.Exists(Path.Combine(Application.persistentDataPath, "story_1.png")));
		Frames(3);
		Assert.Contains("Story/text: " + TextUtil.Instance.GetText("story_board_1"), View.Show());
		// On the first page there is no left arrow to show.
		Assert.DoesNotContain("left", View.Show());

		Play.Click("right");
		Play.Until(() => File.Exists(Path.Combine(Application.persistentDataPath, "story_2.png")));
		Assert.Contains("Story/text: " + TextUtil.Instance.GetText("story_board_2"), View.Show());
		Play.Click("left");
		Assert.Contains("Story/text: " + TextUtil.Instance.GetText("story_board_1"), View.Show());
		// After going back to page 1, five right clicks turn the pages 2 through 6, which ends on
		// the last page.
		for (int page = 2; page <= 6; page++)
			Play.Click("right");
		Assert.Contains("Story/text: " + TextUtil.Instance.GetText("story_board_6"), View.Show());
		// On the last page the right arrow can no longer be clicked, so View.Click reports false.
		Assert.False(View.Click("right"));

		Play.Click("close");
		Play.Until(() => Application.loadedLevelName == "MapScene");
	}

	[Fact]
	public void AStoryPictureDownloadedIsToldOnce()
	{
		Play.ToMap("story-told");
		Application.LoadLevel("Story");
		Play.Until(() => GameObject.Find("Story/image") != null);
		int told = 0;
		// The handler is attached before the picture file exists, so it sees the download. The
		// three frames after the file appears give a repeated event time to show up in the count.
		GameObject.Find("Story/image").GetComponent<StoryImg>().ImgDownloaded += gea => told++;
		Play.Until(() => File.Exists(Path.Combine(Application.persistentDataPath, "story_1.png")));
		Frames(3);
		Assert.Equal(1, told);
	}

	[Fact]
	public void ThePopupsShowAMessageByNameAndItClosesAgain()
	{
		// the last level of the last area is played: no area left to claim, new levels are coming
		ServerGame.Player player = Play.Server.Game.Guest("last-device");
		player.MaxLevel = 33;
		player.Areas = 3;
		// One score entry is added for each of the 33 levels, so every level counts as played.
		while (player.Scores.Count < 33)
			player.Scores.Add(new[] { 1000, 2 });
		Play.ToMap("last-device");
		Play.Until(() => GameObject.Find("simple_message") != null);
		Frames(3);
		Assert.Contains("simple_message/title: " + TextUtil.Instance.GetText("new_levels_coming_soon"), View.Show());
		// Exactly one popup is counted as active while the message is shown.
		Assert.Equal(1, AppConfig.Instance.popupsController.ActivatedPopUps());

		Play.Click("simple_message/ok");
		Assert.Null(GameObject.Find("simple_message"));
		Assert.Equal(0, AppConfig.Instance.popupsController.ActivatedPopUps());
	}

	[Fact]
	public void TheSettingsChangeTheLanguageAndTheGameRestartsInIt()
	{
		Play.ToMap("language-device");
		Frames(40);
		Assert.Equal("flag_en", GameObject.Find("HUD/language").GetComponent<FlagButtonManager>().flagTexture.material.name);
		Play.Click("settings");
		Frames(3);
		// The current language's title is white, while the other flag's title is yellow.
		Assert.Equal(Color.white, GameObject.Find("settings/flag_en/title").GetComponent<UILabel>().color);
		Assert.Equal(Color.yellow, GameObject.Find("settings/flag_de/title").GetComponent<UILabel>().color);

		// the older selector: the "language" panel keeps a choice for the next start
		Play.Click("change_language");
		Play.Click("language_fr");
		// The choice is stored under a key that includes the app version.
		Assert.Equal("fr", PlayerPrefs.GetString("s_t_lang" + AppConfig.Instance.app_version));
		Assert.NotNull(GameObject.Find("language_selector/flag_fr"));
		Assert.Null(GameObject.Find("Pop ups panel/language"));

		// The English text is kept here so the same key can be compared after the restart.
		string english = TextUtil.Instance.GetText("btn_play");
		Play.Click("flag_de");
		Play.Until(() => Application.loadedLevelName == "Start");
		// After the restart, the guest has to log in again before the map comes back.
		Play.Until(() => View.Click("Play as Guest"));
		Play.Until(() => Application.loadedLevelName == "MapScene");
		Frames(40);
		Assert.Equal("de", TextUtil.Instance.current_language);
		Assert.NotEqual(english, TextUtil.Instance.GetText("btn_play"));
		Assert.Equal("flag_de", GameObject.Find("HUD/language").GetComponent<FlagButtonManager>().flagTexture.material.name);
	}

	[Fact]
	public void TheTurnOffMessageLinksToThePageAndToMoreGames()
	{
		Play.ToMap("turn-off-device");
		Engine.PressKey(KeyCode.Escape);	// the device's back key
		Frames(3);
		Assert.Contains("turn_off/like/label: " + TextUtil.Instance.GetText("Promo.LikeUs"), View.Show());
		// Console output is captured so the OpenURL line can be read. The finally block restores
		// the old writer even if the click throws.
		System.IO.StringWriter log = new System.IO.StringWriter();
		System.IO.TextWriter output = System.Console.Out;
		System.Console.SetOut(log);
		try
		{
			Play.Click("like");
		}
		finally
		{
			System.Console.SetOut(output);
		}
		Assert.Contains("OpenURL http://www.facebook.com/" + AppConfig.Instance.FACEBOOK_PAGE_ID, log.ToString());

		Play.Click("more_games");
		// The waiting indicator is active as soon as more_games is clicked, before the Promo scene
		// loads.
		Assert.True(AppConfig.Instance.popupsController.waiting.isActive);
		Play.Until(() => Application.loadedLevelName == "Promo");
		Play.Click("back");	// the cross-promotion's stand-in goes back to the map
		Play.Until(() => Application.loadedLevelName == "MapScene");
	}

	[Fact]
	public void TheSliderArrowsStepTheirScrollBarAndKeepSteppingWhileHeld()
	{
		// A bare scroll bar with one arrow is built by hand; direction 1 steps it down.
		Play.Fresh();
		GameObject list = Make.Root("list");
		UIScrollBar bar = Make.Child<UIScrollBar>(list, "scroll_bar");
		SliderArrowButtonManager down = Make.Button(list, "down").AddComponent<SliderArrowButtonManager>();
		down.scrollBar = bar;
		down.direction = 1;
		Make.Wake(list);
		Engine.Step(0.1f);

		UICamera.Click(down.gameObject);
		// A single click moves the bar by one step of 0.1.
		Assert.Equal(0.1f, bar.scrollValue, 3);
		UICamera.Press(down.gameObject, true);
		// Holding the arrow for ten steps of 0.1 s, one second in all, keeps stepping it, so the
		// bar passes 0.5.
		for (int i = 0; i < 10; i++)
			Engine.Step(0.1f);
		UICamera.Press(down.gameObject, false);
		float held = bar.scrollValue;
		Assert.True(held >= 0.5f, "held: " + held);
		// Once the arrow is released, 20 more frames leave the value unchanged.
		Frames(20);
		Assert.Equal(held, bar.scrollValue);
	}

	[Fact]
	public void ADoubleClickSwitchesTheDebugConsoleAndItIsRemembered()
	{
		Play.ToMap("console-device");
		Console console = GameObject.Find("UI Root (2D)").GetComponent<Console>();
		Assert.False(console.enabled);
		// Two clicks in a row form the double click that switches the console.
		Play.Click("console_switch");
		Play.Click("console_switch");
		Assert.True(console.enabled);
		Assert.Equal(1, PlayerPrefs.GetInt("console"));

		// The same device is run again, and the console comes back on from the stored preference.
		Play.ToMap("console-device", false);
		Assert.True(GameObject.Find("UI Root (2D)").GetComponent<Console>().enabled);
		Assert.True(AppConfig.Instance.timeConsoleEnabled);
		Play.Click("console_switch");
		Play.Click("console_switch");
		Assert.False(GameObject.Find("UI Root (2D)").GetComponent<Console>().enabled);
		Assert.Equal(0, PlayerPrefs.GetInt("console"));
	}

	[Fact]
	public void TheEditorExportWritesTheMapAsIntroReadsIt()
	{
		Play.ToMap("export-device");
		Frames(10);
		// The export writes levels.txt, chests.txt and gates.txt, which are then compared with the
		// map's nodes.
		EditorExport.Run();

		JSONObject levels = new JSONObject(File.ReadAllText(Path.Combine(Application.persistentDataPath, "levels.txt")));
		LevelPlaceholder[] nodes = GameObject.Find("Levels Container").GetComponentsInChildren<LevelPlaceholder>();
		Assert.Equal(nodes.Length, levels["levels"].list.Count);
		// The second level node's y position, rounded to an int, matches the exported y value.
		Assert.Equal(Mathf.RoundToInt(nodes[1].transform.localPosition.y), (int)levels["levels"].list[1]["y"].n);
		JSONObject chests = new JSONObject(File.ReadAllText(Path.Combine(Application.persistentDataPath, "chests.txt")));
		Chest[] placed = GameObject.Find("Chests Container").GetComponentsInChildren<Chest>();
		Assert.Equal(placed.Length, chests["chests"].list.Count);
		Assert.Equal(Mathf.RoundToInt(placed[0].transform.localPosition.x), (int)chests["chests"].list[0]["x"].n);
		Assert.Empty(new JSONObject(File.ReadAllText(Path.Combine(Application.persistentDataPath, "gates.txt")))["gates"].list);
	}
}
