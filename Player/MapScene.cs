/*
 * Builds the map scene under one UI root in a fixed order: the debug console, the popups from
 * MapPanels, the HUD, then the Map panel's Intro. The Intro keeps references to both the popups
 * and the HUD, and it receives the node, chest, award and airship prefabs from MapPrefabs. Hud
 * wires the HUD's labels, buttons, language flags, tooltip and nine permanent boosters, grouping
 * its parts under children whose PanelPositionInit starts disabled. Make.Wake runs last, after
 * every reference has been assigned.
 */
using UnityEngine;

// "MapScene", the map of levels: the map ("Map panel": Intro with its containers and prefabs, MapPrefabs), the HUD
// (currencies, lives, sound and music, settings, story, gifts, the permanent boosters) and the popups ("Pop ups
// panel", MapPanels). Level nodes are named "Level N" (MapNodeName), so that `click Level 5` plays level 5.
public static class MapScene
{
	public static void Build()
	{
		GameObject ui = Make.Root("UI Root (2D)");
		DebugConsole(ui);
		// The popups come before the HUD and the Intro because both keep the popups' object.
		PopUpsController popups = MapPanels.Build(ui);
		HUD hud = Hud(ui, popups.gameObject);

		Intro intro = Make.Child<Intro>(ui, "Map panel");
		intro.gameObject.AddComponent<RemoteManager>();
		intro.pop_ups_controller = popups.gameObject;
		intro.hud = hud.gameObject;
		intro.texture_container = Make.Child(intro.gameObject, "map");
		// With this collider the map itself takes touches, and View lists it among the clickables
		// as "map".
		intro.texture_container.AddComponent<BoxCollider>();
		intro.levelsContainer = Make.Child(intro.gameObject, "Levels Container").transform;
		intro.gatesContainer = Make.Child(intro.gameObject, "Gates Container").transform;
		intro.chestsContainer = Make.Child(intro.gameObject, "Chests Container").transform;
		// Nodes sets two of Intro's fields itself: the single level node prefab and the pack of
		// eleven nodes.
		MapPrefabs.Nodes(intro);
		intro.chest_pf = MapPrefabs.Chest();
		// Coins and cash are two separate prefabs, and each one's name is also its sprite name.
		intro.coin_pf = MapPrefabs.Award("coin");
		intro.cash_pf = MapPrefabs.Award("cash");
		intro.baloon_pf = MapPrefabs.Baloon();

		Make.Wake(ui);
	}

