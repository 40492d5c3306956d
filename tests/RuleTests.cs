using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static OnLevel;

// The rules of a puzzle level played in the Player's level scene, reached from the map: obstacles and their cures,
// the HUD's cure buttons and boosters, incidental boosters, wild cards, the boosters chosen before the level, the
// friend helper and the tutorials. The deal is random: a test deals itself the faces it needs (Card.ApplyFace).
public class RuleTests : GameTest
{

	static ServerGame.Player OnServer(string device) => Play.Server.Game.Guest(device);
	static bool Exists(Type type) => UnityEngine.Object.FindSceneObjectsOfType(type).Length > 0;

	// The level of the map, its popups played through, its cards dealt; its first star out of reach, so that it
	// goes on as long as a test plays (a level whose tasks are done ends at its first star).
	static void Start(string device, int level)
	{
		Play.ToLevel(device, level);
		// Play is clicked again on each try, since the popup can come after the scene loads.
		Play.Until(() => { View.Click("play"); return !LevelModel.Instance.is_paused && Table.Start_animation_finished; });
		Wait(1f);
		LevelModel.Instance.level.stars = new[] { 1000000, 2000000, 3000000 };
	}

	// A table card played on the open card by its name, as the Player clicks it, its rank one above it.
	static Card PlayOne(Card card)
	{
		// The face is one rank above the open card, wrapping from K to A.
		card.ApplyFace(Ranks[(Array.IndexOf(Ranks, Open) + 1) % 13]);
		Click("card_" + card.id);
		return card;
	}

	static void PlayAll(params int[] ids)
	{
		foreach (int id in ids)
			Assert.True(PlayOne(Cards[id]).killed);
	}

	// The table cards a click can play (face up, uncovered, no obstacle), wild cards aside.
	static List<Card> Playable() => new List<Card>(Array.FindAll(Cards, c => c.activated && !c.killed && !c.Wild()));

	// A card under an obstacle, uncovered by the cards over it, stays blocked (no click takes it) until its cure
	// cards are played; the cure's effect then flies or grows over the table (anim) and frees it.
	static void Cured<TObstacle, TAnim>(string device, int level, int card, int[] covers, params int[] cures)
		where TObstacle : Component where TAnim : Component
	{
		Start(device, level);
		Card blocked = Cards[card];
		Assert.NotNull(blocked.GetComponentInChildren<TObstacle>());
		PlayAll(covers);
		// Uncovered and face up but not activated: only the obstacle is holding the card.
		Assert.True(blocked.Over_cards == 0 && blocked.face_visible && !blocked.activated);
		// View.Click returns false when the click took nothing.
		Assert.False(View.Click("card_" + card));
		PlayAll(cures);
		Assert.NotNull(Table.GetComponentInChildren<TAnim>());
		// The cure frees the card only after its animation has run.
		Play.Until(() => blocked.activated);
		Wait(0.1f);
		Assert.Null(blocked.GetComponentInChildren<TObstacle>());
		Assert.True(PlayOne(blocked).killed);
	}

	[Fact]
	public void WaxSandAndInfectionBlockACardUntilTheirCureCardsArePlayed()
	{
		// wax: each wax cure card melts one waxed card, the deepest first
		Cured<Wax, WaxCureAnim>("rule-wax", 4, 12, new[] { 21, 22 }, 23, 26, 27);
		// The three cures melted every waxed card.
		Assert.Empty(Table._tcc_cs.wax_cards);
		// sand: one sand cure card blows all the sand away, and the other cure cards are plain cards then
		Cured<Sand, SandCure>("rule-sand", 6, 11, new[] { 20, 21 }, 18);
		// After the sand is gone, card 14 no longer counts as a sand cure.
		Assert.True(Table._tcc_cs.sand_cards.Count == 0 && !Cards[14].Sand_cure());
		// infection: each cure card heals one infected card
		Cured<Infected, InfectedCure>("rule-infected", 18, 17, new[] { 26, 27 }, 18);
		// One cure heals one card, so two infected cards remain.
		Assert.Equal(2, Table._tcc_cs.infected_cards.Count);
	}

