/*
 * Runs a popup that sells five cash packages through in-app billing. Start links each slot button
 * to package and product number 6 through 10, shows its amount and store price, and ticks the
 * default slot. Buy builds the store id from the chosen slot and starts the purchase. A successful
 * purchase is then verified through a server form call, and the product is consumed only after
 * that call succeeds. BuyCallback then adds the slot's cash to the player and closes the popup.
 * The handlers read _pop_ups_controller, which only Show assigns, so Show has to run before any
 * button is used.
 */
using UnityEngine;

using Amf;
using System.Collections;
using System.Collections.Generic;
using System;

public class BuyCash : MonoBehaviour {
	
	public GameObject pop_ups_controller;
	public GameObject label_txt;
	public GameObject close_btn;
	public GameObject	buy_btn;
	public GameObject	slot_1_btn;
	public GameObject	slot_2_btn;
	public GameObject	slot_3_btn;
	public GameObject	slot_4_btn;
	public GameObject	slot_5_btn;
	
	private PopUpsControllerBase _pop_ups_controller;
	
	private UILabel _label_txt;
	
	private GameObject[] _slots;
	/// <summary>
	/// Slot index stored as a string ("0" to "4") because it is compared with the click event id;
	/// Buy and BuyCallback parse it back to an int.
	/// </summary>
	private string _selected_slot_id = "0";
	
	/// <summary>
	/// Cash amounts as strings, one per slot and in slot order, filled by ParseSlotData before
	/// Start's slot loop reads them.
	/// </summary>
	private string[] _infos;
	
	private RemoteManagerSimple _remote_manager_simple;
	
	/// <summary>
	/// Kept from Buy so that the consume call after verification uses the same store id that was
	/// purchased.
	/// </summary>
	private string _sku;
	
	/// <summary>
	/// Offset that links slot index i to package and product number i + 6, used the same way in
	/// Start, Buy and ParseSlotData.
	/// </summary>
	private int _product_start_index = 6;
	
	//
	// ========================================================
	// INIT
	// ========================================================
	//
	private void Start()
	{
		_label_txt = label_txt.GetComponent<UILabel>();
		
		// we will set the texts that way
		ClickSender close_cs = close_btn.GetComponent<ClickSender>();
		close_cs.MouseClick += CloseMe;

		ClickSender buy_cs = buy_btn.GetComponent<ClickSender>();
		buy_cs.MouseClick += Buy;
		
		// parse product strings - they will have id and cost saved
		ParseSlotData();
		
		// ParseSlotData has to run before this loop, since the loop passes _infos[i] to each slot.
		_slots = new GameObject[]{slot_1_btn, slot_2_btn, slot_3_btn, slot_4_btn, slot_5_btn};
		
		// prepare each one and add handler for it
		// 6 - 7 - 8 - 9 - 10
		for(int i = 0; i < _slots.Length; i++)
		{
			string _product_cost = string.Empty;
			// get the cost
			// 6 + 0 = 6 | 6 + 1 = 7
			int productInt = (_product_start_index + i);
			// Example: slot i = 2 gives productInt 8, so id is PRODUCT_ID followed by "8".
			string id =	AppConfig.Instance.PRODUCT_ID + productInt.ToString();
			
			// The loop has no break, so the last matching sku entry sets the price. If nothing
			// matches, the cost stays empty.
			for(int j = 0; j < AppModel.Instance.google_sku_info.Count; j++)
			{
				if(AppModel.Instance.google_sku_info[j].productId == id)
				{
					_product_cost = AppModel.Instance.google_sku_info[j].price;
				}
			}
			
			BuySlot temp_bs = _slots[i].GetComponent<BuySlot>();
			temp_bs.DressMe(_infos[i], _product_cost, "cash");
			
			ClickSender temp_cs = _slots[i].GetComponent<ClickSender>();
			temp_cs.click_sender_event = new ClickSenderEvent();
			// The slot index becomes the event id, and SlotSelected copies it into
			// _selected_slot_id.
			temp_cs.click_sender_event.id = "" + i;		
			temp_cs.MouseClick += SlotSelected;
			
			// Only the slot that matches the default selection starts ticked.
			if("" + i == _selected_slot_id)
			{
				UICheckbox temp_cb = _slots[i].GetComponent<UICheckbox>();
				temp_cb.isChecked = true;
			}
		}
		
		// all 5 - populate its labels
		// label
		_label_txt.text = TextUtil.Instance.GetText("label_addCash");
		
		// buy btn
		buy_cs.SetLabel(TextUtil.Instance.GetText("btn_buyNow"));
	}
	// ========================================================
	
