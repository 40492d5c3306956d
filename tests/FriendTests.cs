using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.Json.Nodes;
using Amf;
using Prime31;
using UnityEngine;
using Xunit;

// Friends and Facebook, played as the local Facebook player (the sign-in stand-in) on a game server of its own, whose
// other Facebook players are its friends there.
public class FriendTests : GameTest
{
	// Runs play as the Facebook player me, on a new server (its data changed first), with these Facebook friends and
	// friends to invite ("id:Name,..."); their pictures come from that server. The dialogs' URLs are kept in dialogs.
	// The WWW stand-in's redirect, if any, sends the posts to the game's fixed outside addresses to a local one.
	static void AsFacebook(string me, string friends, string invitable, Action<JsonNode> change, Action<ServerGame> play, string redirect = null)
	{
		Play.OnServer(change, server =>
		{
			// A null redirect removes WWW_REDIRECT from the environment, so one run's redirect
			// does not carry over to the next.
			Dictionary<string, string> settings = new Dictionary<string, string> { { "FACEBOOK_USER_ID", me }, { "FACEBOOK_FRIENDS", friends },
				{ "FACEBOOK_INVITABLE_FRIENDS", invitable }, { "FACEBOOK_PICTURE_URL", server.BaseUrl + "/avatars/{id}.png" }, { "WWW_REDIRECT", redirect } };
			foreach (KeyValuePair<string, string> setting in settings)
				Environment.SetEnvironmentVariable(setting.Key, setting.Value);
			// dialogs is shared by all runs, so it is emptied for each run.
			dialogs.Clear();
			FacebookManager.dialogCompletedWithUrlEvent += dialogs.Add;
			try
			{
				play(server.Game);
			}
			finally
			{
				// The handler is removed in finally, so a failed run does not add its URLs to the
				// next run's list.
				FacebookManager.dialogCompletedWithUrlEvent -= dialogs.Add;
			}
		});
	}

	static readonly List<string> dialogs = new List<string>();

	// The ids of the requests Facebook has for the local player.
	static List<string> Requests()
	{
		List<string> ids = new List<string>();
		// ids is returned as it stands when graphRequest returns, so it holds only an answer given
		// within that call.
		Facebook.instance.graphRequest("me/apprequests", HTTPVerb.GET, (error, answer) =>
			ids.AddRange(((List<object>)((Dictionary<string, object>)answer)["data"]).Select(r => (string)((Dictionary<string, object>)r)["id"])));
		return ids;
	}

	/// <summary>
	/// For example, Gift("life") gives {"data":{"gift":"life","qty":"1"}}.
	/// </summary>
	static string Gift(string label) => "{\"data\":{\"gift\":\"" + label + "\",\"qty\":\"1\"}}";

	static object Call(ServerGame server, string user, string target, params object[] args) => server.Call(target, user, "fb", args);

	static string Text(string path) => GameObject.Find(path).GetComponent<UILabel>().text;

	static void Click(string name) => Play.Until(() => View.Click(name));

	// A click that opens a popup, which takes its time to come in.
	static void Open(string name) { Click(name); Pass(1f); }

	/// <summary>
	/// About 30 frames a second of time passed; adding up the float steps can make one frame more
	/// or fewer.
	/// </summary>
	static void Pass(float seconds) { for (float t = 0f; t < seconds; t += 1f / 30f) Engine.Step(1f / 30f); }

	[Fact]
	public void TheFriendsAndTheGiftsReceivedLoadAfterTheInit()
	{
		AsFacebook("load-me", "load-ann:Ann Lee,load-bob:Bob Stone", "load-cy:Cy Dee", null, server =>
		{
			server.RestInit("load-ann", "fb");
			Facebook.ReceiveAppRequest("load-ann", "Ann Lee", Gift("life"));
			Facebook.ReceiveAppRequest("load-bob", "Bob Stone", Gift("Elf"));
			Play.ToMap("load-device", true, true);

			PlayerModel model = PlayerModel.Instance;
			// facebook_friends holds both the friends and those who can be invited, while friends
			// holds the player as well.
			Assert.Equal(new[] { "load-ann", "load-bob", "load-cy" }, model.facebook_friends.Keys.OrderBy(k => k));
			Assert.Equal(new[] { "load-ann", "load-bob", "load-me" }, model.friends.Keys.OrderBy(k => k));
			Assert.True(model.friends["load-ann"] is FriendVO);	// the server's record, with the Facebook picture
			Assert.Equal(AppConfig.SERVER_URL + "/avatars/load-ann.png", model.friends["load-ann"].photo_Path);
			Assert.Equal(new[] { "load-cy" }, model.random_friends.Keys);
			// A sender known to the server is shown by its user_id and any other by its username;
			// the label "Elf" comes out as "elf".
			Assert.Equal(new[] { "life load-ann", "elf Bob Stone" }, model.gifts_pending.Select(g => g.label + " " + (g.sender is FriendVO ? g.sender.user_id : g.sender.username)));
			Assert.Equal("2", Text("HUD/left_buttons/gifts/count"));
		});
	}

