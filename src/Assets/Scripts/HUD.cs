/*
 * Drives the game's top and bottom HUD: cash, coins and lives labels, the add-currency buttons,
 * the sound, music, settings and language buttons, and nine permanent-booster buttons that open a
 * purchase panel on click and a tooltip on hold. Start resolves the label and ClickSender
 * components, attaches handlers, syncs audio with the AppModel Sound and Music flags, paints the
 * labels and booster states once, and then slides the panels into place. Afterwards,
 * PlayerModel.DataUpdate, AppModel.DataUpdate and ChronoModel.Tick drive the repaints. Every panel
 * request goes through the pop-up controller. OnDisable detaches the handlers that Start attached.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HUD : MonoBehaviour {

	/// <summary>
	/// Must carry a PopUpsController; Start reads it first, and every panel request and click sound
	/// goes through it.
	/// </summary>
	public GameObject pop_ups_controller;
	public GameObject map_go;
	public GameObject cash_txt;
	public GameObject coins_txt;
	public GameObject life_txt;
	public GameObject life_time_txt;
	public GameObject life_label_txt;
	public GameObject score_label_txt;
	public GameObject score_txt;
	public GameObject add_cash;
	public GameObject add_coins;
	public GameObject add_life;
	public GameObject bg;

	public GameObject undo_permanent;
	public GameObject deck_hint_permanent;
	public GameObject wizard_permanent;
	public GameObject dwarf_permanent;
	public GameObject highlight_matched_permanent;
	public GameObject elf_permanent;
	public GameObject unlock_slot_permanent;
	public GameObject goblin_permanent;
	public GameObject show_2_cards_permanent;
	public GameObject show_gifts_btn_go;
	public GameObject story_btn_go;
	public GameObject moregames_btn_go;
	public GameObject fb_btn_go;

	public GameObject tooltip_pf;
	public GameObject tooltip_phones_pf;

	public GameObject music_btn_go;
	public GameObject sound_btn_go;
	public GameObject settings_btn_go;
	public GameObject language_btn_go;
	
	public int min_depth;
	public int max_depth;
	
	/// <summary>
	/// Each of these is enabled only after InitPosition's delay, just before its object is tweened
	/// into place.
	/// </summary>
	public PanelPositionInit panelPosition;
	public PanelPositionInit bottomHUD;
	public PanelPositionInit leftButtons;
	public PanelPositionInit leftButtons2;
	
	// Private members
	private PopUpsController _pop_ups_controller_cs;

	private UILabel _cash_txt;
	private UILabel _coins_txt;
	
	private UILabel _life_txt;
	private UILabel _life_time_txt;
	private UILabel _life_label_txt;
	private UILabel _score_txt;
	private ClickSender _add_cash_btn;
	private ClickSender _add_coins_btn;
	private ClickSender _add_life_btn;
	/// <summary>
	/// Maps each id in AppConfig.PERMANENT_BOOSTERS to its button; it is filled in Start and read
	/// by UpdateMe. Dictionary.Add throws on a repeated key, so the ids must be distinct.
	/// </summary>
	private Dictionary<string, GameObject> _permanent_boosters;
	/// <summary>
	/// Stays null until the first RemoveAllTooltips call. Every show clears it first, so it holds
	/// at most one tooltip.
	/// </summary>
	private List<GameObject> openedTooltips;

	void Start () {
		_pop_ups_controller_cs = pop_ups_controller.GetComponent<PopUpsController>();
		
		_cash_txt = cash_txt.GetComponent<UILabel>();
		_coins_txt = coins_txt.GetComponent<UILabel>();
		_life_txt = life_txt.GetComponent<UILabel>();
		
		_life_time_txt = life_time_txt.GetComponent<UILabel>();
		_life_label_txt = life_label_txt.GetComponent<UILabel>();
		
		_add_cash_btn = add_cash.GetComponent<ClickSender>();
		_add_coins_btn = add_coins.GetComponent<ClickSender>();
		_add_life_btn = add_life.GetComponent<ClickSender>();

		// Each add button gets a fresh event whose panel_id lets the shared ShowPanel handler tell
		// which panel to open.
		_add_cash_btn.click_sender_event = new ClickSenderEvent();
		_add_cash_btn.click_sender_event.panel_id = "cash";
		
		_add_coins_btn.click_sender_event = new ClickSenderEvent();
		_add_coins_btn.click_sender_event.panel_id = "coins";
		
		_add_life_btn.click_sender_event = new ClickSenderEvent();
		_add_life_btn.click_sender_event.panel_id = "life";

		_add_cash_btn.MouseClick += ShowPanel;
		_add_coins_btn.MouseClick += ShowPanel;
		_add_life_btn.MouseClick += ShowPanel;
		
		ClickSender cs_btn = sound_btn_go.GetComponent<ClickSender>();
		cs_btn.MouseClick += this.SoundToggle;
		
		cs_btn = music_btn_go.GetComponent<ClickSender>();
		cs_btn.MouseClick += this.MusicToggle;

		cs_btn = settings_btn_go.GetComponent<ClickSender>();
		cs_btn.MouseClick += this.ShowSettingsPanel;
		
		cs_btn = language_btn_go.GetComponent<ClickSender>();
		// The language button reuses ShowSettingsPanel, so it opens the same "settings" panel.
		cs_btn.MouseClick += this.ShowSettingsPanel;
		
		ToggleVisual t_vis = sound_btn_go.GetComponent<ToggleVisual>();
		t_vis.TurnOn(AppModel.Instance.Sound);
		
		ToggleVisual m_vis = music_btn_go.GetComponent<ToggleVisual>();
		m_vis.TurnOn(AppModel.Instance.Music);
		
		// Resumes the music at the position stored in stoppedMusic, then clears that value so the
		// next start begins at 0 unless something stores a position again.
		AudioSource src = gameObject.GetComponent<AudioSource>();
		src.enabled = true;
		src.time = AppConfig.Instance.stoppedMusic;
		AppConfig.Instance.stoppedMusic = 0f;
		
		if (AppModel.Instance.Music == false)
		{
			src.Pause();
		}
		else
		{
			StartCoroutine(FadeInMusic(src));
		}
		
		// The mute state is the inverse of the Sound flag; SoundToggle keeps this relation when it
		// flips the flag.
		_pop_ups_controller_cs.Audio_Source.mute = !AppModel.Instance.Sound;
		
		
		_permanent_boosters = new Dictionary<string, GameObject>();
		// Keys come from indices 0 to 8, so PERMANENT_BOOSTERS needs at least nine entries or
		// indexing throws. UpdateMe walks the same list to find each button.
		_permanent_boosters.Add(AppConfig.PERMANENT_BOOSTERS[0], undo_permanent);
		_permanent_boosters.Add(AppConfig.PERMANENT_BOOSTERS[1], deck_hint_permanent);
		_permanent_boosters.Add(AppConfig.PERMANENT_BOOSTERS[2], wizard_permanent);
		_permanent_boosters.Add(AppConfig.PERMANENT_BOOSTERS[3], dwarf_permanent);
		_permanent_boosters.Add(AppConfig.PERMANENT_BOOSTERS[4], highlight_matched_permanent);
		_permanent_boosters.Add(AppConfig.PERMANENT_BOOSTERS[5], elf_permanent);
		_permanent_boosters.Add(AppConfig.PERMANENT_BOOSTERS[6], unlock_slot_permanent);
		_permanent_boosters.Add(AppConfig.PERMANENT_BOOSTERS[7], goblin_permanent);
		_permanent_boosters.Add(AppConfig.PERMANENT_BOOSTERS[8], show_2_cards_permanent);
		
		// These buttons reuse the event already on their ClickSender instead of creating one. The
		// id set here is the key that ShowTooltipBooster and ShowPanel look up.
		ClickSender cs = undo_permanent.GetComponent<ClickSender>();
		cs.click_sender_event.id = AppConfig.BOOST_UNDO;
		cs.click_sender_event.panel_id = "permanent_booster";
		cs.MouseClick += ShowPanel;
		cs.MouseHold += ShowTooltipBooster;
		
		cs = deck_hint_permanent.GetComponent<ClickSender>();
		cs.click_sender_event.id = AppConfig.BOOST_HIGHLIGHT_DECK;
		cs.click_sender_event.panel_id = "permanent_booster";
		cs.MouseClick += ShowPanel;
		cs.MouseHold += ShowTooltipBooster;
		
		cs = wizard_permanent.GetComponent<ClickSender>();
		cs.click_sender_event.id = AppConfig.BOOST_PERMANENT_WIZARD;
		cs.click_sender_event.panel_id = "permanent_booster";
		cs.MouseClick += ShowPanel;
		cs.MouseHold += ShowTooltipBooster;
		
		cs = dwarf_permanent.GetComponent<ClickSender>();
		cs.click_sender_event.id = AppConfig.BOOST_PERMANENT_DWARF;
		cs.click_sender_event.panel_id = "permanent_booster";
		cs.MouseClick += ShowPanel;
		cs.MouseHold += ShowTooltipBooster;
		
		cs = highlight_matched_permanent.GetComponent<ClickSender>();
		cs.click_sender_event.id = AppConfig.BOOST_HIGHLIGHT_MATCHED;
		cs.click_sender_event.panel_id = "permanent_booster";
		cs.MouseClick += ShowPanel;
		cs.MouseHold += ShowTooltipBooster;
		
		cs = elf_permanent.GetComponent<ClickSender>();
		cs.click_sender_event.id = AppConfig.BOOST_PERMANENT_ELF;
		cs.click_sender_event.panel_id = "permanent_booster";
		cs.MouseClick += ShowPanel;
		cs.MouseHold += ShowTooltipBooster;
		
		// Wired only when screenHeight is at least 800 or exactly 768. For example, 768 and 900
		// are wired, while 720 is not, and on 720 UpdateMe keeps this button locked.
		if(AppConfig.Instance.screenHeight >= 800 || AppConfig.Instance.screenHeight == 768){
			cs = unlock_slot_permanent.GetComponent<ClickSender>();
			cs.click_sender_event.id = AppConfig.BOOST_OPEN_BOOST_SLOT;
			cs.click_sender_event.panel_id = "permanent_booster";
			cs.MouseClick += ShowPanel;
			cs.MouseHold += ShowTooltipBooster;
		}
		
		cs = goblin_permanent.GetComponent<ClickSender>();
		cs.click_sender_event.id = AppConfig.BOOST_PERMANENT_GOBLIN;
		cs.click_sender_event.panel_id = "permanent_booster";
		cs.MouseClick += ShowPanel;
		cs.MouseHold += ShowTooltipBooster;
		
		cs = show_2_cards_permanent.GetComponent<ClickSender>();
		cs.click_sender_event.id = AppConfig.BOOST_SEE_DECK_CARDS;
		cs.click_sender_event.panel_id = "permanent_booster";
		cs.MouseClick += ShowPanel;
		cs.MouseHold += ShowTooltipBooster;
		
		cs = show_gifts_btn_go.GetComponent<ClickSender>();
		// Guests are sent to the Facebook login instead of gifts; ShowPanel applies the same
		// redirect again for any user_type other than "fb".
		if (AppModel.Instance.user_type == "guest"){
			cs.click_sender_event.panel_id = "facebook_login";
		}else{
			cs.click_sender_event.panel_id = "gifts";
		}
		cs.MouseClick += ShowPanel;

		cs = story_btn_go.GetComponent<ClickSender>();
		cs.click_sender_event.panel_id = "story";
		cs.MouseClick += ShowStory;

		if (AppModel.Instance.user_type == "guest"){
			cs = fb_btn_go.GetComponent<ClickSender>();
			cs.click_sender_event.panel_id = "facebook_login";
			cs.MouseClick += ShowPanel;
		}else{
			NGUITools.SetActive(fb_btn_go, false);
		}

		// These model subscriptions are removed again in OnDisable.
		PlayerModel.Instance.DataUpdate += PlayerDataUpdate;
		AppModel.Instance.DataUpdate += AppDataUpdate;
		ChronoModel.Instance.Tick += OnTickHandler;
		
		// Init life label
		_life_label_txt.text = TextUtil.Instance.GetText("text_nextLifeIn");

		// Paints the labels and booster states once, before any model event has fired.
		PlayerDataUpdate();
		
		UpdateMe();
		
		StartCoroutine(InitPosition());
	}
	
	/// <summary>
	/// Waits 0.4 s, then enables each PanelPositionInit and tweens its object over 0.5 s with
	/// easeOutCirc to a local target scaled by dialogsMulty.
	/// </summary>
	private IEnumerator InitPosition(){
		yield return new WaitForSeconds(0.4f);
		panelPosition.enabled = true;
		
		/////////////////////
		Vector3 targetPosition = new Vector3(0, -30, 0);
		// For example, with dialogsMulty 1.5 the HUD target becomes (0, -45, 0).
		targetPosition *= AppConfig.Instance.dialogsMulty;
		Hashtable settings = new Hashtable();
		settings.Add("position", targetPosition);
		settings.Add("time", 0.5f);
		settings.Add("easetype", iTween.EaseType.easeOutCirc);		
		settings.Add("islocal", true);
		
		iTween.MoveTo(this.gameObject, settings);
		
		/////////////////////
		bottomHUD.enabled = true;
		targetPosition = new Vector3(0, 8, 0);
		targetPosition *= AppConfig.Instance.dialogsMulty;
		settings = new Hashtable();
		settings.Add("position", targetPosition);
		settings.Add("time", 0.5f);
		settings.Add("easetype", iTween.EaseType.easeOutCirc);		
		settings.Add("islocal", true);
		
		iTween.MoveTo(bottomHUD.gameObject, settings);
		
		//////////////////////
		leftButtons.enabled = true;
		targetPosition = new Vector3(55, -110, -10);
		targetPosition *= AppConfig.Instance.dialogsMulty;
		// z is reset after scaling so depth stays at -10 whatever the multiplier; with 2 the
		// target becomes (110, -220, -10).
		targetPosition.z = -10;
		settings = new Hashtable();
		settings.Add("position", targetPosition);
		settings.Add("time", 0.5f);
		settings.Add("easetype", iTween.EaseType.easeOutCirc);		
		settings.Add("islocal", true);
		
		iTween.MoveTo(leftButtons.gameObject, settings);
		
		///////////////////////////
		leftButtons2.enabled = true;
		targetPosition = new Vector3(55, 150, -10);
		targetPosition *= AppConfig.Instance.dialogsMulty;
		targetPosition.z = -10;
		// Reuses the leftButtons settings table and replaces only the position, so time, ease type
		// and islocal match.
		settings["position"] = targetPosition;
		
		iTween.MoveTo(leftButtons2.gameObject, settings);
	}
	
	/// <summary>
	/// Raises the volume in five steps of 0.2, one every 0.1 s, about 0.5 s in all.
	/// </summary>
	private IEnumerator FadeInMusic(AudioSource aSource)
	{
		aSource.volume = 0;
		aSource.Play();
		int i = 0;
		while (i < 5)
		{
			aSource.volume+=0.2f;
			yield return new WaitForSeconds(.1f);
			i++;
		}

		// Sets the volume to exactly 1, because adding 0.2 five times in floats may not land on 1.
		aSource.volume = 1;
	}
	

	
	private void ShowStory(ClickSenderEvent cse) {
		// Loads the "Story" scene by name, which replaces the current scene.
		Application.LoadLevel("Story");
	}
	
	private void ShowSettingsPanel(ClickSenderEvent cse) {
		_pop_ups_controller_cs.ShowPanel("settings");
	}
	
	private void MusicToggle(ClickSenderEvent cse) {
		AudioSource src = gameObject.GetComponent<AudioSource>();
		src.enabled = true;
		
		// Branches on the flag before it is flipped: music that was on is paused, and music that
		// was off is played.
		if (AppModel.Instance.Music == true)
		{
			src.Pause();
		}
		else
		{
			src.Play();
		}
		
		AppModel.Instance.Music = !AppModel.Instance.Music;
		cse.clicked_game_object.GetComponent<ToggleVisual>().TurnOn(AppModel.Instance.Music);
	}
	
	private void SoundToggle(ClickSenderEvent cse) {
		// Mutes with the old Sound value before flipping it. For example, if Sound is true, mute
		// becomes true and Sound becomes false, which keeps mute equal to !Sound.
		_pop_ups_controller_cs.Audio_Source.mute = AppModel.Instance.Sound;
		AppModel.Instance.Sound = !AppModel.Instance.Sound;
		cse.clicked_game_object.GetComponent<ToggleVisual>().TurnOn(AppModel.Instance.Sound);
	}
	
	/// <summary>
	/// Puts all nine booster buttons on one row and the gifts and story buttons in one column,
	/// derived from the screen size and pixelSize.
	/// </summary>
	private void SetPositions() {
		Vector3 new_pos = wizard_permanent.transform.localPosition;
		PermanentBooster pb = wizard_permanent.GetComponent<PermanentBooster>();
		
		// For example, with a height of 1080 and a pixelSize of 0.5 this gives -540 + 45 = -495.
		float newY = 0 - Screen.height * AppConfig.Instance.pixelSize + 45;
		newY = Mathf.FloorToInt(newY);
		new_pos.y = newY;
		wizard_permanent.transform.localPosition = new_pos;
		
		new_pos = goblin_permanent.transform.localPosition;
		new_pos.y = newY;
		goblin_permanent.transform.localPosition = new_pos;
		
		new_pos = dwarf_permanent.transform.localPosition;
		new_pos.y = newY;
		dwarf_permanent.transform.localPosition = new_pos;
		
		new_pos = elf_permanent.transform.localPosition;
		new_pos.y = newY;
		elf_permanent.transform.localPosition = new_pos;
		
		new_pos = undo_permanent.transform.localPosition;
		new_pos.y = newY;
		undo_permanent.transform.localPosition = new_pos;
		
		new_pos = deck_hint_permanent.transform.localPosition;
		new_pos.y = newY;
		deck_hint_permanent.transform.localPosition = new_pos;
		
		new_pos = highlight_matched_permanent.transform.localPosition;
		new_pos.y = newY;
		highlight_matched_permanent.transform.localPosition = new_pos;
		
		new_pos = unlock_slot_permanent.transform.localPosition;
		new_pos.y = newY;
		unlock_slot_permanent.transform.localPosition = new_pos;
		
		new_pos = show_2_cards_permanent.transform.localPosition;
		new_pos.y = newY;
		show_2_cards_permanent.transform.localPosition = new_pos;

		new_pos = show_gifts_btn_go.transform.localPosition;
		// Screen.width / 2 is integer division, so a width of 1081 counts as 540 before scaling.
		float newX = 0 - Screen.width / 2 * AppConfig.Instance.pixelSize + 40 * AppConfig.Instance.pixelSize;
		new_pos.x = Mathf.FloorToInt(newX);
		show_gifts_btn_go.transform.localPosition = new_pos;
		
		new_pos = story_btn_go.transform.localPosition;
		new_pos.x = Mathf.FloorToInt(newX);
		story_btn_go.transform.localPosition = new_pos;
	}
	
	/// <summary>
	/// Destroys every tracked tooltip and starts a new empty list; this also creates the list on
	/// the first call, which ShowTooltipBooster needs before its Add.
	/// </summary>
	private void RemoveAllTooltips() {
		if(openedTooltips != null && openedTooltips.Count > 0){
			for (int i = 0; i < openedTooltips.Count; i++){
				Destroy(openedTooltips[i]);
			}
		}
		
		openedTooltips = new List<GameObject>();
	}
	
	/// <summary>
	/// Handles a hold on a booster button: it always clears old tooltips, and on an "up" action it
	/// stops there, so the tooltip shows only while the button is held.
	/// </summary>
	public void ShowTooltipBooster(ClickSenderEvent cse){
		RemoveAllTooltips();
		if (cse.action == "up") {
			return;
		}
		
		string name = string.Empty;
		string currency = "cash";
		string price = string.Empty;
		string description = string.Empty;
		float width = 0;
		float height = 60;
		// Indexing throws if the id is missing from items_library; the item's name, description
		// and price are defaults that the localized texts below may replace.
		ItemVO itemVO = AppModel.Instance.items_library[cse.id];
		name = itemVO.name;
		description = itemVO.description;
		price = itemVO.price.ToString();
		
		if (cse.id == AppConfig.BOOST_UNDO) {
			name = TextUtil.Instance.GetText("info_undo");
			description = TextUtil.Instance.GetText("info_undo_move");
		}
		
		if (cse.id == AppConfig.BOOST_HIGHLIGHT_DECK) {
			name = TextUtil.Instance.GetText("powerup_highlight_deck");
			description = TextUtil.Instance.GetText("info_highlight_deck");
		}
		
		if (cse.id == AppConfig.BOOST_PERMANENT_WIZARD) {
			name = TextUtil.Instance.GetText("powerup_permanent_wizard");
			description = TextUtil.Instance.GetText("info_permanent_wizard");
		}
		
		if (cse.id == AppConfig.BOOST_PERMANENT_DWARF) {
			name = TextUtil.Instance.GetText("powerup_permanent_dwarf");
			description = TextUtil.Instance.GetText("info_permanent_dwarf");
		}
		
		if (cse.id == AppConfig.BOOST_HIGHLIGHT_MATCHED) {
			name = TextUtil.Instance.GetText("powerup_highlight_matched");
			description = TextUtil.Instance.GetText("info_highlight_matched");
		}
		
		if (cse.id == AppConfig.BOOST_PERMANENT_ELF) {
			name = TextUtil.Instance.GetText("powerup_permanent_elf");
			description = TextUtil.Instance.GetText("info_permanent_elf");
		}
		
		if (cse.id == AppConfig.BOOST_OPEN_BOOST_SLOT) {
			name = TextUtil.Instance.GetText("powerup_open_boost_slot");
			description = TextUtil.Instance.GetText("info_open_boost_slot");
		}
		
		if (cse.id == AppConfig.BOOST_PERMANENT_GOBLIN) {
			name = TextUtil.Instance.GetText("powerup_permanent_goblin");
			description = TextUtil.Instance.GetText("info_permanent_goblin");
		}
		
		if (cse.id == AppConfig.BOOST_SEE_DECK_CARDS) {
			name = TextUtil.Instance.GetText("powerup_see_deck_cards");
			description = TextUtil.Instance.GetText("info_see_deck_cards");
		}
		
		// A booster above the player's max level shows an unlock text, with its level passed as
		// the argument, in place of its description.
		if (itemVO.level > PlayerModel.Instance.player.max_level) {
			description = TextUtil.Instance.GetText("text_unlock", new string[] {itemVO.level.ToString()});
		}
		
		GameObject ttip = tooltip_pf;
		
		// Uses Screen.height here, whereas Start and UpdateMe use AppConfig screenHeight, to pick
		// the phone prefab below 768.
		if (Screen.height < 768) {
			ttip = tooltip_phones_pf;
		}
		
		// The tooltip is added under the clicked button's parent and tracked so the next show or
		// release removes it.
		GameObject tooltip = NGUITools.AddChild(cse.clicked_game_object.transform.parent.gameObject, ttip);
		TooltipManager tm = tooltip.GetComponent<TooltipManager>();
		tm.Init(cse.clicked_game_object.transform, name, currency, price, description, width, height);
		openedTooltips.Add(tooltip);
	}
	
	/// <summary>
	/// Every panel request goes through here, both clicks and the automatic one from UpdateMe. It
	/// plays the click sound whenever the audio source exists, even for "tip" actions.
	/// </summary>
	private void ShowPanel(ClickSenderEvent cse) {
		if(_pop_ups_controller_cs.Audio_Source) {
			_pop_ups_controller_cs.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("button-click"));
		}
		
		Debug.Log("[HUD] [ShowPanel] cse.panel_id = " + cse.panel_id + " || cse.action = " + cse.action + " || PlayerModel.Instance.player.user_id = " + PlayerModel.Instance.player.user_id);
		
		// A "tip" action opens no panel.
		if (cse.action != "tip") {
			if (cse.panel_id == "gifts" && AppModel.Instance.user_type != "fb") {
				// This rewrites panel_id on the event object itself, so the changed value stays on
				// that event.
				cse.panel_id =  "facebook_login";
			}
			
			_pop_ups_controller_cs.ShowPanel(cse);
		}
	}
	
	private void PlayerDataUpdate() {
		_cash_txt.text = PlayerModel.Instance.player.cash.ToString();
		_coins_txt.text = PlayerModel.Instance.player.coins.ToString();
		
		// A negative balance is shown as "0".
		if (PlayerModel.Instance.player.cash < 0) {
			_cash_txt.text = "0";
		} 
		
		if (PlayerModel.Instance.player.coins < 0) {
			_coins_txt.text = "0";
		} 
		
		// A value below zero means no unlimited-lives period is running: the count and the
		// add-life button are shown. At 0 or above, the unlimited label replaces the count and the
		// button is hidden.
		if (ChronoModel.Instance.unlimited_lifes_time < 0) {
			_life_label_txt.text = TextUtil.Instance.GetText("text_nextLifeIn");
			_life_txt.text = string.Empty + PlayerModel.Instance.player.lives;
			NGUITools.SetActive(add_life, true);
		} else {
			_life_label_txt.text = TextUtil.Instance.GetText("text_unlimitedLives");
			_life_txt.text = string.Empty;
			NGUITools.SetActive(add_life, false);
		}
	}

	/// <summary>
	/// Sets each permanent booster button to its locked, owned or buy state, and it runs again on
	/// every AppModel.DataUpdate.
	/// </summary>
	private void UpdateMe() {
		Debug.Log("[HUD] [UpdateMe]");
		for (int i = 0; i < AppConfig.PERMANENT_BOOSTERS.Count; i++){
			GameObject go = _permanent_boosters[AppConfig.PERMANENT_BOOSTERS[i]];
			PermanentBooster pb = go.GetComponent<PermanentBooster>();
			ItemVO itemVO = AppModel.Instance.items_library[AppConfig.PERMANENT_BOOSTERS[i]];
			// On screens where Start left the slot-unlock button unwired, it is always locked and
			// skips the other checks.
			if (AppConfig.PERMANENT_BOOSTERS[i] == AppConfig.BOOST_OPEN_BOOST_SLOT &&
			    (AppConfig.Instance.screenHeight < 800 && AppConfig.Instance.screenHeight != 768)){
				pb.LockMode(itemVO.level);
				continue;
			}
			
			if (itemVO.level > PlayerModel.Instance.player.max_level) {
				pb.LockMode(itemVO.level);   
			} else {
				// At or below the player's max level, the button shows as owned when quantity is
				// positive and as buy when quantity is 0 or less.
				if (itemVO.quantity > 0) {
					pb.OwnMode();
				} else {
					pb.BuyMode();
				}
				
				// A booster whose level equals the player's max level and whose quantity is 0
				// opens its panel through ShowPanel. This repeats on every call while those
				// conditions hold.
				if (itemVO.level == PlayerModel.Instance.player.max_level && itemVO.quantity == 0) {
					ClickSenderEvent cse = new ClickSenderEvent();
				    cse.id = AppConfig.PERMANENT_BOOSTERS[i];
				    cse.panel_id = "permanent_booster";
				    ShowPanel(cse);
				}
			}
		}
	}
	
	private void AppDataUpdate(GameEventArgs gea) {
		UpdateMe();
	}
	
	private void OnTickHandler() {
		// Shows the raw lives_time string by default; when locale_name is set, it is used as a
		// text key with lives_time as its argument.
		string my_text = ChronoModel.Instance.lives_time;
		if (ChronoModel.Instance.locale_name != string.Empty) {
			my_text = TextUtil.Instance.GetText(ChronoModel.Instance.locale_name, new string[] {ChronoModel.Instance.lives_time});
		}
		_life_time_txt.text = my_text;
	}
	
	/// <summary>
	/// Only overwrites min_depth; max_depth is not touched.
	/// </summary>
	public void SetDepth(int my_depth) {
		min_depth = my_depth;
	}

	void OnDisable() {
		// The null checks cover references that are missing or already destroyed when the
		// component is disabled.
		if (_add_cash_btn != null) {
			_add_cash_btn.MouseClick -= ShowPanel;
		}
		
		if (_add_coins_btn != null) {
			_add_coins_btn.MouseClick -= ShowPanel;
		}
		
		if (_add_life_btn != null) {
			_add_life_btn.MouseClick -= ShowPanel;
		}
		
		ClickSender cs = null;
		if (sound_btn_go != null) {
			cs = sound_btn_go.GetComponent<ClickSender>();
			cs.MouseClick -= SoundToggle;
		}
		
		if (music_btn_go != null) {
			cs = music_btn_go.GetComponent<ClickSender>();
			cs.MouseClick -= MusicToggle;
		}
		
		if (settings_btn_go != null) {
			cs = settings_btn_go.GetComponent<ClickSender>();
			cs.MouseClick -= ShowSettingsPanel;
		}
		
		// Detaching from the model singletons stops their events from calling into this HUD while
		// it is disabled.
		PlayerModel.Instance.DataUpdate -= PlayerDataUpdate;
		AppModel.Instance.DataUpdate -= AppDataUpdate;
		ChronoModel.Instance.Tick -= OnTickHandler;
	}
}
