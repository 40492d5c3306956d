using UnityEngine;
using System.Collections.Generic;

// The draw pile and the open-card slots of a level (the deck prefab's script; Game builds it with buildMe).
// The pile lies face down at the deck's origin, its top is the last of _cards; a click on it deals the top card
// face up onto the open slot (in blitz one card onto each opened slot). Each open slot is a stack whose top card
// is the open card the table cards are matched against (CardOperations.CompareCards).
// Puzzle: one open slot (slot_1), the joker container (one joker to start), the save-card slot (a booster).
// Blitz: three open slots, slot_1 open, slot_2 and slot_3 locked until OpenSlot (key cards, a booster); jokers
// come in the pile (ExtraCards) or onto the open slot (StartWithJoker), there is no joker container.
// Moves_history: one entry a move that changed the open slot, newest last, read back by UndoMove:
//   "deck 1", "deck 1 2 3"  cards dealt from the pile onto those slots (numbered from 1)
//   "table", "table 2"      a matched table card laid on slot 1, or on that slot (Game adds "table" before
//                           AddAndMoveCardToSlot, which adds the slot when it is not slot 1)
//   "double 1", "double"    a copy of the open card laid on it (a cobweb card's first hit), or nothing to copy
//   "joker"                 a joker from the joker container laid on slot 1
//   "wild"                  a wild card from the player's collection laid on slot 1
//   "slot"                  the saved card laid back on slot 1 from the save slot (AddHistoryDeck)
public class Deck : MonoBehaviour
{
	public delegate void SendNextCard(NextCardEventArgs ev_data);
	public delegate void SendInfo();
	public delegate void SendEvent(GameEventArgs event_data);

	// a card dealt from the pile (reset_series: a player's deal, which ends the streak)
	public event SendNextCard NextCardEv;
	// the open card replaced by a joker or a wild card
	public event SendNextCard OpenCardReplaced;
	// the pile is empty (its last card dealt or taken, or a click on the empty pile)
	public event SendInfo DeckFinished;
	// a wild card given back to the player (its use undone)
	public event SendEvent WildCardCollected;

	public GameObject card_cont_pf;
	public GameObject slot_1, slot_2, slot_3;
	public GameObject save_slot;
	public GameObject joker_container;
	public GameObject deck_counter_go;
	public UILabel _deck_counter_txt;

	[HideInInspector]
	public PopUpsControllerGame pop_ups_controller_game;
	[HideInInspector]
	public TaskInfo task_info;
	[HideInInspector]
	public JokerContainer _joker_container_cs;
	[HideInInspector]
	public List<Card> _cards = new List<Card>();
	[HideInInspector]
	public bool joker_used;

	public int min_depth;
	public int max_depth;

	/// <summary>
	/// Seconds a card takes to fly to its place; cards taken from the pile fly twice as long.
	/// </summary>
	private const float DEAL_TIME = 0.25f;
	private const int DEPTH_STEP = 5;
	/// <summary>
	/// Depth room kept above the level's own cards for cards added later (see max_depth in
	/// buildMe).
	/// </summary>
	private const int PILE_RESERVE = 10;

	private string _mode = "puzzle";
	private List<GameObject> _slot_objects = new List<GameObject>();
	private List<List<Card>> _slots = new List<List<Card>>();
	private int _opened_slots = 0;
	private List<string> _moves_history = new List<string>();
	private HashSet<Card> _flying = new HashSet<Card>();
	private DeckSlot _slot_cs;
	private bool _jokers_on;
	private bool _highlight;
	private CardOperations _card_operations = new CardOperations();

	public List<string> Moves_history
	{
		get { return _moves_history; }
	}

	public DeckSlot Slot_cs
	{
		get
		{
			if(_slot_cs == null && save_slot != null)
			{
				_slot_cs = save_slot.GetComponent<DeckSlot>();
			}
			return _slot_cs;
		}
	}

