/*
 * Manages the joker button in a level: the count of available jokers, a hidden joker Card handed
 * to listeners, a buy icon and hold tooltips. InitMe must run first; it creates the card, wires
 * the button's click and hold events and shows a count of one. A click with jokers left raises
 * JokerSelected without changing the count, which RemoveJoker lowers. With none left, a click buys
 * one through a store request if the player has enough cash, or opens the cash panel otherwise.
 * The store success handler deducts the price.
 */
using UnityEngine;
using System.Collections.Generic;

public class JokerContainer : MonoBehaviour {
	
	public delegate void SendClick(Card c);
	public event SendClick JokerSelected;
	
	public GameObject quantity_field;
	public GameObject card_cont_pf;
	public GameObject joker_btn_go;
	public UISprite buy_icon;
	public PopUpsControllerGame popUpsController;
	
	
	/// <summary>
	/// min_depth is given to the joker card and then advanced by one, so the next user of this
	/// depth gets a fresh value.
	/// </summary>
	public int min_depth;
	public int max_depth;
	public int available_jokers;
	public int number_of_used_jokers;
	
	public GameObject tooltip_pf;
	public GameObject tooltip_phones_pf;
	
	/// <summary>
	/// Null until the first RemoveAllTooltips call, which JokerHold makes before adding to it.
	/// </summary>
	private List<GameObject> openedTooltips;
	
	private QuantityField _quantity_field;
	
	private GameObject _bg_joker_card;
	
	private Card _joker_card;
	
	private RemoteManager _remote_manager;


    public void InitMe() {
		
		available_jokers = 1;
		number_of_used_jokers = 0;

		// The joker card is created inactive under this object; listeners receive this same
		// instance on every selection.
		_bg_joker_card = NGUITools.AddChild(this.gameObject, card_cont_pf);
		NGUITools.SetActive(_bg_joker_card, false);
            
		_joker_card = _bg_joker_card.GetComponent<Card>();
		_joker_card.killed = false;
		_joker_card.AddCardFace("JO");
		_joker_card.ApplyColor(3);
		_joker_card.ShowFace(true);
		_joker_card.GrayMe(false);
		_joker_card.SetDepth(min_depth);
		min_depth++;

		ClickSender _joker_cs = joker_btn_go.GetComponent<ClickSender>();
		_joker_cs.MouseClick += JokerClicked;
		_joker_cs.MouseHold += JokerHold;

		_joker_cs.colliding_sprite.GetComponent<UISprite>().MakePixelPerfect();

        BoxCollider _joker_bc = joker_btn_go.GetComponent<BoxCollider>();
		_joker_bc.enabled = true;
		
		_quantity_field = quantity_field.GetComponent<QuantityField>();
		_quantity_field.ShowQuantity(available_jokers);

		buy_icon.enabled = false;
		

    }

	public void UndoMove(){
		// Reverses one use: lowers the used count and gives the joker back through AddJoker.
		number_of_used_jokers--;
		AddJoker();
	}

	public void AddJoker(){
		available_jokers++;
		// Whenever the count is positive after the increment, the button is tinted back to white
		// and the buy icon is hidden.
		if(available_jokers > 0)
		{
			ClickSender _joker_cs = joker_btn_go.GetComponent<ClickSender>();
			
			TweenColor _value = TweenColor.Begin(_joker_cs.colliding_sprite, 0.01f, new Color(255.0f/255.0f,255.0f/255.0f,255.0f/255.0f));
			buy_icon.enabled = false;
		}
		_quantity_field.ShowQuantity(available_jokers);
	}

	public void RemoveJoker()
	{
		available_jokers--;
		// At zero or below the buy icon is shown; the button is also grayed when the player's cash
		// is below the joker price.
		if(available_jokers < 1)
		{
			ItemVO item = AppModel.Instance.items_library[AppConfig.BOOST_DECK_JOKER];
			if(PlayerModel.Instance.player.cash < item.price)
			{
				ClickSender _joker_cs = joker_btn_go.GetComponent<ClickSender>();
				TweenColor _value = TweenColor.Begin(_joker_cs.colliding_sprite, 0.01f, Color.gray);
			}
			buy_icon.enabled = true;
			buy_icon.MakePixelPerfect();	
		}
		_quantity_field.ShowQuantity(available_jokers);
	}