	static Gifts GiftsPanel => GameObject.Find("Pop ups panel/gifts").GetComponent<Gifts>();

	static string[] Slots() => GiftsPanel.initedGifts.Select(s => s.gift.label + " " + s.gift.sender.user_id + ": " + s.info_txt.text
		+ (s.time_txt.text != "" ? " (" + s.time_txt.text + ")" : "") + " [" + s.accept_btn_go.GetComponentInChildren<UILabel>().text + "]").ToArray();

	[Fact]
	public void AGiftIsAcceptedOnTheServerSentBackAndCoolsDown()
	{
		// An elf cools down for 3 seconds, and a player may hold one wizard at most.
		AsFacebook("gift-me", "gift-ann:Ann Lee,gift-bob:Bob Stone", "", data => { data["config"]["gift_elf_cooldown"] = 3; data["config"]["gift_wizard_qty"] = 1; }, server =>
		{
			server.RestInit("gift-ann", "fb");
			server.Now -= 100000;	// a wizard accepted long ago: no more of them
			Call(server, "gift-me", "GiftsService.acceptGift", "wizard");
			server.Now += 100000;
			// Two lives are taken off, so accepting the life gift below leaves the player at 4.
			Call(server, "gift-me", "LiveService.removeLife");
			Call(server, "gift-me", "LiveService.removeLife");
			foreach (string gift in new[] { "gift-ann life", "gift-ann elf", "gift-bob elf", "gift-bob wizard" })
				Facebook.ReceiveAppRequest(gift.Split(' ')[0], gift.StartsWith("gift-ann") ? "Ann Lee" : "Bob Stone", Gift(gift.Split(' ')[1]));
			Play.ToMap("gift-device", true, true);
			ShowReceived(4);
			Assert.Equal(new[] { "life gift-ann: Accept the gift [Accept]", "elf gift-ann: Accept the gift [Accept]",
				"elf gift-bob: Accept the gift [Accept]", "wizard gift-bob: You have the most you can [Accept]" }, Slots());

			// accepted: on the server, its request deleted, the other elf cooling down
			UICamera.Click(GiftsPanel.initedGifts[1].accept_btn_go);
			Play.Until(() => PlayerModel.Instance.gifts_received.ContainsKey("elf"));
			Pass(0.5f);
			string[] slots = Slots();
			Assert.Equal("elf gift-ann: Accept the gift [Send back]", slots[1]);
			// With a 3-second cooldown, the wait shows as 00:0x.
			Assert.StartsWith("elf gift-bob: Wait for the next one (00:0", slots[2]);
			Assert.Equal(1, PlayerModel.Instance.gifts_received["elf"].quantity);
			// Facebook keeps the requests of every pending gift but the one accepted at index 1.
			Assert.Equal(PlayerModel.Instance.gifts_pending.Select(g => g.request_id).Where((id, i) => i != 1), Requests());
			UICamera.Click(GiftsPanel.initedGifts[0].accept_btn_go);
			Play.Until(() => PlayerModel.Instance.player.lives == 4, 15f);

			// sent back to its sender, then gone from the list
			UICamera.Click(GiftsPanel.initedGifts[1].accept_btn_go);
			// %5B and %5D are "[" and "]" encoded: the dialog goes to gift-ann.
			Assert.Contains("to%5B0%5D=gift-ann", dialogs.Last());
			// After it is sent back, the slot leaves the list: four slots become three.
			Play.Until(() => GiftsPanel.initedGifts.Count == 3);
			Assert.Equal("3", Text("HUD/left_buttons/gifts/count"));

			// the cooldown over, the other elf may be accepted
			Play.Until(() => Slots()[1].StartsWith("elf gift-bob: Accept the gift"));
		});
	}