	// index of the pile's top card in _cards, -1 when the pile is empty
	public int _selected_card_id
	{
		get { return _cards.Count - 1; }
	}

	public void buildMe(string[] faces, string mode)
	{
		_mode = mode;
		_moves_history = new List<string>();
		_flying = new HashSet<Card>();
		_cards = new List<Card>();
		joker_used = false;
		_highlight = false;

		_slot_objects = new List<GameObject>();
		_slot_objects.Add(slot_1);
		if(_mode == "blitz")
		{
			_slot_objects.Add(slot_2);
			_slot_objects.Add(slot_3);
		}
		else
		{
			NGUITools.SetActive(slot_2, false);
			NGUITools.SetActive(slot_3, false);
		}
		_slots = new List<List<Card>>();
		for(int i = 0; i < _slot_objects.Count; i++)
		{
			_slots.Add(new List<Card>());
		}
		// Only slot 1 starts open; blitz opens the others with OpenSlot.
		_opened_slots = 1;

		// Example: min_depth 0 and 30 faces give max_depth (8 + 40) * 5 = 240, above a pile of up
		// to 40 cards.
		max_depth = PileDepth(faces.Length + PILE_RESERVE);

		// faces[0] is dealt first
		for(int i = faces.Length - 1; i >= 0; i--)
		{
			// Example: faces {A, B, C} give _cards {C, B, A}, so A is the top and is dealt first.
			Card c = CreateCard(faces[i], -1, Vector3.zero);
			c.ShowFace(false, true);
			_cards.Add(c);
		}

		if(Slot_cs != null)
		{
			// The save slot starts empty on every build and calls back into this deck.
			Slot_cs.deck = this;
			Slot_cs.card = null;
		}
		NGUITools.SetActive(save_slot, false);

		// Jokers come from the container only in puzzle, and only when the prefab has one.
		_jokers_on = _mode != "blitz" && joker_container != null;
		if(joker_container != null)
		{
			_joker_container_cs = joker_container.GetComponent<JokerContainer>();
		}
		if(_jokers_on)
		{
			_joker_container_cs.popUpsController = pop_ups_controller_game;
			_joker_container_cs.SetDepth(JokerDepth());
			_joker_container_cs.InitMe();
			// Removed before added, so a second buildMe does not subscribe twice and lay two
			// jokers for one click.
			_joker_container_cs.JokerSelected -= JokerSelected;
			_joker_container_cs.JokerSelected += JokerSelected;
		}
		else
		{
			NGUITools.SetActive(joker_container, false);
		}

		// the first open card
		if(_cards.Count > 0)
		{
			// Not recorded in Moves_history and no NextCardEv, so undo never takes this first open
			// card back.
			DealTo(0);
		}
		UpdatePile();
	}

	#region dealing
	private void OnClick()
	{
		DealClicked();
	}

	private void CardClicked(Card c)
	{
		// Every card forwards its clicks here (CreateCard); a click on any pile card deals, a
		// click on an open card does nothing.
		if(_cards.Contains(c))
		{
			DealClicked();
		}
		else if(Slot_cs != null && c == Slot_cs.card)
		{
			Slot_cs.Clicked();
		}
	}

	// the player deals: the pile's top card onto each opened slot
	private void DealClicked()
	{
		if(LevelModel.Instance.is_paused)
		{
			return;
		}
		// A click on the empty pile raises DeckFinished again, every time.
		if(_cards.Count < 1)
		{
			RaiseDeckFinished();
			return;
		}

		// Read before dealing, for prev_card_value.
		string prev_value = OpenValue(0);
		string entry = "deck";
		// Stops when the pile runs out: with three opened slots and two cards left the entry is
		// "deck 1 2".
		for(int slot = 0; slot < _opened_slots && _cards.Count > 0; slot++)
		{
			DealTo(slot);
			entry += " " + (slot + 1);
		}
		_moves_history.Add(entry);
		UpdatePile();
		PlaySound("deal-cards-one");

		NextCardEventArgs ev_data = new NextCardEventArgs();
		ev_data.card_value = OpenValue(0);
		ev_data.cards_values = OpenCardsValues();
		ev_data.prev_card_value = prev_value;
		ev_data.check_missed_move = true;
		ev_data.reset_series = true;
		if(NextCardEv != null)
		{
			NextCardEv(ev_data);
		}

		// Raised after NextCardEv, so the last dealt card is reported before the end.
		if(_cards.Count < 1)
		{
			RaiseDeckFinished();
		}
	}

