using UnityEngine;

// The popups of friends and Facebook. On the map: "gifts" (Gifts: the give tab and the received gifts, one GiftSlot
// each), "invite" (SelectFriendsDialog: the friends to send a gift or an invite to) and "facebook_login"
// (FacebookLoginPanel, for a guest); in a level: "invite", "facebook_login" and "friendpassed" (FriendPassedDialog).
// The leaderboards (FriendsList with its FriendSlots) are the friends' lists of the pre-level and result popups.
public static class FriendPanels
{
	public static GameObject[] OnMap(PopUpsController popups)
	{
		foreach (PreLevelPuzzle preLevel in popups.GetComponentsInChildren<PreLevelPuzzle>(true))
			Leaderboard(preLevel.friends_list_go, preLevel.tablet_mode);
		return new[] { Gifts(popups), Invite(popups.gameObject), Login(popups.gameObject) };
	}

	public static GameObject[] InLevel(PopUpsControllerGame popups)
	{
		foreach (Result result in popups.GetComponentsInChildren<Result>(true))
			Leaderboard(result.friends_list_go, result.tablet_mode);
		return new[] { Invite(popups.gameObject), Login(popups.gameObject), Passed(popups.gameObject) };
	}

	// A button whose background sprite takes its colours (the tabs, the gift slot's button).
	static ClickSender Button(GameObject parent, string name, string sprite)
	{
		ClickSender button = Make.Sender(parent, name);
		button.colliding_sprite = Make.Sprite(button.gameObject, "background", sprite).gameObject;
		return button;
	}

	// "gifts": the give tab (a life, an elf, a dwarf or a wizard for friends, through "invite") and the received tab
	// (a slot per pending gift in a scrolled grid, or the button that asks friends for lives).
	static GameObject Gifts(PopUpsController popups)
	{
		GameObject go = Make.Child(popups.gameObject, "gifts", false);
		go.AddComponent<RemoteManager>();
		Gifts gifts = go.AddComponent<Gifts>();
		gifts.pop_ups_controller = popups.gameObject;
		gifts.label_txt = Make.Label(go, "title").gameObject;
		gifts.close_btn = Make.Sender(go, "close").gameObject;
		gifts.gift_btn_go = Button(go, "give", "gifts_tab_enable").gameObject;
		gifts.received_btn_go = Button(go, "received", "gifts_tab_disable").gameObject;

		gifts.give_tab_go = Make.Child(go, "give_tab");
		GiftGiveTab give = gifts.give_tab_go.AddComponent<GiftGiveTab>();
		string[] kinds = { "life", "elf", "dwarf", "wizard" }, icons = { "life_1", "booster_icon_elf", "booster_icon_dwarf", "booster_icon_wizard" };
		GameObject[] sends = new GameObject[4], labels = new GameObject[4];
		give.sprites = new UISprite[4];
		for (int i = 0; i < 4; i++)
		{
			give.sprites[i] = Make.Sprite(gifts.give_tab_go, "icon_" + kinds[i], icons[i]);
			labels[i] = Make.Label(gifts.give_tab_go, kinds[i]).gameObject;
			sends[i] = Make.Sender(gifts.give_tab_go, "send_" + kinds[i]).gameObject;
		}
		gifts.send_life_go = sends[0]; gifts.send_elf_go = sends[1]; gifts.send_dwarf_go = sends[2]; gifts.send_wizard_go = sends[3];
		gifts.label_life_go = labels[0]; gifts.label_elf_go = labels[1]; gifts.label_dwarf_go = labels[2]; gifts.label_wizard_go = labels[3];

		gifts.received_tab_go = Make.Child(go, "received_tab", false);
		GameObject tab = gifts.received_tab_go;
		gifts.topScrollBarButton = Make.Sprite(tab, "scroll_up", "arrow_up").gameObject;
		gifts.bottomScrollBarButton = Make.Sprite(tab, "scroll_down", "arrow_down").gameObject;
		gifts.scrollBar = ScrollBar(tab);
		gifts.giftsListArea = Make.Child(tab, "list");
		gifts.giftsListArea.AddComponent<UIPanel>();
		gifts.grid = Make.Child<UIGrid>(gifts.giftsListArea, "grid");
		gifts.grid.arrangement = UIGrid.Arrangement.Vertical;
		gifts.grid.cellHeight = 90f;
		gifts.askDescription = Make.Label(tab, "ask_description");
		gifts.askButton = Button(tab, "ask", "button_green");
		gifts.gift_slot_pf = GiftSlot();
		return go;
	}

