using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Amf;
using UnityEngine;
using Xunit;

// The shop and the player's rewards, on the map: the cash packages with their store prices, buying cash through
// Google billing (which answers unpaid, but when a test pays), the daily bonus and the permanent boosters.
public class ShopTests : GameTest
{
	static GameObject Find(string name) => GameObject.Find(name);

	static string Text(string path) => Find(path).GetComponent<UILabel>().text;

	static void Click(string name) => Play.Until(() => View.Click(name));

	// A popup, once open and started (as a player looks before clicking).
	static void Wait(string name)
	{
		Play.Until(() => Find(name) != null);
		// The pause lets the popup finish opening before anything is clicked.
		Pass(0.2f);
	}

	static void Pass(float seconds)
	{
		// Steps at 30 frames a second, so 0.2 s is about six steps.
		for (float t = 0f; t < seconds; t += 1f / 30f)
			Engine.Step(1f / 30f);
	}

	// The player's cash and coins on the server (a guest by its device, a Facebook player by its id).
	static int[] Wallet(GameServer server, string id, string type = "mobi")
	{
		if (type == "mobi")
			id = server.Game.Guest(id).Id;
		// Adding 0 cash and 0 coins reads the wallet without changing it.
		Amf3Object wallet = (Amf3Object)server.Game.Call("StoreService.addCashCoins", id, type, new object[] { 0, 0 });
		return new[] { (int)wallet["cash"], (int)wallet["coins"] };
	}

	// A guest whose daily bonus comes today, after (days - 1) days in a row.
	static ServerGame.Player BonusDay(string device, int days)
	{
		ServerGame.Player player = Play.Server.Game.Guest(device);
		// The last bonus day is set to one day (86400 s) before the server's now, so today
		// continues the run; Consecutive counts the days already taken.
		player.BonusDay = DateTimeOffset.FromUnixTimeSeconds((long)Play.Server.Game.Now - 86400).ToString("yyyy-MM-dd");
		player.Consecutive = days - 1;
		return player;
	}

	[Fact]
	public void TheShopShowsThePackagesAtTheirStorePricesAndAnUnpaidPurchaseCreditsNothing()
	{
		// a server whose mobile packages are 7..10 (the store's 6..9): the shop's fifth slot (10) has none
		Play.OnServer(data =>
		{
			JsonArray packages = new JsonArray();
			// Each store product is the package id minus one, so package 7 becomes
			// com.solitaire.cash.6.
			foreach (int[] p in new[] { new[] { 2, 10 }, new[] { 7, 25 }, new[] { 8, 60 }, new[] { 9, 130 }, new[] { 10, 300 } })
				packages.Add(new JsonObject { ["id"] = p[0].ToString(), ["title"] = "Cash", ["currency"] = p[1].ToString(), ["description"] = "cash" });
			data["paymentPackages"] = packages;
		}, server =>
		{
			Play.ToMap("shop-prices");
			// the init asked billing for the packages' products, and kept their prices
			Assert.Equal(new[] { 1, 6, 7, 8, 9 }.Select(id => "com.solitaire.cash." + id), AppModel.Instance.google_sku_info.Select(s => s.productId));
			Click("add_cash");
			Wait("Pop ups panel/cash");
			Assert.Equal("Get cash", Text("cash/title"));
			Assert.Equal("20", Text("cash/your_cash"));
			Assert.Equal(new[] { "25 $1.99", "60 $2.99", "130 $3.99", "300 $4.99", " " },
				Enumerable.Range(1, 5).Select(i => Text("package_" + i + "/amount") + " " + Text("package_" + i + "/price")));

			// billing answers unpaid: nothing credited, the shop stays open and can buy again
			Click("package_3");
			Click("cash/buy");
			// The unpaid purchase must end with the connection problem and the waiting popup gone,
			// with the shop still open.
			Wait("Pop ups panel/connection_problem");
			Play.Until(() => Find("Pop ups panel/waiting") == null);
			Assert.NotNull(Find("Pop ups panel/cash"));
			Click("cash/buy");
			Pass(0.5f);
			Assert.Equal("20", Text("HUD/cash"));
			Assert.Equal(20, Wallet(server, "shop-prices")[0]);
			Click("cash/close");
			Play.Until(() => Find("Pop ups panel/cash") == null);
		});
	}

