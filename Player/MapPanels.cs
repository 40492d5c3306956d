using UnityEngine;

// The map's popups under "Pop ups panel" (PopUpsController), each known by the name the game opens it with:
// the pre-level popup for phones and tablets with its booster tutorial, the permanent booster, the cash shop, the
// coins and life panels, the settings, "new levels coming soon" and the connection problem.
public static class MapPanels
{
	public static PopUpsController Build(GameObject ui)
	{
		PopUpsController popups = Make.Child<PopUpsController>(ui, "Pop ups panel");
		popups.audioSource = popups.gameObject.AddComponent<AudioSource>();
		popups.waiting = StartScene.Waiting(popups.gameObject);
		GameObject tooltip = MapPrefabs.Tooltip();
		PreLevelPuzzle phone = PreLevel(popups, "pre_level_puzzle", false, tooltip);
		PreLevelPuzzle tablet = PreLevel(popups, "pre_level_puzzle_tablet", true, tooltip);
		popups.tutorialPanel = Tutorial(popups.gameObject);
		popups.panels = new[] { phone.gameObject, tablet.gameObject, Permanent(popups.gameObject), Cash(popups.gameObject),
			Plain(popups.gameObject, "coins", "Get coins"), Plain(popups.gameObject, "life", "Get lives"), Settings(popups.gameObject),
			Message(popups.gameObject), Plain(popups.gameObject, "connection_problem", "No connection to the server. Please try again later.") };
		popups.panels = Concat(popups.panels, new[] { Languages(popups.gameObject), TurnOff(popups.gameObject) },
			ShopPanels.OnMap(popups), FriendPanels.OnMap(popups));
		return popups;
	}

	// A tutorial's text box (on the map's booster tutorial and the level's): its background, title and description.
	public static TutorialTextPanelManager TextPanel(GameObject parent)
	{
		TutorialTextPanelManager text = Make.Child<TutorialTextPanelManager>(parent, "text");
		text.background = Make.Sprite(text.gameObject, "background", "tutorial_text_bg");
		text.title = Make.Label(text.gameObject, "title");
		text.description = Make.Label(text.gameObject, "description");
		return text;
	}

	public static GameObject[] Concat(params GameObject[][] parts)
	{
		System.Collections.Generic.List<GameObject> all = new System.Collections.Generic.List<GameObject>();
		foreach (GameObject[] part in parts)
			all.AddRange(part);
		return all.ToArray();
	}

	// A panel whose content no script of the game fills: its title.
	static GameObject Plain(GameObject parent, string name, string title)
	{
		GameObject go = Make.Child(parent, name, false);
		Make.Label(go, "title", title);
		return go;
	}

	// The pre-level popup: level and stars, the five boosters (the tablet's also shows the chosen ones in slots), Play.
	static PreLevelPuzzle PreLevel(PopUpsController popups, string name, bool tablet, GameObject tooltip)
	{
		GameObject go = Make.Child(popups.gameObject, name, false);
		go.AddComponent<RemoteManager>();
		PreLevelPuzzle panel = go.AddComponent<PreLevelPuzzle>();
		panel.tablet_mode = tablet;
		panel.pop_ups_controller = popups.gameObject;
		panel.wManager = popups.waiting;
		panel.panelController = go.AddComponent<UIPanel>();
		panel.label_txt = Make.Label(go, "title").gameObject;
		panel.description_txt = Make.Label(go, "description");
		panel.star_1_go = Make.Sprite(go, "star_1", "star").gameObject;
		panel.star_2_go = Make.Sprite(go, "star_2", "star").gameObject;
		panel.star_3_go = Make.Sprite(go, "star_3", "star").gameObject;
		panel.top_container_go = Make.Child(go, "top");
		panel.top_bg_go = Make.Sprite(panel.top_container_go, "top_bg", "pre_level_top_bg").gameObject;
		panel.booster_1 = Booster(go, 1, tooltip);
		panel.booster_2 = Booster(go, 2, tooltip);
		panel.booster_3 = Booster(go, 3, tooltip);
		panel.booster_4 = Booster(go, 4, tooltip);
		panel.booster_5 = Booster(go, 5, tooltip);
		if (tablet)
		{
			panel.slot_1 = Slot(panel.top_container_go, "slot_1");
			panel.slot_2 = Slot(panel.top_container_go, "slot_2");
			panel.slot_3 = Slot(panel.top_container_go, "slot_3");
			panel.slot_4 = Slot(panel.top_container_go, "slot_4");
		}
		panel.play_btn = Make.Sender(go, "play").gameObject;
		panel.close_btn = Make.Sender(go, "close").gameObject;
		panel.invite_all_btn = Make.Sender(go, "invite_all").gameObject;
		panel.friends_list_go = Make.Child(go, "friends");
		panel.friends_list_go.AddComponent<UIPanel>();
		panel.tooltip_pf = tooltip;
		panel.tooltip_phones_pf = tooltip;
		return panel;
	}