	[Fact]
	public void CobwebTakesTwoHitsWoodBreaksAsCardsArePlayedAndGoalCardsCountDown()
	{
		// a cobweb card: the first hit cuts the web and doubles the open card, the second takes the card
		Start("rule-cobweb", 8);
		PlayAll(19, 20);
		Card web = Cards[10];
		Assert.True(web.activated && web.Cobweb());
		string open = Open;
		PlayOne(web);
		Assert.False(web.killed);
		// The cut leaves the open card as it was and records "double 1" as the last move.
		Assert.Equal(new[] { open, "double 1" }, new[] { Open, TheDeck.Moves_history[TheDeck.Moves_history.Count - 1] });
		Wait(0.5f);
		Assert.Null(web.GetComponentInChildren<Cobweb>());
		Click("card_10");
		Assert.True(web.killed);

		// wood: each card played breaks a piece off the wooden cards (a deal puts one back); the last one freed them
		Start("rule-wood", 14);
		Card wood = Cards[9];
		Func<int> planks = () => Array.FindAll(wood.GetComponentInChildren<CardWood>().woods, w => w.enabled).Length;
		Assert.Equal(4, planks());
		PlayAll(18, 19, 20);
		Wait(1f);
		// Three cards played: 4 planks - 3 = 1, and the model agrees with the view.
		Assert.Equal(new[] { 1, 1 }, new[] { LevelModel.Instance.actual_wood_pieces, planks() });
		Assert.True(wood.face_visible && !wood.activated && wood.Over_cards == 0);
		Click("deck");
		Wait(1f);
		// The deck click puts one plank back: 1 becomes 2.
		Assert.Equal(2, planks());
		PlayAll(21, 22);
		Wait(1f);
		// Two more cards take 2 planks to 0, which frees card 9 and also card 10.
		Assert.True(planks() == 0 && wood.activated && Cards[10].activated);
		Assert.True(PlayOne(wood).killed);

		// goal cards: each one taken counts the goal task down
		Start("rule-goal", 2);
		Assert.Equal("3", Text("Game/Task_info/task_goal/value"));
		PlayAll(12, 13, 14, 6, 7, 2);
		// Of the six cards played, one was a goal card: 3 becomes 2, in the model and on the
		// label.
		Assert.Equal(new[] { "2", "2" }, new[] { LevelModel.Instance.active_goal_cards.ToString(), Text("Game/Task_info/task_goal/value") });
	}

	static Color Tint(string button) => GameObject.Find("hud/" + button + "/icon").GetComponent<UISprite>().color;
	static string Cure(string button) => GameObject.Find("hud/" + button).GetComponent<CureBtn>()._cure_type;

	[Fact]
	public void CureButtonsShowForTheTablesObstaclesCureAllOfAKindAndGreyOutWithoutCash()
	{
		// level 15 has cobweb and wax: one button each; the cobweb cure is owned, the wax cure can't be paid
		ServerGame.Player player = OnServer("rule-cures");
		// Set on the server before Start, so the game loads these values.
		player.Items["cure_all_cobweb"] = 1;
		player.Cash = 0;
		Start("rule-cures", 15);
		Assert.Equal(new[] { AppConfig.BOOST_CURE_ALL_COBEWEB, AppConfig.BOOST_CURE_ALL_WAX }, new[] { Cure("cure_1"), Cure("cure_2") });
		Assert.False(Shown("hud/cure_3"));
		// White means owned, gray means it cannot be paid for.
		Assert.Equal(new[] { Color.white, Color.gray }, new[] { Tint("cure_1"), Tint("cure_2") });
		PlayOne(Playable()[0]);
		Wait(0.1f);
		Assert.Equal(Color.white, Tint("cure_1"));

		// the owned cure takes every cobweb off, greys, and goes with the next move; once the player has the cash,
		// the wax cure is bought on the server, and goes with the last wax
		Click("cure_1");
		Wait(0.5f);
		Assert.Equal(new[] { 0, 0 }, new[] { Table.GetCobwebCardsCount(), AppModel.Instance.items_library[AppConfig.BOOST_CURE_ALL_COBEWEB].quantity });
		Assert.Equal(Color.gray, Tint("cure_1"));
		PlayOne(Playable()[0]);
		Assert.True(!Shown("hud/cure_1") && Tint("cure_2").Equals(Color.gray));
		// Cash is set on the server and in the client, and Updated lets the HUD tint the button
		// again.
		player.Cash = PlayerModel.Instance.player.cash = 20;
		PlayerModel.Instance.Updated();
		Wait(2f);
		Assert.Equal(Color.white, Tint("cure_2"));
		Click("cure_2");
		// The wax cure costs 5: 20 becomes 15 on both sides.
		Play.Until(() => PlayerModel.Instance.player.cash == 15 && player.Cash == 15);
		Play.Until(() => Array.TrueForAll(Cards, c => c.GetComponentInChildren<Wax>() == null));
		Assert.False(Shown("hud/cure_2"));

		// ice: a cure card cracks it, the ice cure breaks it all
		Start("rule-ice", 12);
		PlayAll(25, 26);
		Assert.True(Cards[16].GetComponentInChildren<Ice>() != null && !Cards[16].activated);
		// Read before the click, since the ice cure's price leaves the server's cash only later.
		int cash = OnServer("rule-ice").Cash;
		Click("cure_1");
		Assert.NotNull(Table.GetComponentInChildren<IceCure>());
		Play.Until(() => Cards[16].activated);
		Wait(0.5f);
		Assert.True(Table._tcc_cs.ice_cards.Count == 0 && Array.TrueForAll(Cards, c => c.GetComponentInChildren<Ice>() == null));
		// The purchase call is still in flight, so the test waits until the server shows it.
		Play.Eventually(cash - 5, () => OnServer("rule-ice").Cash);
		Assert.False(Shown("hud/cure_1"));
	}

