using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static OnLevel;

// A blitz level played in the Player's level scene, started from the map as a player does: columns of cards, key
// cards that open the deck's other slots, a time line that follows the cleared rows down with a time bonus, the
// level's timer, and the viking and dragon boosters. The deal is random: a test gives a card the face it needs.
public class BlitzTests : GameTest
{
	/// <summary>
	/// The height of the time line on the table.
	/// </summary>
	static float Line { get { return Table._tcc_cs.time_line.transform.localPosition.y; } }
	static LevelVO Level { get { return LevelModel.Instance.level; } }

	// the time the timer shows, in seconds
	static int Seconds()
	{
		// For example, a timer showing 1, 2 and 5 gives 60 + 20 + 5 = 85 seconds.
		return int.Parse(Text("Game/level_time/minutes")) * 60 + int.Parse(Text("Game/level_time/tens")) * 10 + int.Parse(Text("Game/level_time/seconds"));
	}

	// The blitz level of the map (the guest's server record set up first), its cards dealt and its timer running.
	static void Start(string device, int level, Action<ServerGame.Player> setup = null)
	{
		if (setup != null)
			setup(Play.Server.Game.Guest(device));
		Play.ToLevel(device, level);
		// Waits until the deal's animation has finished and the level is running, then lets
		// another second pass.
		Play.Until(() => Table._tcc_cs != null && Table._tcc_cs._cards != null && Table.Start_animation_finished && !LevelModel.Instance.is_paused);
		Wait(1f);
	}

	// the table's columns, left to right, each from its top card down
	static List<List<Card>> Columns()
	{
		// Cards in one column share iks, and a higher igrek is nearer the top, so index 0 of each
		// column is its top card.
		return Cards.GroupBy(c => c.iks).OrderBy(g => g.Key).Select(g => g.OrderByDescending(c => c.igrek).ToList()).ToList();
	}

	static bool Glows(string booster)
	{
		return GameObject.Find("hud/" + booster + "/highlight").GetComponent<UISprite>().enabled;
	}

	static List<Card> Playable()
	{
		return Cards.Where(c => c.activated && !c.killed).ToList();
	}

	// a table card played on the open card by its name, as the Player clicks it, its rank one above it
	static void PlayOne(Card card)
	{
		card.ApplyFace(Rank(Open, 1));
		Click("card_" + Array.IndexOf(Cards, card));
		// A card that was taken is marked killed.
		Assert.True(card.killed);
	}

	[Fact]
	public void ABlitzLevelIsDealtInColumnsWithKeyCardsATimeLineAndItsTimer()
	{
		Start("blitz-setup", 16);
		Assert.Equal("blitz", Level.mode);

		// the level's cards in its number of columns, face down but the top one of each, each covering the next
		List<List<Card>> columns = Columns();
		Assert.Equal(Level.cards_table, Cards.Length);
		Assert.Equal(Level.lines, columns.Count);
		foreach (List<Card> column in columns)
			for (int i = 0; i < column.Count; i++)
			{
				Assert.Equal(i == 0, column[i].face_visible);
				Assert.Equal(i == 0, column[i].activated);
				// Each card lists only the card under it in its column, and the bottom card lists
				// none.
				Assert.Equal(i + 1 < column.Count ? new List<int> { Array.IndexOf(Cards, column[i + 1]) } : new List<int>(), column[i].childs_ids);
			}

		// two key cards in two columns, at the level's key_card_1 and key_card_2 places from the top (the top is 1)
		List<Card> keys = Cards.Where(c => c.Key).ToList();
		Assert.Equal(2, keys.Count);
		List<List<Card>> keyColumns = keys.Select(k => columns.First(col => col.Contains(k))).ToList();
		Assert.NotSame(keyColumns[0], keyColumns[1]);
		// The places are compared sorted, so it does not matter which key card was found first.
		Assert.Equal(new[] { Level.key_card_1, Level.key_card_2 }.OrderBy(n => n), keys.Select((k, i) => keyColumns[i].IndexOf(k) + 1).OrderBy(n => n));

		// the time line above the top row; the timer counting down from the level's time
		Assert.True(columns.All(col => col[0].transform.localPosition.y < Line));
		int left = Seconds();
		// At least a second has already run out since the deal, which gives a window from 1 to 3
		// seconds below the level's time.
		Assert.InRange(left, Level.level_time - 3, Level.level_time - 1);
		Wait(2f);
		// Two seconds of play take 1 to 3 seconds off the display, because the whole seconds shown
		// are rounded.
		Assert.InRange(Seconds(), left - 3, left - 1);

		// one open slot of three, the pile the rest; the blitz HUD: the viking and the dragon, no puzzle parts
		Assert.Single(TheDeck.OpenCardsValues());
		// One card of the deck already lies on the open slot.
		Assert.Equal(Level.cards_deck - 1, TheDeck.NumberOfRemainingCards());
		Assert.Equal("booster_icon_viking", GameObject.Find("hud/dwarf/icon").GetComponent<UISprite>().spriteName);
		Assert.Equal("booster_icon_dragon", GameObject.Find("hud/elf/icon").GetComponent<UISprite>().spriteName);
		foreach (string part in new[] { "hud/wizard", "hud/goblin", "hud/cure_1", "hud/wild_cards", "Game/undo", "Game/Task_info" })
			Assert.False(Shown(part), part);
	}

