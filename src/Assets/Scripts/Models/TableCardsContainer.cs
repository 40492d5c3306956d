/*
 * Builds and queries the cards on a play table. AddCards places puzzle cards from per-card
 * properties, then applies special states, wild values and covering counts. AddCardsBlitz deals
 * the values into vertical lines, chains each card to the one beneath it, shows only the top card
 * of each line face up and marks two key cards. Both builders fill the shared _cards array, which
 * the query methods filter by the killed, face_visible and activated flags. CheckGameOver and
 * CheckTimeLine are polled afterwards to update tasks and advance the time line.
 */
using UnityEngine;
using System.Collections.Generic;

public class TableCardsContainer : MonoBehaviour
{

	/// <summary>
	/// Base depth added to every card's depth when cards are built; set through SetDepth.
	/// </summary>
	public int min_depth;
	/// <summary>
	/// Copied from the last card created once either builder finishes.
	/// </summary>
	public int max_depth;
	private const float TOP_Y = 320.0f;
	/// <summary>
	/// Horizontal distance between lines in AddCardsBlitz, scaled by dialogsMulty.
	/// </summary>
	private float _card_x_shift = 110.0f;

	/// <summary>
	/// Indices into _cards of the cards AddCards gave each special state; every list is recreated
	/// empty on each AddCards call.
	/// </summary>
	public List<int> wax_cards;
	public List<int> infected_cards;
	public List<int> sand_cards;
	public List<int> ice_cards;
	public List<int> cobweb_cards;
	public List<int> wood_cards;

	private GameObject _card_cont_pf;
	private GameObject _card_go;
	/// <summary>
	/// Card count from the last AddCards call; the parameterless AddCardsBlitz sizes its array with
	/// it.
	/// </summary>
	private int _cards_quantity;

	[HideInInspector]
	public Card[] _cards;
	public TaskInfo task_info;
	private bool _task_completed;
	
	/// <summary>
	/// Indices of cards with no goal, cure, special or wild flag; the wild-card booster picks its
	/// target from these.
	/// </summary>
	private List<int> _not_wild_cards;
	/// <summary>
	/// Pool of card values still free for wild cards; SetWildCardValue removes each value it uses,
	/// so no value is given out twice.
	/// </summary>
	private List<string> _wild_cards;
	
	[HideInInspector]
	public Card activated_card;

	[HideInInspector]
	public List<Card> key_cards;

	private List<int> _vertival_explsives_lines;
	/// <summary>
	/// Card count of each line in dealing order; _cards stores the lines back to back in this
	/// order.
	/// </summary>
	private List<int> _cards_in_line;
	private float _left_margin = 25f;

	/// <summary>
	/// For each line, x is the first and y the last index into _cards, both inclusive.
	/// </summary>
	private List<Vector2> _lines_borders;
	private float _top_y_card;
	public TimeLine time_line;

	/// <summary>
	/// Replaces _cards with _cards_quantity empty slots; no Card objects are created.
	/// </summary>
	public Card[] AddCardsBlitz()
	{
		_cards = new Card[_cards_quantity];
		return _cards;
	}

