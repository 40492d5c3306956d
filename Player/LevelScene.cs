/*
 * Builds a level's scene in code: a root "UI Root (2D)" made inactive, holding the Game object
 * with its table, deck, HUD, popups, score and buttons, and fills every component's fields with
 * the objects it works with. The card and tooltip prefabs are made once and handed to the table,
 * deck, HUD and panels. The order of steps matters: the popups controller exists before the
 * incidental booster and HUD take it, the deck and HUD before the tutorial overlay and panels, and
 * waking the root comes last so every field is set before Awake and OnEnable run.
 */
using UnityEngine;

// "LevelScene": a level of LevelModel played from its deal to its result. Game runs it: the table (TableWithCards
// with its TableCardsContainer and incidental booster), the deck, the streak, the timer, the tasks, the score, the
// undo and end buttons; HUDGame holds the boosters and menus; "Pop Ups Controller" opens the popups (LevelPanels).
public static class LevelScene
{
	public static void Build()
	{
		// The root starts inactive, so components added beneath it don't wake while their fields
		// are still empty.
		GameObject ui = Make.Root("UI Root (2D)");
		MapScene.DebugConsole(ui);
		// One card prefab serves the table's card containers, the deck, the HUD and the level's
		// panels.
		GameObject card = LevelPrefabs.Card();
		GameObject tooltip = MapPrefabs.Tooltip();

		GameObject gameGo = Make.Child(ui, "Game");
		gameGo.AddComponent<RemoteManager>();
		Game game = gameGo.AddComponent<Game>();

		PopUpsControllerGame popups = Make.Child<PopUpsControllerGame>(ui, "Pop Ups Controller");
		popups.audioSource = popups.gameObject.AddComponent<AudioSource>();
		popups.fakeAudioSource = Make.Child<AudioSource>(popups.gameObject, "fake_audio");
		// The waiting spinner is built hidden.
		popups.waiting = Make.Child<WaitingManager>(popups.gameObject, "waiting", false);
		popups.waiting.panel = popups.waiting.gameObject.AddComponent<UIPanel>();
		popups.waiting.back = Make.Sprite(popups.waiting.gameObject, "back", "black").gameObject;
		Make.Sprite(popups.waiting.gameObject, "spinner", "waiting_spinner");

		GameObject tableGo = Make.Child(gameGo, "table");
		tableGo.transform.localPosition = new Vector3(-360f, 300f, 0f);
		TableWithCards table = tableGo.AddComponent<TableWithCards>();
		table.card_cont_pf = card;
		LevelPrefabs.TableEffects(table);
		// The time line sits inside the cards container, with its line and the two holders at its
		// ends.
		TableCardsContainer cards = Make.Child<TableCardsContainer>(tableGo, "cards");
		cards.time_line = Make.Child<TimeLine>(cards.gameObject, "time_line");
		cards.time_line.line = Make.Sprite(cards.time_line.gameObject, "line", "time_line");
		cards.time_line.leftHolder = Make.Sprite(cards.time_line.gameObject, "left", "time_line_holder");
		cards.time_line.rightHolder = Make.Sprite(cards.time_line.gameObject, "right", "time_line_holder");
		// The table and the incidental booster both point at this same cards container.
		table.table_cards_container = cards.gameObject;
		IncidentalBoosterController ib = Make.Child<IncidentalBoosterController>(tableGo, "incidental_booster");
		ib.table_cards_container_go = cards.gameObject;
		ib.pop_ups_controller_cs = popups;
		// IBIcon uses each name both for the child object and for its icon's sprite.
		ib.ib_positive_add_go = IBIcon(ib.gameObject, "ib_positive_add");
		ib.ib_positive_show_go = IBIcon(ib.gameObject, "ib_positive_show");
		ib.ib_negative_remove_go = IBIcon(ib.gameObject, "ib_negative_remove");
		ib.ib_negative_hide_go = IBIcon(ib.gameObject, "ib_negative_hide");
		table.i_b_controller_go = ib.gameObject;

		Deck deck = LevelPrefabs.Deck(gameGo, card, tooltip);
		deck.transform.localPosition = new Vector3(-100f, -330f, 0f);
		HUDGame hud = LevelHud.Hud(ui, popups.gameObject, game, tableGo, card, tooltip);
		table.hud_game = hud.gameObject;
		// The tutorial overlay needs the deck's joker container, so the deck has to be built
		// first.
		popups.tutorialPanel = LevelHud.TutorialOverlay(ui, hud, game, deck.joker_container.GetComponent<JokerContainer>());
		// The panels are built after the HUD because they take its object.
		popups.panels = LevelPanels.All(popups, gameGo, hud.gameObject, card);

		game.pop_ups_controller = popups.gameObject;
		game.deck = deck.gameObject;
		game.table_with_cards = tableGo;
		game.series_counter = LevelHud.Streak(gameGo).gameObject;
		game.level_time = LevelHud.Timer(gameGo).gameObject;
		game.task_info = LevelHud.Tasks(gameGo).gameObject;
		game.tooltip_pf = tooltip;
		// The same tooltip prefab serves phones and the other layout; likewise one tutorial view
		// serves both.
		game.tooltip_phones_pf = tooltip;
		game.tutorial_view_pf = LevelPrefabs.TutorialView();
		game.tutorial_view_mobile_pf = game.tutorial_view_pf;
		game.elf_anim_pf = LevelPrefabs.Anim<Transform>("elf_anim");
		game.ferry_friend_helper_pf = Make.Prefab("ferry_friend");
		game.ferry_friend_helper_pf.AddComponent<FerryFriendHelper>().cards_label = Make.Label(game.ferry_friend_helper_pf, "cards");
		game.bottom_left_anchor = Make.Child(gameGo, "bottom_left");
		game.bottom_deck_ui = Make.Sprite(gameGo, "bottom_deck", "bottom_deck");
		game.bottom_boosters_ui = Make.Sprite(gameGo, "bottom_boosters", "bottom_boosters");
		game.bottom_wild_ui = Make.Sprite(gameGo, "bottom_wild", "bottom_wild");
		game.deck_puzzle_right_decor = Make.Sprite(gameGo, "deck_puzzle_decor", "deck_decor");
		game.wild_puzzle_right_decor = Make.Sprite(gameGo, "wild_puzzle_decor", "wild_decor");
		// The blitz decorations start disabled while the puzzle ones stay enabled.
		game.deck_blitz_right_decor = Make.Sprite(gameGo, "deck_blitz_decor", "deck_decor");
		game.deck_blitz_right_decor.enabled = false;
		game.deck_blitz_left_panel = Make.Sprite(gameGo, "deck_blitz_panel", "deck_panel");
		game.deck_blitz_left_panel.enabled = false;
		game.boosters_left_decor = Make.Sprite(gameGo, "boosters_left_decor", "boosters_decor");
		game.boosters_top_decor = Make.Sprite(gameGo, "boosters_top_decor", "boosters_decor");
		game.sand_decor_puzzle = Make.Child<UIPanel>(gameGo, "sand_decor_puzzle");
		game.sand_decor_blitz = Make.Child<UIPanel>(gameGo, "sand_decor_blitz");
		// The blitz sand panel starts disabled and the puzzle one stays enabled.
		game.sand_decor_blitz.enabled = false;
		game.points = Make.Child<PointsIngame>(gameGo, "points");
		// The score label starts at "0".
		game.points.number = Make.Label(game.points.gameObject, "score", "0");
		game.points.icon = Make.Sprite(game.points.gameObject, "icon", "points_icon");
		LevelNumberIngame number = Make.Child<LevelNumberIngame>(gameGo, "level_number");
		number.number = Make.Label(number.gameObject, "number");
		number.background = Make.Sprite(number.gameObject, "background", "level_number_bg");
		game.colliderBlocker = Make.Child<BoxCollider>(gameGo, "blocker");
		// The blocking collider starts off.
		game.colliderBlocker.enabled = false;

		// The undo button's click comes from its ClickSender; UndoBtn holds the button sprite and
		// the buy icon next to it.
		ClickSender undo = Make.Sender(gameGo, "undo");
		UndoBtn undoBtn = undo.gameObject.AddComponent<UndoBtn>();
		undoBtn.btn_go = Make.Sprite(undo.gameObject, "button", "undo_button");
		undoBtn.buy_icon_go = Make.Sprite(undo.gameObject, "buy_icon", "buy_icon");
		game.undo_btn_go = undo.gameObject;
		game.end_level_btn_go = Make.Sender(gameGo, "end_level").gameObject;
		game.buy_cards_btn_go = Make.Sender(gameGo, "buy_cards").gameObject;

		// Waking the root runs Awake and OnEnable on every active object under it, with Start
		// following on the next frame.
		Make.Wake(ui);
	}

	// An incidental booster's icon over a table card, shown by enabling its panel; its ring counts the time down.
	static GameObject IBIcon(GameObject parent, string name)
	{
		GameObject go = Make.Child(parent, name);
		go.AddComponent<UIPanel>();
		// Each icon gets its own panel and a ring sprite, which is held by the IBIcon component.
		go.AddComponent<IBIcon>().ring = Make.Sprite(go, "ring", "ib_ring");
		Make.Sprite(go, "icon", name);
		return go;
	}
}
