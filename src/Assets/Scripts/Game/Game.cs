/*
 * Runs one card level from setup to result screen, in either "puzzle" or "blitz" mode, and works
 * as the hub between the deck, the table of cards, the timer, the task panel, the streak counter
 * and the pop-ups. Start splits one random set of faces between deck and table and subscribes to
 * their events. NextCard, OpenCardReplaced, SaveCardMove, CheckMatch and CheckMatchBlitz then
 * react to each move: they score it, record it for undo, and drive tutorials and highlights. Level
 * end runs through TimeFinished, GameOver, TableFinished or DeckFinished; each calls LevelSummary
 * before CheckRealization, because the second reads the LevelModel fields the first writes.
 * FinPanel then shows the win or lose panel.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Collections;
using Amf;

public class Game : MonoBehaviour {
	public GameObject elf_anim_pf;
	public GameObject tutorial_view_pf;
	public GameObject tutorial_view_mobile_pf;
	public GameObject ferry_friend_helper_pf;

	public GameObject bottom_left_anchor;
	public GameObject pop_ups_controller, deck, table_with_cards, series_counter, level_time, task_info;
	public UISprite bottom_deck_ui, bottom_boosters_ui, bottom_wild_ui;
	public GameObject undo_btn_go, buy_cards_btn_go, end_level_btn_go;
	public UISprite deck_puzzle_right_decor, wild_puzzle_right_decor, deck_blitz_right_decor, deck_blitz_left_panel, boosters_left_decor, boosters_top_decor;
	public UIPanel sand_decor_puzzle, sand_decor_blitz;
	public PointsIngame points;
	public BoxCollider colliderBlocker;

	[HideInInspector]
	public bool elf_booster = false;
	public GameObject tooltip_pf;
	public GameObject tooltip_phones_pf;
	/// <summary>
	/// Tooltips opened by holding the undo button; null until RemoveAllTooltips first runs, which
	/// replaces it with a fresh list each time.
	/// </summary>
	private List<GameObject> openedTooltips;
	
	/// <summary>
	/// Signature shared by WildCollected, which is raised with the wild card taken from the table
	/// or from the deck.
	/// </summary>
	public delegate void SendEvent(Card this_card);
	public event SendEvent WildCollected;

	/// <summary>
	/// The _pop_ups_controller_cs.
	/// Set by Start() method.
	/// </summary>
	[HideInInspector]
	public PopUpsControllerGame _pop_ups_controller_cs;
	private TableWithCards _table_with_cards_cs;
	private Deck _deck_cs;
	[HideInInspector]
	public TaskInfo _task_info_cs;	
	private SeriesCounter _series_counter_cs;
	[HideInInspector]
	public LevelTime _level_time_cs;
	private UndoBtn _undo_btn;
	private int _prev_depth = 0;
	/// <summary>
	/// Undo stack of move labels ("deck", "deck wood", "wild_card", "table double", "table killed",
	/// "table wood"); UndoCore pops the last one and reverses that kind of move.
	/// </summary>
	private List<string> _moves_history;
	/// <summary>
	/// Streak value saved before each recorded move, kept in step with _moves_history so that
	/// UndoCore can restore the counter.
	/// </summary>
	private List<int> _streak_history;
	/// <summary>
	/// Cards matched in a row since the last deck draw; NextCard sets it back to 0 when
	/// reset_series is set, and UndoCore sets it from the restored streak.
	/// </summary>
	private int _cards_in_a_row;
	private bool _highlight_matched;
	private bool _undo_booster;
	/// <summary>
	/// True until the first match unlocks the undo button; set back to true whenever the move
	/// history empties, so the next match unlocks the button again.
	/// </summary>
	private bool _first_round;
	private bool _highlight_deck;
	/// <summary>
	/// Free undos left: 1 by default and 2 with the undo booster. At zero the button switches to
	/// buy mode and each further undo is charged to the player's cash.
	/// </summary>
	private int _undo_moves;
	private float _points_multiplier;
	/// <summary>
	/// Faces of wild cards picked up this level; on a puzzle result they are either saved as items
	/// (win) or have their item quantity zeroed (loss).
	/// </summary>
	private List<string> _collected_wild_cards;
	/// <summary>
	/// Table cards matched in puzzle mode, pushed in the same order as the table entries of
	/// _moves_history, so the last one is the card a table undo restores.
	/// </summary>
	private List<Card> _cards_killed;
	/// <summary>
	/// Tutorial overlays now on screen; most handlers clear them all before showing new ones.
	/// </summary>
	private List<GameObject> _tutorials_views;
	/// <summary>
	/// Per-tutorial show counters, keyed by the tutorial numbers tested below; only keys 3, 4 and 6
	/// are read, each to show its tutorial once.
	/// </summary>
	private Dictionary<int, int> _tut_counter;
	/// <summary>
	/// Incidental booster card already shown in the 13/14 tutorial, so that the tutorial appears
	/// once per new booster card.
	/// </summary>
	private Card _ib_card;
	
	private IncidentalBoosterController ib_controller;
	
	/// <summary>
	/// Set when the table is cleared or the level ends; it blocks highlights and the deck-finished
	/// check after the last move.
	/// </summary>
	private bool _game_over;
	private GameObject ferry_friend_go;
	
	[HideInInspector]
	public GameObject taskClickTutorial;
	
	[HideInInspector]
	public CardOperations cardOperations;
		
	/// <summary>
	/// Set by Start.
	/// Needed to communicate with HUD elements (boosters, cure buttons etc.).
	/// </summary>
	private HUDGame hudGame;
	
	private RemoteManager _remote_manager;
	
	/// <summary>
	/// Tutorial steps already shown on the blitz tutorial level; a step counts as done once its key
	/// is present.
	/// </summary>
	private Dictionary<string, bool> level13TutorialCounter;
	
	// Use this for initialization
	void Start () {
		// Resets the per-level flags shared through LevelModel, and keeps the level paused until
		// the opening panels close.
		LevelModel.Instance.isBuyer = false;
		LevelModel.Instance.iceCures = 0;
		LevelModel.Instance.PauseLevel(true);
		
		cardOperations = new CardOperations();
		
		StartCoroutine(StartIE());
	}
	
	
	/// <summary>
	/// Setup runs as a coroutine so it can wait for the end of the first frame; components found on
	/// the referenced objects are then read after the scene's Start calls of that frame.
	/// </summary>
	private IEnumerator StartIE()
	{
		yield return new WaitForEndOfFrame();
		
		// Screen heights of 800 or more, or exactly 768, keep the desktop tutorial prefab; any
		// other height uses the mobile one.
		if(AppConfig.Instance.screenHeight >= 800f || AppConfig.Instance.screenHeight == 768f)
		{
		}
		else
		{
			tutorial_view_pf = tutorial_view_mobile_pf;
		}
		AppConfig.Instance.Console();
		
		LevelModel.Instance.has_friend_helped = false;
		
		_pop_ups_controller_cs = pop_ups_controller.GetComponent<PopUpsControllerGame>();
		// Shows the waiting indicator while the level is built.
		NGUITools.SetActive(_pop_ups_controller_cs.waiting.gameObject, true);
		
		LevelModel.Instance.gold_won = 0;
		LevelModel.Instance.is_treasure_won = false;
		LevelModel.Instance.has_advanced_level = false;
		LevelModel.Instance.score = 0;
		LevelModel.Instance.has_friend_helped = false;
		LevelModel.Instance.totalLevelTimeLeft = 0f;
		LevelModel.Instance.wood_cured = false;
		LevelModel.Instance.cardsLeftInDeck = 0;
		
		_points_multiplier = 1f;
		_moves_history = new List<string>();
		_streak_history = new List<int>();
		_collected_wild_cards = new List<string>();
		_cards_killed = new List<Card>();
		_tutorials_views = new List<GameObject>();
		_tut_counter = new Dictionary<int, int>();
		// Only keys added here may be read through the indexer later; reading any other key
		// throws.
		_tut_counter.Add(3,0);
		_tut_counter.Add(4,0);
		_tut_counter.Add(6,0);
		_tut_counter.Add(10,0);
		_tut_counter.Add(13,0);
		_tut_counter.Add(14,0);
		_tut_counter.Add(15,0);
		_tut_counter.Add(16,0);
		_tut_counter.Add(17,0);
		_cards_in_a_row = 0;
		_highlight_matched = false;
		_undo_booster = false;
		_first_round = true;
		_highlight_deck = false;
		_ib_card = null;		
		level13TutorialCounter = new Dictionary<string, bool>();

		_undo_moves = 1;
		elf_booster = false;

		_level_time_cs = level_time.GetComponent<LevelTime>();
		_task_info_cs = task_info.GetComponent<TaskInfo>();
		//getting reference and creating event listener for series counter
		_series_counter_cs = series_counter.GetComponent<SeriesCounter>();
		_series_counter_cs.StreakCompleted += StreakTaskCompleted;
		_series_counter_cs.turnBonus();
		
		// In puzzle mode the table size is the count of the level's card layout; blitz uses the
		// separate cards_table count.
		int number_of_deck_cards = LevelModel.Instance.level.cards_deck;
		int number_of_table_cards = LevelModel.Instance.level.cards.Count;
		int cards_in_game = number_of_deck_cards + number_of_table_cards;
		if(LevelModel.Instance.level.mode == "blitz")
		{
			number_of_deck_cards = LevelModel.Instance.level.cards_deck;
			number_of_table_cards = LevelModel.Instance.level.cards_table;
			cards_in_game = number_of_deck_cards + number_of_table_cards;
		}


		// One random face set is drawn for the whole level and split. With 20 deck and 28 table
		// cards, indices 0–19 go to the deck and 20–47 to the table.
		string[] cards_faces = cardOperations.generateRandomFaces(cards_in_game);
		string[] deck_faces = new string[number_of_deck_cards];
		string[] table_faces = new string[number_of_table_cards];
		Array.Copy(cards_faces, 0, deck_faces, 0, number_of_deck_cards);
		Array.Copy(cards_faces, number_of_deck_cards, table_faces, 0, number_of_table_cards);
		
		
		_deck_cs = deck.gameObject.GetComponent<Deck>();
		_deck_cs.pop_ups_controller_game = _pop_ups_controller_cs;
		_deck_cs.min_depth = 0;
		// Both modes subscribe to the same deck events; only puzzle also gets the task panel and
		// forwards wild cards collected from the deck.
		if(LevelModel.Instance.level.mode == "blitz")
		{
			_deck_cs.buildMe(deck_faces, "blitz");	
			_deck_cs.NextCardEv += NextCard;
			_deck_cs.OpenCardReplaced += OpenCardReplaced;	
			_deck_cs.DeckFinished += DeckFinished;		
		}
		else
		{
			_deck_cs.buildMe(deck_faces, "puzzle");
			_deck_cs.task_info = _task_info_cs;
			_deck_cs.NextCardEv += NextCard;
			_deck_cs.OpenCardReplaced += OpenCardReplaced;	
			_deck_cs.DeckFinished += DeckFinished;	
			_deck_cs.WildCardCollected += Handle_deck_csWildCardCollected;
		}

		_table_with_cards_cs = table_with_cards.gameObject.GetComponent<TableWithCards>();
		// Table depths start where the deck's end, so the deck must be built first.
		_table_with_cards_cs.min_depth = _deck_cs.max_depth;
		if(LevelModel.Instance.level.mode == "blitz")
		{
			_table_with_cards_cs.BuildMe(table_faces);
		}
		else
		{
			bool wild_cards_on = false;
			// Wild cards are placed on the table only when the player is on the furthest level
			// reached.
			if(PlayerModel.Instance.player.current_level == PlayerModel.Instance.player.max_level)
			{
				wild_cards_on = true;
			}
			_table_with_cards_cs.BuildMePuzzle(table_faces, _task_info_cs, wild_cards_on);
		}
		if(LevelModel.Instance.level.mode == "puzzle")
		{
			_table_with_cards_cs.CardSelected += CheckMatch;
		}
		else
		{
			_table_with_cards_cs.CardSelected += CheckMatchBlitz;
		}
		ClickSender cs = null;
		if(LevelModel.Instance.level.mode == "puzzle")
		{
			_task_info_cs.Init();
			_task_info_cs.TasksCompletedEv += AllTasksCompleted;
			
			cs = undo_btn_go.GetComponent<ClickSender>();
			cs.MouseClick += UndoMove;
			cs.MouseHold += UndoMoveHold;
			cs.is_locked = true;
			_undo_btn = undo_btn_go.GetComponent<UndoBtn>();
			
			_undo_booster = true;
					
			//task time
			_level_time_cs.Hide();
			
			// Task 2 starts a paused countdown with that task's value; task 4 passes its value to
			// the streak counter as its target.
			for(int i = 0; i < LevelModel.Instance.level.tasks.Count; i++)
			{
				if(LevelModel.Instance.level.tasks[i] == 2)
				{
					_level_time_cs.Show();
					_level_time_cs.Begin(LevelModel.Instance.level.tasks_values[i]);
					_level_time_cs.Pause();
					_level_time_cs.TimeFinishedEv += TimeFinished;
					_level_time_cs.TaskTimeCompletedEv += TaskTimeCompleted;
				}
				if(LevelModel.Instance.level.tasks[i] == 4)
				{
					_series_counter_cs.task_value = LevelModel.Instance.level.tasks_values[i];
				}
			}
		}
		if(LevelModel.Instance.level.mode == "blitz")
		{
			_level_time_cs.Show();
			_level_time_cs.Begin(LevelModel.Instance.level.level_time);
			_level_time_cs.TimeFinishedEv += TimeFinished;
		}
		
		List<string> selected_boosters = new List<string>();

		// Any pre-level booster marks the player as a buyer; owned permanent boosters for the mode
		// are then added to the same list.
		for(int i = 0; i < LevelModel.Instance.prelevel_boosters.Count; i++)
		{
			ItemVO item = LevelModel.Instance.prelevel_boosters[i];
			selected_boosters.Add(item.name);
			LevelModel.Instance.isBuyer = true;
		}
		if(LevelModel.Instance.level.mode == "blitz")
		{
			for(int i = 0; i < AppConfig.BLITZ_PERMANENT_BOOSTERS.Count; i++)
			{
				ItemVO item = AppModel.Instance.items_library[AppConfig.BLITZ_PERMANENT_BOOSTERS[i]];
				if(item.quantity > 0)
				{
					selected_boosters.Add(item.name);
				}
			}
		}
		else
		{
			for(int i = 0; i < AppConfig.PUZZLE_PERMANENT_BOOSTERS.Count; i++)
			{
				ItemVO item = AppModel.Instance.items_library[AppConfig.PUZZLE_PERMANENT_BOOSTERS[i]];
				if(item.quantity > 0)
				{
					selected_boosters.Add(item.name);
				}
			}
		}
		AddBoosters(selected_boosters);
		
		// The end-level and buy-cards buttons both end the level through GameOver; both stay
		// locked and hidden until the deck or table runs out.
		cs = end_level_btn_go.GetComponent<ClickSender>();
		cs.is_locked = true;
		cs.MouseClick += GameOver;
		NGUITools.SetActive(end_level_btn_go, false);
		cs = buy_cards_btn_go.GetComponent<ClickSender>();
		cs.is_locked = true;
		cs.MouseClick += GameOver;
		NGUITools.SetActive(buy_cards_btn_go, false);
		if(LevelModel.Instance.level.mode == "puzzle")
		{
			Panels();
		}
		AppModel.Instance.DataUpdate += AppModelUpdated;
		LevelModel.Instance.DataUpdate += LevelModelUpdated;

		// Moves made through the deck slot are recorded by SaveCardMove so they can be undone.
		_deck_cs.Slot_cs.SaveCardMove += SaveCardMove;
		
			ib_controller = _table_with_cards_cs.i_b_controller_go.GetComponent<IncidentalBoosterController>();
			ib_controller.IBAction += IBAdd;
		
		cs = end_level_btn_go.GetComponent<ClickSender>();
		cs.SetLabel(TextUtil.Instance.GetText("btn_end_level"), string.Empty);
		cs = buy_cards_btn_go.GetComponent<ClickSender>();
		cs.SetLabel(TextUtil.Instance.GetText("btn_buy_cards"), string.Empty);
		NGUITools.SetActive(_deck_cs.deck_counter_go, false);
		
		// The blitz layout has no wild panel: the deck background widens by 140 scaled units and
		// moves right by half of that, and the booster background narrows by 188 and moves right
		// by 94.
		if(LevelModel.Instance.level.mode == "blitz")
		{
			bottom_wild_ui.enabled = false;
			Vector3 deck_back_position = bottom_deck_ui.transform.localPosition;
			Vector3 deck_back_size = bottom_deck_ui.transform.localScale;
			deck_back_position.x += 70f * AppConfig.Instance.dialogsMulty;
			deck_back_size.x += 140f * AppConfig.Instance.dialogsMulty;
			bottom_deck_ui.transform.localPosition = deck_back_position;
			bottom_deck_ui.transform.localScale = deck_back_size;
			
			// Blitz starts its dealing animation at once; PauseGame then pauses or resumes the
			// timer to match the current pause state.
			StartCoroutine(_table_with_cards_cs.ShowCardsAnimation());
			PauseGame();
			NGUITools.SetActive(undo_btn_go, false);
			NGUITools.SetActive(_task_info_cs.gameObject, false);
			
			deck_puzzle_right_decor.enabled = false;
			wild_puzzle_right_decor.enabled = false;
			deck_blitz_right_decor.enabled = true;
			deck_blitz_left_panel.enabled = true;
			boosters_top_decor.enabled = false;
			boosters_left_decor.transform.localPosition += new Vector3(188f, 0f, 0f) * AppConfig.Instance.dialogsMulty;
			Vector3 boosters_back_position = bottom_boosters_ui.transform.localPosition;
			Vector3 boosters_deck_back_size = bottom_boosters_ui.transform.localScale;
			boosters_back_position.x += 94f * AppConfig.Instance.dialogsMulty;
			boosters_deck_back_size.x -= 188f * AppConfig.Instance.dialogsMulty;
			bottom_boosters_ui.transform.localPosition = boosters_back_position;
			bottom_boosters_ui.transform.localScale = boosters_deck_back_size;
			
			level_time.transform.localPosition += new Vector3(50f, -72.5f, 0f) * AppConfig.Instance.dialogsMulty;
			sand_decor_puzzle.enabled = false;
			sand_decor_blitz.enabled = true;
		}

		hudGame = table_with_cards.GetComponent<TableWithCards>().hud_game.GetComponent<HUDGame>();
		
		// The level-attempt statistic is sent one second after setup.
		yield return new WaitForSeconds(1f);
		AppModel.Instance.SendStats_post_level_attempts(LevelModel.Instance.level.number);
	}
			
	public void Panels()
	{
		StartCoroutine(PanelsIE());
	}

	
	/// <summary>
	/// The 0.2 second delay runs before a puzzle level opens its first panel; levels with a
	/// tutorial entry open the tutorial panel instead of the task panel.
	/// </summary>
	private IEnumerator PanelsIE()
	{
		yield return new WaitForSeconds(0.2f);
		
		if(AppConfig.Instance.TUTORIALS.ContainsKey(LevelModel.Instance.current_level))
		{
			_pop_ups_controller_cs.ShowPanel("tutorial");
		}
		else
		{
			_pop_ups_controller_cs.ShowPanel("task_panel");
		}
	}
	
	/// <summary>
	/// Arms the elf: the next table card clicked is handled by the elf branch of CheckMatch and
	/// removed whatever its value.
	/// </summary>
	public void ElfBooster()
	{
		elf_booster = true;
		_table_with_cards_cs.ViewfindersMode(true);
	}
	
	/// <summary>
	/// Applies the effect chosen by the incidental booster controller. The deck animations start
	/// from the booster card's position lifted by half the screen height in UI units.
	/// </summary>
	private void IBAdd(GameEventArgs gea)
	{
		if(gea.type == AppConfig.BOOST_EXTRA_CARDS)
		{
			Card ib_card = _table_with_cards_cs.i_b_controller_go.GetComponent<IncidentalBoosterController>().I_b_card;
			Vector3 ib_card_position = ib_card.transform.localPosition + 
				new Vector3(0, Screen.height * 0.5f * AppConfig.Instance.pixelSize, 0);
			_deck_cs.IBAddRemoveCards(ib_card_position, true);
			if(_pop_ups_controller_cs.Audio_Source != null)
			{
				_pop_ups_controller_cs.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("event_action_add_cards_positive"));
			}
		}
		else if(gea.type == AppConfig.BOOST_GOBLIN)
		{
			Card ib_card = _table_with_cards_cs.i_b_controller_go.GetComponent<IncidentalBoosterController>().I_b_card;
			// The number of cards uncovered comes from the first entry of i_b_strength.
			_table_with_cards_cs.UncoverXCards(LevelModel.Instance.level.i_b_strength[0], ib_card.transform.localPosition);
			if(_pop_ups_controller_cs.Audio_Source != null)
			{
				_pop_ups_controller_cs.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("event_action_flip_cards_positive_02"));
			}
		}
		else if(gea.type == AppConfig.BOOST_TAKE_AWAY_CARDS)
		{
			Card ib_card = _table_with_cards_cs.i_b_controller_go.GetComponent<IncidentalBoosterController>().I_b_card;
			Vector3 ib_card_position = ib_card.transform.localPosition + 
				new Vector3(0, Screen.height * 0.5f * AppConfig.Instance.pixelSize, 0);
			_deck_cs.IBAddRemoveCards(ib_card_position, false);
			if(_pop_ups_controller_cs.Audio_Source != null)
			{
				_pop_ups_controller_cs.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("event_action_remove_cards_negative"));
			}
		}
		else if(gea.type == AppConfig.BOOST_ANTI_GOBLIN)
		{
			Card ib_card = _table_with_cards_cs.i_b_controller_go.GetComponent<IncidentalBoosterController>().I_b_card;
			
			// Defaults to hiding 2 cards unless the level gives a second i_b_strength entry.
			int quantity = 2;
			if(LevelModel.Instance.level.i_b_strength != null && LevelModel.Instance.level.i_b_strength.Length > 1)
			{
				quantity = LevelModel.Instance.level.i_b_strength[1];
			}
			
			_table_with_cards_cs.HideXCards(quantity, ib_card.transform.localPosition);
			if(_pop_ups_controller_cs.Audio_Source != null)
			{
				_pop_ups_controller_cs.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("event_action_flip_cards_negative_02"));
			}
		}
	}
	
	/// <summary>
	/// Rolls 0–99 and shows the helper only when the remaining cards plus 5 equal the threshold
	/// exactly and the roll is at most the chance. A threshold of 8 fires with 3 cards left, and a
	/// chance of 30 passes on 31 of the 100 rolls.
	/// </summary>
	private void ShowFriendHelper()
	{
		if(AppConfig.Instance.FRIEND_HELPER.ContainsKey(LevelModel.Instance.current_level))
		{
			FriendHelperVO fhv = AppConfig.Instance.FRIEND_HELPER[LevelModel.Instance.current_level];
			
			int perc = UnityEngine.Random.Range(0, 100);
			
			if(_deck_cs.NumberOfRemainingCards() + 5 == fhv.card_threshold && perc <= fhv.chance)
			{
				ferry_friend_go = NGUITools.AddChild(gameObject, ferry_friend_helper_pf);
				Vector3 pos = new Vector3(-280f, -600f, -15f);
				ferry_friend_go.transform.localPosition = pos;
				FerryFriendHelper fhs = ferry_friend_go.GetComponent<FerryFriendHelper>();
				fhs.deck = _deck_cs;
			}
		}
	}

	/// <summary>
	/// Saves moves history to be used on undo button press.
	/// </summary>
	private void SaveCardMove(GameEventArgs gea)
	{
		// "use" is a card played from the deck slot, recorded as a deck move. Any other type takes
		// back the last recorded move, or advances the deck when nothing is recorded.
		if(gea.type == "use")
		{
			_moves_history.Add("deck");
			_streak_history.Add(_series_counter_cs.streak);
			_deck_cs.AddHistoryDeck();
		}
		else
		{
			if(_moves_history.Count > 0)
			{
				_moves_history.RemoveAt(_moves_history.Count-1);
				_streak_history.RemoveAt(_streak_history.Count-1);
			}
			else
			{
				_deck_cs.ForceNextCard();
			}
		}
		// After the history changes, the undo button's buy mode, lock and grey state are brought
		// in line with the free undos left and the remaining history.
		if(_undo_moves < 1)
		{
			_undo_btn.BuyMode(true);
		}
		if(_moves_history.Count < 1)
		{
			_first_round = true;
			_undo_btn.click_sender.is_locked = true;
			_undo_btn.GrayMe(true);
		}
		if(_highlight_matched)
		{
			_table_with_cards_cs.HighlightMatchingCards(_deck_cs.OpenCardsValues()[0]);
		}
		if(_highlight_deck)
		{
			bool move_possibility = _table_with_cards_cs.CheckMovePossibility(_deck_cs.OpenCardsValues());
			_deck_cs.TurnHighlight(!move_possibility);
		}
	}

	/// <summary>
	/// Level attempt finished event receiver.
	/// </summary>
	private void AppModelUpdated(GameEventArgs gea)
	{
		// An empty type reports the end of the attempt. Any other type is a booster name bought
		// from a panel, with int_data as its amount when positive, after which the level resumes.
		if(gea.type == string.Empty)
		{//game over
			FinPanel(gea.game_succes);
		}
		else
		{
			List<string> boosters = new List<string>();
			boosters.Add(gea.type);
			if(gea.int_data > 0)
			{
				AddBoosters(boosters, gea.int_data);
			}
			else
			{
				AddBoosters(boosters);
			}
			StartCoroutine(UnpauseIn2Secs());
		}
	}

	/// <summary>
	/// Resumes the level 1.5 seconds after a bought booster has been queued, which leaves time for
	/// AddBoostersIE's one-second delay.
	/// </summary>
	private IEnumerator UnpauseIn2Secs()
	{
		yield return new WaitForSeconds(1.5f);
		LevelModel.Instance.PauseLevel(false);
	}
	
	private void LevelModelUpdated(GameEventArgs gea)
	{
		// The game's pause or resume is applied only when no pop-up is open; open pop-ups manage
		// the pause themselves.
		if(gea.action == "game_paused")
		{
			if(_pop_ups_controller_cs.ActivatedPopUps() < 1)
			{
				PauseGame();
			}
		}
	}

	private void Handle_deck_csWildCardCollected (GameEventArgs event_data)
	{
		if( WildCollected != null)
		{
			WildCollected(event_data.selected_card);
		}
	}
	
	/// <summary>
	/// New boosters added by player.
	/// </summary>
	/// <param name='boosters'>
	/// This is a list of boosters codenames
	/// </param>
	private void AddBoosters(List<string> boosters, int param = 0)
	{
		StartCoroutine(AddBoostersIE(boosters, param));
	}
	
	/// <summary>
	/// Waits one second, then applies each booster by name; names not listed are ignored. param is
	/// only used for the friend extra-cards booster.
	/// </summary>
	private IEnumerator AddBoostersIE(List<string> boosters, int param = 0)
	{
		yield return new WaitForSeconds(1f);
		for(int i = 0; i < boosters.Count; i++)
		{
			if(boosters[i] == AppConfig.BOOST_EXTRA_CARDS)
			{
				AddCardsToDeck(5);
			}
			else if(boosters[i] == AppConfig.BOOST_EXTRA_JOKER)
			{
				_deck_cs.ExtraJoker();
			}
			else if(boosters[i] == AppConfig.BOOST_SAVE_CARD)
			{
				_deck_cs.SaveCardMode();
			}
			else if(boosters[i] == AppConfig.BOOST_EXTRA_TIME)
			{
				// Extra time adds 60 through the two-argument AddTime overload.
				_level_time_cs.AddTime(60,60);
			}
			else if(boosters[i] == AppConfig.BOOST_HIGHLIGHT_DECK)
			{
				_highlight_deck = true;
			}
			else if(boosters[i] == AppConfig.BOOST_UNDO)
			{
				// Sets the free undo count to 2 rather than adding to it.
				_undo_moves = 2;
			}
			else if(boosters[i] == AppConfig.BOOST_HIGHLIGHT_MATCHED)
			{
				_highlight_matched = true;
			}
			else if(boosters[i] == AppConfig.END_BOOST_EXTRA_CARDS)
			{
				AddCardsToDeck(AppConfig.END_EXTRA_CARDS_VALUE);
			}
			else if(boosters[i] == AppConfig.END_BOOST_EXTRA_TIME)
			{
				_level_time_cs.AddTime(AppConfig.END_EXTRA_TIME_VALUE);
			}
			else if(boosters[i] == AppConfig.Instance.FRIEND_BOOST_EXTRA_CARDS)
			{
				AddCardsToDeck(param);
			}
			else if(boosters[i] == AppConfig.BOOST_UNLOCK_ALL_SLOTES)
			{
				// Opens the deck slot twice and disables key cards, so none are left to unlock
				// slots.
				_deck_cs.OpenSlot();
				_deck_cs.OpenSlot();
				_table_with_cards_cs.DisableKeyCards();
			}
			else if(boosters[i] == AppConfig.BOOST_START_WITH_JOKER)
			{
				_deck_cs.StartWithJoker();
			}
			else if(boosters[i] == AppConfig.BOOST_ADD_JOKERS)
			{
				// Adds two jokers; the colour array stays all default ints.
				string[] cards_faces = {"JO","JO"};
				int[] cards_colors = new int[2];
				_deck_cs.ExtraCards(cards_faces, cards_colors);
			}
			else if(boosters[i] == AppConfig.BOOST_ADD_CARDS_AND_JOKERS)
			{
				AddCardsToDeck(2);
				
				string[] cards_faces = {"JO"};
				int[] cards_colors = new int[1];
				_deck_cs.ExtraCards(cards_faces, cards_colors);
			}
		}
	}

	/// <summary>
	/// Removes a card without moving it to the deck: it uncovers its children, opens a slot for a
	/// key card, scores it 1.5 times in blitz, and ends the level if the table is cleared.
	/// </summary>
	public void KillCardBlitz(Card c)
	{
		c.killed = true;
		for(int i=0; i<c.childs_ids.Count; i++)
		{
			_table_with_cards_cs.UncoverNextCard(c.childs_ids[i]);
		}
		if(c.Key)
		{
			_deck_cs.OpenSlot();
		}
		NGUITools.SetActive(c.gameObject, false);
		
		
		AddPointsEventArgs ev_data = new AddPointsEventArgs();
		ev_data.points_to_add = AppConfig.Instance.POINTS_UNIT;
		if(LevelModel.Instance.level.mode == "blitz")
		{
			ev_data.points_to_add = AppConfig.Instance.POINTS_UNIT * 1.5f;
		}
		ev_data.selected_card = c;
		ev_data.points_type = "table";
		AddPoints(ev_data);
		
		_game_over = _table_with_cards_cs.CheckGameOver();
		if(_game_over)
		{
			TableFinished();
		}
	}
	
	/// <summary>
	/// Removes a card from the table outside the normal match path (wild and elf). It applies the
	/// card's cures, wood tracking, points and booster counters. It does not record an undo entry.
	/// </summary>
	public void KillCard(Card c, bool totalKill = false)
	{
		Debug.Log("[Game] [KillCard] "+c.name + " | c.IsWoodMode() = "+c.IsWoodMode());
		
		// A cobweb card only loses its cobweb on the first hit and stays on the table, unless
		// totalKill asks for full removal.
		if(c.Cobweb())
		{
			c.CureCobweb();
			_table_with_cards_cs.Active_cobweb_cards_quantity--;
			
			//check if all cobweb cards where cured to uncurse boosters
            hudGame.CheckCureBoostersActual();
		
            if(!totalKill)
            {
                return;
            }
		}
		
		c.killed = true;
		if(c.Goal())
		{
			LevelModel.Instance.active_goal_cards--;
			if(_pop_ups_controller_cs.Audio_Source != null)
			{
				_pop_ups_controller_cs.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("goldcard"));
			}
		}
		for(int i=0; i<c.childs_ids.Count; i++)
		{
			_table_with_cards_cs.UncoverNextCard(c.childs_ids[i]);
		}
		if(c.Wax_cure())
		{
			_table_with_cards_cs.CureWax();
			c.TurnWaxCure(false);
		}
		if(c.Infected_cure())
		{
			_table_with_cards_cs.CureInfected(c);
			c.TurnInfectedCure(false);
		}
		if(c.Sand_cure())
		{
			_table_with_cards_cs.CureSand(c);
			c.TurnSandCure(false);
		}
		if(c.Ice_cure())
		{
			_table_with_cards_cs.CureIce(c);
			c.TurnIceCure(false);
		}
		
		// While wood is uncured, a removed card is dropped from the table container's wood list if
		// its id is there.
		if(!LevelModel.Instance.wood_cured)
		{
			if(_table_with_cards_cs._tcc_cs.wood_cards.Count > 0)
			{
				int index=-1;
				for(int i = 0; i < _table_with_cards_cs._tcc_cs.wood_cards.Count; i++)
				{
					if(c.id == _table_with_cards_cs._tcc_cs.wood_cards[i])
					{
						index = i;
						break;
					}
				}
				Debug.Log("wood found card = "+index);
				if(index > -1)
				{
					_table_with_cards_cs._tcc_cs.wood_cards.RemoveAt(index);
				}
			}
		}
		
		// Scored at the plain unit, with no blitz multiplier; AddPoints still applies the streak
		// multiplier.
		AddPointsEventArgs ev_data = new AddPointsEventArgs();
		ev_data.points_to_add = AppConfig.Instance.POINTS_UNIT;
		ev_data.selected_card = c;
		ev_data.points_type = "table";
		AddPoints(ev_data);
		
		_game_over = _table_with_cards_cs.CheckGameOver();
		if(_game_over)
		{
			TableFinished();
		}

        //check if all cobweb cards where cured to uncurse boosters
        hudGame.CheckCureBoostersActual();
				
		//if key incidental booster mode
		if(c._ib_mode)
		{			
			_table_with_cards_cs.i_b_controller_go.GetComponent<IncidentalBoosterController>().ExecuteBonus();
		}		
		
		// Every removed card advances the incidental booster counter; a card in booster mode also
		// fires its bonus first.
		_table_with_cards_cs.i_b_controller_go.GetComponent<IncidentalBoosterController>().IncreaseCounter();
		
		if(c.Key)
		{
			_deck_cs.OpenSlot();
		}
	}
	
	/// <summary>
	/// Plays a stored wild card as the deck's open card and drops its face from the collected list,
	/// so it is neither saved nor cleared at level end.
	/// </summary>
	public void WildCardUsed(Card c)
	{
		_deck_cs.NextCardWild(c);
		
		for(int i = 0; i < _collected_wild_cards.Count; i++)
		{
			if(_collected_wild_cards[i] == c.getFace())
			{
				_collected_wild_cards.RemoveAt(i);
			}
		}
	}
	
	public void HighlightMatchedCards()
	{
		if(_highlight_matched)
		{
			_table_with_cards_cs.HighlightMatchingCards(_deck_cs.OpenCardsValues()[0]);
		}
	}
	
	/// <summary>
	/// Adds random cards to the deck. The deck counter comes back and the end buttons hide, since
	/// there are moves again.
	/// </summary>
	private void AddCardsToDeck(int quantity)
	{
		string[] cards_faces = cardOperations.generateRandomFaces(quantity);
		int[] cards_colors = cardOperations.generateRandomColors(quantity);
		_deck_cs.ExtraCards(cards_faces, cards_colors);

		NGUITools.SetActive(_deck_cs.deck_counter_go, true);
		NGUITools.SetActive(end_level_btn_go, false);
		NGUITools.SetActive(buy_cards_btn_go, false);
	}
	
	/// <summary>
	/// Despite the name it follows LevelModel.is_paused. When paused it freezes the timer and
	/// booster controller. When resumed with no pop-ups open, it restarts them, or starts the
	/// dealing animation on the first resume, then refreshes the deck UI and tutorials.
	/// </summary>
	private void PauseGame()
	{
		if(LevelModel.Instance.is_paused)
		{
			_level_time_cs.Pause();
			_table_with_cards_cs.i_b_controller_go.GetComponent<IncidentalBoosterController>().Pause = true;
		}
		else
		{
			if(_pop_ups_controller_cs.ActivatedPopUps() > 0)
			{
				return;
			}
			if(_table_with_cards_cs.Start_animation_finished)
			{
				_level_time_cs.Resume();
				_table_with_cards_cs.i_b_controller_go.GetComponent<IncidentalBoosterController>().Pause = false;
			}
			// With the deck empty the counter and end buttons are left as DeckFinished set them.
			if(_deck_cs.NumberOfRemainingCards() < 1)
			{
				return;
			}
			if(_table_with_cards_cs.Start_animation_finished)
			{
				NGUITools.SetActive(_deck_cs.deck_counter_go, true);
				NGUITools.SetActive(end_level_btn_go, false);
				NGUITools.SetActive(buy_cards_btn_go, false);
				if(_highlight_deck)
				{
					bool move_possibility_h = _table_with_cards_cs.CheckMovePossibility(_deck_cs.OpenCardsValues());
					_deck_cs.TurnHighlight(!move_possibility_h);
				}
			}
			else
			{
				StartCoroutine(_table_with_cards_cs.ShowCardsAnimation());
				_task_info_cs.ShowIcons();
			}

			// First-round tutorials appear only once the deal animation has finished.
			if(_first_round && _table_with_cards_cs.Start_animation_finished)
			{
				Tut_2_6();
			}			
			// The level 3 overlay shows once, tracked by _tut_counter[3].
			if(LevelModel.Instance.current_level == 3 && !LevelModel.Instance.is_paused)
			{
				if(_table_with_cards_cs.Start_animation_finished && _tut_counter[3] < 1)
				{
					_tut_counter[3]++;
					
					GameObject tv_go = NGUITools.AddChild(gameObject, tutorial_view_pf);
					_tutorials_views.Add(tv_go);
					TutorialView tv_cs = tv_go.GetComponent<TutorialView>();
					string t = TextUtil.Instance.GetText("arrow_tut_3");
					tv_cs.DressMe(t, 3, table_with_cards);
				}
			}
		}
	}
	
	private void Tut_17()
	{		
	}
	
	/// <summary>
	/// Blitz tutorial for level 11 only. Each call shows at most one step, in the fixed order
	/// matched card, deck, key card, time line, time counter. A step whose condition fails is
	/// skipped without being marked, so it is tried again on the next call.
	/// </summary>
	public void Tut_Blitz()
	{
		if(LevelModel.Instance.current_level != 11)
		{
			return;
		}
		
		GameObject tv_go;
		TutorialView tv_cs;
		string t;
		
		TableCardsContainer tcc = null;
		
		if(!level13TutorialCounter.ContainsKey("matched_card"))
        {
            List<Card> possible_cards = _table_with_cards_cs.MatchingCards(_deck_cs.OpenCardsValues()[0]);
            if(possible_cards.Count > 0)
            {
                RemoveAllTutorialViews();
                
                tv_go = NGUITools.AddChild(table_with_cards, tutorial_view_pf);
                _tutorials_views.Add(tv_go);
                tv_cs = tv_go.GetComponent<TutorialView>();
                t = TextUtil.Instance.GetText("arrow_tut_10_A");
                tv_cs.DressMe(t, 22, possible_cards[0].gameObject);
                
                level13TutorialCounter["matched_card"] = true;
                return;
            }
        }
        
		if(!level13TutorialCounter.ContainsKey("deck"))
        {
            bool has_move = _table_with_cards_cs.CheckMovePossibility(_deck_cs.OpenCardsValues());
            if(!has_move)
            {
                RemoveAllTutorialViews();
                
                tv_go = NGUITools.AddChild(gameObject, tutorial_view_pf);
                _tutorials_views.Add(tv_go);
                tv_cs = tv_go.GetComponent<TutorialView>();
                t = TextUtil.Instance.GetText("arrow_tut_10_B");
                tv_cs.DressMe(t, 23, deck);
                
                level13TutorialCounter["deck"] = true;
                return;
            }
        }
        
		// Existing overlays are cleared even when no visible key card is found; the call then goes
		// on to the time-line step.
		if(!level13TutorialCounter.ContainsKey("key_card"))
        {
            RemoveAllTutorialViews();
            
            tcc = _table_with_cards_cs.table_cards_container.GetComponent<TableCardsContainer>();
            List<Card> vc = tcc.VisibleCards();
            Card kc = null;
            for(int i = 0; i < vc.Count; i++)
            {
                if(vc[i].IsKeyMode())
                {
                    kc = vc[i];
                    break;
                }
            }
            if(kc != null)
            {
                tv_go = NGUITools.AddChild(table_with_cards, tutorial_view_pf);
                _tutorials_views.Add(tv_go);
                tv_cs = tv_go.GetComponent<TutorialView>();
                t = TextUtil.Instance.GetText("arrow_tut_10_D");
                tv_cs.DressMe(t, 21, kc.gameObject);
                
                level13TutorialCounter["key_card"] = true;
                return;
            }
        }
		
		if(!level13TutorialCounter.ContainsKey("time_line"))
        {
            RemoveAllTutorialViews();
            
            tcc = _table_with_cards_cs.table_cards_container.GetComponent<TableCardsContainer>();
            
            tv_go = NGUITools.AddChild(table_with_cards, tutorial_view_pf);
            _tutorials_views.Add(tv_go);
            tv_cs = tv_go.GetComponent<TutorialView>();
            t = TextUtil.Instance.GetText("arrow_tut_10_C");
            tv_cs.DressMe(t, 20, tcc.GetBlitzCardForTutorial().gameObject, tcc.time_line.gameObject);
            
            level13TutorialCounter["time_line"] = true;
            return;
        }
        
		if(!level13TutorialCounter.ContainsKey("time_counter"))
        {
            RemoveAllTutorialViews();
            
            tv_go = NGUITools.AddChild(gameObject, tutorial_view_pf);
            _tutorials_views.Add(tv_go);
            tv_cs = tv_go.GetComponent<TutorialView>();
            t = TextUtil.Instance.GetText("arrow_tut_10_E");
            tv_cs.DressMe(t, 24, deck);
            
            level13TutorialCounter["time_counter"] = true;
            return;
        }
	}
	
	/// <summary>
	/// When the booster controller's card differs from the one remembered, both booster tutorials
	/// point at the new card. A null card is remembered too, so the next real card shows them
	/// again.
	/// </summary>
	private void Tut_13_14()
	{
		if(_ib_card != _table_with_cards_cs.i_b_controller_go.GetComponent<IncidentalBoosterController>().I_b_card)
		{
			_ib_card = _table_with_cards_cs.i_b_controller_go.GetComponent<IncidentalBoosterController>().I_b_card;
			if(_ib_card != null)
			{
				GameObject tv_go = NGUITools.AddChild(table_with_cards, tutorial_view_pf);
				_tutorials_views.Add(tv_go);
				TutorialView tv_cs = tv_go.GetComponent<TutorialView>();
				string t = TextUtil.Instance.GetText("arrow_tut_13");
				tv_cs.DressMe(t, 13, table_with_cards, _ib_card.gameObject);
				
				tv_go = NGUITools.AddChild(table_with_cards, tutorial_view_pf);
				_tutorials_views.Add(tv_go);
				tv_cs = tv_go.GetComponent<TutorialView>();
				t = TextUtil.Instance.GetText("arrow_tut_14");
				tv_cs.DressMe(t, 14, table_with_cards, _ib_card.gameObject);
			}
		}
	}
	
	/// <summary>
	/// First-round hints, only while the deck has an open card: on levels 1–3 an arrow to a
	/// matching table card or else to the deck, on levels 4–5 a deck arrow when no move exists, and
	/// on level 5 a one-time joker hint.
	/// </summary>
	private void Tut_2_6()
	{
		if(_deck_cs._selected_card_id < 0)
		{
			return;
		}
		
		List<Card> possible_cards = _table_with_cards_cs.MatchingCards(_deck_cs.OpenCardsValues()[0]);

		if(LevelModel.Instance.current_level == 1)
		{
			if(possible_cards.Count > 0)
			{
				GameObject tv_go = NGUITools.AddChild(table_with_cards, tutorial_view_pf);
				_tutorials_views.Add(tv_go);
				TutorialView tv_cs = tv_go.GetComponent<TutorialView>();
				string t = TextUtil.Instance.GetText("arrow_tut_1");
				tv_cs.DressMe(t, 1, table_with_cards, possible_cards[0].gameObject);
			}
			else
			{
				GameObject tv_go = NGUITools.AddChild(gameObject, tutorial_view_pf);
				_tutorials_views.Add(tv_go);
				TutorialView tv_cs = tv_go.GetComponent<TutorialView>();
				string t = TextUtil.Instance.GetText("arrow_tut_2");
				tv_cs.DressMe(t, 2, deck);
			}
		}
		else if(LevelModel.Instance.current_level < 4)
		{
			if(possible_cards.Count > 0)
			{
				GameObject tv_go = NGUITools.AddChild(table_with_cards, tutorial_view_pf);
				_tutorials_views.Add(tv_go);
				TutorialView tv_cs = tv_go.GetComponent<TutorialView>();
				string t = "";
				tv_cs.DressMe(t, 18, table_with_cards, possible_cards[0].gameObject);
			}
			else
			{
				GameObject tv_go = NGUITools.AddChild(gameObject, tutorial_view_pf);
				_tutorials_views.Add(tv_go);
				TutorialView tv_cs = tv_go.GetComponent<TutorialView>();
				string t = TextUtil.Instance.GetText("arrow_tut_2");
				tv_cs.DressMe(t, 2, deck);
			}
		}
		else if(LevelModel.Instance.current_level < 6)
		{
			bool has_move = _table_with_cards_cs.CheckMovePossibility(_deck_cs.OpenCardsValues());
			
			if(!has_move)
			{
				GameObject tv_go = NGUITools.AddChild(gameObject, tutorial_view_pf);
				_tutorials_views.Add(tv_go);
				TutorialView tv_cs = tv_go.GetComponent<TutorialView>();
				string t = "";
				tv_cs.DressMe(t, 19, deck);				
			}
		}
		
		if(LevelModel.Instance.current_level == 5)
		{
			bool has_move = _table_with_cards_cs.CheckMovePossibility(_deck_cs.OpenCardsValues());
			if(!has_move)
			{
				if(_tut_counter[6] < 1)
				{
					_tut_counter[6]++;
					GameObject tv_go = NGUITools.AddChild(gameObject, tutorial_view_pf);
					_tutorials_views.Add(tv_go);
					TutorialView tv_cs = tv_go.GetComponent<TutorialView>();
					string t = TextUtil.Instance.GetText("arrow_tut_6");
					tv_cs.DressMe(t, 6, deck, _deck_cs.joker_container);
				}				
			}
		}
	}
	
	/// <summary>
	/// Destroys every overlay and starts a new list; views destroyed elsewhere are cleared by this
	/// reset.
	/// </summary>
	private void RemoveAllTutorialViews()
	{
		for(int i=0; i<_tutorials_views.Count; i++)
		{
			GameObject.Destroy(_tutorials_views[i]);
		}
		_tutorials_views = new List<GameObject>();
	}
	
	/// <summary>
	/// Marks the streak task (4) as done. In puzzle this follows the counter's bonus mode; in blitz
	/// it holds only on the furthest level reached with no stars for the level before it.
	/// </summary>
	private void StreakTaskCompleted()
	{
		bool completed = _series_counter_cs.bonus_mode;
		if(LevelModel.Instance.level.mode == "blitz")
		{
			completed = false;
			if(PlayerModel.Instance.player.max_level == PlayerModel.Instance.player.current_level)
			{
				if(PlayerModel.Instance.player.stars.ContainsKey(PlayerModel.Instance.player.current_level-1))
				{
					completed = false;
				}
				else
				{
					completed = true;
				}
			}	
		}
		if(completed)
		{
			_task_info_cs.TaskCompleted(4);//streak
		}
	}
	
	private void TaskTimeCompleted()
	{
		_task_info_cs.TaskCompleted(2);
	}
	
	/// <summary>
	/// Handles the deck's next card. reset_series marks a draw: it is recorded for undo and the
	/// streak is reset, and the same flag also drives the undo unlock, missed-move check and wood
	/// growth below.
	/// </summary>
	private void NextCard(NextCardEventArgs ev_data)
	{
		RemoveAllTutorialViews();
		if(ev_data.reset_series)
		{
			if(_moves_history != null)
			{
				_moves_history.Add("deck");
			}
			if(_undo_btn != null)
			{
				_undo_btn.GrayMe(false);
			}
			
			if(_streak_history != null)
			{
				_streak_history.Add(_series_counter_cs.streak);
			}
			
			_cards_in_a_row = 0;
			LevelModel.Instance.streak = _cards_in_a_row;
			_series_counter_cs.UpdateS(_cards_in_a_row);
		}
		
		if(_highlight_matched)
		{
			_table_with_cards_cs.HighlightMatchingCards(ev_data.card_value);
		}
		
		if(_undo_booster && ev_data.reset_series)
		{
			if(_first_round)
			{
				ClickSender cs = undo_btn_go.GetComponent<ClickSender>();
				cs.is_locked = false;
				_undo_btn.BuyMode(false);
				if(_undo_moves < 1)
				{
					_undo_btn.BuyMode(true);
				}
				_undo_btn.GrayMe(false);
			}
			
			// When the previous open card still had a table match, the undo button blinks and the
			// missed-move sound plays.
			if(ev_data.check_missed_move)
			{
				bool isMiss = _table_with_cards_cs.CheckMissedMove(ev_data.prev_card_value);
				if(isMiss)
				{
					_undo_btn.Blink();
					if(_pop_ups_controller_cs.Audio_Source != null)
					{
						_pop_ups_controller_cs.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("missed-move"));
					}
				}
			}
		}
		
		//blitz tutorial Tut_Blitz()
		if(LevelModel.Instance.level.mode == "blitz")
		{
			Tut_Blitz();
	
			//highlight deck blitz
			if(_highlight_deck)
			{
				bool move_possibility_h = _table_with_cards_cs.CheckMovePossibility(ev_data.cards_values);
				_deck_cs.TurnHighlight(!move_possibility_h);
			}
		}
		//highlight deck
		else if(_highlight_deck)
		{
			List<string> o_cards_val = new List<string>();
			o_cards_val.Add(ev_data.card_value);
			bool move_possibility = _table_with_cards_cs.CheckMovePossibility(o_cards_val);
			_deck_cs.TurnHighlight(!move_possibility);
		}
		
		// While wood is growing, each draw adds a piece and relabels the entry just pushed to
		// "deck wood", so undo also removes that piece; _moves_history is not empty here because
		// reset_series pushed to it above.
		if(ev_data.reset_series && !LevelModel.Instance.wood_cured && LevelModel.Instance.actual_wood_pieces < LevelModel.Instance.level.quantity_of_wood_pieces)
		{
			_moves_history[_moves_history.Count-1] = "deck wood";
			LevelModel.Instance.actual_wood_pieces++;
			_table_with_cards_cs.AddWood();
		}

		Tut_2_6();
		// An ace as the open card shows its slot tutorial on every occurrence.
		if(ev_data.card_value == "A")
		{
			GameObject tv_go = NGUITools.AddChild(gameObject, tutorial_view_pf);
			_tutorials_views.Add(tv_go);
			TutorialView tv_cs = tv_go.GetComponent<TutorialView>();
			string t = TextUtil.Instance.GetText("arrow_tut_5");
			tv_cs.DressMe(t, 5, deck, _deck_cs.slot_1.gameObject);
		}
		
		ShowFriendHelper();
	}
	
	/// <summary>
	/// Keeps the undo history in step when the open card is swapped: "remove" pops the last move,
	/// and anything else pushes a deck move with the current streak.
	/// </summary>
	private void OpenCardReplaced(NextCardEventArgs ev_data)
	{
		RemoveAllTutorialViews();
		if(ev_data.add_remove == "remove")
		{
			if(_moves_history.Count > 0)
			{
				_moves_history.RemoveAt(_moves_history.Count-1);
				_streak_history.RemoveAt(_streak_history.Count-1);
			}
			if(_undo_moves < 1)
			{
				_undo_btn.BuyMode(true);
			}
			if(_moves_history.Count < 1)
			{
				_first_round = true;
				_undo_btn.click_sender.is_locked = true;
				_undo_btn.GrayMe(true);
			}			
		}
		else
		{
			if(_moves_history != null)
			{
				_moves_history.Add("deck");
			}
			if(_undo_btn != null)
			{
				_undo_btn.GrayMe(false);
			}
			_streak_history.Add(_series_counter_cs.streak);
		}
		if(_highlight_matched)
		{
			_table_with_cards_cs.HighlightMatchingCards(ev_data.card_value);
		}
		if(_highlight_deck)
		{
			bool move_possibility = _table_with_cards_cs.CheckMovePossibility(_deck_cs.OpenCardsValues());
			_deck_cs.TurnHighlight(!move_possibility);
		}
		
		Tut_2_6();
	}
	
	/// <summary>
	/// Blitz click handler: a non-zero comparison result is a match, and that result is passed on
	/// to the deck's slot move. A miss only refreshes the counter and highlights, and the run is
	/// not reset until the next deck draw.
	/// </summary>
	private void CheckMatchBlitz(Card c)
	{
		RemoveAllTutorialViews();
		
		int compare_result = _deck_cs.CheckComparedCards(c);
		if(compare_result != 0)
		{
			if(_pop_ups_controller_cs.Audio_Source != null)
			{
				_pop_ups_controller_cs.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("match-card"));
			}
			
			c.killed = true;
			
			_cards_in_a_row++;
			for(int i=0; i<c.childs_ids.Count; i++)
			{
				_table_with_cards_cs.UncoverNextCard(c.childs_ids[i]);
			}
			
			// Target in the deck's space: 75 scaled units left, and up by half the screen height
			// in UI units less 55 scaled units.
			Vector3 target_position = c.transform.localPosition - new Vector3(75f*AppConfig.Instance.dialogsMulty, - Screen.height * 0.5f *AppConfig.Instance.pixelSize + 55f * AppConfig.Instance.dialogsMulty, 0f);
			// Depth 100 above the table's highest keeps the flying card drawn over every table
			// card.
			int min_depth = _table_with_cards_cs.max_depth+100;
			_deck_cs.AddAndMoveCardToSlot(c, target_position, compare_result, min_depth);
			
			// A key card opens a slot only while the deck still has cards.
			if(c.Key && _deck_cs.NumberOfRemainingCards() > 0)
			{
				_deck_cs.OpenSlot();
			}
			NGUITools.SetActive(c.gameObject, false);
			
			AddPointsEventArgs ev_data = new AddPointsEventArgs();
			ev_data.points_to_add = AppConfig.Instance.POINTS_UNIT;
			if(LevelModel.Instance.level.mode == "blitz")
			{
				ev_data.points_to_add = AppConfig.Instance.POINTS_UNIT * 1.5f;
			}
			ev_data.selected_card = c;
			ev_data.points_type = "table";
			AddPoints(ev_data);
			
			
            // Extra time is granted whenever the table reports its time line as reached.
            if(_table_with_cards_cs.CheckTimeLine())
            {
                _level_time_cs.AddTime(LevelModel.Instance.level.time_bonus);
            }
			
			
			
			_game_over = _table_with_cards_cs.CheckGameOver();
			if(_game_over)
			{
				TableFinished();
			}
		}
		
		
		_series_counter_cs.UpdateS(_cards_in_a_row);
		
		//highlight deck
		bool move_possibility = _table_with_cards_cs.CheckMovePossibility(_deck_cs.OpenCardsValues());
		if(_highlight_deck)
		{
			_deck_cs.TurnHighlight(!move_possibility);
		}
		
		Tut_Blitz();
	}
	
	public void CheckTimeLine()
	{
        if(_table_with_cards_cs.CheckTimeLine())
        {
            _level_time_cs.AddTime(LevelModel.Instance.level.time_bonus);
        }
	}
	
	public void CheckHightLights()
	{
        if(_highlight_matched)
        {
            string val = _deck_cs.OpenCardsValues()[0];
            _table_with_cards_cs.HighlightMatchingCards(val);
        }
        
        bool move_possibility = _table_with_cards_cs.CheckMovePossibility(_deck_cs.OpenCardsValues());
        if(_highlight_deck)
        {
            _deck_cs.TurnHighlight(!move_possibility);
        }
	}
	
	/// <summary>
	/// Puzzle click handler with three cases: a wild card is collected, the armed elf removes any
	/// card, and otherwise the card is matched against the deck's open card. Highlights and the
	/// deck-finished check run afterwards in every case.
	/// </summary>
	private void CheckMatch(Card c)
	{
		RemoveAllTutorialViews();
		
		int compare_result = _deck_cs.CheckComparedCards(c);
		_game_over = false;
		
		if(c.Wild())
		{//wild card
			if(_pop_ups_controller_cs.Audio_Source != null)
			{
				_pop_ups_controller_cs.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("wildcard"));
			}
			
			GameObject tv_go = NGUITools.AddChild(gameObject, tutorial_view_pf);
			_tutorials_views.Add(tv_go);
			TutorialView tv_cs = tv_go.GetComponent<TutorialView>();
			string t = TextUtil.Instance.GetText("arrow_tut_12");
			tv_cs.DressMe(t, 12, deck);
			
			_moves_history.Add("wild_card");
			_undo_btn.GrayMe(false);
			_streak_history.Add(_series_counter_cs.streak);
			
			_collected_wild_cards.Add(c.getFace());

			// Moves the wild card to the right of the lower screen edge before it is hidden and
			// removed through KillCard.
			Vector3 wc_target_position = new Vector3(Screen.width *0.4f, -Screen.height /2f,0f);
			
			c.transform.localPosition = wc_target_position;
			
            if(WildCollected != null)
            {
                WildCollected(c);
            }

			NGUITools.SetActive(c.gameObject, false);
			c.SetDepth(c.prev_min_depth);
			
			KillCard(c);

			Tut_2_6();
			
			ShowFriendHelper();
		}
		else if(elf_booster)
		{
			_table_with_cards_cs.ViewfindersMode(false);
			c.ViewfinderMode(true);
			
			OnDemandBooster b_od = hudGame.elf.GetComponent<OnDemandBooster>();
			b_od.ShowAction();
			
			elf_booster = false;
			
			if(_pop_ups_controller_cs.Audio_Source != null)
			{
				_pop_ups_controller_cs.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("elf"));
			}
			
			GameObject elf_go = NGUITools.AddChild(gameObject, elf_anim_pf);
			Vector3 ep = c.gameObject.transform.localPosition;
			ep.y += AppConfig.Instance.screenHeight * 0.5f * AppConfig.Instance.pixelSize - gameObject.transform.localPosition.y;
			ep.y += AppConfig.Instance.card_height * 0.9f * AppConfig.Instance.pixelSize;
			ep.z = -2f;
			elf_go.transform.localPosition = ep;
			elf_go.transform.localScale *= 1.5f;
			
			hudGame.boostersIsAllowed = true;
			c.FadeAway();
			// totalKill is true so a cobweb card is removed outright rather than only losing its
			// cobweb.
			KillCard(c, true);
		}
		else
		{
			if(compare_result != 0)
			{
				if(_pop_ups_controller_cs.Audio_Source != null)
				{
					_pop_ups_controller_cs.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("match-card"));
				}
				

				// The first match after an empty history unlocks the undo button, in buy mode when
				// no free undos remain.
				if(_first_round && LevelModel.Instance.level.mode == "puzzle")
				{
					_undo_btn.click_sender.is_locked = false;
					_undo_btn.BuyMode(false);
					if(_undo_moves < 1)
					{
						_undo_btn.BuyMode(true);
					}
					_undo_btn.GrayMe(false);
					_first_round = false;
				}
				
				
				_streak_history.Add(_series_counter_cs.streak);
				
				
				// Pushed before the cobweb check so both table undo branches in UndoCore can pop
				// the card.
				_cards_killed.Add (c);
				
				// A cobweb card stays on the table: the cobweb is cured, the deck advances twice,
				// and the move is recorded as "table double".
				if(c.Cobweb())
				{
					c.CureCobweb();
					_table_with_cards_cs.Active_cobweb_cards_quantity--;
					_deck_cs.NextCardDouble();
					_moves_history.Add("table double");
					_undo_btn.GrayMe(false);
				}
				else
				{
					
					
					c.killed = true;
					if(_moves_history != null)
					{
						_moves_history.Add("table killed");
					}
					if(_deck_cs != null)
					{
						// The deck keeps its own history, which its UndoMove uses to bring the
						// card back.
						_deck_cs.Moves_history.Add("table");
					}
					if(_undo_btn != null)
					{
						_undo_btn.GrayMe(false);
					}
					
					_cards_in_a_row ++;
					if(c.Goal())
					{

						if(_pop_ups_controller_cs.Audio_Source != null)
						{
							_pop_ups_controller_cs.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("goldcard"));
						}
						LevelModel.Instance.active_goal_cards--;
					}
					for(int i=0; i<c.childs_ids.Count; i++)
					{
						_table_with_cards_cs.UncoverNextCard(c.childs_ids[i]);
					}
					//wax
					if(c.Wax_cure())
					{
						_table_with_cards_cs.CureWax();
						c.TurnWaxCure(false);
					}
					//infected
					if(c.Infected_cure())
					{
						_table_with_cards_cs.CureInfected(c);
						c.TurnInfectedCure(false);
						_pop_ups_controller_cs.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("moss-cure"));
					}
					//sand
					if(c.Sand_cure())
					{
						_table_with_cards_cs.CureSand(c);
						c.TurnSandCure(false);
					}
					//ice
					if(c.Ice_cure())
					{
						_table_with_cards_cs.CureIce(c);
						c.TurnIceCure(false);
					}
					
					
					//wood
					if(LevelModel.Instance.actual_wood_pieces > 0)
					{
						
						_moves_history[_moves_history.Count-1] = "table wood";
						
						_table_with_cards_cs.CureWood();
						
						LevelModel.Instance.actual_wood_pieces--;
					}
					
					
					AddPointsEventArgs ev_data = new AddPointsEventArgs();
					ev_data.points_to_add = AppConfig.Instance.POINTS_UNIT;
					if(LevelModel.Instance.level.mode == "blitz")
					{
						ev_data.points_to_add = AppConfig.Instance.POINTS_UNIT * 1.5f;
					}
					ev_data.selected_card = c;
					ev_data.points_type = "table";
					AddPoints(ev_data);
		
					c.CardMatchAnim();
					
					Vector3 target_position = c.transform.localPosition - new Vector3(75f*AppConfig.Instance.dialogsMulty, - Screen.height * 0.5f *AppConfig.Instance.pixelSize + 55f * AppConfig.Instance.dialogsMulty, 0f);
					int min_depth = _table_with_cards_cs.max_depth+100;

					_deck_cs.AddAndMoveCardToSlot(c, target_position, min_depth);
					if(c.Key)
					{
						_deck_cs.OpenSlot();
					}
					NGUITools.SetActive(c.gameObject, false);

					
					//game over
					if(!_game_over)
					{
						_game_over = _table_with_cards_cs.CheckGameOver();
					}
					if(_game_over)
					{
						TableFinished();
					}

					
					//if key incidental booster mode
					if(c._ib_mode)
					{
						_table_with_cards_cs.i_b_controller_go.GetComponent<IncidentalBoosterController>().ExecuteBonus();
					}
					_table_with_cards_cs.i_b_controller_go.GetComponent<IncidentalBoosterController>().IncreaseCounter();

					
					// Booster tutorials are skipped once the table is cleared, and any overlays
					// are removed.
					if(!_game_over)
					{
						Tut_13_14();
					}
					else
					{
						RemoveAllTutorialViews();
					}
				}
				
				ShowFriendHelper();
				
				
				
				//wood
				if(!LevelModel.Instance.wood_cured)
				{
					if(_table_with_cards_cs._tcc_cs.wood_cards.Count > 0)
					{
						int index=-1;
						for(int i = 0; i < _table_with_cards_cs._tcc_cs.wood_cards.Count; i++)
						{
							if(c.id == _table_with_cards_cs._tcc_cs.wood_cards[i])
							{
								index = i;
								break;
							}
						}
						Debug.Log("wood found card = "+index);
						if(index > -1)
						{
							_table_with_cards_cs._tcc_cs.wood_cards.RemoveAt(index);
						}
					}
				}
				hudGame.CheckCureBoostersActual();
				
			}
			else
			{
				// A wrong click shakes the card and plays a sound; the streak and history are left
				// unchanged.
				c.ShakeMe();
				if(_pop_ups_controller_cs.Audio_Source != null)
				{
					_pop_ups_controller_cs.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("click-wrong-card"));
				}
			}
			
			_series_counter_cs.UpdateS(_cards_in_a_row);

			Tut_2_6();
			// The level 3 task-panel tutorial shows once; its view is kept in taskClickTutorial
			// for other code to reach.
			if(LevelModel.Instance.current_level == 3 && _tut_counter[4] < 1)
			{
				_tut_counter[4]++;
				
	            GameObject tv_go = NGUITools.AddChild(gameObject, tutorial_view_pf);
	            _tutorials_views.Add(tv_go);
				taskClickTutorial = tv_go;
	            TutorialView tv_cs = tv_go.GetComponent<TutorialView>();
	            string t = TextUtil.Instance.GetText("arrow_tut_4");
	            tv_cs.DressMe(t, 4, task_info);
			}
		}
		
		if(_highlight_matched && !_game_over)
		{
			string val = _deck_cs.OpenCardsValues()[0];
			_table_with_cards_cs.HighlightMatchingCards(val);
		}
		
		bool move_possibility = _table_with_cards_cs.CheckMovePossibility(_deck_cs.OpenCardsValues());
		if(_highlight_deck && !_game_over)
		{
			_deck_cs.TurnHighlight(!move_possibility);
		}
		
		// The deck-finished check waits one frame so the effects of this click have settled.
		StartCoroutine(CheckDeckFinished(move_possibility));
	}
	
	/// <summary>
	/// Calls DeckFinished only when every condition holds: no cards remaining, no table move, the
	/// level not over, no stored wild card, and too little cash for the wizard booster.
	/// </summary>
	IEnumerator CheckDeckFinished(bool movePossibility)
	{
		yield return new WaitForEndOfFrame();
		if(_deck_cs.NumberOfRemainingCards() < 0 && !movePossibility && !_game_over && !hudGame.wild_cards_cubby.IsAnyCardExists() && PlayerModel.Instance.player.cash < AppModel.Instance.items_library[AppConfig.BOOST_WIZARD].price)
		{
			DeckFinished();
		}
	}
	
	/// <summary>
	/// Tween-finished handler for a wild card. It removes itself from the tween so it runs once,
	/// raises WildCollected and restores the card's previous depth.
	/// </summary>
	private void WildCardMoved(UITweener tween)
	{
		if(tween != null)
		{
			if(WildCollected != null)
			{
				WildCollected(tween.gameObject.GetComponent<Card>());
			}
			tween.onFinished -= WildCardMoved;
			NGUITools.SetActive(tween.gameObject, false);
			Card card_cs = tween.gameObject.GetComponent<Card>();
			card_cs.SetDepth(card_cs.prev_min_depth);
		}
	}
	
	/// <summary>
	/// Finishing every task ends the level only once the score has reached the first star
	/// threshold.
	/// </summary>
	private void AllTasksCompleted()
	{
		if(LevelModel.Instance.score >= LevelModel.Instance.level.stars[0])
		{
			GameOver();
		}
	}
	
	/// <summary>
	/// Ignored while paused. Blitz ends at once, and a win takes the summary score with its
	/// bonuses. Puzzle fails the time task and opens the end-booster panel, offering extra time
	/// with the success result attached.
	/// </summary>
	private void TimeFinished()
	{
		int final_score;
		if(LevelModel.Instance.level.mode == "blitz")
		{
			if(!LevelModel.Instance.is_paused)
			{
				LevelModel.Instance.time_finished = true;
				
				final_score = LevelSummary();
				bool success = CheckRealization();
				
				if(success)
				{
					LevelModel.Instance.score = final_score;
					points.SetPoints(LevelModel.Instance.score.ToString());
				}
				
				LevelModel.Instance.PauseLevel(true);
				FinPanel(success);
			}
		}
		else
		{
			_task_info_cs.TaskFailed(2);
			//Time is up - add or end game
			if(!LevelModel.Instance.is_paused)
			{
				LevelModel.Instance.time_finished = true;
				
				final_score = LevelSummary();
				bool success = CheckRealization();
				
				if(success)
				{
					LevelModel.Instance.score = final_score;
					points.SetPoints(LevelModel.Instance.score.ToString());
				}
				
				LevelModel.Instance.PauseLevel(true);
	            GameEventArgs ev_d = new GameEventArgs();
	            ev_d.panel_id = "end_booster";
		        ev_d.type = AppConfig.END_BOOST_EXTRA_TIME;
		        ev_d.resume = false;
		        ev_d.game_succes = success;
		        _pop_ups_controller_cs.ShowPanel(ev_d);
		        
		        RemoveAllTutorialViews();
			}
		}
	}
	
	/// <summary>
	/// Ends the level. A null event comes from AllTasksCompleted and a non-null one from the end or
	/// buy button. A puzzle ended by tasks plays the table animation; a puzzle ended by button
	/// offers extra cards; blitz goes straight to FinPanel.
	/// </summary>
	private void GameOver(ClickSenderEvent cse = null)
	{
		Debug.Log("[Game] [GameOver]");
		_game_over = true;
		if(!LevelModel.Instance.is_paused)
		{
			LevelModel.Instance.PauseLevel(true);
			
			ClickSender cs = end_level_btn_go.GetComponent<ClickSender>();
			if(LevelModel.Instance.level.mode == "puzzle")
			{
				cs = buy_cards_btn_go.GetComponent<ClickSender>();
			}
			
			LevelModel.Instance.time_finished = false;
			
			if(ib_controller != null)
			{
				NGUITools.SetActive(ib_controller.gameObject, false);
			}
			int final_score = LevelSummary();
			bool success = CheckRealization();
			
			if(ferry_friend_go != null)
			{
				Destroy(ferry_friend_go);
			}
			
			// Stores deck cards left as the selected index plus one: index 4 means 5 cards.
			LevelModel.Instance.cardsLeftInDeck = _deck_cs._selected_card_id+1;
			
			if(LevelModel.Instance.level.mode == "puzzle")
			{
				if(cse == null)
				{
					NGUITools.SetActive(hudGame.settings_go, false);
					colliderBlocker.enabled = true;
					// A collider twice the screen height blocks clicks while the end sequence
					// runs.
					colliderBlocker.size = new Vector3(Screen.width, Screen.height*2, 2f);
					
					StartCoroutine(FinTableAnimation());
				}
				else
				{
					GameEventArgs ev_d = new GameEventArgs();
		            ev_d.panel_id = "end_booster";
			        ev_d.type = AppConfig.END_BOOST_EXTRA_CARDS;
			        ev_d.resume = false;
			        ev_d.game_succes = success;
			        _pop_ups_controller_cs.ShowPanel(ev_d);
			        
			        RemoveAllTutorialViews();
				}
			}
			else
			{
				colliderBlocker.enabled = true;
				colliderBlocker.size = new Vector3(Screen.width, Screen.height*2, 2f);
				
				if(LevelModel.Instance.level.mode == "puzzle" && success)
				{
		            StartCoroutine(FinTableAnimation());
				}
				else
				{
					FinPanel(success);
				}	
			}
		}
	}
	
	/// <summary>
	/// Table cleared. It shows the end buttons, stops the timer events so time cannot end the level
	/// again, and summarises. A blitz win takes the summary score; a puzzle win plays the count-up
	/// animation before the win panel.
	/// </summary>
	private void TableFinished()
	{
		//win
		if(!LevelModel.Instance.is_paused)
		{
			ClickSender cs = end_level_btn_go.GetComponent<ClickSender>();
			cs.is_locked = false;
			NGUITools.SetActive(end_level_btn_go, true);
			if(LevelModel.Instance.level.mode == "puzzle")
			{
				cs = buy_cards_btn_go.GetComponent<ClickSender>();
				cs.is_locked = false;
				NGUITools.SetActive(buy_cards_btn_go, true);
			}
			
			if(ib_controller != null)
			{
				NGUITools.SetActive(ib_controller.gameObject, false);
			}
			NGUITools.SetActive(hudGame.settings_go, false);

			
			LevelModel.Instance.PauseLevel(true);
			LevelModel.Instance.time_finished = false;
			_level_time_cs.TimeFinishedEv -= TimeFinished;
			_level_time_cs.TaskTimeCompletedEv -= TaskTimeCompleted;
			int final_score = LevelSummary();
			bool success = CheckRealization();
			if(LevelModel.Instance.level.mode == "blitz" && success)
			{
				LevelModel.Instance.score = final_score;
				points.SetPoints(LevelModel.Instance.score.ToString());
			}
			
			if(ferry_friend_go != null)
			{
				Destroy(ferry_friend_go);
			}
			
			if(LevelModel.Instance.level.mode == "puzzle" && success)
			{
	            StartCoroutine(FinTableAnimation());
			}
			else
			{
				FinPanel(success);
			}
		}
	}
	
	/// <summary>
	/// Deck ran out. In puzzle with no move and no jokers, the extra-cards end panel opens as a
	/// loss. In either mode the end buttons are shown and moved forward in z, and the deck counter
	/// hides.
	/// </summary>
	private void DeckFinished()
	{
		if(LevelModel.Instance.level.mode == "puzzle")
		{
		
			bool move_possibility = _table_with_cards_cs.CheckMovePossibility(_deck_cs.OpenCardsValues());
			
			if(!move_possibility && _deck_cs.AvailableJokers() < 1)
			{//no joker - game over
				RemoveAllTutorialViews();
				
				int final_score = LevelSummary();
				bool success = CheckRealization();
				
	            LevelModel.Instance.PauseLevel(true);

	            GameEventArgs ev_d = new GameEventArgs();
	            ev_d.panel_id = "end_booster";
		        ev_d.type = AppConfig.END_BOOST_EXTRA_CARDS;
		        ev_d.resume = false;
		        ev_d.game_succes = false;
		        _pop_ups_controller_cs.ShowPanel(ev_d);
			}
			
			//End level btn
			RemoveAllTutorialViews();
			ClickSender cs = end_level_btn_go.GetComponent<ClickSender>();
			cs.is_locked = false;
			NGUITools.SetActive(end_level_btn_go, true);
			Vector3 pos = end_level_btn_go.transform.localPosition;
			pos.z = -2;
			end_level_btn_go.transform.localPosition = pos;
			cs = buy_cards_btn_go.GetComponent<ClickSender>();
			cs.is_locked = false;
			NGUITools.SetActive(buy_cards_btn_go, true);
			pos = buy_cards_btn_go.transform.localPosition;
			pos.z = -2;
			buy_cards_btn_go.transform.localPosition = pos;
			NGUITools.SetActive(_deck_cs.deck_counter_go, false);
		}
		else
		{
			//End level btn
			RemoveAllTutorialViews();
			ClickSender cs = end_level_btn_go.GetComponent<ClickSender>();
			cs.is_locked = false;
			NGUITools.SetActive(end_level_btn_go, true);
			Vector3 pos = end_level_btn_go.transform.localPosition;
			pos.z = -1;
			end_level_btn_go.transform.localPosition = pos;
			NGUITools.SetActive(_deck_cs.deck_counter_go, false);
		}
	}
	
	//lost and win panel - success == true => won, success == false => lost
	private void FinPanel(bool succes)
	{
		Debug.Log("[FinPanel] succes = " + succes);

		LevelModel.Instance.totalLevelTimeLeft = _level_time_cs.totalTimeLeft;
		
		if(succes)
		{//win
			LevelModel.Instance.won = true;
			
			SaveUserProgressCommand suc = new SaveUserProgressCommand();
			suc.levelSuccess = succes;
			
			// The remote manager is set up once, on first use, and then shared with the undo
			// purchase.
			if(_remote_manager == null)
			{
				_remote_manager = gameObject.GetComponent<RemoteManager>();
				_remote_manager.AddHeader("Content-Type","application/x-amf");
				_remote_manager.AddHeader("Accept-Encoding","gzip,deflate,sdch");
				_remote_manager.url = AppConfig.Instance.GATEWAY_URL;
			}
			suc.OnResponse += FinPanelCore;
			
			suc.Execute(_remote_manager);
		}
		else
		{//lost
			LevelModel.Instance.won = false;
			
			StartCoroutine(PlaySoundWithDelay(1.0f, "levelfail"));
	        _pop_ups_controller_cs.ShowPanel("game_over");
	        
	        RemoveAllTutorialViews();
		}
	}
	
	private IEnumerator PlaySoundWithDelay(float delay, string soundName)
	{
		yield return new WaitForSeconds(delay);
		if(_pop_ups_controller_cs.Audio_Source)
		{
			_pop_ups_controller_cs.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName(soundName));
		}
	}
	
	private void FinPanelCore(GameEventArgs gae)
	{
		StartCoroutine(PlaySoundWithDelay(0.7f, "levelcomple"));
		_pop_ups_controller_cs.ShowPanel("completed");
		
		RemoveAllTutorialViews();
	}
	
	/// <summary>
	/// Pauses the timer and writes the end-of-level figures that CheckRealization reads, then
	/// returns the score with bonuses. Puzzle example: 3 table cards, 5 deck cards, 1 joker and a
	/// best streak of 4 add 8 × POINTS_UNIT + JOKER_BONUS + 4 × LONGEST_STREAK_CARD_BONUS.
	/// </summary>
	private int LevelSummary()
	{
		_level_time_cs.Pause();
		
		//goal cards collected
		if(LevelModel.Instance.active_goal_cards > 0)
		{
			LevelModel.Instance.goal_cards_collected = false;
		}
		else
		{
			LevelModel.Instance.goal_cards_collected = true;
		}
		//cards in deck
		LevelModel.Instance.deck_remaining_cards = _deck_cs.NumberOfRemainingCards();
		//cards on table
		LevelModel.Instance.table_remaining_cards = _table_with_cards_cs.RemainingCards();
		//joker used
		LevelModel.Instance.joker_used = _deck_cs.joker_used;
		//longest streak
		LevelModel.Instance.max_streak = _series_counter_cs.max_streak;
		
		//score calc
		int final_score = LevelModel.Instance.score;

		if(LevelModel.Instance.level.mode == "blitz" && _table_with_cards_cs.RemainingCards() == 0)
		{
			final_score += AppConfig.Instance.PERFECT_GAME_BONUS;
		}
		else if(LevelModel.Instance.level.mode == "puzzle")
		{
			final_score += _table_with_cards_cs.RemainingCards() * AppConfig.Instance.POINTS_UNIT;
				final_score += _deck_cs.NumberOfRemainingCards() * AppConfig.Instance.POINTS_UNIT;

			
			
			final_score += _deck_cs.AvailableJokers() * AppConfig.Instance.JOKER_BONUS;
			
	        final_score += _series_counter_cs.max_streak * AppConfig.Instance.LONGEST_STREAK_CARD_BONUS;
		}

		
		return (final_score);
	}
		
	/// <summary>
	/// Works out the same total as LevelSummary without writing the LevelModel fields or pausing
	/// the timer; used to set the final score after the end animation.
	/// </summary>
	private int ReturnScore()
	{
		int final_score = LevelModel.Instance.score;

		if(LevelModel.Instance.level.mode == "blitz" && _table_with_cards_cs.RemainingCards() == 0)
		{
			final_score += AppConfig.Instance.PERFECT_GAME_BONUS;
		}
		else if(LevelModel.Instance.level.mode == "puzzle")
		{
			final_score += _table_with_cards_cs.RemainingCards() * AppConfig.Instance.POINTS_UNIT;
				final_score += _deck_cs.NumberOfRemainingCards() * AppConfig.Instance.POINTS_UNIT;

			
			
			final_score += _deck_cs.AvailableJokers() * AppConfig.Instance.JOKER_BONUS;
			
	        final_score += _series_counter_cs.max_streak * AppConfig.Instance.LONGEST_STREAK_CARD_BONUS;
		}

		return (final_score);
	}

	/// <summary>
	/// Decides win or loss from the LevelModel figures LevelSummary just wrote. It fills
	/// tasks_results, where each task id must occur once because Dictionary.Add throws on a repeat,
	/// and sets lost_reason_id and the star count.
	/// </summary>
	private bool CheckRealization()
	{
		bool level_completed = true;

		LevelModel.Instance.tasks_results = new Dictionary<int, bool>();
		LevelModel.Instance.tasks_results.Add(0, true);
		LevelModel.Instance.lost_reason_id = -1;
		
		if(LevelModel.Instance.level.mode == "puzzle")
		{
			if(LevelModel.Instance.active_goal_cards > 0)
			{
				level_completed = false;
				LevelModel.Instance.lost_reason_id = 6;
				LevelModel.Instance.tasks_results[0] = false;
			}
			else if(LevelModel.Instance.score < LevelModel.Instance.level.stars[0])
			{
				level_completed = false;
			}
			
			// lost_reason_id takes each task id in turn while the level still passes, so it stops
			// at the first failing task. If goals or score already failed before the loop, it
			// stays at 6 or -1.
			for(int i = 0; i < LevelModel.Instance.level.tasks.Count; i++)
			{
				if(level_completed)
				{
					LevelModel.Instance.lost_reason_id = LevelModel.Instance.level.tasks[i];
				}
				if(LevelModel.Instance.level.tasks[i] == 1)
				{
					// Task 1 needs at least the task value of deck cards left; task 3 allows at
					// most the task value of table cards left; task 4 needs a best streak at least
					// the value; task 5 fails if a joker was used.
					if(LevelModel.Instance.level.tasks_values[i] > LevelModel.Instance.deck_remaining_cards)
					{
						level_completed = false;
						LevelModel.Instance.tasks_results.Add(1, false);
					}
					else
					{
						LevelModel.Instance.tasks_results.Add(1, true);
					}
				}
				else if(LevelModel.Instance.level.tasks[i] == 2)
				{
					if(LevelModel.Instance.time_finished)
					{
						level_completed = false;
						LevelModel.Instance.tasks_results.Add(2, false);
					}
					else
					{
						LevelModel.Instance.tasks_results.Add(2, true);
					}
				}
				else if(LevelModel.Instance.level.tasks[i] == 3)
				{
					if(LevelModel.Instance.level.tasks_values[i] < LevelModel.Instance.table_remaining_cards)
					{
						level_completed = false;
						LevelModel.Instance.tasks_results.Add(3, false);
					}
					else
					{
						LevelModel.Instance.tasks_results.Add(3, true);
					}
				}
				else if(LevelModel.Instance.level.tasks[i] == 4)
				{
					if(LevelModel.Instance.level.tasks_values[i] > LevelModel.Instance.max_streak)
					{
						level_completed = false;
						LevelModel.Instance.tasks_results.Add(4, false);
					}
					else
					{
						LevelModel.Instance.tasks_results.Add(4, true);
					}
				}
				else if(LevelModel.Instance.level.tasks[i] == 5)
				{
					if(LevelModel.Instance.joker_used)
					{
						level_completed = false;
						LevelModel.Instance.tasks_results.Add(5, false);
					}
					else
					{
						LevelModel.Instance.tasks_results.Add(5, true);
					}
				}
			}

            if(level_completed)
            {
                SaveCollectedWilCards();
            }
            else
            {
                RemoveCollectedWildCards();
            }
		}
		else if(LevelModel.Instance.level.mode == "blitz")
		{
			level_completed = true;
		}
		_deck_cs.TurnHighlight(false);
		
		// Stars use the score without bonuses against the three thresholds; below the first, the
		// level fails even in blitz.
		if(LevelModel.Instance.score >= LevelModel.Instance.level.stars[2])
		{
			LevelModel.Instance.stars = 3;
		}
		else if(LevelModel.Instance.score >= LevelModel.Instance.level.stars[1])
		{
			LevelModel.Instance.stars = 2;
		}
		else if(LevelModel.Instance.score >= LevelModel.Instance.level.stars[0])
		{
			LevelModel.Instance.stars = 1;
		}
		else
		{
			level_completed = false;
			if(LevelModel.Instance.lost_reason_id < 0)
			{
				LevelModel.Instance.lost_reason_id = 8;//score
			}
		}
		
		return level_completed;
	}
	
	/// <summary>
	/// Maps each collected face to its wild-card item, using IntForFace minus one as the index into
	/// WILD_CARDS, and queues the item names for saving.
	/// </summary>
	private void SaveCollectedWilCards()
	{
		LevelModel.Instance.wc_to_save = new List<string>();
		for(int i = 0; i < _collected_wild_cards.Count; i++)
		{
			string face = _collected_wild_cards[i];
			int wild_index = cardOperations.IntForFace(face) - 1;
			ItemVO ib_item = AppModel.Instance.items_library[AppConfig.WILD_CARDS[wild_index]];
			LevelModel.Instance.wc_to_save.Add(ib_item.name);
		}
	}

	/// <summary>
	/// Zeroes the item quantity of every wild card collected this level.
	/// </summary>
	public void RemoveCollectedWildCards()
	{
		for(int i = 0; i < _collected_wild_cards.Count; i++)
		{
			string face = _collected_wild_cards[i];
			int wild_index = cardOperations.IntForFace(face) - 1;
			ItemVO ib_item = AppModel.Instance.items_library[AppConfig.WILD_CARDS[wild_index]];
			ib_item.quantity = 0;
		}
	}

	/// <summary>
	/// Sets the item quantity of each collected wild card back to 1, in puzzle mode only.
	/// </summary>
	private void RecoverCollectedWildCards()
	{
		if(LevelModel.Instance.level.mode == "puzzle")
		{
			for(int i = 0; i < _collected_wild_cards.Count; i++)
			{
				string face = _collected_wild_cards[i];
				int wild_index = cardOperations.IntForFace(face) - 1;
				ItemVO ib_item = AppModel.Instance.items_library[AppConfig.WILD_CARDS[wild_index]];
				ib_item.quantity = 1;
			}
		}
	}
	
	
	/// <summary>
	/// Adds points to score.
	/// </summary>
	/// <param name='e'>
	/// E.
	/// param 'points'
	/// param 'type'
	/// </param>
	private void AddPoints(AddPointsEventArgs e)
	{
		// Table points scale with the streak: above STREAK_MULTIPLIER_BORDER they are 10×; for a
		// streak of 2 or more they are POINTS_COEFFICIENT plus POINTS_STEP for each step past 2;
		// otherwise they are 1×.
		double points_to_show = 0;

		if(e.points_type == "table")
		{
			if(_series_counter_cs.streak > AppConfig.Instance.STREAK_MULTIPLIER_BORDER)
			{
				points_to_show = e.points_to_add * _points_multiplier * 10f;
			}
			else if(_series_counter_cs.streak > 1)
			{
				points_to_show = e.points_to_add * _points_multiplier * (AppConfig.Instance.POINTS_COEFFICIENT + (_series_counter_cs.streak - 2) * AppConfig.Instance.POINTS_STEP);
			}
			else
			{
				points_to_show = e.points_to_add * _points_multiplier;
			}
			
			if(e.selected_card != null)
			{
				_table_with_cards_cs.PointsAnim(e.selected_card, points_to_show);
			}
			
		}
		
		
		
		// The base amount is added again on top of the scaled amount. With points_to_add 10 and
		// streak 1, 10 is shown, the score grows by 20 and scoreLastAdded becomes 0.
		int ptsToShow = (int)points_to_show;
		ptsToShow += (int)e.points_to_add;
		
		LevelModel.Instance.score += ptsToShow;
		LevelModel.Instance.scoreLastAdded = ptsToShow - 20;
		
		points.SetPoints(LevelModel.Instance.score.ToString());
	}
	
	// undo btn - start
	void UndoMoveHold(ClickSenderEvent cse)
	{
		RemoveAllTooltips();
		if (cse.action == "up")
		{
			return;
		}
		
		string lab = string.Empty;
		string cur = "cash";
		string pri = string.Empty;
		string desc = string.Empty;
		float yPos = 0f;
		float yOff = 60f;
		ItemVO item = AppModel.Instance.items_library[AppConfig.UNDO_MOVE];
		lab = item.name;
		desc = item.description;
		pri = item.price.ToString();
		lab = TextUtil.Instance.GetText("booster_undo_move");
		desc = TextUtil.Instance.GetText("info_undo_move");
		
		GameObject tooltipPf = tooltip_pf;
		// Screens shorter than 768 pixels use the phone tooltip prefab.
		if(Screen.height < 768)
		{
			tooltipPf = tooltip_phones_pf;
		}
		
		GameObject tGO = NGUITools.AddChild(cse.clicked_game_object.transform.parent.gameObject, tooltipPf);
		TooltipManager tComp = tGO.GetComponent<TooltipManager>();
		tComp.Init(cse.clicked_game_object.transform, lab, cur, pri, desc, yPos, yOff);
		
		openedTooltips.Add(tGO);
	}
	
	private void RemoveAllTooltips()
	{
		if(openedTooltips != null && openedTooltips.Count > 0)
		{
			for(int i = 0; i < openedTooltips.Count; i++)
			{
				Destroy(openedTooltips[i]);
			}
		}
		// Always leaves a fresh list, which also sets it up before UndoMoveHold first adds to it.
		openedTooltips = new List<GameObject>();
	}
	
	/// <summary>
	/// Uses a free undo when one is left. Otherwise, with enough cash, it undoes at once and sends
	/// the purchase, and the cash is deducted only in OnSuccess; without enough cash it opens the
	/// cash panel.
	/// </summary>
	void UndoMove(ClickSenderEvent cse)
	{
		RemoveAllTutorialViews();
		if(_undo_moves > 0)
		{
			UndoCore();
		}
		else
		{
			ItemVO item = AppModel.Instance.items_library[AppConfig.UNDO_MOVE];
			if(PlayerModel.Instance.player.cash >= item.price)
			{
				UndoCore();
				
				if(_remote_manager == null)
				{
					_remote_manager = gameObject.GetComponent<RemoteManager>();
					_remote_manager.AddHeader("Content-Type","application/x-amf");
					_remote_manager.AddHeader("Accept-Encoding","gzip,deflate,sdch");
					_remote_manager.url = AppConfig.Instance.GATEWAY_URL;
				}

				// The request parameters are a map of item name to quantity 1, followed by true.
				Amf3Array param = new Amf3Array();
				Amf3Array items = new Amf3Array();
				item.quantity = 1;
				items.AssociativeArray.Add(item.name, item.quantity);
				param.DenseArray.Add(items);
				param.DenseArray.Add(true);
				
				AMFRequest request = new AMFRequest(AppConfig.Instance.STORE_SERVICE, AppConfig.Instance.PURCHASE_ITEMS_METHOD, param);
				request.successHandler += OnSuccess;
				request.failHandler += OnFail;
				_remote_manager.Call(request);
				AppModel.Instance.SendStats_post_helper("undo", LevelModel.Instance.current_level);
				LevelModel.Instance.isBuyer = true;
			}
			else
			{
				_undo_btn.BuyMode(true);
				_pop_ups_controller_cs.ShowAdditionalPanel("cash");
			}
		}
		
		if(_highlight_matched)
		{
			string val = _deck_cs.OpenCardsValues()[0];
			_table_with_cards_cs.HighlightMatchingCards(val);
		}
		if(_highlight_deck)
		{
			bool move_possibility = _table_with_cards_cs.CheckMovePossibility(_deck_cs.OpenCardsValues());
			_deck_cs.TurnHighlight(!move_possibility);
		}
		Tut_2_6();
	}
	
	private void OnSuccess(object data)
	{
		ItemVO item = AppModel.Instance.items_library[AppConfig.UNDO_MOVE];
		PlayerModel.Instance.player.cash -= item.price;
		PlayerModel.Instance.Updated();
	}
	
	private void OnFail(object data)
	{
		AppConfig.Instance.popupsController.ShowPanel("connection_problem");
	}
		
	/// <summary>
	/// Reverses the last recorded move. It restores the streak saved for it, pops the move label
	/// and undoes the deck; table moves also restore the last matched card or its cobweb, and wood
	/// moves add or remove a piece. Labels with no branch only pop the history and streak.
	/// </summary>
	void UndoCore()
	{
		if(_pop_ups_controller_cs.Audio_Source != null)
		{
			_pop_ups_controller_cs.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("undo"));
		}
		_undo_moves--;
		
		// Stack example: with streak history [0, 2, 3], the counter goes back to 3 and the list
		// becomes [0, 2].
		_series_counter_cs.UpdateS(_streak_history[_streak_history.Count-1], true);
		_streak_history.RemoveAt(_streak_history.Count-1);
		_cards_in_a_row = _series_counter_cs.streak;
		LevelModel.Instance.streak = -_series_counter_cs.streak;
		
		string last_move = _moves_history[_moves_history.Count-1];
		_moves_history.RemoveAt(_moves_history.Count-1);
		
		if(last_move == "deck")
		{
			_deck_cs.UndoMove();
		}
		else if(last_move == "deck wood")
		{
			_deck_cs.UndoMove();
			if(LevelModel.Instance.actual_wood_pieces > 0)
			{
				_table_with_cards_cs.CureWood();
				
				LevelModel.Instance.actual_wood_pieces--;
			}
		}
		else if(last_move == "table double")
		{
			_deck_cs.UndoMove();
			
			//cobweb
			_cards_killed[_cards_killed.Count-1].TurnCobweb(true);
			_cards_killed.RemoveAt(_cards_killed.Count-1);
			_table_with_cards_cs.Active_cobweb_cards_quantity++;
		}
		else if(last_move == "table killed" || last_move == "table wood")
		{
			_deck_cs.UndoMove();
			
			// The card comes back on the table, its children are covered again, and a goal card
			// counts as active again.
			Card c = _cards_killed[_cards_killed.Count-1];
			c.killed = false;
			if(c.Goal())
			{
				LevelModel.Instance.active_goal_cards++;
			}
			NGUITools.SetActive(c.gameObject, true);
			for(int i=0; i<c.childs_ids.Count; i++)
			{
				_table_with_cards_cs.AddCoveringCard(c.childs_ids[i]);
			}
			
			_cards_killed.RemoveAt(_cards_killed.Count-1);
			
			//wood
			if(last_move == "table wood")
			{
				if(!LevelModel.Instance.wood_cured && LevelModel.Instance.actual_wood_pieces < LevelModel.Instance.level.quantity_of_wood_pieces)
				{
					LevelModel.Instance.actual_wood_pieces++;
					_table_with_cards_cs.AddWood();
				}
			}
		}
		// Game-over state is checked again after a card comes back; the result is not used.
		_table_with_cards_cs.CheckGameOver();
		if(_moves_history.Count < 1)
		{
			_undo_btn.GrayMe(true, true);
		}
		
		if(_undo_moves < 1)
		{
			_undo_btn.BuyMode(true);
		}
	}
	
	//end table animation 
	private IEnumerator FinTableAnimation()
	{
		Debug.Log("[Game] [FinTableAnimation]");
		_deck_cs.TurnHighlight(false);
		RemoveAllTutorialViews();
		
		int currentScore = LevelModel.Instance.score;
		
		_deck_cs.TurnHighlight(false);
		NGUITools.SetActive(undo_btn_go, false);
		//check if not 0 cards left
		if(_table_with_cards_cs._tcc_cs.RemainingCards() > 0)
		{
			for(int i = 0; i < _table_with_cards_cs._tcc_cs._cards.Length; i++)
			{
				if(!_table_with_cards_cs._tcc_cs._cards[i].killed)
				{
					_table_with_cards_cs._tcc_cs._cards[i].CardDisap();
					yield return new WaitForEndOfFrame();
					yield return new WaitForEndOfFrame();
					currentScore += AppConfig.Instance.POINTS_UNIT;
					points.SetPoints(currentScore.ToString());
				}
			}	
		}
				
		RemoveAllTutorialViews();
		
		_deck_cs.TurnHighlight(false);
		
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		
		if(_deck_cs._selected_card_id > -1)
		{
			// Deck cards are removed from the selected index down to 0 every 0.15 seconds, with
			// the deal sound on even indices: index 4 gives 5 cards and sounds at 4, 2 and 0.
			for(int i = _deck_cs._selected_card_id; i > -1; i--)
			{
				
				_deck_cs._cards[i].CardDisap(true);
				_deck_cs._deck_counter_txt.text = "" + (i+1);
				if(i % 2 == 0)
				{
					PlayDealSound();
				}
				yield return new WaitForSeconds(0.15f);
				
				
	            currentScore += AppConfig.Instance.POINTS_UNIT;
				points.SetPoints(currentScore.ToString());
			}
			
			NGUITools.SetActive(_deck_cs.deck_counter_go, false);
			yield return new WaitForSeconds(0.25f);
		}
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		

		//joker
		if(_deck_cs._joker_container_cs.available_jokers > 0)
		{
			// One joker is removed per pass, with a 0.5 second pause between jokers but none after
			// the last.
			while(_deck_cs._joker_container_cs.available_jokers > 0)
			{
				_deck_cs.JokerFinAnimation();
				_deck_cs._joker_container_cs.RemoveJoker();
				yield return new WaitForEndOfFrame();
				yield return new WaitForEndOfFrame();
				currentScore += AppConfig.Instance.JOKER_BONUS;
				points.SetPoints(currentScore.ToString());
				if(_deck_cs._joker_container_cs.available_jokers > 0)
				{
					yield return new WaitForSeconds(0.5f);
				}
			}
		}
		
		LevelModel.Instance.score = ReturnScore();
		points.SetPoints(LevelModel.Instance.score.ToString());
		FinPanel(true);
		
	}
	
	private void PlayDealSound()
	{
		if(_pop_ups_controller_cs.Audio_Source != null)
		{
			_pop_ups_controller_cs.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("deal-cards-one"));
		}
	}
	
	/// <summary>
	/// Detaches from the events Start subscribed; the card handler is picked by mode, as in Start,
	/// because only one of the two was added.
	/// </summary>
	void OnDisable()
	{
		_series_counter_cs.StreakCompleted -= StreakTaskCompleted;
		
		_deck_cs.NextCardEv -= NextCard;
		_deck_cs.OpenCardReplaced -= OpenCardReplaced;
		_deck_cs.DeckFinished -= DeckFinished;
		_deck_cs.WildCardCollected -= Handle_deck_csWildCardCollected;
		
		_task_info_cs.TasksCompletedEv -= AllTasksCompleted;
		if(LevelModel.Instance.level != null && LevelModel.Instance.level.mode == "puzzle")
		{
			_table_with_cards_cs.CardSelected -= CheckMatch;
		}
		else
		{
			_table_with_cards_cs.CardSelected -= CheckMatchBlitz;
		}
		
		ClickSender cs = undo_btn_go.GetComponent<ClickSender>();
		cs.MouseClick -= UndoMove;
		
		cs = end_level_btn_go.GetComponent<ClickSender>();
		cs.MouseClick -= GameOver;
		cs = buy_cards_btn_go.GetComponent<ClickSender>();
		cs.MouseClick -= GameOver;
		
		AppModel.Instance.DataUpdate -= AppModelUpdated;
		LevelModel.Instance.DataUpdate -= LevelModelUpdated;
	}
}