	// A booster to choose, the i-th in a row: its icon, price in coins, and the quantity once chosen or owned.
	static BoosterSelector Booster(GameObject parent, int i, GameObject tooltip)
	{
		GameObject go = Make.Button(parent, "booster_" + i);
		go.transform.localPosition = new Vector3((i - 3) * 110f, -40f, 0f);
		go.AddComponent<ClickSender>();
		BoosterSelector booster = go.AddComponent<BoosterSelector>();
		booster.tip_pf = tooltip;
		booster.bg = Make.Sprite(go, "bg", "pre_level_booster_bg").gameObject;
		booster.box_bg = Make.Sprite(go, "box_bg", "pre_level_box_bg");
		booster.selected_bg = Make.Sprite(go, "selected_bg", "pre_level_selected_bg");
		booster.booster_icon = Make.Sprite(go, "icon");
		booster.booster_plus_2 = Make.Sprite(go, "plus_2", "pre_level_plus_2");
		booster.coin_icon = Make.Sprite(go, "coin", "coin");
		booster.label = Make.Label(go, "price");
		booster.qty_txt_go = Make.Label(go, "quantity").gameObject;
		return booster;
	}

	// A slot of the tablet's popup showing a chosen booster; a click gives it back.
	static BoosterSlot Slot(GameObject parent, string name)
	{
		GameObject go = Make.Button(parent, name);
		go.AddComponent<ClickSender>();
		BoosterSlot slot = go.AddComponent<BoosterSlot>();
		slot.tablet_mode = true;
		slot.backgroundSprite = Make.Sprite(go, "bg", "selected_booster_bg");
		slot.boosterIcon = Make.Sprite(go, "icon");
		slot.lockedSprite = Make.Sprite(go, "locked", "selected_booster_locked");
		slot.quantity = Make.Label(go, "quantity");
		return slot;
	}

	// The pre-level booster tutorial: an overlay (a click nudges the target) with an arrow and a text box, the circle
	// around the booster to take and the box around Play.
	static PreLevelTutorialPanelManager Tutorial(GameObject parent)
	{
		GameObject go = Make.Child(parent, "pre_level_tutorial", false);
		go.AddComponent<BoxCollider>();
		PreLevelTutorialPanelManager tutorial = go.AddComponent<PreLevelTutorialPanelManager>();
		tutorial.background = Make.Sprite(go, "background", "tutorial_dark");
		tutorial.arrow = Make.Sprite(go, "arrow", "tutorial_arrow").transform;
		tutorial.arrow.gameObject.SetActive(false);
		tutorial.textPanel = TextPanel(go);
		tutorial.tutorialCircle = Make.Button(go, "tutorial_circle", false).AddComponent<TutorialCircleManager>();
		tutorial.tutorialCircle.panelManager = tutorial;
		Make.Sprite(tutorial.tutorialCircle.gameObject, "circle", "tutorial_circle");
		tutorial.tutorial1Boxes = Make.Button(go, "tutorial_box", false).AddComponent<TutorialBoxesManager>();
		tutorial.tutorial1Boxes.panelManager = tutorial;
		tutorial.tutorial1Boxes.box1 = Make.Child<Renderer>(tutorial.tutorial1Boxes.gameObject, "box_1");
		tutorial.tutorial1Boxes.box2 = Make.Child<Renderer>(tutorial.tutorial1Boxes.gameObject, "box_2");
		return tutorial;
	}

