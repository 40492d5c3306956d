/*
 * Shows the player's wild cards in a scrolling carousel on top of a paused game. Start builds one
 * card for each AppConfig.WILD_CARDS entry, sets its position and size by its distance from the
 * centre, and wires the close and slide buttons. DressMe pauses the level timer. One frame later
 * it updates each card's dark state and click handler from the item quantities. Clicking an
 * available card passes it to Game.WildCardUsed, resumes the timer, sets the item's quantity to
 * zero, updates the HUD cubby and hides the panel. Closing the panel only resumes the timer and
 * hides it.
 */
using UnityEngine;
using System.Collections.Generic;

public class WildCardsPanel:MonoBehaviour {
	
	public GameObject game_go, hud_game_go;
	public GameObject close_btn_go, left_btn_go, right_btn_go;
	public GameObject card_cont_pf;
	
	public GameObject wild_cards_container;
	
	public event SendEvent WildCardUsed;
	
	/// <summary>
	/// _wild_cards maps item name to card container and drives DressMe. _items maps each Card back
	/// to its WILD_CARDS key, so a clicked card can find its ItemVO.
	/// </summary>
	private Dictionary<string, GameObject> _wild_cards;
	private Dictionary<Card, string> _items;
	
	private bool _locked;
	
	private Game game;
	
	private Carousel _carousel;
	
	/// <summary>
	/// Scale of the centre card. Cards get smaller in a straight line toward the edges, starting
	/// from this value.
	/// </summary>
	private float max_scale = 1.2f;
	
	
	private void Start() {
		ClickSender close_btn_cs = close_btn_go.GetComponent<ClickSender>();
		close_btn_cs.DoubleHitArea();
		close_btn_cs.MouseClick += CloseMe;
		
		ClickSender left_btn_cs = left_btn_go.GetComponent<ClickSender>();
		left_btn_cs.DoubleHitArea();
		left_btn_cs.MouseClick += SlideLeft;
		
		ClickSender right_btn_cs = right_btn_go.GetComponent<ClickSender>();
		right_btn_cs.DoubleHitArea();
		right_btn_cs.MouseClick += SlideRight;
		
		
		_wild_cards = new Dictionary<string, GameObject>();
		_items = new Dictionary<Card, string>();
		
		_carousel = this.wild_cards_container.GetComponent<Carousel>();
		_carousel.carousel_elements = new List<GameObject>();
		// Thirteen fixed x offsets, symmetric around 0, one for each carousel slot.
		_carousel.element_positions = new List<int>(new int[] {-425, -385, -335, -270, -190, -100, 0, 100, 190, 270, 335, 385, 425});
		
		_carousel.Init();
		
		for(int i = 0; i < AppConfig.WILD_CARDS.Count; i++){
			ItemVO iVo = AppModel.Instance.items_library[AppConfig.WILD_CARDS[i]];
			
			GameObject card_container = NGUITools.AddChild( wild_cards_container.gameObject, card_cont_pf );
			
			// Card i sits at slot i-6, so index 6 is centred at x=0. With w = card_width*1.2+5,
			// card 0 is at -6w and gets scale 1.2-1 = 0.2, card 3 at -3w gets 1.2-0.5 = 0.7, and
			// card 6 gets 1.2.
			float _x = (-6 + i) * (AppConfig.Instance.card_width*max_scale + 5);
			
			float max_x = 6 * (AppConfig.Instance.card_width*max_scale + 5);
			
			Vector3 _s = card_container.transform.localScale;
			_s.x = max_scale - Mathf.Abs(_x/max_x);
			_s.y = _s.x;
			
			card_container.transform.localPosition = new Vector3(_x, -AppConfig.Instance.card_height/2, -30);
			card_container.transform.localScale = _s;
			
			_wild_cards.Add(iVo.name, card_container);
			
			Card card = card_container.GetComponent<Card>();
			card.killed = false;
			card.AddCardFace(AppConfig.Instance.CardValue(i));
			card.WildMode(true);
			card.ApplyColor(3);
			card.ShowFace(true, false);
			
			// Cards with no quantity left are drawn dark. No click handler is attached here;
			// DressMe attaches it later.
			if(iVo.quantity > 0){
				card.BlackMe(false);
			}
			else{
				card.BlackMe(true);
			}
			
			_items.Add(card, AppConfig.WILD_CARDS[i]);
			
			_carousel.carousel_elements.Add(card_container);
			
			card.SetDepth( 5 );
		}
		
		_carousel.Init();
		
		StartCoroutine(InitPositions());
	}
	
