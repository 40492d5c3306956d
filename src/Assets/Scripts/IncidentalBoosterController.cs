/*
 * Runs the in-level incidental booster. After a set number of counted moves it may mark one
 * eligible table card and show a timed icon over it. CalculateOccurrence rolls whether the next
 * trigger is none (0), positive (1) or negative (2) and which of two booster kinds applies.
 * IncreaseCounter counts moves and, at the threshold, picks the card and icon. Update drains the
 * timer while a booster is active. ExecuteBonus raises IBAction only for a positive roll, and
 * BonusFinished, called when the timer runs out, only for a negative roll. Both then call Init to
 * reset and reroll.
 */
using UnityEngine;
using System.Collections.Generic;

public class IncidentalBoosterController : MonoBehaviour{
	
	public delegate void SendGameEvent(GameEventArgs gea);
	public event SendGameEvent IBAction;
	public GameObject table_cards_container_go;
	public PopUpsControllerGame pop_ups_controller_cs;
	
	public GameObject ib_negative_hide_go;
	public GameObject ib_negative_remove_go;
	public GameObject ib_positive_add_go;
	public GameObject ib_positive_show_go;
	
	public UIPanel ib_negative_hide_p;
	public UIPanel ib_negative_remove_p;
	public UIPanel ib_positive_add_p;
	public UIPanel ib_positive_show_p;
	
	private float _timer;
	/// <summary>
	/// 1 or 2, selecting between the two boosters of the rolled kind.
	/// </summary>
	private int _type_of_booster;
	/// <summary>
	/// 0 means nothing is shown at the threshold, 1 a positive booster and 2 a negative one.
	/// </summary>
	private int _occurance;
	private bool _ib_activated;
	private int _counter;
	private Card _i_b_card;
	private IBIcon _active_ib_icon;
	private UISprite _ring_sprite;
	private bool _pause;
	
	public Card I_b_card {
		get { return this._i_b_card; }
	}
	
	public bool Pause{
		set { this._pause = value; }
	}
	
	// Use this for initialization
	
	void Awake () {
		// Init runs from both Awake and Start, so panels are hidden and the occurrence is rolled
		// twice before play begins.
		_pause = false;
		Init();
	}
	
	void Start () {
		Init();
	}
	
	// Update is called once per frame
	void Update () {	
		
		if(_ib_activated && !_pause)
		{			
			//display time
			_timer -= Time.deltaTime;
			// The ring empties as the timer drains: with a 10-second booster time and 4 seconds
			// left the fill is 0.4.
			_ring_sprite.fillAmount = _timer/LevelModel.Instance.level.i_b_time;
			
			if(_timer < 0.0f)
			{
				BonusFinished();
			}
		}
	}
	
	public void Init(){
		// The panels are looked up from their objects only when the first panel reference is
		// unassigned.
		if(ib_negative_hide_p == null)
		{
			ib_negative_hide_p = ib_negative_hide_go.GetComponent<UIPanel>();
			ib_negative_remove_p = ib_negative_remove_go.GetComponent<UIPanel>();
			ib_positive_add_p = ib_positive_add_go.GetComponent<UIPanel>();
			ib_positive_show_p = ib_positive_show_go.GetComponent<UIPanel>();
		}	
		
		ib_negative_hide_p.enabled = false;
		ib_negative_remove_p.enabled = false;
		ib_positive_add_p.enabled = false;
		ib_positive_show_p.enabled = false;
		
		_timer = LevelModel.Instance.level.i_b_time;
		_ib_activated = false;
		_counter = 0;
		_active_ib_icon = null;
		_ring_sprite = null;
		
		// The previously marked card is taken out of booster mode before the reference is dropped.
		if(_i_b_card != null)
		{
			_i_b_card._ib_mode = false;
			_i_b_card = null;
		}
		this.CalculateOccurrence();
	}
	
