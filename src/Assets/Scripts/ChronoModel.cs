/*
 * Singleton that survives scene loads. Once InitTimer starts it, it counts seconds in current_time
 * each frame. It turns two deadlines on that scale, life refill and unlimited lives, into the
 * lives_time text and the locale_name key. Each frame it recomputes those strings and then raises
 * Tick, so listeners read fresh values. When a deadline passes it is set to -1, and the map panel,
 * if present, reloads lives from the server once.
 */
using System;
using System.Timers;
using UnityEngine;

public class ChronoModel : MonoBehaviour
{
	public delegate void SendTick();
	public event SendTick Tick;
	
	public bool run_timer;
	public Timer main_timer;
	public double current_time;
	public double life_refill_time;
	public double unlimited_lifes_time;
	public string lives_time;
	public string locale_name;
	/// <summary>
	/// Whole seconds left until life refill; keeps its last value after the refill deadline passes.
	/// </summary>
	[HideInInspector]
	public int life_time_left = 0;
	
	private static ChronoModel _instance;
	
	// -------------------------------------------------------------------------
	// -------------------------------------------------------------------------
	public static ChronoModel Instance
	{
		get
		{
			if(_instance == null)
			{
				GameObject chronoModelGameObject = new GameObject("ChronoModel");
				DontDestroyOnLoad(chronoModelGameObject);
				_instance = chronoModelGameObject.AddComponent<ChronoModel>();
			}
			
			return _instance;
		}
	}
	
	// -------------------------------------------------------------------------
	private void Awake()
	{
		lives_time = "-";
		locale_name = string.Empty;
	}
	
	// -------------------------------------------------------------------------
	private void Update()
	{
		if(run_timer)
		{
			// Time.deltaTime follows Time.timeScale, so this clock slows or stops with it.
			current_time += Time.deltaTime;
			UpdateTimers();
			if(Tick != null)
			{
				Tick();
			}
		}
	}
	
	// -------------------------------------------------------------------------
	public void InitTimer()
	{
		// Starts the per-frame clock when main_timer is null and fires one Tick at once so
		// listeners show the initial text.
		if(main_timer == null)
		{
			run_timer = true;
			if(Tick != null)
			{
				Tick();
			}
		}
	}
	
	// -------------------------------------------------------------------------
	private void OnTickHandler(object sender, ElapsedEventArgs eea)
	{
	}
	
	// -------------------------------------------------------------------------
	private void UpdateTimers()
	{
		int time = 0;
		
		// Both strings are reset every frame, so with no active deadline lives_time shows "-" and
		// locale_name is empty.
		lives_time = "-";
		locale_name = string.Empty;

		if(life_refill_time > current_time)
		{
			// Convert.ToInt32 rounds to nearest. For example, 125.4 s left becomes 125; seconds =
			// 5, minutes = (125-5)/60 = 2, giving "2:05".
			time = Convert.ToInt32(life_refill_time - current_time);
			life_time_left = time;
			int minutes = time ;
			int seconds = minutes % 60;
			minutes -= seconds;
			minutes /=60;

			string secondsText = seconds.ToString();
			if(secondsText.Length == 1)
			{
				secondsText = "0" + secondsText;
			}

			lives_time = minutes.ToString() + ":" + secondsText;
		}
		else if(life_refill_time > 0)
		{
			// Setting -1 makes the reload run once rather than every frame after expiry.
			life_refill_time = -1;
			GameObject mapPanel = GameObject.Find("Map panel");
			if(mapPanel != null)
			{
				Intro mapGUI = mapPanel.GetComponent<Intro>();
				mapGUI.UpdateLivesFromServer();
			}
		}

		// Checked after the refill, so an active unlimited-lives deadline overwrites lives_time.
		// Over 86400 s shows days, 3600 s or more shows hh:mm:ss, and less shows mm:ss.
		if(unlimited_lifes_time > current_time)
		{
			time = Convert.ToInt32(unlimited_lifes_time - current_time);

			if(time > 86400)
			{
				locale_name = "text_daysLeft";
				lives_time = Formatter.TimeToDate(time, "dd");
			}
			else if(time >= 3600)
			{
				locale_name = "text_timeLeft";
				lives_time = Formatter.TimeToDate(time, "hh:mm:ss");
			}
			else
			{
				locale_name = "text_timeLeft";
				lives_time = Formatter.TimeToDate(time, "mm:ss");
			}
		}
		else if(unlimited_lifes_time > 0)
		{
			unlimited_lifes_time = -1;
			GameObject mapPanel = GameObject.Find("Map panel");
			if(mapPanel != null)
			{
				Intro mapGUI = mapPanel.GetComponent<Intro>();
				mapGUI.UpdateLivesFromServer();
			}
		}
	}

	// -------------------------------------------------------------------------
	public void SetUnlimitedLivesTime(int time)
	{
		// time is seconds from now. A positive value also cancels the refill countdown; zero or
		// less turns unlimited lives off.
		if(time > 0)
		{
			unlimited_lifes_time = current_time + time;
			life_refill_time = -1;
		}
		else
		{
			unlimited_lifes_time = -1;
		}
	}

	// -------------------------------------------------------------------------
	private void OnDisable()
	{
		if(Tick != null)
			Tick = null;

		// Destroys its own GameObject, so the next Instance access makes a new ChronoModel with
		// current_time back at 0 and no deadlines.
		Destroy(gameObject);
	}
}
