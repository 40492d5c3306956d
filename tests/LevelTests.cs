using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static OnLevel;

// A puzzle level played in the Player's level scene, started from the map as a player does; the deal is random, so
// a test deals itself the faces it needs (Card.ApplyFace) before it clicks.
public class LevelTests : GameTest
{

	// The level of the map, its popups played through, its cards dealt.
	static void Start(string device, int level)
	{
		// Until repeats the click, so a level with a tutorial popup before its task panel takes
		// two clicks and needs no other code.
		Play.ToLevel(device, level);
		Play.Until(() => { View.Click("play"); return !LevelModel.Instance.is_paused && Table.Start_animation_finished; });
		Wait(1f);
	}

	// The table cards a click can play (face up, uncovered, no obstacle), wild cards aside.
	static List<Card> Playable()
	{
		// A click on a wild card collects it rather than playing it on the open card, so wild
		// cards are left out here; the list keeps table order, and an empty one makes a caller's
		// [0] throw.
		return new List<Card>(Array.FindAll(Table._tcc_cs._cards, c => c.activated && !c.killed && !c.Wild()));
	}

	// A table card played on the open card by its name, as the Player clicks it, its rank one above it.
	static Card PlayOne(Card card = null)
	{
		card = card ?? Playable()[0];
		// The face is set just before the click, so the random deal never decides whether the card
		// is legal.
		card.ApplyFace(Rank(Open, 1));
		Click("card_" + card.id);
		Assert.True(card.killed);
		return card;
	}

	static ServerGame.Player OnServer(string device)
	{
		// The server's own record of that device's guest, to check what the client saved there.
		return Play.Server.Game.Guest(device);
	}

	[Fact]
	public void ALevelIsDealtAndItsTasksShownBeforeItStarts()
	{
		Play.ToLevel("level-setup", 3);
		LevelVO level = LevelModel.Instance.level;
		// The card array is built only after the scene loads, so the wait covers it as well as the
		// panel.
		Play.Until(() => Shown("task_panel") && Table._tcc_cs._cards != null);
		Assert.True(LevelModel.Instance.is_paused);
		Assert.Contains("Keep 2 cards in the deck", View.Show());

		// the table: every card of the level at its place, face up or down, covered by the cards over it
		Card[] cards = Table._tcc_cs._cards;
		Assert.Equal(level.cards.Count, cards.Length);
		for (int i = 0; i < cards.Length; i++)
		{
			CardProperties p = level.cards[i];
			// The level's x is scaled to mobile pixels and rounded, then 20 times dialogsMulty is
			// added: iks 100, factor 1.5 and dialogsMulty 1 give 20 + 150 = 170.
			Assert.Equal(20f * AppConfig.Instance.dialogsMulty + Mathf.Round(p.iks * AppConfig.Instance.fb_to_mobile_pixel_factor), cards[i].iks);
			Assert.Equal(p.face_up, cards[i].face_visible);
			Assert.Equal(p.childs_ids, cards[i].childs_ids);
			// Depths step by 5 per card from Table.min_depth, so card 3 sits at min_depth + 15.
			Assert.Equal(i * 5 + Table.min_depth, cards[i].min_depth);
			Assert.Equal(p.activated, cards[i].activated);
			// A card counts as covered exactly when some card lists it among its childs_ids.
			Assert.Equal(Array.Exists(cards, c => c.childs_ids.Contains(i)), cards[i].Over_cards > 0);
		}

		// the deck: its cards with the owned extra cards, the first one open; the tasks on the HUD
		Play.Until(() => TheDeck.NumberOfRemainingCards() == level.cards_deck - 1 + 5);
		Assert.Equal(Open, Text("Game/deck/open_card/face"));
		Assert.True(Shown("Game/Task_info/task_deck") && !Shown("Game/Task_info/task_streak"));
		Click("play");
		Play.Until(() => !LevelModel.Instance.is_paused && Table.Start_animation_finished);
		// tasks holds task kinds and tasks_values the value at the same index; kind 1 is the deck
		// task shown on task_deck.
		Assert.Equal(level.tasks_values[level.tasks.IndexOf(1)].ToString(), Text("Game/Task_info/task_deck/value"));
		Assert.True(TheDeck.deck_counter_go.activeSelf);

		// a level with a tutorial shows it first, then the tasks
		Play.ToLevel("level-setup", 2);
		Play.Until(() => Shown("tutorial") && Text("Pop Ups Controller/tutorial/title") == "Goal cards");
		Wait(0.5f);
		Click("play");
		Play.Until(() => Shown("task_panel"));
		Assert.Contains("Clear all goal cards", View.Show());
	}

