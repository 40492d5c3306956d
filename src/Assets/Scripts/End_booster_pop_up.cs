/*
 * Runs the end-of-level booster offer panel, which slides in from the right and lets the player
 * buy a booster, end the level, or resume. DressMe stores the booster type and flags, then fills
 * the labels and wires the buttons for that type. If it runs before Start, it only stores its
 * arguments, and Start calls it again with them. Buying sends a purchase request, and on success
 * deducts cash locally and, 0.1 s later, sends a remove request. When that succeeds, the panel
 * closes and tells AppModel the booster type. CloseMe unsubscribes the same handlers DressMe
 * attached, chosen by the stored type and resume flag.
 */
using UnityEngine;
using System.Collections;
using Amf;

public class EndBoosterPopUp : MonoBehaviour
{
	public GameObject pop_ups_controller_go;
	public GameObject label_txt_go;
	public GameObject close_btn_go;
	public GameObject buy_btn_go; 
	public GameObject exit_btn_go;
	public GameObject description_txt_go;
	
	private PopUpsControllerGame _pop_ups_controller;
	private string _type;
	/// <summary>
	/// _resume decides whether the extra-cards exit button resumes or ends the level; _succes is
	/// passed on as GameEventArgs.game_succes.
	/// </summary>
	private bool _resume, _succes;
	/// <summary>
	/// _available becomes true in Start; _dressed records that the buttons have been wired, so
	/// Start does not wire them a second time.
	/// </summary>
	private bool _available = false,
						   _dressed = false;
	private string _buy_label;
	private RemoteManager _remote_manager;
	
	/// <summary>
	/// Clearing both flags here means a DressMe call that arrives before Start only stores its
	/// arguments.
	/// </summary>
	private void Awake(){
		_available = false;
		_dressed = false;
	}
	
	/// <summary>
	/// Any type and flags stored by an earlier DressMe call are replayed here, now that _available
	/// lets the wiring happen.
	/// </summary>
	private void Start(){
		_available = true;
		
		if (!_dressed)
			DressMe(_type, _resume, _succes);
	}
	
	/// <summary>
	/// Places the panel half a screen width to the right, waits one frame, then moves it to the
	/// origin over 0.3 s with linear easing. With more than one active pop-up the target z becomes
	/// -20 instead of -10; for example, a count of 2 gives -20.
	/// </summary>
	IEnumerator ShowIE() {
		this.transform.localPosition = new Vector3(Screen.width * 0.5f * AppConfig.Instance.pixelSize, 0, -10);
		
		yield return new WaitForEndOfFrame();	
		float z = -10;
		if(_pop_ups_controller.ActivatedPopUps() > 1) z -= 10;
		Hashtable settings = new Hashtable();
		settings.Add("position", new Vector3(0, 0, z));
		settings.Add("islocal", true);
		settings.Add("time", 0.3f);
		settings.Add("easetype", iTween.EaseType.linear);
		iTween.MoveTo(gameObject, settings);
	}
	