	[Fact]
	public void APaidPurchaseIsVerifiedOnTheServerConsumedAndCredited()
	{
		// a guest: the shop opened and closed once, then the first package paid
		Play.ToMap("shop-paid");
		Click("add_cash");
		Wait("Pop ups panel/cash");
		// Both values are read before any purchase, so the expected total is cash + package.
		int cash = PlayerModel.Instance.player.cash, package = int.Parse(Text("package_1/amount"));
		Click("cash/close");
		Play.Until(() => Find("Pop ups panel/cash") == null);
		Click("add_cash");
		Wait("Pop ups panel/cash");
		// Only the next billing purchase is paid; every other purchase stays unpaid.
		GoogleIAB.PayNextPurchase();
		Click("cash/buy");
		Play.Until(() => Text("HUD/cash") == (cash + package).ToString());
		Play.Until(() => Find("Pop ups panel/cash") == null);
		Assert.Equal(cash + package, Wallet(Play.Server, "shop-paid")[0]);
		Click("add_cash");
		Play.Until(() => Text("cash/your_cash") == (cash + package).ToString(), 2f);

		// a Facebook player, verified as such; the purchase was consumed, so the same package can be bought again
		Environment.SetEnvironmentVariable("FACEBOOK_USER_ID", "shop-fb");
		try
		{
			Play.ToMap("shop-fb-device", true, true);
		}
		finally
		{
			Environment.SetEnvironmentVariable("FACEBOOK_USER_ID", null);
		}
		// Buying the same package a second time works only if the first purchase was consumed.
		for (int paid = 1; paid <= 2; paid++)
		{
			Click("add_cash");
			Wait("Pop ups panel/cash");
			GoogleIAB.PayNextPurchase();
			Click("cash/buy");
			Play.Until(() => Text("HUD/cash") == (cash + paid * package).ToString());
			Assert.Equal(cash + paid * package, Wallet(Play.Server, "shop-fb", "fb")[0]);
			Play.Until(() => Find("Pop ups panel/cash") == null);
		}
	}

	[Fact]
	public void TheDailyBonusGivesTheDaysInARowAndTheDoublersBonus()
	{
		// the fifth day in a row: 20..100 coins a day, the daily 50 and 1 cash, credited on the server at once
		BonusDay("shop-bonus-5", 5);
		Play.ToMap("shop-bonus-5");
		Wait("Pop ups panel/bonus_daily");
		// 20+40+60+80+100 = 300 coins for the run, plus the daily 50, gives 350.
		Play.Until(() => Text("bonus_daily/collect/total") == "350");
		Assert.Equal("Daily bonus", Text("bonus_daily/title"));
		Assert.Equal(new[] { "20", "40", "60", "80", "100" }, Enumerable.Range(1, 5).Select(d => Text("day_" + d + "/coins")));
		Assert.All(Enumerable.Range(1, 5), d => Assert.Equal(1f, Find("day_" + d).GetComponent<UIPanel>().alpha));
		Assert.Equal("1", Text("day_5/cash"));
		Assert.Equal("50", Text("bonus_daily/daily_amount"));
		Assert.Equal("Double bonus", Text("doubler/offer"));
		// The server credits the bonus before Collect (1000 + 350 = 1350 coins, 20 + 1 = 21 cash),
		// while the HUD keeps 1000 until the click.
		Play.Until(() => Wallet(Play.Server, "shop-bonus-5")[1] == 1350);
		Assert.Equal(21, Wallet(Play.Server, "shop-bonus-5")[0]);
		Assert.Equal("1000", Text("HUD/coins"));
		Click("collect");
		Play.Until(() => Text("HUD/coins") == "1350" && Text("HUD/cash") == "21");
		Play.Until(() => Find("Pop ups panel/bonus_daily") == null);

		// the second day with the doubler owned: days 3..5 grey, and the doubler's 100 more
		BonusDay("shop-bonus-2", 2).Items["coins_doubler"] = 1;
		Play.ToMap("shop-bonus-2");
		// Day 2 gives 20+40 + 50 = 110, and the owned doubler adds 100, for 210; on the server
		// 1000 + 210 = 1210.
		Play.Until(() => Find("bonus_daily/collect/total") != null && Text("bonus_daily/collect/total") == "210");
		Assert.Equal(new[] { 1f, 1f, 0.5f, 0.5f, 0.5f }, Enumerable.Range(1, 5).Select(d => Find("day_" + d).GetComponent<UIPanel>().alpha));
		Assert.Equal(new[] { "Yours for ever", "100" }, new[] { Text("doubler/owned"), Text("doubler/bonus") });
		Assert.Null(Find("buy_now"));
		Play.Until(() => Wallet(Play.Server, "shop-bonus-2")[1] == 1210);

		// the first day, the doubler bought from "buy now" (30 cash): its 100 coins are added and credited
		BonusDay("shop-bonus-1", 1).Cash = 50;
		Play.ToMap("shop-bonus-1");
		// Day 1 gives 20 + 50 = 70. Buying the doubler adds 100 to make 170, and its 30 cash
		// leaves 50 - 30 = 20.
		Play.Until(() => Find("bonus_daily/collect/total") != null && Text("bonus_daily/collect/total") == "70");
		Click("buy_now");
		Wait("Pop ups panel/permanent_booster");
		Assert.Equal(new[] { "Coin Doubler", "30" }, new[] { Text("permanent_booster/name"), Text("permanent_booster/price") });
		Click("permanent_booster/buy");
		Play.Until(() => Text("bonus_daily/collect/total") == "170");
		// the doubler's payment and its coins are two calls, in no promised order
		Play.Until(() => Wallet(Play.Server, "shop-bonus-1").SequenceEqual(new[] { 20, 1170 }));
		Play.Eventually(1, () => Play.Server.Game.Guest("shop-bonus-1").Items.GetValueOrDefault("coins_doubler"));
		Click("collect");
		Play.Until(() => Text("HUD/coins") == "1170" && Text("HUD/cash") == "20");
	}

