/*
 * Shows the task briefing for non-blitz levels: it sizes the background to the task count, stacks
 * one label and one icon per task, and can slide in from above the screen. Clicking play hides the
 * briefing and shrinks each task icon into a stack at the top-left. Half a second later it updates
 * the task info display, deactivates the panel and unpauses the level.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TaskPanel : MonoBehaviour {
	public GameObject pop_ups_controller_go;

	public GameObject info_1_go;
	public GameObject info_2_go;
	public GameObject info_3_go;
	public GameObject info_4_go;

	public GameObject t_goal_go;
	public GameObject t_deck_go;
	public GameObject t_time_go;
	public GameObject t_table_go;
	public GameObject t_streak_go;
	public GameObject t_no_joker_go;

	public GameObject play_btn_go;

	public GameObject task_bg_go;
	public GameObject bg_1_go;

	public UISprite bg_full;

	public GameObject man_head_go;
	public GameObject man_body_go;

	private int[] _bg_heights;
	private GameObject[] _infos;
	private GameObject[] _icons;
	
	private PopUpsControllerGame _pop_ups_controller;

	void Start() {
		// Blitz levels return before any setup, so the arrays and the play button handler are
		// never set.
		if(LevelModel.Instance.level.mode == "blitz") return;
		int h = 180; 
		int offset = 60;
		_pop_ups_controller = pop_ups_controller_go.GetComponent<PopUpsControllerGame>();
		// Heights grow by 60 per task, so 1 task gives 180 and 4 tasks give 360; the task count
		// minus one is the index, so only counts from 1 to 4 fit.
		_bg_heights = new int[]{h, h + offset, h + 2 * offset, h + 3 * offset};
		_infos = new GameObject[]{info_1_go, info_2_go, info_3_go, info_4_go};
		_icons = new GameObject[]{t_goal_go, t_deck_go, t_time_go, t_table_go, t_streak_go, t_no_joker_go};

		Vector3 scale = task_bg_go.transform.localScale;
		scale.y = _bg_heights[LevelModel.Instance.level.tasks.Count - 1];
		task_bg_go.transform.localScale = scale;

		// Half of the extra height: with 3 tasks, scale.y is 300 and center is 60, so the head and
		// body move up by 30.
		float center = (scale.y - _bg_heights[0]) * 0.5f;
		Vector3 pos = man_head_go.transform.localPosition;
		pos.y += center - 30;
		man_head_go.transform.localPosition = pos;
		pos = man_body_go.transform.localPosition;
		pos.y += center - 30;
		man_body_go.transform.localPosition = pos;

		pos = play_btn_go.transform.localPosition;
		// Puts the button 20 dialog units above the bottom edge of the background.
		pos.y = -scale.y * 0.5f + 20 * AppConfig.Instance.dialogsMulty;
		play_btn_go.transform.localPosition = pos;

		ClickSender play_go_cs = play_btn_go.GetComponent<ClickSender>();
		play_go_cs.SetLabel(TextUtil.Instance.GetText("btn_play"));
		play_go_cs.MouseClick += CloseMe;
		GameObject go;
		UILabel label;
		for(int i = 0; i < LevelModel.Instance.level.tasks.Count; i++) {
			NGUITools.SetActive(_infos[i], true);
			// The task value is the single format argument for the label text and the icon's
			// value.
			string[] arr = {"" + LevelModel.Instance.level.tasks_values[i]};
			label = _infos[i].GetComponent<UILabel>();
			label.text = TextUtil.Instance.GetText("task_" + LevelModel.Instance.level.tasks[i], arr);
			pos = _infos[i].transform.localPosition;
			// Centres the rows on zero, 60 apart: with 2 tasks the first row sits at 30 and the
			// second at -30.
			pos.y = LevelModel.Instance.level.tasks.Count * 0.5f * offset - i * offset - offset * 0.5f;
			_infos[i].transform.localPosition = pos;

			// The task id indexes _icons in the order goal, deck, time, table, streak, no joker.
			go = _icons[LevelModel.Instance.level.tasks[i]];
			NGUITools.SetActive(go, true);			
			pos = go.transform.localPosition;
			pos.y = LevelModel.Instance.level.tasks.Count * 0.5f * offset - i * offset - offset * 0.5f;
			go.transform.localPosition = pos;
			go.GetComponent<TaskIcon>().LabelValue(arr[0]);
		}

		StartCoroutine(InitPanelPosition());
	}

	// ANIMATIONS ////////////////////////////////////////////////////////////	
	void Show() {
		StartCoroutine(ShowIE());
	}
	
	IEnumerator ShowIE() {
		transform.localPosition = new Vector3(0, Screen.height * 0.5f * AppConfig.Instance.pixelSize, -10f);
		yield return new WaitForEndOfFrame();
		
		Hashtable settings = new Hashtable();
		settings.Add("position", new Vector3 (0, 0, -10f));
		settings.Add("islocal", true);
		settings.Add("time", 0.3f);
		settings.Add("easetype", iTween.EaseType.linear);
		iTween.MoveTo(gameObject, settings);

        AppConfig.Instance.ShowTimeLog();
    }
	
	
	private IEnumerator InitPanelPosition() {
		// Waits one frame before enabling PanelPositionInit and another before stretching the full
		// background past the screen size.
		yield return new WaitForEndOfFrame();
		PanelPositionInit pi = gameObject.GetComponent<PanelPositionInit>();
		pi.enabled = true;
		yield return new WaitForEndOfFrame();
		bg_full.transform.localScale = new Vector3(Screen.width * 1.5f, Screen.height * 2.5f, 1f);
	}
	
	private void CloseMe(ClickSenderEvent cse = null) {
		if(_pop_ups_controller.Audio_Source) _pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("button-click"));
		
		for(int i = 0; i < LevelModel.Instance.level.tasks.Count; i++) {
			NGUITools.SetActive(_infos[i], false);

			GameObject go = _icons[LevelModel.Instance.level.tasks[i]];
			Vector3 pos = go.transform.localPosition;
            // Screen.width / 2 is integer division, done before scaling by pixelSize.
            float x = -Screen.width / 2 * AppConfig.Instance.pixelSize + 30 * AppConfig.Instance.dialogsMulty;
            pos.x = Mathf.FloorToInt(x);
			// Stacks icons downward from the top edge, 95 dialog units apart, with the first 120
			// units below the top.
			pos.y = Screen.height / 2 * AppConfig.Instance.pixelSize - i * 95 * AppConfig.Instance.dialogsMulty - 120 * AppConfig.Instance.dialogsMulty;
			Vector3 scale = go.transform.localScale;
			scale.x = scale.x / 2f;
			scale.y = scale.y / 2f;

			TweenPosition.Begin(go, 0.5f, pos);
			TweenScale.Begin(go, 0.5f, scale);		
		}


		NGUITools.SetActive(play_btn_go, false);
		NGUITools.SetActive(task_bg_go, false);
		NGUITools.SetActive(bg_full.gameObject, false);
		NGUITools.SetActive(man_head_go, false);
		NGUITools.SetActive(man_body_go, false);

		// The 0.5 second delay matches the tweens, so the icons finish moving before the panel is
		// deactivated; the string must match the method name.
		Invoke("TweenFinished", 0.5f);
	}

	private void TweenFinished() {
		GameObject go = GameObject.Find("Task_info");
		TaskInfo taskInfo = go.GetComponent<TaskInfo>();
		// Slot 0 of the task info shows the current count of active goal cards.
		taskInfo.UpdateDescription(0, "" + LevelModel.Instance.active_goal_cards);

		NGUITools.SetActive(gameObject, false);
		LevelModel.Instance.PauseLevel(false);
	}
}
