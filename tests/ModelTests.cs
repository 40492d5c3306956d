/*
 * Checks how the game's value objects and models take in their data. AMF content is encoded by
 * Play.Answer and decoded by AMFResponse, then filled into the VOs. A level's properties JSON is
 * turned by InitLevelData into puzzle cards or blitz settings. Two background downloads must land
 * in their own files. PlayerModel is checked for its user lookup, its pending gifts and its
 * DataUpdate event. The class derives from GameTest, so Play.Reset runs before every test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Amf;
using UnityEngine;
using Xunit;

public class ModelTests : GameTest
{
	/// <summary>
	/// Builds a user record shaped as the server sends it. maxLevel is taken as object, so a test
	/// can pass a number or a string, and highScores is the comma-separated string that the VOs
	/// split into scores and stars.
	/// </summary>
	static Amf3Object User(string id, object maxLevel, string highScores)
	{
		return Play.Object("userId", id, "username", "Ann Lee", "photoPath", "http://sample.pic", "value", 5, "treasures", 2,
			"overallScore", 900, "maxLevel", maxLevel, "highScores", highScores, "currentLevel", 3, "coins", 120, "cash", 7);
	}

	[Fact]
	public void ServerDataFillsTheModels()
	{
		Play.Fresh();
		Amf3Array content = new Amf3Array();
		// With highScores "100-1,250-3", entry 1 gives a high score of 250 and 3 stars, and
		// overall_stars adds the stars, 1 + 3 = 4. A maxLevel of 0 is expected to come out as 1.
		content.AssociativeArray["userData"] = User("u1", 0, "100-1,250-3");
		// The friend's maxLevel is the string "4", which FriendVO reads as the number 4.
		content.AssociativeArray["friends"] = Play.Array(User("f1", "4", "80-2"));
		// The second item has no quantity key, which ItemVO reads as 0.
		content.AssociativeArray["items"] = Play.Array(Play.Object("id", 1, "name", "extra_cards", "description", "d", "price", 3, "level", 1, "quantity", 2),
			Play.Object("id", 2, "name", "wild_card", "description", "d", "price", 9, "level", 4));
		content.AssociativeArray["areas"] = Play.Array(Play.Object("number", 1, "name", "Forest", "description", "d", "coinPrize", 50, "cashPrize", 1, "value", 10, "owned", true));
		content.AssociativeArray["levels"] = Play.Array(Play.Object("number", 1, "area", 1, "stars", Play.Array(100, 200, 300), "properties", "{}"));
		content.AssociativeArray["gifts"] = Play.Array(Play.Object("label", "Life", "quantity", 1, "timestamp", 1700000000.5));

		AMFResponse response = new AMFResponse();
		// readData decodes the bytes Play.Answer wrote, and body.Content is the associative array
		// again, which Resolver.Resolve looks into by key.
		response.readData(Play.Answer(content));
		object body = response.body.Content;

		PlayerVO player = new PlayerVO();
		player.FillData(Resolver.Resolve(body, "userData"));
		Assert.Equal(250, player.hi_scores[1]);
		Assert.Equal(3, player.stars[1]);
		Assert.Equal(4, player.overall_stars);
		Assert.Equal(1, player.max_level);
		// photoPath is set in the record, yet PlayerVO is expected to leave photo_Path empty.
		Assert.Equal(string.Empty, player.photo_Path);
		Assert.Equal(120, player.coins);

		FriendVO friend = new FriendVO();
		friend.FillData(((Amf3Array)Resolver.Resolve(body, "friends")).DenseArray[0]);
		Assert.True(friend.is_friend);
		Assert.Equal(4, friend.max_level);
		Assert.Equal(2, friend.stars[0]);

		Amf3Array items = (Amf3Array)Resolver.Resolve(body, "items");
		ItemVO owned = new ItemVO(), notOwned = new ItemVO();
		owned.FillData(items.DenseArray[0]);
		notOwned.FillData(items.DenseArray[1]);
		Assert.Equal(2, owned.quantity);
		Assert.Equal(0, notOwned.quantity);
		Assert.Equal(9, notOwned.price);

		AreaVO area = new AreaVO();
		area.FillData(((Amf3Array)Resolver.Resolve(body, "areas")).DenseArray[0]);
		LevelVO level = new LevelVO();
		level.FillData(((Amf3Array)Resolver.Resolve(body, "levels")).DenseArray[0]);
		area.levels_library.Add(level);
		Assert.True(area.owned);
		Assert.Equal(50, area.coin_prize);
		Assert.Equal(new[] { 100, 200, 300 }, level.stars);

		GiftVO gift = new GiftVO();
		gift.FillData(((Amf3Array)Resolver.Resolve(body, "gifts")).DenseArray[0]);
		// The label "Life" is stored lower-cased, and the fractional timestamp is kept as a
		// double.
		Assert.Equal("life", gift.label);
		Assert.Equal(1700000000.5, gift.timestamp);

		// Assert.Throws passes only for the exact type System.Exception, so an exception of a
		// derived type would fail this check.
		Assert.Throws<Exception>(() => new ItemVO().FillData("not amf"));
	}

	[Fact]
	public void AUserWithNoHighScoresYetIsRead()
	{
		UserVO user = new UserVO();
		// An empty highScores string gives an empty hi_scores, with no blank entry in it.
		user.FillData(User("u2", 1, ""));
		Assert.Empty(user.hi_scores);
	}

	[Fact]
	public void AMapAndALevelBackgroundDownloadedTogetherAreEachSavedUnderTheirName()
	{
		Play.ToMap("backgrounds-device");
		string folder = Application.persistentDataPath;
		// Both files go under persistentDataPath, each in its own folder with a subfolder named
		// for retinaProAtlasController.realDeviceName.
		string map = Path.Combine(folder, "MapBackgrounds_03_2015", retinaProAtlasController.realDeviceName, "map03.jpg");
		string zone = Path.Combine(folder, "LevelsBackgrounds", retinaProAtlasController.realDeviceName, "zone-2.jpg");

		AppModel.Instance.GetBackgroundIfNeeded();	// as the init does for a player past level 20
		AppModel.Instance.GetLevelBackgroundIfNeeded(0, 2);	// as the result does at an area's end
		// Both downloads are started before the wait, and both files must exist within
		// Play.Until's default 10 s while engine frames step.
		Play.Until(() => File.Exists(map) && File.Exists(zone));
	}

	[Fact]
	public void APuzzleLevelsJsonBecomesItsCards()
	{
		Play.Fresh();
		LevelVO level = new LevelVO();
		// Every value comes as a JSON string, numbers and booleans included. Each cards entry is a
		// positional array whose last three items are a child-id list, a depth and a kind such as
		// wax or wild.
		level.properties = "{\"mode\":\"puzzle\",\"cards_deck\":\"24\",\"i_b_percent\":[\"10\",\"20\",\"30\"],\"i_b_moves\":\"5\",\"i_b_time\":\"8\"," +
			"\"i_b_strength\":[\"1\",\"2\"],\"tasks\":[\"3\",\"5\"],\"tasks_values\":[\"4\",\"6\"]," +
			"\"cards\":[[\"0\",\"440\",\"100\",\"15\",\"false\",\"true\",[\"1\",\"2\"],\"2\",\"wax\"],[\"1\",\"330\",\"200\",\"0\",\"true\",\"true\",[],\"3\",\"wild\"]]}";
		level.InitLevelData();

		Assert.Equal("puzzle", level.mode);
		Assert.Equal(24, level.cards_deck);
		Assert.Equal(new[] { 10, 20, 30 }, level.i_b_percent);
		Assert.Equal(5, level.i_b_moves);
		// There is no wood_pieces key, so the wood count stays 0.
		Assert.Equal(0, level.quantity_of_wood_pieces);
		// The task lists gain a leading 0, so ["3","5"] becomes 0, 3, 5, while the next test's
		// ["2","0"] is kept as it is.
		Assert.Equal(new List<int> { 0, 3, 5 }, level.tasks);
		Assert.Equal(new List<int> { 0, 4, 6 }, level.tasks_values);

		CardProperties covered = level.cards[0];
		Assert.False(covered.face_up);
		Assert.True(covered.wax_mode);
		Assert.Equal(new List<int> { 1, 2 }, covered.childs_ids);
		Assert.Equal(2, covered.depth);
		Assert.Equal(15f, covered.rot);
		// The expected position is built from AppConfig's card size and dialogsMulty, so the check
		// holds whatever those settings are.
		Assert.Equal((400f + 2f + AppConfig.Instance.card_width / 2f - 400f) * AppConfig.Instance.dialogsMulty, covered.iks);
		Assert.Equal((-100f + 80f - AppConfig.Instance.card_height / 2f + 200f) * AppConfig.Instance.dialogsMulty, covered.igrek);
		Assert.True(level.cards[1].wild_card);
		Assert.Empty(level.cards[1].childs_ids);
	}

	[Fact]
	public void APuzzleLevelKeepsItsZeroTaskAndWood()
	{
		LevelVO level = new LevelVO();
		level.properties = "{\"mode\":\"puzzle\",\"cards_deck\":\"24\",\"i_b_percent\":[\"0\",\"0\",\"0\"],\"i_b_moves\":\"0\",\"i_b_time\":\"0\"," +
			"\"i_b_strength\":[\"0\",\"0\"],\"wood_pieces\":\"3\",\"tasks\":[\"2\",\"0\"],\"tasks_values\":[\"9\",\"1\"],\"cards\":[]}";
		level.InitLevelData();
		// wood_pieces "3" is read into quantity_of_wood_pieces.
		Assert.Equal(3, level.quantity_of_wood_pieces);
		Assert.Equal(new List<int> { 2, 0 }, level.tasks);
		Assert.Empty(level.cards);
	}

	[Fact]
	public void ABlitzLevelsJsonBecomesItsLines()
	{
		LevelVO level = new LevelVO();
		level.properties = "{\"mode\":\"blitz\",\"cards_deck\":\"30\",\"lines\":\"6\",\"cards_table\":\"36\",\"key_card_1\":\"7\",\"key_card_2\":\"19\"," +
			"\"timelines\":\"3\",\"time_bonus\":\"2\",\"level_time\":\"90\"}";
		level.InitLevelData();
		Assert.Equal("blitz", level.mode);
		Assert.Equal(6, level.lines);
		Assert.Equal(36, level.cards_table);
		Assert.Equal(19, level.key_card_2);
		Assert.Equal(3, level.timelines);
		Assert.Equal(90, level.level_time);
		// A blitz level has no tasks key, and its task list stays empty, without the puzzle's
		// leading 0.
		Assert.Empty(level.tasks);
	}

	[Fact]
	public void PlayerModelKeepsThePlayerFriendsAndGiftsAndTellsItsListeners()
	{
		Play.Fresh();
		PlayerModel model = PlayerModel.Instance;
		int updates = 0;
		// Counts DataUpdate raises. Updated raises it once and RemovePendingGift does not, as the
		// count of 1 after both calls shows.
		model.DataUpdate += () => updates++;
		FriendVO friend = new FriendVO { user_id = "f1" };
		model.friends["f1"] = friend;
		model.facebook_friends["f2"] = new UserVO { user_id = "f2" };
		model.gifts_pending.Add(new GiftVO { request_id = "r1" });
		model.gifts_pending.Add(new GiftVO { request_id = "r2" });

		model.Updated();
		model.RemovePendingGift("r1");

		Assert.Equal(1, updates);
		// GetUser returns the same object from friends, or a user from facebook_friends, and null
		// for an unknown id.
		Assert.Same(friend, model.GetUser("f1"));
		Assert.Equal("f2", model.GetUser("f2").user_id);
		Assert.Null(model.GetUser("nobody"));
		// RemovePendingGift drops only the gift with that request_id.
		Assert.Equal("r2", Assert.Single(model.gifts_pending).request_id);
		Assert.Same(model, PlayerModel.Instance);

		// With its GameObject inactive, the model's Updated no longer reaches the listener.
		model.gameObject.SetActive(false);
		model.Updated();
		Assert.Equal(1, updates);
	}
}