	[Fact]
	public void TopCardsArePlayedKeyCardsOpenSlotsAndTheTimeLineFollowsTheClearedRows()
	{
		Start("blitz-play", 16);
		List<List<Card>> columns = Columns();

		// a card two ranks away stays
		columns[0][0].ApplyFace(Rank(Open, 2));
		Click("card_" + Array.IndexOf(Cards, columns[0][0]));
		Assert.False(columns[0][0].killed);

		// the top row: each card onto the open slot, the next of its column turned up, points scored; the time
		// line moves down a step once the whole row is gone, and the timer gains the level's time bonus
		float line = Line;
		int left = Seconds(), score = Score;
		foreach (List<Card> column in columns)
		{
			// The line stays where it is until the row's last card has been played.
			Assert.Equal(line, Line);
			PlayOne(column[0]);
			Assert.Equal(column[0].getFace(), Open);
			Assert.True(column[1].face_visible && column[1].activated);
			Assert.True(Score > score);
			score = Score;
		}
		Assert.True(Line < line);
		// One frame is needed for the timer to show the bonus.
		Engine.Step(1f / 30f);
		// A tick of the timer in that frame can show the bonus as one second less.
		Assert.InRange(Seconds() - left, Level.time_bonus - 1, Level.time_bonus);

		// a key card opens the deck's next slot with a card of the pile; a deal then deals onto both slots
		Card key = Cards.First(c => c.Key);
		// Only the cards above the key in its column that are still on the table are played, so
		// the key comes to the top.
		foreach (Card card in columns.First(col => col.Contains(key)).TakeWhile(c => c != key).Where(c => !c.killed))
			PlayOne(card);
		int pile = TheDeck.NumberOfRemainingCards();
		PlayOne(key);
		Assert.Equal(2, TheDeck.OpenCardsValues().Count);
		// Opening the slot takes one card from the pile.
		Assert.Equal(pile - 1, TheDeck.NumberOfRemainingCards());
		Click("deck");
		// The deal puts one card on each of the two slots: one card for the key and two for the
		// deal make pile - 3.
		Assert.Equal(pile - 3, TheDeck.NumberOfRemainingCards());

		// a card that only the second slot's card takes goes there
		Card other = Playable()[0];
		// Ranks are tried until the second slot alone takes the card. Any stops at the first fit,
		// so the card keeps that face. If no rank fits, the deck is dealt again.
		while (!Ranks.Any(r => { other.ApplyFace(r); return TheDeck.CheckComparedCards(other) == 2; }))
			Click("deck");
		Click("card_" + Array.IndexOf(Cards, other));
		Assert.True(other.killed);
		Assert.Equal(other.getFace(), TheDeck.OpenCardsValues()[1]);

		// the table cleared: the level is won with the perfect-game bonus on the last card's points, and saved
		while (Playable().Count > 0)
		{
			score = Score;
			PlayOne(Playable()[0]);
		}
		int points = LevelModel.Instance.scoreLastAdded + 20;	// the game keeps a card's points less 20
		Assert.Equal(score + points + AppConfig.Instance.PERFECT_GAME_BONUS, Score);
		Play.Until(() => Shown("completed"), 20f);
		Wait(1f);
		Assert.Equal(Score.ToString("#,0", System.Globalization.CultureInfo.InvariantCulture), Text("completed/results/success/score"));
		// The server keeps [score, stars] for each level, at index number - 1.
		Play.Eventually(new[] { Score, 3 }, () => Play.Server.Game.Guest("blitz-play").Scores.ElementAtOrDefault(Level.number - 1));
		Assert.True(Shown("completed/star_3"));
	}