	[Fact]
	public void ACardOneRankAwayIsPlayedAndScoresWithTheStreak()
	{
		Start("level-play", 9);
		Card first = Playable()[0];
		int before = Score;
		PlayOne(first);
		int once = Score - before;
		Assert.True(once > 0);
		Assert.Equal(first.getFace(), Open);
		Assert.False(first.gameObject.activeSelf);
		// Only children no longer under any card are turned face up and activated; a child still
		// covered by another card stays as it was.
		foreach (int id in first.childs_ids)
			if (Table._tcc_cs._cards[id].Over_cards < 1)
				Assert.True(Table._tcc_cs._cards[id].activated && Table._tcc_cs._cards[id].face_visible);

		// a card two ranks away stays, and scores nothing
		Card other = Playable()[0];
		// Two ranks away is no neighbour, so the click is refused and the score does not move.
		other.ApplyFace(Rank(Open, 2));
		Click("card_" + other.id);
		Assert.False(other.killed);
		Assert.Equal(before + once, Score);

		// the streak: its counter and bar grow; the level's streak task is done at its value, and a long streak
		// scores more a card
		int task = LevelModel.Instance.level.tasks_values[LevelModel.Instance.level.tasks.IndexOf(4)];
		// The first card already counted and the refused click did not end the streak, so task - 1
		// more cards bring it to task.
		for (int i = 1; i < task; i++)
		{
			before = Score;
			PlayOne();
		}
		// before holds the score before the last card only, so this compares one long-streak card
		// with the first card.
		Assert.True(Score - before > once);
		Wait(0.5f);
		Assert.Equal(task.ToString(), Text("Game/series_counter/streak"));
		Assert.True(GameObject.Find("Game/series_counter/bar").GetComponent<UISlider>().sliderValue > 0f);
		Assert.True(Shown("Game/Task_info/task_streak/done"));

		// a deal ends the streak: the next card scores as the first one did
		Click("deck");
		before = Score;
		PlayOne();
		Assert.Equal(once, Score - before);
	}

	[Fact]
	public void TheDeckDealsItsNextCardAndOffersMoreWhenNothingIsLeft()
	{
		Start("level-deck", 3);
		PlayOne();
		int left = TheDeck.NumberOfRemainingCards();
		// The pile deals from the end of _cards: with left cards remaining, the next one is at
		// left - 1.
		TheDeck._cards[left - 1].ApplyFace("K");
		Click("deck");
		Assert.Equal("K", Open);
		Assert.Equal((left - 1).ToString(), Text("Game/deck/deck_counter/count"));
		Assert.Equal(0, LevelModel.Instance.streak);
		Assert.Equal("0", Text("Game/series_counter/streak"));

		// the joker used, the pile dealt to its end, no table card matching: the offer of extra cards
		Click("joker");
		// 5 is no neighbour of K, so with the table all 5 and the pile all K nothing can be
		// played.
		foreach (Card card in Table._tcc_cs._cards)
			card.ApplyFace("5");
		foreach (Card card in TheDeck._cards)
			card.ApplyFace("K");
		while (TheDeck.NumberOfRemainingCards() > 0)
			Click("deck");
		Play.Until(() => Shown("end_booster"));
		Wait(0.5f);
		Assert.True(LevelModel.Instance.is_paused);
		Assert.Contains("Out of cards!", View.Show());
		Assert.True(Shown("Game/end_level") && Shown("Game/buy_cards"));
	}

