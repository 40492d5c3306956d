using UnityEngine;

// The level's HUD: the task icons (TaskInfo), the streak (SeriesCounter), the timer, the score, the boosters and
// cure buttons, the wild-card cubby, the menu buttons (HUDGame), and the in-level tutorial overlay.
public static class LevelHud
{
	// A task's icon: its symbol, the done and failed signs, its value; on the HUD a click shows its hint.
	public static TaskIcon TaskIcon(GameObject parent, string name, bool onHud)
	{
		GameObject go = onHud ? Make.Button(parent, name) : Make.Child(parent, name, false);
		if (onHud)
			go.AddComponent<ClickSender>();
		TaskIcon icon = go.AddComponent<TaskIcon>();
		icon.task_symbol = Make.Sprite(go, "symbol", name).gameObject;
		icon.completed_sign = Make.Sprite(go, "done", "task_done").gameObject;
		icon.completed_sign.SetActive(false);
		icon.failed_sign = Make.Sprite(go, "failed", "task_failed").gameObject;
		icon.failed_sign.SetActive(false);
		icon.label_txt = Make.Label(go, "value").gameObject;
		return icon;
	}

	// "Task_info": the six task icons (the level's are shown) and their hints.
	public static TaskInfo Tasks(GameObject parent)
	{
		TaskInfo info = Make.Child<TaskInfo>(parent, "Task_info");
		info.hints_container_go = Make.Child(info.gameObject, "hints");
		info.hints_container_go.AddComponent<UIPanel>().clipRange = new Vector4(0f, 0f, 400f, 600f);
		GameObject[] hints = new GameObject[6];
		for (int i = 0; i < hints.Length; i++)
		{
			TaskHint hint = Make.Child<TaskHint>(info.hints_container_go, "hint_" + (i + 1));
			hint.label = Make.Label(hint.gameObject, "text");
			hints[i] = hint.gameObject;
		}
		info.hint_1 = hints[0];
		info.hint_2 = hints[1];
		info.hint_3 = hints[2];
		info.hint_4 = hints[3];
		info.hint_5 = hints[4];
		info.hint_6 = hints[5];
		info.task_goal = TaskIcon(info.gameObject, "task_goal", true).gameObject;
		info.task_cards_deck = TaskIcon(info.gameObject, "task_deck", true).gameObject;
		info.task_time = TaskIcon(info.gameObject, "task_time", true).gameObject;
		info.task_cards_table = TaskIcon(info.gameObject, "task_table", true).gameObject;
		info.task_streak = TaskIcon(info.gameObject, "task_streak", true).gameObject;
		info.task_no_joker = TaskIcon(info.gameObject, "task_no_joker", true).gameObject;
		return info;
	}

	// The streak: its counter and bar, the flame of a long one, the bonus text and coins.
	public static SeriesCounter Streak(GameObject parent)
	{
		SeriesCounter series = Make.Child<SeriesCounter>(parent, "series_counter");
		series.gameObject.AddComponent<RemoteManager>();
		series.counter_txt = Make.Label(series.gameObject, "streak", "0").gameObject;
		series.bar = Make.Child<UISlider>(series.gameObject, "bar").gameObject;
		series.strike_animation = Make.Child<StrikeAnimation>(series.gameObject, "flame_anim");
		series.strike_animation.enabled = false;
		series.strike_animation.flame = Make.Sprite(series.strike_animation.gameObject, "flame", "streak_flame");
		series.strike_animation.flame.gameObject.SetActive(false);
		series.streakText = Make.Prefab("streak_bonus");
		series.streakText.AddComponent<UISprite>().spriteName = "streak_bonus";
		series.coin_pf = Make.Prefab("coin");
		series.coin_pf.AddComponent<UISprite>().spriteName = "coin";
		series.coin_pf.AddComponent<BoxCollider>();
		series.coin_pf.AddComponent<ClickSender>();
		return series;
	}

	// The level's timer, m:ss in three labels.
	public static LevelTime Timer(GameObject parent)
	{
		LevelTime time = Make.Child<LevelTime>(parent, "level_time");
		time.background = Make.Sprite(time.gameObject, "background", "time_bg");
		time.l2_txt = Make.Label(time.gameObject, "minutes").gameObject;
		time.l1_txt = Make.Label(time.gameObject, "tens").gameObject;
		time.l0_txt = Make.Label(time.gameObject, "seconds").gameObject;
		return time;
	}