	[Fact]
	public void TheTimerStopsInThePauseCountsUpExtraTimeAndEndsTheLevelWithItsResult()
	{
		Start("blitz-timer", 16);
		foreach (List<Card> column in Columns())
			PlayOne(column[0]);
		Wait(0.5f);

		// the pause stops the timer
		Click("pause");
		Play.Until(() => Shown("game_paused"));
		int left = Seconds();
		Wait(2f);
		// While the game is paused, two seconds change nothing on the timer.
		Assert.Equal(left, Seconds());

		// extra time given while paused (the game's event for a booster bought during a level) is counted up on
		// the timer as the level resumes, then the timer runs on
		AppModel.Instance.Updated(new GameEventArgs { type = AppConfig.BOOST_EXTRA_TIME });
		Wait(3f);
		// The extra time does not show while the game is still paused.
		Assert.Equal(left, Seconds());
		Click("resume");
		List<int> shown = new List<int>();
		// 120 frames are four seconds.
		for (int i = 0; i < 120; i++)
		{
			Engine.Step(1f / 30f);
			shown.Add(Seconds());
		}
		// The first frame that shows the 60 extra seconds in full. If it never shows, IndexOf
		// gives -1 and the next check fails.
		int top = shown.IndexOf(left + 60);
		Assert.InRange(shown[0], left, left + 5);
		// Reaching the top after more than 30 frames means the extra time was counted up over more
		// than a second.
		Assert.True(top > 30, "counted up at once");
		for (int i = 0; i < top; i++)
			Assert.InRange(shown[i + 1] - shown[i], 0, 3);
		// After the count-up, the timer runs down again.
		Assert.True(shown[shown.Count - 1] < left + 60);

		// the time up: the level ends, saved with its score and stars, and the result shows them
		for (int i = 0; i < 300 && Seconds() > 0; i++)
			Engine.Step(1f);
		Play.Until(() => Shown("completed"), 20f);
		Wait(1f);
		Assert.True(LevelModel.Instance.won);
		int stars = LevelModel.Instance.stars;
		// The stars fit the score: it reaches stars[stars - 1], and it stays below stars[stars]
		// unless all three stars were won.
		Assert.True(stars >= 1 && Score >= Level.stars[stars - 1] && (stars == 3 || Score < Level.stars[stars]));
		Play.Eventually(new[] { Score, stars }, () => Play.Server.Game.Guest("blitz-timer").Scores.ElementAtOrDefault(Level.number - 1));
		Assert.Equal(Score.ToString("#,0", System.Globalization.CultureInfo.InvariantCulture), Text("completed/results/success/score"));
		Assert.True(Shown("completed/star_1"));
		Assert.Equal(stars > 1, Shown("completed/star_2"));
		Assert.StartsWith("Score " + Score + " in ", Text("completed/tasks/task_1/description"));
	}

