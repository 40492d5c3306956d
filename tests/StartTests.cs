/*
 * Tests the start-up flow: the first-run register box, a guest reaching the map, a new player sent
 * into level 1, a Facebook sign-in resumed at the next start, a guest merged into a Facebook
 * account, the player appearing in their own friends list, and a server outage. Each test starts
 * the game for a named device and clicks the start buttons. It then waits with Play.Until for a
 * scene or object and checks the client models against the server's record of the player. A
 * Facebook id is taken from FACEBOOK_USER_ID. A second Play.Start with false starts the same
 * device again, and the test expects the stored state to carry over.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Amf;
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
	/// <summary>
	/// GameObject.Find returns only active objects, so Shows is true only while the object is
	/// present and active.
	/// </summary>
	static bool Shows(string name)
	{
		GameObject go = GameObject.Find(name);
		return go != null;
	}

	[Fact]
	public void AFirstRunShowsTheRegisterBox()
	{
		Play.Start("first-run");
		Assert.True(Shows("register"));
		Assert.Contains("Play on Facebook", View.Show());
		Assert.Contains("clickable: Play on Facebook, Play as Guest", View.Show());
	}

	[Fact]
	public void AGuestIsInitialisedAndReachesTheMap()
	{
		Play.Start("guest-device");
		Play.Click("Play as Guest");
		Play.Until(() => Application.loadedLevelName == "MapScene");

		Assert.Equal("guest", AppModel.Instance.user_type);
		Assert.Equal(Play.Server.Game.Guest("guest-device").Id, PlayerModel.Instance.mobi_id);
		Assert.Equal("Play", TextUtil.Instance.GetText("btn_play"));
		Assert.True(AppModel.Instance.items_library.ContainsKey(AppConfig.BOOST_WIZARD));
		Assert.True(AppConfig.Instance.POINTS_UNIT > 0);
		Assert.True(AppConfig.Instance.TUTORIALS.Count > 0);
		// The level library holds 33 levels, 11 of them in the first area.
		Assert.Equal(33, AppModel.Instance.levels_library.Count);
		Assert.Equal(11, AppModel.Instance.areas_library[0].levels_library.Count);
		Assert.True(PlayerModel.Instance.player.hi_scores.Count > 0);
		Assert.Equal(PlayerModel.Instance.player.life_slots, PlayerModel.Instance.player.lives);
		// The player's own user id is also a key of the friends list.
		Assert.Contains(PlayerModel.Instance.player.user_id, PlayerModel.Instance.friends.Keys);
	}

	[Fact]
	public void ANewPlayerGoesToTheFirstLevelAfterALifeIsTaken()
	{
		// Clearing the variable lets the server create a new player as usual; with no levels
		// played, Play as Guest leads straight into LevelScene.
		System.Environment.SetEnvironmentVariable("GAME_SERVER_MAX_LEVEL", null);	// the server's new player, as it comes
		Play.Start("new-device");
		ServerGame.Player onServer = Play.Server.Game.Guest("new-device");
		Play.Click("Play as Guest");
		Play.Until(() => Application.loadedLevelName == "LevelScene");

		Assert.Equal(1, LevelModel.Instance.current_level);
		// Entering the level takes one life, so with 5 slots the client shows 4.
		Assert.Equal(onServer.LifeSlots - 1, PlayerModel.Instance.player.lives);
		Assert.Equal("puzzle", LevelModel.Instance.level.mode);
	}

	[Fact]
	public void AFacebookPlayerSignsInAndIsResumedAtTheNextStart()
	{
		System.Environment.SetEnvironmentVariable("FACEBOOK_USER_ID", "200001");
		Play.Start("fb-device");
		Play.Click("Play on Facebook");
		Play.Until(() => Application.loadedLevelName == "MapScene");
		Assert.Equal("fb", AppModel.Instance.user_type);
		Assert.Equal("200001", PlayerModel.Instance.player.user_id);

		// the next start: the stored id signs the player in again, with no register box
		Play.Start("fb-device", false);
		Assert.False(Shows("register"));
		Play.Until(() => Application.loadedLevelName == "MapScene");
		Assert.Equal("200001", PlayerModel.Instance.player.user_id);
	}

	[Fact]
	public void AGuestWhoSignsInWithFacebookIsMerged()
	{
		System.Environment.SetEnvironmentVariable("FACEBOOK_USER_ID", "300001");
		Play.Start("merge-device");
		Play.Click("Play as Guest");
		Play.Until(() => Application.loadedLevelName == "MapScene");
		ServerGame.Player guest = Play.Server.Game.Guest("merge-device");
		// The coins are changed only on the server, so seeing 4321 after the Facebook sign-in
		// shows that the guest's data carried over.
		guest.Coins = 4321;

		Play.Start("merge-device", false);
		Play.Click("Play on Facebook");
		Play.Until(() => Application.loadedLevelName == "MapScene");

		Assert.Equal("fb", AppModel.Instance.user_type);
		Assert.Equal("300001", PlayerModel.Instance.player.user_id);
		Assert.Equal(4321, PlayerModel.Instance.player.coins);
	}

	[Fact]
	public void APlayerListedAmongTheFriendsIsStartedAndKeptOnce()
	{
		// the game's server may list the player among the friends: a relay of the stand-in's gateway adds the player there
		string relay = "http://127.0.0.1:" + new GameServer(0).Port + "/";
		HttpListener listener = new HttpListener { Prefixes = { relay } };
		listener.Start();
		Task.Run(async () =>
		{
			using HttpClient client = new HttpClient();
			// The loop's step closes each response after its answer is written, then waits for the
			// next call.
			for (HttpListenerContext call; (call = listener.GetContext()) != null; call.Response.Close())
			{
				MemoryStream call_body = new MemoryStream();
				call.Request.InputStream.CopyTo(call_body);
				AMFResponse answer = new AMFResponse();
				// The body of the game's call is forwarded unchanged to the real gateway, and the
				// reply is parsed as AMF.
				answer.readData(await (await client.PostAsync(Play.Server.GatewayUrl, new ByteArrayContent(call_body.ToArray()))).Content.ReadAsByteArrayAsync());
				// Only answers that have a friends array are changed: the player's own userData is
				// added to it. Every answer is then encoded again with Play.Answer.
				if (Resolver.Resolve(answer.body.Content, "friends") is Amf3Array friends)
					friends.DenseArray.Add(Resolver.Resolve(answer.body.Content, "userData"));
				byte[] bytes = Play.Answer(answer.body.Content);
				call.Response.OutputStream.Write(bytes, 0, bytes.Length);
			}
		});
		// The value maps the gateway URL to the relay in the form "from=to", so the game's gateway
		// calls go through the relay.
		Environment.SetEnvironmentVariable("WWW_REDIRECT", Play.Server.GatewayUrl + "=" + relay + "gateway");
		try
		{
			Play.ToMap("self-device");
		}
		finally
		{
			listener.Close();
		}
		// Assert.Same requires the friends entry to be the player object itself, so no second copy
		// of the player is kept.
		Assert.Same(PlayerModel.Instance.player, PlayerModel.Instance.friends[Play.Server.Game.Guest("self-device").Id]);
	}

	[Fact]
	public void WithTheServerDownTheConnectionProblemShows()
	{
		Play.Start("down-device");
		// The server is stopped only after the start screen is up, so only the guest init fails.
		// Restarting it in finally keeps it running for later tests.
		Play.Server.Stop();
		try
		{
			Play.Click("Play as Guest");
			Play.Until(() => Shows("connection_problem"));
		}
		finally
		{
			Play.Server.Start();
		}
		Assert.Contains("No connection to the server", View.Show());
	}
}
