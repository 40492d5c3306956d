/*
 * Tests the game's network layers against the local game server: a REST guest init, AMF calls
 * through the gateway, and a file download. RestCall and AmfCall each add a remote component to a
 * new GameObject and point both its success and failure callbacks at one local answer. They then
 * step the game with Play.Until until that answer is set, so each call returns its result
 * directly. The AMF test first runs a guest init to get a user id, which it registers as a global
 * header before the lives calls.
 */
using System.Collections.Generic;
using Amf;
using UnityEngine;
using Xunit;

public class ServerTests : GameTest
{
	// The guest init, as ApplicationInitCommand builds it.
	static string GuestInitUrl(string device)
	{
		// The hash is Md5Sum of the device plus API_SECRET; the init test corrupts it to check
		// that the server refuses the call.
		return AppConfig.Instance.REST_API_BASE_URL + "/initMobi/device_id/" + device + "/hash/" + AppConfig.Instance.Md5Sum(device + AppConfig.Instance.API_SECRET)
			+ "/isNewUser/1/deviceOS/Android/format/json";
	}

	static string RestCall(string url)
	{
		RemoteManagerSimple rest = new GameObject("rest").AddComponent<RemoteManagerSimple>();
		rest.url = url;
		string answer = null;
		rest.SuccesHandler += text => answer = text;
		// A failure is kept as text starting with "failed: ", so the 403 check can read the status
		// from the string.
		rest.FailHandler += error => answer = "failed: " + error;
		rest.Call();
		Play.Until(() => answer != null);
		return answer;
	}

	static object AmfCall(string url, string service, string method, Amf3Array args)
	{
		RemoteManager remote = new GameObject("remote").AddComponent<RemoteManager>();
		remote.AddHeader("Content-Type", "application/x-amf");
		remote.url = url;
		AMFRequest request = new AMFRequest(service, method, args);
		object answer = null;
		request.successHandler += data => answer = data;
		request.failHandler += error => answer = error;
		remote.Call(request);
		Play.Until(() => answer != null);
		// A success is unwrapped to its body content. A failure comes back as whatever the fail
		// handler passed, which the stopped-server check expects to be a string.
		return answer is AMFResponse ? ((AMFResponse)answer).body.Content : answer;
	}

	[Fact]
	public void TheRestInitAnswersWhatTheGameReads()
	{
		Play.Fresh();
		SimpleJSON.JSONNode init = SimpleJSON.JSON.Parse(RestCall(GuestInitUrl("rest-device")));

		Assert.Equal(Play.Server.GatewayUrl, (string)init["gameServer"]);
		Assert.StartsWith("m", (string)init["userData"]["userId"]);
		Assert.Equal(0, int.Parse((string)init["dailyBonus"]["isBonus"]));
		int.Parse((string)init["dailyBonus"]["consecutive"]);
		Assert.True(init["paymentPackages"].AsArray.Count > 0);
		// Inserting "0" after /hash/ changes the hash, so the server answers 403 and RestCall
		// reports a failure.
		Assert.StartsWith("failed: 403", RestCall(GuestInitUrl("rest-device").Replace("/hash/", "/hash/0")));
	}

	[Fact]
	public void AnAmfCallReachesTheServerAndComesBack()
	{
		Play.Fresh();
		string mobiId = SimpleJSON.JSON.Parse(RestCall(GuestInitUrl("amf-device")))["userData"]["userId"];
		// The "data" header carries the guest's userId with userType "mobi", so the gateway calls
		// below act for this guest.
		AMFRequest.addGlobalHeader("data", false, Play.Object("userId", mobiId, "userType", "mobi"));
		string gateway = AppConfig.Instance.GATEWAY_URL;

		object lives = AmfCall(gateway, AppConfig.Instance.LIVE_SERVICE, AppConfig.Instance.GET_LIVES_METHOD, new Amf3Array());
		double before = (double)Resolver.Resolve(lives, "lives");
		// A fresh guest has every life slot filled, so lives equals lifeSlots.
		Assert.Equal((int)Resolver.Resolve(lives, "lifeSlots"), (int)before);

		Amf3Array after = (Amf3Array)Resolver.Resolve(AmfCall(gateway, AppConfig.Instance.LIVE_SERVICE, AppConfig.Instance.REMOVE_LIFE_METHOD, new Amf3Array()), "lives");
		// Floor lets the new value carry a fraction: with 5 before, an answer of 4.3 floors to 4
		// and passes.
		Assert.Equal(before - 1, System.Math.Floor((double)after.AssociativeArray["lives"]));

		// Starting the server again in finally keeps it running for later tests even if the
		// assertion fails.
		Play.Server.Stop();
		try
		{
			Assert.IsType<string>(AmfCall(gateway, AppConfig.Instance.LIVE_SERVICE, AppConfig.Instance.GET_LIVES_METHOD, new Amf3Array()));
		}
		finally
		{
			Play.Server.Start();
		}
	}

	[Fact]
	public void ADownloadComesBackAsBytes()
	{
		Play.Fresh();
		string resources = AppConfig.Instance.GATEWAY_URL.Replace("/gateway.php", AppConfig.Instance.RESOURCES_PART_URL);
		byte[] image = null;
		WWWSingleton.Instance.RunRequestGetBytes(resources + "/Story/android800/story_1.jpg", bytes => image = bytes);
		Play.Until(() => image != null);

		Texture2D texture = new Texture2D(2, 2);
		// LoadImage returns true only if the bytes decode as an image. A width above 8 shows the
		// texture is no longer the 2x2 it was created with.
		Assert.True(texture.LoadImage(image));
		Assert.True(texture.width > 8);
	}
}
