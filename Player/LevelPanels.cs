/*
 * Builds the level's popups under the popup controller's object and returns them as one array.
 * Each builder makes a child through Panel, adds the popup's component and fills its fields with
 * labels, sprites and ClickSenders made by Make, so the component finds its parts through those
 * fields and not by searching. All runs the builders and then joins the result with
 * FriendPanels.InLevel's three popups through MapPanels.Concat. "completed" and "result" share one
 * builder and differ only in the Fail component.
 */
using UnityEngine;

// The level's popups, each an inactive child of "Pop Ups Controller" that PopUpsControllerGame opens by name.
public static class LevelPanels
{
	/// <summary>
	/// game goes to the exit and wild-card popups, hud only to the wild-card popup, and card only
	/// to the tutorial's demo.
	/// </summary>
	public static GameObject[] All(PopUpsControllerGame popups, GameObject game, GameObject hud, GameObject card)
	{
		GameObject go = popups.gameObject;
		// The connection popup has no component of its own, only a label with a fixed message, so
		// nothing wires its buttons.
		GameObject problem = Panel(go, "connection_problem");
		Make.Label(problem, "message", "No connection to the server. Please try again later.");
		// The array argument is evaluated before FriendPanels.InLevel runs, so both Result panels
		// already exist when InLevel searches for Result components and adds a leaderboard to each
		// friends_list. Building them after that call would leave both without leaderboards.
		// Eleven popups come from here and three from InLevel, fourteen in all.
		return MapPanels.Concat(new[] { Tutorial(go, card), TaskPanel(go), EndBooster(go), GameOver(go), Result(go, "completed"),
			Result(go, "result"), Pause(go), Exit(go, game), MapPanels.Cash(go), WildCards(go, game, hud), problem }, FriendPanels.InLevel(popups));
	}

	/// <summary>
	/// Every builder goes through here, so each popup is created with the same false flag.
	/// </summary>
	static GameObject Panel(GameObject popups, string name)
	{
		return Make.Child(popups, name, false);
	}

	// "tutorial": the obstacle of the level explained, with a demo card; play goes on to the tasks.
	static GameObject Tutorial(GameObject popups, GameObject card)
	{
		GameObject go = Panel(popups, "tutorial");
		Tutorial tutorial = go.AddComponent<Tutorial>();
		tutorial.pop_ups_controller_go = popups;
		tutorial.label_txt = Make.Label(go, "title").gameObject;
		tutorial.tut_1_txt_go = Make.Label(go, "text_1").gameObject;
		tutorial.tut_2_txt_go = Make.Label(go, "text_2").gameObject;
		tutorial.tut_3_txt_go = Make.Label(go, "text_3").gameObject;
		tutorial.arrow_go = Make.Sprite(go, "arrow", "tutorial_arrow").gameObject;
		tutorial.cardContainer = Make.Child(go, "demo");
		tutorial.cardPrefab = card;
		tutorial.close_btn = Make.Sender(go, "close").gameObject;
		tutorial.play_btn = Make.Sender(go, "play").gameObject;
		return go;
	}

	// "task_panel": the level's goals, one line and one icon each; play starts the level.
	static GameObject TaskPanel(GameObject popups)
	{
		GameObject go = Panel(popups, "task_panel");
		TaskPanel panel = go.AddComponent<TaskPanel>();
		// PanelPositionInit is added but switched off, so it does nothing until some other code
		// enables it.
		go.AddComponent<PanelPositionInit>().enabled = false;
		panel.pop_ups_controller_go = popups;
		panel.bg_full = Make.Sprite(go, "bg_full", "black");
		panel.task_bg_go = Make.Sprite(go, "task_bg", "panel_bg").gameObject;
		panel.bg_1_go = Make.Sprite(go, "bg_1", "panel_bg_top").gameObject;
		panel.man_head_go = Make.Sprite(go, "man_head", "man_head").gameObject;
		panel.man_body_go = Make.Sprite(go, "man_body", "man_body").gameObject;
		panel.info_1_go = Info(go, "info_1");
		panel.info_2_go = Info(go, "info_2");
		panel.info_3_go = Info(go, "info_3");
		panel.info_4_go = Info(go, "info_4");
		panel.t_goal_go = LevelHud.TaskIcon(go, "t_goal", false).gameObject;
		panel.t_deck_go = LevelHud.TaskIcon(go, "t_deck", false).gameObject;
		panel.t_time_go = LevelHud.TaskIcon(go, "t_time", false).gameObject;
		panel.t_table_go = LevelHud.TaskIcon(go, "t_table", false).gameObject;
		panel.t_streak_go = LevelHud.TaskIcon(go, "t_streak", false).gameObject;
		panel.t_no_joker_go = LevelHud.TaskIcon(go, "t_no_joker", false).gameObject;
		panel.play_btn_go = Make.Sender(go, "play").gameObject;
		return go;
	}

