/*
 * Drives the daily bonus popup. On Start it fills five day slots, works out the coin and cash
 * reward from AppModel's consecutive-day count and the coin booster, and sends that reward to the
 * store service at once. The local player's totals change only later, when the collect or close
 * button runs the coin-fly animation and its last tween calls FinishCoinsFly, which also hides the
 * popup. Update watches for the booster being bought while the popup is open and credits that
 * extra bonus separately. OnBuy and CollectAndClose rely on _pop_ups_controller, which Show
 * assigns.
 */
using UnityEngine;

using Amf;
using System.Collections;
using System.Collections.Generic;
using System;
public class BonusDaily : MonoBehaviour {
	
	public GameObject pop_ups_controller_go;
	public GameObject label_txt_go;
	public GameObject close_btn_go;
	public GameObject collect_btn_go;
	public GameObject slot_1_go;
	public GameObject slot_2_go;
	public GameObject slot_3_go;
	public GameObject slot_4_go;
	public GameObject slot_5_go;
	public GameObject doub_daily_go;
	public GameObject daily_bonus_txt_go;
	public GameObject daily_amount_txt_go;
	
	public GameObject coinPrefab;

	private PopUpsControllerBase _pop_ups_controller;
	private UILabel _label_txt;
	private int _consecutive_days;
	private GameObject[] _slotes;
	private int _total_cash;
	private int _total_coins;
	
	private RemoteManager _remote_manager;	


	//
	// ========================================================
	// INIT
	// ========================================================
	//
	private void Start()
	{
		_label_txt = label_txt_go.GetComponent<UILabel>();
		_slotes = new GameObject[]{slot_1_go, slot_2_go, slot_3_go, slot_4_go, slot_5_go};
		// paint
		UILabel temp_lbl;
		ClickSender temp_cs;
		
		// Both the close button and the collect button collect, so dismissing the popup still
		// grants the reward.
		temp_cs = close_btn_go.GetComponent<ClickSender>();
		temp_cs.MouseClick += CollectAndClose;
		
		temp_cs = collect_btn_go.GetComponent<ClickSender>();
		temp_cs.MouseClick += CollectAndClose;
		
		_label_txt.text = TextUtil.Instance.GetText("label_bonus");
		_label_txt.MakePixelPerfect();
		
		// temp_cs now refers to the collect button; its label is set again at the end of Start
		// once the total is known.
		temp_cs.SetLabel(TextUtil.Instance.GetText("btn_collectBonus"));
	
		temp_lbl = daily_bonus_txt_go.GetComponent<UILabel>();
		temp_lbl.text = TextUtil.Instance.GetText("text_dailyBonus");
		temp_lbl.MakePixelPerfect();

		temp_lbl = daily_amount_txt_go.GetComponent<UILabel>();
		temp_lbl.text = AppConfig.Instance.DAILY_BONUS.ToString();
		
		_consecutive_days = AppModel.Instance.consecutive_days;
		// Days are capped at five, and only a streak of five or more also grants one cash.
		if(_consecutive_days >= 5)
		{
			_consecutive_days = 5;
			_total_cash = 1;
		}

		// go over all of them
		// set their amounts
		// if they are already given
		// color them in gray
		for(int i = 1; i < 6; i++)
		{
			DailyBonusSlot _dbs = _slotes[i - 1].GetComponent<DailyBonusSlot>();
			temp_lbl = _dbs.label_3_txt_go.GetComponent<UILabel>();
			temp_lbl.text = "" + AppConfig.Instance.DAY_COINS_BONUS * i;

			// if day is not given (gray)
			if(i > _consecutive_days)
			{
				_dbs.GrayMe(true);
			} else {
				_dbs.GrayMe(false);
				_total_coins += AppConfig.Instance.DAY_COINS_BONUS * i;
			}
		}
		
		// doubler
		DoubleDailyBonus dbs = doub_daily_go.GetComponent<DoubleDailyBonus>();
		// Owning the coin booster adds POWERUP_BONUS; otherwise the buy button is set to open the
		// permanent_booster store panel for it.
		if(AppModel.Instance.items_library[AppConfig.Instance.BOOSTER_COINS].quantity > 0)
		{
			dbs.Owned();
			_total_coins += AppConfig.Instance.POWERUP_BONUS;
		} else {
			dbs.NotOwned();
			// open store and buy for it
			ClickSender buy_cs = dbs.buy_btn_go.GetComponent<ClickSender>();
			buy_cs.click_sender_event.id = AppConfig.Instance.BOOSTER_COINS;
			buy_cs.click_sender_event.panel_id = "permanent_booster";
			buy_cs.MouseClick += OnBuy;			
		}
		
		// The flat DAILY_BONUS is always added, so a three-day streak with the booster totals 6 ×
		// DAY_COINS_BONUS + POWERUP_BONUS + DAILY_BONUS.
		_total_coins += AppConfig.Instance.DAILY_BONUS;
		
		// The server is credited here in Start, before the player collects; the same totals reach
		// the local player in FinishCoinsFly.
		temp_cs.SetLabel(TextUtil.Instance.GetText("btn_collectBonus"), "" + _total_coins);

		// AddCoins
		AddCashCoins(_total_cash, _total_coins);
	}
	// ========================================================
	