	// a card dealt without a move of the player (the open slot emptied into the save slot)
	public void ForceNextCard()
	{
		if(_cards.Count < 1)
		{
			return;
		}
		// Leaves no history entry and raises no NextCardEv.
		DealTo(0);
		UpdatePile();
		PlaySound("deal-cards-one");
		if(_cards.Count < 1)
		{
			RaiseDeckFinished();
		}
	}

	// a cobweb card's first hit: the open card doubled, so the freed card can be played on it next
	public void NextCardDouble()
	{
		List<Card> stack = _slots.Count > 0 ? _slots[0] : null;
		if(stack == null || stack.Count < 1)
		{
			// Recorded even with nothing to copy, so each such move still has one entry for
			// UndoMove to pop.
			_moves_history.Add("double");
			return;
		}
		Card open_card = stack[stack.Count - 1];
		// The copy starts one card height above slot 1 and flies down onto it.
		Card copy = CreateCard(open_card.getFace(), open_card.getColor(), SlotPosition(0) + Above());
		copy.ShowFace(true, true);
		LayOnSlot(0, copy, FlyDepth());
		_moves_history.Add("double 1");
		UpdatePile();
	}

	// a wild card of the player's collection becomes the open card
	public void NextCardWild(Card c)
	{
		if(_slots.Count < 1)
		{
			return;
		}
		// Color -1: no tint is applied to the wild card.
		Card wild_card = CreateCard(c.getFace(), -1, SlotPosition(0) + Above());
		wild_card.WildMode(true);
		wild_card.ShowFace(true, true);
		LayOnSlot(0, wild_card, FlyDepth());
		_moves_history.Add("wild");
		UpdatePile();
		RaiseOpenCardReplaced();
	}

	// blitz: the next locked slot opens and gets a card from the pile
	public void OpenSlot()
	{
		// In puzzle only slot 1 exists, so this always returns there.
		if(_opened_slots >= _slot_objects.Count)
		{
			return;
		}
		// The slot opens even with an empty pile; it then stays empty with the open value "". No
		// history entry, so undo never closes it.
		int slot = _opened_slots;
		_opened_slots++;
		if(_cards.Count > 0)
		{
			DealTo(slot);
			UpdatePile();
			PlaySound("deal-cards-one");
			if(_cards.Count < 1)
			{
				RaiseDeckFinished();
			}
		}
	}
	#endregion

	#region table cards
	// 1-based number of the first open slot whose card takes c, 0 when none does
	public int CheckComparedCards(Card c)
	{
		string face = c.getFace();
		// Slots are tried in order, so when several match the lowest-numbered one wins.
		for(int slot = 0; slot < _opened_slots && slot < _slots.Count; slot++)
		{
			if(_card_operations.CompareCards(OpenValue(slot), face))
			{
				return slot + 1;
			}
		}
		return 0;
	}

	// puzzle: the matched table card onto slot 1
	public void AddAndMoveCardToSlot(Card c, Vector3 target, int minDepth)
	{
		AddAndMoveCardToSlot(c, target, 1, minDepth);
	}