	[Fact]
	public void AJokerTakesAnyCardAndIsBoughtWithCashWhenNoneIsLeft()
	{
		Start("level-joker", 3);
		// One joker is owned; once it is used the badge with its count hides.
		Click("joker");
		Assert.Equal("JO", Open);
		Assert.False(Shown("Game/deck/joker_container/quantity/badge"));
		Card card = Playable()[0];
		// On a joker any face is taken; 7 is just one choice.
		card.ApplyFace("7");
		Click("card_" + card.id);
		Assert.True(card.killed);

		// none left: a click buys one on the server, and it is there to use
		int cash = OnServer("level-joker").Cash;
		int price = AppModel.Instance.items_library[AppConfig.BOOST_DECK_JOKER].price;
		Click("joker");
		// The client's cash drops first; the server's follows, hence Eventually.
		Play.Until(() => PlayerModel.Instance.player.cash == cash - price);
		Play.Eventually(cash - price, () => OnServer("level-joker").Cash);
		Assert.Equal(1, TheDeck.AvailableJokers());
		Click("joker");
		Assert.Equal("JO", Open);
	}

	[Fact]
	public void TheJokerButtonsCardHasItsRankWhereTheDecksJokerHasIt()
	{
		// the joker button's card is dealt its face, then its colour: its rank moves down once, as on the deck's joker
		Start("level-joker-face", 3);
		// true includes inactive children; the button's face is read before the click.
		CardFace button = GameObject.Find("Game/deck/joker_container").GetComponentsInChildren<CardFace>(true)[0];
		Click("joker");
		CardFace open = TheDeck.OpenCard(0).GetComponentInChildren<CardFace>();
		Assert.Equal(open.face_num_big.transform.localPosition, button.face_num_big.transform.localPosition);
		Assert.Equal(open.num_front_bg.transform.localPosition, button.num_front_bg.transform.localPosition);
	}

	[Fact]
	public void AMoveIsUndoneFreeThenForCashOrTheCashShopOpens()
	{
		Start("level-undo", 3);
		string open = Open;
		Card card = PlayOne();
		// The first undo is free.
		Click("undo");
		Assert.False(card.killed);
		Assert.True(card.gameObject.activeSelf && card.activated);
		Assert.Equal(open, Open);
		// The undone card covers its children again.
		foreach (int id in card.childs_ids)
			Assert.True(Table._tcc_cs._cards[id].Over_cards > 0);

		// the free undo is used: the next one is bought on the server
		int left = TheDeck.NumberOfRemainingCards();
		int cash = OnServer("level-undo").Cash;
		int price = AppModel.Instance.items_library[AppConfig.UNDO_MOVE].price;
		// The deal is the move undone, so the count returns to left and the open card to open.
		Click("deck");
		Click("undo");
		Assert.Equal(left, TheDeck.NumberOfRemainingCards());
		Assert.Equal(open, Open);
		Play.Until(() => PlayerModel.Instance.player.cash == cash - price);
		Play.Eventually(cash - price, () => OnServer("level-undo").Cash);

		// without the cash: the cash shop
		PlayerModel.Instance.player.cash = 0;
		Click("deck");
		Click("undo");
		Assert.Equal(left - 1, TheDeck.NumberOfRemainingCards());
		Play.Until(() => Shown("cash"));
		Assert.True(LevelModel.Instance.is_paused);
	}