	private void JokerClicked(ClickSenderEvent cse) {
		if (JokerSelected != null) {
			if(available_jokers > 0)
			{
				number_of_used_jokers++;
				
				JokerSelected(_joker_card);
	
			}
			else
			{
				ItemVO item = AppModel.Instance.items_library[AppConfig.BOOST_DECK_JOKER];
				if(PlayerModel.Instance.player.cash >= item.price)
				{
					// The RemoteManager on this object is fetched and given its AMF headers and
					// gateway URL only on the first purchase.
					if(_remote_manager == null)
					{
						_remote_manager = this.gameObject.GetComponent<RemoteManager>();
						_remote_manager.AddHeader("Content-Type","application/x-amf");
						_remote_manager.AddHeader("Accept-Encoding","gzip,deflate,sdch");
						_remote_manager.url = AppConfig.Instance.GATEWAY_URL;
					}
					
					Amf.Amf3Array itemsToBuy =  new Amf.Amf3Array();
					Amf.Amf3Array item1 =  new Amf.Amf3Array();
					// This sets quantity on the shared item entry from items_library.
					item.quantity = 1;
					// The store receives a dense array of one name-to-quantity map followed by
					// true.
					item1.AssociativeArray.Add(item.name,item.quantity);
					itemsToBuy.DenseArray.Add(item1);
					itemsToBuy.DenseArray.Add(true);

					AMFRequest amfReq = new AMFRequest(AppConfig.Instance.STORE_SERVICE,AppConfig.Instance.PURCHASE_ITEMS_METHOD,itemsToBuy);
					amfReq.successHandler += new OnResponseDelegate(this.OnSuccess);
					amfReq.failHandler+= new OnResponseDelegate(this.OnFail);
					_remote_manager.Call(amfReq);
					
					
					// The joker is added as soon as the request is sent; cash is deducted only
					// when the store reports success.
					this.AddJoker();
					
					popUpsController.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("joker-use"));
					
				}
				else {
					// Jokers are bought with cash; too little cash opens the cash panel and
					// nothing is requested.
					popUpsController.ShowAdditionalPanel("cash");
				}
			}
		}
	}
	
	
	
	private void JokerHold(ClickSenderEvent cse) {		
		this.RemoveAllTooltips();
		// Every hold event first clears open tooltips; an "up" action stops there, so releasing
		// only closes them.
		if (cse.action == "up") {
			return;
		}
		
		string _tooltip_name = string.Empty;
		string _item_type = "cash";
		string _tooltip_cost = string.Empty;
		string _tooltip_desc = string.Empty;
		
		float _offset = 0.0f;
		float _size 	= 60.0f;
		
		ItemVO _item_VO = AppModel.Instance.items_library[AppConfig.BOOST_DECK_JOKER];
		
		_tooltip_name = _item_VO.name;
		_tooltip_desc = _item_VO.description;
		_tooltip_cost = _item_VO.price.ToString();
		
		// Name and description are replaced by localized text; only the cost comes from the item
		// entry.
		_tooltip_name = TextUtil.Instance.GetText("booster_deck_joker");
		_tooltip_desc = TextUtil.Instance.GetText("info_deck_joker");
		
		GameObject _tooltip_pf = tooltip_pf;
		// Screens shorter than 768 pixels use the phone tooltip prefab.
		if(Screen.height < 768)
		{
			_tooltip_pf = tooltip_phones_pf;
		}
		
		// The tooltip is parented to the clicked object's parent and positioned from the clicked
		// transform.
		GameObject _tooltip_go 		=  NGUITools.AddChild(cse.clicked_game_object.transform.parent.gameObject, _tooltip_pf);
		TooltipManager _tooltip_cs = _tooltip_go.GetComponent<TooltipManager>();
        _tooltip_cs.Init(cse.clicked_game_object.transform,_tooltip_name, _item_type, _tooltip_cost, _tooltip_desc, _offset, _size);
		
		openedTooltips.Add(_tooltip_go);
		
	}
	
	private void RemoveAllTooltips()
	{
		if(openedTooltips != null && openedTooltips.Count > 0)
		{
			for(int i = 0; i < openedTooltips.Count; i++)
			{
				Destroy(openedTooltips[i]);
			}
		}
		openedTooltips = new List<GameObject>();
	}
	
	private void OnSuccess(System.Object data){
		
		ItemVO item = AppModel.Instance.items_library[AppConfig.BOOST_DECK_JOKER];
		
		PlayerModel.Instance.player.cash -= item.price;
		
		// After the cash change the player model is told to update, then a purchase stat is sent
		// and the level is flagged as having a buyer.
		PlayerModel.Instance.Updated();
		

		AppModel.Instance.SendStats_post_helper(AppConfig.BOOST_DECK_JOKER, LevelModel.Instance.current_level);

		LevelModel.Instance.isBuyer = true;
		
	}
	private void OnFail(System.Object data){
		AppConfig.Instance.popupsController.ShowPanel("connection_problem");
	}
	
	public void SetDepth(int my_depth){
		// Must be called before InitMe to take effect on the joker card's depth.
		this.min_depth = my_depth;
	}
	
}
