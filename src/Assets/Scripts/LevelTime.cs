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
	
	[HideInInspector]
	public float totalTimeLeft = 0.0f;
	
	private UILabel _l0_txt;
	private UILabel _l1_txt;
	private UILabel _l2_txt;
	private UILabel _l3_txt;
	
	private float _c_float;
	
	private int _level_time;
	
	private int _c;
	private int _c_last_draw;
	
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
		background.transform.localScale = new Vector3(82, 32, 1)*AppConfig.Instance.dialogsMulty;
	}
	
	// Update is called once per frame
	void Update () {
	
		if(_update_timer)
		{
			totalTimeLeft += Time.deltaTime;
			_c_float = _c_float - Time.deltaTime;
			_c = Mathf.FloorToInt(_c_float);
			
			if(_c_last_draw != _c)
			{
				_c_last_draw = _c;
				DrawTime(_c);
			}
			
			if(_c < 1)
			{
                Finished();
			}
		}
	}
	
	private void DrawTime(int c){
		
		int m = Mathf.FloorToInt(c/60);
		int s_mod = c - m*60;
		int s = Mathf.FloorToInt(s_mod/10);
		int S = s_mod - s*10;
		
		_l0_txt.text = "" + S;
		_l1_txt.text = "" + s;
		_l2_txt.text = "" + m;
	}
	
	
	
	public void Begin(int t){
		
		this.Start();
		
		
		_c_float = t;
        int m = Mathf.FloorToInt(t / 60);
		int s_mod = t - m*60;
		int s = Mathf.FloorToInt(s_mod/10);
		int S = s_mod - s*10;
		
		_l0_txt.text = "" + S;
		_l1_txt.text = "" + s;
		_l2_txt.text = "" + m;
		
		_level_time = t;
		_c = t;
			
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
	
	public void AddTime(int t,int showAdditionalAnimation = 0){
		this.showAdditionalAnimation = showAdditionalAnimation;

		_c_float = _c_float + t;
		_c = _c+t;
		
		if(_c > _level_time)
		{
			_level_time = _c;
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
		if(showAdditionalAnimation < 1) {
			_update_timer = true;
		} else {
			StartCoroutine(ShowAddtitionalTime());	
		}
	}
	
	private IEnumerator ShowAddtitionalTime() {
		int end = _c;
		int start = _c - showAdditionalAnimation;
		showAdditionalAnimation = 0;
		DrawTime(start);
		
		yield return new WaitForEndOfFrame();

		const int speed = 5; //step
		
		while(start < end) {
			yield return new WaitForSeconds(0.01f);
			start = start + Mathf.RoundToInt(speed*Time.deltaTime) + 1; 
			DrawTime(start);
		}
		
		DrawTime(end);
		_update_timer = !_paused;
	}
	
	public void Show() {
		NGUITools.SetActive(this.gameObject, true);
	}
}
