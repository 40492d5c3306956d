using System.IO;
using UnityEngine;
using Xunit;

// What the game offers around its levels: the story, the turn-off buttons, the messages, the console.
public class AroundTests
{
	static void AsGuest(string device)
	{
		Play.Start(device);
		Play.Click("Play as Guest");
		Play.Until(() => Application.loadedLevelName == "MapScene");
	}

	static void Frames(int count)
	{
		for (int i = 0; i < count; i++)
			Engine.Step(1f / 30f);
	}

	[Fact]
	public void TheStoryTurnsItsPagesAndKeepsItsPictures()
	{
		AsGuest("story-device");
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
}