	//
	// ========================================================
	// METHODS
	// ========================================================
	//
	private void Show()
	{
		if(_pop_ups_controller == null)
		{
			_pop_ups_controller = pop_ups_controller_go.GetComponent<PopUpsControllerBase>();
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
		// Starts half a screen width to the right, scaled to UI units by pixelSize, and after a
		// frame slides to the centre over 0.3 seconds at the same z.
		transform.localPosition = new Vector3(Screen.width*0.5f*AppConfig.Instance.pixelSize, 0f, -15f);
		yield return new WaitForEndOfFrame();
		
		Hashtable settings = new Hashtable();
		settings.Add("position", new Vector3(0f, 0f, -15f));
		settings.Add("islocal", true);
		settings.Add("time", 0.3f);
		settings.Add("easetype", iTween.EaseType.linear);
		iTween.MoveTo(gameObject, settings);
		UILabel ui_label = daily_bonus_txt_go.GetComponent<UILabel>();
		ui_label.MakePixelPerfect();
	}
	// ========================================================
	
	//
	// ========================================================
	// HANDLERS
	// ========================================================
	//
	private void AddCashCoins(int cash, int coins)
	{
		// The RemoteManager and its headers are set up on the first call and reused afterwards.
		if(_remote_manager == null)
		{
			_remote_manager = gameObject.GetComponent<RemoteManager>();
			_remote_manager.AddHeader("Content-Type","application/x-amf");
			_remote_manager.AddHeader("Accept-Encoding","gzip,deflate,sdch");
			_remote_manager.url = AppConfig.Instance.GATEWAY_URL;
		}
		// The request body is a two-item array in the order cash, coins.
		Amf3Array arr = new Amf3Array();
		arr.DenseArray.Add(cash);
		arr.DenseArray.Add(coins);
		AMFRequest request = new AMFRequest(AppConfig.Instance.STORE_SERVICE, AppConfig.Instance.ADD_CASH_COINS_METHOD, arr);
        request.successHandler += new OnResponseDelegate(OnAddCoinsSuccess);
        request.failHandler += new OnResponseDelegate(OnAddCoinsFail);
        _remote_manager.Call(request);
	}
	
	private void OnAddCoinsSuccess(object data)
    {
        if (data != null)
        {
        	object o = ((AMFResponse)data).body.Content;
        }
    }

    private void OnAddCoinsFail(object data) 
 	{
 		// On failure only the connection_problem panel is shown; totals already counted locally
 		// are not reduced.
 		AppConfig.Instance.popupsController.ShowPanel("connection_problem");
    }
    
    private void Update()
    {
    	DoubleDailyBonus dbs = doub_daily_go.GetComponent<DoubleDailyBonus>();
		
		// if owns the p com. -> purchesed? -> refresh
		if(AppModel.Instance.items_library[AppConfig.Instance.BOOSTER_COINS].quantity > 0 && dbs.owned == false)
		{
			dbs.Owned();
			_total_coins += AppConfig.Instance.POWERUP_BONUS;
			// add
			// call api
			AddCashCoins(0, AppConfig.Instance.POWERUP_BONUS);
			
			ClickSender temp_cs = collect_btn_go.GetComponent<ClickSender>();			
			temp_cs.SetLabel(TextUtil.Instance.GetText("btn_collectBonus"), "" + _total_coins);
		}
    }
	
	//
	// ========================================================
	// HANDLERS
	// ========================================================
	//
	private void OnBuy(ClickSenderEvent cse = null)
	{	
		if(_pop_ups_controller.Audio_Source)
		{
			_pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("button-click"));
		}
		
		// we know which item it is - open the panel
		_pop_ups_controller.ShowPanel(cse);
	}
	