	// "permanent_booster": a permanent booster's offer, bought with cash.
	static GameObject Permanent(GameObject popups)
	{
		GameObject go = Make.Child(popups, "permanent_booster", false);
		go.AddComponent<RemoteManager>();
		PermanentBoosterPanel panel = go.AddComponent<PermanentBoosterPanel>();
		panel.pop_ups_controller = popups;
		panel.label_txt = Make.Label(go, "title").gameObject;
		panel.booster_icon = Make.Sprite(go, "icon");
		panel.name = Make.Label(go, "name").gameObject;
		panel.description = Make.Label(go, "description").gameObject;
		panel.price = Make.Label(go, "price").gameObject;
		panel.play_btn = Make.Sender(go, "buy").gameObject;
		panel.close_btn = Make.Sender(go, "close").gameObject;
		return go;
	}

	// "cash" (on the map and in a level): the cash shop, five packages bought through Google billing, and the player's cash (CashIcon).
	public static GameObject Cash(GameObject popups)
	{
		GameObject go = Make.Child(popups, "cash", false);
		go.AddComponent<RemoteManagerSimple>();
		BuyCash shop = go.AddComponent<BuyCash>();
		shop.pop_ups_controller = popups;
		shop.label_txt = Make.Label(go, "title").gameObject;
		Make.Child<CashIcon>(go, "cash_icon").label = Make.Label(go, "your_cash");
		shop.slot_1_btn = BuySlot(go, "package_1");
		shop.slot_2_btn = BuySlot(go, "package_2");
		shop.slot_3_btn = BuySlot(go, "package_3");
		shop.slot_4_btn = BuySlot(go, "package_4");
		shop.slot_5_btn = BuySlot(go, "package_5");
		shop.buy_btn = Make.Sender(go, "buy").gameObject;
		shop.close_btn = Make.Sender(go, "close").gameObject;
		return go;
	}

	static GameObject BuySlot(GameObject parent, string name)
	{
		GameObject go = Make.Button(parent, name);
		go.AddComponent<ClickSender>();
		go.AddComponent<UICheckbox>();
		BuySlot slot = go.AddComponent<BuySlot>();
		slot.info = Make.Label(go, "amount").gameObject;
		slot.price = Make.Label(go, "price").gameObject;
		slot.cash_icon = Make.Sprite(go, "cash_icon", "cash").gameObject;
		slot.coin_icon = Make.Sprite(go, "coin_icon", "coin").gameObject;
		return go;
	}

	// "settings": the languages, one flag each.
	static GameObject Settings(GameObject popups)
	{
		GameObject go = Make.Child(popups, "settings", false);
		SettingsDialogNew settings = go.AddComponent<SettingsDialogNew>();
		settings.fullBack = Make.Sprite(go, "full_back", "black");
		settings.settingsBack = Make.Sprite(go, "settings_back", "settings_bg");
		settings.languageBack = Make.Sprite(go, "language_back", "settings_bg");
		settings.languageTitle = Make.Label(go, "language_title");
		settings.closeButton = Make.Sender(go, "close").gameObject;
		settings.flags = new FlagManager[AppConfig.Instance.languages.Count];
		int i = 0;
		foreach (string language in AppConfig.Instance.languages.Keys)
		{
			FlagManager flag = Make.Button(go, "flag_" + language).AddComponent<FlagManager>();
			flag.language = language;
			flag.texture = Make.Child<UITexture>(flag.gameObject, "flag");
			flag.title = Make.Label(flag.gameObject, "title");
			settings.flags[i++] = flag;
		}
		// the older language selector: the current language's flag, and a button to the "language" panel
		LanguageSelector selector = Make.Child<LanguageSelector>(go, "language_selector");
		selector.pop_ups_controller_go = popups;
		GameObject[] shown = Flags(selector.gameObject, false);
		selector.germany_go = shown[0]; selector.greece_go = shown[1]; selector.us_go = shown[2]; selector.spain_go = shown[3];
		selector.france_go = shown[4]; selector.italy_go = shown[5]; selector.norway_go = shown[6]; selector.belgium_go = shown[7];
		selector.portugal_go = shown[8]; selector.sweden_go = shown[9]; selector.turkey_go = shown[10];
		selector.change_lang_go = Make.Sender(selector.gameObject, "change_language").gameObject;
		return go;
	}