	static string Quantity(string booster) => Shown("hud/" + booster + "/quantity/badge") ? Text("hud/" + booster + "/quantity/badge/count") : "0";

	[Fact]
	public void BoostersActOnTheTableFromPermanentItemsGiftsOrCash()
	{
		// the wizard from a permanent item, the dwarf from a friend's gift, the goblin and the elf for cash
		ServerGame.Player player = OnServer("rule-boosters");
		player.Items["permanent_wizard"] = 1;
		// A gift stamped with the server's current time.
		player.Gifts["dwarf"] = new ServerGame.Gift { Quantity = 1, Timestamp = Play.Server.Game.Now };
		Start("rule-boosters", 5);
		// The wizard comes from the item and the dwarf from the gift; the goblin and the elf are
		// not owned.
		Assert.Equal(new[] { "1", "0", "1", "0" }, new[] { Quantity("wizard"), Quantity("goblin"), Quantity("dwarf"), Quantity("elf") });

		// the price tip on a long press
		GameObject wizard = GameObject.Find("hud/wizard");
		UICamera.Press(wizard, true);
		// A press held for 0.8 s brings up the tooltip.
		Wait(0.8f);
		Assert.Equal(new[] { "Wizard", "3", "Changes the open card." }, new[] { Text("hud/wizard/tooltip(Clone)/title"),
			Text("hud/wizard/tooltip(Clone)/price"), Text("hud/tooltip(Clone)/description") });
		UICamera.Press(wizard, false);
		Wait(0.1f);
		Assert.Null(GameObject.Find("hud/tooltip(Clone)"));

		// the wizard crosses the screen and shuffles the face-up cards
		List<Card> up = Table._tcc_cs.VisibleCards();
		// Known faces, so a shuffle can be told from a deal.
		for (int i = 0; i < up.Count; i++)
			up[i].ApplyFace(Ranks[i % 13]);
		Click("wizard");
		Assert.True(Exists(typeof(AnimWizardContainer)));
		Wait(2f);
		List<string> dealt = up.ConvertAll(c => Ranks[up.IndexOf(c) % 13]), faces = up.ConvertAll(c => c.getFace());
		// Shuffled means the order changed but the same faces are still there.
		Assert.NotEqual(dealt, faces);
		dealt.Sort();
		faces.Sort();
		Assert.Equal(dealt, faces);
		// The wizard came from the item, so the cash is untouched.
		Assert.Equal(new[] { "0", "20" }, new[] { Quantity("wizard"), player.Cash.ToString() });

		// the dwarf strikes two cards off the table; the gift is used on the server
		int left = Table.RemainingCards();
		Click("dwarf");
		Assert.Equal(left - 2, Table.RemainingCards());
		Play.Until(() => player.Gifts["dwarf"].Quantity == 0 && PlayerModel.Instance.gifts_received["dwarf"].quantity == 0);
		Wait(2.5f);

		// the goblin, paid on the server, turns every card face up
		Click("goblin");
		Play.Until(() => Array.TrueForAll(Cards, c => c.killed || c.face_visible));
		// The goblin costs 3: 20 becomes 17.
		Play.Eventually(new[] { 17, 17 }, () => new[] { player.Cash, PlayerModel.Instance.player.cash });
		Wait(2.5f);

		// the elf, paid too, takes the card the player picks next, matching or not
		Click("elf");
		Card picked = Playable()[0];
		// Six ranks away is neither one above nor one below, so the card would not match without
		// the elf.
		picked.ApplyFace(Ranks[(Array.IndexOf(Ranks, Open) + 6) % 13]);
		Assert.NotNull(picked.GetComponentInChildren<ViewFinderManager>());
		Click("card_" + picked.id);
		// The elf costs 4: 17 becomes 13.
		Play.Until(() => picked.killed && player.Cash == 13);

		// without the cash, the cash shop
		PlayerModel.Instance.player.cash = 0;
		Wait(2.5f);
		Click("goblin");
		Play.Until(() => Shown("cash"));
	}

