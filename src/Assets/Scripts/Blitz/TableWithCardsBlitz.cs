/*
 * Builds a row of blitz-mode cards through a TableCardsContainerBlitz component and answers
 * table-level questions for the game. BuildMe must run first. It creates the cards from the face
 * strings, forwards each card's MouseOver to the CardSelected event, and reads back the
 * container's resulting max_depth. ShowCardsAnimation then pauses the level and staggers the deal
 * animation. The other methods pass their checks and card lookups to the same container.
 */
using UnityEngine;
using System.Collections.Generic;
using AssemblyCSharp;

public class TableWithCardsBlitz : MonoBehaviour
{
	public GameObject       table_cards_container;
	public GameObject       card_cont_pf;
	public GameObject       hud_game;
	public int              min_depth;
	public int              max_depth;

	private TableCardsContainerBlitz    _tcc_cs;
	private int                         _cards_quantity = 5;
	private Card[]                      _cards;

	private List<CardProperties>        _cards_properties;

	private bool _start_animation_finished;

	public event SendEvent CardSelected;

	public delegate void SendEvent(Card this_card);

	public void BuildMe(string[] faces)
	{
		this._start_animation_finished = false;

		this._cards_quantity = faces.Length;

		this._tcc_cs = table_cards_container.GetComponent<TableCardsContainerBlitz>();
		// The container's min_depth is set before AddCards runs, so the new cards are placed one
		// above this table's own depth.
		this._tcc_cs.min_depth = this.min_depth+1;
		this._tcc_cs.AddCards(faces, this.card_cont_pf);

		for (int i=0; i<this._cards_quantity; i++)
		{
			Card card = this._tcc_cs.GetCard(i);
			card.MouseOver += this.SelectedCard;
		}

		HUDGameBlitz hud_blitz = this.hud_game.GetComponent<HUDGameBlitz>();
		// Read back only after AddCards, once the container knows how deep its cards go.
		this.max_depth = this._tcc_cs.max_depth;
	}

	public void ShowCardsAnimation()
	{
		LevelModel.Instance.PauseLevel(true);

		if (!this._start_animation_finished)
		{
			// Delay between card starts. For example, a table duration of 2.0, a single-card
			// duration of 0.5 and 5 cards give 0.3, so the cards start at 0, 0.3, 0.6, 0.9 and 1.2
			// s.
			float time = (AppConfig.Instance.Start_table_animation_duration - AppConfig.Instance.Start_single_card_animation_duration)/this._tcc_cs.CardsQuantity();

			int cards_quantity = this._tcc_cs.CardsQuantity();

			for (int i=0; i<this._cards_quantity; i++)
			{
				// Only the last card is started with true, which marks the end of the sequence.
				if (i==this._cards_quantity-1)
				{
					this._tcc_cs.GetCard(i).StartAnimation(time*i, true);
				}
				else
				{
					this._tcc_cs.GetCard(i).StartAnimation(time*i, false);	
				}
			}
		}

		// Set once the animations have been started, so later calls only pause the level and do
		// not replay the deal.
		this._start_animation_finished = true;

	}

	// when player clicks a card
	void SelectedCard(Card selected_card)
	{
		
		if (this.CardSelected != null)
		{
			this.CardSelected(selected_card);
		}
	}

	public void UncoverNextCard(int card_id)
	{
		Card card = this._tcc_cs.GetCard(card_id);
		card.UncoverCard();
	}

	public bool CheckGameOver()
	{
		return this._tcc_cs.CheckGameOver();
	}

	public bool CheckMissedMove(string card_face)
	{
		return false;
	}

	/// <summary>
	/// Returns true as soon as any open value matches any activated visible card under
	/// CardOperations.CompareCards. An empty list of open values gives false.
	/// </summary>
	public bool CheckMovePossibility(List<string> open_cards_values)
	{
		CardOperations card_op = new CardOperations();

		List<Card> cards = this._tcc_cs.VisibleCards();
		
		for (int i=0; i<open_cards_values.Count; i++)
		{
			string open_card = open_cards_values[i];

			for (int j=0; j<cards.Count; j++)
			{
				if (cards[j].activated)
				{
					bool status = card_op.CompareCards(open_card, cards[j].getFace());
					
					if (status)
					{
						return true;
					}
				}
			}
		}
		
		return false;
	}

	/// <summary>
	/// Gathers every card that is activated and not killed and returns them in a new list. If no
	/// card qualifies, the list is empty.
	/// </summary>
	public List<Card> AddExplosivesHorizontal()
	{
		Card[] current_cards =this._tcc_cs.Cards();
		Card card;

		List<Card> card_list = new List<Card>();

		for (int i=0; i<current_cards.Length; i++)
		{
			card = current_cards[i];
			if (!card.killed && card.activated)
			{
				card_list.Add(card);
			}
		}

		List<Card> temp_cards = new List<Card>();
		for (int i=0; i<card_list.Count; i++)
		{
			card = card_list[i];
			temp_cards.Add(card);
		}

		return temp_cards;
	}

	public List<Card> AddExplosivesVertical()
	{
		return this._tcc_cs.GetCardsLine(-1);
	}

	/// <summary>
	/// Turns key mode off on every card the container lists as a key card.
	/// </summary>
	public void DisableKeyCards()
	{

		for (int i=0; i<this._tcc_cs.key_cards.Count; i++)
		{
			Card card = this._tcc_cs.key_cards[i];
			card.KeyMode(false);
		}
	}

	public bool CheckTimeLine()
	{
		return this._tcc_cs.CheckTimeLine();
	}

	public int RemainingCards()
	{
		return this._tcc_cs.RemainingCards();
	}

	public bool Start_animation_finished
	{
		get {return this._start_animation_finished;}
	}

	public void SetDepth(int my_depth)
	{
		this.min_depth = my_depth;
	}

	public void PointsAnim(Card c, double points)
	{
	}
}