	[Fact]
	public void TheVikingClearsThePlayableRowAndTheDragonAColumnOwnedOrBoughtWithCash()
	{
		// Only one of BOOST_VERTICAL_EXPLOSIVES is owned, and the viking uses it up, as its
		// quantity of 0 below shows.
		Start("blitz-boosters", 16, p => p.Items[AppConfig.BOOST_VERTICAL_EXPLOSIVES] = 1);
		ServerGame.Player player = Play.Server.Game.Guest("blitz-boosters");
		int cash = player.Cash;

		// the viking (on the dwarf's button, which shows its action), owned: every playable card blown away and
		// scored, the next turned up
		List<Card> row = Playable();
		int score = Score;
		bool glow = false;
		Click("dwarf");
		// glow keeps any frame in which the highlight was shown, because it may be off again by
		// the time the row is gone.
		Play.Until(() => (glow |= Glows("dwarf")) && row.All(c => c.killed));
		// Nothing but the playable row was taken.
		Assert.Equal(row.Count, Cards.Count(c => c.killed));
		Assert.True(Score > score);
		Assert.True(Columns().All(col => col[1].face_visible && col[1].activated));
		Assert.Equal(0, AppModel.Instance.items_library[AppConfig.BOOST_VERTICAL_EXPLOSIVES].quantity);
		// An owned booster costs no cash.
		Assert.Equal(cash, player.Cash);

		// the dragon (on the elf's button), none owned: bought with cash on the server, a whole column blown away
		Wait(2.5f);
		int price = AppModel.Instance.items_library[AppConfig.BOOST_HORIZONTAL_EXPLOSIVES].price;
		List<Card> standing = Cards.Where(c => !c.killed).ToList();
		glow = false;
		Click("elf");
		// Waits both for the local cash to drop by the price and for the column to be blown away.
		Play.Until(() => (glow |= Glows("elf")) && PlayerModel.Instance.player.cash == cash - price && standing.Any(c => c.killed));
		Play.Eventually(cash - price, () => player.Cash);
		List<Card> gone = standing.Where(c => c.killed).ToList();
		// Every card gone stood in a single column, and that whole column is gone.
		Assert.Single(gone.Select(c => c.iks).Distinct());
		Assert.True(Cards.Where(c => c.iks == gone[0].iks).All(c => c.killed));
	}

	[Fact]
	public void TheBlitzTablesColumnGetterPicksEveryLiveColumn()
	{
		// the blitz table of TableWithCardsBlitz, built as its BuildMe builds it, with the level's faces
		Start("blitz-columns", 16);
		TableCardsContainerBlitz container = new GameObject("blitz_cards").AddComponent<TableCardsContainerBlitz>();
		container.time_line_go = new GameObject("time_line");
		container.time_line_go.AddComponent<TimeLine>();
		TableWithCardsBlitz blitz = new GameObject("blitz_table").AddComponent<TableWithCardsBlitz>();
		blitz.table_cards_container = container.gameObject;
		blitz.card_cont_pf = Table.card_cont_pf;
		blitz.hud_game = new GameObject("blitz_hud");
		blitz.BuildMe(Cards.Select(c => c.getFace()).ToArray());

		// the column for the dragon, at random: each one comes up
		HashSet<Card> tops = new HashSet<Card>();
		// A hundred picks of the random column, so each of the level's columns is expected to come
		// up.
		for (int i = 0; i < 100; i++)
			tops.Add(blitz.AddExplosivesVertical()[0]);
		Assert.Equal(Level.lines, tops.Count);
	}

	[Fact]
	public void AMatchLaidOnTheSecondSlotIsTheOneUndone()
	{
		// the second slot opened (as a key card opens it), a table card laid on it as Game lays a match, then undone
		Start("blitz-undo", 16);
		TheDeck.OpenSlot();
		List<string> open = TheDeck.OpenCardsValues();
		Card card = Playable()[0];
		card.ApplyFace(Rank(open[1], 1));
		// The history entry is added before the move, so the undo takes back this move.
		TheDeck.Moves_history.Add("table");
		TheDeck.AddAndMoveCardToSlot(card, card.transform.localPosition, 2, Table.max_depth + 100);
		Assert.Equal(card.getFace(), TheDeck.OpenCardsValues()[1]);
		TheDeck.UndoMove();
		// Both slots are as they were before the move.
		Assert.Equal(open, TheDeck.OpenCardsValues());
	}
}