	//
	// ========================================================
	// METHODS
	// ========================================================
	//
	private void Show()
	{
		// The controller is fetched once here and then reused by every handler.
		if(_pop_ups_controller == null)
		{
			_pop_ups_controller = pop_ups_controller.GetComponent<PopUpsControllerBase>();
		}
	
		StartCoroutine(ShowIE());
	}
	// ========================================================
	
	//
	// ========================================================
	// COROUTINES
	// ========================================================
	//
	private IEnumerator ShowIE()
	{		
		// Places the popup half a screen width to the right, scaled by pixelSize, at the depth it
		// keeps, so that the 0.3 second linear tween below slides it to the centre.
		transform.localPosition = new Vector3(Screen.width*0.5f*AppConfig.Instance.pixelSize, 0f, -40f);
		yield return new WaitForEndOfFrame();
		
		Hashtable settings = new Hashtable();
		settings.Add("position", new Vector3(0f, 0f, -40f));
		settings.Add("islocal", true);
		settings.Add("time", 0.3f);
		settings.Add("easetype", iTween.EaseType.linear);
		iTween.MoveTo(gameObject, settings);
	}
	// ========================================================
	
	//
	// ========================================================
	// HANDLERS
	// ========================================================
	//
	private void Buy (ClickSenderEvent cse)
	{
		Debug.Log("[BuyCash] [Buy]");
		
		if(_pop_ups_controller.Audio_Source)
		{
			_pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("button-click"));
		}
		// The waiting overlay stays up until a success, failure or cancel handler fades it out.
		_pop_ups_controller.waiting.FadeInNoBack();
			// sku is the product id prefix followed by the store index
			int googleId = (int.Parse(_selected_slot_id) + _product_start_index);
			string productId = googleId.ToString();
			