	static GameObject Info(GameObject parent, string name)
	{
		GameObject go = Make.Label(parent, name).gameObject;
		// Each info line starts inactive, so none is shown until something activates it.
		go.SetActive(false);
		return go;
	}

	// "end_booster": out of cards or time, more of them for cash, or the level ends.
	static GameObject EndBooster(GameObject popups)
	{
		GameObject go = Panel(popups, "end_booster");
		go.AddComponent<RemoteManager>();
		EndBoosterPopUp offer = go.AddComponent<EndBoosterPopUp>();
		offer.pop_ups_controller_go = popups;
		offer.label_txt_go = Make.Label(go, "title").gameObject;
		offer.description_txt_go = Make.Label(go, "description").gameObject;
		offer.close_btn_go = Make.Sender(go, "close").gameObject;
		ClickSender buy = Make.Sender(go, "buy");
		// The price text hangs on the buy sender's second label and not on the popup, so it moves
		// with the button.
		buy.label_2_go = Make.Label(buy.gameObject, "price").gameObject;
		offer.buy_btn_go = buy.gameObject;
		offer.exit_btn_go = Make.Sender(go, "decline").gameObject;
		return go;
	}

	// "game_over": the lost level's picture; its animation ends in GameOver.CloseMe, which opens "result".
	static GameObject GameOver(GameObject popups)
	{
		GameObject go = Panel(popups, "game_over");
		GameOver over = go.AddComponent<GameOver>();
		over.pop_ups_controller_go = popups;
		over.background = Make.Sprite(go, "background", "black");
		over.anim_go = Make.Sprite(go, "anim", "game_over").gameObject;
		// The picture grows from a tenth of its size over 1.5 seconds.
		TweenScale grow = over.anim_go.AddComponent<TweenScale>();
		grow.from = Vector3.one * 0.1f;
		grow.duration = 1.5f;
		// The receiver is the popup's object, not anim_go, because the GameOver component that
		// handles the finish lives on go.
		grow.eventReceiver = go;
		grow.callWhenFinished = "CloseMe";
		return go;
	}