	/// <summary>
	/// Draws the line lengths, shuffles them, builds each line from the bottom card up, then marks
	/// two key cards in two different lines. Needs level.lines of at least 2 so the second key pick
	/// still finds a line, and each key offset must lie between 1 and its line's length.
	/// </summary>
	public Card[] AddCardsBlitz(string[] cards_values, GameObject card_cont_pf)
	{

		_card_cont_pf = card_cont_pf;
		_vertival_explsives_lines = new List<int>();
		_cards_in_line = new List<int>();
		_lines_borders = new List<Vector2>();	

		_cards = new Card[cards_values.Length];
		_top_y_card = AppConfig.Instance.TABLE_HEIGHT;
		int cards_in_line;
		Vector2 line_borders;

		List<int> lines_coefs = new List<int>();
		int max_cards = 0;
		int sum = 0;

		int prev_id = -1;
		int block_depth = 0;
		Card card = null;
		Vector3 start_pos = new Vector3(0f, (-Screen.height*0.5f * AppConfig.Instance.pixelSize) - 100f*AppConfig.Instance.dialogsMulty, 0f);
		float row_height = Screen.height * 0.38f * AppConfig.Instance.pixelSize;

		float lines_factor = AppConfig.Instance.BLITZ_LINES_FACTOR;
		float total = cards_values.Length;
		float lines = LevelModel.Instance.level.lines;
		// Average line length; e.g. 20 cards over 4 lines gives 5.
		float cards_per_row = total/lines;
		float result = Mathf.Round(cards_per_row + cards_per_row*lines_factor);
		
		// If the longest allowed line would pass MAX_CARDS_PER_ROW, the factor is shrunk so that
		// average times (1 + factor) equals the cap; e.g. average 5 and cap 6 give (6 - 5) / 5 =
		// 0.2.
		if (Mathf.Round(cards_per_row + cards_per_row*lines_factor) > AppConfig.Instance.MAX_CARDS_PER_ROW)
		{
			lines_factor = (AppConfig.Instance.MAX_CARDS_PER_ROW - cards_per_row)/cards_per_row;
		}

		for(int i = 0; i < LevelModel.Instance.level.lines - 1; i++)
		{
			
			_vertival_explsives_lines.Add(i);

			// Each of the first lines - 1 lines gets the average plus a random share bounded by
			// factor times average, rounded.
			cards_in_line = Mathf.RoundToInt(cards_per_row + Random.Range(0f, lines_factor*cards_per_row));
			lines_coefs.Add(cards_in_line);

			if (cards_in_line > max_cards)
			{
				max_cards = cards_in_line;
			}

			sum = sum + cards_in_line;
			
			// Negating the factor alternates the direction of the random share from one line to
			// the next.
			lines_factor = -1f * lines_factor;
			
		}

		_vertival_explsives_lines.Add(LevelModel.Instance.level.lines - 1);
		// The last line takes the remainder, so the lengths always add up to the number of values;
		// e.g. 20 cards with drawn lengths 6, 4 and 5 leave 5.
		cards_in_line = cards_values.Length - sum;
		lines_coefs.Add(cards_in_line);

		if (cards_in_line > max_cards)
		{
			max_cards = cards_in_line;
		}

		// The time line is sized for the longest line before any card is placed.
		time_line.BuildMe(max_cards, row_height);

		sum = 0;

		for(int i = 0; i < LevelModel.Instance.level.lines - 1; i++)
		{
			// Drawing a length at random and removing it shuffles which column gets which length;
			// the one left over goes to the last column below.
			int rand_line_index = Mathf.FloorToInt((float)Random.Range(0, lines_coefs.Count));
			_cards_in_line.Add(lines_coefs[rand_line_index]);
			lines_coefs.RemoveAt(rand_line_index);
			
			cards_in_line = _cards_in_line[i];
			line_borders = new Vector2(sum, sum);			

			float dy = AppConfig.Instance.ROW_DISTANCE * AppConfig.Instance.dialogsMulty;

			for (int card_index = 0; card_index < cards_in_line; card_index ++)
			{
				_card_go = NGUITools.AddChild(gameObject, _card_cont_pf);
				_card_go.transform.localPosition = start_pos;
				card = _card_go.GetComponent<Card>();
				card.killed = false;
				// Columns are centred on zero: with 4 lines, columns 0 to 3 get the offsets -2,
				// -1, 0 and 1.
				card.iks = _left_margin * AppConfig.Instance.dialogsMulty + _card_x_shift * (i - LevelModel.Instance.level.lines*0.5f)*AppConfig.Instance.dialogsMulty;
				// Later cards in a line subtract fewer steps and so sit higher; the top card is
				// one scaled ROW_DISTANCE step below row_height.
				card.igrek = row_height - dy*((((float)cards_in_line - (float)card_index))*AppConfig.Instance.dialogsMulty);
				card.rot = 0f;
				card.AddCardFace(cards_values[sum]);

				// Only the last card dealt in a line, the top of its stack, is face up and active.
				if (card_index == cards_in_line - 1)
				{
					card.ShowFace(true, true);
					card.Activate();
					activated_card = card;
				}
				else
				{
					card.ShowFace(false, true);
					card.Deactivate();
				}
				
				// Each card after the first lists the previous card of the same line as its only
				// child, so the line forms a chain; the bottom card covers nothing.
				if (card_index > 0)
				{
					List<int> childs_ids = new List<int>
					{
						prev_id
					};
					card.childs_ids = childs_ids;
				}
				else
				{
					card.childs_ids = new List<int>();
				}
				
				if (_card_go.transform.localPosition.y < _top_y_card)
				{
					_top_y_card = _card_go.transform.localPosition.y;
				}

				// Depth grows with the card index, stepping by the previous card's delta_depth;
				// the first card uses a step of 0.
				card.SetDepth(sum*block_depth + min_depth);
				block_depth = card.delta_depth;
				_cards[sum] = card;
				
				prev_id = sum;
				sum ++;
				
			}
			
			line_borders.y = sum - 1;
			_lines_borders.Add(line_borders);
		}

		// Exactly one length remains in lines_coefs, and it goes to the last column.
		_cards_in_line.Add(lines_coefs[0]);
		lines_coefs.RemoveAt(0);
		cards_in_line = _cards_in_line[_cards_in_line.Count - 1];
		line_borders = new Vector2(sum, sum);


		for (int card_index = 0; card_index < cards_in_line; card_index ++)
		{
			
			_card_go = NGUITools.AddChild(gameObject, _card_cont_pf);
			_card_go.transform.localPosition = start_pos;
			
			card = _card_go.GetComponent<Card>();
			card.AddCardFace(cards_values[sum]);
			card.killed = false;
			// Same centred offset as the loop above, with i = lines - 1.
			card.iks = _left_margin * AppConfig.Instance.dialogsMulty + _card_x_shift * ((LevelModel.Instance.level.lines*0.5f - 1))*AppConfig.Instance.dialogsMulty;
			card.igrek = row_height - AppConfig.Instance.ROW_DISTANCE*AppConfig.Instance.dialogsMulty*((((float)cards_in_line - (float)card_index)))*AppConfig.Instance.dialogsMulty;
			card.rot = 0f;

			if (card_index == cards_in_line - 1)
			{
				card.ShowFace(true, false);
				card.Activate();
				activated_card = card;
			}
			else
			{
				card.ShowFace(false, true);
				card.Deactivate();
			}

			if (card_index > 0)
			{

				List<int> childs_ids = new List<int>
				{
					prev_id
				};
				card.childs_ids = childs_ids;

			}
			else
			{
				card.childs_ids = new List<int>();
			}
			
			if (_card_go.transform.localPosition.y < _top_y_card)
			{
				_top_y_card = _card_go.transform.localPosition.y;
			}
			
			card.SetDepth(sum*block_depth + min_depth);
			_cards[sum] = card;
			
			prev_id = sum;
			sum ++;
		}

		line_borders.y = sum - 1;
		_lines_borders.Add(line_borders);

		max_depth = card.max_depth;

		key_cards = new List<Card>();

		lines_coefs = new List<int>();

		// Candidate lines for the key cards; each pick is removed, so the two keys land in
		// different lines.
		for(int i = 0; i < LevelModel.Instance.level.lines; i++)
		{
			lines_coefs.Add(i);
		}

		int cards_quantity = 0;

		int index = Mathf.FloorToInt((float)Random.Range(0, lines_coefs.Count));
		int picked_index = index;
		index = lines_coefs[index];
		lines_coefs.RemoveAt(picked_index);

		for (int i = 0; i < index; i++)
		{
			cards_quantity = cards_quantity + _cards_in_line[i];
		}

		cards_quantity = cards_quantity + _cards_in_line[index] - LevelModel.Instance.level.key_card_1;

		_cards[cards_quantity].KeyMode(true);
		key_cards.Add(_cards[cards_quantity]);
		
		cards_quantity = 0;
		index = Mathf.FloorToInt((float)Random.Range(0, lines_coefs.Count));

		picked_index = index;
		index = lines_coefs[index];
		lines_coefs.RemoveAt(picked_index);

		for (int i = 0; i < index; i++)
		{
			cards_quantity = cards_quantity + _cards_in_line[i];
		}

		cards_quantity = cards_quantity + _cards_in_line[index] - LevelModel.Instance.level.key_card_2;

		_cards[cards_quantity].KeyMode(true);
		key_cards.Add(_cards[cards_quantity]);

		return _cards;
	}

