/*
 * Shows a level countdown as minutes, tens of seconds and units of seconds in three labels, and
 * raises TimeFinishedEv when it runs out. Begin starts the clock; Update subtracts frame time,
 * redraws when the whole second changes and finishes once under one whole second remains. AddTime
 * extends the clock and raises TaskTimeCompletedEv; given an animation amount, the next Resume
 * counts the display up before restarting. Pause, Hide and Finished stop the clock.
 */
using UnityEngine;
using System.Collections;

public class LevelTime : MonoBehaviour {
	
	public delegate void SendInfo();
	public event SendInfo TimeFinishedEv;
	
	public delegate void SendTaskInfo();
	public event SendTaskInfo TaskTimeCompletedEv;
	
	public GameObject l0_txt;
	public GameObject l1_txt;
	public GameObject l2_txt;
	public GameObject l3_txt;
	
	public UISprite background;
	
	/// <summary>
	/// Grows by each running frame's delta time, so it holds time elapsed while counting, not time
	/// remaining.
	/// </summary>
	[HideInInspector]
	public float totalTimeLeft = 0.0f;
	
	private UILabel _l0_txt;
	private UILabel _l1_txt;
	private UILabel _l2_txt;
	private UILabel _l3_txt;
	
	private float _time_left;
	
	private int _level_time;
	
	private int _seconds_left;
	private int _last_drawn_seconds;
	
	private bool _update_timer;
	
	private bool _paused;

	private int showAdditionalAnimation;
	
	// Use this for initialization
	void Start () {
		
		
		_l0_txt = l0_txt.GetComponent<UILabel>();
		
		_l0_txt.text = "0";

		_l1_txt = l1_txt.GetComponent<UILabel>();
		
		_l1_txt.text = "0";
		
		_l2_txt = l2_txt.GetComponent<UILabel>();
		
		_l2_txt.text = "0";
		
		_l0_txt.MakePixelPerfect();
		_l1_txt.MakePixelPerfect();
		_l2_txt.MakePixelPerfect();
		
		StartCoroutine( InitBackground());
	}

	private System.Collections.IEnumerator InitBackground() {
		yield return new WaitForEndOfFrame();
		// Waits a frame, then scales the background by the dialog multiplier.
		background.transform.localScale = new Vector3(82, 32, 1)*AppConfig.Instance.dialogsMulty;
	}
	
	// Update is called once per frame
	void Update () {
	
		if(_update_timer)
		{
			totalTimeLeft += Time.deltaTime;
			_time_left = _time_left - Time.deltaTime;
			// Whole seconds are floored: 59.97 left shows as 59.
			_seconds_left = Mathf.FloorToInt(_time_left);
			
			if(_last_drawn_seconds != _seconds_left)
			{
				_last_drawn_seconds = _seconds_left;
				DrawTime(_seconds_left);
			}
			
			// With 0.9 seconds left the floor is 0, so the clock finishes and Finished writes
			// zeros to the labels.
			if(_seconds_left < 1)
			{
                Finished();
			}
		}
	}
	
	private void DrawTime(int seconds){
		
		// Integer division already floors: 125 seconds gives minutes 2, s_mod 5, tens 0, units 5.
		// Minutes are not capped, so 600 shows 10.
		int minutes = Mathf.FloorToInt(seconds/60);
		int s_mod = seconds - minutes*60;
		int tens = Mathf.FloorToInt(s_mod/10);
		int units = s_mod - tens*10;
		
		_l0_txt.text = "" + units;
		_l1_txt.text = "" + tens;
		_l2_txt.text = "" + minutes;
	}
	
	
	
	public void Begin(int t){
		
		// Calling Start again refetches and zeros the labels and restarts the background
		// coroutine.
		this.Start();
		
		
		_time_left = t;
        int minutes = Mathf.FloorToInt(t / 60);
		int s_mod = t - minutes*60;
		int tens = Mathf.FloorToInt(s_mod/10);
		int units = s_mod - tens*10;
		
		_l0_txt.text = "" + units;
		_l1_txt.text = "" + tens;
		_l2_txt.text = "" + minutes;
		
		_level_time = t;
		_seconds_left = t;
			
		_update_timer = true;
	}
	
	private void Finished(){
		
		_l0_txt.text = "0";
		_l1_txt.text = "0";
		_l2_txt.text = "0";
		
		_update_timer = false;
		
		if(TimeFinishedEv != null)
		{
			TimeFinishedEv();
		}
	}
	
	/// <summary>
	/// AddTime does not start or resume the clock; a non-zero animation amount is kept for the next
	/// Resume.
	/// </summary>
	public void AddTime(int t,int showAdditionalAnimation = 0){
		this.showAdditionalAnimation = showAdditionalAnimation;

		_time_left = _time_left + t;
		_seconds_left = _seconds_left+t;
		
		// The level time is raised whenever the new remaining time exceeds it.
		if(_seconds_left > _level_time)
		{
			_level_time = _seconds_left;
		}
		
		if(TaskTimeCompletedEv != null) {
			TaskTimeCompletedEv();
		}
	}
	
	public void Hide() {
		_update_timer = false;
		NGUITools.SetActive(this.gameObject, false);
	}
	
	public void Pause(){
		_paused = true;
		_update_timer = false;
	}

	public void Resume(){
		_paused = false;
		// The stored animation amount is consumed only here; without one the clock restarts at
		// once.
		if(showAdditionalAnimation < 1) {
			_update_timer = true;
		} else {
			StartCoroutine(ShowAddtitionalTime());	
		}
	}
	
	private IEnumerator ShowAddtitionalTime() {
		int end = _seconds_left;
		// The display counts up from the value before the added seconds to the current one.
		int start = _seconds_left - showAdditionalAnimation;
		showAdditionalAnimation = 0;
		DrawTime(start);
		
		yield return new WaitForEndOfFrame();

		const int speed = 5; //step
		
		while(start < end) {
			yield return new WaitForSeconds(0.01f);
			// Each step adds RoundToInt(5*deltaTime)+1; at about 60 frames per second that rounds
			// to 0 plus 1, so 30 added seconds take about 30 steps.
			start = start + Mathf.RoundToInt(speed*Time.deltaTime) + 1; 
			DrawTime(start);
		}
		
		DrawTime(end);
		// The clock restarts only if no Pause arrived during the animation.
		_update_timer = !_paused;
	}
	
	public void Show() {
		NGUITools.SetActive(this.gameObject, true);
	}
}