	/// <summary>
	/// The arguments are stored before the _available check, so Start can reuse them when this call
	/// comes too early.
	/// </summary>
	public void DressMe(string type, bool resume, bool succes=false){
		
        StartCoroutine(ShowIE());
        _type = type;
		_resume = resume;
		_succes = succes;
		
		_buy_label = TextUtil.Instance.GetText("btn_buy");
		
		if (_available){
			_dressed = true;
			
			_pop_ups_controller = pop_ups_controller_go.GetComponent<PopUpsControllerGame>();
			
			ItemVO item = AppModel.Instance.items_library[type];
			
			// The close button always resumes, whatever the type; CloseMe removes this
			// subscription.
			ClickSender cs = close_btn_go.GetComponent<ClickSender>();
			cs.MouseClick += OnResumeClickHandler;
			
			// Only the two end-boost types fill the labels and wire the buy and exit buttons; any
			// other type wires only the close button.
			if (type == AppConfig.END_BOOST_EXTRA_TIME){
				UILabel label = label_txt_go.GetComponent<UILabel>();
				label.text = TextUtil.Instance.GetText("label_extra_time");
				
				label = description_txt_go.GetComponent<UILabel>();
				label.text = TextUtil.Instance.GetText("info_extra_time_panel", AppConfig.END_EXTRA_TIME_VALUE.ToString());
				
				cs = buy_btn_go.GetComponent<ClickSender>();
				// The item price is passed as the button's second label.
				cs.SetLabel(_buy_label, ""+item.price);
				cs.MouseClick += OnBuyClickHandler;
				
				cs = exit_btn_go.GetComponent<ClickSender>();
				cs.SetLabel(TextUtil.Instance.GetText("btn_end_level"), "");
				cs.MouseClick += OnEndClickHandler;
			}else if (type == AppConfig.END_BOOST_EXTRA_CARDS){
				UILabel label = label_txt_go.GetComponent<UILabel>();
				label.text = TextUtil.Instance.GetText("label_extra_cards");
				
				label = description_txt_go.GetComponent<UILabel>();
				label.text = TextUtil.Instance.GetText("info_extra_cards_panel", AppConfig.END_EXTRA_CARDS_VALUE.ToString());
				
				cs = buy_btn_go.GetComponent<ClickSender>();
				cs.SetLabel(_buy_label, ""+item.price);
				cs.MouseClick += OnBuyClickHandler;
				
				cs = exit_btn_go.GetComponent<ClickSender>();
				// The resume flag picks both the exit button's caption and its handler, and
				// CloseMe removes the handler using the same flag.
				if(resume){
					cs.SetLabel(TextUtil.Instance.GetText("btn_resume"), "");
					cs.MouseClick += OnResumeClickHandler;
				}else{
					cs.SetLabel(TextUtil.Instance.GetText("btn_end_level"), "");
					cs.MouseClick += OnEndClickHandler;
				}
			}
		}
	}
	
	/// <summary>
	/// An empty args.type tells the AppModel listener that no booster was bought.
	/// </summary>
	private void OnEndClickHandler(ClickSenderEvent cse){
		CloseMe();
		GameEventArgs args = new GameEventArgs();
		args.type = "";
		args.game_succes = _succes;
		AppModel.Instance.Updated(args);
	}
	