	[Fact]
	public void AWonLevelCountsItsBonusIsSavedAndShowsItsResult()
	{
		// the level ends as its tasks are done and the first star's score is reached, or as its table is cleared
		Start("level-win", 2);
		// The level pauses when it ends, which ends the loop.
		while (!LevelModel.Instance.is_paused)
			PlayOne();
		// Score and cards left are taken before the end bonus is added.
		int played = Score, left = Table.RemainingCards() + TheDeck.NumberOfRemainingCards();
		Play.Until(() => Shown("completed"), 20f);
		Wait(1f);

		// the bonus for the cards left, the level saved on the server (then the lives asked for), the result shown
		Assert.True(Score >= played + left * AppConfig.Instance.POINTS_UNIT);
		ServerGame.Player player = OnServer("level-win");
		Assert.Equal(new[] { Score, LevelModel.Instance.stars }, player.Scores[1]);
		// Winning level 2 opens level 3 on the server and on the client.
		Assert.Equal(3, player.MaxLevel);
		Assert.Equal(3, PlayerModel.Instance.player.max_level);
		int stars = LevelModel.Instance.stars;
		int[] thresholds = LevelModel.Instance.level.stars;
		// Stars go by the score before the bonus: with thresholds {100, 200, 300}, 250 gives 2
		// stars.
		Assert.True(stars >= 1 && played >= thresholds[stars - 1] && (stars == 3 || played < thresholds[stars]));
		// Invariant grouping: 12345 shows as "12,345".
		Assert.Equal(Score.ToString("#,0", System.Globalization.CultureInfo.InvariantCulture), Text("completed/results/success/score"));
		Assert.True(Shown("completed/star_1"));
		Assert.Equal(stars == 3, Shown("completed/star_3"));
		Assert.Equal("Clear all goal cards", Text("completed/tasks/task_1/description").Trim());
		Assert.True(GameObject.Find("completed/tasks/task_1/done").GetComponent<UISprite>().enabled);
	}

	[Fact]
	public void ALevelWhoseTasksAreDoneEndsAtExactlyItsFirstStarsScore()
	{
		// level 3: its tasks are done from the start; the second card brings the score to the first star's
		Start("level-star", 3);
		int before = Score;
		PlayOne();
		// The first star's threshold is set to the score after one more card worth as much: 0
		// before and 50 after gives 100.
		LevelModel.Instance.level.stars[0] = Score + (Score - before);
		PlayOne();
		// The level ends on the click that reaches the threshold, with no further move.
		Assert.True(LevelModel.Instance.is_paused);
		Play.Until(() => Shown("completed"), 20f);
		Assert.True(LevelModel.Instance.won);
	}

	[Fact]
	public void AClearedTableWithATaskLeftIsLostWithItsReason()
	{
		// the table cleared with a deal after every fourth card: no streak of five
		Start("level-lost", 9);
		int streak = 0;
		while (Table.RemainingCards() > 0)
		{
			// A deal after every fourth card ends the streak, so it never reaches five.
			if (streak == 4)
			{
				Click("deck");
				streak = 0;
			}
			// Wild cards are collected by a click, not played, and do not add to the streak.
			Card card = Array.Find(Table._tcc_cs._cards, c => c.activated && !c.killed);
			if (card.Wild())
				Click("card_" + card.id);
			else
			{
				PlayOne(card);
				streak++;
			}
		}
		Play.Until(() => Shown("game_over"));
		Play.Until(() => Shown("result"), 20f);
		Wait(1f);
		Assert.False(LevelModel.Instance.won);
		Assert.Equal("You haven't obtained streak long enough.", Text("result/results/fail/reason"));
		Assert.Equal("Make a streak of 5 cards", Text("result/tasks/task_2/description").Trim());
		Assert.True(GameObject.Find("result/tasks/task_2/failed").GetComponent<UISprite>().enabled);
	}