	static GameObject ScrollBar(GameObject parent)
	{
		GameObject go = Make.Child(parent, "scroll_bar");
		go.AddComponent<UIPanel>();
		UIScrollBar bar = go.AddComponent<UIScrollBar>();
		bar.background = Make.Sprite(go, "background", "scroll_bg");
		bar.foreground = Make.Sprite(go, "foreground", "scroll_fg");
		return go;
	}

	// A received gift: the sender's photo, the gift's icon, what it waits for, the time left, its button.
	static GameObject GiftSlot()
	{
		GameObject go = Make.Prefab("gift");
		GiftSlot slot = go.AddComponent<GiftSlot>();
		slot.avatar = Make.Child<UITexture>(go, "photo");
		slot.icon = Make.Sprite(go, "icon");
		slot.arrow = Make.Sprite(go, "arrow", "gift_arrow");
		slot.title_txt = Make.Label(go, "title");
		slot.info_txt = Make.Label(go, "info");
		slot.time_txt = Make.Label(go, "time");
		slot.accept_btn_go = Button(go, "accept", "button_green").gameObject;
		slot.panelInit = Make.Child<PanelPositionInit>(go, "position");
		slot.panelInit.enabled = false;
		return go;
	}

	// "invite": the friends (or the friends to invite) in a scrolled grid, each with a check box; search, select all, send.
	static GameObject Invite(GameObject popups)
	{
		GameObject go = Make.Child(popups, "invite", false);
		SelectFriendsDialog dialog = go.AddComponent<SelectFriendsDialog>();
		dialog.title = Make.Label(go, "title");
		dialog.description = Make.Label(go, "description");
		GameObject search = Make.Button(go, "search");
		search.AddComponent<SearchBox>().dialog = dialog;
		dialog.searchText = Make.Label(search, "text");
		dialog.searchTextTitle = Make.Label(search, "title");
		dialog.scrollBar = ScrollBar(go);
		dialog.friendsListArea = Make.Child(go, "list");
		dialog.friendsListArea.AddComponent<UIPanel>();
		dialog.grid = Make.Child<UIGrid>(dialog.friendsListArea, "grid");
		dialog.grid.maxPerLine = 2;
		dialog.grid.cellHeight = 80f;
		dialog.topArrow = Make.Sprite(go, "arrow_up", "arrow_up").gameObject;
		dialog.bottomArrow = Make.Sprite(go, "arrow_down", "arrow_down").gameObject;
		dialog.selectAllCheckbox = Make.Button(go, "select_all").AddComponent<UICheckbox>();
		dialog.selectAllCheckbox.eventReceiver = go;
		dialog.selectAllCheckbox.functionName = "OnSelectAll";
		dialog.selectAllLabel = Make.Label(dialog.selectAllCheckbox.gameObject, "label");
		dialog.closeButton = Make.Sender(go, "close");
		dialog.sendButton = Make.Sender(go, "send");

		// the friend's box that the dialog copies into the grid: first name, photo, check box
		FriendBoxManager box = Make.Button(dialog.friendsListArea, "friend", false).AddComponent<FriendBoxManager>();
		box.gameObject.AddComponent<FriendBoxName>();
		box.checkbox = box.gameObject.AddComponent<UICheckbox>();
		box.name = Make.Label(box.gameObject, "name");
		box.avatar = Make.Child<UITexture>(box.gameObject, "photo");
		box.friendTexture = new Texture2D(64, 64) { name = "default-avatar" };
		dialog.defFriendBox = box;
		return go;
	}