	private void CollectAndClose(ClickSenderEvent cse = null)
	{
		if(_pop_ups_controller.Audio_Source)
		{
			_pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("buy"));
		}
		ClickSender _cs = collect_btn_go.GetComponent<ClickSender>();
		_cs.is_locked = true;
		
		// coins animation
		Vector3 from = collect_btn_go.transform.localPosition;
		from.z = -50f;
		
		// Three coins fly from the collect button towards the upper left of the screen at z -50,
		// each starting 0.1 seconds after the previous one.
		Vector3 to = new Vector3(-Screen.width*0.5f, Screen.height*0.7f, 0f) * AppConfig.Instance.pixelSize;
		to.z = -50f;
		
		GameObject temp_coin = NGUITools.AddChild(transform.parent.gameObject, coinPrefab);
		UISprite usprite = temp_coin.GetComponent<UISprite>();
		usprite.MakePixelPerfect();

		temp_coin.transform.localPosition = from;

		Hashtable settings = new Hashtable();
		settings.Add("position", to);
		settings.Add("islocal", true);
		settings.Add("time", 0.5f);
		iTween.MoveTo(temp_coin, settings);

		temp_coin = NGUITools.AddChild(transform.parent.gameObject, coinPrefab);
		usprite = temp_coin.GetComponent<UISprite>();
		usprite.MakePixelPerfect();

		temp_coin.transform.localPosition = from;

		settings = new Hashtable();
		settings.Add("position", to);
		settings.Add("islocal", true);
		settings.Add("time", 0.5f);
		settings.Add("delay", 0.1f);
		iTween.MoveTo(temp_coin, settings);
		
		temp_coin = NGUITools.AddChild(transform.parent.gameObject, coinPrefab);
		usprite = temp_coin.GetComponent<UISprite>();
		usprite.MakePixelPerfect();

		temp_coin.transform.localPosition = from;

		settings = new Hashtable();
		settings.Add("position", to);
		settings.Add("islocal", true);
		settings.Add("time", 0.5f);
		settings.Add("delay", 0.2f);
		// Only the last coin, which lands last, calls FinishCoinsFly by name on this object, so
		// the reward is applied once per click.
		settings.Add("oncomplete", "FinishCoinsFly");
		settings.Add("oncompletetarget", gameObject);
		iTween.MoveTo(temp_coin, settings);
	}
	
	private void FinishCoinsFly()
	{
		// Adds the totals from Start and Update to the player, calls Updated, then deactivates the
		// popup.
		PlayerModel.Instance.player.coins += _total_coins;
		PlayerModel.Instance.player.cash += _total_cash;
		
		PlayerModel.Instance.Updated();
		
		NGUITools.SetActive(gameObject, false);
	}
	// ========================================================
}