	// A copy of the matched table card c (which Game hides) starts at target, the table card's place in the
	// deck's coordinates, drawn from minDepth (above the table), and flies onto slot compareResult.
	public void AddAndMoveCardToSlot(Card c, Vector3 target, int compareResult, int minDepth)
	{
		if(_slots.Count < 1)
		{
			return;
		}
		// 0 or a number past the opened slots falls back into range: with two slots opened,
		// Clamp(3, 1, 2) - 1 gives index 1 (slot 2).
		int slot = Mathf.Clamp(compareResult, 1, Mathf.Min(_opened_slots, _slots.Count)) - 1;
		// Only a bare "table" entry gets the slot number; slot 1 keeps "table", which UndoMove
		// reads as slot 1.
		if(slot > 0 && _moves_history.Count > 0 && _moves_history[_moves_history.Count - 1] == "table")
		{
			_moves_history[_moves_history.Count - 1] += " " + (slot + 1);
		}
		Card moved = CreateCard(c.getFace(), c.getColor(), target);
		// Starts with the table card's tilt and straightens while it flies (the rotation tweens to
		// identity).
		moved.transform.localRotation = c.transform.localRotation;
		moved.ShowFace(true, true);
		LayOnSlot(slot, moved, minDepth);
		TweenRotation.Begin(moved.gameObject, DEAL_TIME, Quaternion.identity);
		UpdatePile();
	}

	// the faces of the opened slots' open cards ([0] is slot 1); "" for an opened slot still empty
	public List<string> OpenCardsValues()
	{
		List<string> values = new List<string>();
		// At least one entry, even before buildMe has opened a slot.
		int count = Mathf.Max(_opened_slots, 1);
		for(int slot = 0; slot < count; slot++)
		{
			values.Add(OpenValue(slot));
		}
		return values;
	}

	public int NumberOfRemainingCards()
	{
		return _cards.Count;
	}
	#endregion

	#region extra cards
	// cards added to the pile (boosters, the ferry friend), each at a random place in it
	public void ExtraCards(string[] faces, int[] colors)
	{
		for(int i = 0; i < faces.Length; i++)
		{
			// A missing or short colors array gives -1: no tint.
			int color = (colors != null && i < colors.Length) ? colors[i] : -1;
			AddToPile(faces[i], color, Above() * 2f);
		}
		UpdatePile();
	}

	// Incidental booster: cards fly from the booster card (cardPos, in the deck's coordinates) into the pile,
	// or from the pile's top to it and are gone. How many: the level's i_b_strength, [0] adding, [1] taking.
	public void IBAddRemoveCards(Vector3 cardPos, bool add)
	{
		// Index 0 is the adding strength, index 1 the taking strength.
		int quantity = IBStrength(add ? 0 : 1);
		if(add)
		{
			string[] faces = _card_operations.generateRandomFaces(quantity);
			int[] colors = _card_operations.generateRandomColors(quantity);
			for(int i = 0; i < quantity; i++)
			{
				AddToPile(faces[i], colors[i], cardPos);
			}
			UpdatePile();
			return;
		}

		int taken = 0;
		// Takes fewer cards when the pile runs out first.
		for(int i = 0; i < quantity && _cards.Count > 0; i++)
		{
			Card c = _cards[_cards.Count - 1];
			_cards.RemoveAt(_cards.Count - 1);
			c.TurnHighlight(false);
			c.SetDepth(FlyDepth());
			_flying.Add(c);
			TweenPosition tp = TweenPosition.Begin(c.gameObject, DEAL_TIME * 2f, cardPos);
			tp.method = UITweener.Method.EaseIn;
			tp.onFinished += TakenCardArrived;
			taken++;
		}
		UpdatePile();
		// Only when this call emptied the pile, not when it was already empty.
		if(taken > 0 && _cards.Count < 1)
		{
			RaiseDeckFinished();
		}
	}

