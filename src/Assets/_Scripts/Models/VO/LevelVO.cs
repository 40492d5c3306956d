/*
 * Holds one level's settings, filled in two steps. fillData reads the number, area, three star
 * values and a JSON properties string from an AMF object. InitLevelData later parses that JSON
 * into the mode-specific fields: puzzle levels get booster settings, index-aligned task lists and
 * CardProperties built from positional card arrays, and blitz levels get line, key-card and timing
 * values. InitLevelData needs properties set first.
 */
using System;
using System.Collections.Generic;
using Amf;

[Serializable]
public class LevelVO : BaseData
{
	public int number;
	public int area;
	public int[] stars;
	public string mode;
	public int cards_deck;
	public string properties;
	public int lines;
	public int cards_table;
	public int key_card_1;
	public int key_card_2;
	public int timelines;
	public int time_bonus;
	public int level_time;
	public int i_b_moves;
	public int i_b_time;
	public int[] i_b_percent;
	public int[] i_b_strength;
	public List<int> tasks;
	public List<int> tasks_values;
	public int quantity_of_wood_pieces;

	public List<CardProperties> cards;

	public LevelVO()
	{
		// Sized for the fixed counts written by index later: three star values, three i_b_percent
		// entries and two i_b_strength entries.
		stars = new int[3];
		i_b_percent = new int[3];
		i_b_strength = new int[2];
		tasks = new List<int>();
		tasks_values = new List<int>();
		cards = new List<CardProperties>();
	}

	protected override void fillData(Amf3Object data)
	{
		number = (int)data["number"];
		area = (int)data["area"];
		// Only the first three dense entries are read, so the stars array must hold at least three
		// items or the indexer throws.
		Amf3Array stars_array = (Amf3Array)Resolver.Resolve(data, "stars");
		stars[0] = (int)stars_array.DenseArray[0];
		stars[1] = (int)stars_array.DenseArray[1];
		stars[2] = (int)stars_array.DenseArray[2];
		properties = (string)data["properties"];
	}