	static HUD Hud(GameObject ui, GameObject popups)
	{
		HUD hud = Make.Child<HUD>(ui, "HUD");
		hud.gameObject.AddComponent<AudioSource>().loop = true;
		hud.pop_ups_controller = popups;
		// The HUD's groups get these screen positions: the HUD at (0, 0.5), the bottom boosters at
		// (0, -0.5), the left buttons at (-0.5, 0) and the second left group at (-0.5, 0.3).
		hud.panelPosition = Position(hud.gameObject, 0f, 0.5f);
		hud.cash_txt = Make.Label(hud.gameObject, "cash").gameObject;
		hud.coins_txt = Make.Label(hud.gameObject, "coins").gameObject;
		hud.life_txt = Make.Label(hud.gameObject, "lives").gameObject;
		hud.life_label_txt = Make.Label(hud.gameObject, "life_label").gameObject;
		hud.life_time_txt = Make.Label(hud.gameObject, "life_time").gameObject;
		hud.add_cash = Make.Sender(hud.gameObject, "add_cash").gameObject;
		hud.add_coins = Make.Sender(hud.gameObject, "add_coins").gameObject;
		hud.add_life = Make.Sender(hud.gameObject, "add_life").gameObject;
		hud.sound_btn_go = Toggle(hud.gameObject, "sound");
		hud.music_btn_go = Toggle(hud.gameObject, "music");
		hud.settings_btn_go = Make.Sender(hud.gameObject, "settings").gameObject;
		hud.language_btn_go = Make.Sender(hud.gameObject, "language").gameObject;
		FlagButtonManager flag = hud.language_btn_go.AddComponent<FlagButtonManager>();
		flag.flagTexture = Make.Child<UITexture>(hud.language_btn_go, "flag");
		// There is one material per language code, named "flag_" plus the code (for example
		// "flag_de"), in the order of this list.
		flag.materials = System.Array.ConvertAll(new[] { "en", "de", "fr", "pt", "it", "el", "es", "tr", "sv", "nl", "nb" },
			language => new Material(Shader.Find("Unlit/Transparent Colored")) { name = "flag_" + language });
		GameObject tooltip = MapPrefabs.Tooltip();
		// A single tooltip object serves as both the tooltip prefab and the phones' tooltip
		// prefab.
		hud.tooltip_pf = tooltip;
		hud.tooltip_phones_pf = tooltip;

		// the permanent boosters at the bottom, named by their items
		GameObject bottom = Make.Child(hud.gameObject, "bottom");
		hud.bottomHUD = Position(bottom, 0f, -0.5f);
		// All nine boosters share this one tip prefab.
		GameObject tip = MapPrefabs.Tip();
		// These nine come in the order of AppConfig.PERMANENT_BOOSTERS. Each button's name is its
		// item string, so the undo booster is the object named "undo".
		hud.undo_permanent = Permanent(bottom, AppConfig.BOOST_UNDO, tip);
		hud.deck_hint_permanent = Permanent(bottom, AppConfig.BOOST_HIGHLIGHT_DECK, tip);
		hud.wizard_permanent = Permanent(bottom, AppConfig.BOOST_PERMANENT_WIZARD, tip);
		hud.dwarf_permanent = Permanent(bottom, AppConfig.BOOST_PERMANENT_DWARF, tip);
		hud.highlight_matched_permanent = Permanent(bottom, AppConfig.BOOST_HIGHLIGHT_MATCHED, tip);
		hud.elf_permanent = Permanent(bottom, AppConfig.BOOST_PERMANENT_ELF, tip);
		hud.unlock_slot_permanent = Permanent(bottom, AppConfig.BOOST_OPEN_BOOST_SLOT, tip);
		hud.goblin_permanent = Permanent(bottom, AppConfig.BOOST_PERMANENT_GOBLIN, tip);
		hud.show_2_cards_permanent = Permanent(bottom, AppConfig.BOOST_SEE_DECK_CARDS, tip);

		GameObject left = Make.Child(hud.gameObject, "left_buttons");
		hud.leftButtons = Position(left, -0.5f, 0f);
		ClickSender gifts = Make.Sender(left, "gifts");
		// The gifts button's counter is its child label "count".
		gifts.gameObject.AddComponent<GiftsButtonManager>().counter = Make.Label(gifts.gameObject, "count");
		hud.show_gifts_btn_go = gifts.gameObject;
		hud.story_btn_go = Make.Sender(left, "story").gameObject;
		GameObject left2 = Make.Child(hud.gameObject, "left_buttons_2");
		hud.leftButtons2 = Position(left2, -0.5f, 0.3f);
		hud.fb_btn_go = Make.Sender(left2, "facebook").gameObject;
		return hud;
	}

	// The in-game debug console on the UI root, and the corner that a double click switches it with.
	public static void DebugConsole(GameObject ui)
	{
		ui.AddComponent<Console>().output = Make.Label(ui, "console");
		Make.Button(ui, "console_switch").AddComponent<ConsoleSwitcher>();
	}

	// A HUD part placed on the screen when the HUD slides in (the HUD enables it).
	static PanelPositionInit Position(GameObject go, float x, float y)
	{
		PanelPositionInit position = go.AddComponent<PanelPositionInit>();
		position.screenPosition = new Vector2(x, y);
		position.enabled = false;
		return position;
	}

	static GameObject Toggle(GameObject parent, string name)
	{
		GameObject button = Make.Sender(parent, name).gameObject;
		// Sound and music share this shape: a sender with a ToggleVisual whose background is the
		// "top_button_bg" sprite.
		button.AddComponent<ToggleVisual>().background = Make.Sprite(button, "background", "top_button_bg");
		return button;
	}

	static GameObject Permanent(GameObject parent, string item, GameObject tip)
	{
		ClickSender button = Make.Sender(parent, item);
		PermanentBooster booster = button.gameObject.AddComponent<PermanentBooster>();
		booster.tip_pf = tip;
		// The icon's sprite name is built from the item: for "undo" it is
		// "permanent_booster_undo".
		booster.booster = Make.Sprite(button.gameObject, "icon", "permanent_booster_" + item);
		booster.padlock = Make.Sprite(button.gameObject, "padlock", "padlock").gameObject;
		booster.dollar = Make.Sprite(button.gameObject, "dollar", "dollar").gameObject;
		return button.gameObject;
	}
}