	private int IBStrength(int index)
	{
		int[] strength = LevelModel.Instance.level != null ? LevelModel.Instance.level.i_b_strength : null;
		if(strength != null && strength.Length > index && strength[index] > 0)
		{
			return strength[index];
		}
		// Falls back to 2 when there is no level, no entry, or a value of 0 or less.
		return 2;
	}

	private void TakenCardArrived(UITweener tween)
	{
		tween.onFinished -= TakenCardArrived;
		_flying.Remove(tween.gameObject.GetComponent<Card>());
		Destroy(tween.gameObject);
	}
	#endregion

	#region jokers
	public int AvailableJokers()
	{
		// 0 in blitz or without a container.
		return _jokers_on ? _joker_container_cs.available_jokers : 0;
	}

	// puzzle: one more joker in the container; blitz (no container): a joker into the pile
	public void ExtraJoker()
	{
		if(_jokers_on)
		{
			_joker_container_cs.AddJoker();
		}
		else
		{
			// The color entry is ignored: CreateCard never tints a joker.
			ExtraCards(new string[] {CardOperations.JOKER}, new int[1]);
		}
	}

	// blitz booster: the level starts with a joker as the open card
	public void StartWithJoker()
	{
		if(_slots.Count < 1)
		{
			return;
		}
		// Not recorded in Moves_history, so undo leaves this joker in place.
		Card joker = CreateCard(CardOperations.JOKER, -1, JokerPosition());
		joker.ShowFace(true, true);
		LayOnSlot(0, joker, FlyDepth());
		UpdatePile();
	}

	// the joker container's joker clicked (JokerContainer counted it used): a joker becomes the open card
	private void JokerSelected(Card c)
	{
		if(LevelModel.Instance.is_paused || _slots.Count < 1)
		{
			// Gives back the use the container already counted, since no joker is laid.
			_joker_container_cs.number_of_used_jokers--;
			return;
		}
		_joker_container_cs.RemoveJoker();
		joker_used = true;

		Card joker = CreateCard(c.getFace(), -1, JokerPosition());
		joker.ShowFace(true, true);
		LayOnSlot(0, joker, FlyDepth());
		_moves_history.Add("joker");
		UpdatePile();
		PlaySound("joker-use");
		RaiseOpenCardReplaced();
	}

	// end of a won level: one joker of the container flies off for its bonus (Game then removes it)
	public void JokerFinAnimation()
	{
		// Not laid on a slot and not recorded; it only plays the bonus.
		Card joker = CreateCard(CardOperations.JOKER, -1, JokerPosition());
		joker.ShowFace(true, true);
		joker.SetDepth(FlyDepth());
		joker.CardDisap(true, AppConfig.Instance.JOKER_BONUS, true);
	}
	#endregion

	#region save slot
	public void SaveCardMode()
	{
		if(Slot_cs != null)
		{
			Slot_cs.deck = this;
			Slot_cs.Activate();
		}
	}

	// DeckSlot clicked: an empty slot takes the open card ("save": the move that laid it is no longer undone),
	// a full one gives its card back onto the open slot ("use": Game then calls AddHistoryDeck)
	public void SaveSlotClicked()
	{
		DeckSlot slot_cs = Slot_cs;
		if(slot_cs.card != null)
		{
			Card c = slot_cs.card;
			slot_cs.card = null;
			LayOnSlot(0, c, FlyDepth());
			UpdatePile();
			slot_cs.SendMove("use", c);
		}
		else
		{
			// Nothing to save while slot 1 is empty.
			Card c = TakeFromSlot(0);
			if(c == null)
			{
				return;
			}
			PutInSaveSlot(c);
			if(_moves_history.Count > 0)
			{
				// Drops the entry of the move that laid the saved card; after "deck 1" and a save,
				// undo points at the move before it.
				_moves_history.RemoveAt(_moves_history.Count - 1);
			}
			UpdatePile();
			slot_cs.SendMove("save", c);
		}
	}

	public void AddHistoryDeck()
	{
		_moves_history.Add("slot");
	}