	// The incidental booster now shown: its icon's panel, which tells good or bad, and deck cards or table cards.
	static string Event(IncidentalBoosterController ib) => ib.ib_positive_add_p.enabled ? "add" : ib.ib_positive_show_p.enabled ? "show" :
		ib.ib_negative_remove_p.enabled ? "remove" : ib.ib_negative_hide_p.enabled ? "hide" : null;

	[Fact]
	public void AnIncidentalBoosterComesEveryFewMovesAndActsWhenItsCardIsTakenOrItsTimeRunsOut()
	{
		Start("rule-incidental", 3);
		IncidentalBoosterController ib = GameObject.Find("Game/table/incidental_booster").GetComponent<IncidentalBoosterController>();
		LevelVO level = LevelModel.Instance.level;
		level.i_b_percent = new[] { 100, 0, 0 };	// the first one good (when the chance taken as the level began gives none)
		Func<int> covered = () => Table._tcc_cs.VisibleCards().FindAll(c => !c.activated && c.Over_cards > 0).Count;
		for (int moves = 0, seen = 0; seen < 2; seen++)
		{
			// every i_b_moves cards played, the chance of an event (level.i_b_percent) comes round, on a card to play
			for (; Event(ib) == null; moves++)
			{
				// A bound on the moves, so a booster that never comes fails the test instead of
				// looping.
				Assert.True(moves < 3 * level.i_b_moves, "no incidental booster");
				PlayOne(Playable().Find(c => c.childs_ids.Count > 0) ?? Playable()[0]);
			}
			// Events come only on multiples of i_b_moves.
			Assert.Equal(0, moves % level.i_b_moves);
			Card card = ib.I_b_card;
			string kind = Event(ib);
			IBIcon icon = GameObject.Find("incidental_booster/ib_" + (kind == "add" || kind == "show" ? "positive_" : "negative_") + kind).GetComponent<IBIcon>();
			Assert.Equal(card.transform.localPosition.x, icon.transform.localPosition.x);
			int deck = TheDeck.NumberOfRemainingCards(), shown = covered();
			if (kind == "add" || kind == "show")
			{
				// a good one: the card taken in time adds cards to the deck, or turns hidden cards face up
				PlayOne(card);
				int hidden = Table._tcc_cs.HiddenCards().Count;
				Wait(2f);
				// "add" grows the deck by strength; "show" turns up min(hidden, strength), so the
				// count never goes below zero.
				Assert.Equal(kind == "add" ? deck + level.i_b_strength[0] : hidden - Math.Min(hidden, level.i_b_strength[0]),
					kind == "add" ? TheDeck.NumberOfRemainingCards() : Table._tcc_cs.HiddenCards().Count);
				level.i_b_percent = new[] { 0, 100, 0 };	// the next one bad
				// The card taken counted as a move, so the count goes on from 1; the bad branch
				// plays none and restarts at 0.
				moves = 1;
			}
			else
			{
				// a bad one: its ring runs down; then it takes cards from the deck, or turns face-up covered cards back
				Wait(level.i_b_time / 2f);
				// Halfway through i_b_time, the ring is about half full.
				Assert.InRange(icon.ring.fillAmount, 0.3f, 0.7f);
				// The other half of the time, plus 2 s for the effect to finish.
				Wait(level.i_b_time / 2f + 2f);
				Assert.Equal(kind == "remove" ? deck - level.i_b_strength[1] : shown - Math.Min(shown, level.i_b_strength[1]),
					kind == "remove" ? TheDeck.NumberOfRemainingCards() : covered());
				level.i_b_percent = new[] { 100, 0, 0 };	// the next one good
				moves = 0;
			}
			Assert.True(Event(ib) == null && !card._ib_mode);
		}
	}