	public void InitLevelData()
	{
		// Numbers arrive as JSON strings and go through Int32.Parse, so a value that is not an
		// integer string raises a FormatException.
		var level_json = SimpleJSON.JSON.Parse(properties);
		mode = NodeToString(level_json["mode"]);
		cards_deck = System.Int32.Parse((string)level_json["cards_deck"]);
		// Any mode other than puzzle or blitz leaves every mode-specific field at its default.
		if (mode == "puzzle")
		{
			i_b_percent[0] = System.Int32.Parse((string)level_json["i_b_percent"][0]);
			i_b_percent[1] = System.Int32.Parse((string)level_json["i_b_percent"][1]);
			i_b_percent[2] = System.Int32.Parse((string)level_json["i_b_percent"][2]);
			i_b_moves = System.Int32.Parse((string)level_json["i_b_moves"]);
			i_b_time = System.Int32.Parse((string)level_json["i_b_time"]);
			i_b_strength[0] = System.Int32.Parse((string)level_json["i_b_strength"][0]);
			i_b_strength[1] = System.Int32.Parse((string)level_json["i_b_strength"][1]);
			// An absent wood_pieces key counts as zero wood pieces.
			if (level_json["wood_pieces"] == null)
			{
				quantity_of_wood_pieces = 0;
			} else {
				quantity_of_wood_pieces = System.Int32.Parse((string)level_json["wood_pieces"]);
			}
			var tasks_array = level_json["tasks"].AsArray;
			var task_index = 0;
			// tasks_values is read with the same index as tasks, so it needs at least as many
			// entries; neither list is cleared first, so each call appends.
			while (task_index < tasks_array.Count)
			{
				tasks.Add(System.Int32.Parse((string)tasks_array[task_index]));
				tasks_values.Add(System.Int32.Parse((string)level_json["tasks_values"][task_index]));
				task_index++;
			}
			// If no task has id 0, a task 0 with value 0 goes to the front of both lists to keep
			// them aligned, e.g. tasks [3,5] and values [10,4] become [0,3,5] and [0,10,4].
			var missing_zero_task = true;
			var check_index = 0;
			while (check_index < tasks.Count)
			{
				if (tasks[check_index] == 0)
				{
					missing_zero_task = false;
				}
				check_index++;
			}
			if (missing_zero_task)
			{
				tasks.Insert(0, 0);
				tasks_values.Insert(0, 0);
			}
			var cards_array = level_json["cards"].AsArray;
			var card_index = 0;
			while (card_index < cards_array.Count)
			{
				var card = new CardProperties();
				card.goal = false;
				// Each card is a positional array: 1 and 2 are x and y, 3 rotation, 4 face-up, 5
				// activated, 6 child ids, 7 depth and 8 the type name; index 0 is not read.
				card.depth = System.Int32.Parse((string)cards_array[card_index][7]);
				card.activated = System.Boolean.Parse((string)cards_array[card_index][5]);
				card.face_up = System.Boolean.Parse((string)cards_array[card_index][4]);
				// The raw x is divided by 1.1, floored and shifted by half a card width minus 400;
				// e.g. 440 gives 400 + 2 - 400 = 2 plus half the card width, then scaled by
				// dialogsMulty.
				card.iks = UnityEngine.Mathf.Floor(System.Int32.Parse((string)cards_array[card_index][1]) / 1.1f) + 2f + AppConfig.Instance.card_width / 2f - 400f;
				card.iks *= AppConfig.Instance.dialogsMulty;
				// The y axis is flipped and shifted: a raw y of 280 gives -280 + 80 + 200 = 0,
				// minus half the card height, before scaling.
				card.igrek = -1 * System.Int32.Parse((string)cards_array[card_index][2]) + 80 - AppConfig.Instance.card_height / 2f + 200f;
				card.igrek *= AppConfig.Instance.dialogsMulty;
				card.rot = System.Int32.Parse((string)cards_array[card_index][3]);
				var childs_array = cards_array[card_index][6].AsArray;
				card.childs_ids = new List<int>();
				var child_index = 0;
				while (child_index < childs_array.Count)
				{
					card.childs_ids.Add(System.Int32.Parse((string)childs_array[child_index]));
					child_index++;
				}
				var card_type = cards_array[card_index][8].ToString();
				// The surrounding quote characters are dropped before comparing; an unmatched type
				// leaves every special flag at its default.
				card_type = card_type.Substring(1, card_type.Length - 2);
				if (card_type == "wax")
				{
					card.wax_mode = true;
				} else if (card_type == "wax_cure")
				{
					card.wax_cure = true;
				} else if (card_type == "infected")
				{
					card.infected_mode = true;
				} else if (card_type == "infected_cure")
				{
					card.infected_cure = true;
				} else if (card_type == "sand")
				{
					card.sand_mode = true;
				} else if (card_type == "sand_cure")
				{
					card.sand_cure = true;
				} else if (card_type == "ice")
				{
					card.ice_mode = true;
				} else if (card_type == "ice_cure")
				{
					card.ice_cure = true;
				} else if (card_type == "cobweb")
				{
					card.cobweb_mode = true;
				} else if (card_type == "goal")
				{
					card.goal = true;
				} else if (card_type == "wild")
				{
					card.wild_card = true;
				} else if (card_type == "wood")
				{
					card.wood_mode = true;
				}
				cards.Add(card);
				card_index++;
			}
		} else if (mode == "blitz")
		{
			lines = System.Int32.Parse((string)level_json["lines"]);
			cards_table = System.Int32.Parse((string)level_json["cards_table"]);
			key_card_1 = System.Int32.Parse((string)level_json["key_card_1"]);
			key_card_2 = System.Int32.Parse((string)level_json["key_card_2"]);
			timelines = System.Int32.Parse((string)level_json["timelines"]);
			time_bonus = System.Int32.Parse((string)level_json["time_bonus"]);
			level_time = System.Int32.Parse((string)level_json["level_time"]);
		}
	}

	/// <summary>
	/// Drops the first and last characters, which for a string node are its quotes, so a quoted
	/// puzzle becomes puzzle.
	/// </summary>
	private string NodeToString(SimpleJSON.JSONNode node)
	{
		var text = node.ToString();
		text = text.Substring(1, text.Length - 2);
		return text;
	}
}