	[Fact]
	public void APermanentBoosterIsOfferedAndBoughtWithCash()
	{
		// level 5 opens two boosters, which the map offers by itself; with too little cash, Buy opens the cash shop
		ServerGame.Player player = Play.Server.Game.Guest("shop-permanent");
		// Only 10 cash against the 20 price, so Buy must open the cash shop, leave the booster
		// offer open and take nothing.
		player.MaxLevel = 5;
		player.Cash = 10;
		player.Items["undo"] = 1;
		Play.ToMap("shop-permanent");
		Wait("Pop ups panel/permanent_booster");
		Assert.Equal(new[] { "Power-up", "Match Light", "Highlights the cards you can play.", "20" },
			new[] { "title", "name", "description", "price" }.Select(l => Text("permanent_booster/" + l)));
		Assert.Equal("permanent_booster_highlight_matched", Find("permanent_booster/icon").GetComponent<UISprite>().spriteName);
		Click("permanent_booster/buy");
		Wait("Pop ups panel/cash");
		Assert.NotNull(Find("Pop ups panel/permanent_booster"));
		Assert.Equal(10, Wallet(Play.Server, "shop-permanent")[0]);
		Click("cash/close");

		// an owned booster (the undo, from the HUD): its offer has no buy button
		Click("undo");
		Play.Until(() => Find("permanent_booster/icon").GetComponent<UISprite>().spriteName == "permanent_booster_undo");
		Assert.Null(Find("permanent_booster/buy"));
		Click("permanent_booster/close");
		Play.Until(() => Find("Pop ups panel/permanent_booster") == null);

		// with the cash: one Buy takes the price once, and the booster is owned on the server and in the HUD
		player.Cash = 40;
		// With 40 cash the 20 price can be paid once, leaving 20.
		Play.ToMap("shop-permanent", false);
		Wait("Pop ups panel/permanent_booster");
		Assert.NotNull(Find("highlight_matched/dollar"));
		Click("permanent_booster/buy");
		Play.Until(() => Text("HUD/cash") == "20" && Find("highlight_matched/dollar") == null);
		Play.Eventually(20, () => Wallet(Play.Server, "shop-permanent")[0]);
		Assert.Equal(1, player.Items["highlight_matched"]);
		Assert.Null(Find("Pop ups panel/permanent_booster"));
	}
}