	// The gifts popup opened on its received tab, once its n slots are listed.
	static void ShowReceived(int n)
	{
		Open("gifts");
		Click("gifts/received");
		Play.Until(() => GiftsPanel.initedGifts != null && GiftsPanel.initedGifts.Count == n);
		Pass(0.5f);
	}

	[Fact]
	public void AGiftTheServerRefusesStaysToAccept()
	{
		AsFacebook("refuse-me", "refuse-ann:Ann Lee", "", null, server =>
		{
			server.RestInit("refuse-ann", "fb");
			Facebook.ReceiveAppRequest("refuse-ann", "Ann Lee", Gift("wizard"));
			Play.ToMap("refuse-device", true, true);
			ShowReceived(1);
			// the player's other device has taken a wizard meanwhile: this one cools down, the server refuses it
			Call(server, "refuse-me", "GiftsService.acceptGift", "wizard");
			List<string> requests = Requests();
			UICamera.Click(GiftsPanel.initedGifts[0].accept_btn_go);
			WaitingManager waiting = GameObject.Find("Pop ups panel").GetComponent<PopUpsController>().waiting;
			// The waiting indicator going off marks the server's answer as handled.
			Play.Until(() => !waiting.isActive);
			// not credited: still to accept, its request kept
			Assert.False(PlayerModel.Instance.gifts_pending[0].accepted);
			Assert.Equal(requests, Requests());
		});
	}

	// The received gifts shown again, by the tabs: the same slots, as they were.
	[Fact]
	public void TheReceivedGiftsShownAgainKeepTheirSlots()
	{
		AsFacebook("again-me", "again-ann:Ann Lee", "", null, server =>
		{
			server.RestInit("again-ann", "fb");
			Facebook.ReceiveAppRequest("again-ann", "Ann Lee", Gift("elf"));
			Play.ToMap("again-device", true, true);
			ShowReceived(1);
			Vector3 arrow = GiftsPanel.initedGifts[0].arrow.transform.localScale;
			Click("gifts/give");
			Click("gifts/received");
			Pass(0.5f);
			// The slot's arrow keeps its scale after the tabs are switched.
			Assert.Equal(arrow, GiftsPanel.initedGifts[0].arrow.transform.localScale);

			// a gift that came since, the requests loaded again as at the start: listed after the others
			Facebook.ReceiveAppRequest("again-ann", "Ann Lee", Gift("dwarf"));
			// Loads the requests again, as at the start.
			FacebookController.Instance.GetActualGifts();
			Play.Until(() => PlayerModel.Instance.gifts_pending.Count == 2);
			Click("gifts/give");
			Click("gifts/received");
			Play.Until(() => GiftsPanel.initedGifts.Count == 2);
		});
	}

	[Fact]
	public void AGiftSentByOnePlayerIsReceivedByTheOtherAtTheNextRun()
	{
		AsFacebook("a", "b:Bea", "", null, server =>
		{
			Play.ToMap("a-device", true, true);
			Open("gifts");
			Click("give_tab/send_elf");
			Listed(1);
			Click("invite/send");

			// The next run plays as b, with a as its friend.
			Environment.SetEnvironmentVariable("FACEBOOK_USER_ID", "b");
			Environment.SetEnvironmentVariable("FACEBOOK_FRIENDS", "a:Al");
			Play.ToMap("b-device", true, true);
			ShowReceived(1);
			Assert.Equal(new[] { "elf a: Accept the gift [Accept]" }, Slots());
			UICamera.Click(GiftsPanel.initedGifts[0].accept_btn_go);
			// Polls the server until b's elf is credited.
			Play.Until(() => ((Amf3Array)((Amf3Object)Call(server, "b", "InitService.game"))["gifts"]).DenseArray
				.Any(g => (string)((Amf3Object)g)["label"] == "elf" && (int)((Amf3Object)g)["quantity"] == 1));
		});
	}

	static SelectFriendsDialog Invite => GameObject.Find("invite").GetComponent<SelectFriendsDialog>();

