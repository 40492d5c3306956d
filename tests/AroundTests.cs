using System.IO;
using UnityEngine;
using Xunit;

// What the game offers around its levels: the story, the turn-off buttons, the messages, the console.
public class AroundTests
{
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
		Play.Until(() => File.Exists(Path.Combine(Application.persistentDataPath, "story_1.png")));
		Frames(3);
		Assert.Contains("Story/text: " + TextUtil.Instance.GetText("story_board_1"), View.Show());
		Assert.DoesNotContain("left", View.Show());

		Play.Click("right");
		Play.Until(() => File.Exists(Path.Combine(Application.persistentDataPath, "story_2.png")));
		Assert.Contains("Story/text: " + TextUtil.Instance.GetText("story_board_2"), View.Show());
		Play.Click("left");
		Assert.Contains("Story/text: " + TextUtil.Instance.GetText("story_board_1"), View.Show());
		for (int page = 2; page <= 6; page++)
			Play.Click("right");
		Assert.Contains("Story/text: " + TextUtil.Instance.GetText("story_board_6"), View.Show());
		Assert.False(View.Click("right"));

		Play.Click("close");
		Play.Until(() => Application.loadedLevelName == "MapScene");
	}

	[Fact]
	public void ThePopupsShowAMessageByNameAndItClosesAgain()
	{
		// the last level of the last area is played: no area left to claim, new levels are coming
		ServerGame.Player player = Play.Server.Game.Guest("last-device");
		player.MaxLevel = 33;
		player.Areas = 3;
		while (player.Scores.Count < 33)
			player.Scores.Add(new[] { 1000, 2 });
		Play.ToMap("last-device");
		Play.Until(() => GameObject.Find("simple_message") != null);
		Frames(3);
		Assert.Contains("simple_message/title: " + TextUtil.Instance.GetText("new_levels_coming_soon"), View.Show());
		Assert.Equal(1, AppConfig.Instance.popupsController.ActivatedPopUps());

		Play.Click("simple_message/ok");
		Assert.Null(GameObject.Find("simple_message"));
		Assert.Equal(0, AppConfig.Instance.popupsController.ActivatedPopUps());
	}
}