	// The languages of LanguageSelector and LanguagesPanel, in their order: de, el, en, es, fr, it, nb, nl, pt, sv, tr.
	static readonly string[] FlagLanguages = { "de", "el", "en", "es", "fr", "it", "nb", "nl", "pt", "sv", "tr" };

	static GameObject[] Flags(GameObject parent, bool buttons)
	{
		GameObject[] flags = new GameObject[FlagLanguages.Length];
		for (int i = 0; i < flags.Length; i++)
		{
			flags[i] = buttons ? Make.Sender(parent, "language_" + FlagLanguages[i]).gameObject : Make.Child(parent, "flag_" + FlagLanguages[i]);
			Make.Sprite(flags[i], "flag", "flag_" + FlagLanguages[i]);
		}
		return flags;
	}

	// "language": a flag for each language; the choice is kept for the next start, and the selector shows it.
	static GameObject Languages(GameObject popups)
	{
		GameObject go = Make.Child(popups, "language", false);
		LanguagesPanel panel = go.AddComponent<LanguagesPanel>();
		panel.language_selector_go = popups.transform.Find("settings/language_selector").gameObject;
		panel.language_selector_go.GetComponent<LanguageSelector>().languages_go = go;
		GameObject[] flags = Flags(go, true);
		panel.germany_go = flags[0]; panel.greece_go = flags[1]; panel.us_go = flags[2]; panel.spain_go = flags[3];
		panel.france_go = flags[4]; panel.italy_go = flags[5]; panel.norway_go = flags[6]; panel.belgium_go = flags[7];
		panel.portugal_go = flags[8]; panel.sweden_go = flags[9]; panel.turkey_go = flags[10];
		return go;
	}

	// "turn_off": the message offered when the player leaves: quit, rate, like, write to support, more games.
	static GameObject TurnOff(GameObject popups)
	{
		GameObject go = Make.Child(popups, "turn_off", false);
		QuitButtonManager quit = Make.Button(go, "quit").AddComponent<QuitButtonManager>();
		quit.label = Make.Label(quit.gameObject, "label");
		RateButtonManager rate = Make.Button(go, "rate").AddComponent<RateButtonManager>();
		rate.label = Make.Label(rate.gameObject, "label");
		LikeButtonManager like = Make.Button(go, "like").AddComponent<LikeButtonManager>();
		like.label = Make.Label(like.gameObject, "label");
		ContactUsButtonManager contact = Make.Button(go, "contact").AddComponent<ContactUsButtonManager>();
		contact.label = Make.Label(contact.gameObject, "label");
		MoreGamesButtonManager more = Make.Button(go, "more_games").AddComponent<MoreGamesButtonManager>();
		more.label = Make.Label(more.gameObject, "label");
		return go;
	}

	// "simple_message": new levels are coming soon.
	static GameObject Message(GameObject popups)
	{
		GameObject go = Make.Child(popups, "simple_message", false);
		SimpleMessageDialog message = go.AddComponent<SimpleMessageDialog>();
		message.pop_ups_controller = popups;
		message.title = Make.Label(go, "title");
		message.description = Make.Label(go, "description");
		message.reload_btn = Make.Sender(go, "ok").gameObject;
		message.close_btn = Make.Sender(go, "close").gameObject;
		return go;
	}
}