	private void PutInSaveSlot(Card c)
	{
		Slot_cs.card = c;
		c.SetDepth(FlyDepth());
		MoveCard(c, save_slot.transform.localPosition);
	}
	#endregion

	#region undo
	public void UndoMove()
	{
		if(_moves_history.Count < 1)
		{
			return;
		}
		// Popped first; an unknown entry then changes nothing but the refresh.
		string entry = _moves_history[_moves_history.Count - 1];
		_moves_history.RemoveAt(_moves_history.Count - 1);
		string[] parts = entry.Split(' ');
		Card c;

		switch(parts[0])
		{
		case "deck":
			// Backwards: "deck 1 2 3" returns slot 3's card, then slot 2's, then slot 1's, so slot
			// 1's card is the pile's top again, as before the deal.
			for(int i = parts.Length - 1; i > 0; i--)
			{
				c = TakeFromSlot(int.Parse(parts[i]) - 1);
				if(c != null)
				{
					ReturnToPile(c);
				}
			}
			break;
		case "table":
		case "double":
			// A bare "double" laid nothing, so nothing is taken.
			if(parts[0] == "table" || parts.Length > 1)
			{
				// "table" takes from slot 1, "table 2" from slot 2.
				RemoveCard(TakeFromSlot(parts.Length > 1 ? int.Parse(parts[1]) - 1 : 0));
			}
			break;
		case "joker":
			RemoveCard(TakeFromSlot(0));
			if(_jokers_on)
			{
				_joker_container_cs.UndoMove();
				// Recomputed so that CheckTasks can complete task 5 again once no joker is in use.
				joker_used = _joker_container_cs.number_of_used_jokers > 0;
			}
			break;
		case "wild":
			c = TakeFromSlot(0);
			if(c != null)
			{
				// Handlers get the card before it is destroyed.
				if(WildCardCollected != null)
				{
					GameEventArgs gea = new GameEventArgs();
					gea.selected_card = c;
					WildCardCollected(gea);
				}
				RemoveCard(c);
			}
			break;
		case "slot":
			c = TakeFromSlot(0);
			if(c != null)
			{
				// Back into the save slot while it is empty; if it has another card by now, the
				// card goes into the pile instead.
				if(Slot_cs != null && Slot_cs.card == null)
				{
					PutInSaveSlot(c);
				}
				else
				{
					ReturnToPile(c);
				}
			}
			break;
		}
		UpdatePile();
	}
	#endregion

	#region highlight
	// the pile's top card lit (Game: no table card can be played on the open cards)
	public void TurnHighlight(bool b)
	{
		_highlight = b;
		HighlightPile();
	}

	private void HighlightPile()
	{
		for(int i = 0; i < _cards.Count; i++)
		{
			_cards[i].TurnHighlight(_highlight && i == _cards.Count - 1);
		}
	}
	#endregion

	#region cards
	private Card CreateCard(string face, int color, Vector3 position)
	{
		GameObject go = NGUITools.AddChild(gameObject, card_cont_pf);
		go.transform.localPosition = position;
		Card c = go.GetComponent<Card>();
		c.killed = false;
		c.AddCardFace(face);
		// Jokers are never tinted; a negative color means no tint.
		if(color >= 0 && face != CardOperations.JOKER)
		{
			c.ApplyColor(color);
		}
		// Every card forwards its clicks; CardClicked decides what a click does.
		c.MouseOver += CardClicked;
		return c;
	}

	private void DealTo(int slot)
	{
		// Callers make sure the pile is not empty; an empty _cards throws here.
		Card c = _cards[_cards.Count - 1];
		_cards.RemoveAt(_cards.Count - 1);
		c.TurnHighlight(false);
		c.ShowFace(true, true);
		LayOnSlot(slot, c, FlyDepth());
	}