	public Card IncreaseCounter(){
		
		if(!_ib_activated)
		{
			_counter++;
		}
		
		// Only an exact match with the level's move count triggers.
		if(_counter == LevelModel.Instance.level.i_b_moves)
		{
			if(_occurance != 0)
			{
				TableCardsContainer _t_c_c_cs = table_cards_container_go.GetComponent<TableCardsContainer>();
				List<Card> _activated_table_cards = _t_c_c_cs.ActivatedCards();
				
				List<Card> _black_cards = new List<Card>();
				
				for(int i = 0; i < _activated_table_cards.Count; i++)
				{
					// Cobweb and wild cards cannot carry the booster.
					if(!_activated_table_cards[i].Cobweb() && !_activated_table_cards[i].Wild())
					{
						_black_cards.Add(_activated_table_cards[i]);
					}
				}
				
				if(_black_cards.Count > 0)
				{
					// Random.Range with int arguments excludes the maximum, giving an index from 0
					// to Count-1.
					int _choosen_card = Mathf.FloorToInt(Random.Range(0,_black_cards.Count));
					_i_b_card = _black_cards[_choosen_card];
					_i_b_card._ib_mode = true;
					
					if(_occurance == 1)
					{
						if(_type_of_booster == 1)
						{
							_active_ib_icon = ib_positive_add_go.GetComponent<IBIcon>();
						}
						else
						{
							_active_ib_icon = ib_positive_show_go.GetComponent<IBIcon>();
						}
						
						if(pop_ups_controller_cs.Audio_Source != null)
						{
							pop_ups_controller_cs.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("event_appear_posotive_01"));
						}
					}
					else
					{
						if(_type_of_booster == 1)
						{
							_active_ib_icon = ib_negative_remove_go.GetComponent<IBIcon>();
						}
						else
						{
							_active_ib_icon = ib_negative_hide_go.GetComponent<IBIcon>();
						}
						
						if(pop_ups_controller_cs.Audio_Source != null)
						{
							pop_ups_controller_cs.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("event_appear_negative_01"));
						}
					}
					
					UIPanel _panel = _active_ib_icon.gameObject.GetComponent<UIPanel>();
					_panel.enabled = true;
					
					Vector3 pos = _i_b_card.transform.localPosition;
					pos.z = -1.0f;
					_active_ib_icon.transform.localPosition = pos;

					_ring_sprite = _active_ib_icon.ring;
					_ib_activated = true;
				}
				else
				{
					// With no eligible card nothing is marked; the occurrence is rerolled and the
					// counter still resets below.
					CalculateOccurrence(); //reckalculate
				}
			}
			else
			{
				CalculateOccurrence(); //reckalculate;
			}
			// The counter restarts after every threshold hit, whatever the outcome.
			_counter = 0;
		}
		
		// Returns the marked card, or null while none is marked.
		return _i_b_card;
	}
	
	private void CalculateOccurrence(){
		// Each slot draws a random value up to its level percentage, and a slot wins only when
		// strictly greater than the others. Ties fall to slot 2 or to none: rolls 20, 20, 5 give
		// 2, and rolls 20, 10, 20 give 0.
		int _cr_1 = Mathf.FloorToInt(Random.Range(0,LevelModel.Instance.level.i_b_percent[0]));
		int _cr_2 = Mathf.FloorToInt(Random.Range(0,LevelModel.Instance.level.i_b_percent[1]));
		int _cr_3 = Mathf.FloorToInt(Random.Range(0,LevelModel.Instance.level.i_b_percent[2]));
		
		_occurance = 0;
		
		if(_cr_1 > _cr_2)
		{
			if(_cr_1 > _cr_3)
			{
				_occurance = 1;
			}
		}
		else
		{
			if(_cr_2 > _cr_3)
			{
				_occurance = 2;
			}
		}
		
		// Floats from 1 to below 2.99 floor to 1 or 2 with roughly equal chance.
		_type_of_booster = Mathf.FloorToInt(Random.Range(1,2.99f));
	}
	
	public void ExecuteBonus(){
		
		if(_occurance == 1)
		{
			if(IBAction != null)
			{
				GameEventArgs _gea = new GameEventArgs();
				if(_type_of_booster == 1)
				{
					_gea.type = AppConfig.BOOST_EXTRA_CARDS;
				}
				else
				{
					_gea.type = AppConfig.BOOST_GOBLIN;
				}
				
				IBAction(_gea);
			}
		}
		// Resets and rerolls even when no listener is attached.
		this.Init();
	}
	
	private void BonusFinished(){
		
		if(_occurance == 2)
		{
			if(IBAction != null)
			{
				GameEventArgs _gea = new GameEventArgs();
				if(_type_of_booster == 1)
				{
					_gea.type = AppConfig.BOOST_TAKE_AWAY_CARDS;
				}
				else
				{
					_gea.type = AppConfig.BOOST_ANTI_GOBLIN;
				}
				
				IBAction(_gea);
			}
		}
		this.Init();
	}
}