	/// <summary>
	/// Returns the twentieth card from the end, so at least 20 cards are needed.
	/// </summary>
	public Card GetBlitzCardForTutorial()
	{
		return _cards[_cards.Length - 20];
	}

	/// <summary>
	/// The steps run in order: reset the state and the wild pool, then create and configure each
	/// card, then apply wild-card boosters, and last count covering cards once every card exists.
	/// cards_values needs at least cards.Count entries.
	/// </summary>
	public Card[] AddCards(List<CardProperties> cards, string[] cards_values, GameObject card_cont_pf, bool wild_cards_on)
	{

		NGUITools.SetActive(this.time_line.gameObject, false);
		_task_completed = false;
		_card_cont_pf = card_cont_pf;

		wax_cards = new List<int>();
		infected_cards = new List<int>();
		sand_cards = new List<int>();
		ice_cards = new List<int>();
		cobweb_cards = new List<int>();
		wood_cards = new List<int>();

		_not_wild_cards = new List<int>();
		_wild_cards = new List<string>();

		LevelModel.Instance.active_goal_cards = 0;
		_cards_quantity = cards.Count;
		_cards = new Card[_cards_quantity];

		// Runs after _wild_cards is recreated above and before any card draws a wild value.
		FreeWildaCards();

		float x = 0f;
		float y = -AppConfig.Instance.screenHeight * AppConfig.Instance.pixelSize*0.6f;
		
		Card card = null;
		
		for (int i = 0; i < _cards_quantity; i ++)
		{
			// Stays true only if none of the flags below applies.
			bool is_wild = true;
			CardProperties card_properties = cards[i];
			_card_go = NGUITools.AddChild(gameObject, _card_cont_pf);
			_card_go.transform.localPosition = new Vector3(x, y, 0f);
			_card_go.transform.localRotation = Quaternion.Euler(0f, 0f, -card_properties.rot);
			card = _card_go.GetComponent<Card>();
			card.killed = false;
			// Stored coordinates are rescaled by fb_to_mobile_pixel_factor and rounded, y also by
			// 0.93, then offset by 20 scaled units.
			card.iks = (20f * AppConfig.Instance.dialogsMulty) + Mathf.Round (card_properties.iks * AppConfig.Instance.fb_to_mobile_pixel_factor);
			card.igrek = -20f*AppConfig.Instance.dialogsMulty + Mathf.Round (card_properties.igrek * AppConfig.Instance.fb_to_mobile_pixel_factor*0.93f);

			// For this one level number, horizontal positions are stretched by 5%.
			if (LevelModel.Instance.level.number == 324)
			{
				card.iks *= 1.05f;
			}

			card.rot = -card_properties.rot;
			card.depth = card_properties.depth;
			card.AddCardFace(cards_values[i]);
			card.ShowFace(card_properties.face_up, true);
			card.childs_ids = card_properties.childs_ids;

			if (card_properties.activated)
				card.Activate();
			else
				card.Deactivate();

			if (card_properties.goal)
			{
				LevelModel.Instance.active_goal_cards ++;
				card.turnGoal(true);
				is_wild = false;
			}

			if (card_properties.wax_cure)
			{
				card.TurnWaxCure(true);
				is_wild = false;
			}

			if (card_properties.wax_mode)
			{
				card.TurnWax(true);
				wax_cards.Add(i);
				is_wild = false;
			}

			if (card_properties.infected_cure)
			{
				card.TurnInfectedCure(true);
				is_wild = false;
			}

			if (card_properties.infected_mode)
			{
				card.TurnInfected(true);
				infected_cards.Add(i);
				is_wild = false;
			}

			if (card_properties.sand_cure)
			{
				card.TurnSandCure(true);
				is_wild = false;
			}

			if (card_properties.sand_mode)
			{
				card.TurnSand(true);
				sand_cards.Add(i);
				is_wild = false;
			}

			if (card_properties.ice_cure)
			{
				card.TurnIceCure(true);
				is_wild = false;
			}

			if (card_properties.ice_mode)
			{
				card.TurnIce(true);
				ice_cards.Add(i);
				is_wild = false;
			}

			if (card_properties.wood_mode)
			{
				card.TurnWood(LevelModel.Instance.level.quantity_of_wood_pieces, true);
				wood_cards.Add(i);
				is_wild = false;
			}

			if (card_properties.cobweb_mode)
			{
				card.TurnCobweb(true);
				cobweb_cards.Add(i);
				is_wild = false;
			}

			// With wild_cards_on false, a wild-flagged card with no other flag stays plain and can
			// still receive the booster.
			if (card_properties.wild_card && wild_cards_on)
			{
				SetWildCardValue(card);
				is_wild = false;
			}

			if (is_wild)
			{
				_not_wild_cards.Add(i);
			}

			// Depth steps by 5 per card above min_depth, and id equals the array index.
			card.SetDepth(i*5 + min_depth);
			card.id = i;
			_cards[i] = card;

			if (!card.gameObject.activeInHierarchy)
				NGUITools.SetActive(card.gameObject, true);
		}
		
		max_depth = card.max_depth;
		
		LevelModel.Instance.actual_wood_pieces = 0;
		
		// The wood piece counter starts at the level's quantity only when at least one card is
		// wood; otherwise it is 0.
		if (wood_cards.Count > 0)
		{
			LevelModel.Instance.actual_wood_pieces = LevelModel.Instance.level.quantity_of_wood_pieces;
		}

		// Each wild-card booster gives a random plain card a wild value. The index is not removed
		// from _not_wild_cards, and once the pool is empty SetWildCardValue does nothing.
		for (int i = 0; i < LevelModel.Instance.prelevel_boosters.Count; i ++)
		{
			ItemVO boost = LevelModel.Instance.prelevel_boosters[i];
			
			if (boost.name == AppConfig.BOOST_WILD_CARD && _not_wild_cards.Count > 0)
			{
				int active_wild_card = Mathf.FloorToInt((float)Random.Range(0, _not_wild_cards.Count));
				active_wild_card = _not_wild_cards[active_wild_card];
				SetWildCardValue(_cards[active_wild_card]);
			}
		}
		
		// Runs after every card exists because a child index may point to a later card; each
		// covered card is counted once per card that lists it.
		for (int i = 0; i < _cards_quantity; i ++)
		{
			card = _cards[i];
			
			for (int j = 0; j < card.childs_ids.Count; j ++)
			{
				Card covered_card = _cards[card.childs_ids[j]];
				covered_card.AddCoveringCard();
			}
		}
		
		return _cards;
	}
	