	[Fact]
	public void ADangerHidesAsManyFaceUpCoveredCardsAsItsStrength()
	{
		// a good incidental booster has turned as many covered cards face up as the bad one's strength turns face down
		Start("rule-hide", 3);
		int strength = LevelModel.Instance.level.i_b_strength[1];
		Func<List<Card>> covered = () => Table._tcc_cs.VisibleCards().FindAll(c => !c.activated && c.Over_cards > 0);
		Table.UncoverXCards(strength, Vector3.zero);
		Wait(2f);
		Assert.Equal(strength, covered().Count);
		Table.HideXCards(strength, Vector3.zero);
		Wait(2f);
		Assert.Empty(covered());
	}

	[Fact]
	public void AWildCardCoveredAgainByAnUndoneMoveIsLitWhenUncovered()
	{
		// level 9: the wild card under cards 26 and 27 is dimmed when an undo covers it again, and lit once it is free
		Start("rule-wild-lit", 9);
		Card wild = Cards[17];
		CardFace face = wild.GetComponentsInChildren<CardFace>(true)[0];
		PlayAll(26, 27);
		Click("undo");
		Wait(1f);
		Assert.True(!wild.activated && face.wild.alpha < 1f);
		// The undo put back only card 27.
		PlayAll(27);
		Assert.True(wild.activated);
		Assert.Equal(new[] { 1f, 1f }, new[] { face.wild.alpha, face.num_front_bg.alpha });
	}

	[Fact]
	public void AWildCardIsCollectedIntoTheCubbyAndPlayedFromThePicker()
	{
		// the player has a wild 5 from a level before; level 9 (the player's last) has two wild cards
		ServerGame.Player player = OnServer("rule-wild");
		player.Items["wild_5"] = 1;
		Start("rule-wild", 9);
		Assert.True(Shown("hud/wild_cards/cards/wild_5"));
		Card wild = Cards[17];
		Assert.True(wild.Wild() && wild.getFace() != "5");
		PlayAll(26, 27);
		Click("card_17");
		// WILD_CARDS is indexed by rank: the wild card's face gives its item, whose quantity is
		// now 1.
		Assert.Equal(1, AppModel.Instance.items_library[AppConfig.WILD_CARDS[Array.IndexOf(Ranks, wild.getFace())]].quantity);
		Wait(0.6f);
		Assert.True(Shown("hud/wild_cards/cards/wild_" + wild.getFace()));

		// the cubby opens the picker: the cards of every rank, the owned ones to play; its arrows slide it
		Click("hud/wild_cards/cards/wild_5");
		Play.Until(() => Shown("Pop Ups Controller/wild_cards"));
		Wait(0.5f);
		Card[] picker = GameObject.Find("wild_cards/carousel").GetComponentsInChildren<Card>();
		// One picker card for each of the 13 ranks.
		Assert.Equal(13, picker.Length);
		float x = picker[0].transform.localPosition.x;
		Click("wild_cards/right");
		Wait(0.1f);
		Assert.NotEqual(x, picker[0].transform.localPosition.x);

		// a card picked is played as the open card, and leaves the player's items on the server
		Click("carousel/wild_5");
		Assert.True(Open == "5" && !Shown("Pop Ups Controller/wild_cards"));
		Play.Until(() => player.Items["wild_5"] == 0 && AppModel.Instance.items_library["wild_5"].quantity == 0);
		Wait(0.6f);
		Assert.True(!Shown("hud/wild_cards/cards/wild_5") && Shown("hud/wild_cards/cards/wild_" + wild.getFace()));
	}