	[Fact]
	public void AtTheEndMoreCardsOrTimeAreBoughtAndTheLevelGoesOn()
	{
		// out of cards: five more are bought, and the level goes on with them
		Start("level-end", 3);
		int cash = OnServer("level-end").Cash;
		foreach (Card card in Table._tcc_cs._cards)
			card.ApplyFace("5");
		Click("joker");
		while (TheDeck.NumberOfRemainingCards() > 0)
		{
			// Only the card about to be dealt is made a K before each deal.
			TheDeck._cards[TheDeck.NumberOfRemainingCards() - 1].ApplyFace("K");
			Click("deck");
		}
		Play.Until(() => Shown("end_booster"));
		Wait(0.5f);
		Click("buy");
		Play.Until(() => !LevelModel.Instance.is_paused && TheDeck.NumberOfRemainingCards() == AppConfig.END_EXTRA_CARDS_VALUE);
		Play.Eventually(cash - AppModel.Instance.items_library[AppConfig.END_BOOST_EXTRA_CARDS].price, () => OnServer("level-end").Cash);
		// The bought cards go straight into the pile, so the server keeps none of the item.
		Assert.Equal(0, OnServer("level-end").Items.GetValueOrDefault(AppConfig.END_BOOST_EXTRA_CARDS));
		Click("deck");
		Assert.Equal(AppConfig.END_EXTRA_CARDS_VALUE - 1, TheDeck.NumberOfRemainingCards());

		// out of time: more time is bought
		Start("level-end", 19);
		// The bound turns a level that never runs out of time into a failed assertion instead of
		// an endless loop.
		for (int i = 0; i < 200 && !Shown("end_booster"); i++)
			Engine.Step(1f);
		Wait(0.5f);
		Assert.Contains("Out of time!", View.Show());
		cash = OnServer("level-end").Cash;
		Click("buy");
		Play.Until(() => !LevelModel.Instance.is_paused);
		Wait(0.5f);
		Play.Eventually(cash - AppModel.Instance.items_library[AppConfig.END_BOOST_EXTRA_TIME].price, () => OnServer("level-end").Cash);
		Assert.Equal("1", Text("Game/level_time/tens"));
	}

	[Fact]
	public void ThePauseStopsTheLevelAndExitGoesToTheMap()
	{
		Start("level-pause", 9);
		Click("pause");
		Play.Until(() => Shown("game_paused"));
		Assert.True(LevelModel.Instance.is_paused);
		int left = TheDeck.NumberOfRemainingCards();
		// A deal while paused does nothing.
		Click("deck");
		Assert.Equal(left, TheDeck.NumberOfRemainingCards());
		Wait(0.5f);
		Click("resume");
		Assert.False(LevelModel.Instance.is_paused);
		Click("deck");
		Assert.Equal(left - 1, TheDeck.NumberOfRemainingCards());

		// a wild card collected, then the level left: the card is not kept
		PlayOne(Table._tcc_cs._cards[26]);
		PlayOne(Table._tcc_cs._cards[27]);
		Card wild = Table._tcc_cs._cards[17];
		// WILD_CARDS is indexed by the wild card's position in Ranks.
		string item = AppConfig.WILD_CARDS[Array.IndexOf(Ranks, wild.getFace())];
		Click("card_17");
		Assert.Equal(1, AppModel.Instance.items_library[item].quantity);
		Click("exit");
		Play.Until(() => Shown("end_game"));
		Wait(0.5f);
		Click("exit_now");
		Play.Until(() => Application.loadedLevelName == "MapScene");
		// A wild card collected during a level is taken back when the level is left.
		Assert.Equal(0, AppModel.Instance.items_library[item].quantity);
	}

	[Fact]
	public void TheDeckMatchesNeighbourRanksDealsInTurnAndItsJokerTakesAll()
	{
		Start("level-rules", 3);
		Card card = Playable()[0];
		string open = Open;
		foreach (int by in new[] { 1, -1, 2, -2, 0, 6 })
		{
			card.ApplyFace(Rank(open, by));
			// Only ranks one step away match; 1 stands for a match and 0 for none.
			Assert.Equal(by == 1 || by == -1 ? 1 : 0, TheDeck.CheckComparedCards(card));
		}

		// K and A are neighbours; each deal opens the pile's top card and counts one down
		int left = TheDeck.NumberOfRemainingCards();
		// The top two cards of the pile: the K is dealt first, then the 3.
		TheDeck._cards[left - 1].ApplyFace("K");
		TheDeck._cards[left - 2].ApplyFace("3");
		Click("deck");
		card.ApplyFace("A");
		// K and A are neighbours, so the ranks wrap around.
		Assert.Equal(1, TheDeck.CheckComparedCards(card));
		Click("deck");
		Assert.Equal("3", Open);
		Assert.Equal(left - 2, TheDeck.NumberOfRemainingCards());
		Assert.Equal(0, TheDeck.CheckComparedCards(card));

		// the joker on the open slot takes any card
		Click("joker");
		foreach (string rank in Ranks)
		{
			card.ApplyFace(rank);
			Assert.Equal(1, TheDeck.CheckComparedCards(card));
		}
	}
}
