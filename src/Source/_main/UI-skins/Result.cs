/*
 * Runs the end-of-level result dialog. Start wires the button clicks and starts Init, which reads
 * LevelModel and PlayerModel to show stars, score, coins and a pass/fail row per task, sending
 * stats along the way; win and loss take separate branches for panels, photo, character sprite and
 * play-button label. Continue sets try_again and, for "fb" users, reports completion, then calls
 * CloseMe, which opens a friend-passed popup or hides the dialog and goes to the promo or the map.
 * ShowIE slides the dialog and friends list in with iTween. _star_scale is captured in Init and
 * read by both star tween steps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Result : MonoBehaviour
{
	/// <summary>
	/// Must carry a PopUpsControllerGame; Start caches it, and every popup and navigation call in
	/// this class goes through that controller.
	/// </summary>
	public GameObject pop_ups_controller_go;
	
	
	public UILabel label_go;
	
	public GameObject close_btn;
	public GameObject play_btn;
	public GameObject invite_all_btn;
	
	public UILabel failure_reason;
	public UILabel failure_help;
	
	public UILabel success_coins;
	public UILabel success_score;
	
	public UIPanel successPanel;
	public UIPanel failPanel;
	
	public UILabel score_value;
	public UILabel coins_value;
	
	public GameObject star_1_go;
	public GameObject star_2_go;
	public GameObject star_3_go;
	
	public UISprite photo;
	public GameObject resultsBlock;
	public GameObject tasksBlock;
	
	public UISprite characterBase;
	public UISprite characterTop;
	
	/// <summary>
	/// Switches layout rules: task line widths, vertical spacing factors and how the friends list
	/// animates in ShowIE.
	/// </summary>
	public bool tablet_mode;
	
	public GameObject friends_list_go;
	[HideInInspector]
	public UserVO passedFriend;
	
	private PopUpsControllerGame _pop_ups_controller;
	/// <summary>
	/// Resting localScale of star_1_go, read in Init before any star is hidden or tweened; all
	/// three stars grow from and settle back to this scale.
	/// </summary>
	private Vector3					_star_scale;
	
	public TaskResult[]				tasks;
	
	void Start() 
	{
		_pop_ups_controller = pop_ups_controller_go.GetComponent<PopUpsControllerGame>();
		
		UILabel label = label_go.GetComponent<UILabel>();
		// The level number is appended after a space to the localized "text_level" text.
		label.text = TextUtil.Instance.GetText("text_level", new string[]{}) + " " + LevelModel.Instance.current_level;
		
		ClickSender cs_close = close_btn.GetComponent<ClickSender>();
		cs_close.MouseClick += CloseMe;
		
		ClickSender cs_play = play_btn.GetComponent<ClickSender>();
		cs_play.MouseClick += Continue;
		
	
		// The invite button is optional; without it no InviteAll handler is bound.
		if (this.invite_all_btn != null)
		{
			ClickSender cs = invite_all_btn.GetComponent<ClickSender>();
			cs.SetLabel(TextUtil.Instance.GetText("btn_inviteAll", new string[]{}), "");
			cs.MouseClick += InviteAll;
			Debug.Log("InviteAll bind");
		}
		
		StartCoroutine(Init());
	}
	
	private System.Collections.IEnumerator Init()
	{
		// Everything below runs only after the end of the second frame following Start.
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
	
		_star_scale = star_1_go.transform.localScale;
		NGUITools.SetActive(star_1_go, false);
		NGUITools.SetActive(star_2_go, false);
		NGUITools.SetActive(star_3_go, false);
		
		int stars = 0;
		string statsStars = string.Empty;

		// Stars are keyed by level.number - 1, so level 5 reads key 4. With no entry, stars stay
		// 0, statsStars stays empty, no star appears, no star stats are sent, and on a win the
		// empty string goes into the bubble-delta stats.
		if(PlayerModel.Instance.player.stars.ContainsKey(LevelModel.Instance.level.number - 1))
		{
			stars = PlayerModel.Instance.player.stars[LevelModel.Instance.level.number - 1];
		
			int statsLevel = LevelModel.Instance.level.number;
		
			// Any count other than 2 or 3, including 0, is reported as "one_star".
			statsStars = "one_star";
			if (stars == 2)
				statsStars = "two_stars";
			if (stars == 3)
				statsStars = "three_stars";

			AppModel.Instance.SendStats_post_stars_num(statsStars, statsLevel);

			// Stars appear in turn: each tween is delayed 0.4 s more than the previous one.
			if (stars > 0)
			{
				NGUITools.SetActive(star_1_go, true);
				AnimateStar(star_1_go, 0);
			}
			if (stars > 1)
			{
				
				NGUITools.SetActive(star_2_go, true);
				AnimateStar(star_2_go, 0.4f);
			}
			if (stars > 2)
			{	
				NGUITools.SetActive(star_3_go, true);
				AnimateStar(star_3_go, 0.8f);
			}
		}
		
		if (LevelModel.Instance.won)
		{
			if (failPanel != null)
				failPanel.enabled = false;
		
			int buyer = 0;
			// isBuyer is sent to stats as 0 or 1.
			if (LevelModel.Instance.isBuyer)
				buyer = 1;
			
			AppModel.Instance.SendStats_post_bubble_delta(
				LevelModel.Instance.cardsLeftInDeck, 
				buyer, 
				LevelModel.Instance.current_level,
				statsStars);	
			
			if (photo != null)
			{
				photo.spriteName = "tablet_prelevel_photo";
				photo.enabled = true;
			}
			
			// Inserts exactly one comma three digits from the right: 12345 becomes "12,345",
			// 1234567 becomes "1234,567"; scores of three digits or fewer are shown as is.
			string temp_string = LevelModel.Instance.score.ToString();
			if (temp_string.Length > 3)
			{
				int end_index = temp_string.Length - 3;
				
				temp_string = temp_string.Substring(0, end_index) + "," + temp_string.Substring(end_index);
			}
			
			score_value.text = temp_string;
			
			coins_value.text = LevelModel.Instance.gold_won.ToString();
			
			ClickSender cs_play = play_btn.GetComponent<ClickSender>();
			// Only the label differs; the click still goes to Continue in both cases.
			if (AppModel.Instance.user_type == "fb")
				cs_play.SetLabel(TextUtil.Instance.GetText("btn_share", new string[]{}), "");
			else
				cs_play.SetLabel(TextUtil.Instance.GetText("btn_continue", new string[]{}), "");
		
			AppModel.Instance.GetLevelBackgroundIfNeeded(LevelModel.Instance.level.number, 0);
		}
		else
		{
			if (successPanel != null)
				successPanel.enabled = false;
			
			AppModel.Instance.SendStats_post_cages_fail(LevelModel.Instance.active_goal_cards, 
				LevelModel.Instance.current_level);
			
			if (photo != null)
			{
				photo.spriteName = "tablet_prelevel_photo_fail";
				photo.enabled = true;
			}
			
			if (characterBase != null && characterTop != null)
			{
				characterTop.enabled = false;
				characterBase.spriteName = "character_result_fail";
				characterBase.MakePixelPerfect();
			}
			
			// A lost level always shows 0 coins.
			coins_value.text = "0";
			
			string temp_string = LevelModel.Instance.score.ToString();
			if (temp_string.Length > 3)
			{
				int end_index = temp_string.Length - 3;
				
				temp_string = temp_string.Substring(0, end_index) + "," + temp_string.Substring(end_index);
			}
			
			score_value.text = temp_string;
			
			ClickSender cs_play = play_btn.GetComponent<ClickSender>();
			cs_play.SetLabel(TextUtil.Instance.GetText("btn_finish", new string[]{}), "");
		}
		
		// Indexed by the task id stored in level.tasks, not by row: task id 0 gives "no_goal", id
		// 8 gives "no_star".
		string[] lost_reasons = new string[]{"no_goal",
											"no_card_deck",
											"no_time",
											"no_card_left",
											"no_streak",
											"no_joker",
											"no_points",
											"no_card_table",
											"no_star"
											};
		// Only the first failed task in the list is reported as the level-fail reason.
		bool failTaskSent = false;
		
		if (LevelModel.Instance.level != null && LevelModel.Instance.level.tasks != null)
		{
			for (int i = 0; i < LevelModel.Instance.level.tasks.Count; i++)
			{
				// When tasks_values has no entry for row i, an error stat is sent and the row is
				// skipped: it keeps its old text and position and stays active, because hiding
				// below starts at tasks.Count.
				if (LevelModel.Instance.level.tasks_values == null ||
				    LevelModel.Instance.level.tasks_values.Count <= i) 
				{
					AppModel.Instance.SendStats_error("game", "LevelModel.Instance.level.tasks_values less than " + i);
					continue;
				}
				
				string[] label_params = new string[]{LevelModel.Instance.level.tasks_values[i].ToString()};
				if (!tablet_mode)
				{
					tasks[i].description.lineWidth = Mathf.RoundToInt(260f * AppConfig.Instance.dialogsMulty);
					tasks[i].description.MakePixelPerfect();
				}
				
				
				// A missing result only logs a warning here; the next check treats it as a
				// failure.
				if(LevelModel.Instance.tasks_results.ContainsKey(LevelModel.Instance.level.tasks[i])){
				}else{
					
					Debug.LogWarning("not exists");
				}
				if (LevelModel.Instance.tasks_results.ContainsKey(LevelModel.Instance.level.tasks[i])
				    && LevelModel.Instance.tasks_results[LevelModel.Instance.level.tasks[i]]) {
					
					// The text key is "task_" plus the task id, with tasks_values[i] as its only
					// parameter.
					tasks[i].Succes(TextUtil.Instance.GetText("task_" + LevelModel.Instance.level.tasks[i], label_params));	
				}
				else 
				{
					tasks[i].Fail(TextUtil.Instance.GetText("task_" + LevelModel.Instance.level.tasks[i], label_params));
				
					if (!failTaskSent)
					{
						failTaskSent = true;
						AppModel.Instance.SendStats_post_level_fail(lost_reasons[LevelModel.Instance.level.tasks[i]], LevelModel.Instance.current_level);
					}
				}
				
				Vector3 pos = tasks[i].transform.localPosition;
				// Rows are spaced 50 apart and centered on the count: with 3 tasks, rows sit at y
				// = 40, -10, -60 before scaling by dialogsMulty and, off tablet, by 1.1.
				pos.y = -20 - 50 * i + 20 * LevelModel.Instance.level.tasks.Count;
				pos.y *= AppConfig.Instance.dialogsMulty;
				if (!tablet_mode)
				{
					pos.y *= 1.1f;
				}
				tasks[i].transform.localPosition = pos;
			}
		}
		
		// Blitz levels reuse row 0 for a "task_blitz" line with the score and the rounded time
		// left, marked as success exactly when the level was won; every later row is hidden. Here
		// the line width is applied in tablet mode.
		if (LevelModel.Instance.level != null && LevelModel.Instance.level.mode == "blitz")
		{
			int i = 0;
			string[] label_params = new string[]{LevelModel.Instance.score.ToString(), 
											Mathf.RoundToInt(LevelModel.Instance.totalLevelTimeLeft).ToString()};
			if (tablet_mode)
			{
				tasks[i].description.lineWidth = Mathf.RoundToInt(260f * AppConfig.Instance.dialogsMulty);
				tasks[i].description.MakePixelPerfect();
			}
			
			if (LevelModel.Instance.won) {
				tasks[i].Succes(TextUtil.Instance.GetText("task_blitz", label_params));	
			}
			else 
			{
				tasks[i].Fail(TextUtil.Instance.GetText("task_blitz", label_params));
			}
			
			Vector3 pos = tasks[i].transform.localPosition;
			// With i = 0 this gives y = -20 + 20 * task count, scaled by dialogsMulty and, off
			// tablet, by 1.3.
			pos.y = -20 - 40 * i + 20 * LevelModel.Instance.level.tasks.Count;
			pos.y *= AppConfig.Instance.dialogsMulty;
			if (!tablet_mode)
			{
				pos.y *= 1.3f;
			}
			tasks[i].transform.localPosition = pos;
			
			for (i = i + 1; i < tasks.Length; i++)
			{
				NGUITools.SetActive(tasks[i].gameObject, false);
			}		
		}
		else
		{
			// Hides the rows beyond the level's task count.
			for (int i = LevelModel.Instance.level.tasks.Count; i < tasks.Length; i++)
			{
				NGUITools.SetActive(tasks[i].gameObject, false);
			}
		}
	
		// Shrinks the character for long lists: 3 tasks gives 0.9, 4 or more gives 0.75, fewer
		// leaves it unchanged.
		float multy = 1;
		if (LevelModel.Instance.level.tasks.Count > 2)
		{
			multy = 0.9f;
		}
		if (LevelModel.Instance.level.tasks.Count > 3)
		{
			multy = 0.75f;
		}
		
		if (multy < 1 && characterBase != null && characterTop != null)
		{
			characterTop.transform.localScale *= multy;
			characterBase.transform.localScale *= multy;
		}
		
		// With more than 3 tasks, the results block moves down 17 scaled units and the play
		// button's collider sprite loses 20 scaled units of height.
		if (LevelModel.Instance.level.tasks.Count > 3 && resultsBlock != null)
		{
			resultsBlock.transform.localPosition -= new Vector3(0, 17, 0) * AppConfig.Instance.dialogsMulty;
			
			ClickSender cs_play = play_btn.GetComponent<ClickSender>();
			cs_play.colliding_sprite.transform.localScale -= new Vector3(0, 20, 0) * AppConfig.Instance.dialogsMulty;
		}
	}
	
	private void Show()
	{
		StartCoroutine(ShowIE());
	}
	
	private System.Collections.IEnumerator ShowIE()
	{
		// Places the dialog half a screen width to the right, converted by pixelSize, then tweens
		// it to the origin over 0.3 s. Off tablet the friends list is parked below the screen,
		// pushed to 1.1 screen heights down after one frame, then tweened to half a screen height
		// minus 12 scaled units after a 0.5 s delay. On tablet its panel stays disabled until it
		// is shifted to x = 50 * dialogsMulty, then it tweens back to its start after 0.3 s.
		UIPanel frPanel = friends_list_go.GetComponent<UIPanel>();
		frPanel.enabled = false;
		
		transform.localPosition = new Vector3(Screen.width * 0.5f * AppConfig.Instance.pixelSize, 0 , -10);
		
		Vector3 fr_pos = Vector3.one;
		if (!tablet_mode)
		{
			fr_pos = friends_list_go.transform.localPosition;
			fr_pos.y = -Screen.height * AppConfig.Instance.pixelSize;
			friends_list_go.transform.localPosition = fr_pos;
			
			frPanel.enabled = true;
		}
		
		yield return new WaitForEndOfFrame();
		
		if (!tablet_mode)
		{
			fr_pos.y = -Screen.height * 1.1f * AppConfig.Instance.pixelSize;
			friends_list_go.transform.localPosition = fr_pos;
		}
		
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		
		Hashtable settings = new Hashtable();
		settings.Add("position", new Vector3(0, 0, -10));
    	settings.Add("islocal", true);
    	settings.Add("time", 0.3f);
		settings.Add("easetype", iTween.EaseType.linear);
		
		iTween.MoveTo (gameObject, settings);
		
		if (tablet_mode) 
		{
			fr_pos = friends_list_go.transform.localPosition;
			friends_list_go.transform.localPosition = new Vector3(50 * AppConfig.Instance.dialogsMulty , fr_pos.y, fr_pos.z);
			frPanel.enabled = true;
			
			settings = new Hashtable();
			settings.Add("position", fr_pos);
    		settings.Add("islocal", true);
    		settings.Add("time", 0.3f);
			settings.Add("easetype", iTween.EaseType.easeOutCirc);
			settings.Add("delay", 0.3f);
		
			iTween.MoveTo (friends_list_go, settings);
		}
		else
		{	
			fr_pos.y = -Screen.height * 0.5f * AppConfig.Instance.pixelSize - 12 * AppConfig.Instance.dialogsMulty;
			
			settings = new Hashtable();
			settings.Add("position", fr_pos);
    		settings.Add("islocal", true);
    		settings.Add("time", 0.3f);
			settings.Add("easetype", iTween.EaseType.linear);
			settings.Add("delay", 0.5f);
		
			iTween.MoveTo (friends_list_go, settings);
		}
	}
	
	private void AnimateStar(GameObject star_go, float delay)
	{
		// The star starts at 1% of its resting scale and overshoots to 140% over 0.4 s after the
		// given delay; AnimateStarStep2 then settles it back.
		Vector3 scale_start = _star_scale * 0.01f;
		star_go.transform.localScale = scale_start;
		
		Vector3 scale_end = _star_scale * 1.4f;
		
		TweenScale ts = TweenScale.Begin(star_go, 0.4f, scale_end);
		ts.onFinished += AnimateStarStep2;
		ts.delay = delay;
	}
	
	private void AnimateStarStep2(UITweener ui_tween)
	{
		if (ui_tween != null)
		{
			// The handler is removed from this tweener before the 0.2 s settle tween back to
			// _star_scale is started on the same object.
			ui_tween.onFinished -= AnimateStarStep2;
			TweenScale ts = TweenScale.Begin(ui_tween.gameObject, 0.2f, _star_scale);
			ts.delay = 0;
		}
	}
	
	private void Continue(ClickSenderEvent cse)
	{
		// A win clears try_again and a loss sets it; both paths end in CloseMe.
		if (LevelModel.Instance.won)
		{
			AppModel.Instance.try_again = false;
			if (AppModel.Instance.user_type == "fb")
			{
				
				int stars = 0;
				// Uses the same level.number - 1 key as Init; 0 stars when absent.
				if(PlayerModel.Instance.player.stars.ContainsKey(LevelModel.Instance.level.number - 1)){
					stars = PlayerModel.Instance.player.stars[LevelModel.Instance.level.number - 1];
				}
				FacebookController.Instance.DoCompleteLevelCall(LevelModel.Instance.level.number, LevelModel.Instance.score, stars);
			}
		}
		else
		{
			AppModel.Instance.try_again = true;
		}
		
		CloseMe(null);
	}
	
	private void InviteAll(ClickSenderEvent cse)
	{
		Debug.Log("InviteAll click");
		// Guests are sent to the "facebook_login" panel instead of the invite panel.
		if (AppModel.Instance.user_type == "guest")
			cse.panel_id = "facebook_login";
		else {
			cse.panel_id = "invite";
			cse.id = "invite";
		}
		_pop_ups_controller.ShowPanel(cse);
	}
	
	private void CloseMe(ClickSenderEvent cse)
	{
		if (_pop_ups_controller.Audio_Source)
			_pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("button-click"));
		
		// Only when has_advanced_level is set, the first friend in dictionary order whose
		// max_level is exactly one below the player's opens "friendpassed"; the dialog is hidden
		// and the method returns without going to the promo or the map.
		bool has_advanced_level = LevelModel.Instance.has_advanced_level;
		int player_poss_level = PlayerModel.Instance.player.max_level;
		
		if (PlayerModel.Instance.friends != null)
		{
			foreach (KeyValuePair<string, UserVO> kvp in  PlayerModel.Instance.friends)
			{
				if (has_advanced_level && player_poss_level == kvp.Value.max_level + 1) {
					
					ClickSenderEvent cse_to_open = new ClickSenderEvent();
					
					cse_to_open.panel_id = "friendpassed";
					cse_to_open.clicked_game_object = gameObject;
					
					passedFriend = kvp.Value;
					
					this._pop_ups_controller.ShowPanel(cse_to_open);
					
					NGUITools.SetActive(gameObject, false);
					
					return;
				}
			}
		}
		
		NGUITools.SetActive(gameObject, false);
		
		// levels_tries defaults to 0 when absent. When it is a positive multiple of
		// PROMO_LEVELS_DELTA (say 10 with a delta of 5), it is reset to 0 and the promo is shown;
		// otherwise the map is shown. CloseMe itself does not increment it.
		int tries = 0;
		if (PlayerPrefs.HasKey("levels_tries"))
		{
			tries = PlayerPrefs.GetInt("levels_tries");
		}
		
		if (tries > 0 && tries % AppConfig.Instance.PROMO_LEVELS_DELTA == 0)
		{
			PlayerPrefs.SetInt("levels_tries", 0);
			_pop_ups_controller.GoToPromo();
		}
		else
		{
			_pop_ups_controller.GoToMap();
		}
	}
	
	private void GoToMap()
	{
		// Passes straight through to the controller, without the click sound or the friend and
		// promo checks that CloseMe makes.
		_pop_ups_controller.GoToMap();
	}
}