	private void LayOnSlot(int slot, Card c, int fly_depth)
	{
		// Added before it moves, so a relayout during the flight already counts it in the stack.
		_slots[slot].Add(c);
		c.SetDepth(fly_depth);
		MoveCard(c, SlotPosition(slot));
	}

	private Card TakeFromSlot(int slot)
	{
		if(slot < 0 || slot >= _slots.Count || _slots[slot].Count < 1)
		{
			return null;
		}
		List<Card> stack = _slots[slot];
		Card c = stack[stack.Count - 1];
		stack.RemoveAt(stack.Count - 1);
		// Shown again, because RelayoutCards hides the cards below a stack's top two.
		NGUITools.SetActive(c.gameObject, true);
		return c;
	}

	private void ReturnToPile(Card c)
	{
		c.ShowFace(false, true);
		_cards.Add(c);
		c.SetDepth(FlyDepth());
		// The deck's origin is the pile's place.
		MoveCard(c, Vector3.zero);
	}

	private void AddToPile(string face, int color, Vector3 from)
	{
		Card c = CreateCard(face, color, from);
		c.ShowFace(false, true);
		// The upper bound is exclusive: with 5 cards the index is 0 to 5, where 5 is the top.
		_cards.Insert(Random.Range(0, _cards.Count + 1), c);
		c.SetDepth(FlyDepth());
		MoveCard(c, Vector3.zero);
	}

	private void RemoveCard(Card c)
	{
		if(c == null)
		{
			return;
		}
		// Cleared from _flying so it holds no destroyed card.
		_flying.Remove(c);
		Destroy(c.gameObject);
	}

	private void MoveCard(Card c, Vector3 position)
	{
		// While in _flying a card keeps its fly depth and stays shown; CardLanded clears it.
		_flying.Add(c);
		TweenPosition tp = TweenPosition.Begin(c.gameObject, DEAL_TIME, position);
		tp.method = UITweener.Method.EaseOut;
		tp.onFinished += CardLanded;
	}

	private void CardLanded(UITweener tween)
	{
		tween.onFinished -= CardLanded;
		_flying.Remove(tween.gameObject.GetComponent<Card>());
		RelayoutCards();
	}
	#endregion

	#region layout
	// depths from min_depth up: slot k's two visible cards, the save slot, the joker container, then the pile;
	// a moving card is drawn above them all until it lands
	private int SlotDepth(int slot)
	{
		// Example with min_depth 0: slot 1 at 0 and 5 (its top card), slot 2 at 10/15, slot 3 at
		// 20/25, save slot 30, joker 35, pile card i at 40 + 5i.
		return min_depth + slot * 2 * DEPTH_STEP;
	}

	private int SaveDepth()
	{
		return min_depth + 6 * DEPTH_STEP;
	}

	private int JokerDepth()
	{
		return min_depth + 7 * DEPTH_STEP;
	}

	private int PileDepth(int index)
	{
		return min_depth + (8 + index) * DEPTH_STEP;
	}

	private int FlyDepth()
	{
		// Stays above the pile even when extra cards grow it past the reserve: 40 cards and
		// min_depth 0 give max(max_depth, 245).
		return Mathf.Max(max_depth, PileDepth(_cards.Count + 1));
	}

	private Vector3 SlotPosition(int slot)
	{
		return _slot_objects[slot].transform.localPosition;
	}

	private Vector3 JokerPosition()
	{
		if(_jokers_on)
		{
			return joker_container.transform.localPosition;
		}
		return SlotPosition(0) + Above();
	}

	private Vector3 Above()
	{
		return new Vector3(0f, AppConfig.Instance.card_height * AppConfig.Instance.dialogsMulty, 0f);
	}

	// the pile counter, the deck's level tasks and the cards' depths after a change
	private void UpdatePile()
	{
		if(_deck_counter_txt != null)
		{
			_deck_counter_txt.text = "" + _cards.Count;
		}
		CheckTasks();
		RelayoutCards();
	}

