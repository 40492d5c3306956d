/*
 * Drives the in-game HUD by wiring its buttons to handlers and keeping the booster icons in step
 * with the player, app and level models. The buttons are pause, exit, sound, music, settings, add
 * cash, four boosters and up to three cure slots. Start counts a level attempt and defers the
 * wiring by one frame to StartInOneFrame, which subscribes to model events and, in puzzle mode,
 * rebuilds booster quantities from permanent items and received gifts. A booster or cure click
 * stores an ItemVO in _selected_booster and calls BoosterAction, which either spends a stocked
 * unit or buys one through an AMF store request. BoosterActionCore then plays the animation and
 * applies the effect through TableWithCards or Game. The boostersIsAllowed flag blocks further
 * boosters until AllowBoosters clears it two seconds later.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using Amf;

public class HUDGame : MonoBehaviour
{
	//---------------------- PUBLIC ------------------------
	
	public GameObject dwarf_anim_pf;
	/// <summary>
	/// Prefabs that BoosterActionCore spawns as children of this HUD. The goblin, wizard, viking
	/// and dragon animations raise AnimCompleted to apply their effect. Dwarf animations are only
	/// visual, one per struck card.
	/// </summary>
	public GameObject goblin_anim_pf;
	public GameObject wizard_anim_pf;
	public GameObject viking_anim_pf;
	public GameObject dragon_anim_pf;
	public GameObject pop_ups_controller;
	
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
	public GameObject pause_btn_go;
	public GameObject exit_btn_go;
	public GameObject music_btn_go;
	public GameObject sound_btn_go;
	public GameObject settings_go;
	public GameObject settings_toggle_btn_go;
	public GameObject setting_container_go;
	
	/// <summary>
	/// Booster button objects, each carrying a ClickSender and an OnDemandBooster. Outside puzzle
	/// mode the dwarf and elf slots show the explosives boosters, and the wizard and goblin slots
	/// are shown as locked.
	/// </summary>
	public GameObject wizard;
	public GameObject dwarf;
	public GameObject elf;
	public GameObject goblin;
	/// <summary>
	/// Three cure slots that SetCures fills in order. Each carries a CureBtn and a ClickSender.
	/// </summary>
	public GameObject cure_1;
	public GameObject cure_2;
	public GameObject cure_3;
	public WildCardsCubby wild_cards_cubby;
	public GameObject table_with_cards;
	
	/// <summary>
	/// Default tooltip prefab. tooltip_phones_pf replaces it when the screen is under 768 pixels
	/// high.
	/// </summary>
	public GameObject tooltip_pf;
	public GameObject tooltip_phones_pf;
	
	public Game game;
    /// <summary>
    /// When true, BoosterAction runs the effect without checking quantity or cash, and nothing is
    /// spent or charged.
    /// </summary>
    [HideInInspector]
    public bool tutorialMode = false;
    /// <summary>
    /// Assigned in StartInOneFrame, so it stays null until one frame after Start. Every handler
    /// that plays sounds or opens panels depends on it.
    /// </summary>
    [HideInInspector]
    public PopUpsControllerGame _pop_ups_controller_cs;

	//---------------------- PRIVATE -------------------------
	
	UILabel _cash_txt;
	UILabel _coins_txt;
	UILabel _life_txt;
	UILabel _life_time_txt;
	UILabel _life_label_txt;
	UILabel _score_txt;
	ClickSender _add_cash_btn;
	ClickSender _add_coins_btn;
	ClickSender _add_life_btn;
	/// <summary>
	/// Maps a booster name to whether its gift unit has been used this level. StartInOneFrame adds
	/// false entries only for gifts the player holds, and CheckToRemoveGift flips each entry to
	/// true once.
	/// </summary>
	Dictionary<string,bool> giftsUsed;
    /// <summary>
    /// Gate for all booster use. It is false until StartInOneFrame finishes, set false while a
    /// booster runs, and set back to true by AllowBoosters.
    /// </summary>
    [HideInInspector]
    public bool boostersIsAllowed = false;
	/// <summary>
	/// Item chosen by the last booster or cure click. BoosterAction, CheckToRemoveGift and
	/// OnSuccess all read it, and OnSuccess reads it when the store reply arrives rather than when
	/// the request was sent.
	/// </summary>
	ItemVO _selected_booster;
	/// <summary>
	/// Clicked cure button, set only by CureAction. The cure branches of BoosterActionCore grey it
	/// out and remove its click handler.
	/// </summary>
	GameObject _selected_booster_go;
	/// <summary>
	/// Maps each cure id to its button. It stays null until SetCures runs, and
	/// CheckCureBoostersActual and DeactivateCure both test for that.
	/// </summary>
	Dictionary<string,CureBtn> _cures;
	/// <summary>
	/// Fetched and configured on the first store call, then shared by purchases and gift removal.
	/// </summary>
	RemoteManager _remote_manager;
	/// <summary>
	/// True while the settings container is slid to its open position.
	/// </summary>
	bool settingsOpen = false;
	/// <summary>
	/// Null until RemoveAllTooltips first creates it. It holds at most the tooltip most recently
	/// shown.
	/// </summary>
	List<GameObject> openedTooltips;
	
	//---------------------- LOGIC ---------------------------
	
	// Use this for initialization
	void Start ()
	{	
		// Created before the deferred setup, because StartInOneFrame writes gift entries into it.
		giftsUsed = new Dictionary<string,bool>();
	
		// The remaining setup waits until the end of this frame, while the attempt counter below
		// runs immediately.
		StartCoroutine(StartInOneFrame());
		// Counts level attempts across sessions. A missing key starts at 0, so the first attempt
		// stores 1 and the fifth stores 5.
		int levels_tries = 0;
		if (PlayerPrefs.HasKey("levels_tries"))
			levels_tries = PlayerPrefs.GetInt("levels_tries");
		levels_tries ++;
		PlayerPrefs.SetInt("levels_tries", levels_tries);
	}

	IEnumerator StartInOneFrame()
	{
		yield return new WaitForEndOfFrame();
		_pop_ups_controller_cs = pop_ups_controller.GetComponent<PopUpsControllerGame>();

		// The add-cash button's event carries panel_id "cash", which ShowPanel forwards to the
		// popup controller.
		_add_cash_btn = add_cash.GetComponent<ClickSender>();
		_add_cash_btn.click_sender_event = new ClickSenderEvent();
		_add_cash_btn.click_sender_event.panel_id = "cash";
		_add_cash_btn.MouseClick += ShowPanel;
		
		ClickSender click_sender;
		
		click_sender = pause_btn_go.GetComponent<ClickSender>();
		click_sender.MouseClick += this.PauseGame;

		click_sender = exit_btn_go.GetComponent<ClickSender>();
		click_sender.MouseClick += this.ExitGame;
		
		click_sender = sound_btn_go.GetComponent<ClickSender>();
		click_sender.MouseClick += SoundToggle;
	
		click_sender = music_btn_go.GetComponent<ClickSender>();
		click_sender.MouseClick += MusicToggle;		
		
		click_sender = settings_toggle_btn_go.GetComponent<ClickSender>();
		click_sender.MouseClick += SettingsToggle;	
		
		
		// Button visuals and audio start from the saved AppModel flags. The HUD's own AudioSource
		// carries music, and the popup controller's AudioSource carries effects and is muted when
		// Sound is off.
		sound_btn_go.GetComponent<ToggleVisual>().TurnOn(AppModel.Instance.Sound);
		music_btn_go.GetComponent<ToggleVisual>().TurnOn(AppModel.Instance.Music);
		
		
		AudioSource audio_source = this.gameObject.GetComponent<AudioSource>();
		
		if(AppModel.Instance.Music == false)
		{
			audio_source.Pause();
		}else{
			audio_source.Play();
		}

		_pop_ups_controller_cs.Audio_Source.mute = !AppModel.Instance.Sound;
	
		// Model subscriptions, removed again in OnDisable. PlayerDataUpdate draws the boosters
		// once now and again at the end, after the puzzle quantities below are reset.
		PlayerModel.Instance.DataUpdate += PlayerDataUpdate;
		AppModel.Instance.DataUpdate += AppDataUpdate;
		ChronoModel.Instance.Tick += OnTickHandler;
		LevelModel.Instance.DataUpdate += LevelDataUpdated;
		
		PlayerDataUpdate();
	
	
		
		if(LevelModel.Instance.level.mode == "puzzle")
		{
            wild_cards_cubby.SetMe();
			wild_cards_cubby.WildCardUsed += AddWildCardToSlot;
			game.WildCollected += WildCollected;
		
		
		
			// reset boosters quantity
			AppModel.Instance.items_library[AppConfig.BOOST_WIZARD].quantity = 0;
			AppModel.Instance.items_library[AppConfig.BOOST_GOBLIN].quantity = 0;
			AppModel.Instance.items_library[AppConfig.BOOST_DWARF].quantity = 0;
			AppModel.Instance.items_library[AppConfig.BOOST_ELF].quantity = 0;
		
			// add permanent boosters quantity	
			if(AppModel.Instance.items_library[AppConfig.BOOST_PERMANENT_WIZARD].quantity > 0)
			{
				AppModel.Instance.items_library[AppConfig.BOOST_WIZARD].quantity = 1;	
			}
					
			if(AppModel.Instance.items_library[AppConfig.BOOST_PERMANENT_GOBLIN].quantity > 0)
			{
				AppModel.Instance.items_library[AppConfig.BOOST_GOBLIN].quantity = 1;	
			}
					
			if(AppModel.Instance.items_library[AppConfig.BOOST_PERMANENT_DWARF].quantity > 0)
			{
				AppModel.Instance.items_library[AppConfig.BOOST_DWARF].quantity = 1;	
			}
			
			if(AppModel.Instance.items_library[AppConfig.BOOST_PERMANENT_ELF].quantity > 0)
			{
				AppModel.Instance.items_library[AppConfig.BOOST_ELF].quantity = 1;	
			}
		
			// add boosters from gifts	
			if (PlayerModel.Instance.gifts_received != null)
			{	
				if(PlayerModel.Instance.gifts_received.ContainsKey(AppConfig.Instance.GIFT_WIZARD) && 
					PlayerModel.Instance.gifts_received[AppConfig.Instance.GIFT_WIZARD].quantity > 0)
				{
					AppModel.Instance.items_library[AppConfig.BOOST_WIZARD].quantity ++;
					giftsUsed[AppConfig.BOOST_WIZARD] = false;
				}
					
				if(PlayerModel.Instance.gifts_received.ContainsKey(AppConfig.Instance.GIFT_DWARF) &&
					PlayerModel.Instance.gifts_received[AppConfig.Instance.GIFT_DWARF].quantity > 0)
				{
					AppModel.Instance.items_library[AppConfig.BOOST_DWARF].quantity ++;
					giftsUsed[AppConfig.BOOST_DWARF] = false;	
				}
			
				if(PlayerModel.Instance.gifts_received.ContainsKey(AppConfig.Instance.GIFT_ELF) &&
					PlayerModel.Instance.gifts_received[AppConfig.Instance.GIFT_ELF].quantity > 0)
				{
					AppModel.Instance.items_library[AppConfig.BOOST_ELF].quantity ++;	
					giftsUsed[AppConfig.BOOST_ELF] = false;
				}
			}
		}
	
		// Every booster button's event id is its puzzle booster id, even in blitz, because the
		// click handlers and the tooltip remap it there. A click runs the effect, and a hold shows
		// a tooltip.
		ClickSender cs = wizard.GetComponent<ClickSender>();
		cs.click_sender_event.id = AppConfig.BOOST_WIZARD;
		cs.MouseClick += BoosterWizard;
		cs.MouseHold +=	ShowTooltipBooster;		
		
		cs = goblin.GetComponent<ClickSender>();
		cs.click_sender_event.id = AppConfig.BOOST_GOBLIN;
		cs.MouseClick += BoosterGoblin;	
		cs.MouseHold +=	ShowTooltipBooster;		

		cs = dwarf.GetComponent<ClickSender>();
		cs.click_sender_event.id = AppConfig.BOOST_DWARF;		
		cs.MouseClick += BoosterDwarf;	
		cs.MouseHold +=	ShowTooltipBooster;		
		
		cs = elf.GetComponent<ClickSender>();
		cs.click_sender_event.id = AppConfig.BOOST_ELF;
		cs.MouseClick += BoosterElf;
		cs.MouseHold +=	ShowTooltipBooster;		
		
		UpdateBoostersView();
		
		// Set only after all wiring is done, so earlier clicks that reach BoosterElf or
		// BoosterAction return at once.
		boostersIsAllowed = true;
	}

	/// <summary>
	/// Handles only the "deactivate_cure" action, whose action_value names the cure id.
	/// </summary>
	void LevelDataUpdated(GameEventArgs gea)
	{
		if(gea.action == "deactivate_cure")
			DeactivateCure(gea.action_value);
	}
	
	//check that cure boosters is actual
	public void CheckCureBoostersActual()
	{
		// Nothing can be checked until SetCures has built the map.
		if(_cures == null)
			return;
		
		TableWithCards t_w_c = table_with_cards.GetComponent<TableWithCards>();
		
		bool is_deactivated = false;
		
		// For each cure that is still active, the cure is deactivated once the table has no cards
		// of its kind left. Otherwise the button is enabled or disabled by affordability.
		foreach(var entry in _cures)
		{
			is_deactivated = false;
			
			if(entry.Value.isActive == false)
				continue;	
			
			//wax
			if(entry.Key == AppConfig.BOOST_CURE_ALL_WAX)
			{
				if(t_w_c.GetWaxCardsCount() < 1)
				{
					entry.Value.Deactivate();
					is_deactivated = true;
				}
			}
			
			//cobweb
			if(entry.Key == AppConfig.BOOST_CURE_ALL_COBEWEB)
			{
				if(t_w_c.GetCobwebCardsCount() < 1)
				{
					entry.Value.Deactivate();
					is_deactivated = true;
				}
			}
			
			//ice
			if(entry.Key == AppConfig.BOOST_CURE_ALL_FROZEN)
			{
				if(t_w_c.GetFrozenCardsCount() < 1)
				{
					entry.Value.Deactivate();
					is_deactivated = true;
				}
			}
					
			//moss
			if(entry.Key == AppConfig.BOOST_CURE_ALL_INFECTED)
			{
				if(t_w_c.GetInfectedCardsCount() < 1)
				{
					entry.Value.Deactivate();
					is_deactivated = true;
				}
			}		
			
			//sand
			if(entry.Key == AppConfig.BOOST_CURE_ALL_SAND)
			{
				if(t_w_c.GetSandCardsCount() < 1)
				{
					entry.Value.Deactivate();
					is_deactivated = true;
				}
			}
			
			//wood
			if(entry.Key == AppConfig.BOOST_CURE_ALL_WOOD)
			{
				Debug.Log("t_w_c.GetWoodCardsCount() = " + t_w_c.GetWoodCardsCount() 
							+ " | LevelModel.Instance.wood_cured = " + LevelModel.Instance.wood_cured);
			
				// Wood needs both a zero wood count and LevelModel's wood_cured flag, so a zero
				// count alone does not deactivate it.
				if(t_w_c.GetWoodCardsCount() < 1 && LevelModel.Instance.wood_cured == true)
				{
					entry.Value.Deactivate();
					is_deactivated = true;
				}
			}

			Debug.Log("[HUDGame] [CheckCureBoostersActual] entry.Key = " + entry.Key + " | deactivated = " + is_deactivated);
		
			// A cure that is still needed is enabled when the player has a unit or enough cash,
			// and disabled otherwise. For example, quantity 0, price 5 and cash 4 disables it. A
			// cure missing from items_library is left unchanged.
			if(is_deactivated == false)
			{
				if(AppModel.Instance.items_library != null && AppModel.Instance.items_library.ContainsKey(entry.Key))
				if(PlayerModel.Instance.player.cash >= AppModel.Instance.items_library[entry.Key].price || AppModel.Instance.items_library[entry.Key].quantity > 0)
				{
					entry.Value.Undisable();
				}
				else
				{
					entry.Value.Disable();
				}
			}
		}
	}
	
	/// <summary>
	/// Slides the settings container over half a second between y = 300 (closed) and y = 30 (open),
	/// both scaled by dialogsMulty. settingsOpen records which end it is heading to.
	/// </summary>
	private void SettingsToggle(ClickSenderEvent cse)
	{
		Vector3 coordinat = setting_container_go.transform.localPosition;
		if(settingsOpen == true)
		{
			coordinat.y = 300 * AppConfig.Instance.dialogsMulty;
			settingsOpen = false;
		}else{
			coordinat.y = 30 * AppConfig.Instance.dialogsMulty;
			settingsOpen = true;
		}
				
		TweenPosition tp = TweenPosition.Begin(setting_container_go ,0.5f, coordinat);				
	}
	
	
	
	
	/// <summary>
	/// Acts on the flag before flipping it. If Music was true, the music is playing, so it pauses,
	/// Music becomes false and the button shows off.
	/// </summary>
	private void MusicToggle(ClickSenderEvent cse)
	{		
		AudioSource audio_source = this.gameObject.GetComponent<AudioSource>();
		
		if(AppModel.Instance.Music == true)
		{
			audio_source.Pause();
		}else{
			audio_source.Play();
		}
		
		
		AppModel.Instance.Music = !AppModel.Instance.Music;
		
		cse.clicked_game_object.GetComponent<ToggleVisual>().TurnOn(AppModel.Instance.Music);
		
	}
	
	
	/// <summary>
	/// Mutes effects using the old flag before flipping it, so mute always ends up as the opposite
	/// of the new Sound value.
	/// </summary>
	private void SoundToggle(ClickSenderEvent cse)		
	{
		_pop_ups_controller_cs.Audio_Source.mute = AppModel.Instance.Sound;
		
		AppModel.Instance.Sound = !AppModel.Instance.Sound;
		
		cse.clicked_game_object.GetComponent<ToggleVisual>().TurnOn(AppModel.Instance.Sound);

	}
	
	/// <summary>
	/// Plays the click sound only when the popup AudioSource exists, then toggles pause and opens
	/// the "game_paused" panel.
	/// </summary>
	private void PauseGame(ClickSenderEvent cse)
	{
        if (_pop_ups_controller_cs.Audio_Source)
        {
		    _pop_ups_controller_cs.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("button-click"));
        }
		
		// Inverts is_paused, so a running level pauses and a paused level resumes.
		bool pause = (LevelModel.Instance.is_paused == false) ? true : false;
		
		LevelModel.Instance.PauseLevel(pause);
		
		GameEventArgs gea = new GameEventArgs();
		
		gea.panel_id = "game_paused";
		
		_pop_ups_controller_cs.ShowPanel(gea);
		
		
	}
	
	/// <summary>
	/// Uses the same pause toggle as PauseGame, then opens the "end_game" panel.
	/// </summary>
	private void ExitGame(ClickSenderEvent cse)
	{
        if (_pop_ups_controller_cs.Audio_Source)
        {
		    _pop_ups_controller_cs.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("button-click"));
        }		
		
		bool pause = (LevelModel.Instance.is_paused == false) ? true : false;
		LevelModel.Instance.PauseLevel(pause);
		
		
		GameEventArgs gea = new GameEventArgs();
		gea.panel_id = "end_game";
		_pop_ups_controller_cs.ShowPanel(gea);
		
		
	}
	
	/// <summary>
	/// Runs on every PlayerModel.DataUpdate, including the one OnSuccess triggers, so cash changes
	/// refresh booster counts and tints.
	/// </summary>
	private void PlayerDataUpdate()
	{	
		UpdateBoostersView();
	}
	
	private void AppDataUpdate(GameEventArgs gea)
	{
	}
	
	private void OnTickHandler()
	{
	}
		
	

	/// <summary>
	/// Toggles pause and forwards the click event to the popup controller, which opens the panel
	/// named by its panel_id.
	/// </summary>
	private void ShowPanel(ClickSenderEvent cse)
	{
        if (_pop_ups_controller_cs.Audio_Source)
        {
            _pop_ups_controller_cs.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("button-click"));
        }

		bool pause = (LevelModel.Instance.is_paused == false) ? true : false;
		LevelModel.Instance.PauseLevel(pause);
		
		_pop_ups_controller_cs.ShowPanel(cse);
	}
	
	/// <summary>
	/// Raised by Game in puzzle mode. The cubby displays the new wild card, and AddWildCardToSlot
	/// later hands a chosen one back to Game.
	/// </summary>
	private void WildCollected(Card c)
	{
        if (_pop_ups_controller_cs.Audio_Source)
        {
		    _pop_ups_controller_cs.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("wildcard"));
        }

        wild_cards_cubby.UpdateWildCards(c);
	}
	
	/// <summary>
	/// Refreshes each booster's item name, count and tint. The icon turns grey when the player has
	/// no unit and cannot afford one, and white otherwise: quantity 0, price 10 and cash 9 gives
	/// grey, while cash 10 gives white. Outside puzzle mode the wizard and goblin slots get
	/// "booster_locked" and a count of 0. Cure buttons are re-checked at the end.
	/// </summary>
	private void UpdateBoostersView()
	{
		if(LevelModel.Instance.level.mode == "puzzle")
		{
			OnDemandBooster wizard_booster = wizard.GetComponent<OnDemandBooster>();
			wizard_booster.ItemName = AppConfig.BOOST_WIZARD;
			wizard_booster.Quantity_field.ShowQuantity(AppModel.Instance.items_library[AppConfig.BOOST_WIZARD].quantity);
			
	        if (AppModel.Instance.items_library[AppConfig.BOOST_WIZARD].quantity < 1 && PlayerModel.Instance.player.cash <  AppModel.Instance.items_library[AppConfig.BOOST_WIZARD].price) 
	        {
	        	// A 0.01-second colour tween effectively sets the tint at once.
	        	TweenColor tc = TweenColor.Begin(wizard_booster.icon.gameObject, 0.01f, Color.gray);
			}else{
				TweenColor tc = TweenColor.Begin(wizard_booster.icon.gameObject, 0.01f, Color.white);
			}
			
			OnDemandBooster goblin_booster = goblin.GetComponent<OnDemandBooster>();
			goblin_booster.ItemName = AppConfig.BOOST_GOBLIN;
			goblin_booster.Quantity_field.ShowQuantity(AppModel.Instance.items_library[AppConfig.BOOST_GOBLIN].quantity);

			if (AppModel.Instance.items_library[AppConfig.BOOST_GOBLIN].quantity < 1 && PlayerModel.Instance.player.cash < AppModel.Instance.items_library[AppConfig.BOOST_GOBLIN].price) 
			{
				TweenColor tc = TweenColor.Begin(goblin_booster.icon.gameObject, 0.01f, Color.gray);
			}else{
				TweenColor tc = TweenColor.Begin(goblin_booster.icon.gameObject, 0.01f, Color.white);
			}
			
			OnDemandBooster dwarf_booster = dwarf.GetComponent<OnDemandBooster>();
			dwarf_booster.ItemName = AppConfig.BOOST_DWARF;		
			dwarf_booster.Quantity_field.ShowQuantity(AppModel.Instance.items_library[AppConfig.BOOST_DWARF].quantity);

			if (AppModel.Instance.items_library[AppConfig.BOOST_DWARF].quantity < 1 && PlayerModel.Instance.player.cash < AppModel.Instance.items_library[AppConfig.BOOST_DWARF].price) 
			{
				TweenColor tc = TweenColor.Begin(dwarf_booster.icon.gameObject, 0.01f, Color.gray);
			}else{
				TweenColor tc = TweenColor.Begin(dwarf_booster.icon.gameObject, 0.01f, Color.white);
			}
			
			OnDemandBooster elf_booster = elf.GetComponent<OnDemandBooster>();
			elf_booster.ItemName = AppConfig.BOOST_ELF;	
			elf_booster.Quantity_field.ShowQuantity(AppModel.Instance.items_library[AppConfig.BOOST_ELF].quantity);
			
			if (AppModel.Instance.items_library[AppConfig.BOOST_ELF].quantity < 1 && PlayerModel.Instance.player.cash < AppModel.Instance.items_library[AppConfig.BOOST_ELF].price) 
			{
				TweenColor tc = TweenColor.Begin(elf_booster.icon.gameObject, 0.01f, Color.gray);
			}else{
				TweenColor tc = TweenColor.Begin(elf_booster.icon.gameObject, 0.01f, Color.white);
			}
		}else{
			OnDemandBooster dwarf_booster = dwarf.GetComponent<OnDemandBooster>();
			dwarf_booster.ItemName = AppConfig.BOOST_VERTICAL_EXPLOSIVES;		
			dwarf_booster.Quantity_field.ShowQuantity(AppModel.Instance.items_library[AppConfig.BOOST_VERTICAL_EXPLOSIVES].quantity);
			
			if (AppModel.Instance.items_library[AppConfig.BOOST_VERTICAL_EXPLOSIVES].quantity < 1 && PlayerModel.Instance.player.cash < AppModel.Instance.items_library[AppConfig.BOOST_VERTICAL_EXPLOSIVES].price) 
			{
				TweenColor tc = TweenColor.Begin(dwarf_booster.icon.gameObject, 0.01f, Color.gray);
			}else{
				TweenColor tc = TweenColor.Begin(dwarf_booster.icon.gameObject, 0.01f, Color.white);
			}
			
			OnDemandBooster elf_booster = elf.GetComponent<OnDemandBooster>();
			elf_booster.ItemName = AppConfig.BOOST_HORIZONTAL_EXPLOSIVES;	
			elf_booster.Quantity_field.ShowQuantity(AppModel.Instance.items_library[AppConfig.BOOST_HORIZONTAL_EXPLOSIVES].quantity);
			
			if (AppModel.Instance.items_library[AppConfig.BOOST_HORIZONTAL_EXPLOSIVES].quantity < 1 && PlayerModel.Instance.player.cash < AppModel.Instance.items_library[AppConfig.BOOST_HORIZONTAL_EXPLOSIVES].price) 
			{
				TweenColor tc = TweenColor.Begin(elf_booster.icon.gameObject, 0.01f, Color.gray);
			}else{
				TweenColor tc = TweenColor.Begin(elf_booster.icon.gameObject, 0.01f, Color.white);
			}
			
			OnDemandBooster wizard_booster = wizard.GetComponent<OnDemandBooster>();
			wizard_booster.ItemName = "booster_locked";
			wizard_booster.Quantity_field.ShowQuantity(0);

			OnDemandBooster goblin_booster = goblin.GetComponent<OnDemandBooster>();
			goblin_booster.ItemName = "booster_locked";		
			goblin_booster.Quantity_field.ShowQuantity(0);
		}
		
		CheckCureBoostersActual();
	}
	
	/// <summary>
	/// Fills up to three cure slots in the fixed order cobweb, ice, infected, sand, wax, wood,
	/// taking each kind whose count is above zero. Later kinds are dropped once the slots are full:
	/// ice 2, sand 1, wax 4 and wood 1 put ice, sand and wax in slots 1 to 3 and skip wood. Only
	/// whether each count is positive matters.
	/// </summary>
	public void SetCures(int cobweb, int ice, int infected, int sand, int wax, int wood)
	{
		_cures = new Dictionary<string,CureBtn>();
		
		int c_count = 0;

		CureBtn btn_1 = cure_1.GetComponent<CureBtn>();
		CureBtn btn_2 = cure_2.GetComponent<CureBtn>();
		CureBtn btn_3 = cure_3.GetComponent<CureBtn>();
		
		List<CureBtn> cure_btns = new List<CureBtn>();
		
		cure_btns.Add(btn_1);
		cure_btns.Add(btn_2);
		cure_btns.Add(btn_3);

		if(cobweb > 0 && c_count < 3)
		{
			cure_btns[c_count].ActivateCure(AppConfig.BOOST_CURE_ALL_COBEWEB);
			_cures.Add(AppConfig.BOOST_CURE_ALL_COBEWEB, cure_btns[c_count]);

			// Unaffordable cures start grey, and affordable ones keep their current tint.
			if(AppModel.Instance.items_library[AppConfig.BOOST_CURE_ALL_COBEWEB].quantity < 1 
				&& PlayerModel.Instance.player.cash <  AppModel.Instance.items_library[AppConfig.BOOST_CURE_ALL_COBEWEB].price)
			{
				TweenColor tc = TweenColor.Begin(cure_btns[c_count].icon.gameObject, 0.01f, Color.gray);
			}
			
			c_count ++; 
		}
		
		if(ice > 0 && c_count < 3)
		{
			cure_btns[c_count].ActivateCure(AppConfig.BOOST_CURE_ALL_FROZEN);
			_cures.Add(AppConfig.BOOST_CURE_ALL_FROZEN, cure_btns[c_count]);

			if(AppModel.Instance.items_library[AppConfig.BOOST_CURE_ALL_FROZEN].quantity < 1
				&& PlayerModel.Instance.player.cash <  AppModel.Instance.items_library[AppConfig.BOOST_CURE_ALL_FROZEN].price)
			{
				TweenColor tc = TweenColor.Begin(cure_btns[c_count].icon.gameObject, 0.01f, Color.gray);
			}
			
			c_count ++; 
		}
		
		if(infected > 0 && c_count < 3)
		{
			cure_btns[c_count].ActivateCure(AppConfig.BOOST_CURE_ALL_INFECTED);
			_cures.Add(AppConfig.BOOST_CURE_ALL_INFECTED, cure_btns[c_count]);

			if(AppModel.Instance.items_library[AppConfig.BOOST_CURE_ALL_INFECTED].quantity < 1
				&& PlayerModel.Instance.player.cash <  AppModel.Instance.items_library[AppConfig.BOOST_CURE_ALL_INFECTED].price)
			{
				TweenColor tc = TweenColor.Begin(cure_btns[c_count].icon.gameObject, 0.01f, Color.gray);
			}
			
			c_count ++; 
		}

		if(sand > 0 && c_count < 3)
		{
			cure_btns[c_count].ActivateCure(AppConfig.BOOST_CURE_ALL_SAND);
			_cures.Add(AppConfig.BOOST_CURE_ALL_SAND, cure_btns[c_count]);

			if(AppModel.Instance.items_library[AppConfig.BOOST_CURE_ALL_SAND].quantity < 1
				&& PlayerModel.Instance.player.cash <  AppModel.Instance.items_library[AppConfig.BOOST_CURE_ALL_SAND].price)
			{
				TweenColor tc = TweenColor.Begin(cure_btns[c_count].icon.gameObject, 0.01f, Color.gray);
			}
			
			c_count ++; 
		}

		if(wax > 0 && c_count < 3)
		{
			cure_btns[c_count].ActivateCure(AppConfig.BOOST_CURE_ALL_WAX);
			_cures.Add(AppConfig.BOOST_CURE_ALL_WAX, cure_btns[c_count]);

			if(AppModel.Instance.items_library[AppConfig.BOOST_CURE_ALL_WAX].quantity < 1
				&& PlayerModel.Instance.player.cash <  AppModel.Instance.items_library[AppConfig.BOOST_CURE_ALL_WAX].price)
			{
				TweenColor tc = TweenColor.Begin(cure_btns[c_count].icon.gameObject, 0.01f, Color.gray);
			}
			
			c_count ++; 
		}

		if(wood > 0 && c_count < 3)
		{
			cure_btns[c_count].ActivateCure(AppConfig.BOOST_CURE_ALL_WOOD);
			_cures.Add(AppConfig.BOOST_CURE_ALL_WOOD, cure_btns[c_count]);

			if(AppModel.Instance.items_library[AppConfig.BOOST_CURE_ALL_WOOD].quantity < 1
				&& PlayerModel.Instance.player.cash <  AppModel.Instance.items_library[AppConfig.BOOST_CURE_ALL_WOOD].price)
			{
				TweenColor tc = TweenColor.Begin(cure_btns[c_count].icon.gameObject, 0.01f, Color.gray);
			}
			
			c_count ++; 
		}

		// Only filled slots get click and hold handlers. Each ClickSender's id carries the cure
		// type so CureAction can look up the item.
		if(c_count > 0)
		{
			ClickSender cs = cure_1.GetComponent<ClickSender>();
			cs.MouseClick += CureAction;
			cs.click_sender_event.id = 	cure_btns[0]._cure_type; 
			cs.MouseHold +=	ShowTooltipBooster;					
		}
		
		if(c_count > 1)
		{
			ClickSender cs = cure_2.GetComponent<ClickSender>();
			cs.MouseClick += CureAction;
			cs.click_sender_event.id = 	cure_btns[1]._cure_type;
			cs.MouseHold +=	ShowTooltipBooster;					
		}
		
		if(c_count > 2)
		{
			ClickSender cs = cure_3.GetComponent<ClickSender>();
			cs.MouseClick += CureAction;
			cs.click_sender_event.id = 	cure_btns[2]._cure_type; 
			cs.MouseHold +=	ShowTooltipBooster;					
		}
	}

	/// <summary>
	/// Selects the cure item and its button, then takes BoosterAction's spend-or-buy path. Clicks
	/// are ignored while the level is paused.
	/// </summary>
	public void CureAction(ClickSenderEvent cse)
	{
		Debug.Log("Cure action | LevelModel.Instance.is_paused = " + LevelModel.Instance.is_paused);
	
		if(!LevelModel.Instance.is_paused)
		{
			_selected_booster = AppModel.Instance.items_library[cse.id];
			_selected_booster_go = cse.clicked_game_object;

			BoosterAction();
		}
	}
	
	/// <summary>
	/// Passes the card picked in the cubby to Game.
	/// </summary>
	private void AddWildCardToSlot(GameEventArgs gea)
	{
		game.WildCardUsed(gea.selected_card);
	}
	
	/// <summary>
	/// In blitz the elf slot maps to BOOST_HORIZONTAL_EXPLOSIVES. Clicks are dropped while paused
	/// or before boosters are allowed.
	/// </summary>
	public void BoosterElf(ClickSenderEvent cse)
	{
		if(!boostersIsAllowed)
			return;
		
		if(!LevelModel.Instance.is_paused)
		{
			_selected_booster = AppModel.Instance.items_library[AppConfig.BOOST_ELF];
		
			if(LevelModel.Instance.level.mode == "blitz")
			{
				_selected_booster = AppModel.Instance.items_library[AppConfig.BOOST_HORIZONTAL_EXPLOSIVES];
			}
		
			BoosterAction();
		}
	}

	/// <summary>
	/// In blitz the dwarf slot maps to BOOST_VERTICAL_EXPLOSIVES.
	/// </summary>
	public void BoosterDwarf(ClickSenderEvent cse)
	{
		if(!LevelModel.Instance.is_paused)
		{
			_selected_booster = AppModel.Instance.items_library[AppConfig.BOOST_DWARF];
		
			if(LevelModel.Instance.level.mode == "blitz")
			{
				_selected_booster = AppModel.Instance.items_library[AppConfig.BOOST_VERTICAL_EXPLOSIVES];
			}
		
			BoosterAction();
		}
	}
	
	public void BoosterGoblin(ClickSenderEvent cse)
	{
		if(!LevelModel.Instance.is_paused)
		{
			_selected_booster = AppModel.Instance.items_library[AppConfig.BOOST_GOBLIN];
		
			BoosterAction();
		}
	}
	
	public void BoosterWizard(ClickSenderEvent cse)
	{
		if(!LevelModel.Instance.is_paused)
		{		
			_selected_booster = AppModel.Instance.items_library[AppConfig.BOOST_WIZARD];

			BoosterAction();
		}
	}
	
	/// <summary>
	/// Follows one of three paths. In tutorial mode the effect runs for free. A stocked item spends
	/// one unit, uses up a pending gift and redraws. Otherwise, with enough cash, it sends a
	/// PAY_FOR_ITEMS store request and runs the effect without waiting for the reply, and OnSuccess
	/// deducts the cash later. Without enough cash it opens the "cash" panel.
	/// </summary>
	private void BoosterAction()
	{		
        if (!boostersIsAllowed)
            return;

		if(tutorialMode)
		{
			BoosterActionCore(_selected_booster.name);
			return;
		}
		
		if(_selected_booster.quantity > 0)
		{
			// Locks boosters before the effect so repeated clicks wait for AllowBoosters. For the
			// elf, BoosterActionCore does not start AllowBoosters.
			boostersIsAllowed = false;
			
			BoosterActionCore(_selected_booster.name);
			
			// Runs before the decrement and reads _selected_booster.name.
			CheckToRemoveGift();
			
			_selected_booster.quantity --;
		
			UpdateBoostersView();
			
		}else{
			
			if(PlayerModel.Instance.player.cash >= _selected_booster.price)
			{
				boostersIsAllowed = false;
				
				if(_remote_manager == null)
				{
					_remote_manager = gameObject.GetComponent<RemoteManager>();
					_remote_manager.AddHeader("Content-Type", "application/x-amf");
					_remote_manager.AddHeader("Accept-Encoding", "gzip,deflate,sdch");
		    		_remote_manager.url = AppConfig.Instance.GATEWAY_URL;		    		
				}
				
			   	// The request parameters are a dense array holding one associative array of the
			   	// form {booster name: 1}.
			   	Amf.Amf3Array p = new Amf.Amf3Array();
				Amf.Amf3Array ipp = new Amf.Amf3Array();
	        	ipp.AssociativeArray.Add(_selected_booster.name, 1);
			    p.DenseArray.Add(ipp);
				    					    					    	
		    	AMFRequest request = new AMFRequest(AppConfig.Instance.STORE_SERVICE, AppConfig.Instance.PAY_FOR_ITEMS_METHOD, p);
				request.successHandler += OnSuccess;
				request.failHandler += OnFail;
				    	
		    	_remote_manager.Call(request);

				// execute booster
				BoosterActionCore(_selected_booster.name);
				
				// Marks the level as involving a purchase.
				LevelModel.Instance.isBuyer = true;
				
			}else{
				_pop_ups_controller_cs.ShowAdditionalPanel("cash");;
			}
		}	
	}
	
	/// <summary>
	/// Chooses the effect by booster name. A name that matches no branch does nothing except start
	/// AllowBoosters.
	/// </summary>
	private void BoosterActionCore(string booster_name)
	{
		int cards_left = 1;
		TableWithCards t_w_c = table_with_cards.GetComponent<TableWithCards>();
		
		List<Card> list;
		
		if(booster_name == AppConfig.BOOST_WIZARD)
		{

			// Wizard and goblin only spawn their animation here. The table change happens in
			// ExecuteWizardBoost or ExecuteGoblinBoost when AnimCompleted fires.
			OnDemandBooster od_b = wizard.GetComponent<OnDemandBooster>();
			od_b.ShowAction();
			GameObject wizard_extra_gui_go = NGUITools.AddChild(this.gameObject, wizard_anim_pf);
			Vector3 coordinat = wizard_extra_gui_go.gameObject.transform.localPosition;
			coordinat.y += 50 * AppConfig.Instance.dialogsMulty;
			coordinat.z = -2;
			wizard_extra_gui_go.transform.localPosition = coordinat;
			wizard_extra_gui_go.transform.localScale = wizard_extra_gui_go.transform.localScale * 2;
			AnimWizardContainer awc = wizard_extra_gui_go.GetComponent<AnimWizardContainer>();
			awc.AnimCompleted += ExecuteWizardBoost;
			
			_pop_ups_controller_cs.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("wizard")); 
		}else if(booster_name == AppConfig.BOOST_GOBLIN)
		{
			OnDemandBooster od_b = goblin.GetComponent<OnDemandBooster>();
			od_b.ShowAction();
			GameObject goblin_extra_gui_go = NGUITools.AddChild(this.gameObject, goblin_anim_pf);
			Vector3 coordinat = goblin_extra_gui_go.gameObject.transform.localPosition;
			coordinat.z = -2;
			goblin_extra_gui_go.transform.localPosition = coordinat;
			goblin_extra_gui_go.transform.localScale = goblin_extra_gui_go.transform.localScale * 2;

			AnimContainer ac = goblin_extra_gui_go.GetComponent<AnimContainer>();
			ac.AnimCompleted += ExecuteGoblinBoost;
			
			_pop_ups_controller_cs.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("goblin"));
		}else if(booster_name == AppConfig.BOOST_DWARF)
		{
			OnDemandBooster od_b = dwarf.GetComponent<OnDemandBooster>();
			od_b.ShowAction();
			_pop_ups_controller_cs.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("dwarf"));

			// StrikeCards(2) returns the cards to remove. Each card gets its own dwarf animation,
			// placed a third of a card width to the right and 120 × dialogsMulty up from the card
			// in HUD space, and the card is killed immediately.
			Card[] cards = t_w_c.StrikeCards(2);
			
			for(int i=0; i<cards.Length; i++)
			{
				GameObject dwarf_extra = NGUITools.AddChild(this.gameObject, dwarf_anim_pf);
				Vector3 coord = game.table_with_cards.transform.localPosition + (cards[i]).gameObject.transform.localPosition;
				coord.x += (AppConfig.Instance.card_width / 3) * AppConfig.Instance.pixelSize;
				coord.y += 120 * AppConfig.Instance.dialogsMulty;
				coord.z = -2;
				dwarf_extra.transform.localPosition = coord;
				dwarf_extra.transform.localScale = dwarf_extra.transform.localScale * 2;
				
				game.KillCard(cards[i], true);
			}
		}else if(booster_name == AppConfig.BOOST_ELF)
		{
			// The elf effect is handled entirely by Game.
			game.ElfBooster();
		}else if(booster_name == AppConfig.BOOST_VERTICAL_EXPLOSIVES)
		{
			OnDemandBooster od_b = dwarf.GetComponent<OnDemandBooster>();
			od_b.ShowAction();
			
			// Only the first returned card is used to set the viking's height, so the list must be
			// non-empty. The cards are killed in ExecuteVikingBoost.
			list = t_w_c.AddExplosivesHorizontal();
			
			Card c = list[0];
			
			GameObject vk_extra = NGUITools.AddChild(this.gameObject, viking_anim_pf);
			AnimContainer ac = vk_extra.GetComponent<AnimContainer>();

			Vector3 coordinat = vk_extra.gameObject.transform.localPosition;
			coordinat.z = -2;
			coordinat.y = (c.transform.localPosition.y - ac.anim.transform.localScale.y);
			vk_extra.transform.localPosition = coordinat;
			ac.AnimCompleted += ExecuteVikingBoost;

			_pop_ups_controller_cs.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("viking"));
		}else if(booster_name == AppConfig.BOOST_HORIZONTAL_EXPLOSIVES)
		{
			OnDemandBooster od_b = elf.GetComponent<OnDemandBooster>();
			od_b.ShowAction();
			list = t_w_c.AddExplosivesVertical();
			
			Card c = list[0];
			
			GameObject dragon_extra = NGUITools.AddChild(this.gameObject, dragon_anim_pf);
			AnimContainer ac = dragon_extra.GetComponent<AnimContainer>();

			Vector3 coordinat = dragon_extra.gameObject.transform.localPosition;
			coordinat.z = -2;
			// Aligns the dragon with the first card's column in HUD space. The list is stored in
			// the animation's event args so that ExecuteDragonBoost kills those exact cards.
			coordinat.x = table_with_cards.transform.localPosition.x + c.transform.localPosition.x;
			dragon_extra.transform.localPosition = coordinat;
			coordinat = dragon_extra.transform.localScale;
			coordinat.y = coordinat.y * 2;
			dragon_extra.transform.localScale = coordinat;


			ac.game_event_args.list_card = list;
			ac.AnimCompleted += ExecuteDragonBoost;

			_pop_ups_controller_cs.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("dragon")); 
		}else if(booster_name == AppConfig.BOOST_CURE_ALL_WAX)
		{
			_pop_ups_controller_cs.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("wax-cure"));

			// CureWax returns how many cards are left to cure, so it is called until that reaches
			// zero or less. An exception ends the loop and is reported through SendStats_error.
			cards_left = 1;
			
			while(cards_left > 0)
			{
				try
				{
					cards_left = t_w_c.CureWax();
				}
				catch(System.Exception e)
				{
					cards_left = 0;
					
					AppModel.Instance.SendStats_error("HUDGame", "[HUDGame] [BoosterActionCore] error [" + e.Message + "]");	
				}
			}
			
			// Every cure branch greys its button and removes CureAction from it, so each wired
			// cure fires once. The hold tooltip stays attached.
			CureBtn cure = _selected_booster_go.GetComponent<CureBtn>();
			
			TweenColor tc = TweenColor.Begin(cure.icon.gameObject, 0.01f, Color.gray);
			
			ClickSender cs = _selected_booster_go.GetComponent<ClickSender>();
			cs.MouseClick -= CureAction;
			
		}else if(booster_name == AppConfig.BOOST_CURE_ALL_COBEWEB)
		{
			_pop_ups_controller_cs.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("cobweb"));
			t_w_c.CureAllCobweb();
			
			CureBtn cure = _selected_booster_go.GetComponent<CureBtn>();
			
			TweenColor tc = TweenColor.Begin(cure.icon.gameObject, 0.01f, Color.gray);
			
			ClickSender cs = _selected_booster_go.GetComponent<ClickSender>();
			cs.MouseClick -= CureAction;
		}else if(booster_name == AppConfig.BOOST_CURE_ALL_FROZEN)
		{
			_pop_ups_controller_cs.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("icebreak"));

			t_w_c.CureIce(null);

			CureBtn cure = _selected_booster_go.GetComponent<CureBtn>();
			
			TweenColor tc = TweenColor.Begin(cure.icon.gameObject, 0.01f, Color.gray);
			
			ClickSender cs = _selected_booster_go.GetComponent<ClickSender>();
			cs.MouseClick -= CureAction;
			
		}else if(booster_name == AppConfig.BOOST_CURE_ALL_INFECTED)
		{	
			_pop_ups_controller_cs.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("moss-cure"));
			
			cards_left = 1;
			
			t_w_c.CureAllInfected();
			
			CureBtn cure = _selected_booster_go.GetComponent<CureBtn>();
			
			TweenColor tc = TweenColor.Begin(cure.icon.gameObject, 0.01f, Color.gray);
			
			ClickSender cs = _selected_booster_go.GetComponent<ClickSender>();
			cs.MouseClick -= CureAction;			
		}else if(booster_name == AppConfig.BOOST_CURE_ALL_SAND)
		{
			_pop_ups_controller_cs.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("sand-clear"));
				
			t_w_c.CureSand(null);	
			
			CureBtn cure = _selected_booster_go.GetComponent<CureBtn>();
			
			TweenColor tc = TweenColor.Begin(cure.icon.gameObject, 0.01f, Color.gray);
			
			ClickSender cs = _selected_booster_go.GetComponent<ClickSender>();
			cs.MouseClick -= CureAction;
		}else if(booster_name == AppConfig.BOOST_CURE_ALL_WOOD)
		{
			Debug.Log("[HUDGame] [BOOST_CURE_ALL_WOOD]");
					
			_pop_ups_controller_cs.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("wood-break"));
				
			t_w_c.CureAllWood();	
			
			CureBtn cure = _selected_booster_go.GetComponent<CureBtn>();
			
			TweenColor tc = TweenColor.Begin(cure.icon.gameObject, 0.01f, Color.gray);
			
			ClickSender cs = _selected_booster_go.GetComponent<ClickSender>();
			cs.MouseClick -= CureAction;
		}
		
		// The elf branch does not start AllowBoosters.
		if(booster_name != AppConfig.BOOST_ELF)
		{
			StartCoroutine(AllowBoosters());
		}
	}
	
	/// <summary>
	/// After two seconds, re-runs Game's highlight check, unlocks boosters and redraws them.
	/// </summary>
	IEnumerator AllowBoosters()
	{
		yield return new WaitForSeconds(2f);
		
		game.CheckHightLights();		
		
		boostersIsAllowed = true;
		
		UpdateBoostersView();
	}
	
	/// <summary>
	/// Deducts the price of whatever _selected_booster is when the reply arrives, notifies
	/// PlayerModel (which redraws boosters through PlayerDataUpdate) and posts a stats record for
	/// the current level.
	/// </summary>
	private void OnSuccess(object data)
	{
		PlayerModel.Instance.player.cash -= _selected_booster.price;
		PlayerModel.Instance.Updated();	
		AppModel.Instance.SendStats_post_helper(_selected_booster.name, LevelModel.Instance.current_level);
	}
	
	/// <summary>
	/// Uses up a gift at most once per booster per level, since only names marked false qualify.
	/// giftsUsed only holds the wizard, dwarf and elf names, so why_gift is always set to the
	/// matching gift id. The store is asked to remove one unit, and the local gift count drops
	/// immediately.
	/// </summary>
	private void CheckToRemoveGift()
	{
		if(giftsUsed.ContainsKey(_selected_booster.name))
		if(giftsUsed[_selected_booster.name] == false)
		{
			giftsUsed[_selected_booster.name] = true;
			// remove from server
			if(_remote_manager == null)
			{
				_remote_manager = gameObject.GetComponent<RemoteManager>();
				_remote_manager.AddHeader("Content-Type", "application/x-amf");
				_remote_manager.AddHeader("Accept-Encoding", "gzip,deflate,sdch");
	    		_remote_manager.url = AppConfig.Instance.GATEWAY_URL;		    		
			}
			
			string why_gift = string.Empty;
			
			if(_selected_booster.name == AppConfig.BOOST_WIZARD)
			{
				why_gift = AppConfig.Instance.GIFT_WIZARD;
			}
			if(_selected_booster.name == AppConfig.BOOST_DWARF)
			{
				why_gift = AppConfig.Instance.GIFT_DWARF;
			}			
			if(_selected_booster.name == AppConfig.BOOST_ELF)
			{
				why_gift = AppConfig.Instance.GIFT_ELF;
			}			
			
		   	Amf.Amf3Array p = new Amf.Amf3Array();
			Amf.Amf3Array ipp = new Amf.Amf3Array();
        	ipp.AssociativeArray.Add(why_gift, 1);
		    p.DenseArray.Add(ipp);
			    					    					    	
		    AMFRequest request = new AMFRequest(AppConfig.Instance.STORE_SERVICE, AppConfig.Instance.REMOVE_ITEMS_METHOD, p);
			request.successHandler += OnRemoveSuccess;
			request.failHandler += OnFail;
			    	
		    _remote_manager.Call(request);
		    
		    PlayerModel.Instance.gifts_received[why_gift].quantity--;
		}
	}
	private void OnRemoveSuccess(object data)
	{
	}
	
	/// <summary>
	/// Shows "connection_problem" for a failed purchase or gift removal. An effect that has already
	/// run stays applied, and no cash is deducted because OnSuccess did not run.
	/// </summary>
	private void OnFail(object data)
	{
		AppConfig.Instance.popupsController.ShowPanel("connection_problem");
	}
	
	/// <summary>
	/// Runs when the wizard animation finishes.
	/// </summary>
	private void ExecuteWizardBoost(GameEventArgs gae)
	{
		TableWithCards t_w_c = table_with_cards.GetComponent<TableWithCards>();
		t_w_c.ShuffleVisibleCards();
	}
	
	/// <summary>
	/// Runs when the goblin animation finishes.
	/// </summary>
	private void ExecuteGoblinBoost(GameEventArgs gae)
	{
		TableWithCards t_w_c = table_with_cards.GetComponent<TableWithCards>();
		t_w_c.UncoverAllCards();
	}
	
	/// <summary>
	/// An unknown name logs a warning and returns. A null map is reported as an error stat, and
	/// then nothing else happens.
	/// </summary>
	public void DeactivateCure(string cure_name)
	{
		if(_cures != null)
		{
			if(_cures.ContainsKey(cure_name) == false)
			{
				Debug.LogWarning("[DeactivateCure] cure_name = '" + cure_name + "' NOT FOUND in _cures");
				return;
			}
		}else{
			AppModel.Instance.SendStats_error("HUDGame", "[DeactivateCure] _cures IS NULL");
		}
		
		
		if(_cures != null && _cures.ContainsKey(cure_name) && _cures[cure_name] != null)
		{		
			_cures[cure_name].Deactivate();
		}
	}
	
	/// <summary>
	/// Kills the cards stored when the dragon was spawned, then lets Game re-check its timeline.
	/// </summary>
	private void ExecuteDragonBoost(GameEventArgs gae)
	{
		List<Card> list = gae.list_card;
		
		for(int i=0; i<list.Count; i++)
		{
			game.KillCardBlitz(list[i]);
		}
		
		game.CheckTimeLine();
	}
	
	/// <summary>
	/// Requests the horizontal explosives list again when the animation ends and kills every card
	/// in it.
	/// </summary>
	private void ExecuteVikingBoost(GameEventArgs gae)
	{
		TableWithCards t_w_c = table_with_cards.GetComponent<TableWithCards>();
		
		List<Card> list = t_w_c.AddExplosivesHorizontal();
		
		for(int i=0; i<list.Count; i++)
		{
			game.KillCardBlitz(list[i]);
		}
		
		game.CheckTimeLine();
	}
	
	/// <summary>
	/// Unhooks the click, model, wild card and booster click handlers. _add_cash_btn is assigned in
	/// StartInOneFrame, so that setup must have run first.
	/// </summary>
	private void OnDisable()
	{
		_add_cash_btn.MouseClick -= ShowPanel;
		
		ClickSender click_sender;
		click_sender = pause_btn_go.GetComponent<ClickSender>();
		click_sender.MouseClick -= this.PauseGame;
		
		click_sender = exit_btn_go.GetComponent<ClickSender>();
		click_sender.MouseClick -= this.ExitGame;
		
		click_sender = sound_btn_go.GetComponent<ClickSender>();
		click_sender.MouseClick -= SoundToggle;
	
		click_sender = music_btn_go.GetComponent<ClickSender>();
		click_sender.MouseClick -= MusicToggle;
		
		
		PlayerModel.Instance.DataUpdate -= PlayerDataUpdate;
		AppModel.Instance.DataUpdate -= AppDataUpdate;
		ChronoModel.Instance.Tick -= OnTickHandler;
		LevelModel.Instance.DataUpdate -= LevelDataUpdated;
		
		wild_cards_cubby.WildCardUsed -= AddWildCardToSlot;
		game.WildCollected -= WildCollected;
		
		ClickSender cs = wizard.GetComponent<ClickSender>();
		cs.MouseClick -= BoosterWizard;		
		cs = goblin.GetComponent<ClickSender>();
		cs.MouseClick -= BoosterGoblin;		
		cs = dwarf.GetComponent<ClickSender>();
		cs.MouseClick -= BoosterDwarf;		
		cs = elf.GetComponent<ClickSender>();
		cs.MouseClick -= BoosterElf;
	}
	
	/// <summary>
	/// Destroys every tracked tooltip and starts a fresh list, which also creates the list on first
	/// use.
	/// </summary>
	private void RemoveAllTooltips()
	{
		if(openedTooltips != null && openedTooltips.Count > 0)
		{
			for(int i=0; i<openedTooltips.Count; i++)
			{
				Destroy(openedTooltips[i]);
			}			
		}
		
		openedTooltips = new List<GameObject>();
	}
	
	/// <summary>
	/// Called on hold. Any open tooltip is removed first, and an "up" action stops there, so
	/// releasing the button hides the tooltip.
	/// </summary>
	public void ShowTooltipBooster(ClickSenderEvent cse)
	{	
		RemoveAllTooltips();
		if (cse.action == "up")
		{
			return;
		}
		
		string name = string.Empty;
		string type = "cash";
		string price = string.Empty;
		string description = string.Empty;
		float offset = 0f;
		float _scale = 60;
		
		
		// In blitz the dwarf and elf ids are remapped before the item lookup, and cse.id is
		// overwritten in place.
		if(LevelModel.Instance.level.mode == "blitz" && cse.id == AppConfig.BOOST_DWARF)
		{
			cse.id = AppConfig.BOOST_HORIZONTAL_EXPLOSIVES;
		}
		
		if(LevelModel.Instance.level.mode == "blitz" && cse.id == AppConfig.BOOST_ELF)
		{
			cse.id = AppConfig.BOOST_VERTICAL_EXPLOSIVES;
		}
		
		ItemVO item = AppModel.Instance.items_library[cse.id];
		
		name = item.name;
		description = item.description;
		price = item.price.ToString();
		
		// The offset shifts the tooltip by +100 × dialogsMulty for the wizard and vertical
		// explosives, by −100 × dialogsMulty for every cure, and not at all otherwise. Localized
		// texts replace the item's own name and description.
		if(cse.id == AppConfig.BOOST_WIZARD)
		{
			offset += 100 * AppConfig.Instance.dialogsMulty;
			name = TextUtil.Instance.GetText("booster_change_open_card");
			description = TextUtil.Instance.GetText("info_change_open_card");
		}
		
		if(cse.id == AppConfig.BOOST_GOBLIN)
		{
			name = TextUtil.Instance.GetText("booster_show_x_cards");
			description = TextUtil.Instance.GetText("info_show_x_cards");
		}
		
		if(cse.id == AppConfig.BOOST_DWARF)
		{
			name = TextUtil.Instance.GetText("booster_strike_cards");
			description = TextUtil.Instance.GetText("info_strike_cards");
		}
		
		if(cse.id == AppConfig.BOOST_ELF)
		{
			name = TextUtil.Instance.GetText("booster_remove_selected_card");
			description = TextUtil.Instance.GetText("info_remove_selected_card");
		}
		
		if(cse.id == AppConfig.BOOST_VERTICAL_EXPLOSIVES)
		{
			offset += 100 * AppConfig.Instance.dialogsMulty;
			name = TextUtil.Instance.GetText("booster_vertical_explosives");
			description = TextUtil.Instance.GetText("info_vertical_explosives");
		}
		
		if(cse.id == AppConfig.BOOST_HORIZONTAL_EXPLOSIVES)
		{
			name = TextUtil.Instance.GetText("booster_horizontal_explosives");
			description = TextUtil.Instance.GetText("info_horizontal_explosives");
		}
		
		if(cse.id == AppConfig.BOOST_CURE_ALL_WAX)
		{
			offset -= 100 * AppConfig.Instance.dialogsMulty;
			name = TextUtil.Instance.GetText("booster_unlock_cards");
			description = TextUtil.Instance.GetText("info_unlock_cards");
		}
		
		if(cse.id == AppConfig.BOOST_CURE_ALL_COBEWEB)
		{
			offset -= 100 * AppConfig.Instance.dialogsMulty;
			name = TextUtil.Instance.GetText("booster_unravel_double_play_cards");
			description = TextUtil.Instance.GetText("info_unravel_double_play_cards");
		}
		
		if(cse.id == AppConfig.BOOST_CURE_ALL_SAND)
		{
			offset -= 100 * AppConfig.Instance.dialogsMulty;
			name = TextUtil.Instance.GetText("booster_cure_all_sand");
			description = TextUtil.Instance.GetText("info_cure_all_sand");
		}
		
		if(cse.id == AppConfig.BOOST_CURE_ALL_FROZEN)
		{
			offset -= 100 * AppConfig.Instance.dialogsMulty;
			name = TextUtil.Instance.GetText("booster_cure_all_frozen");
			description = TextUtil.Instance.GetText("info_cure_all_frozen");
		}
		
		if(cse.id == AppConfig.BOOST_CURE_ALL_INFECTED)
		{
			offset -= 100 * AppConfig.Instance.dialogsMulty;
			name = TextUtil.Instance.GetText("booster_cure_all_infected");
			description = TextUtil.Instance.GetText("info_cure_all_infected");
		}
		
		if(cse.id == AppConfig.BOOST_CURE_ALL_WOOD)
		{
			offset -= 100 * AppConfig.Instance.dialogsMulty;
			name = TextUtil.Instance.GetText("booster_cure_all_wood");
			description = TextUtil.Instance.GetText("info_cure_all_wood");
		}
		
		// Items unlocked above the player's max level show an unlock message with the required
		// level instead of the description.
		if(item.level > PlayerModel.Instance.player.max_level)
		{
			description = TextUtil.Instance.GetText("text_unlock", new string[]{item.level.ToString()});
		}
		
		GameObject tooltip_pf_local = tooltip_pf;
		
		if(Screen.height < 768)
		{
			tooltip_pf_local = tooltip_phones_pf;
		}
		
		// Parented to the button's parent, with TooltipManager placing it relative to the button.
		// The type is always "cash" and the scale always 60.
		GameObject tooltip_go = NGUITools.AddChild(cse.clicked_game_object.transform.parent.gameObject, tooltip_pf_local);
		TooltipManager tm = tooltip_go.GetComponent<TooltipManager>();
		
		tm.Init(cse.clicked_game_object.transform, name, type, price, description, offset, _scale);
		
		openedTooltips.Add(tooltip_go);
	}
}
