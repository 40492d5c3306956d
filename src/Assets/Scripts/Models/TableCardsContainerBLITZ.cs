/*
 * Deals a blitz table. The values are split into vertical lines of random length, each line is
 * stacked with only its top card face up and active, and two key cards are marked in two different
 * lines. AddCards must run first, because every query reads the _cards array and line ranges it
 * fills. The queries filter cards by their killed and face_visible flags, and CheckTimeLine
 * advances the time line once no active card reaches it. Positions come from fixed constants, not
 * from screen scaling.
 */
using UnityEngine;
using System.Collections.Generic;

public class TableCardsContainerBlitz : MonoBehaviour {

	public int min_depth;
	public int max_depth;

	private const float TOP_Y = 320f;
	private float _card_x_shift = 90f;
	private float _left_margin = 15f;

	private GameObject _card_cont_pf;
	private GameObject _card_go;
	private int _cards_quantity;

	private Card[] _cards;

	public GameObject time_line_go;
	public Card activated_card;
	public List<Card> key_cards;

	private List<int> _vertival_explsives_lines;
	private List<int> _cards_in_line;
	private float _top_y_card;

	/// <summary>
	/// For each line, x is the first and y the last index into _cards, both inclusive.
	/// </summary>
	private List<Vector2> _lines_borders;
	private TimeLine _time_line;

	void Start () {
	
	}
	
	void Update () {
	
	}

	/// <summary>
	/// The steps run in order: draw the line lengths, size the time line for the longest, shuffle
	/// and build the lines, then pick two key cards. Needs at least two lines, and each key offset
	/// must lie within its line's length.
	/// </summary>
	public Card[] AddCards(string[] cards_values, GameObject card_cont_pf)
	{
		_time_line = time_line_go.GetComponent<TimeLine>();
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
		Card card = new Card();
		Vector3 start_pos = new Vector3(300f, -900f, 0f);
		
		float lines_factor = AppConfig.Instance.BLITZ_LINES_FACTOR;
		float total = cards_values.Length;
		float lines = LevelModel.Instance.level.lines;
		float cards_per_row = total/lines;
		float result = Mathf.Round(cards_per_row + cards_per_row*lines_factor);
		
		// Caps the longest line at MAX_CARDS_PER_ROW by shrinking the factor; e.g. average 5 and
		// cap 6 give 0.2.
		if (Mathf.Round(cards_per_row + cards_per_row*lines_factor) > AppConfig.Instance.MAX_CARDS_PER_ROW)
		{
			lines_factor = (AppConfig.Instance.MAX_CARDS_PER_ROW - cards_per_row)/cards_per_row;
		}
		
		for(int i = 0; i < LevelModel.Instance.level.lines - 1; i++)
		{
			
			_vertival_explsives_lines.Add(i);
			
			cards_in_line = Mathf.RoundToInt(cards_per_row + Random.Range(0f, lines_factor*cards_per_row));
			lines_coefs.Add(cards_in_line);
			
			if (cards_in_line > max_cards)
			{
				max_cards = cards_in_line;
			}
			
			sum = sum + cards_in_line;
			
			// The sign flip alternates the direction of the random share from line to line.
			lines_factor = -1f * lines_factor;
			
		}
		
		_vertival_explsives_lines.Add(LevelModel.Instance.level.lines - 1);
		// The last line takes the remainder, so the lengths add up to the number of values.
		cards_in_line = cards_values.Length - sum;
		lines_coefs.Add(cards_in_line);
		
		if (cards_in_line > max_cards)
		{
			max_cards = cards_in_line;
		}
		
		_time_line.BuildMe(max_cards, TOP_Y);
		
		sum = 0;
		
		for(int i = 0; i < LevelModel.Instance.level.lines - 1; i++)
		{
			// Random pick and removal shuffles which column gets which length.
			int rand_line_index = Mathf.FloorToInt((float)Random.Range(0, lines_coefs.Count));
			_cards_in_line.Add(lines_coefs[rand_line_index]);
			lines_coefs.RemoveAt(rand_line_index);
			
			cards_in_line = _cards_in_line[i];
			line_borders = new Vector2(sum, sum);
			
			
			for (int card_index = 0; card_index < cards_in_line; card_index ++)
			{
				_card_go = NGUITools.AddChild(gameObject, _card_cont_pf);
				_card_go.transform.localPosition = start_pos;
				card = _card_go.GetComponent<Card>();
				card.killed = false;
				card.iks = _card_x_shift * i + _left_margin;
				// The top card of a line is one ROW_DISTANCE below TOP_Y and each earlier card one
				// step lower; e.g. in a line of 3, the cards sit 3, 2 and 1 steps below.
				card.igrek = TOP_Y - AppConfig.Instance.ROW_DISTANCE*(((float)cards_in_line - (float)card_index));
				card.rot = 0f;
				card.AddCardFace(cards_values[sum]);
				
				if (card_index == cards_in_line - 1)
				{
					card.ShowFace(true, false);
					card.Activate();
					activated_card = card;
				}
				else
				{
					card.ShowFace(false, false);
					card.Deactivate();
				}
				
				// Each card lists the previous card of its line as its only child; the bottom card
				// has none.
				if (card_index > 0)
				{
					List<int> childs_ids = new List<int>();
					childs_ids.Add(prev_id);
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
				
				// Steps by the previous card's delta_depth, which is 0 for the first card.
				card.SetDepth(sum*block_depth + min_depth);
				block_depth = card.delta_depth;
				_cards[sum] = card;
				prev_id = sum;
				sum ++;
				
			}
			
			line_borders.y = sum - 1;
			_lines_borders.Add(line_borders);
		}
		
		// The single length left over goes to the last column.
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
			card.iks = _card_x_shift * (LevelModel.Instance.level.lines - 1) + _left_margin;
			card.igrek = TOP_Y - AppConfig.Instance.ROW_DISTANCE*(((float)cards_in_line - (float)card_index));
			card.rot = 0f;
			
			if (card_index == cards_in_line - 1)
			{
				card.ShowFace(true, false);
				card.Activate();
				activated_card = card;
			}
			else
			{
				card.ShowFace(false, false);
				card.Deactivate();
			}
			
			if (card_index > 0)
			{
				
				List<int> childs_ids = new List<int>();
				childs_ids.Add(prev_id);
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
	
	public Card[] Cards()
	{
		return _cards;
	}
	
	public Card GetCard(int card_id)
	{
		return _cards[card_id];
	}
	
	/// <summary>
	/// line_id counts only lines with a live card, and -1 picks one at random. Killed cards in the
	/// chosen range are included, and the lookup throws when no line has a live card.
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
	
	public int CardsQuantity()
	{
		return _cards.Length;
	}
	
	/// <summary>
	/// Moves the time line only when no live, active card has its top edge (y plus half of
	/// card_height, unscaled) above it; returns whether it moved.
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
				
				if (go.transform.localPosition.y + AppConfig.Instance.card_height/2f > time_line_go.transform.localPosition.y)
				{
					move_line = false;
				}
			}
		}
		
		if (move_line)
		{
			_time_line.MoveMe();
		}
		
		return move_line;
	}


	/// <summary>
	/// Only cards built after this call use the new base depth.
	/// </summary>
	public void SetDepth(int my_depth)
	{
		min_depth = my_depth;
	}

}