	// "facebook_login": a guest logs in with Facebook, and the game starts anew as that player.
	static GameObject Login(GameObject popups)
	{
		GameObject go = Make.Child(popups, "facebook_login", false);
		FacebookLoginPanel panel = go.AddComponent<FacebookLoginPanel>();
		panel.pop_ups_controller = popups;
		panel.title = Make.Label(go, "title");
		panel.description = Make.Label(go, "description");
		panel.close_btn = Make.Sender(go, "close").gameObject;
		panel.login_btn = Make.Sender(go, "connect").gameObject;
		return go;
	}

	// "friendpassed": the player and the friend just passed, the story to share, the way on.
	static GameObject Passed(GameObject popups)
	{
		GameObject go = Make.Child(popups, "friendpassed", false);
		FriendPassedDialog dialog = go.AddComponent<FriendPassedDialog>();
		dialog.title = Make.Label(go, "title");
		dialog.description = Make.Label(go, "description");
		dialog.avatar1 = Make.Child<UITexture>(go, "player");
		dialog.avatar2 = Make.Child<UITexture>(go, "friend");
		dialog.shareButton = Make.Sender(go, "share");
		dialog.closeButton = Make.Sender(go, "close");
		return go;
	}

	// The leaderboard in a popup's friends' list: seven slots (a friend's score and a life to send, the player, or a
	// friend to invite), each with its place, photo and two lines.
	static void Leaderboard(GameObject list, bool tablet)
	{
		FriendsList friends = list.AddComponent<FriendsList>();
		friends.topScores = Make.Label(list, "top");
		GameObject[] slots = new GameObject[7];
		for (int i = 0; i < slots.Length; i++)
		{
			ClickSender sender = Make.Sender(list, "place_" + (i + 1));
			FriendSlot slot = sender.gameObject.AddComponent<FriendSlot>();
			slot.tabletSize = tablet;
			slot.number_holder = Make.Sprite(sender.gameObject, "number_holder", "friend_number");
			slot.number_txt_go = Make.Label(sender.gameObject, "number").gameObject;
			slot.up_txt_go = Make.Label(sender.gameObject, "up").gameObject;
			slot.down_txt_go = Make.Label(sender.gameObject, "down").gameObject;
			slot.heart_go = Make.Sprite(sender.gameObject, "heart", "friend_heart");
			slot.plus_go = Make.Sprite(sender.gameObject, "plus", "friend_plus");
			slot.avatar = Make.Child<UITexture>(sender.gameObject, "photo");
			slot.def_avatar = slot.friendTexture = new Texture2D(64, 64) { name = "default-avatar" };
			slots[i] = slot.gameObject;
		}
		friends.slot_1 = slots[0]; friends.slot_2 = slots[1]; friends.slot_3 = slots[2]; friends.slot_4 = slots[3];
		friends.slot_5 = slots[4]; friends.slot_6 = slots[5]; friends.slot_7 = slots[6];
	}
}

// Not the game's: the search box's button message (NGUI's UIButtonMessage, set in the Inspector): a tap starts or ends
// the search, and the device's keyboard opens.
public class SearchBox : MonoBehaviour
{
	public SelectFriendsDialog dialog;

	void OnClick()
	{
		dialog.DoAction("StartSearch");
	}
}

// Not the game's: the Player names a friend's box "friend NAME" once the dialog has given it its friend, so that it
// can be clicked by name (the dialog leaves its copies unnamed).
public class FriendBoxName : MonoBehaviour
{
	void LateUpdate()
	{
		FriendBoxManager box = GetComponent<FriendBoxManager>();
		if (box.friendData != null)
			name = "friend " + box.friendData.FirstName();
	}
}