	// The friends' boxes shown, each with its name, whether it is checked and whether its photo came.
	static string[] Boxes() => Invite.grid.GetComponentsInChildren<FriendBoxManager>().Select(b => b.name.text + (b.checkbox.isChecked ? " x" : "")
		+ (b.avatar.mainTexture.width == 64 && b.avatar.mainTexture.name != "default-avatar" ? " (photo)" : "")).ToArray();

	// The dialog has listed n friends, all chosen, with their photos.
	static void Listed(int n) => Play.Until(() => Boxes().Length == n && Boxes().All(b => b.EndsWith("x (photo)")));

	[Fact]
	public void FriendsAreChosenForAGiftOrAnInvite()
	{
		AsFacebook("sel-me", "sel-ann:Ann Lee,sel-bob:Bob Stone,sel-al:Al Green", "sel-cy:Cy Dee,sel-di:Di Eve", null, server =>
		{
			Play.ToMap("sel-device", true, true);
			Open("gifts");
			Assert.Equal("Send", Text("gifts/give_tab/send_elf/label"));
			Click("give_tab/send_elf");
			Listed(3);
			Assert.Equal("Send a gift", Text("invite/title"));
			Assert.Equal(new[] { "Ann x (photo)", "Bob x (photo)", "Al x (photo)" }, Boxes());

			// none, then one chosen: the gift is sent to that friend only
			Click("invite/select_all");
			Assert.Equal(new[] { "Ann", "Bob", "Al" }, Boxes().Select(b => b.Replace(" (photo)", "")));
			Assert.Equal("Send a gift", Text("invite/send/label"));
			Click("friend Bob");
			Click("invite/send");
			// Single: a single dialog was sent.
			Assert.EndsWith("&to%5B0%5D=sel-bob", dialogs.Single());
			Assert.Null(GameObject.Find("invite"));

			// a search by the first name's start: the device's keyboard types "A"
			Click("give_tab/send_life");
			Listed(3);
			Click("invite/search");
			Pass(1f);
			Assert.True(TouchScreenKeyboard.Type("A"));
			Play.Until(() => Boxes().Length == 2);
			Pass(1f);
			Assert.Equal("A", Invite.searchText.text);
			Assert.Equal(new[] { "Ann", "Al" }, Boxes().Select(b => b.Replace(" (photo)", "")));
			Click("invite/close");

			// the friends to invite, from the pre-level popup: all of them
			Open("Level 2");
			Click("invite_all");
			Listed(2);
			Assert.Equal("Invite", Text("invite/title"));
			Assert.Equal(new[] { "Cy x (photo)", "Di x (photo)" }, Boxes());
			Click("invite/send");
			Assert.EndsWith("&to%5B0%5D=sel-cy&to%5B1%5D=sel-di", dialogs.Last());
		});
	}

	// The leaderboard's slots shown: place, first line, second line, and the heart (a life) or plus (an invite).
	static string[] Leaderboard() => UnityEngine.Object.FindSceneObjectsOfType(typeof(FriendSlot)).Cast<FriendSlot>().OrderBy(s => s.name)
		.Select(s => s.number_txt_go.GetComponent<UILabel>().text + " " + s.up_txt_go.GetComponent<UILabel>().text + " " + s.down_txt_go.GetComponent<UILabel>().text
			+ (s.heart_go.enabled ? " <3" : "") + (s.plus_go.enabled ? " +" : "")).ToArray();

	[Fact]
	public void TheLeaderboardSortsTheFriendsScoresWithThePlayersAndSendsOncePerClick()
	{
		AsFacebook("lb-me", "lb-ann:Ann Lee,lb-bob:Bob Stone", "lb-cy:Cy Dee", null, server =>
		{
			server.RestInit("lb-ann", "fb");
			server.RestInit("lb-bob", "fb");
			Call(server, "lb-bob", "UserService.saveUserData", 2, 3000, 1, 0.0, 0.0, 0, new Amf.Amf3Array());
			Call(server, "lb-ann", "UserService.saveUserData", 2, 5000, 2, 0.0, 0.0, 0, new Amf.Amf3Array());
			Play.ToMap("lb-device", true, true);
			Open("Level 2");	// the pre-level popup, opened twice
			Click("close");
			Open("Level 2");
			// Friends with a server record are ranked by score, the player among them. Cy, to
			// invite, comes next. The seven slots left over show only their place.
			Assert.Equal(new[] { "1 Player 5000 <3", "2 Player 3000 <3", "3 Player 0", "4 Invite friends Cy +", "5  ", "6  ", "7  " }, Leaderboard());
			Click("friends/place_1");
			Assert.EndsWith("&to%5B0%5D=lb-ann", dialogs.Single());
			Click("friends/place_4");
			// Two dialogs in all: each click sent exactly one.
			Assert.Equal(2, dialogs.Count);
			Assert.EndsWith("&to%5B0%5D=lb-cy", dialogs.Last());
		});
	}