	private System.Collections.IEnumerator InitPositions(){
		yield return new WaitForEndOfFrame();
		
		Vector3 _p = close_btn_go.transform.localPosition;
		// Screen.width/2 is integer division before scaling by pixelSize. The close button sits 40
		// dialog units in from the top-right corner.
		_p.x = Screen.width/2*AppConfig.Instance.pixelSize - 40*AppConfig.Instance.dialogsMulty;
		_p.y = Screen.height/2*AppConfig.Instance.pixelSize - 40*AppConfig.Instance.dialogsMulty;
		close_btn_go.transform.localPosition = _p;
		
		_p = close_btn_go.GetComponent<BoxCollider>().center;
		_p.z = -1;
		close_btn_go.GetComponent<BoxCollider>().center = _p;
		
		_p = left_btn_go.transform.localPosition;
		_p.x = -Screen.width/2*AppConfig.Instance.pixelSize + 40*AppConfig.Instance.dialogsMulty;
		_p.y = 0;
		left_btn_go.transform.localPosition = _p;
		// The arrow buttons are pinned to the left and right edges at vertical centre, and doubled
		// in size.
		left_btn_go.transform.localScale *= 2;
		
		_p = right_btn_go.transform.localPosition;
		_p.x = Screen.width/2*AppConfig.Instance.pixelSize - 40*AppConfig.Instance.dialogsMulty;
		_p.y = 0;
		right_btn_go.transform.localPosition = _p;
		right_btn_go.transform.localScale *= 2;
		
	}
	
	

	public void DressMe(){
		
		game = game_go.GetComponent<Game>();
		
		// The timer stays paused until a card is used or the panel is closed.
		game._level_time_cs.Pause();
		
		StartCoroutine(DressMeIE());
	}
	
	private System.Collections.IEnumerator DressMeIE(){
		yield return new WaitForEndOfFrame();
		
		// _wild_cards is created in Start, so calling DressMe before Start has run skips the
		// refresh.
		if(this._wild_cards != null){
			for(int i = 0; i < AppConfig.WILD_CARDS.Count; i++){
				ItemVO iVo = AppModel.Instance.items_library[AppConfig.WILD_CARDS[i]];
				
				Card card = this._wild_cards[iVo.name].GetComponent<Card>();
				
				if(iVo.quantity > 0){
					card.BlackMe(false);
					
					ClickSender click_sender = card.gameObject.GetComponent<ClickSender>();
					click_sender.click_sender_event.card = card;
					// Removing the handler before adding it stops repeated DressMe calls from
					// stacking duplicate CardClicked handlers on the same card.
					click_sender.MouseClick -= CardClicked;
					click_sender.MouseClick += CardClicked;
				}
				else{
					card.BlackMe(true);
				}
				
			}
		}
	}
	
	private void CardClicked(ClickSenderEvent cse) {
		Card cd = cse.card;
		
		ClickSender cs = cd.GetComponent<ClickSender>();
		// Detaching first means further clicks on this card do nothing until DressMe attaches the
		// handler again.
		cs.MouseClick -= CardClicked;
		
		game._pop_ups_controller_cs.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("match-card"));
		
		ItemVO iVo = AppModel.Instance.items_library[_items[cd]];
		
		Game _game_cs = game_go.GetComponent<Game>();
		_game_cs.WildCardUsed(cd);
		
		_game_cs._level_time_cs.Resume();
		
		// The quantity is set to 0, not decremented, so one use empties that wild card.
		iVo.quantity = 0;
		HUDGame hud_game_cs = hud_game_go.GetComponent<HUDGame>();
		hud_game_cs.wild_cards_cubby.UpdatePositions();
		hud_game_cs.wild_cards_cubby.RemoveCardFromServer(iVo);
		
		NGUITools.SetActive(gameObject, false);
		
	}
	
	/// <summary>
	/// Same flow as CardClicked, but without the sound, handler removal, timer resume or server
	/// update.
	/// </summary>
	private void CardClickedOLD(Card c) {
		ItemVO iVo = AppModel.Instance.items_library[_items[c]];
		
		Game _game_cs = game_go.GetComponent<Game>();
		_game_cs.WildCardUsed(c);
		
		iVo.quantity = 0;
		NGUITools.SetActive(gameObject, false);
		HUDGame hud_game_cs = hud_game_go.GetComponent<HUDGame>();
		hud_game_cs.wild_cards_cubby.UpdatePositions();
		
	}
	
	/// <summary>
	/// Closing without choosing a card only resumes the timer. Quantities and handlers stay as they
	/// are.
	/// </summary>
	private void CloseMe(ClickSenderEvent cse) {
		Game _game_cs = game_go.GetComponent<Game>();
		_game_cs._level_time_cs.Resume();
		
		NGUITools.SetActive(gameObject, false);
	}
	
	private void SlideLeft(ClickSenderEvent cse) {
		_carousel.AddScroll(-1);
	}
	
	private void SlideRight(ClickSenderEvent cse) {
		_carousel.AddScroll(1);
	}
	
	public delegate void SendEvent(GameEventArgs event_data);
	
}