	/// <summary>
	/// For each entry of WILD_CARDS whose item quantity is below 1, adds the card value at that
	/// position to the pool.
	/// </summary>
	private void FreeWildaCards()
	{
		ItemVO item;
		
		for (int i = 0; i < AppConfig.WILD_CARDS.Count; i ++)
		{
			item = AppModel.Instance.items_library[AppConfig.WILD_CARDS[i]];
			
			if (item.quantity < 1)
			{
				_wild_cards.Add(AppConfig.Instance.CardValue(i));
			}
		}
		
	}
	
	/// <summary>
	/// Draws a random unused value, applies it, and removes it from the pool; does nothing when the
	/// pool is empty.
	/// </summary>
	private void SetWildCardValue(Card c)
	{
		if (_wild_cards.Count > 0)
		{
			int index = Mathf.FloorToInt((float)Random.Range(0, _wild_cards.Count));
			c.ApplyFace(_wild_cards[index]);
			c.WildMode(true);
			_wild_cards.RemoveAt(index);
		}
	}
	
	/// <summary>
	/// Returns true when every card is killed, including on an empty table. In puzzle mode it also
	/// shows the number of goal cards left in task 0 and checks the first task with code 3 against
	/// RemainingCards.
	/// </summary>
	public bool CheckGameOver()
	{
		bool all_killed = true;
		Card card;
		
		for (int i = 0; i < _cards.Length; i ++)
		{
			card = _cards[i];
			
			if (!card.killed)
			{
				all_killed = false;
			}
		}

		if(LevelModel.Instance.level.mode == "puzzle")
		{
			task_info.UpdateDescription(0, "" + LevelModel.Instance.active_goal_cards);
			
			if (LevelModel.Instance.active_goal_cards < 1)
			{
				task_info.TaskCompleted(0);
			}
			else
			{
				task_info.ResetTask(0);
			}

			for(int i = 0; i < LevelModel.Instance.level.tasks.Count; i++)
			{
				if(LevelModel.Instance.level.tasks[i] == 3)
				{
					if(LevelModel.Instance.level.tasks_values[i] >= RemainingCards())
					{
						// _task_completed makes TaskCompleted(3) fire only when the count first
						// drops to the limit; rising above it resets the task.
						if(!_task_completed)
						{
							_task_completed = true;
							task_info.TaskCompleted(3);
							
						}
					}
					else
					{
						_task_completed = false;
						task_info.ResetTask(3);
					}
					
					break;
				}
			}
		}
		
		return all_killed;
	}
	
