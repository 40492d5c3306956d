/*
 * Holds the state of the level being played as public fields on one lazily created component, and
 * notifies subscribers of DataUpdate about changes. Callers write fields directly and then call
 * Updated, or call PauseLevel, which sets the pause flag and raises a "game_paused" event.
 */
using System.Timers;
using System.Xml.Serialization;
using System.Collections.Generic;

using UnityEngine;

public class LevelModel : MonoBehaviour
{
	public delegate void GameUpdate(GameEventArgs gea);

	public event GameUpdate DataUpdate;


	public LevelVO level;
	public List<ItemVO> prelevel_boosters = new List<ItemVO>();
	public int active_goal_cards;

	public int current_level;
	public bool is_paused;
	public bool time_finished;
	public bool is_new_highscore;
	public bool is_treasure_won;
	public int gold_won;
	public bool won;
	public bool has_advanced_level;
	public bool has_friend_helped;
	public float totalLevelTimeLeft;
	public int scoreLastAdded;
	public int streak;
	public int lost_reason_id;
	public int score;
	public List<string> wc_to_save = new List<string>();
	public int deck_remaining_cards;
	public int table_remaining_cards;
	public bool goal_cards_collected;
	public bool joker_used;
	public int max_streak;

	public bool isBuyer;
	public int cardsLeftInDeck;

	public int iceCures;

	public int actual_wood_pieces;
	public bool wood_cured;

	public int stars;

	public Dictionary<int, bool> tasks_results = new Dictionary<int, bool>();

	private static LevelModel _instance;

	// -------------------------------------------------------------------------
	// -------------------------------------------------------------------------
	public static LevelModel Instance
	{
		get
		{
			// On first access this builds a GameObject that survives scene loads and adds this
			// component to it. Because Unity compares destroyed objects equal to null, a destroyed
			// instance is also replaced.
			if(_instance == null)
			{
				GameObject levelModelGameObject = new GameObject("LevelModel");
				DontDestroyOnLoad(levelModelGameObject);
				_instance = levelModelGameObject.AddComponent<LevelModel>();
			}

			return _instance;
		}
	}

	// -------------------------------------------------------------------------
	public void PauseLevel(bool pause_game)
	{
		is_paused = pause_game;

		GameEventArgs gea = new GameEventArgs();
		gea.action = "game_paused";

		// Invoking an event with no subscribers would throw, so raising is skipped then.
		if(DataUpdate != null)
			DataUpdate(gea);
	}
		       
	// -------------------------------------------------------------------------
	public void Updated(GameEventArgs gea = null)
	{
		if(DataUpdate != null)
			DataUpdate(gea);
	}
}