	/// <summary>
	/// Buys only when the player's cash is at least the item price. Otherwise it plays a click
	/// sound and opens the cash panel.
	/// </summary>
	private void OnBuyClickHandler(ClickSenderEvent cse){
		if (PlayerModel.Instance.player.cash >= AppModel.Instance.items_library[_type].price){
			_pop_ups_controller.waiting.FadeInNoBack();
			if (_pop_ups_controller.Audio_Source) _pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("buy"));
			
			// The RemoteManager is fetched and configured with its AMF headers and gateway URL
			// only once, then shared with RemoveInSec.
			if (_remote_manager == null){
				_remote_manager = gameObject.GetComponent<RemoteManager>();
				_remote_manager.AddHeader("Content-Type", "application/x-amf");
				_remote_manager.AddHeader("Accept-Encoding", "gzip,deflate,sdch");
	
				_remote_manager.url = AppConfig.Instance.GATEWAY_URL;	
			}
			
			// The request body is a dense array holding an associative array of item name to
			// quantity 1, followed by true.
			Amf.Amf3Array service_data = new Amf.Amf3Array();
			Amf.Amf3Array boosters_to_purchase = new Amf.Amf3Array();
			
			ItemVO item = AppModel.Instance.items_library[_type];
			// Sets quantity on the shared library item itself; RemoveInSec later decrements this
			// same object.
			item.quantity = 1;
			
			boosters_to_purchase.AssociativeArray.Add(item.name, item.quantity);
			
			service_data.DenseArray.Add(boosters_to_purchase);
			service_data.DenseArray.Add(true);
			
			AMFRequest buy_booster_service = new AMFRequest(AppConfig.Instance.STORE_SERVICE, AppConfig.Instance.PURCHASE_ITEMS_METHOD, service_data);
			buy_booster_service.successHandler += OnSuccess;
			buy_booster_service.failHandler += OnFail;
			_remote_manager.Call(buy_booster_service);

		}else{
			if (_pop_ups_controller.Audio_Source) _pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("button-click"));
			_pop_ups_controller.ShowAdditionalPanel("cash");
		}
		
	}
	
	/// <summary>
	/// After the server confirms, cash is lowered by the item price, the level is marked as having
	/// a buyer, purchase stats are sent, and the follow-up remove request is scheduled.
	/// </summary>
	void OnSuccess(object data){
		if (data != null){
			object response = ((AMFResponse)data).body.Content;
		}
		
		ItemVO item = AppModel.Instance.items_library[_type];
		PlayerModel.Instance.player.cash -= item.price;
		
		PlayerModel.Instance.Updated();

		LevelModel.Instance.isBuyer = true;
		AppModel.Instance.SendStats_post_buy_bubbles("endLevel", LevelModel.Instance.current_level);
		
		StartCoroutine(RemoveInSec(item));
	}
	/// <summary>
	/// Waits 0.1 s, then sends a remove request with the item's quantity decremented. Starting from
	/// 1, this sends name → 0 with false as the second element.
	/// </summary>
	IEnumerator RemoveInSec(ItemVO item) {
		yield return new WaitForSeconds(0.1f);
		
		if (_remote_manager == null){
			_remote_manager = gameObject.GetComponent<RemoteManager>();
			_remote_manager.AddHeader("Content-Type", "application/x-amf");
			_remote_manager.AddHeader("Accept-Encoding", "gzip,deflate,sdch");
			_remote_manager.url = AppConfig.Instance.GATEWAY_URL;	
		}
		
		Amf.Amf3Array content = new Amf.Amf3Array();
		Amf.Amf3Array boosters_to_purchase = new Amf.Amf3Array();

		item.quantity -= 1;
		boosters_to_purchase.AssociativeArray.Add(item.name, item.quantity);
		content.DenseArray.Add(boosters_to_purchase);
		content.DenseArray.Add(false);
		
		AMFRequest buy_booster_service = new AMFRequest(AppConfig.Instance.STORE_SERVICE, AppConfig.Instance.REMOVE_ITEMS_METHOD, content);
		buy_booster_service.successHandler += OnRemoveSuccess;
		buy_booster_service.failHandler += OnFail;	
		
		_remote_manager.Call(buy_booster_service);
	}
	
	/// <summary>
	/// Hides the waiting overlay, closes the panel, and passes the booster type to AppModel so the
	/// listener can tell which booster was bought.
	/// </summary>
	void OnRemoveSuccess(object data){
		_pop_ups_controller.waiting.FadeOutNoBack(0.04f, 0);
		
		CloseMe();
		
		GameEventArgs args = new GameEventArgs();
		args.type = _type;
		args.game_succes = _succes;
		AppModel.Instance.Updated(args);
	}
	
	/// <summary>
	/// Both the purchase request and the remove request route failures here.
	/// </summary>
	private void OnFail(object data){
		AppConfig.Instance.popupsController.ShowPanel("connection_problem");
	}
	
	/// <summary>
	/// Closes the panel and unpauses the level.
	/// </summary>
	private void OnResumeClickHandler(ClickSenderEvent cse){
		CloseMe();
		LevelModel.Instance.PauseLevel(false);
	}
	
	/// <summary>
	/// Besides hiding the panel, this removes the handlers DressMe added, so a later DressMe does
	/// not stack duplicate subscriptions. It must stay in step with DressMe's branches.
	/// </summary>
	private void CloseMe() {
		if (_pop_ups_controller.Audio_Source) _pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("button-click"));
		NGUITools.SetActive (this.gameObject, false);
		
		ClickSender cs;
        if (_type == AppConfig.END_BOOST_EXTRA_TIME){
			cs = buy_btn_go.GetComponent<ClickSender>();
    		cs.MouseClick -= OnBuyClickHandler;
			cs = exit_btn_go.GetComponent<ClickSender>();
    		cs.MouseClick -= OnEndClickHandler;
		}else if(_type == AppConfig.END_BOOST_EXTRA_CARDS){
			cs = buy_btn_go.GetComponent<ClickSender>();
    		cs.MouseClick -= OnBuyClickHandler;
			cs = exit_btn_go.GetComponent<ClickSender>();
			if(_resume){
				cs.MouseClick -= OnResumeClickHandler;
			}else{
    			cs.MouseClick -= OnEndClickHandler;
			}
		}
		
		cs = close_btn_go.GetComponent<ClickSender>();
    	cs.MouseClick -= OnResumeClickHandler;
	}
}