	// "completed" (a won level) and "result" (a lost one, with the reason): score, coins, stars, the tasks.
	static GameObject Result(GameObject popups, string name)
	{
		GameObject go = Panel(popups, name);
		Result result = go.AddComponent<Result>();
		result.pop_ups_controller_go = popups;
		result.label_go = Make.Label(go, "title");
		result.photo = Make.Sprite(go, "photo");
		result.characterBase = Make.Sprite(go, "character_base", "character_result");
		result.characterTop = Make.Sprite(go, "character_top", "character_result_top");
		result.star_1_go = Make.Sprite(go, "star_1", "star").gameObject;
		result.star_2_go = Make.Sprite(go, "star_2", "star").gameObject;
		result.star_3_go = Make.Sprite(go, "star_3", "star").gameObject;
		result.resultsBlock = Make.Child(go, "results");
		result.successPanel = Make.Child<UIPanel>(result.resultsBlock, "success");
		result.failPanel = Make.Child<UIPanel>(result.resultsBlock, "fail");
		result.success_score = Make.Label(result.successPanel.gameObject, "score_title", "Score");
		result.success_coins = Make.Label(result.successPanel.gameObject, "coins_title", "Coins");
		result.score_value = Make.Label(result.successPanel.gameObject, "score");
		result.coins_value = Make.Label(result.successPanel.gameObject, "coins");
		result.failure_reason = Make.Label(result.failPanel.gameObject, "reason");
		result.failure_help = Make.Label(result.failPanel.gameObject, "help");
		// Only the lost-level popup gets Fail, pointed at its reason label; "completed" keeps the
		// same fail panel without it.
		if (name == "result")
			result.failPanel.gameObject.AddComponent<Fail>().fail_info = result.failure_reason.gameObject;
		result.tasksBlock = Make.Child(go, "tasks");
		// Four task rows, task_1 to task_4, each with a description and both signs; the same rows
		// serve a won and a lost level.
		result.tasks = new TaskResult[4];
		for (int i = 0; i < result.tasks.Length; i++)
		{
			TaskResult task = Make.Child<TaskResult>(result.tasksBlock, "task_" + (i + 1));
			task.description = Make.Label(task.gameObject, "description");
			task.succesSign = Make.Sprite(task.gameObject, "done", "task_done");
			task.failSign = Make.Sprite(task.gameObject, "failed", "task_failed");
			result.tasks[i] = task;
		}
		// This UIPanel's object is the friends_list that FriendPanels.InLevel later fills with a
		// FriendsList and its seven slots.
		result.friends_list_go = Make.Child<UIPanel>(go, "friends_list").gameObject;
		result.close_btn = Make.Sender(go, "close").gameObject;
		ClickSender play = Make.Sender(go, "continue");
		// The green sprite is set as the sender's colliding sprite, so the continue button takes
		// its colours from it, as the tab buttons in FriendPanels do.
		play.colliding_sprite = Make.Sprite(play.gameObject, "button", "button_green").gameObject;
		result.play_btn = play.gameObject;
		result.invite_all_btn = Make.Sender(go, "invite_all").gameObject;
		return go;
	}

	// "game_paused": the level stops until resumed.
	static GameObject Pause(GameObject popups)
	{
		GameObject go = Panel(popups, "game_paused");
		PauseGame pause = go.AddComponent<PauseGame>();
		pause.pop_ups_controller_go = popups;
		pause.label_txt = Make.Label(go, "title").gameObject;
		pause.description_txt_go = Make.Label(go, "description").gameObject;
		pause.close_btn = Make.Sender(go, "close").gameObject;
		pause.resume_btn = Make.Sender(go, "resume").gameObject;
		return go;
	}

	// "end_game": leave the level for the map, or resume it.
	static GameObject Exit(GameObject popups, GameObject game)
	{
		GameObject go = Panel(popups, "end_game");
		ExitGame exit = go.AddComponent<ExitGame>();
		exit.pop_ups_controller_go = popups;
		// ExitGame is handed the game object directly, not the HUD, unlike the wild-card popup,
		// which gets both.
		exit.game_go = game;
		exit.label_txt = Make.Label(go, "title").gameObject;
		exit.description_txt_go = Make.Label(go, "description").gameObject;
		exit.close_btn = Make.Sender(go, "close").gameObject;
		exit.resume_btn = Make.Sender(go, "resume").gameObject;
		exit.exit_btn = Make.Sender(go, "exit_now").gameObject;
		return go;
	}

	// "wild_cards": the player's wild cards in a carousel; a click plays one on the open slot.
	static GameObject WildCards(GameObject popups, GameObject game, GameObject hud)
	{
		GameObject go = Panel(popups, "wild_cards");
		WildCardsPanel panel = go.AddComponent<WildCardsPanel>();
		panel.game_go = game;
		panel.hud_game_go = hud;
		// its cards take clicks through a ClickSender
		panel.card_cont_pf = LevelPrefabs.Card();
		panel.card_cont_pf.AddComponent<ClickSender>();
		panel.wild_cards_container = Make.Button(go, "carousel");
		// The carousel is made with Make.Button and carries the Carousel component itself, so the
		// cards the panel places go into the object that scrolls.
		panel.wild_cards_container.AddComponent<Carousel>();
		panel.close_btn_go = Make.Sender(go, "close").gameObject;
		panel.left_btn_go = Make.Sender(go, "left").gameObject;
		panel.right_btn_go = Make.Sender(go, "right").gameObject;
		return go;
	}
}