	[Fact]
	public void AFriendOnTheMapIsSentALifeByAClick()
	{
		AsFacebook("map-me", "map-ann:Ann Lee", "", null, server =>
		{
			server.RestInit("map-ann", "fb");
			Call(server, "map-ann", "UserService.saveUserData", 2, 3000, 1, 0.0, 0.0, 0, new Amf.Amf3Array());
			Play.ToMap("map-device", true, true);
			// Ann's avatar on the node of her last level, with a life to send; the player's own has none
			Play.Until(() => GameObject.Find("Level 3/avatar(Clone)/gift") != null);
			LevelPlaceholderAvatar ann = GameObject.Find("Level 3/avatar(Clone)").GetComponent<LevelPlaceholderAvatar>();
			Play.Until(() => ann.avatarPhoto.mainTexture.width == 64 && ann.avatarPhoto.mainTexture.name != "default-avatar");
			Assert.False(GameObject.Find("Level 2/avatar(Clone)").GetComponent<LevelPlaceholderAvatar>().collider.enabled);
			Click("Level 3/avatar(Clone)");
			Assert.EndsWith("&to%5B0%5D=map-ann", dialogs.Single());
			Assert.Null(GameObject.Find("Level 3/avatar(Clone)/gift"));
			// Once the life is sent, the avatar is no longer a click target.
			Assert.False(View.Click("Level 3/avatar(Clone)"));
		});
	}

	// From the map, level 2 is played and won: each card played is dealt the rank above the open card.
	static void WinLevel2()
	{
		Open("Level 2");
		Click("play");
		Play.Until(() => Application.loadedLevelName == "LevelScene");
		TableWithCards table = null;
		// "play" is clicked again on each poll until the table is built and the level is running.
		Play.Until(() => { View.Click("play"); table = GameObject.Find("Game/table")?.GetComponent<TableWithCards>(); return !LevelModel.Instance.is_paused && table != null && table.Start_animation_finished; });
		Pass(1f);
		Deck deck = GameObject.Find("Game/deck").GetComponent<Deck>();
		string[] ranks = "A 2 3 4 5 6 7 8 9 10 J Q K".Split(' ');
		// Winning pauses the level and ends the loop.
		while (!LevelModel.Instance.is_paused)
		{
			// Wild cards are passed over, so a face is given to an ordinary card only.
			Card card = Array.Find(table._tcc_cs._cards, c => c.activated && !c.killed && !c.Wild());
			// Rank one above the open card, with K wrapping to A by % 13; for example, an open 10
			// (index 9) gives J.
			card.ApplyFace(ranks[(Array.IndexOf(ranks, deck.OpenCardsValues()[0]) + 1) % 13]);
			Assert.True(UICamera.Click(card.gameObject));
		}
		Play.Until(() => GameObject.Find("completed") != null, 20f);
		Pass(1f);
	}

	[Fact]
	public void AFriendPassedIsShownAfterTheLevelThenTheMap()
	{
		AsFacebook("fp-me", "fp-ann:Ann Lee", "", null, server =>
		{
			server.RestInit("fp-ann", "fb");
			Play.ToMap("fp-device", true, true);
			WinLevel2();
			Click("completed/close");
			Play.Until(() => GameObject.Find("friendpassed") != null);
			Pass(1f);
			FriendPassedDialog passed = GameObject.Find("friendpassed").GetComponent<FriendPassedDialog>();
			// user1 is the player and user2 the friend passed.
			Assert.Equal(new[] { "fp-me", "fp-ann" }, new[] { passed.user1.user_id, passed.user2.user_id });
			Assert.Equal(new[] { "Friend passed", "You passed " + passed.user2.FirstName() + "!", "Share" },
				new[] { Text("friendpassed/title"), Text("friendpassed/description"), Text("friendpassed/share/label") });
			Play.Until(() => passed.avatar1.mainTexture != null && passed.avatar2.mainTexture != null && passed.avatar2.mainTexture.width == 64);
			Click("friendpassed/close");
			Play.Until(() => Application.loadedLevelName == "MapScene");
		});
	}