	// The HUD: menu buttons (add cash, pause, exit, the settings drawer with music and sound), the boosters, the
	// cure buttons, the wild-card cubby, and the boosters' animations.
	public static HUDGame Hud(GameObject parent, GameObject popups, Game game, GameObject table, GameObject card, GameObject tooltip)
	{
		GameObject go = Make.Child(parent, "hud");
		go.AddComponent<AudioSource>();
		go.AddComponent<RemoteManager>();
		HUDGame hud = go.AddComponent<HUDGame>();
		hud.pop_ups_controller = popups;
		hud.game = game;
		hud.table_with_cards = table;
		hud.tooltip_pf = tooltip;
		hud.tooltip_phones_pf = tooltip;
		hud.add_cash = Make.Sender(go, "add_cash").gameObject;
		hud.pause_btn_go = Make.Sender(go, "pause").gameObject;
		hud.exit_btn_go = Make.Sender(go, "exit").gameObject;
		hud.settings_go = Make.Child(go, "settings");
		hud.settings_toggle_btn_go = Make.Sender(hud.settings_go, "settings_toggle").gameObject;
		hud.setting_container_go = Make.Child(hud.settings_go, "settings_drawer");
		hud.music_btn_go = Toggle(hud.setting_container_go, "music");
		hud.sound_btn_go = Toggle(hud.setting_container_go, "sound");
		hud.wizard = Booster(go, "wizard", tooltip);
		hud.goblin = Booster(go, "goblin", tooltip);
		hud.dwarf = Booster(go, "dwarf", tooltip);
		hud.elf = Booster(go, "elf", tooltip);
		hud.cure_1 = Cure(go, "cure_1");
		hud.cure_2 = Cure(go, "cure_2");
		hud.cure_3 = Cure(go, "cure_3");
		hud.wizard_anim_pf = LevelPrefabs.Anim<AnimWizardContainer>("wizard_anim");
		hud.goblin_anim_pf = LevelPrefabs.Anim<AnimContainer>("goblin_anim");
		hud.viking_anim_pf = LevelPrefabs.Anim<AnimContainer>("viking_anim");
		hud.dragon_anim_pf = LevelPrefabs.Anim<AnimContainer>("dragon_anim");
		hud.dwarf_anim_pf = LevelPrefabs.Anim<Transform>("dwarf_anim");

		WildCardsCubby cubby = Make.Child<WildCardsCubby>(go, "wild_cards");
		cubby.gameObject.AddComponent<RemoteManager>();
		cubby.pop_ups_controller_go = popups;
		cubby.card_cont_pf = card;
		cubby.show_btn = Make.Button(cubby.gameObject, "show_wild_cards");
		cubby.wild_cards_container = Make.Child(cubby.gameObject, "cards");
		hud.wild_cards_cubby = cubby;
		// a blitz level hides what only puzzle levels use
		go.AddComponent<HUDGameBlitz>().puzzle_only = new[] { hud.cure_1, hud.cure_2, hud.cure_3, cubby.gameObject };
		return hud;
	}

	static GameObject Toggle(GameObject parent, string name)
	{
		ClickSender button = Make.Sender(parent, name);
		button.gameObject.AddComponent<ToggleVisual>().background = Make.Sprite(button.gameObject, "background", "top_button_bg");
		return button.gameObject;
	}

	// An on-demand booster: icon, quantity, the glow of its action, the price tip of a long press.
	static GameObject Booster(GameObject parent, string name, GameObject tooltip)
	{
		ClickSender button = Make.Sender(parent, name);
		OnDemandBooster booster = button.gameObject.AddComponent<OnDemandBooster>();
		booster.tip_pf = tooltip;
		booster.icon = Make.Sprite(button.gameObject, "icon", "booster_icon_" + name);
		booster.particles = Make.Sprite(button.gameObject, "particles", "booster_particles");
		booster.particles.enabled = false;
		booster.highlight = Make.Sprite(button.gameObject, "highlight", "booster_highlight");
		booster.highlight.enabled = false;
		booster.quantity_field_go = LevelPrefabs.Quantity(button.gameObject).gameObject;
		return button.gameObject;
	}

	static GameObject Cure(GameObject parent, string name)
	{
		ClickSender button = Make.Sender(parent, name);
		button.gameObject.AddComponent<CureBtn>().icon = Make.Sprite(button.gameObject, "icon");
		return button.gameObject;
	}

	// The overlay of the levels' booster tutorials: a circle to tap, an arrow and a text box.
	public static TutorialPanelManager TutorialOverlay(GameObject parent, HUDGame hud, Game game, JokerContainer joker)
	{
		GameObject go = Make.Button(parent, "tutorial_overlay", false);
		TutorialPanelManager overlay = go.AddComponent<TutorialPanelManager>();
		overlay.hud = hud;
		overlay.game = game;
		overlay.joker = joker;
		overlay.background = Make.Sprite(go, "background", "black");
		overlay.arrow = Make.Sprite(go, "arrow", "tutorial_arrow").transform;
		overlay.textPanel = MapPanels.TextPanel(go);
		overlay.tutorialCircle = Make.Button(go, "circle", false).AddComponent<TutorialCircleManagerInLevel>();
		overlay.tutorialCircle.panelManager = overlay;
		overlay.tutorial1Boxes = Make.Child<TutorialBoxesManager>(go, "boxes", false);
		return overlay;
	}
}
