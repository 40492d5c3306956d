/*
 * A gifts popup with two tabs. The give tab has four send buttons that pass a gift id to the popup
 * controller. The received tab lists the player's pending gifts from PlayerModel. OnEnable and
 * OnDisable add and remove the button handlers. Start localizes the labels, scales the layout by
 * dialogsMulty and opens the give tab. ShowReceived rebuilds the slot list through ShowGiftsLines
 * only when it no longer matches gifts_pending. A slot click either sends a gift back or accepts
 * the gift over AMF; a successful accept reloads gifts_received, and RefreshGiftsList then
 * recomputes each slot's lock state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Amf;


public class Gifts : MonoBehaviour
{
	public GameObject gift_slot_pf;
	public GameObject pop_ups_controller;
	public GameObject label_txt;
	public GameObject close_btn;

	/// <summary>
	/// Tab buttons. ShowGift and ShowReceived swap their sprites and colours and lock the button of
	/// whichever tab is active.
	/// </summary>
	public GameObject gift_btn_go;
	public GameObject received_btn_go;

	public GameObject give_tab_go;
	public GameObject received_tab_go;

	/// <summary>
	/// Send buttons. OnEnable gives each one its gift id, which SendGift forwards to the popup
	/// controller.
	/// </summary>
	public GameObject send_life_go;
	public GameObject send_elf_go;
	public GameObject send_dwarf_go;
	public GameObject send_wizard_go;

	public GameObject label_life_go;
	public GameObject label_elf_go;
	public GameObject label_dwarf_go;
	public GameObject label_wizard_go;
	public GameObject topScrollBarButton;
	public GameObject bottomScrollBarButton;
	public GameObject scrollBar;
	public GameObject giftsListArea;


	public UIGrid grid;
	/// <summary>
	/// Slots built by ShowGiftsLines, in the same order as gifts_pending at build time;
	/// GiftsDifferencesExists compares against this order.
	/// </summary>
	[HideInInspector]
	public List<GiftSlot> initedGifts;

	public ClickSender askButton;
	public UILabel askDescription;
	
	/// <summary>
	/// True when the slot list matches gifts_pending, so ShowReceived can skip a rebuild;
	/// ShowReceived and the layout coroutines also set it.
	/// </summary>
	private bool giftsLinesInited = false;
	private bool clickAllowed = false;
	private PopUpsController _pop_ups_controller;
	/// <summary>
	/// Maps each pending GiftVO to its slot object so RefreshGiftsList can restyle existing slots
	/// without rebuilding them.
	/// </summary>
	private Dictionary<GiftVO, GameObject> _gifts_slotes;
	/// <summary>
	/// Created lazily on the first accept and kept for later requests, so its headers are added
	/// only once.
	/// </summary>
	private RemoteManager _remote_manager;
	/// <summary>
	/// Guards the ask button's one-time handler subscription and scaling.
	/// </summary>
	private bool askButtonInited = false;
	/// <summary>
	/// Read by ShowIE to decide whether the scroll bar and its buttons stay visible.
	/// </summary>
	private bool recievedTabActive = false;
  
	/// <summary>
	/// Runs on every activation; each handler added here is removed in OnDisable, so reopening the
	/// popup does not stack duplicate handlers.
	/// </summary>
	void OnEnable(){

		ClickSender cs = close_btn.GetComponent<ClickSender>();
		cs.MouseClick += CloseMe;

		cs = gift_btn_go.GetComponent<ClickSender>();
		cs.SetLabel(TextUtil.Instance.GetText("btn_gift"));
		cs.MouseClick += ShowGift;

		cs = received_btn_go.GetComponent<ClickSender>();
		cs.SetLabel(TextUtil.Instance.GetText("btn_recieved"));
		cs.MouseClick += ShowReceived;

		cs = send_life_go.GetComponent<ClickSender>();
		cs.click_sender_event.id = AppConfig.Instance.GIFT_LIFE;
		// The event carries the gift id and the "invite" panel id, and SendGift hands it straight
		// to ShowPanel.
		cs.click_sender_event.panel_id = "invite";
		cs.MouseClick += SendGift;
		cs.SetLabel(TextUtil.Instance.GetText("btn_send"));

		cs = send_elf_go.GetComponent<ClickSender>();
		cs.click_sender_event.id = AppConfig.Instance.GIFT_ELF;
		cs.click_sender_event.panel_id = "invite";
		cs.MouseClick += SendGift;
		cs.SetLabel(TextUtil.Instance.GetText("btn_send"));

		cs = send_dwarf_go.GetComponent<ClickSender>();
		cs.click_sender_event.id = AppConfig.Instance.GIFT_DWARF;
		cs.click_sender_event.panel_id = "invite";
		cs.MouseClick += SendGift;
		cs.SetLabel(TextUtil.Instance.GetText("btn_send"));

		cs = send_wizard_go.GetComponent<ClickSender>();
		cs.click_sender_event.id = AppConfig.Instance.GIFT_WIZARD;
		cs.click_sender_event.panel_id = "invite";
		cs.MouseClick += SendGift;
		cs.SetLabel(TextUtil.Instance.GetText("btn_send"));
	}

	void Start ()
	{
		_gifts_slotes				= new Dictionary<GiftVO, GameObject>();
		_pop_ups_controller			= pop_ups_controller.GetComponent<PopUpsController>();

		UILabel label				= label_txt.GetComponent<UILabel>();
		label.text					= TextUtil.Instance.GetText("label_gift");

		label						= label_life_go.GetComponent<UILabel>();
		label.text					= TextUtil.Instance.GetText("gift_life");

		label						= label_elf_go.GetComponent<UILabel>();
		label.text					= TextUtil.Instance.GetText("booster_"+ AppConfig.BOOST_ELF);

		label						= label_dwarf_go.GetComponent<UILabel>();
		label.text					= TextUtil.Instance.GetText("booster_" + AppConfig.BOOST_DWARF);

		label						= label_wizard_go.GetComponent<UILabel>();
		label.text					= TextUtil.Instance.GetText("booster_" + AppConfig.BOOST_WIZARD);

		// Opens on the give tab; a null event still plays the click sound and swaps the tab
		// visuals.
		ShowGift(null);

		// Start runs once per component, so each dialogsMulty factor is applied only once. For
		// example, a factor of 1.5 turns a clip range of (0,0,400,300) into (0,0,600,450), and
		// cell sizes grow the same way.
		topScrollBarButton.transform.localPosition *= AppConfig.Instance.dialogsMulty;
		bottomScrollBarButton.transform.localPosition *= AppConfig.Instance.dialogsMulty;
		scrollBar.transform.localPosition *= AppConfig.Instance.dialogsMulty;

		// Re-snaps the sprites to pixel size after their positions were scaled;
		// DontRequireReceiver avoids errors on children without the method.
		topScrollBarButton.BroadcastMessage("MakePixelPerfect", SendMessageOptions.DontRequireReceiver);
		bottomScrollBarButton.BroadcastMessage("MakePixelPerfect", SendMessageOptions.DontRequireReceiver);

		UIScrollBar scrollBarComponent = scrollBar.GetComponent<UIScrollBar>();
		Vector3 scale = scrollBarComponent.background.transform.localScale;
		scale *= AppConfig.Instance.dialogsMulty;
		scrollBarComponent.background.transform.localScale = scale;

		scale = scrollBarComponent.foreground.transform.localScale;
		scale *= AppConfig.Instance.dialogsMulty;
		scrollBarComponent.foreground.transform.localScale = scale;


		UIPanel giftsListAreaPanel = giftsListArea.GetComponent<UIPanel>();
		Vector4 panelGiftsListAreaclipRange = giftsListAreaPanel.clipRange;
		panelGiftsListAreaclipRange.w *= AppConfig.Instance.dialogsMulty;
		panelGiftsListAreaclipRange.z *= AppConfig.Instance.dialogsMulty;
		panelGiftsListAreaclipRange.x *= AppConfig.Instance.dialogsMulty;
		panelGiftsListAreaclipRange.y *= AppConfig.Instance.dialogsMulty;
		giftsListAreaPanel.clipRange = panelGiftsListAreaclipRange;

		grid.cellWidth *= AppConfig.Instance.dialogsMulty;
		grid.cellHeight *= AppConfig.Instance.dialogsMulty;

		received_tab_go.transform.localPosition *= AppConfig.Instance.dialogsMulty;

	}
	

	/// <summary>
	/// Starts the slide-in animation as a coroutine, because ShowIE waits between steps.
	/// </summary>
	private void Show(){

		StartCoroutine(ShowIE());

	}
	
	private IEnumerator ShowIE() {

		// Places the panel half a screen width to the right, waits a frame, then tweens it to the
		// centre over 0.2 seconds.
		transform.localPosition = new Vector3(Screen.width*0.5f*AppConfig.Instance.pixelSize,0,-10);

		yield return new WaitForEndOfFrame();

		Hashtable settings = new Hashtable();
		settings.Add("position", new Vector3(0, 0, -10));
		settings.Add("islocal", true);
		settings.Add("time", 0.2f);
		settings.Add("easetype", iTween.EaseType.linear);
		
		iTween.MoveTo(gameObject, settings);

		NGUITools.SetActive(topScrollBarButton, false);
		NGUITools.SetActive(bottomScrollBarButton, false);
		NGUITools.SetActive(scrollBar, false);

		// Scroll controls start hidden and reappear only if the received tab was the last one
		// shown.
		if(recievedTabActive == true){
			NGUITools.SetActive(topScrollBarButton, true);
			NGUITools.SetActive(bottomScrollBarButton, true);
			NGUITools.SetActive(scrollBar, true);
		}
		// After the 0.3 second wait the slide has finished; ShowReceived(null) then refreshes the
		// list without switching tabs or playing a sound.
		yield return new WaitForSeconds(0.3f);
		ShowReceived(null);
	}



	/// <summary>
	/// Forwards the clicked button's event, which holds the gift id and "invite" panel id, to the
	/// popup controller.
	/// </summary>
	private void SendGift(ClickSenderEvent cse) {

		if(_pop_ups_controller.Audio_Source) {
			_pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("button-click"));
		}

		_pop_ups_controller.ShowPanel(cse);
	}

	/// <summary>
	/// A non-null event means a tab click, which switches visuals to the received tab. Null comes
	/// from internal refreshes, which only check the list and the ask-button state.
	/// </summary>
	private void ShowReceived(ClickSenderEvent cse){

		if(cse!=null){
            recievedTabActive = true;
		NGUITools.SetActive(topScrollBarButton, true);
		NGUITools.SetActive(bottomScrollBarButton, true);
		NGUITools.SetActive(scrollBar, true);

		if(_pop_ups_controller.Audio_Source) {
			_pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("button-click"));
		}

		ClickSender cs = received_btn_go.GetComponent<ClickSender>();
		cs.is_locked = true;
		cs.colliding_sprite.gameObject.GetComponent<UISprite>().spriteName = "gifts_tab_enable";
		TweenColor.Begin(cs.colliding_sprite, 0.01f, Color.white);
		TweenColor.Begin(cs.label_go, 0.01f, Color.white);
				
		cs = gift_btn_go.GetComponent<ClickSender>();
		cs.is_locked = false;
		cs.colliding_sprite.gameObject.GetComponent<UISprite>().spriteName = "gifts_tab_disable";
		TweenColor.Begin(cs.colliding_sprite, 0.01f, Color.gray);
		TweenColor.Begin(cs.label_go, 0.01f, Color.gray);

		NGUITools.SetActive(give_tab_go, false);
		NGUITools.SetActive(received_tab_go, true);
		}


		// Assumes the list is current, then clears the flag if GiftsDifferencesExists finds a
		// mismatch, after destroying the old slots. DestroyImmediate removes them before the new
		// ones are added to the same grid.
		giftsLinesInited = true;
		if (GiftsDifferencesExists()) {
			Debug.Log("[Gifts] [ShowReceived] GiftsDifferencesExists - reset giftslines");
			if (initedGifts != null  &&  initedGifts.Count > 0) {
				for (int k = 0, rlen = initedGifts.Count; k < rlen; k++) {
					if (initedGifts[k].gameObject != null) {
						DestroyImmediate(initedGifts[k].gameObject);
					}
				}
			}
			giftsLinesInited = false;
		}
		if (giftsLinesInited == false) StartCoroutine(ShowGiftsLines());

		if(cse!=null){
		// Hides the arrow buttons when there is no pending list or it has fewer than five gifts;
		// the scroll bar itself stays active.
		if(PlayerModel.Instance.gifts_pending==null || PlayerModel.Instance.gifts_pending.Count==0){
			NGUITools.SetActive(topScrollBarButton, false);
			NGUITools.SetActive(bottomScrollBarButton, false);
		}

		if(PlayerModel.Instance.gifts_pending!=null && PlayerModel.Instance.gifts_pending.Count<5){
			NGUITools.SetActive(topScrollBarButton, false);
			NGUITools.SetActive(bottomScrollBarButton, false);
		}

		// Only a tab click resets the scroll bar. ShowGiftsLines does its own reset when it
		// rebuilds.
		StartCoroutine(ResetScrollBar());
		}

		// With no pending gifts, the ask button is shown instead. It reuses SendGift with the life
		// gift id, so it opens the same invite panel as the life send button.
		if(PlayerModel.Instance.gifts_pending==null || PlayerModel.Instance.gifts_pending.Count<1){
			askDescription.enabled = true;
			askDescription.text = TextUtil.Instance.GetText("Dialogs.Gifts.NoGiftsDescription");
			askDescription.MakePixelPerfect();
			NGUITools.SetActive(askButton.gameObject, true);
			askButton.click_sender_event.id = AppConfig.Instance.GIFT_LIFE;
			askButton.click_sender_event.panel_id = "invite";
			askButton.SetLabel(TextUtil.Instance.GetText("Dialogs.Gifts.AskButtonTitle"));
			// Subscribes and scales only the first time; later empty-list showings would otherwise
			// double the handler and compound the scaling.
			if(askButtonInited == false){
				askButton.MouseClick += SendGift;
				askButtonInited = true;
				askDescription.lineWidth = Mathf.RoundToInt(askDescription.lineWidth * AppConfig.Instance.dialogsMulty);
			askButton.transform.localPosition *= AppConfig.Instance.dialogsMulty;
			askButton.colliding_sprite.transform.localScale *= AppConfig.Instance.dialogsMulty;
			}
		}else{
			askDescription.enabled = false;
			NGUITools.SetActive(askButton.gameObject, false);
		}
	}

	/// <summary>
	/// Fades the scroll bar panel in over five frames (alpha 0.2, 0.4, 0.6, 0.8, 1.0). It repeats
	/// the grid reposition and scroll value on later frames so they apply after the grid has laid
	/// out.
	/// </summary>
	private IEnumerator ResetScrollBar() {
		yield return new WaitForEndOfFrame();
		UIScrollBar bar	= scrollBar.GetComponent<UIScrollBar>();
		UIPanel barPanel = scrollBar.GetComponent<UIPanel>();
		grid.repositionNow = true;
		bar.scrollValue = 0.001f;

			for(int i = 1; i <= 5; i++) {
				barPanel.alpha = i/5.0f;
				yield return new WaitForEndOfFrame();
			}

		scrollBar.BroadcastMessage("MakePixelPerfect", SendMessageOptions.DontRequireReceiver);
		yield return new WaitForEndOfFrame();
		grid.repositionNow = true;
		bar.scrollValue = 0.01f;
		clickAllowed = true;
		giftsLinesInited = true;
		yield return new WaitForEndOfFrame();
		grid.repositionNow = true;
		bar.scrollValue = 0.01f; 
	}



	/// <summary>
	/// Waits one frame, which lets slots destroyed by ShowReceived go first, then builds one slot
	/// per pending gift with fresh collections.
	/// </summary>
	private IEnumerator ShowGiftsLines() {
		yield return new WaitForEndOfFrame();
		initedGifts = new List<GiftSlot>();
		_gifts_slotes = new Dictionary<GiftVO, GameObject>();
		List<GameObject> acceptable_slotes = new List<GameObject>();
		List<GameObject> waiting_slotes = new List<GameObject>();
		bool unlimLives = false;
		// Unlimited lives are active while their end time is later than the current time; during
		// that period life gifts cannot be accepted.
		if(ChronoModel.Instance.unlimited_lifes_time>ChronoModel.Instance.current_time){
			unlimLives = true;
		}
		for(int i = 0; i < PlayerModel.Instance.gifts_pending.Count; i++) {
			GameObject gift_slot_go = NGUITools.AddChild(grid.gameObject, gift_slot_pf);

			GiftVO gift = PlayerModel.Instance.gifts_pending[i];
			// Labels are lowercased in place on the shared GiftVO because they key into
			// gifts_received and giftsMaxQnt.
			gift.label = gift.label.ToLower();

			// Copies server state for this gift type when the player has received it before;
			// otherwise the GiftVO keeps its own values.
			if (PlayerModel.Instance.gifts_received.ContainsKey(gift.label)) {
				gift.quantity = PlayerModel.Instance.gifts_received[gift.label].quantity;
				gift.timestamp = PlayerModel.Instance.gifts_received[gift.label].timestamp;
				gift.cooldown = PlayerModel.Instance.gifts_received[gift.label].cooldown;
				gift.countdown = PlayerModel.Instance.gifts_received[gift.label].countdown;
				gift.localTimeCounterFinish = PlayerModel.Instance.gifts_received[gift.label].localTimeCounterFinish;
			}
			gift.max_quantity = AppConfig.Instance.giftsMaxQnt[gift.label.ToLower()];
			// Cleared here and set again only in the cooldown branch below.
			gift.countdown = false;

			_gifts_slotes.Add(gift, gift_slot_go);
			string title = TextUtil.Instance.GetText("text_giftRecieved");

			GiftSlot gift_slot = gift_slot_go.GetComponent<GiftSlot>();
			gift_slot.gift = gift;
			gift_slot.giftsPanel = this;
			
			initedGifts.Add(gift_slot);
			
			gift_slot.DressMe(gift.label, "", title);
			gift_slot.ShowPhoto(gift.sender.photo_Path);
			gift_slot.Lock(false);
			
			gift_slot.click_sender.SetLabel(TextUtil.Instance.GetText("text_accept"));
			// The slot index doubles as the index into gifts_pending that OnGiftSlotClick reads,
			// so slots and the pending list must keep the same order.
			gift_slot.click_sender.id_int = i;
			gift_slot.click_sender.MouseClick += OnGiftSlotClick;

			// Accepted gifts always offer "send back", unlocked. The remaining cases are checked
			// in order: full or unlimited lives, then cooldown, then max quantity, then
			// acceptable.
			if(gift.accepted){
				gift_slot.click_sender.SetLabel(TextUtil.Instance.GetText("btn_sendBack"));
				gift_slot.Lock(false);
				gift_slot.info_txt.text = TextUtil.Instance.GetText("text_accept");
			}else{		
			
			if(gift.label == AppConfig.Instance.GIFT_LIFE){
				// A life gift is blocked when lives have reached life_slots or unlimited lives are
				// active. continue skips the checks below; the slot is already added to the list
				// and dictionary.
				if(PlayerModel.Instance.player.lives >= PlayerModel.Instance.player.life_slots || unlimLives){
					gift_slot.Lock(true);
					gift_slot.info_txt.text = TextUtil.Instance.GetText("text_maxLives");
					gift_slot.click_sender.SetLabel(TextUtil.Instance.GetText("btn_accept"));
					continue;
				}
			}

			// Cooldown is still running. time_left is the remaining local time: a finish of 1000
			// at current time 940 gives 60.
			if(ChronoModel.Instance.current_time < gift.localTimeCounterFinish) {
				gift.countdown = true;
				gift_slot.Lock(true);
				gift_slot.info_txt.text = TextUtil.Instance.GetText("text_cooldown");
				gift_slot.time_left = gift.localTimeCounterFinish - ChronoModel.Instance.current_time;
				gift_slot.click_sender.SetLabel(TextUtil.Instance.GetText("btn_accept"));
			}else if(gift.label != AppConfig.Instance.GIFT_LIFE && gift.quantity >= gift.max_quantity) {
				gift_slot.Lock(true);
				gift_slot.info_txt.text = TextUtil.Instance.GetText("text_maxQuantity");
				gift_slot.click_sender.SetLabel(TextUtil.Instance.GetText("btn_accept"));
			}else if (gift.label == AppConfig.Instance.GIFT_LIFE || gift.quantity < gift.max_quantity) {
				gift_slot.info_txt.text = TextUtil.Instance.GetText("text_accept");
				gift_slot.click_sender.SetLabel(TextUtil.Instance.GetText("btn_accept"));
				gift_slot.Lock(false);
			}
			}
		}
	// Same scroll bar fade and repeated reposition as ResetScrollBar, with two extra waits before
	// the last reposition.
	UIScrollBar bar	= scrollBar.GetComponent<UIScrollBar>();
		UIPanel barPanel = scrollBar.GetComponent<UIPanel>();
		grid.repositionNow = true;
		bar.scrollValue = 0.001f;

		for(int i = 1; i <= 5; i++) {
			barPanel.alpha = i/5.0f;
			yield return new WaitForEndOfFrame();
		}

		scrollBar.BroadcastMessage("MakePixelPerfect", SendMessageOptions.DontRequireReceiver);
		yield return new WaitForEndOfFrame();
		grid.repositionNow = true;
		bar.scrollValue = 0.01f;
		clickAllowed = true;
		giftsLinesInited = true;
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		grid.repositionNow = true;
		bar.scrollValue = 0.01f;
	}
	

	/// <summary>
	/// Restyles existing slots in place after an accept, using the same rules as ShowGiftsLines.
	/// Unlike there, max_quantity comes from gifts_received, and labels are used as already
	/// lowercased.
	/// </summary>
	public void RefreshGiftsList() {
		bool unlimLives = false;
		if(ChronoModel.Instance.unlimited_lifes_time>ChronoModel.Instance.current_time){
			unlimLives = true;
		}

		// Walks every slot, including accepted ones. Their GiftVO objects are the ones in
		// gifts_pending, so flags set in OnGiftSlotClick are seen here.
		foreach (KeyValuePair<GiftVO, GameObject> item in _gifts_slotes) {
			GameObject gift_slot_go = item.Value;
			GiftVO gift = item.Key;
			if (PlayerModel.Instance.gifts_received.ContainsKey(gift.label)) {
				gift.quantity = PlayerModel.Instance.gifts_received[gift.label].quantity;
				gift.timestamp = PlayerModel.Instance.gifts_received[gift.label].timestamp;
				gift.max_quantity = PlayerModel.Instance.gifts_received[gift.label].max_quantity;
				gift.cooldown = PlayerModel.Instance.gifts_received[gift.label].cooldown;
				gift.countdown = PlayerModel.Instance.gifts_received[gift.label].countdown;
				gift.localTimeCounterFinish = PlayerModel.Instance.gifts_received[gift.label].localTimeCounterFinish;
			}
			gift.countdown = false;
			
			string title = TextUtil.Instance.GetText("text_giftRecieved");
			
			GiftSlot gift_slot = gift_slot_go.GetComponent<GiftSlot>();
			gift_slot.gift = gift;
			
			if(gift.accepted){
				gift_slot.click_sender.SetLabel(TextUtil.Instance.GetText("btn_sendBack"));
				gift_slot.Lock(false);
				gift_slot.info_txt.text = TextUtil.Instance.GetText("text_accept");
			}else{		
				
				if(gift.label == AppConfig.Instance.GIFT_LIFE){
					if(PlayerModel.Instance.player.lives >= PlayerModel.Instance.player.life_slots || unlimLives){
						gift_slot.Lock(true);
						gift_slot.info_txt.text = TextUtil.Instance.GetText("text_maxLives");
						gift_slot.click_sender.SetLabel(TextUtil.Instance.GetText("btn_accept"));
						continue;
					}
				}
				
				if(ChronoModel.Instance.current_time < gift.localTimeCounterFinish) {
					gift.countdown = true;
					gift_slot.Lock(true);
					gift_slot.info_txt.text = TextUtil.Instance.GetText("text_cooldown");
					gift_slot.time_left = gift.localTimeCounterFinish - ChronoModel.Instance.current_time;
					gift_slot.click_sender.SetLabel(TextUtil.Instance.GetText("btn_accept"));
				}else if(gift.label != AppConfig.Instance.GIFT_LIFE && gift.quantity >= gift.max_quantity) {
					gift_slot.Lock(true);
					gift_slot.info_txt.text = TextUtil.Instance.GetText("text_maxQuantity");
					gift_slot.click_sender.SetLabel(TextUtil.Instance.GetText("btn_accept"));
				}else if (gift.label == AppConfig.Instance.GIFT_LIFE || gift.quantity < gift.max_quantity) {
					gift_slot.info_txt.text = TextUtil.Instance.GetText("text_accept");
					gift_slot.click_sender.SetLabel(TextUtil.Instance.GetText("btn_accept"));
					gift_slot.Lock(false);
				}
			}
		}
	}

	/// <summary>
	/// The event's id_int is the slot's index into gifts_pending. An accepted gift is sent back and
	/// removed; an unaccepted one is accepted through the server.
	/// </summary>
	private void OnGiftSlotClick(ClickSenderEvent cse) {
		string label = PlayerModel.Instance.gifts_pending[cse.id_int].label;
		if(PlayerModel.Instance.gifts_pending[cse.id_int].accepted){
			// Sends the same gift type back to the sender. The pending entry is removed by
			// request_id, and the list is rebuilt shortly after.
			FacebookController.Instance.SendGift(PlayerModel.Instance.gifts_pending[cse.id_int].sender.user_id, PlayerModel.Instance.gifts_pending[cse.id_int].label);
			PlayerModel.Instance.RemovePendingGift(PlayerModel.Instance.gifts_pending[cse.id_int].request_id);
			// ReinitGiftsListWithDelay calls ShowReceived(null), which sees the shorter pending
			// list and rebuilds every slot.
			StartCoroutine(ReinitGiftsListWithDelay());
			
			if (AppConfig.Instance.giftsButton != null) {
				AppConfig.Instance.giftsButton.SetCount();
			}
			
			return;
		}

		// Marked accepted before the request returns, so a second click sends the gift back; the
		// fail handler resets the flag.
		PlayerModel.Instance.gifts_pending[cse.id_int].accepted = true;
		GiftVO gift = PlayerModel.Instance.gifts_pending[cse.id_int];

		// The waiting overlay stays up until OnSuccessGiftAccept or OnFailGiftAccept hides it.
		_pop_ups_controller.waiting.FadeInNoBack();

		if(_remote_manager == null) {
			_remote_manager = gameObject.GetComponent<RemoteManager>();
			_remote_manager.AddHeader("Content-Type", "application/x-amf");
			_remote_manager.AddHeader("Accept-Encoding", "gzip,deflate,sdch");
			_remote_manager.url = AppConfig.Instance.GATEWAY_URL;
		}

		Amf3Array param_arr = new Amf3Array();
		// The service receives only the gift label as its single argument.
		param_arr.DenseArray.Add(label);
		
		AMFRequest request = new AMFRequest(AppConfig.Instance.GIFTS_SERVICE, AppConfig.Instance.ACCEPT_GIFT_METHOD, param_arr);
		// Multicast handlers run in subscription order: on success the app request is deleted
		// before the response is processed; on failure the flag is reset before the error is
		// logged.
		request.successHandler += data => FacebookController.Instance.DeleteAppRequest(gift.request_id);
		request.successHandler += OnSuccessGiftAccept;
		request.failHandler += data => gift.accepted = false;
		request.failHandler += OnFailGiftAccept;
		
		_remote_manager.Call(request);
		
		if (AppConfig.Instance.giftsButton != null) {
			AppConfig.Instance.giftsButton.SetCount();
		}
				
		// For life gifts, the map's lives display is refreshed from the server after a fixed
		// delay.
		if(label == AppConfig.Instance.GIFT_LIFE){
			StartCoroutine(UpdateLifes());
		}
}

	private IEnumerator UpdateLifes(){

		// Waits three seconds, then refreshes lives only if an object named "Map panel" exists.
		yield return new WaitForSeconds(3);
				
				GameObject mapPanel = GameObject.Find("Map panel");
				if(mapPanel != null){
					Intro intro = mapPanel.GetComponent<Intro>();
					intro.UpdateLivesFromServer();
				}

	}
	

	/// <summary>
	/// The 0.05 second wait lets RemovePendingGift take effect before ShowReceived compares slots
	/// with gifts_pending.
	/// </summary>
	private IEnumerator ReinitGiftsListWithDelay() {
		Debug.Log("[Gifts] [ReinitGiftsListWithDelay]");
		yield return new WaitForSeconds(0.05f);
		ShowReceived(null);
	}

	/// <summary>
	/// Rebuilds gifts_received and items_library from the response, then restyles the slots and
	/// updates the gifts button count.
	/// </summary>
	private void OnSuccessGiftAccept(object data) {

		object res = null;
		if(data != null) {
			res = (data as AMFResponse).body.Content;
		}
		
		int len = 0;
		Amf3Object gift_amf = null;
		string key = string.Empty;
		double serverTime = Convert.ToDouble(Resolver.Resolve(res, "serverTime"));
		
		Amf3Array giftsDense =(Amf3Array) Resolver.Resolve(res, "gifts");
		// Replaced rather than merged, so gift types missing from the response lose their received
		// state.
		PlayerModel.Instance.gifts_received = new Dictionary<string, GiftVO>();
		if(giftsDense != null) {
			len = giftsDense.DenseArray.Count;
			
			GiftVO gft;
			gift_amf = null;
			key = string.Empty;
			
			for(int i = 0; i < len; i++) {
				gift_amf = (Amf3Object)giftsDense.DenseArray[i];
				gft = new GiftVO();
				gft.FillData(gift_amf);
				gft.name = gft.label;
				gft.cooldown = AppConfig.Instance.giftsCooldowns[gft.label.ToLower()];
				gft.max_quantity = AppConfig.Instance.giftsMaxQnt[gft.label.ToLower()];
				// Converts the server cooldown end to the local clock. For example, timestamp
				// 1000, cooldown 3600 and serverTime 2000 leave 2600 seconds; with a local time of
				// 50 the finish is 2650.
				gft.localTimeCounterFinish = ChronoModel.Instance.current_time + (gft.timestamp + gft.cooldown - serverTime);
				// If a label appears twice, only its first entry is kept.
				if (!PlayerModel.Instance.gifts_received.ContainsKey(gft.label)) {
					PlayerModel.Instance.gifts_received.Add(gft.label, gft);
				}
			}
		}
		
		Amf3Array itemsDense =(Amf3Array) Resolver.Resolve(res, "items");
		len = itemsDense.DenseArray.Count;
		
		ItemVO itm;
		gift_amf = null;
		key = string.Empty;
		// Replaced on every accept. Dictionary.Add throws if two items share a name.
		AppModel.Instance.items_library = new Dictionary<string, ItemVO>();
		for(int i = 0; i < len; i++) {
			gift_amf = (Amf3Object)itemsDense.DenseArray[i];
			itm = new ItemVO();
			itm.FillData(gift_amf);
			AppModel.Instance.items_library.Add(itm.name, itm);
		}

		RefreshGiftsList();
		
		if (AppConfig.Instance.giftsButton != null) {
			AppConfig.Instance.giftsButton.SetCount();
		}
		// Hides the waiting overlay half a second after the data has been applied.
		StartCoroutine(RemoveWaitingWithDelay());
	}

	private IEnumerator RemoveWaitingWithDelay() {
		yield return new WaitForSeconds(0.5f);
		_pop_ups_controller.waiting.FadeOutNoBack(0.04f, 0);
	}

	
	/// <summary>
	/// Logs the failure as an error stat and hides the waiting overlay at once; accepted was
	/// already reset by the earlier fail handler.
	/// </summary>
	private void OnFailGiftAccept(object data) {
		AppModel.Instance.SendStats_error("Gifts", "[Gifts] [OnFailGiftAccept] data = " + data);
		_pop_ups_controller.waiting.FadeOutNoBack(0.04f, 0);
	}



	/// <summary>
	/// Switches to the give tab: hides all scroll controls, greys and unlocks the received button,
	/// and lights and locks the gift button.
	/// </summary>
	private void ShowGift(ClickSenderEvent cse){

		recievedTabActive = false;
		NGUITools.SetActive(topScrollBarButton, false);
		NGUITools.SetActive(bottomScrollBarButton, false);
		NGUITools.SetActive(scrollBar, false);

		
		if(_pop_ups_controller.Audio_Source) {
			_pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("button-click"));
		}

		ClickSender cs = received_btn_go.GetComponent<ClickSender>();
		cs.is_locked = false;
		cs.colliding_sprite.gameObject.GetComponent<UISprite>().spriteName = "gifts_tab_disable";
		TweenColor.Begin(cs.colliding_sprite, 0.01f, Color.gray);
		TweenColor.Begin(cs.label_go, 0.01f, Color.gray);
		
		cs = gift_btn_go.GetComponent<ClickSender>();
		cs.is_locked = true;
		cs.colliding_sprite.gameObject.GetComponent<UISprite>().spriteName = "gifts_tab_enable";
		TweenColor.Begin(cs.colliding_sprite, 0.01f, Color.white);
		TweenColor.Begin(cs.label_go, 0.01f, Color.white);

		NGUITools.SetActive(give_tab_go, true);
		NGUITools.SetActive(received_tab_go, false);
	}
	
	/// <summary>
	/// Deactivating the popup triggers OnDisable, which removes the handlers; the paused level is
	/// then resumed.
	/// </summary>
	private void CloseMe(ClickSenderEvent cse=null) {

		if(_pop_ups_controller.Audio_Source) {
			_pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("button-click"));
		}
		
		NGUITools.SetActive(gameObject, false);
		LevelModel.Instance.PauseLevel(false);
	}
  

	/// <summary>
	/// Mirrors OnEnable. The ask button and slot handlers are not removed here; askButtonInited
	/// guards the ask button instead.
	/// </summary>
	private void OnDisable(){
		ClickSender cs = close_btn.GetComponent<ClickSender>();
		cs.MouseClick -= CloseMe;

		cs = gift_btn_go.GetComponent<ClickSender>();
		cs.MouseClick -= ShowGift;

		cs = received_btn_go.GetComponent<ClickSender>();
		cs.MouseClick -= ShowReceived;

		cs = send_life_go.GetComponent<ClickSender>();
		cs.MouseClick -= SendGift;

		cs = send_elf_go.GetComponent<ClickSender>();
		cs.MouseClick -= SendGift;

		cs = send_dwarf_go.GetComponent<ClickSender>();
		cs.MouseClick -= SendGift;

		cs = send_wizard_go.GetComponent<ClickSender>();
		cs.MouseClick -= SendGift;

	}

	/// <summary>
	/// True when no slots exist, when any position's request_id differs from gifts_pending, or when
	/// the counts differ. For example, slots [A, B] against pending [A] return true at index 1.
	/// </summary>
	bool GiftsDifferencesExists() {
		if (initedGifts == null) return true;
		if (initedGifts.Count == 0) return true;
		for (int i = 0, len = initedGifts.Count; i < len; i++)
		{
			if (i >= PlayerModel.Instance.gifts_pending.Count) return true;
			if (initedGifts[i].gift.request_id != PlayerModel.Instance.gifts_pending[i].request_id) {
				return true;
			}
		}
		return initedGifts.Count != PlayerModel.Instance.gifts_pending.Count;
	}


}
