/*
 * Plain argument classes passed through the game's events and click handlers. Every field starts
 * at a null, zero or false default, so a sender only sets the fields its event uses.
 */
using UnityEngine;
using System.Collections.Generic;


public class AddPointsEventArgs {
	public string points_type = null;
	public float points_to_add = 0.0f;
	public Card selected_card = null;
}

public class ClickSenderEvent
{
    public string action = null;
    public string id = null;
    public int id_int = 0;
    public GameObject clicked_game_object = null;
    public string panel_id = null;
    public bool bool_var = false;
    public Card card = null;
}

public class GameEventArgs {
	public Card selected_card = null;
	public bool game_succes = false;
	public string panel_id = null;
	public string type = null;
	public bool resume = false;
	public string scene = null;
	public string action = null;
	public List<Card> list_card = null;
	public int int_data = 0;
	public string action_value = null;
	public bool positive = false;
}

public class NextCardEventArgs {
	public string card_value = null;
	public List<string> cards_values = null;
    public string prev_card_value = null;
	public bool check_missed_move = false;
	/// <summary>
	/// The only non-empty default: add_remove starts as "add" rather than null.
	/// </summary>
	public string add_remove = "add";
    public bool reset_series = false;
}