	[Fact]
	public void AGuestLogsInWithFacebookFromTheMapAndStartsAgainMerged()
	{
		AsFacebook("login-fb", "", "", null, server =>
		{
			Play.ToMap("login-device");
			// Coins are set on the guest's server record before the login, and the merged Facebook
			// player keeps 4321.
			server.Guest("login-device").Coins = 4321;
			Open("gifts");
			Assert.Equal(new[] { "Facebook", "Connect" }, new[] { Text("facebook_login/title"), Text("facebook_login/connect/label") });
			Click("facebook_login/connect");
			Play.Until(() => Application.loadedLevelName == "Start");
			Play.Until(() => Application.loadedLevelName == "MapScene");
			Assert.Equal(new[] { "fb", "login-fb" }, new[] { AppModel.Instance.user_type, PlayerModel.Instance.player.user_id });
			Assert.Equal(4321, PlayerModel.Instance.player.coins);
		});
	}

	[Fact]
	public void AnInviteSlotShownAgainStillTogglesOnClick()
	{
		Play.Fresh();
		GameObject dialog = Make.Root("invite");
		ClickSender sender = Make.Sender(dialog, "slot");
		FriendInviteSlot slot = sender.gameObject.AddComponent<FriendInviteSlot>();
		slot.check_mark_go = Make.Child(sender.gameObject, "check", false);
		Make.Wake(dialog);
		Engine.Step(0.1f);

		// The dialog is turned off and on again, and its slot is expected to still answer a click.
		dialog.SetActive(false);	// the invite dialog closed and opened again
		dialog.SetActive(true);
		UICamera.Click(sender.gameObject);
		Assert.True(slot.Is_selected);
		Assert.True(slot.check_mark_go.activeSelf);
	}

	[Fact]
	public void TheOpenGraphPostsReachTheStandInWithTheirData()
	{
		// the stand-in of graph.facebook.com and www.cardgame.example, on a free port: it keeps each post's path and form
		List<string> posts = new List<string>();
		string local = "http://127.0.0.1:" + new GameServer(0).Port + "/";
		HttpListener listener = new HttpListener { Prefixes = { local } };
		listener.Start();
		System.Threading.Tasks.Task.Run(() =>
		{
			// GetContext blocks until a post comes; each post's response is closed as the loop
			// steps on. Close makes GetContext throw, which ends the loop.
			for (HttpListenerContext post; (post = listener.GetContext()) != null; post.Response.Close())
				lock (posts)
					posts.Add(post.Request.Url.AbsolutePath + " " + new StreamReader(post.Request.InputStream).ReadToEnd());
		});
		AsFacebook("og-me", "og-ann:Ann Lee", "", null, server =>
		{
			server.RestInit("og-ann", "fb");
			Play.ToMap("og-device", true, true);
			FacebookController.Instance.LoginWithPublisPermissions();	// the player lets the game post
			WinLevel2();
			int score = LevelModel.Instance.score, stars = LevelModel.Instance.stars;
			Click("completed/continue");
			Play.Until(() => GameObject.Find("friendpassed") != null);
			Pass(1f);
			Click("friendpassed/share");
			Play.Until(() => Application.loadedLevelName == "MapScene");
			FacebookController.Instance.DoUnlockZoneCall(2);	// as the map does when the player claims area 2
			// Four posts: the level completed, the high score, the friend surpassed and the area
			// unlocked.
			Play.Until(() => { lock (posts) return posts.Count == 4; });
			// sent at once, they come in no promised order
			Assert.Equal(new[] { "/og/service_og_post.php/complete_level token=local-token-og-me&level_id=2&score=" + score + "&stars=" + stars,
				"/og/service_og_post.php/post_highscore token=local-token-og-me&user_id=og-me&score=" + score,
				"/og/service_og_post.php/surpass_profile token=local-token-og-me&user_id=og-ann&level_id=2",
				"/og/service_og_post.php/unlock_zone token=local-token-og-me&zone_id=2" }, posts.OrderBy(post => post, StringComparer.Ordinal));
		}, "https://www.cardgame.example/=" + local + "og/,https://graph.facebook.com/=" + local + "graph/");
		listener.Close();
	}
}
