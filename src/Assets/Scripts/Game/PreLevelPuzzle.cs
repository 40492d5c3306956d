/*
 * Runs the panel shown before a level starts, where the player sees the level's stars and buys or
 * reviews pre-level boosters before pressing play. DressMe prepares the panel each time it opens:
 * it builds the button and slot lists, wires the click handlers, marks boosters the player already
 * owns and starts the slide-in coroutine. SelectBooster, DeselectBooster and DeselectBoosterTop
 * move items between the selected list and the buttons, charging or refunding coins right away and
 * tracking the total in _current_prize. Play sends the purchase and use request to the level
 * service; OnSuccess loads the level scene and OnFail rolls the booster state back. CloseMe
 * refunds the running total and unhooks the handlers that DressMe added.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Amf;

public class PreLevelPuzzle : MonoBehaviour 
{
	
	//-- components -------------------		
	public GameObject pop_ups_controller;
	/// <summary>
	/// Enabled only once the slide-in has finished in ShowIE, and disabled again by DressMe.
	/// </summary>
	public UIPanel panelController;
	public GameObject label_txt;	
	public UILabel description_txt;	
	public GameObject close_btn;
	public GameObject play_btn;
	public BoosterSelector booster_1;
	public BoosterSelector booster_2;
	public BoosterSelector booster_3;
	public BoosterSelector booster_4;
	public BoosterSelector booster_5;
	public BoosterSlot slot_1;
	public BoosterSlot slot_2;
	public BoosterSlot slot_3;
	public BoosterSlot slot_4;
	public GameObject star_1_go;
	public GameObject star_2_go;
	public GameObject star_3_go;
	public GameObject friends_list_go;	
	public GameObject top_container_go;
	public GameObject top_bg_go;
	public GameObject tooltip_pf;
	public GameObject tooltip_phones_pf;		
	public GameObject invite_all_btn;
	
	/// <summary>
	/// Set in the inspector; passed to every BoosterSelector, and when true the row of booster
	/// slots is kept in step with the selection.
	/// </summary>
	public bool tablet_mode = false;
	
	public WaitingManager wManager;	
	
	[HideInInspector]
	public bool tutorialMode = false;
	
	//-- private -------------------		
	private PopUpsController _pop_ups_controller;		
	private UILabel _label_txt;	
	/// <summary>
	/// Running total of the prices of the boosters selected in this session. Those coins have
	/// already been taken from the player, so CloseMe and PlayDo add this total back.
	/// </summary>
	private int _current_prize = 0;	
	/// <summary>
	/// True only when the level's task list contains the value 2; when false, the fifth booster
	/// button is dropped and hidden.
	/// </summary>
	private bool _time_task = false;
	private List<BoosterSelector> _booster_buttons;
	/// <summary>
	/// Cap on owned plus selected boosters: 3 by default, 4 when the open-slot item is held, and 5
	/// on screens under 800 high other than 768.
	/// </summary>
	private int _max_boosters;	
	private List<BoosterSlot> _booster_slots;
	private List<ItemVO> _selected_boosters = new List<ItemVO>();
	private List<ItemVO> _owned_boosters = new List<ItemVO>();
	private RemoteManager _remote_manager;
	private AudioSource _audio_source;
	/// <summary>
	/// Shared by all three stars. AnimateStarStep2 runs after every AnimateStar call has
	/// overwritten it, so each star settles to the scale of the last star animated.
	/// </summary>
	private Vector3 _star_scale;	
	/// <summary>
	/// Maps a booster item name to its button index in _booster_buttons; rebuilt by DressMe for the
	/// level mode.
	/// </summary>
	private Dictionary<string, int> _name_to_id = new Dictionary<string, int>();
	/// <summary>
	/// Created on the first RemoveAllTooltips call, which ShowTooltipBooster makes before it adds
	/// to the list.
	/// </summary>
	private List<GameObject> openedTooltips;	
	/// <summary>
	/// Makes sure the play label is enlarged only once for the life of this component, even though
	/// DressMe runs every time the panel opens.
	/// </summary>
	bool inited = false;
	
	
	
	void Start()
	{
		// The other handlers use this cache, so Start has to run before any of them.
		_pop_ups_controller = pop_ups_controller.GetComponent<PopUpsController>();
		if (invite_all_btn != null) {
			var cs = invite_all_btn.GetComponent<ClickSender>();
			cs.SetLabel(TextUtil.Instance.GetText("btn_inviteAll"),string.Empty);
			cs.MouseClick += InviteAll;
		}
	}
	
	void InviteAll(ClickSenderEvent cse)
	{
		// Guest users get the login panel in place of the invite panel.
		if (AppModel.Instance.user_type == "guest") {
			cse.panel_id = "facebook_login";
		}else  {
			cse.panel_id = "invite";
			cse.id = "invite";
		}
		_pop_ups_controller.ShowPanel(cse);
	}	

	/// <summary>
	/// Waits for the end of a frame before hiding the time booster and again before redrawing the
	/// buttons, so the UI objects set up in DressMe exist first.
	/// </summary>
	IEnumerator RefreshBoostersCount()
	{
		yield return new WaitForEndOfFrame();						
		
		if (!_time_task) {
			NGUITools.SetActive(booster_5.gameObject, false);
		}
		
		yield return new WaitForEndOfFrame();						
		RefreshBoostersView();
		
		if (tablet_mode) 
			UpdateSelectedView();		
	}
	
	/// <summary>
	/// Handles a click on an unselected booster button. Owned plus selected boosters must stay
	/// below _max_boosters; clicks past the cap do nothing.
	/// </summary>
	public void SelectBooster(ClickSenderEvent cse)
	{		
		if (_pop_ups_controller.Audio_Source) 
		{
			_pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("booster-selection"));						
		}
		
		// Quantity shown for a new selection: three per purchase, or one during the tutorial.
		int count = 3;
		if (tutorialMode)
			count = 1;
			
			
		ItemVO booster = AppModel.Instance.items_library[cse.id];
		
		if (_owned_boosters.Count + _selected_boosters.Count < _max_boosters) 
		{
			if (!tutorialMode) 
			{
				// Added before the coin check and taken back below if the player can't afford it.
				// For example, with 40 coins and a price of 50, the total goes up by 50 and then
				// down by 50, and the coins panel opens.
				_current_prize += booster.price;														
			}
			
			if (booster.price <= PlayerModel.Instance.player.coins) 
			{				
				_selected_boosters.Add(booster);												
				
				if (!tutorialMode) 
				{
					PlayerModel.Instance.player.coins -= booster.price;				
					PlayerModel.Instance.Updated();	
				}
								
				// Once selected, the same button deselects on its next click.
				if (cse.clicked_game_object != null) 
				{
					ClickSender cs = cse.clicked_game_object.GetComponent<ClickSender>();				
					cs.MouseClick -= SelectBooster;
					cs.MouseClick += DeselectBooster;				
				}
				
				BoosterSelector b = _booster_buttons[cse.id_int];		
				b.GrayBoosterSprites(true);						
				
				RefreshBoostersView(count);
				
				if (tablet_mode) 
					UpdateSelectedView(count);
				
			}
			else if (!tutorialMode)
			{
				_current_prize -= booster.price;
				_pop_ups_controller.ShowAdditionalPanel("coins");
			}
		}
	}
	
	/// <summary>
	/// Undoes a selection made from the booster button itself: re-arms the button for selection,
	/// refunds the price and removes the first selected entry with a matching id.
	/// </summary>
	void DeselectBooster(ClickSenderEvent cse)
	{
		if (_pop_ups_controller.Audio_Source) 
		{
			_pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("booster-selection"));						
		}
		
		ClickSender cs = cse.clicked_game_object.GetComponent<ClickSender>();				
		cs.MouseClick -= DeselectBooster;
		cs.MouseClick += SelectBooster;
		
		BoosterSelector b = _booster_buttons[cse.id_int];		
		b.GrayBoosterSprites(false);			
					
		// There are five buttons and only four slots, so the index is checked before the slot
		// handler is removed.
		if (_booster_slots != null && cse.id_int < _booster_slots.Count && _booster_slots[cse.id_int] != null) {
			cs = _booster_slots[cse.id_int].GetComponent<ClickSender>();				
			cs.MouseClick -= DeselectBoosterTop;
		}
		
		ItemVO booster = AppModel.Instance.items_library[cse.id];
		_current_prize -= booster.price;
		PlayerModel.Instance.player.coins += booster.price;
		PlayerModel.Instance.Updated();		
		
		for (int i = 0; i < _selected_boosters.Count; i++) 
		{
			if (_selected_boosters[i].id == booster.id) 
			{
				_selected_boosters.RemoveAt(i);
				break;
			}
		}			
		
		RefreshBoostersView();
		
		if (tablet_mode) 
			UpdateSelectedView();
	}
	
	/// <summary>
	/// Undoes a selection clicked from the top slot row. id_int carries the button index that
	/// UpdateSelectedView stored, so the matching button is switched back to SelectBooster.
	/// </summary>
	void DeselectBoosterTop(ClickSenderEvent cse)
	{
		if (_pop_ups_controller.Audio_Source) 
		{
			_pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("booster-selection"));						
		}
		
		ClickSender cs = cse.clicked_game_object.GetComponent<ClickSender>();				
		cs.MouseClick -= DeselectBoosterTop;
		
		cs = _booster_buttons[cse.id_int].GetComponent<ClickSender>();	
		cs.MouseClick -= DeselectBooster;
		cs.MouseClick +=  SelectBooster;	
		
		ItemVO booster = AppModel.Instance.items_library[cse.id];
		_current_prize -= booster.price;
		PlayerModel.Instance.player.coins += booster.price;
		PlayerModel.Instance.Updated();		
		
		for (int i = 0; i < _selected_boosters.Count; i++) 
		{
			if (_selected_boosters[i].id == booster.id) 
			{
				_selected_boosters.RemoveAt(i);
				break;
			}
		}			
		
		RefreshBoostersView();
		
		if (tablet_mode) 
			UpdateSelectedView();
	}
	
	/// <summary>
	/// Rebuilds every button from the two lists. It first resets each button to unlocked and
	/// ungrayed. Selected boosters are grayed and show count. Owned boosters are grayed, locked and
	/// show their library quantity. Owned is checked last, so it wins for an item that is in both
	/// lists.
	/// </summary>
	void RefreshBoostersView(int count = 3)
	{
		for (int i = 0; i < _booster_buttons.Count; i++) 
		{
			ClickSender cs = _booster_buttons[i].GetComponent<ClickSender>();
			cs.click_sender_event.id_int = i;
			cs.is_locked = false;
			BoosterSelector b = _booster_buttons[i];
			b.Init();
			b.GrayMe(false);
			b.GrayBoosterSprites(false);
			
			for (int j = 0; j < _selected_boosters.Count; j++) 
			{
				if (_selected_boosters[j].id == AppModel.Instance.items_library[cs.click_sender_event.id].id) 
				{
					cs.is_locked = false;
					b.GrayMe(true);
					b.GrayBoosterSprites(true);
					b.SetQty(count);
				}
			}
			
			for (int j = 0; j < _owned_boosters.Count; j++) 
			{
				if (_owned_boosters[j].id == AppModel.Instance.items_library[cs.click_sender_event.id].id) 
				{
					cs.is_locked = true;
					b.GrayMe(true);
					b.GrayBoosterSprites(true);
					b.SetQty(AppModel.Instance.items_library[cs.click_sender_event.id].quantity);
				}
			}
		}
	}
	
	/// <summary>
	/// Redraws the four slots: it clears them and their deselect handlers, then fills consecutive
	/// slots with the owned boosters first and the selected ones after them. Only slots holding
	/// selected boosters get a click handler.
	/// </summary>
	void UpdateSelectedView(int count = 3)
	{
		int i = 0;
		
		BoosterSlot slot;
		ItemVO booster;
		
		for (i = 0; i < 4; i++) {
			slot = _booster_slots[i];
			slot.HideBooster();
			var cs = slot.GetComponent<ClickSender>();				
			cs.MouseClick -= DeselectBoosterTop;
		}
		
		i = 0;
		for (int j = 0; j < _owned_boosters.Count; j++) 
		{
			booster = _owned_boosters[j];
			slot = _booster_slots[i];			
			slot.ShowBooster(booster.name);
			slot.ShowQuantity(booster.quantity);
			
			i++;
		}
		
		for (int j = 0; j < _selected_boosters.Count; j++) 
		{
			booster = _selected_boosters[j];
			slot = _booster_slots[i];						
			slot.ShowBooster(booster.name);	
			slot.ShowQuantity(count);
			
			ClickSender cs = slot.GetComponent<ClickSender>();
			cs.click_sender_event.clicked_game_object = _booster_slots[i].gameObject;
			cs.click_sender_event.id = booster.name;
			int buttonIndex = -1;
			
			// Converts the booster name back to its button index, using the same numbering that
			// DressMe puts into _name_to_id for blitz and puzzle modes. An unmatched name keeps
			// -1.
			if (booster.name == AppConfig.BOOST_EXTRA_CARDS) {
				buttonIndex = 0;
			}
			if (booster.name == AppConfig.BOOST_EXTRA_JOKER) {
				buttonIndex = 1;
			}
			if (booster.name == AppConfig.BOOST_SAVE_CARD) {
				buttonIndex = 2;
			}
			if (booster.name == AppConfig.BOOST_WILD_CARD) {
				buttonIndex = 3;
			}
			if (booster.name == AppConfig.BOOST_EXTRA_TIME) {
				buttonIndex = 4;
			}
			if (booster.name == AppConfig.BOOST_START_WITH_JOKER) {
				buttonIndex = 0;
			}
			if (booster.name == AppConfig.BOOST_UNLOCK_ALL_SLOTES) {
				buttonIndex = 1;
			}
			if (booster.name == AppConfig.BOOST_ADD_JOKERS) {
				buttonIndex = 2;
			}
			if (booster.name == AppConfig.BOOST_ADD_CARDS_AND_JOKERS) {
				buttonIndex = 3;
			}
			cs.click_sender_event.id_int = buttonIndex;
			cs.MouseClick += DeselectBoosterTop;					
			
			i++;			
		}		
	}
	
	/// <summary>
	/// Treats every booster in the mode's list with a stock above zero as already owned. Its button
	/// is grayed, shows the stock and is no longer wired to SelectBooster, so it can't be bought
	/// again. The extra-time booster is skipped when the level has no time task.
	/// </summary>
	void PreselectBoosters() 
	{
		int i;				
		_owned_boosters = new List<ItemVO>();
		_selected_boosters = new List<ItemVO>();
		
		if (LevelModel.Instance.level.mode == "blitz") 
		{
			for (i = 0; i < AppConfig.BLITZ_PRE_LEVEL_BOOSTERS.Count; i++) 
			{
				ItemVO booster = AppModel.Instance.items_library[AppConfig.BLITZ_PRE_LEVEL_BOOSTERS[i]];				
				if (booster.quantity > 0) 
				{
					if (booster.name == AppConfig.BOOST_EXTRA_TIME && !_time_task) 
					{
						continue;
					}
					
					int index = _name_to_id[AppConfig.BLITZ_PRE_LEVEL_BOOSTERS[i]];
					BoosterSelector b = _booster_buttons[index];
					b.GrayMe(true);
					b.GrayBoosterSprites(true);
					b.SetQty(booster.quantity);
					b.already_owned = true;
					
					ClickSender cs = _booster_buttons[index].GetComponent<ClickSender>();
					cs.MouseClick -= SelectBooster;
					
					_owned_boosters.Add(booster);
				}
			}
		}
		else 
		{
			for (i = 0; i < AppConfig.PUZZLE_PRE_LEVEL_BOOSTERS.Count; i++) 
			{
				ItemVO booster = AppModel.Instance.items_library[AppConfig.PUZZLE_PRE_LEVEL_BOOSTERS[i]];				
				if (booster.quantity > 0) 
				{
					if (booster.name == AppConfig.BOOST_EXTRA_TIME && !_time_task) 
					{
						continue;
					}
					
					int index = _name_to_id[AppConfig.PUZZLE_PRE_LEVEL_BOOSTERS[i]];
					BoosterSelector b = _booster_buttons[index];
					b.GrayMe(true);
					b.GrayBoosterSprites(true);
					b.SetQty(booster.quantity);
					b.already_owned = true;
					
					ClickSender cs = _booster_buttons[index].GetComponent<ClickSender>();
					cs.MouseClick -= SelectBooster;
					
					_owned_boosters.Add(booster);					
				}
			}
		}		
	}
	
	/// <summary>
	/// Used in tablet tutorial mode so that no owned boosters are listed and all four slots start
	/// empty.
	/// </summary>
	void UnselectBoosters()
	{		
		_owned_boosters = new List<ItemVO>();
		_selected_boosters = new List<ItemVO>();				
		
		BoosterSlot slot;
		for (int i = 0; i < 4; i++) 
		{
			slot = _booster_slots[i];
			slot.HideBooster();
			var cs = slot.GetComponent<ClickSender>();				
			cs.MouseClick -= DeselectBoosterTop;
		}		
	}
	
	/// <summary>
	/// Slides the panel in. It starts half a screen width to the right, waits a few frames for the
	/// friends list panel to settle, and tweens the panel to the origin in 0.3 s. It then enables
	/// the panel controller and, in tutorial mode, starts the tutorial for the current level.
	/// </summary>
	IEnumerator ShowIE()
	{
		var frPanel = friends_list_go.GetComponent<UIPanel>();
		frPanel.enabled = false;		
		
		// Same start position that DressMe sets, so the tween always begins off screen to the
		// right.
		transform.localPosition = new Vector3(Screen.width*0.5f*AppConfig.Instance.pixelSize,0.0f,-10.0f);
		
		Vector3 fr_pos = Vector3.one;
		if (!tablet_mode) {
			fr_pos = friends_list_go.transform.localPosition;
			// On phones the friends list is pushed below the screen while its panel is disabled,
			// then moved a little further down once it is re-enabled.
			fr_pos.y = -Screen.height*AppConfig.Instance.pixelSize;
			friends_list_go.transform.localPosition = fr_pos; 
		}			
		
		yield return new WaitForEndOfFrame();	
	
		if (!tablet_mode) {
			frPanel.enabled = true;
			
			fr_pos.y = -Screen.height*1.1f*AppConfig.Instance.pixelSize;
			friends_list_go.transform.localPosition = fr_pos;
		}				
		
		yield return new WaitForEndOfFrame();	
		yield return new WaitForEndOfFrame();	
										
		Hashtable settings = new Hashtable();
		settings.Add("position", new Vector3(0.0f,0.0f,-10.0f));
		settings.Add("islocal",true);
		settings.Add("time", 0.3f);
		settings.Add("easetype", iTween.EaseType.linear);
		
		iTween.MoveTo(gameObject, settings);
		
		if (tablet_mode) {
			fr_pos = friends_list_go.transform.localPosition;
			// On tablets the friends list is moved right by 50 dialog units and eased back to its
			// old position after the main panel has finished its 0.3 s move.
			friends_list_go.transform.localPosition = new Vector3(50.0f*AppConfig.Instance.dialogsMulty, fr_pos.y, fr_pos.z);
			frPanel.enabled = true;
			
			settings = new Hashtable();
			settings.Add("position", fr_pos);
			settings.Add("islocal",true);
			settings.Add("time", 0.3f);
			settings.Add("easetype", iTween.EaseType.easeOutCirc);
			settings.Add("delay", 0.3f);
			
			iTween.MoveTo(friends_list_go, settings);
		}else {
			// On phones the list rises to half a screen height below centre, minus a 12-unit
			// margin, after a 0.5 s delay.
			fr_pos.y = -Screen.height*0.5f*AppConfig.Instance.pixelSize-12.0f*AppConfig.Instance.dialogsMulty;	
			settings = new Hashtable();
			settings.Add("position", fr_pos);
			settings.Add("islocal",true);
			settings.Add("time", 0.3f);
			settings.Add("easetype", iTween.EaseType.linear);
			settings.Add("delay", 0.5f);
			
			iTween.MoveTo(friends_list_go, settings);
		}
		
		
		
		yield return new WaitForEndOfFrame();	
		yield return new WaitForEndOfFrame();	
		
		if (panelController != null) {
			panelController.enabled = true;
		}
		
		yield return new WaitForSeconds(0.2f);
		
		// Each tutorial level has its own entry coroutine on the shared tutorial panel, and the
		// panel is given this instance so that it can drive the booster buttons.
		if (tutorialMode) 
		{			
			if (LevelModel.Instance.current_level == 5) 
			{
				tutorialMode = true;
				NGUITools.SetActive(_pop_ups_controller.tutorialPanel.gameObject ,true);
				_pop_ups_controller.tutorialPanel.preLevelPanel = this;				
				StartCoroutine(_pop_ups_controller.tutorialPanel.StartTutorial5());
			}
			
			if (LevelModel.Instance.current_level == 10) 
			{
				tutorialMode = true;
				NGUITools.SetActive(_pop_ups_controller.tutorialPanel.gameObject ,true);
				_pop_ups_controller.tutorialPanel.preLevelPanel = this;				
				StartCoroutine(_pop_ups_controller.tutorialPanel.StartTutorial10());
			}
			
			if (LevelModel.Instance.current_level == 17) 
			{
				tutorialMode = true;
				NGUITools.SetActive(_pop_ups_controller.tutorialPanel.gameObject ,true);
				_pop_ups_controller.tutorialPanel.preLevelPanel = this;				
				StartCoroutine(_pop_ups_controller.tutorialPanel.StartTutorial20());				
			}	
			
			if (LevelModel.Instance.current_level == 51) 
			{				
				NGUITools.SetActive(_pop_ups_controller.tutorialPanel.gameObject ,true);
				_pop_ups_controller.tutorialPanel.preLevelPanel = this;				
				StartCoroutine(_pop_ups_controller.tutorialPanel.StartTutorial54());				
			}
			
			if (tablet_mode) {
				// On tablets the tutorial overlay is shifted 100 dialog units to the right.
				_pop_ups_controller.tutorialPanel.transform.localPosition += new Vector3(100.0f, 0.0f, 0.0f) * AppConfig.Instance.dialogsMulty;
			}
		}			
	}
	
	/// <summary>
	/// Sets up the panel for the current level and must be called each time the panel opens.
	/// Handlers are added here and removed in CloseMe, so a second call without a close in between
	/// subscribes them twice.
	/// </summary>
	public void DressMe()
	{				
		transform.localPosition = new Vector3(Screen.width*0.5f*AppConfig.Instance.pixelSize,0.0f,-10.0f);				
		
		if (panelController != null) {
			panelController.enabled = false;
		}
		
		if (LevelModel.Instance.current_level == 5 ||
			LevelModel.Instance.current_level == 10 ||
			LevelModel.Instance.current_level == 17 ||
			LevelModel.Instance.current_level == 51)
		{
			tutorialMode = true;
		}
		
		// The level 5 tutorial runs only once: when the saved key holds a value above zero,
		// tutorial mode is switched off, and otherwise the key is written now.
		if (LevelModel.Instance.current_level == 5) {
			if (PlayerPrefs.HasKey("tutorial5")) 
			{
				int tutorial5 = PlayerPrefs.GetInt("tutorial5");
				if (tutorial5 > 0)  
				{
					tutorialMode = false;
				}
			}
			if (tutorialMode) {
				PlayerPrefs.SetInt("tutorial5",1);	
			}
		}		
		
		StartCoroutine(ShowIE());		
		
		// Cleared here and filled by PlayDo with the boosters the level will use.
		LevelModel.Instance.prelevel_boosters = new List<ItemVO>();
		
		_label_txt = label_txt.GetComponent<UILabel>();				
		_label_txt.text = TextUtil.Instance.GetText("text_level")+" "+LevelModel.Instance.current_level;
		
		if (description_txt != null) {
			description_txt.text = TextUtil.Instance.GetText("text_tip");
		}
		
		star_1_go.GetComponent<UISprite>().enabled = false;
		star_2_go.GetComponent<UISprite>().enabled = false;
		star_3_go.GetComponent<UISprite>().enabled = false;
		
		// Stars are keyed by level number minus one. A value of 2, for example, animates the first
		// two stars at delays of 0 and 0.4 s.
		if (PlayerModel.Instance.player.stars.ContainsKey(LevelModel.Instance.level.number-1)) 
		{
			if (PlayerModel.Instance.player.stars[LevelModel.Instance.level.number-1] > 0) 
			{
				AnimateStar(star_1_go,0.0f);
			}
			if (PlayerModel.Instance.player.stars[LevelModel.Instance.level.number-1] > 1) 
			{
				AnimateStar(star_2_go,0.4f);
			}
			if (PlayerModel.Instance.player.stars[LevelModel.Instance.level.number-1] > 2) 
			{
				AnimateStar(star_3_go,0.8f);
			}			
		}	
		
		_selected_boosters = new List<ItemVO>();			
		_owned_boosters = new List<ItemVO>();
		_booster_buttons = new List<BoosterSelector>();		
		_name_to_id = new Dictionary<string, int>();
		_booster_slots = new List<BoosterSlot>();		
		_current_prize = 0;
		
		// The open-slot and screen-height checks further down may raise this default.
		_max_boosters = 3;
		
		ClickSender cs = close_btn.GetComponent<ClickSender>();	 
		cs.MouseClick += CloseMe;
		
		cs = play_btn.GetComponent<ClickSender>();	 
		cs.SetLabel(TextUtil.Instance.GetText("btn_play"),string.Empty);
		cs.MouseClick += Play;
		
		if (!inited) {
			inited = true;
			StartCoroutine(ReinitPlayButtonText(cs.label_go));
		}
			
		
		// List order sets the slot indices that UpdateSelectedView fills from left to right.
		_booster_slots.Add(slot_1);
		_booster_slots.Add(slot_2);
		_booster_slots.Add(slot_3);
		_booster_slots.Add(slot_4);
		
		
		// List order sets the button indices used by _name_to_id, click ids and the item name
		// lists.
		_booster_buttons.Add(booster_1);
		_booster_buttons.Add(booster_2);
		_booster_buttons.Add(booster_3);
		_booster_buttons.Add(booster_4);
		_booster_buttons.Add(booster_5);		
		
		for (int i = 0; i < _booster_buttons.Count; i++) 
		{
			_booster_buttons[i].tablet_mode = tablet_mode;
		}

		if (LevelModel.Instance.level.mode == "blitz") 
		{
			_name_to_id.Add(AppConfig.BOOST_START_WITH_JOKER, 0);
			_name_to_id.Add(AppConfig.BOOST_UNLOCK_ALL_SLOTES, 1);
			_name_to_id.Add(AppConfig.BOOST_ADD_JOKERS, 2);
			_name_to_id.Add(AppConfig.BOOST_ADD_CARDS_AND_JOKERS, 3);
		}
		else 
		{
			_name_to_id.Add(AppConfig.BOOST_EXTRA_CARDS, 0);
			_name_to_id.Add(AppConfig.BOOST_EXTRA_JOKER, 1);
			_name_to_id.Add(AppConfig.BOOST_SAVE_CARD, 2);
			_name_to_id.Add(AppConfig.BOOST_WILD_CARD, 3);
			_name_to_id.Add(AppConfig.BOOST_EXTRA_TIME, 4);
		}
		
		//remove add time
		_time_task = true;
		// Levels are stored zero-based, so level N reads entry N-1. Without a task value of 2, the
		// last button (extra time) is dropped from the list, which leaves four.
		List<int> levelTasks = AppModel.Instance.levels_library[LevelModel.Instance.current_level-1].tasks;
		bool hasTimeTask = false;
		for (int i = 0; i < levelTasks.Count; i++) {
			if (levelTasks[i] == 2) {
				hasTimeTask = true;
			}
		}
		if (!hasTimeTask) {
			_time_task = false;
			_booster_buttons.RemoveAt(_booster_buttons.Count-1);
		}
		
		// Labels each button with its price and wires click and hold. Button i takes item i from
		// the mode's name list, and the event carries that index and name so the handlers can find
		// both.
		for (int i = 0; i < _booster_buttons.Count; i++) 
		{				
			UILabel label = null;
			
			if (LevelModel.Instance.level.mode == "blitz") {				
				label = _booster_buttons[i].GetComponent<BoosterSelector>().label.GetComponent<UILabel>();
				label.text = ""+AppModel.Instance.items_library[AppConfig.BLITZ_PRE_LEVEL_BOOSTERS[i]].price;
				
				_booster_buttons[i].GetComponent<BoosterSelector>().item_name = AppConfig.BLITZ_PRE_LEVEL_BOOSTERS[i];
				
				cs = _booster_buttons[i].GetComponent<ClickSender>();	
				cs.click_sender_event.id_int = i;
				cs.click_sender_event.id = AppConfig.BLITZ_PRE_LEVEL_BOOSTERS[i];
				cs.click_sender_event.clicked_game_object = _booster_buttons[i].gameObject;
				cs.MouseClick += SelectBooster;
				cs.MouseHold += ShowTooltipBooster;
			}
			else {
				label = _booster_buttons[i].GetComponent<BoosterSelector>().label.GetComponent<UILabel>();
				label.text = ""+AppModel.Instance.items_library[AppConfig.PUZZLE_PRE_LEVEL_BOOSTERS[i]].price;
												
				
				_booster_buttons[i].GetComponent<BoosterSelector>().item_name = AppConfig.PUZZLE_PRE_LEVEL_BOOSTERS[i];
				
				cs = _booster_buttons[i].GetComponent<ClickSender>();	
				cs.click_sender_event.id_int = i;
				cs.click_sender_event.id = AppConfig.PUZZLE_PRE_LEVEL_BOOSTERS[i];
				cs.click_sender_event.clicked_game_object = _booster_buttons[i].gameObject;
				cs.MouseClick += SelectBooster;
				cs.MouseHold += ShowTooltipBooster;
			}
		}
		
		if (AppModel.Instance.items_library[AppConfig.BOOST_OPEN_BOOST_SLOT].quantity > 0) {
			_max_boosters = 4;
		}
		
		// On these screen heights the cap becomes 5, overriding the open-slot value.
		if (AppConfig.Instance.screenHeight < 800.0f && 
			AppConfig.Instance.screenHeight != 768.0f) 
		{
			_max_boosters = 5;
		}
		
		if (slot_4 != null) {
			// The fourth slot is usable only while the open-slot item is in stock.
			if (AppModel.Instance.items_library[AppConfig.BOOST_OPEN_BOOST_SLOT].quantity > 0) {
				slot_4.Unlock(); 
			}else {
				slot_4.Lock(); 
			}			
		}
		
			// Tutorial levels skip preselection so that the tutorial can choose the boosters
			// itself; only tablets clear the slot row.
			if (tutorialMode) 
			{
				if (tablet_mode) {
					UnselectBoosters();
				}
			}
			else 
			{
				PreselectBoosters();
			}
		
		StartCoroutine(RefreshBoostersCount());
		
		//prices -----------------		
		for (int i = 0; i < _booster_buttons.Count; i++) {
			// Sets every price label a second time with the same values as the wiring loop above.
			UILabel label = _booster_buttons[i].label.GetComponent<UILabel>();
			if (LevelModel.Instance.level.mode == "blitz") {
				label.text = AppModel.Instance.items_library[AppConfig.BLITZ_PRE_LEVEL_BOOSTERS[i]].price.ToString();
			}else {
				label.text = AppModel.Instance.items_library[AppConfig.PUZZLE_PRE_LEVEL_BOOSTERS[i]].price.ToString();
			}
		}
		
	}
	
	/// <summary>
	/// Waits one frame before scaling, so the label set up by SetLabel is scaled after it is laid
	/// out.
	/// </summary>
	IEnumerator ReinitPlayButtonText(GameObject label)
	{
		yield return new WaitForEndOfFrame();
		label.transform.localScale *= 1.3f;
		
	}
	
	/// <summary>
	/// Pops a star in: it shrinks to 1 percent of its pixel-perfect size, then grows to 140 percent
	/// over 0.4 s after the given delay, and AnimateStarStep2 settles it back.
	/// </summary>
	void AnimateStar(GameObject star_go, float delay)
	{		
		UISprite us = star_go.GetComponent<UISprite>();
		us.enabled = true;	
		us.MakePixelPerfect();
		
		_star_scale = star_go.transform.localScale;
		Vector3 endValue = _star_scale*0.01f;
		star_go.transform.localScale = endValue;		
		
		endValue = _star_scale*1.4f;
		TweenScale tween = TweenScale.Begin(star_go,0.4f,endValue);		
		tween.onFinished += AnimateStarStep2;
		tween.delay = delay;		
	}	
	
	/// <summary>
	/// Unsubscribes itself before starting the 0.2 s tween back to _star_scale, so this tween's
	/// finish does not fire it again.
	/// </summary>
	void AnimateStarStep2(UITweener ui_tween)
	{
		if (ui_tween != null) {			
			ui_tween.onFinished -= AnimateStarStep2;
			
			TweenScale tween = TweenScale.Begin(ui_tween.gameObject, 0.2f, _star_scale);		
			tween.delay = 0.0f;
		}
	}	
	
	/// <summary>
	/// Closing without playing returns every coin taken for selections in this session, unwires the
	/// booster buttons and clears their gray and owned marks.
	/// </summary>
	void CloseMe(ClickSenderEvent cse)
	{
		NGUITools.SetActive(gameObject, false);			
				
		if (_pop_ups_controller.Audio_Source) 
		{
			_pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("button-click"));						
		}
		
		ClickSender cs = close_btn.GetComponent<ClickSender>();	
		cs.MouseClick -= CloseMe;
		
		cs = play_btn.GetComponent<ClickSender>();	
		cs.MouseClick -= Play;
		
		PlayerModel.Instance.player.coins += _current_prize;
		PlayerModel.Instance.Updated();		
		
		for (int i = 0; i < _booster_buttons.Count; i++) 
		{
			ClickSender cs1 = _booster_buttons[i].GetComponent<ClickSender>();	
			cs1.MouseClick -= SelectBooster;
			cs1.MouseClick -= DeselectBooster;
			cs1.MouseHold -= ShowTooltipBooster;
			
			BoosterSelector bs = _booster_buttons[i].GetComponent<BoosterSelector>();
			bs.GrayMe(false);
			bs.already_owned = false;
		}		
	}
	
	public void Play(ClickSenderEvent cse=null)
	{
		// Unhooked first so a second tap can't start another request. OnFail hooks it back.
		play_btn.GetComponent<ClickSender>().MouseClick -= Play;
		StartCoroutine(PlayDo(cse));
	}
	
	/// <summary>
	/// Fades in the waiting screen, moves the panel off screen and sends the start-level request.
	/// Coins: _current_prize is added back and each selected price is taken again, so the balance
	/// is unchanged. For example, two 50-coin boosters leave 900 of 1000 before and after.
	/// </summary>
	IEnumerator PlayDo(ClickSenderEvent cse)
	{
		if (_pop_ups_controller.Audio_Source != null) {
			_pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("button-click"));						
		}
		
		wManager.FadeIn();
		
		yield return new WaitForSeconds(0.1f);
		
		Vector3 pos = gameObject.transform.localPosition;
		pos.y = -3000.0f;
		gameObject.transform.localPosition = pos;
		
		PlayerModel.Instance.player.coins += _current_prize;
		PlayerModel.Instance.Updated();
		
		//calling server
		if (_remote_manager == null) {
			// The remote manager is looked up and its headers are added only on the first play
			// from this object.
			_remote_manager = gameObject.GetComponent<RemoteManager>();			
			_remote_manager.AddHeader("Content-Type", "application/x-amf");
			_remote_manager.AddHeader("Accept-Encoding", "gzip,deflate,sdch");
			_remote_manager.url = AppConfig.Instance.GATEWAY_URL;			
		}
		
		Amf3Array content = new Amf3Array();
		
		
		Amf3Array boosters_to_purchase = new Amf3Array();			
		if (!tutorialMode && _selected_boosters.Count > 0) 
		{
			for (int i = 0; i < _selected_boosters.Count; i++) 
			{
				// Each bought booster is sent as three units, and the local quantity is set to
				// match before it is decremented below.
				_selected_boosters[i].quantity = 3;
				boosters_to_purchase.AssociativeArray.Add(_selected_boosters[i].name,_selected_boosters[i].quantity);
				
				AppModel.Instance.SendStats_post_helper_pre(_selected_boosters[i].name,LevelModel.Instance.current_level);
			}
				
		}
		// The request content is the purchase map, then false, then the map of quantities left
		// after use.
		content.DenseArray.Add(boosters_to_purchase);			
		content.DenseArray.Add(false);	
		
		if (!tutorialMode) {
			
			for (int i = 0; i < _selected_boosters.Count; i++) 
			{
				ItemVO item = _selected_boosters[i];
				PlayerModel.Instance.player.coins -= item.price;
			}				
			
			PlayerModel.Instance.Updated();
		}
		
		// Bought boosters are added to the end of the owned list. OnFail depends on this order
		// when it removes them again.
		_owned_boosters.AddRange(_selected_boosters);
		LevelModel.Instance.prelevel_boosters = _owned_boosters;
		
		Amf3Array boosters_to_remove = new Amf3Array();
		for (int i = 0; i < _owned_boosters.Count; i++) 
		{			
			// Each booster used in the level loses one unit, so a bought booster goes from 3 to 2
			// and an owned one with stock 1 goes to 0.
			_owned_boosters[i].quantity--;
			boosters_to_remove.AssociativeArray.Add(_owned_boosters[i].name,_owned_boosters[i].quantity);
		}
		
		content.DenseArray.Add(boosters_to_remove);		
		
		AMFRequest start_level_service = new AMFRequest(AppConfig.Instance.LEVEL_SERVICE, AppConfig.Instance.START_LEVEL_METHOD, content);
		start_level_service.successHandler += new OnResponseDelegate(OnSuccess);
		start_level_service.failHandler += new OnResponseDelegate(OnFail);
		_remote_manager.Call(start_level_service);
	}	
	
	/// <summary>
	/// Applies the lives data in the response when there is any, then always hides the panel and
	/// loads the level scene.
	/// </summary>
	void OnSuccess(object data)
	{
		if (data != null) 
		{
			object content = ((AMFResponse)data).body.Content;
			
			Amf3Array lives_array = (Amf3Array)Amf.Resolver.Resolve(content, new string[] { "lives" });			
						
			if (lives_array != null) 
			{
				// Lives arrive as a fraction. The whole part is the life count, and the fraction
				// is progress toward the next life.
				double lives_count = System.Math.Floor((double)lives_array.AssociativeArray["lives"]);
				PlayerModel.Instance.player.lives = (int)lives_count;
				PlayerModel.Instance.player.life_slots = (int)lives_array.AssociativeArray["lifeSlots"];
				
				if (PlayerModel.Instance.player.lives < PlayerModel.Instance.player.life_slots) 
				{				
					// Time left until the next life: the refill time minus the elapsed share,
					// added to the current time. With lives at 2.25 and a refill time of 1800,
					// that is 1800 - 450 = 1350 seconds from now.
					double first_live = ((double)lives_array.AssociativeArray["lives"]-(int)lives_count)*AppConfig.Instance.LIFE_REFILL_TIME;
					first_live = AppConfig.Instance.LIFE_REFILL_TIME-first_live;
					first_live = System.Math.Round(first_live);
					first_live = ChronoModel.Instance.current_time+first_live;					
					ChronoModel.Instance.life_refill_time = (int)first_live;
				}
				else {
					ChronoModel.Instance.life_refill_time = 0.0d; 
				}
			}							
		}
		
		NGUITools.SetActive(gameObject, false);
		
		// Cleared before the scene change, so the next DressMe reads whatever height is set again.
		AppConfig.Instance.screenHeight = 0.0f;
		Application.LoadLevel("LevelScene");
	}
	
	void OnFail(object data)
	{		
		//not started: the boosters as before Play (the bought ones were not owned), the popup back
		for (int i = 0; i < _owned_boosters.Count; i++) 
		{
			// Gives back the unit that PlayDo took from every booster in the list.
			_owned_boosters[i].quantity++;
		}
		// Drops the bought boosters that PlayDo appended at the end, leaving only the originally
		// owned ones.
		_owned_boosters.RemoveRange(_owned_boosters.Count - _selected_boosters.Count, _selected_boosters.Count);
		if (!tutorialMode) {
			for (int i = 0; i < _selected_boosters.Count; i++) 
			{
				// Resets bought items to zero stock, since the purchase did not happen.
				_selected_boosters[i].quantity = 0;
			}
		}
		
		wManager.FadeOut();
		// Puts the panel back at the origin, where ShowIE leaves it, so the player can try again.
		transform.localPosition = new Vector3(0.0f,0.0f,-10.0f);
		play_btn.GetComponent<ClickSender>().MouseClick += Play;
		
		AppConfig.Instance.popupsController.ShowPanel("connection_problem");
	}
	
	/// <summary>
	/// Destroys every open tooltip and starts a new list, so at most one tooltip from
	/// ShowTooltipBooster is open at a time.
	/// </summary>
	void RemoveAllTooltips()
	{
		if (openedTooltips != null && openedTooltips.Count > 0) {
			for (int i = 0; i < openedTooltips.Count; i++) {
				Destroy(openedTooltips[i]);
			}
		}
		openedTooltips = new List<GameObject>();
	}
	
	/// <summary>
	/// Called on hold. Every hold event first removes the current tooltip, and an "up" action stops
	/// there, so releasing the button hides it.
	/// </summary>
	public void ShowTooltipBooster(ClickSenderEvent cse)
	{
		RemoveAllTooltips();
		if (cse.action == "up") {
			return;
		}
		
		string name = string.Empty;
		string currency = "coins";
		string price = string.Empty;
		string description = string.Empty;
	
		float width  = 0.0f;
		float height = 100.0f;
		
		// Defaults are taken from the undo item and are used when the id matches none of the
		// boosters below.
		ItemVO  item = AppModel.Instance.items_library[AppConfig.BOOST_UNDO];
		
		name = item.name;
		description = item.description;	
		price = item.price.ToString();
		
		if (cse.id == AppConfig.BOOST_START_WITH_JOKER) {
			name = TextUtil.Instance.GetText("booster_start_with_joker");
			description = TextUtil.Instance.GetText("info_start_with_joker");	
			price = AppModel.Instance.items_library[AppConfig.BOOST_START_WITH_JOKER].price.ToString();
		}
		
		if (cse.id == AppConfig.BOOST_UNLOCK_ALL_SLOTES) {
			name = TextUtil.Instance.GetText("booster_unlock_all_slotes");
			description = TextUtil.Instance.GetText("info_unlock_all_slotes");	
			price = AppModel.Instance.items_library[AppConfig.BOOST_UNLOCK_ALL_SLOTES].price.ToString();
		}
		
		if (cse.id == AppConfig.BOOST_ADD_JOKERS) {
			name = TextUtil.Instance.GetText("booster_add_jokers");
			description = TextUtil.Instance.GetText("info_add_jokers");	
			price = AppModel.Instance.items_library[AppConfig.BOOST_ADD_JOKERS].price.ToString();
		}
		
		if (cse.id == AppConfig.BOOST_ADD_CARDS_AND_JOKERS) {
			name = TextUtil.Instance.GetText("booster_add_cards_and_joker");
			description = TextUtil.Instance.GetText("info_add_cards_and_joker");	
			price = AppModel.Instance.items_library[AppConfig.BOOST_ADD_CARDS_AND_JOKERS].price.ToString();
		}
				
		
		if (cse.id == AppConfig.BOOST_EXTRA_CARDS) {
			name = TextUtil.Instance.GetText("booster_extra_cards");
			description = TextUtil.Instance.GetText("info_extra_cards");	
			price = AppModel.Instance.items_library[AppConfig.BOOST_EXTRA_CARDS].price.ToString();
		}
		
		if (cse.id == AppConfig.BOOST_EXTRA_JOKER) {
			name = TextUtil.Instance.GetText("booster_extra_joker");
			description = TextUtil.Instance.GetText("info_extra_joker");	
			price = AppModel.Instance.items_library[AppConfig.BOOST_EXTRA_JOKER].price.ToString();
		}
		
		if (cse.id == AppConfig.BOOST_SAVE_CARD) {
			name = TextUtil.Instance.GetText("booster_save_card");
			description = TextUtil.Instance.GetText("info_save_card");	
			price = AppModel.Instance.items_library[AppConfig.BOOST_SAVE_CARD].price.ToString();
		}
		
		if (cse.id == AppConfig.BOOST_WILD_CARD) {
			name = TextUtil.Instance.GetText("booster_wild_card");
			description = TextUtil.Instance.GetText("info_wild_card");	
			price = AppModel.Instance.items_library[AppConfig.BOOST_WILD_CARD].price.ToString();
		}
		
		if (cse.id == AppConfig.BOOST_EXTRA_TIME) {
			name = TextUtil.Instance.GetText("booster_extra_time");
			description = TextUtil.Instance.GetText("info_extra_time");	
			price = AppModel.Instance.items_library[AppConfig.BOOST_EXTRA_TIME].price.ToString();
		}
	
		GameObject tooltip = tooltip_pf;
		// Screens shorter than 768 pixels use the phone tooltip prefab.
		if (Screen.height < 768) {
			tooltip = tooltip_phones_pf;
		}
		
		// The tooltip is added beside the held button, under the same parent, and anchored to the
		// button's transform.
		GameObject tooltip_go = NGUITools.AddChild(cse.clicked_game_object.transform.parent.gameObject, tooltip);
		TooltipManager tm = tooltip_go.GetComponent<TooltipManager>();
		tm.Init(cse.clicked_game_object.transform,name,currency,price,description,width,height);
		
		openedTooltips.Add(tooltip_go);
	}	
}
