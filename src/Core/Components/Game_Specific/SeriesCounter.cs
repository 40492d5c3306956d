/*
 * Tracks the player's current and best streak, shows it on a label and a progress bar, and in
 * bonus mode throws bonus coins for the player to collect. UpdateS is the entry point: it clamps
 * the value, drives the strike animation, animates the label, raises StreakCompleted once when a
 * new best reaches task_value, fills the bar, and grants the bonus when the streak reaches
 * STREAK_BONUS_COUNT. Each coin drops into place and then becomes clickable. Clicking a coin, or a
 * 4-second timer, collects all coins, adds them to the player and sends one store request for the
 * total. _execute_invoke is shared by the click path and the timer so that a click cancels the
 * pending timed collection.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Amf;

public class SeriesCounter : MonoBehaviour
{
	public delegate void SendEvent ();
	public event SendEvent StreakCompleted;
	
	public GameObject counter_txt;
	public GameObject bar;
	public GameObject coin_pf;
	public GameObject streakText;
	public int streak;
	/// <summary>
	/// -1 means no streak target is pending; it is set back to -1 after StreakCompleted fires, so
	/// the event fires once per target.
	/// </summary>
	public int task_value = -1;
	public int max_streak;
	
	public StrikeAnimation strike_animation;
	
	private UILabel _counter_txt;
	private UISlider _bar;
	
	// BONUS
	[HideInInspector]
	public bool bonus_mode = false;
	/// <summary>
	/// Stops the bonus from being granted twice in one streak; it is cleared when the streak drops
	/// to 0 in bonus mode, or by reset.
	/// </summary>
	private bool _bonus_received = false;
	private List<GameObject> _coins;
	/// <summary>
	/// Streak at which the bar is full: a streak of 5 fills it to 0.25.
	/// </summary>
	private float _max_bar = 20;
	
	private RemoteManager _remote_manager;
	
	private bool _execute_invoke = false;
	
	void Start ()
	{
		_bar = bar.GetComponent<UISlider>();
		_bar.sliderValue = 0.0f;
		
		_counter_txt = counter_txt.GetComponent<UILabel>();
		_counter_txt.text = "0";
	}
	
	
	/// <summary>
	/// With undo_mode true, reaching the bonus threshold still shows the streak text and marks the
	/// bonus received, but no coins are spawned.
	/// </summary>
	public void UpdateS(int s, bool undo_mode = false)
	{
		if(s <= 0) 
		{
			s = 0;
			strike_animation.enabled = false;
		}
		
		if(bonus_mode)
		{
			// The strike animation turns on from a streak of 5, and its power follows the streak
			// after that.
			if(s>=5 && !strike_animation.enabled)
			{
				strike_animation.enabled = true;
			}
			
			strike_animation.power = s;
		}
		else
		{
			strike_animation.enabled = false;
		}
		
		// The label punches only when it changes to a nonzero value. Zero, or an unchanged value,
		// is written at once.
		if(s > 0 && _counter_txt.text != s.ToString()) 
		{
			StartCoroutine(UpdateCounter(s));
		}
		else
		{
			_counter_txt.text = s.ToString();
		}
		
		streak = s;
		
		// max_streak only grows, so StreakCompleted fires only when a new best meets or passes
		// task_value.
		if(s > max_streak)
		{
			max_streak = s;
			if(task_value != -1 && max_streak >= task_value)
			{
				StreakCompleted();
				task_value = -1;
			}
		}
		
		// _max_bar is a float, so this is not integer division. A streak of 25 gives 1.25, which
		// the next check clamps to 1.
		_bar.sliderValue = streak / _max_bar;
		if(streak > _max_bar)
		{
			_bar.sliderValue = 1;
		}
		
		
		if(bonus_mode)
		{
			if(streak == 0)
			{
				_bonus_received = false;
			}
			
			if(streak >= AppConfig.Instance.STREAK_BONUS_COUNT && !_bonus_received)
			{	
				GameObject sText = NGUITools.AddChild(transform.parent.gameObject, streakText);
				_bonus_received = true;
				
				if(!undo_mode)
				{
					// Each bonus starts a new coin list, so a collection covers only the coins
					// from the latest bonus.
					_coins = new List<GameObject>();
					// apply bonus
					for(int i = 0;i<(AppConfig.Instance.STREAK_BONUS_COINS_QUANTITY); i++)
					{
						BonusAnim();
					}
				}
			}
		}
	}
	
	/// <summary>
	/// The text changes 0.25 s into the 1.5 s punch, so the new number appears while the label is
	/// still scaling.
	/// </summary>
	IEnumerator UpdateCounter(int s)
	{
		Hashtable settings = new Hashtable();
		settings.Add("amount", new Vector3(30.0F, 30.0F, 0) * AppConfig.Instance.dialogsMulty);
		settings.Add("time", 1.50F);
		settings.Add("islocal", true);
		iTween.PunchScale(_counter_txt.gameObject, settings);
		
		yield return new WaitForSeconds(0.25f);
		_counter_txt.text = s.ToString();
	}
	
	// BONUS
	private void BonusAnim()
	{	
		// Each coin lands at a random x from -150 to -1 and y 20 (both scaled). It starts 90 to
		// 170 scaled units higher and falls in 0.3 s after a delay of 0 to 0.38 s.
		GameObject child_go = NGUITools.AddChild(gameObject, coin_pf);
		_coins.Add(child_go);
		child_go.transform.localScale = new Vector3(0.5f, 0.5f, 0);
		Vector3 dest_pos = new Vector3(Random.Range(-150, 0), 20, 0) * AppConfig.Instance.dialogsMulty;
		child_go.transform.localPosition = new Vector3(dest_pos.x, Random.Range(dest_pos.y + 90*AppConfig.Instance.dialogsMulty, dest_pos.y + 170*AppConfig.Instance.dialogsMulty), 0);
		
		Vector3 end_value = dest_pos;
		TweenPosition tween_pos = TweenPosition.Begin(child_go, 0.3f, end_value);
		tween_pos.delay = Random.Range(0, 20)*0.02f;
		// The click handler is attached only when the fall ends, so a coin still falling cannot be
		// clicked.
		tween_pos.onFinished += OnThrowCoinFinished;
		
		// Each coin schedules its own CollectCoins. The first one to run collects and clears the
		// flag, so the later ones do nothing.
		_execute_invoke = true;
		Invoke("CollectCoins", 4);
	}
	
	private void CollectCoins()
	{
		if(_execute_invoke)
		{
			for(int i = 0;i<_coins.Count;i++)
			{
				GameObject cur_coin = _coins[i];
				ClickSender cs = cur_coin.GetComponent<ClickSender>();
				cs.MouseClick -= CollectCoinsClick;
				
				
				// Coins fly toward (Screen.width/2, Screen.height) in local coordinates while
				// fading out. RemoveGO destroys each coin when its move ends.
				TweenPosition tween_pos = TweenPosition.Begin(cur_coin, 0.8f, new Vector3(Screen.width*0.5f, Screen.height, 0));
				TweenAlpha tween_alpha = TweenAlpha.Begin(cur_coin, 0.7f, 0.0f);
				tween_pos.onFinished += RemoveGO;

				// Update coins
				PlayerModel.Instance.player.coins++;
			}
			
			// Update db
			AddCoinsDatabase(_coins.Count);
			PlayerModel.Instance.Updated();
			
			_execute_invoke = false;
		}
	}
	
	/// <summary>
	/// Gives the coin a new ClickSenderEvent that points at the coin itself, then subscribes to its
	/// clicks.
	/// </summary>
	private void OnThrowCoinFinished(UITweener tween)
	{
		TweenPosition tp = tween.gameObject.GetComponent<TweenPosition>();
		if (tp != null)
		{
			tween.onFinished -= OnThrowCoinFinished;
			ClickSender cs = tween.gameObject.GetComponent<ClickSender>();
			cs.click_sender_event = new ClickSenderEvent();
			cs.click_sender_event.clicked_game_object = tween.gameObject;
			cs.MouseClick += CollectCoinsClick;
		}
	}
	
	/// <summary>
	/// A click on any landed coin collects the whole list. Clearing _execute_invoke turns the
	/// pending timed collection into a no-op.
	/// </summary>
	private void CollectCoinsClick(ClickSenderEvent cse)
	{
		
		_execute_invoke = false;
		
		for(int i = 0;i<_coins.Count;i++)
		{
			GameObject cur_coin = _coins[i];
			ClickSender cs = cur_coin.GetComponent<ClickSender>();
			cs.MouseClick -= CollectCoinsClick;
			
			
			TweenPosition tween_pos = TweenPosition.Begin(cur_coin, 0.8f, new Vector3(Screen.width*0.5f, Screen.height, 0));
			TweenAlpha tween_alpha = TweenAlpha.Begin(cur_coin, 0.7f, 0.0f);
			tween_pos.onFinished += RemoveGO;
			
			PlayerModel.Instance.player.coins++;
		}
		
		// Update db
		AddCoinsDatabase(_coins.Count);
		PlayerModel.Instance.Updated();
	}
	
	
	
	private void RemoveGO(UITweener ui_tween)
	{
		GameObject ref_go = ui_tween.gameObject;
		Destroy(ref_go);
	}
	
	// Server method
	private void AddCoinsDatabase(int quantity)
	{	
		// The RemoteManager is set up on first use and reused after that.
		if(_remote_manager == null)
		{
			_remote_manager = gameObject.GetComponent<RemoteManager>();
			_remote_manager.AddHeader("Content-Type", "application/x-amf");
			_remote_manager.AddHeader("Accept-Encoding", "gzip,deflate,sdch");
			_remote_manager.url = AppConfig.Instance.GATEWAY_URL;
		}
		
	 	Amf3Array args = new Amf3Array();
	 	// The store method receives 0 followed by the number of coins collected.
	 	args.DenseArray.Add(0);
		args.DenseArray.Add(quantity);
		
		AMFRequest req = new AMFRequest(AppConfig.Instance.STORE_SERVICE, AppConfig.Instance.ADD_CASH_COINS_METHOD, args);
		req.successHandler += OnAddCoinsSuccess;
		req.failHandler += OnAddCoinsFail;
		_remote_manager.Call(req);
	}
	
	private void OnAddCoinsSuccess(object data)
	{
		if(data != null)
		{
			AMFResponse res = (AMFResponse)data;
			object response_obj = res.body.Content;
		}

	}
	
	private void OnAddCoinsFail(object data)
	{
		// Coins already added to the player model stay there when the request fails. Only the
		// connection problem panel is shown.
		AppConfig.Instance.popupsController.ShowPanel("connection_problem");
	}
	// Server method
	
	public void reset()
	{
		max_streak = 0;
		streak = 0;
		_bonus_received = false;
	}
	
	public void turnBonus()
	{
		bonus_mode = true;
	}
	// BONUS
}