	public int RemainingCards()
	{
		int n = 0;

		foreach(Card card in _cards)
		{
			if (!card.killed)
				n++;	
		}
		
		return n;
	}
	
	public List<Card> VisibleCards()
	{
		List<Card> cards = new List<Card>();
		
		foreach(Card card in _cards)
		{
			if ((card.face_visible) && !card.killed)
			cards.Add(card);	
		}
		
		return cards;
	}
	
	public List<Card> HiddenCards()
	{
		List<Card> cards = new List<Card>();
		
		foreach(Card card in _cards)
		{
			if ((!card.face_visible) && !card.killed)
				cards.Add(card);	
		}
		
		return cards;
	}
	
	public List<Card> ActivatedCards()
	{
		List<Card> cards = new List<Card>();
		
		foreach(Card card in _cards)
		{
			if ((card.face_visible) && !card.killed  && (card.activated))
				cards.Add(card);	
		}
		
		return cards;
	}
	
	/// <summary>
	/// line_id indexes only the lines that still have a live card, not the original line order, and
	/// -1 picks one at random. The returned range includes killed cards. If no line has a live
	/// card, the lookup throws.
	/// </summary>
	public List<Card> GetCardsLine(int line_id = -1)
	{
		List<Card> cards = new List<Card>();
		List<Vector2> lines_ids = new List<Vector2>();

		for (int i = 0; i < _lines_borders.Count; i ++)
		{
			Vector2 line = _lines_borders[i];
			
			for (int c = Mathf.FloorToInt(line.x); c < Mathf.FloorToInt(line.y + 1); c ++)
			{
				if (!_cards[c].killed)
				{
					lines_ids.Add(line);
					break;
				}
			}
		}		

		int active_line = line_id;

		if (line_id == -1)
			active_line = Mathf.FloorToInt((float)Random.Range(0, lines_ids.Count));
		
		Vector2 l = lines_ids[active_line];

		for (int i = Mathf.FloorToInt(l.x); i < Mathf.FloorToInt(l.y + 1); i ++)
		{
			cards.Add(_cards[i]);
		}
		
		return cards;
	}

	/// <summary>
	/// Moves the time line only when no live, active card has its top edge (y plus half the scaled
	/// card height) above the line; returns whether it moved.
	/// </summary>
	public bool CheckTimeLine()
	{
		bool move_line = true;
		Card card;
		
		for (int i = 0; i < _cards.Length; i ++)
		{
			card = _cards[i];
			
			if (!card.killed && card.activated)
			{
				GameObject go = card.gameObject;

				if (go.transform.localPosition.y + AppConfig.Instance.card_height * AppConfig.Instance.dialogsMulty * 0.5f > this.time_line.gameObject.transform.localPosition.y)
				{
					move_line = false;
				}
			}
		}
		
		if (move_line)
		{
			this.time_line.MoveMe();
		}

		return move_line;
	}
	
	public Card[] Cards()
	{
		return _cards;
	}
	
	public Card GetCard(int card_id)
	{
		return _cards[card_id];
	}
	
	public int CardsQuantity()
	{
		return _cards.Length;
	}

	/// <summary>
	/// Only cards built after this call use the new base depth.
	/// </summary>
	public void SetDepth(int my_depth)
	{
		min_depth = my_depth;
	}
}
