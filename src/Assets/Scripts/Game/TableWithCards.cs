/*
 * Builds a table of cards through a TableCardsContainer, plays the dealing animation, relays card
 * mouse-over events to subscribers, and applies the cures for wax, infected, sand, ice, wood and
 * cobweb cards. BuildMe or BuildMePuzzle must run first: they fill _tcc_cs after a short delay,
 * and nearly every other method reads it. ShowCardsAnimation pauses the level and schedules
 * OnAnimFinished, which starts WaitForTutorial, and WaitForTutorial unpauses the level. Each cure
 * spawns a prefab child with a tween. The tween's onFinished handler spawns the follow-up
 * animation object and destroys the first one, and the cards to cure travel between the two
 * objects in their fields.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


public class TableWithCards : MonoBehaviour 
{
	/// <summary>
	/// Signature shared by CardSelected and each card's MouseOver event, which SelectedCard
	/// forwards.
	/// </summary>
	public delegate void SendEvent(Card this_card);
	public event SendEvent CardSelected;

	public GameObject table_cards_container;
	public GameObject card_cont_pf;
	public GameObject cure_wax_anim_cont_pf;
	public GameObject cure_infected_cont_pf;
	public GameObject cure_infected_anim_cont_pf;
	public GameObject cure_sand_cont_pf;
	public GameObject cure_sand_anim_cont_pf;
	public GameObject cure_ice_cont_pf;
	public GameObject cure_ice_anim_cont_pf;
	public GameObject show_cards_anim_pf;
	public GameObject show_cards_pf;
	public GameObject cure_wood_pf;
	public GameObject i_b_controller_go;
	public GameObject hud_game;

	/// <summary>
	/// Base draw depth. BuildMe gives the container min_depth + 1 and BuildMePuzzle gives it
	/// min_depth unchanged, so SetDepth must be called before either build.
	/// </summary>
	public int min_depth = 0;
	/// <summary>
	/// Copied from the container's max_depth at the end of each build.
	/// </summary>
	public int max_depth;

	[HideInInspector]
	public TableCardsContainer _tcc_cs;

	/// <summary>
	/// Overwritten by each build with faces.Length and used as the card index bound in the build
	/// loops and in ShowCardsAnimation.
	/// </summary>
	private int _cards_quantity = 5;
	private List<CardProperties> _cards_properties;
	/// <summary>
	/// Reset to false by each build and set to true only in OnAnimFinished. ShowCardsAnimation
	/// skips the per-card animations when it is already true.
	/// </summary>
	private bool _start_animation_finished = false;
	
	/// <summary>
	/// Puzzle builds seed these from the container's cursed-card lists. Only the infected and ice
	/// counters are read back by logic here; the other getters read the container lists directly.
	/// </summary>
	private int _active_cobweb_cards_quantity = 0;
	private int _active_ice_cards_quantity = 0;
	private int _active_infected_cards_quantity = 0;
	private int _active_sand_cards_quantity = 0;
	private int _active_wax_cards_quantity = 0;

	private HUDGame _hud_game;
	[HideInInspector]
	public PopUpsControllerGame _pop_ups_controller;

	/// <summary>
	/// Horizontal position of the sand, ice and wood cure effects. In this class it is only ever
	/// set to 0, by BuildMePuzzleDel.
	/// </summary>
	private int _cure_center_x = 0;
	
	void Start()
	{
		StartCoroutine(InitSize());
		
	}

	private IEnumerator InitSize()
	{
		// Waits for the end of the frame so Screen reports final sizes. A 4:3 screen (1.33) is at
		// or below 1.4 and shrinks the table by 5%; 16:9 (1.78) leaves it unchanged.
		yield return new WaitForEndOfFrame();
		if ((float)Screen.width / Screen.height <= 1.4f)
		{
			gameObject.transform.localScale *= 0.95f;

		}
	}
	
	/// <summary>
	/// _tcc_cs is fetched right away here, unlike BuildMePuzzle, so code that runs during the 0.1 s
	/// delay already has a container.
	/// </summary>
	public void BuildMe(string[] faces)
	{
		_tcc_cs = table_cards_container.GetComponent<TableCardsContainer>();
		StartCoroutine(BuildMeDel(faces));
	}
	
	private IEnumerator BuildMeDel(string[] faces)
	{
		yield return new WaitForSeconds(0.1f);

		_start_animation_finished = false;
		
		_cards_quantity = faces.Length;
		
		// One layer above this table's base depth in this mode.
		_tcc_cs.min_depth = min_depth + 1;
		
		_tcc_cs.AddCardsBlitz(faces , card_cont_pf);
		
		// Assumes the container now holds one card per face at indexes 0 to faces.Length - 1. Each
		// card gets a back reference to this table and forwards its mouse-over through
		// SelectedCard.
		for (int i = 0 ; i < _cards_quantity ; i++)
		{
			Card temp_card = _tcc_cs.GetCard(i);
			temp_card.table = this;
			temp_card.MouseOver += SelectedCard;
		}
		
		HUDGame h_g = hud_game.GetComponent<HUDGame>();
		
		max_depth = _tcc_cs.max_depth;
		_hud_game = hud_game.GetComponent<HUDGame>();
		_pop_ups_controller = _hud_game.pop_ups_controller.GetComponent<PopUpsControllerGame>();

	}


	public void BuildMePuzzle(string[] faces , TaskInfo task_info , bool wild_cards_on)
	{
		StartCoroutine(BuildMePuzzleDel(faces , task_info , wild_cards_on));
	}
	
	private IEnumerator BuildMePuzzleDel(string[] faces , TaskInfo task_info , bool wild_cards_on)
	{
		// _tcc_cs stays unset, or keeps its previous value, until this 0.07 s delay ends.
		// MatchingCards checks for null for that reason.
		yield return new WaitForSeconds(0.07f);

		_start_animation_finished = false;

		_cure_center_x = 0;

		_cards_quantity = faces.Length;
		
		_tcc_cs = table_cards_container.GetComponent<TableCardsContainer>();
		_tcc_cs.min_depth = min_depth;
		_tcc_cs.task_info = task_info;
		// Builds from the level's card layout in LevelModel, and the container sorts the cards
		// into the cursed-card lists read just below.
		_tcc_cs.AddCards(LevelModel.Instance.level.cards, faces, card_cont_pf, wild_cards_on);
		
		for (int i = 0 ; i < _cards_quantity ; i++)
		{
			Card temp_card = _tcc_cs.GetCard(i);
			temp_card.table = this;
			temp_card.MouseOver += SelectedCard;
		}

		_hud_game = hud_game.GetComponent<HUDGame>();

		// The HUD receives each cursed-card count, wood included, so it can set up the matching
		// cure boosts.
		_hud_game.SetCures(_tcc_cs.cobweb_cards.Count,
			_tcc_cs.ice_cards.Count,
			_tcc_cs.infected_cards.Count,
			_tcc_cs.sand_cards.Count,
			_tcc_cs.wax_cards.Count,
			_tcc_cs.wood_cards.Count);

		_pop_ups_controller = _hud_game.pop_ups_controller.GetComponent<PopUpsControllerGame>();
		// Local counters start equal to the container's list sizes. CureIce tests
		// _active_ice_cards_quantity, and the infected getter returns its field.
		_active_cobweb_cards_quantity = _tcc_cs.cobweb_cards.Count;
		_active_ice_cards_quantity = _tcc_cs.ice_cards.Count;
		_active_infected_cards_quantity = _tcc_cs.infected_cards.Count;
		_active_sand_cards_quantity = _tcc_cs.sand_cards.Count;
		_active_wax_cards_quantity = _tcc_cs.wax_cards.Count;

		max_depth = _tcc_cs.max_depth;
	}
	
	public IEnumerator ShowCardsAnimation()
	{
		// The pause set here is lifted only at the end of WaitForTutorial, which starts from
		// OnAnimFinished.
		LevelModel.Instance.PauseLevel(true);
		yield return new WaitForSeconds(0.1f);
		float invoke_delay = AppConfig.Instance.Start_single_card_animation_duration;
		if (!_start_animation_finished)
		{
			// Spreads the card start times so the last card starts single-card-duration before the
			// table animation ends. Example: table duration 2.0, single 0.5, 6 cards gives a delay
			// of 0.25, and the cards start at 0, 0.25 and so on up to 1.25.
			float delay = (AppConfig.Instance.Start_table_animation_duration - AppConfig.Instance.Start_single_card_animation_duration) / _tcc_cs.CardsQuantity();

			int cards_quantity = _tcc_cs.CardsQuantity();

			for (int i = 0 ; i < _cards_quantity ; i ++)
			{
				// The last card gets true in StartAnimation and adds one delay step to the
				// OnAnimFinished timer. In the example above the timer becomes 0.5 + 0.25 = 0.75
				// s.
				if (i == _cards_quantity - 1)
				{
					_tcc_cs.GetCard(i).StartAnimation( delay*i, true);
					invoke_delay += delay;
				}
				else
				{
					_tcc_cs.GetCard(i).StartAnimation( delay*i, false);
					// The deal sound plays on every third card (0, 3, 6, ...), never the last one,
					// timed to that card's start.
					if (i%3 == 0)
					{
						Invoke("PlayDealSound", delay*i);
					}
					
				}
			}
		}
		// If the animation already finished, only the single-card duration is waited before
		// OnAnimFinished.
		Invoke("OnAnimFinished", invoke_delay);
	}
	
	void OnAnimFinished()
	{
		_start_animation_finished = true;
		// Blitz mode starts the blitz tutorial 3 s later. Other modes highlight matched cards at
		// once. Both paths then start the tutorial check and refresh the box highlights.
		if(LevelModel.Instance.level.mode == "blitz")
		{
			StartCoroutine(WaitForAllCards());
			
			if (CheckTimeLine())
			{
			}
		}else{
			_hud_game.game.HighlightMatchedCards();
		}
		StartCoroutine(WaitForTutorial());		// начинаем туториалы 
		_hud_game.game.CheckHightLights();		// хай лайты боксов
	}
	
	IEnumerator WaitForTutorial()
	{
		// Waits one second after the deal. Then each listed level number opens the tutorial panel
		// and starts its own tutorial coroutine. The first group gives the panel the HUD and the
		// second group gives it the game object.
		yield return new WaitForSeconds(1.0f);

		if(LevelModel.Instance.level.number == 7)
		{//puzzle
			NGUITools.SetActive(_hud_game._pop_ups_controller_cs.tutorialPanel.gameObject, true);
			_hud_game._pop_ups_controller_cs.tutorialPanel.hud = _hud_game;
			StartCoroutine(_pop_ups_controller.tutorialPanel.StartTutorial7());
		}
		
		if(LevelModel.Instance.level.number == 13)
		{//puzzle
			NGUITools.SetActive(_hud_game._pop_ups_controller_cs.tutorialPanel.gameObject, true);
			_hud_game._pop_ups_controller_cs.tutorialPanel.hud = _hud_game;
			StartCoroutine(_pop_ups_controller.tutorialPanel.StartTutorial15());
		}
		
		if(LevelModel.Instance.level.number == 15)
		{//puzzle
			NGUITools.SetActive(_hud_game._pop_ups_controller_cs.tutorialPanel.gameObject, true);
			_hud_game._pop_ups_controller_cs.tutorialPanel.hud = _hud_game;
			StartCoroutine(_pop_ups_controller.tutorialPanel.StartTutorial17());
		}
		
		if(LevelModel.Instance.level.number == 21)
		{//puzzle
			NGUITools.SetActive(_hud_game._pop_ups_controller_cs.tutorialPanel.gameObject, true);
			_hud_game._pop_ups_controller_cs.tutorialPanel.hud = _hud_game;
			StartCoroutine(_pop_ups_controller.tutorialPanel.StartTutorial22());
		}
		
		if(LevelModel.Instance.level.number == 46)
		{//puzzle
			NGUITools.SetActive(_hud_game._pop_ups_controller_cs.tutorialPanel.gameObject, true);
			_hud_game._pop_ups_controller_cs.tutorialPanel.hud = _hud_game;
			StartCoroutine(_pop_ups_controller.tutorialPanel.StartTutorial19());
		}
		
		if(LevelModel.Instance.level.number == 57)
		{//puzzle
			NGUITools.SetActive(_hud_game._pop_ups_controller_cs.tutorialPanel.gameObject, true);
			_hud_game._pop_ups_controller_cs.tutorialPanel.hud = _hud_game;
			StartCoroutine(_pop_ups_controller.tutorialPanel.StartTutorial28());
		}
		
		if(LevelModel.Instance.level.number == 20)
		{//puzzle
			NGUITools.SetActive(_hud_game._pop_ups_controller_cs.tutorialPanel.gameObject, true);
			_hud_game._pop_ups_controller_cs.tutorialPanel.hud = _hud_game;
			StartCoroutine(_pop_ups_controller.tutorialPanel.StartTutorial47());
		}
		
		if(LevelModel.Instance.level.number == 29)
		{//puzzle
			NGUITools.SetActive(_hud_game._pop_ups_controller_cs.tutorialPanel.gameObject, true);
			_hud_game._pop_ups_controller_cs.tutorialPanel.hud = _hud_game;
			StartCoroutine(_pop_ups_controller.tutorialPanel.StartTutorial58());
		}
		
		if(LevelModel.Instance.level.number == 79)
		{//puzzle
			NGUITools.SetActive(_hud_game._pop_ups_controller_cs.tutorialPanel.gameObject, true);
			_hud_game._pop_ups_controller_cs.tutorialPanel.hud = _hud_game;
			StartCoroutine(_pop_ups_controller.tutorialPanel.StartTutorial67());
		}
		
		if(LevelModel.Instance.level.number == 69)
		{//puzzle
			NGUITools.SetActive(_hud_game._pop_ups_controller_cs.tutorialPanel.gameObject, true);
			_hud_game._pop_ups_controller_cs.tutorialPanel.hud = _hud_game;
			StartCoroutine(_pop_ups_controller.tutorialPanel.StartTutorial262());
		}
		
		if(LevelModel.Instance.level.number == 14)
		{//cache 25
			NGUITools.SetActive(_hud_game._pop_ups_controller_cs.tutorialPanel.gameObject, true);
			_hud_game._pop_ups_controller_cs.tutorialPanel.game = _hud_game.game;
			StartCoroutine(_pop_ups_controller.tutorialPanel.StartTutorial14());
		}
		
		if(LevelModel.Instance.level.number == 40)
		{//cache 25
			NGUITools.SetActive(_hud_game._pop_ups_controller_cs.tutorialPanel.gameObject, true);
			_hud_game._pop_ups_controller_cs.tutorialPanel.game = _hud_game.game;
			StartCoroutine(_pop_ups_controller.tutorialPanel.StartTutorial40());
		}
		
		if(LevelModel.Instance.level.number == 50)
		{//cache 25
			NGUITools.SetActive(_hud_game._pop_ups_controller_cs.tutorialPanel.gameObject, true);
			_hud_game._pop_ups_controller_cs.tutorialPanel.game = _hud_game.game;
			StartCoroutine(_pop_ups_controller.tutorialPanel.StartTutorial50());
		}
		
		// Unpauses the level for every level, with or without a tutorial, 0.2 s after the check.
		// This undoes PauseLevel(true) from ShowCardsAnimation.
		yield return new WaitForSeconds(0.2f);

		LevelModel.Instance.is_paused = false;
		
	}

	IEnumerator WaitForAllCards()
	{
		yield return new WaitForSeconds(3.0f);
		_hud_game.game.Tut_Blitz();
	}

	/// <summary>
	/// Started by Invoke from ShowCardsAnimation. It stays silent when no audio source is set.
	/// </summary>
	void PlayDealSound()
	{
		if (_pop_ups_controller.Audio_Source != null)
		{
			_pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("deal-cards-one"));
		}
	}
	
	/// <summary>
	/// Forwards a card's mouse-over to CardSelected. The null check covers the case where no
	/// listener has subscribed.
	/// </summary>
	private void SelectedCard(Card selected_card)
	{
		if (CardSelected != null)
		{
			CardSelected(selected_card);
		}
	}

	public void UncoverNextCard(int card_id)
	{
		Card temp_card = _tcc_cs.GetCard(card_id);
		temp_card.UncoverCard();
	}

	public void AddCoveringCard(int card_id)
	{
		Card temp_card = _tcc_cs.GetCard(card_id);
		// Card.AddCoveringCard returns how many cards now cover this one. Any positive count turns
		// the face down.
		int covering_cards = temp_card.AddCoveringCard();
		if (covering_cards > 0)
		{
			temp_card.ShowFace(false , false);
		}
	}

	public void ReinitCard(GameObject cardgo)
	{

	}

	/// <summary>
	/// Turns the card object off for two end-of-frame waits, then on again, so its components go
	/// through disable and enable.
	/// </summary>
	private IEnumerator ReinitCardDo(GameObject cardgo)
	{
		NGUITools.SetActive(cardgo, false);
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		NGUITools.SetActive(cardgo, true);
	}

	public bool CheckGameOver()
	{
		return _tcc_cs.CheckGameOver();
	}

	//WAX
	public int GetWaxCardsCount()
	{
		Debug.Log("_tcc_cs.wax_cards.Count = " + _tcc_cs.wax_cards.Count);
		return _tcc_cs.wax_cards.Count;
	}

	public int CureWax()
	{
		// fresh_cards holds indexes into wax_cards, not card ids. result indexes into fresh_cards.
		// The local max_depth hides the field of the same name.
		List<int> fresh_cards = new List<int>();
		Card temp_card = null;
		Card clicked_card = null;

		int max_depth = -1;
		int result = -1;


		// Scans backwards and keeps the live card with the greatest depth. Ties go to the higher
		// list index because the test is strict. Example: wax_cards [4, 9, 2] with depths 3, 7, 7
		// yields card 2.
		for (int i = _tcc_cs.wax_cards.Count - 1 ; i >= 0 ; i--)
		{
			temp_card = _tcc_cs.GetCard(_tcc_cs.wax_cards[i]);
			if (!temp_card.killed)
			{
				fresh_cards.Add(i);
				if (temp_card.depth > max_depth)
				{
					max_depth = temp_card.depth;
					result = fresh_cards.Count - 1;
				}
			}
		}

		// Returns 0 without side effects when every wax card is already killed or the list is
		// empty.
		if (result == -1)
		{
			return 0;
		}

		temp_card = _tcc_cs.GetCard(_tcc_cs.wax_cards[fresh_cards[result]]);
		// Removes the chosen card from wax_cards now, so the count returned below already excludes
		// it while the cure animation is still flying.
		_tcc_cs.wax_cards.RemoveRange(fresh_cards[result] , 1);

		GameObject curing_go = NGUITools.AddChild(this.gameObject, cure_wax_anim_cont_pf);
		curing_go.transform.localScale *= 1.5f;
		WaxCureAnim curing = curing_go.GetComponent<WaxCureAnim>();
		curing.card_to_cure = temp_card;


		UISprite sprite = curing_go.GetComponent<WaxCureAnim>().anim.GetComponent<UISprite>();
		sprite.depth = _tcc_cs.max_depth;
		TweenPosition tween_pos = curing_go.GetComponent<TweenPosition>();
		if (tween_pos != null)
		{
			tween_pos.duration = 0.5f;
			tween_pos.method = UITweener.Method.EaseIn;
			// The effect drops from a fixed height above the card to a point offset down-left of
			// it over 0.5 s. OnFinishedCureWax then cures the card.
			tween_pos.from = new Vector3(temp_card.iks, 350f * AppConfig.Instance.dialogsMulty, -1f);
			tween_pos.to = new Vector3(temp_card.iks-100f*AppConfig.Instance.dialogsMulty, temp_card.igrek-100f*AppConfig.Instance.dialogsMulty, -1f);
			tween_pos.onFinished += OnFinishedCureWax;
			tween_pos.Reset();
			tween_pos.enabled = true;
		}
		else
		{
			OnFinishedCureWax(null);
		}

		// When the last wax card has been taken, every card leaves wax-cure mode.
		if (_tcc_cs.wax_cards.Count < 1)
		{
			for (int i = 0 ; i < _tcc_cs.CardsQuantity() ; i++)
			{
				_tcc_cs.GetCard(i).TurnWaxCure(false);
			}
		}



		return _tcc_cs.wax_cards.Count;
	}



	/// <summary>
	/// The card to cure comes from the WaxCureAnim on the tweened object. Any exception from the
	/// card's CureWax is reported through AppModel stats, so the counter update still runs.
	/// </summary>
	public virtual void OnFinishedCureWax(UITweener tween)
	{
		if (tween != null)
		{
			tween.onFinished -= OnFinishedCureWax;

			Card card_to_cure = tween.gameObject.GetComponent<WaxCureAnim>().card_to_cure;
			try
			{
				card_to_cure.CureWax();
				if (_pop_ups_controller.Audio_Source != null)
					{
						_pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("wax-cure"));
					}
					
			}
			catch (Exception ex)
			{
				AppModel.Instance.SendStats_error("TableWithCards", "[TableWithCards] [OnFinishedCureWax] c.CureWax() error [" + ex.Message + "]");
			}

			// Assigning through the property makes the HUD deactivate the wax boost once wax_cards
			// is empty.
			Active_wax_cards_quantity--;
		}
	}

	//INFECTED
	public int GetInfectedCardsCount()
	{
		Debug.Log("_tcc_cs.infected_cards.Count = " + _tcc_cs.infected_cards.Count);
		return _tcc_cs.infected_cards.Count;
	}

	public void CureAllInfected()
	{
		// Holds the live infected cards themselves, not indexes, for the single shared cure
		// animation.
		List<Card> fresh_cards = new List<Card>();
		Card temp_card = null;

		for (int i = _tcc_cs.infected_cards.Count - 1 ; i >= 0 ; i--)
		{
			temp_card = _tcc_cs.GetCard(_tcc_cs.infected_cards[i]);
			if (!temp_card.killed)
			{
				fresh_cards.Add(temp_card);
			}
		}

		// All infected entries are dropped at once, killed ones too. This makes the count checks
		// below always pass.
		_tcc_cs.infected_cards = new List<int>();


		GameObject curing_go = NGUITools.AddChild(this.gameObject, cure_infected_anim_cont_pf);
		curing_go.transform.localScale *= 2f;
		InfectedCureAnim cure_anim = curing_go.GetComponent<InfectedCureAnim>();
		cure_anim.infected_cards = fresh_cards;
		// Offsets the sprite by the negative of the table's own local position, so it is not
		// placed relative to the table's offset.
		cure_anim.sprite.transform.localPosition = new Vector3(-gameObject.transform.localPosition.x, -gameObject.transform.localPosition.y, -10f);
		cure_anim.sprite.depth = _tcc_cs.max_depth;

		// With the list now empty, the setter also deactivates the HUD's cure-all-infected boost.
		Active_infected_cards_quantity = 0;
		if (_tcc_cs.infected_cards.Count < 1)
		{
			for (int i = 0 ; i < _tcc_cs.CardsQuantity() ; i++)
			{
				_tcc_cs.GetCard(i).TurnInfectedCure(false);
			}
		}
	}

	public int CureInfected(Card clicked_card)
	{
		List< int > fresh_cards_indexes = new List< int >();
		Card temp_card = null;
		Card clicked_card_temp = null;

		// Indexes are gathered from the end, so index 0 is the last live entry in infected_cards.
		// Example: [3, 8, 5] with card 5 killed gives [1, 0], and card 8 is cured.
		for (int i = _tcc_cs.infected_cards.Count - 1 ; i >= 0 ; i --)
		{
			temp_card = _tcc_cs.GetCard(_tcc_cs.infected_cards[i]);
			if (!temp_card.killed)
			{
				fresh_cards_indexes.Add(i);
			}
		}

		temp_card = _tcc_cs.GetCard(_tcc_cs.infected_cards[fresh_cards_indexes[0]]);
		_tcc_cs.infected_cards.RemoveRange(fresh_cards_indexes[0] , 1);

		// With a clicked card, a projectile tweens from near that card to the target and
		// decrements the counter. Without one, the cure animation plays on the target at once and
		// the counter is zeroed.
		if (clicked_card != null)
		{
			GameObject curing_go = NGUITools.AddChild(this.gameObject, cure_infected_cont_pf);

			InfectedCure curing = curing_go.GetComponent<InfectedCure>();
			curing.card_to_cure = temp_card;

			UISprite sprite =  curing.infected_cure_pf.GetComponent<UISprite>();
			sprite.depth = _tcc_cs.max_depth;
			TweenPosition tween_pos = curing_go.GetComponent<TweenPosition>();
			if (tween_pos != null)
			{
				tween_pos.duration = 0.5f;
				tween_pos.method = UITweener.Method.EaseIn;
				tween_pos.from = new Vector3(clicked_card.iks - 35f*AppConfig.Instance.dialogsMulty, clicked_card.igrek + 50f*AppConfig.Instance.dialogsMulty, -10f);
				tween_pos.to = new Vector3(temp_card.iks - 20f*AppConfig.Instance.dialogsMulty, temp_card.igrek - 50f*AppConfig.Instance.dialogsMulty, -10f);
				tween_pos.onFinished += OnFinishedCureInfected;
				tween_pos.Reset();
				tween_pos.enabled = true;
			}
			else
			{
				OnFinishedCureInfected(null);
			}

			Active_infected_cards_quantity--;
		}
		else
		{
			CureInfectedCardAnim(temp_card);
			Active_infected_cards_quantity = 0;
		}

		if (_tcc_cs.infected_cards.Count < 1)
		{
			for (int i = 0 ; i < _tcc_cs.CardsQuantity() ; i++)
			{
				_tcc_cs.GetCard(i).TurnInfectedCure(false);
			}
		}



		// The count left after the removal above, and the value callers get back.
		return _tcc_cs.infected_cards.Count;
	}



	/// <summary>
	/// Replaces the finished projectile with the cure animation placed at an offset from the target
	/// card, then destroys the projectile.
	/// </summary>
	public virtual void OnFinishedCureInfected(UITweener tween)
	{
		if (tween != null)
		{
			tween.onFinished -= OnFinishedCureInfected;
			GameObject curing_go = NGUITools.AddChild(this.gameObject, cure_infected_anim_cont_pf);
			InfectedCureAnim cure_anim = curing_go.GetComponent<InfectedCureAnim>();
			cure_anim.card_to_cure = tween.gameObject.GetComponent<InfectedCure>().card_to_cure;

			cure_anim.sprite.transform.localPosition = new Vector3(cure_anim.card_to_cure.iks - 35f*AppConfig.Instance.dialogsMulty, cure_anim.card_to_cure.igrek - 50f*AppConfig.Instance.dialogsMulty , -10f);
			cure_anim.sprite.depth = _tcc_cs.max_depth;

			GameObject.Destroy(tween.gameObject);
		}
	}

	/// <summary>
	/// Plays the moss-cure sound and places the animation slightly left of and above the card,
	/// above every card's depth.
	/// </summary>
	public void CureInfectedCardAnim(Card c)
	{
			GameObject curing_go = NGUITools.AddChild(this.gameObject, cure_infected_anim_cont_pf);
			InfectedCureAnim cure_anim = curing_go.GetComponent<InfectedCureAnim>();
			cure_anim.card_to_cure = c;
			if (_pop_ups_controller.Audio_Source != null)
			{
				_pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("moss-cure"));
			}
			cure_anim.sprite.transform.localPosition = new Vector3(cure_anim.card_to_cure.iks - 20f*AppConfig.Instance.dialogsMulty, cure_anim.card_to_cure.igrek + 50f*AppConfig.Instance.dialogsMulty , -10f);
			cure_anim.sprite.depth = _tcc_cs.max_depth;
	}

	public int GetSandCardsCount()
	{
		return _tcc_cs.sand_cards.Count;
	}

	/// <summary>
	/// Every sand card is cured by a single effect at once. The clicked card is not used.
	/// </summary>
	public void CureSand(Card clicked_card)
	{
		GameObject curing_go = NGUITools.AddChild(this.gameObject, cure_sand_cont_pf);
		curing_go.transform.localPosition = new Vector3(_cure_center_x, -gameObject.transform.localPosition.y, -10f);
		SandCure curing = curing_go.GetComponent<SandCure>();

		for (int i = 0 ; i < _tcc_cs.sand_cards.Count ; i++)
		{
			curing.sand_cards.Add(_tcc_cs.GetCard(_tcc_cs.sand_cards[i]));
		}

		UISprite sprite = curing.sand_cure_pf.GetComponent<UISprite>();
		sprite.depth 	= _tcc_cs.max_depth;
		// Starts at 0.1 scale and grows to 2 over one second. The position tween has equal from
		// and to values, so it works only as a one-second timer that fires OnFinishedCureSand.
		curing_go.transform.localScale = new Vector3(0.1f , 0.1f , 1f);
		TweenScale tween_scale = TweenScale.Begin(curing_go , 1f , new Vector3(2f , 2f , 2f));
		TweenPosition tween_pos = curing_go.GetComponent<TweenPosition>();
		if (tween_pos != null)
		{
			tween_pos.duration = 1f;
			tween_pos.method = UITweener.Method.EaseIn;
			tween_pos.from = new Vector3(_cure_center_x, -gameObject.transform.localPosition.y, -10f);
			tween_pos.to = new Vector3(_cure_center_x, -gameObject.transform.localPosition.y, -10f);
			tween_pos.onFinished += OnFinishedCureSand;
			tween_pos.Reset();
			tween_pos.enabled = true;
		}
		else
		{
			OnFinishedCureSand(null);
		}

		if (_pop_ups_controller.Audio_Source)
		{
			_pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("sand-clear"));
		}

		// Sand-cure mode is turned off on every card, whatever the sand list holds.
		for (int i = 0 ; i < _tcc_cs.CardsQuantity() ; i++)
		{
			_tcc_cs.GetCard(i).TurnSandCure(false);
		}
	}

	/// <summary>
	/// Hands the collected sand cards to the follow-up animation at the same spot and scale 2, then
	/// destroys the first effect.
	/// </summary>
	public virtual void OnFinishedCureSand(UITweener tween)
	{
		if (tween != null)
		{
			tween.onFinished -= OnFinishedCureSand;
			GameObject curing_go = NGUITools.AddChild(this.gameObject, cure_sand_anim_cont_pf);
			curing_go.transform.localPosition = new Vector3(_cure_center_x, -gameObject.transform.localPosition.y, -10f);
			curing_go.transform.localScale = new Vector3(2f , 2f , 2f);
			SandCureAnim cure_anim = curing_go.GetComponent<SandCureAnim>();
			cure_anim.sand_cards = tween.gameObject.GetComponent<SandCure>().sand_cards;

			cure_anim.sprite.transform.localPosition = new Vector3(0 , 0 , 0);
			cure_anim.sprite.depth = _tcc_cs.max_depth;
			GameObject.Destroy(tween.gameObject);
		}
	}

	public int GetFrozenCardsCount()
	{
		return _tcc_cs.ice_cards.Count;
	}

	public int CureIce(Card clicked_card)
	{
		// Gated on the local counter, not on the list. After a final cure zeroes the counter,
		// later calls only return the list count.
		if (_active_ice_cards_quantity > 0)
		{
			GameObject curing_go = NGUITools.AddChild(this.gameObject, cure_ice_cont_pf);
			curing_go.transform.localPosition = new Vector3(_cure_center_x, -gameObject.transform.localPosition.y, -10f);
			IceCure curing = curing_go.GetComponent<IceCure>();
			// A null clicked card marks the final cure. The counter is zeroed, and ice-cure mode
			// is turned off on every card below.
			if (clicked_card == null)
			{
				curing.final_cure = true;
				_active_ice_cards_quantity = 0;
			}
			else
			{
				curing.final_cure = false;
			}

			for (int i = 0 ; i < _tcc_cs.ice_cards.Count ; i++)
			{
				curing.ice_cards.Add(_tcc_cs.GetCard(_tcc_cs.ice_cards[i]));
			}

			curing.ice_cure_pf.depth = _tcc_cs.max_depth;

			// The scale tween from 0.1 to 2 over one second is the timer that fires
			// OnFinishedCureIce.
			TweenScale tween_scale = curing_go.GetComponent<TweenScale>();
			if (tween_scale != null)
			{
				tween_scale.duration = 1f;
				tween_scale.method = UITweener.Method.EaseIn;
				tween_scale.from = new Vector3(0.1f , 0.1f , 1f);
				tween_scale.to = new Vector3(2f , 2f , 1f);
				tween_scale.onFinished += OnFinishedCureIce;
				tween_scale.Reset();
				tween_scale.enabled = true;
			}
			else
			{
				OnFinishedCureIce(null);
			}

			if (curing.final_cure)
			{
				for (int i = 0 ; i < _tcc_cs.CardsQuantity() ; i++)
				{
					_tcc_cs.GetCard(i).TurnIceCure(false);
				}
			}
		}
		// ice_cards is not changed here, so this is the count before the animations act.
		return _tcc_cs.ice_cards.Count;
	}

	/// <summary>
	/// Passes the final_cure flag and the ice card list to the follow-up animation, destroys the
	/// first effect, then plays the ice-break sound.
	/// </summary>
	public virtual void OnFinishedCureIce(UITweener tween)
	{
		if (tween != null)
		{
			tween.onFinished -= OnFinishedCureIce;
			GameObject curing_go = NGUITools.AddChild(this.gameObject, cure_ice_anim_cont_pf);
			curing_go.transform.localPosition = new Vector3(_cure_center_x, -gameObject.transform.localPosition.y, -10f);
			curing_go.transform.localScale = new Vector3(2f , 2f , 2f);
			IceCureAnim cure_anim = curing_go.GetComponent<IceCureAnim>();
			cure_anim.final_cure = tween.gameObject.GetComponent<IceCure>().final_cure;
			cure_anim.ice_cards = tween.gameObject.GetComponent<IceCure>().ice_cards;

			UISprite sprite = cure_anim.anim.GetComponent<UISprite>();
			sprite.transform.localPosition = new Vector3(0 , 0 , 0);
			sprite.depth = _tcc_cs.max_depth;

			GameObject.Destroy(tween.gameObject);
			if (_pop_ups_controller.Audio_Source != null)
			{
				_pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("icebreak"));
			}
		}
	}


	/// <summary>
	/// Each wood card takes the level's current wood piece count.
	/// </summary>
	public void CureWood()
	{
		for (int i = 0; i < _tcc_cs.wood_cards.Count; i++)
		{
			Card c_card = _tcc_cs.GetCard(_tcc_cs.wood_cards[i]);
			c_card.CureWood(LevelModel.Instance.actual_wood_pieces);
		}
	}

	/// <summary>
	/// Has a side effect: when no wood cards remain, the level's wood pieces are reset and wood is
	/// marked cured.
	/// </summary>
	public int GetWoodCardsCount()
	{
		if (_tcc_cs.wood_cards.Count < 1)
		{
			LevelModel.Instance.actual_wood_pieces = 0;
			LevelModel.Instance.wood_cured = true;
		}
		return _tcc_cs.wood_cards.Count;
		
	}

	/// <summary>
	/// One animation at twice the scale, every wood card cured with a value of 1.8, then the list
	/// is cleared and the level's wood state is reset like the empty case in GetWoodCardsCount.
	/// </summary>
	public void CureAllWood()
	{

		GameObject curing_go = NGUITools.AddChild(this.gameObject, cure_wood_pf);
		curing_go.transform.localPosition = new Vector3(_cure_center_x, -gameObject.transform.localPosition.y , -10f);
		curing_go.transform.localScale *= 2f;

		WoodCureAnim cure_anim = curing_go.GetComponent<WoodCureAnim>();
		UISprite sprite = cure_anim.anim.GetComponent<UISprite>();
		sprite.transform.localPosition = new Vector3(0 , 0 , 0);
		sprite.depth = _tcc_cs.max_depth;

		for (int i = 0; i < _tcc_cs.wood_cards.Count; i++)
		{
			Card c_card = _tcc_cs.GetCard(_tcc_cs.wood_cards[i]);
			c_card.CureAllWood(1.8f);
		}

		_tcc_cs.wood_cards = new List<int>();
		
		LevelModel.Instance.actual_wood_pieces = 0;
		LevelModel.Instance.wood_cured = true;
	}

	/// <summary>
	/// Pushes the level's current wood piece count to every wood card.
	/// </summary>
	public void AddWood()
	{
		for (int i = 0; i < _tcc_cs.wood_cards.Count; i++)
		{
			Card c_card = _tcc_cs.GetCard(_tcc_cs.wood_cards[i]);
			c_card.AddWood(LevelModel.Instance.actual_wood_pieces);
		}
	}

	//COBWEB
	public int GetCobwebCardsCount()
	{
		// Counts by asking each card, not from the container's cobweb_cards list.
		int result = 0;
		for (int i = 0 ; i < _tcc_cs.CardsQuantity() ; i ++)
		{
			if (_tcc_cs.GetCard(i).Cobweb())
			{
				result++;
			}
		}
		
		return result;
	}

	public void CureAllCobweb()
	{
		for (int i = 0 ; i < _tcc_cs.CardsQuantity() ; i ++)
		{
			_tcc_cs.GetCard(i).CureCobweb();
		}

		// Sets the field directly, not through the property, so the HUD boost is not deactivated
		// here.
		_active_cobweb_cards_quantity = 0;

	}

	public void ShuffleVisibleCards()
	{
		List<Card> cards = _tcc_cs.VisibleCards();
		List<MainCardProperties> mcp = new List<MainCardProperties>();
		Card card;
		int index;
		MainCardProperties properties;

		// Takes a snapshot of every visible card's main properties before any card changes, so
		// each set is dealt out exactly once.
		for (int i = 0 ; i < cards.Count ; i++)
		{
			mcp.Add(cards[i].GetMainProperties());
		}

		for (int i = 0 ; i < cards.Count ; i++)
		{
			card = cards[i];
			// The int overload of Random.Range excludes the maximum, so index stays within mcp.
			// Example: with a, b, c left, index 2 gives this card c and leaves a, b for the rest.
			index = Mathf.FloorToInt(UnityEngine.Random.Range(0 , mcp.Count ));
			properties = mcp[index];
			card.SetMainProperties(properties);
			mcp.RemoveAt(index);
		}
	}

	/// <summary>
	/// Turns up the face of every card that is not killed, covered or not.
	/// </summary>
	public void UncoverAllCards()
	{
		foreach (Card c in _tcc_cs.Cards())
		{
			if (!c.killed)
			{
				c.ShowFace(true , false);
			}
		}
	}

	public void UncoverXCards(int quantity , Vector3 start_position)
	{
		List<Card> hidden_cards = _tcc_cs.HiddenCards();
		int random_index;
		Card picked_card;

		// Clamps to the number of hidden cards. Asking for 5 with 3 hidden flies frames to those
		// 3.
		if (quantity > hidden_cards.Count)
		{
			quantity = hidden_cards.Count;
		}

		for (int i = 0 ; i < quantity ; i++)
		{
			// Picks without replacement. Each frame flies from start_position for 0.7 s to its
			// card, and needed_bool true tells ShowCardsAnimCompleted to show the face.
			random_index = Mathf.FloorToInt(UnityEngine.Random.Range(0 , hidden_cards.Count));
			picked_card = hidden_cards[random_index];
			GameObject frame = NGUITools.AddChild(this.gameObject , show_cards_pf);
			start_position.z = -10;
			frame.transform.localPosition = start_position;
			TweenContainer frame_tween = frame.GetComponent<TweenContainer>();
			frame_tween.needed_card = picked_card;
			frame_tween.needed_bool = true;
			TweenPosition.Begin(frame , 0.7f , picked_card.transform.localPosition).onFinished += MoveAnimCompleted;
			hidden_cards.RemoveAt(random_index);
		}
	}

	/// <summary>
	/// On arrival it spawns the reveal animation at the frame's spot, passes the card and the face
	/// direction in game_event_args, and destroys the frame.
	/// </summary>
	private void MoveAnimCompleted(UITweener ui_tween)
	{
		GameObject anim_cont_go = NGUITools.AddChild(this.gameObject , show_cards_anim_pf);
		Vector3 anim_pos = ui_tween.gameObject.transform.localPosition;
		anim_pos.z = -10f;
		anim_cont_go.transform.localPosition = anim_pos;
		AnimContainer anim_cont = anim_cont_go.GetComponent<AnimContainer>();
		anim_cont.game_event_args.selected_card = ui_tween.gameObject.GetComponent<TweenContainer>().needed_card;
		anim_cont.game_event_args.positive = ui_tween.gameObject.GetComponent<TweenContainer>().needed_bool;
		anim_cont.AnimCompleted += ShowCardsAnimCompleted;
		GameObject.Destroy(ui_tween.gameObject);
	}

	/// <summary>
	/// Turns the face up or down, depending on which of UncoverXCards or HideXCards sent the frame.
	/// </summary>
	private void ShowCardsAnimCompleted(GameEventArgs gea)
	{
		gea.selected_card.ShowFace(gea.positive , false);
	}

	public void HideXCards(int quantity , Vector3 start_position)
	{
		List<Card> visible_cards = _tcc_cs.VisibleCards();
		int random_index;
		Card picked_card;

		// Keeps only cards that are not activated and have at least one card over them. Removing
		// from the back keeps the remaining indexes valid.
		for (int i = visible_cards.Count - 1 ; i >= 0 ; i--)
		{
			picked_card = visible_cards[i];
			if (picked_card.activated || picked_card.Over_cards < 1)
			{
				visible_cards.RemoveAt(i);
			}
		}

		// There is no clamp. Once candidates run out, the extra iterations do nothing.
		for (int i = 0 ; i < quantity ; i++)
		{
			if (visible_cards.Count > 0)
			{
				random_index = Mathf.FloorToInt(UnityEngine.Random.Range(0 , visible_cards.Count));
				picked_card = visible_cards[random_index];
				GameObject frame = NGUITools.AddChild(this.gameObject , show_cards_pf);
				start_position.z = -10;
				frame.transform.localPosition = start_position;
				TweenContainer frame_tween = frame.GetComponent<TweenContainer>();
				frame_tween.needed_card = picked_card;
				frame_tween.needed_bool = false;
				TweenPosition.Begin(frame , 0.7f , picked_card.transform.localPosition).onFinished += MoveAnimCompleted;
				visible_cards.RemoveAt(random_index);
			}		
		}
	}

	/// <summary>
	/// Candidates are cards that are neither killed nor activated-off. Up to quantity of them are
	/// picked at random without repeats and each one falls. The array length equals the number
	/// struck, so 5 requested with 3 candidates returns 3.
	/// </summary>
	public Card[] StrikeCards(int quantity)
	{
		Card[] cards = _tcc_cs.Cards();
		Card temp_card;
		List<Card> active_cards = new List<Card>();

		for (int i = 0 ; i < cards.Length ; i++)
		{
			temp_card = cards[i];
			if (!temp_card.killed)
			{
				if (temp_card.activated)
				{
					active_cards.Add(temp_card);
				}
			}
		}

		int random_index , final_quantity;
		if (quantity > active_cards.Count)
		{
			final_quantity = active_cards.Count;
		}
		else
		{
			final_quantity = quantity;
		}

		Card[] result_list = new Card[final_quantity];

		for (int i = 0 ; i < final_quantity ; i++)
		{
			random_index = Mathf.FloorToInt(UnityEngine.Random.Range(0 , active_cards.Count));
			temp_card = active_cards[random_index];
			temp_card.FallDown(2.3f);
			result_list[i] = temp_card;
			active_cards.RemoveAt(random_index);
		}

		return result_list;
	}

	#region PUZZLE_RULES
	/// <summary>
	/// Works only in puzzle mode. Each activated visible card gets its highlight set to whether it
	/// matches, so cards that no longer match lose it.
	/// </summary>
	public void HighlightMatchingCards(string card_face)
	{
		
		if (LevelModel.Instance.level.mode == "puzzle")
		{
			
			List<Card> visible_cards = _tcc_cs.VisibleCards();
			
			{
				CardOperations temp_co = new CardOperations();
				for (int i = 0; i < visible_cards.Count; i++)
				{
					if (visible_cards[i].activated)
					{
						bool result = temp_co.CompareCards(card_face, visible_cards[i].getFace());
						visible_cards[i].TurnHighlight(result);

					}
				}
			}
		}
	}

	/// <summary>
	/// Shakes every activated visible card that matches the face and returns true if any did. It
	/// does not stop at the first match.
	/// </summary>
	public bool CheckMissedMove(string card_face)
	{
		bool result;
		bool result_final = false;


			
		
		CardOperations temp_co = new CardOperations();
		
		
		List<Card> visible_cards = _tcc_cs.VisibleCards();
		for (int i = 0 ; i < visible_cards.Count ; i ++)
		{
			if (visible_cards[i].activated)
			{
				result = temp_co.CompareCards(card_face, visible_cards[i].getFace());
				if (result)
				{
					visible_cards[i].ShakeMe();
					result_final = true;
				}
				
			}	
		}
		
		
		return result_final;
		
	}

	/// <summary>
	/// Returns true on the first pair of an open value and an activated visible card that match. An
	/// empty list returns false.
	/// </summary>
	public bool CheckMovePossibility(List<string> open_cards_values)
	{
		string card_face;
		bool result;

		CardOperations temp_co = new CardOperations();

		List<Card> visible_cards = _tcc_cs.VisibleCards();
		for (int i = 0 ; i < open_cards_values.Count ; i ++)
		{
			card_face = open_cards_values[i];
			for (int j = 0 ; j < visible_cards.Count ; j ++)
			{
				if (visible_cards[j].activated)
				{
					result = temp_co.CompareCards(card_face, visible_cards[j].getFace());
					if (result)
					{
						return true;
					}
				}	
			}
		}

		return false;
	}

	public int RemainingCards()
	{
		return _tcc_cs.RemainingCards();
	}

	#endregion

	public List <Card> MatchingCards(string card_face)
	{
		List<Card> matching_cards = new List<Card>();
		// Returns an empty list before any build has assigned the container.
		if (_tcc_cs == null)
		{
			return matching_cards;
		}
		List<Card> visible_cards = _tcc_cs.VisibleCards();
		CardOperations compareCards = new CardOperations();
		for (int i = 0 ; i < visible_cards.Count ; i ++)
		{
			if (visible_cards[i].activated)
			{
				bool result = compareCards.CompareCards(card_face , visible_cards[i].getFace());
				if (result)
				{
					matching_cards.Add(visible_cards[i]);
				}
			}
		}
		return matching_cards;
	}

	public bool Start_animation_finished
	{
		get
		{
			return _start_animation_finished;
		}
	}
	
	/// <summary>
	/// The getter reads the container's list size, not the field. The setter deactivates the cobweb
	/// boost whenever that list is empty, whatever value is assigned.
	/// </summary>
	public int Active_cobweb_cards_quantity
	{
		get
		{
			return _tcc_cs.cobweb_cards.Count;
		}

		set
		{
			_active_cobweb_cards_quantity = value;
			if (_tcc_cs.cobweb_cards.Count < 1)
			{
				_hud_game.DeactivateCure(AppConfig.BOOST_CURE_ALL_COBEWEB);
			}
		}
	}

	/// <summary>
	/// The getter reads the list size, while the setter writes the field that CureIce tests.
	/// </summary>
	public int Active_ice_cards_quantity
	{
		get
		{
			return _tcc_cs.ice_cards.Count;
		}
		set
		{
			_active_ice_cards_quantity = value;
		}
	}

	/// <summary>
	/// Unlike the other getters, this one returns the field. The setter deactivates the infected
	/// boost whenever infected_cards is empty.
	/// </summary>
	public int Active_infected_cards_quantity
	{
		get
		{
			return _active_infected_cards_quantity;
		}
		set
		{
			_active_infected_cards_quantity = value;
			if (_tcc_cs.infected_cards.Count < 1)
			{
				_hud_game.DeactivateCure(AppConfig.BOOST_CURE_ALL_INFECTED);
			}
		}
	}

	public int Active_sand_cards_quantity
	{
		get
		{
			return _tcc_cs.sand_cards.Count;
		}
		set
		{
			_active_sand_cards_quantity = value;
		}
	}

	/// <summary>
	/// Decremented after each wax cure lands. Once wax_cards is empty, the setter deactivates the
	/// wax boost.
	/// </summary>
	public int Active_wax_cards_quantity
	{
		get
		{
			return _tcc_cs.wax_cards.Count;
		}
		set
		{
			_active_wax_cards_quantity = value;
			if (_tcc_cs.wax_cards.Count < 1)
			{
				_hud_game.DeactivateCure(AppConfig.BOOST_CURE_ALL_WAX);
			}
		}
	}

	/// <summary>
	/// Only activated visible cards change viewfinder mode.
	/// </summary>
	public void ViewfindersMode(bool b)
	{
		List<Card> visible_cards = _tcc_cs.VisibleCards();
		for (int i = 0 ; i < visible_cards.Count ; i ++)
		{
			if (visible_cards[i].activated)
			{
				visible_cards[i].ViewfinderMode(b);
			}
		}
	}

	public void PointsAnim(Card c , double points)
	{
		
	}

	/// <summary>
	/// Turns key mode off on every card in the container's key_cards list.
	/// </summary>
	public void DisableKeyCards()
	{
		for (int i = 0 ; i < _tcc_cs.key_cards.Count ; i ++)
		{
			Card key_card = _tcc_cs.key_cards[i];
			key_card.KeyMode(false);
		}
	}

	public bool CheckTimeLine()
	{
		return (_tcc_cs.CheckTimeLine());
	}

	public void DeactivateCard(int card_id)
	{
		Card temp_card = _tcc_cs.GetCard(card_id);
		temp_card.Deactivate();
	}

	public void SetDepth(int my_depth)
	{
		min_depth = my_depth;
	}

	/// <summary>
	/// Returns every card that is neither killed nor activated-off, in container order.
	/// </summary>
	public List <Card> AddExplosivesHorizontal()
	{
		Card[] cards = _tcc_cs.Cards();
		Card temp_card;
		List<Card> active_cards = new List<Card>();

		for (int i = 0 ; i < cards.Length ; i++)
		{
			temp_card = cards[i];
			if (!temp_card.killed)
			{
				if (temp_card.activated)
				{
					active_cards.Add(temp_card);
				}
			}
		}
		List<Card> explosives = new List<Card> ();

		for (int i = 0; i < active_cards.Count; i++)
		{
			temp_card = active_cards[i];
			explosives.Add (temp_card);
		}
		return explosives;
	}

	public List <Card> AddExplosivesVertical()
	{
		return _tcc_cs.GetCardsLine (-1);
	}
}
