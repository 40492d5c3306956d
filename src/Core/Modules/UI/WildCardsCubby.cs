/*
 * Shows the player's wild cards as a fanned row and keeps their visibility in line with item
 * quantities. SetMe builds one card for each AppConfig.WILD_CARDS entry, maps item name to card
 * object and card to item key, and hooks each card's MouseOver to open the wild cards panel.
 * UpdatePositions shows cards whose quantity is above zero, tweening them into consecutive slots,
 * and hides the others. RemoveCardFromServer sets an item's quantity to zero locally and asks the
 * store service to remove it; a failed request shows the connection problem panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Amf;

public class WildCardsCubby : MonoBehaviour 
{
	public delegate void SendEvent(GameEventArgs event_data);
	public event SendEvent WildCardUsed;
	
	public GameObject pop_ups_controller_go;
	public GameObject card_cont_pf;
	public GameObject show_btn;
	public GameObject wild_cards_container;
	public int min_depth;
	public int max_depth;
	
	private Dictionary<Card, string> _cardsItems;
	private bool _locked;
	
	/// <summary>
	/// _delta is the slot spacing. _left_x and _right_x are where the row starts, chosen by
	/// _right_side.
	/// </summary>
	private float _delta;
	private float _left_x;
	private float _right_x;
	
	private Dictionary<string, GameObject> _wild_cards;
	private bool _right_side = false;
	
	private RemoteManager _remote_manager;
	
	private void Start()
	{
		StartCoroutine(InitPosition());
	}
		
	IEnumerator InitPosition()
	{
		yield return new WaitForEndOfFrame();
		
		Vector3 pos = transform.localPosition;
		// Runs one frame after start so that z = -10 is applied once the object's initial layout
		// is in place.
		pos.z = -10;
		transform.localPosition = pos;
	}
	
	public void SetMe()
	{
		NGUITools.SetActive(show_btn, false);
		_wild_cards = new Dictionary<string, GameObject>();
		_cardsItems = new Dictionary<Card, string>();
		_right_side = false;
		
		for(int i=0; i<AppConfig.WILD_CARDS.Count; ++i)
		{
			ItemVO item = AppModel.Instance.items_library[AppConfig.WILD_CARDS[i]];
			
			GameObject go = NGUITools.AddChild(wild_cards_container.gameObject, card_cont_pf);
			// Cards start spread 20 scaled units apart and 65 below the container. UpdatePositions
			// later moves only their x.
			go.transform.localPosition = new Vector3(i*20*AppConfig.Instance.dialogsMulty, -65*AppConfig.Instance.dialogsMulty, 0);
			_wild_cards.Add(item.name, go);
			Card card = go.GetComponent<Card>();
			card.killed = false;
			// The face comes from the card's index. UpdateWildCards turns a face back into an
			// index with IntForFace minus one, so the two mappings must agree.
			card.AddCardFace(AppConfig.Instance.CardValue(i));
			card.WildMode(true);
			card.ApplyColor(3);
			card.ShowFace(true, false);
    	    card.GrayMe(false);
			_cardsItems.Add(card, AppConfig.WILD_CARDS[i]);
			card.MouseOver += CardClicked;
			// Each card starts at the depth the previous card reached, so their depth ranges do
			// not overlap.
			card.SetDepth(max_depth);
			max_depth = card.max_depth;
		}
	    
	    _locked = false;
		
		// At a scale of 1, three visible cards sit at x 0, 20 and 40 on the left side, or at -110,
		// -90 and -70 on the right.
		_delta = 20*AppConfig.Instance.dialogsMulty;
		_left_x = 0;
		_right_x = -110*AppConfig.Instance.dialogsMulty;
		
		UpdatePositions();
	}
	
	/// <summary>
	/// Returns false when no wild card has a quantity above zero, including when the list is empty.
	/// </summary>
	public bool IsAnyCardExists()
	{
		for(int i=0; i<AppConfig.WILD_CARDS.Count; ++i)
		{
			ItemVO item = AppModel.Instance.items_library[AppConfig.WILD_CARDS[i]];
			if(item.quantity > 0)
			{
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Sets the card's item quantity to 1 rather than adding to it, then refreshes the layout.
	/// </summary>
	public void UpdateWildCards(Card c)
	{
		CardOperations card_op = new CardOperations();
		string card_face = c.getFace();
		int idx = card_op.IntForFace(card_face)-1;
		
		ItemVO item = AppModel.Instance.items_library[AppConfig.WILD_CARDS[idx]];
		item.quantity = 1;
		
		UpdatePositions();
	}
	
	public void UpdatePositions()
	{
		int idx = 0;
		for(int i=0; i<AppConfig.WILD_CARDS.Count; ++i)
		{
			ItemVO item = AppModel.Instance.items_library[AppConfig.WILD_CARDS[i]];
			GameObject go = _wild_cards[item.name];
			Vector3 pos = go.transform.localPosition;
			
			// idx counts only visible cards, so hidden ones leave no gap. Quantities 1, 0, 1 put
			// the two shown cards in slots 0 and 1.
			if(item.quantity > 0)
			{
				NGUITools.SetActive(go, true);
				
				if(_right_side)
				{
					pos.x = _right_x + _delta*idx;					
				}
				else
				{
					pos.x = _left_x + _delta*idx;
				}
				
				// Only x is changed; the card's current y and z are kept for the tween.
				TweenPosition tp = TweenPosition.Begin (go, 0.5f,  pos);
				
				++idx;
			}
			else
			{
				NGUITools.SetActive(go, false);
			}
		}
	}
	
	/// <summary>
	/// The payload is a map of the item name to 0, followed by false. This method does not call
	/// UpdatePositions, so the row keeps its layout until something else refreshes it.
	/// </summary>
	public void RemoveCardFromServer(ItemVO item)
	{
		if(_remote_manager == null)
		{
			_remote_manager = gameObject.GetComponent<RemoteManager>();
			_remote_manager.AddHeader("Content-Type", "application/x-amf");
			_remote_manager.AddHeader("Accept-Encoding", "gzip,deflate,sdch");
			_remote_manager.url = AppConfig.Instance.GATEWAY_URL;
		}
		
	 	Amf3Array items = new Amf3Array();
	 	Amf3Array item_ = new Amf3Array();
		item.quantity = 0;
		item_.AssociativeArray.Add(item.name, item.quantity);
		items.DenseArray.Add(item_);
		items.DenseArray.Add(false);
		
		AMFRequest req = new AMFRequest(AppConfig.Instance.STORE_SERVICE, AppConfig.Instance.REMOVE_ITEMS_METHOD, items);
		req.successHandler += OnRemoveSuccess;
		req.failHandler += OnFail;
		_remote_manager.Call(req);
	}
	
	/// <summary>
	/// Any hovered card opens the shared wild cards panel; the card argument is not used.
	/// </summary>
	private void CardClicked(Card c)
	{
		PopUpsControllerGame pupc_script 	= pop_ups_controller_go.GetComponent<PopUpsControllerGame>();
		pupc_script.ShowPanel("wild_cards");
	}
	
	private void CardClickedOLD(Card c)
	{
		if(!_locked)
		{
			ItemVO item = AppModel.Instance.items_library[_cardsItems[c]];
			GameEventArgs event_data = new GameEventArgs();
			event_data.selected_card = c;
			if(WildCardUsed != null)
			{
				WildCardUsed(event_data);
			}
			
			_locked = true;
			item.quantity = 0;
			UpdatePositions();
			
	        _locked = false;
			
			if(_remote_manager == null)
			{
				_remote_manager = gameObject.GetComponent<RemoteManager>();
				_remote_manager.AddHeader("Content-Type", "application/x-amf");
				_remote_manager.AddHeader("Accept-Encoding", "gzip,deflate,sdch");
				_remote_manager.url = AppConfig.Instance.GATEWAY_URL;
			}
			
		 	Amf3Array items = new Amf3Array();
		 	Amf3Array item_ = new Amf3Array();
			item.quantity = 0;
			item_.AssociativeArray.Add(item.name, item.quantity);
			items.DenseArray.Add(item_);
			items.DenseArray.Add(false);
			
			AMFRequest req = new AMFRequest(AppConfig.Instance.STORE_SERVICE, AppConfig.Instance.REMOVE_ITEMS_METHOD, items);
			req.successHandler += OnRemoveSuccess;
			req.failHandler += OnFail;
			_remote_manager.Call(req);
		}
	}
	
	/// <summary>
	/// Unlocks card use once the server confirms the removal.
	/// </summary>
	private void OnRemoveSuccess(object data)
	{
		_locked = false;
	}
	
	private void OnFail(object data)
	{
		AppConfig.Instance.popupsController.ShowPanel("connection_problem");
	}
}