	// Cards at rest: the pile by its order, each slot's top two cards shown (the others hidden under them),
	// the saved card on its slot.
	private void RelayoutCards()
	{
		for(int i = 0; i < _cards.Count; i++)
		{
			if(!_flying.Contains(_cards[i]))
			{
				_cards[i].SetDepth(PileDepth(i));
			}
		}
		HighlightPile();

		for(int slot = 0; slot < _slots.Count; slot++)
		{
			List<Card> stack = _slots[slot];
			for(int j = 0; j < stack.Count; j++)
			{
				Card c = stack[j];
				bool flying = _flying.Contains(c);
				bool shown = flying || j >= stack.Count - 2;
				NGUITools.SetActive(c.gameObject, shown);
				if(shown && !flying)
				{
					// The top card is drawn one step above the card under it.
					c.SetDepth(SlotDepth(slot) + (j == stack.Count - 1 ? DEPTH_STEP : 0));
				}
			}
		}

		if(Slot_cs != null && Slot_cs.card != null && !_flying.Contains(Slot_cs.card))
		{
			Slot_cs.card.SetDepth(SaveDepth());
		}
	}
	#endregion

	#region tasks
	// task 1: keep at least its value of cards in the deck; task 5: use no joker
	private void CheckTasks()
	{
		if(LevelModel.Instance.level == null)
		{
			return;
		}
		// tasks and tasks_values are parallel: the index of task id 1 finds its value.
		int index = LevelModel.Instance.level.tasks.IndexOf(1);
		if(index > -1)
		{
			SetTask(1, _cards.Count >= LevelModel.Instance.level.tasks_values[index]);
		}
		// Checked on every update; SetTask ignores it when the level has no task 5.
		SetTask(5, !joker_used);
	}

	// TaskInfo starts these tasks completed: fail one when it breaks, complete it again when an undo or
	// extra cards mend it
	private void SetTask(int task_id, bool done)
	{
		// task_progress is indexed by task id, so it needs more entries than the id.
		if(task_info == null || task_info.task_progress == null || task_info.task_progress.Count <= task_id ||
			!LevelModel.Instance.level.tasks.Contains(task_id))
		{
			return;
		}
		// Progress 2 marks a failed task here, so each change is sent once and not on every
		// update.
		if(!done && task_info.task_progress[task_id] != 2)
		{
			task_info.TaskFailed(task_id);
		}
		else if(done && task_info.task_progress[task_id] == 2)
		{
			task_info.TaskCompleted(task_id);
		}
	}
	#endregion

	#region events
	// a slot's open card (its top card), null while the slot is empty
	public Card OpenCard(int slot)
	{
		if(slot < _slots.Count && _slots[slot].Count > 0)
		{
			return _slots[slot][_slots[slot].Count - 1];
		}
		return null;
	}

	private string OpenValue(int slot)
	{
		Card open = OpenCard(slot);
		return open != null ? open.getFace() : "";
	}

	private void RaiseOpenCardReplaced()
	{
		NextCardEventArgs ev_data = new NextCardEventArgs();
		ev_data.card_value = OpenValue(0);
		ev_data.cards_values = OpenCardsValues();
		ev_data.add_remove = "add";
		if(OpenCardReplaced != null)
		{
			OpenCardReplaced(ev_data);
		}
	}

	private void RaiseDeckFinished()
	{
		if(DeckFinished != null)
		{
			DeckFinished();
		}
	}

	private void PlaySound(string clip_name)
	{
		if(pop_ups_controller_game != null && pop_ups_controller_game.Audio_Source != null)
		{
			pop_ups_controller_game.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName(clip_name));
		}
	}

	void OnDestroy()
	{
		// Unsubscribed because the container can outlive the deck.
		if(_joker_container_cs != null)
		{
			_joker_container_cs.JokerSelected -= JokerSelected;
		}
	}
	#endregion
}