	[Fact]
	public void TheBoostersTakenBeforeTheLevelAndThePermanentOnesWorkFromItsStart()
	{
		// owned, the pre-level boosters are taken in the pre-level popup; the permanent ones always work
		ServerGame.Player player = OnServer("rule-prelevel");
		foreach (string item in new[] { "extra_cards", "extra_joker", "save_card", "wild_card", "extra_time", "undo", "highlight_deck", "highlight_matched" })
			player.Items[item] = 1;
		Start("rule-prelevel", 13);
		// five more cards, a second joker, the save slot, a wild card on the table, a minute more (3:xx of 3:00)
		Assert.Equal(new object[] { LevelModel.Instance.level.cards_deck - 1 + 5, 2, true, 1, "3" }, new object[] { TheDeck.NumberOfRemainingCards(),
			TheDeck.AvailableJokers(), TheDeck.save_slot.activeSelf, Array.FindAll(Cards, c => c.Wild()).Length, Text("Game/level_time/minutes") });

		// the table cards that match the open card are lit, and the deck when none does
		CardOperations rules = new CardOperations();
		foreach (Card card in Playable())
			Assert.Equal(rules.CompareCards(Open, card.getFace()), card.highlight.enabled);
		foreach (Card card in Array.FindAll(Cards, c => c.activated && !c.killed))
			card.ApplyFace(Ranks[(Array.IndexOf(Ranks, TheDeck._cards[TheDeck._cards.Count - 1].getFace()) + 6) % 13]);
		Click("deck");
		Assert.True(TheDeck._cards[TheDeck._cards.Count - 1].highlight.enabled);

		// two moves are undone for free
		int cash = player.Cash;
		PlayOne(Playable()[0]);
		Click("undo");
		PlayOne(Playable()[0]);
		Click("undo");
		Wait(1f);
		// With the undo item the two undos are free: the cash is unchanged on both sides.
		Assert.Equal(new[] { cash, cash }, new[] { PlayerModel.Instance.player.cash, player.Cash });

		// blitz: a joker to start with, all the slots open, jokers and cards in the deck
		player = OnServer("rule-preblitz");
		foreach (string item in new[] { "start_with_joker", "unlock_all_slotes", "add_jokers", "add_cards_and_joker" })
			player.Items[item] = 1;
		Start("rule-preblitz", 16);
		// start_with_joker makes the open card "JO", and unlock_all_slotes opens 3 open slots.
		Assert.Equal(new object[] { "JO", 3, LevelModel.Instance.level.cards_deck - 3 + 2 + 3, 3 }, new object[] { Open,
			TheDeck.OpenCardsValues().FindAll(v => v != "").Count, TheDeck.NumberOfRemainingCards(), TheDeck._cards.FindAll(c => c.getFace() == "JO").Count });
		Assert.True(Array.TrueForAll(Cards, c => !c.Key));
	}

	[Fact]
	public void OnAFriendHelperLevelTheFerryBringsCardsWhenTheDeckRunsOut()
	{
		// level 7: FRIEND_HELPER "7_100_5_3", a friend comes for sure when no card is left, with three
		Start("rule-friend", 7);
		FriendHelperVO helper = AppConfig.Instance.FRIEND_HELPER[7];
		// The deck is drawn dry, and the ferry must not come before it is empty.
		for (; TheDeck.NumberOfRemainingCards() > 0; Click("deck"))
			Assert.False(Exists(typeof(FerryFriendHelper)));
		Assert.True(Exists(typeof(FerryFriendHelper)));
		Assert.True(Shown("Game/end_level") && !Shown("Game/deck/deck_counter"));
		// The ferry refills the deck with cards_add cards.
		Play.Until(() => TheDeck.NumberOfRemainingCards() == helper.cards_add);
		Assert.True(LevelModel.Instance.has_friend_helped && View.Show().Contains("+3"));
		Assert.True(!Shown("Game/end_level") && Shown("Game/deck/deck_counter"));
		Play.Until(() => !Exists(typeof(FerryFriendHelper)));
		Click("deck");
		// One card drawn: cards_add - 1.
		Assert.Equal(helper.cards_add - 1, TheDeck.NumberOfRemainingCards());
	}

	// The texts of the arrows that point the way.
	static List<string> Arrows() => new List<UnityEngine.Object>(UnityEngine.Object.FindSceneObjectsOfType(typeof(TutorialView)))
		.ConvertAll(o => ((TutorialView)o).label_go.GetComponent<UILabel>().text);