			// Example: _selected_slot_id "3" gives 3 + 6 = 9, so _sku is PRODUCT_ID followed by
			// "9".
			_sku = AppConfig.Instance.PRODUCT_ID + productId;
		Debug.Log("[BuyCash] [Buy] _sku = " + _sku);
		// These are static store events. Both outcome handlers remove the pair, so each purchase
		// answers once.
		GoogleIABManager.purchaseSucceededEvent += OnPurchaseSucceeded;
		GoogleIABManager.purchaseFailedEvent += OnPurchaseFailed;
		GoogleIAB.purchaseProduct(_sku);
	}
	
	//
	// Purchase succeded, validate it
	//
	private void OnPurchaseSucceeded(GooglePurchase google_purchase)
	{
		// Unsubscribes first, so a later purchase from this popup is not handled twice.
		GoogleIABManager.purchaseSucceededEvent -= OnPurchaseSucceeded;
		GoogleIABManager.purchaseFailedEvent -= OnPurchaseFailed;
		
		WWWForm form = new WWWForm();

		string sign = String.Empty;
		string url = String.Empty;
		
		// trim before the last dot
		// subtring
 		int breakIndex = google_purchase.productId.LastIndexOf(".");
		
	 	// Keeps the text after the last dot, so "a.b.c" gives "c". With no dot, LastIndexOf
	 	// returns -1 and the whole id is kept. AppModel then maps that store id to the server's
	 	// package id.
	 	string productId = AppModel.Instance.ProductStoreIdToServerId(google_purchase.productId.Substring(breakIndex + 1));
	
		// Guest players sign the request with the device id plus the secret. Other players sign
		// with the user id, the access token and the secret. Both branches send the order id, the
		// package id, and the purchase's raw JSON and signature.
		if(AppModel.Instance.user_type == "guest")
		{
			url = AppConfig.Instance.REST_API_BASE_URL + "/verifyAndroidMobilePayments/format/xml";
			sign = AppConfig.Instance.Md5Sum(PlayerModel.Instance.device_id + AppConfig.Instance.API_SECRET);

			form.AddField("device_id",PlayerModel.Instance.device_id);
			form.AddField("hash",sign);
		
			form.AddField("order_id",google_purchase.orderId);
			form.AddField("package_id",productId);
		
			form.AddField("json_sig",google_purchase.originalJson);
			form.AddField("signature",google_purchase.signature);
		} else {
			url = AppConfig.Instance.REST_API_BASE_URL + "/verifyAndroidPayments/format/xml";
			sign = AppConfig.Instance.Md5Sum(PlayerModel.Instance.player.user_id + FacebookController.Instance.GetAccessToken() + AppConfig.Instance.API_SECRET);

			form.AddField("token",FacebookController.Instance.GetAccessToken());
			form.AddField("uid",PlayerModel.Instance.player.user_id);
			form.AddField("hash",sign);
		
			form.AddField("order_id",google_purchase.orderId);
			form.AddField("package_id",productId);
		
			form.AddField("json_sig",google_purchase.originalJson);
			form.AddField("signature",google_purchase.signature);
		}
		
		// The component is looked up once on this GameObject and then reused for later purchases.
		if(_remote_manager_simple == null)
		{
			_remote_manager_simple = gameObject.GetComponent<RemoteManagerSimple>();
		}
		_remote_manager_simple.form = form;
		_remote_manager_simple.url = url;
		
		// Both handlers remove both subscriptions, so only one outcome is handled per call.
		_remote_manager_simple.SuccesHandler += OnVerifyApiCallSuccess;
		_remote_manager_simple.FailHandler += OnVerifyApiCallFail;
		_remote_manager_simple.Call();
	}
	
	private void OnVerifyApiCallSuccess(string data)
	{
		// because client doesn't communicate with API
		// and doesn't retry sending confirmation requests to API
		// no reason to listen
		// remove listeners before other scripts remove them
		_remote_manager_simple.SuccesHandler -= OnVerifyApiCallSuccess;
		_remote_manager_simple.FailHandler -= OnVerifyApiCallFail;
		
		// consume product
		GoogleIAB.consumeProduct(_sku);
		
		// Runs after the product is consumed and credits the slot that is selected now, read from
		// _selected_slot_id.
		BuyCallback(true);
		
		if(_pop_ups_controller.Audio_Source)
		{
			_pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("buy"));
		}
		
		_pop_ups_controller.waiting.FadeOutNoBack(0.04f, 0f);
	}
	
	private void OnVerifyApiCallFail(string data)
	{
		// because client doesn't communicate with API
		// and doesn't retry sending confirmation requests to API
		// no reason to listen
		// remove listeners before other scripts remove them
		_remote_manager_simple.SuccesHandler -= OnVerifyApiCallSuccess;
		_remote_manager_simple.FailHandler -= OnVerifyApiCallFail;
		
		// On a failed verification the product is not consumed. The player sees the connection
		// panel and the overlay is hidden.
		AppConfig.Instance.popupsController.ShowPanel("connection_problem");
		_pop_ups_controller.waiting.FadeOutNoBack(0.04f, 0f);
	}
	
	/// <summary>
	/// Removes both store subscriptions, as OnPurchaseSucceeded does. The error and response code
	/// are not used.
	/// </summary>
	private void OnPurchaseFailed(string error, int responce)
	{
		GoogleIABManager.purchaseSucceededEvent -= OnPurchaseSucceeded;
		GoogleIABManager.purchaseFailedEvent -= OnPurchaseFailed;
		
		AppConfig.Instance.popupsController.ShowPanel("connection_problem");
		_pop_ups_controller.waiting.FadeOutNoBack(0.04f, 0f);
	}
	
	private void OnPurchaseFailedIOS(string error)
	{
		AppConfig.Instance.popupsController.ShowPanel("connection_problem");
		_pop_ups_controller.waiting.FadeOutNoBack(0.04f, 0f);
	}
	
	/// <summary>
	/// A cancel only hides the overlay, with no error panel.
	/// </summary>
	private void OnPurchaseCancelled(string error)
	{		
		_pop_ups_controller.waiting.FadeOutNoBack(0.04f, 0f);
	}
	
	private void BuyCallback(bool res)
	{
		if (res)
		{
			// currency of the selected slot
			int i = int.Parse(_selected_slot_id);
			// Example: slot "2" adds int.Parse(_infos[2]), the currency of package 8. It throws if
			// that entry is not a number.
			PlayerModel.Instance.player.cash += int.Parse(_infos[i]);
			
			// just refresh
			PlayerModel.Instance.Updated();
			
			CloseMe();
		}
	}
	
	private void SlotSelected(ClickSenderEvent cse)
	{
		if(_pop_ups_controller.Audio_Source)
		{
			_pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("booster-selection"));
		}
		
		_selected_slot_id = cse.id;
	}
	
	private void CloseMe(ClickSenderEvent cse = null)
	{
		if(_pop_ups_controller.Audio_Source)
		{
			_pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("button-click"));
		}
		
		// Hides the popup and resumes the paused level. BuyCallback also calls this with no event.
		NGUITools.SetActive(gameObject, false);
		
		LevelModel.Instance.PauseLevel(false);
	}
	// ========================================================
	
	//
	// ========================================================
	// PARSE
	// ========================================================
	//
	// modified to take into account the additions from localized content
	//
	private void ParseSlotData()
	{
		// read the currency amount of each package
		_infos = new string[5];
		
		// For each slot i, looks for the package with id i + 6. The last match wins, and an entry
		// with no match stays null.
		for(int i = 0; i < _infos.Length; i++)
		{
			for(int j = 0; j < AppModel.Instance.packages.Count; j++)
			{
				int temp_product_start_id = _product_start_index + i;
				if(AppModel.Instance.packages[j].id == temp_product_start_id)
				{
					_infos[i] = AppModel.Instance.packages[j].currency.ToString();
				}
			}
		}
	}
	// ========================================================
}