	[Fact]
	public void TheFirstLevelsPointTheWayAndTheBoosterTutorialsMakeTheirBoosterWorkForFree()
	{
		// level 1: the arrow points at a card to play, or at the deck when there is none
		Start("rule-tutorial", 1);
		bool match = Playable().Exists(c => new CardOperations().CompareCards(Open, c.getFace()));
		// Which text is shown depends on whether any playable card matches the open card.
		Assert.Equal(new[] { match ? "Tap a card one higher or one lower than the open card." : "No match? Tap the deck for a new card." }, Arrows());

		// level 3: the table to clear, then a task to tap, which shows its hint
		Start("rule-tutorial", 3);
		Assert.Contains("Clear the table to win the level.", Arrows());
		PlayOne(Playable()[0]);
		Wait(0.1f);
		Assert.True(Arrows().Contains("Tap a task to see what to do.") && !Arrows().Contains("Clear the table to win the level."));
		Click("task_deck");
		Wait(0.5f);
		Assert.Contains("Keep 2 cards in the deck", View.Show());

		// level 7: the wizard's tutorial circles it (a click beside it does nothing); the circle's click makes it work, free
		int cash = OnServer("rule-tutorial").Cash;
		Start("rule-tutorial", 7);
		Assert.Equal(new[] { "Wizard", "Changes the open card." }, new[] { Text("tutorial_overlay/text/title"), Text("tutorial_overlay/text/description") });
		Click("tutorial_overlay");
		// A click on the overlay outside the circle leaves the tutorial up.
		Assert.True(Shown("tutorial_overlay"));
		Click("circle");
		Assert.True(!Shown("tutorial_overlay") && Exists(typeof(AnimWizardContainer)));
		Wait(2f);
		// Made to work by the tutorial, the wizard is free: cash unchanged, quantity 0.
		Assert.Equal(new[] { cash.ToString(), "0" }, new[] { PlayerModel.Instance.player.cash.ToString(), Quantity("wizard") });

		// level 29: the sand cure's tutorial circles its button, and the click blows the sand away
		Start("rule-tutorial", 29);
		Assert.Equal(new[] { "Sand Cure", AppConfig.BOOST_CURE_ALL_SAND }, new[] { Text("tutorial_overlay/text/title"), Cure("cure_1") });
		Click("circle");
		Play.Until(() => Array.TrueForAll(Cards, c => c.GetComponentInChildren<Sand>() == null));
		// The sand cure from the tutorial does not charge the server.
		Assert.Equal(cash, OnServer("rule-tutorial").Cash);
	}

	[Fact]
	public void TheTutorialPanelShowsTheObstacleOnADemoCardAndItsCure()
	{
		// level 4 (TUTORIALS "2_4"): wax on a demo card, melted, then back
		Play.ToLevel("rule-demo", 4);
		Play.Until(() => Shown("Pop Ups Controller/tutorial"));
		Assert.Equal(new[] { "Wax", "A card in wax can not be played." }, new[] { Text("Pop Ups Controller/tutorial/title"), Text("Pop Ups Controller/tutorial/text_1") });
		Wait(0.5f);
		Card demo = GameObject.Find("Pop Ups Controller/tutorial/demo").GetComponentInChildren<Card>();
		Func<bool> waxed = () => demo.GetComponentInChildren<Wax>() != null;
		Assert.True(waxed());
		// Waxed at 0.5 s, melted by 2.5 s, and waxed again by 7.5 s.
		Wait(2f);
		Assert.False(waxed());
		Wait(5f);
		Assert.True(waxed());
		Click("play");
		Play.Until(() => Shown("task_panel") && !Shown("Pop Ups Controller/tutorial"));

		// level 14 ("6_14"): the wood's planks break one by one
		Play.ToLevel("rule-demo", 14);
		Play.Until(() => Shown("Pop Ups Controller/tutorial"));
		Assert.Equal("Wood", Text("Pop Ups Controller/tutorial/title"));
		Wait(0.5f);
		CardWood wood = GameObject.Find("Pop Ups Controller/tutorial/demo").GetComponentInChildren<CardWood>();
		Func<int> planks = () => Array.FindAll(wood.woods, w => w.enabled).Length;
		Assert.Equal(4, planks());
		// One plank breaks by 3.3 s and another by 4.3 s.
		Wait(2.8f);
		Assert.Equal(3, planks());
		Wait(1f);
		Assert.Equal(2, planks());
	}
}
