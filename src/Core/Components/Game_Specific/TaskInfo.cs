/*
 * Tracks up to six level tasks, each with an icon and a hint panel, and stores one state per task
 * in task_progress: 0 is done or unused, 1 is pending and 2 is failed. Init must run first,
 * because it builds the icon and hint lists and the progress list that every other method indexes
 * by task id. Clicking an icon calls ShowHint, which shows that task's hint and hides the others.
 * TaskCompleted raises TasksCompletedEv once every entry is 0.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TaskInfo : MonoBehaviour 
{
	public delegate void SendInfo ();
	/// <summary>
	/// Raised by TaskCompleted whenever no entry in task_progress is still nonzero.
	/// </summary>
	public event SendInfo TasksCompletedEv;
	
	public GameObject hint_1;
	public GameObject hint_2;
	public GameObject hint_3;
	public GameObject hint_4;
	public GameObject hint_5;
	public GameObject hint_6;
	public GameObject task_goal;
	public GameObject task_cards_deck;
	public GameObject task_time;
	public GameObject task_cards_table;
	public GameObject task_streak;
	public GameObject task_no_joker;
	public GameObject hints_container_go;

	/// <summary>
	/// Indexed by task id 0 to 5, in the same order as the icon and hint lists.
	/// </summary>
	public List<int> task_progress;
	
	private List<GameObject> _task_icons;
	private List<GameObject> _task_hints;
	
	public void Init()
	{
		StartCoroutine(InitIE());
	}
	
	
	private IEnumerator InitIE()
	{	
		// Setup waits two frames before it builds the lists, so calls that need them fail until
		// then.
		yield return new WaitForEndOfFrame();
		
		yield return new WaitForEndOfFrame();
		
		task_progress = new List<int>(new int[6]);
		_task_icons = new List<GameObject>(new GameObject[6]{task_goal, task_cards_deck, task_time, task_cards_table, task_streak, task_no_joker});
		_task_hints = new List<GameObject>(new GameObject[6]{hint_1, hint_2, hint_3, hint_4, hint_5, hint_6});
		
		TaskIcon ti = null;
		Vector3 pos = new Vector3();
		
		for(int i = 0;i<6;i++)
		{
			// Moves every hint panel off to the left first. The loop below then places the hints
			// of active tasks beside their icons.
			_task_hints[i].transform.localPosition = new Vector3(-1800*AppConfig.Instance.dialogsMulty, 0, 0);
		}
		
		for(int i = 0;i<LevelModel.Instance.level.tasks.Count;i++)
		{
			// Level task ids must be 0 to 5, or this index is out of range. Tasks that are never
			// set to 1 stay at 0 and count as done.
			task_progress[LevelModel.Instance.level.tasks[i]] = 1;
			int task_id = LevelModel.Instance.level.tasks[i];
			ti = _task_icons[task_id].GetComponent<TaskIcon>();
			ti.Normal();
			
			ti.LabelValue("" + LevelModel.Instance.level.tasks_values[i]);
			ti.HideIcon();
			// Active tasks stack downward in level order. With dialogsMulty 1, the second task (i
			// = 1) sits at y = -95.
			_task_icons[task_id].transform.localPosition = new Vector3(0 , -i*95*AppConfig.Instance.dialogsMulty, 0);
			_task_hints[task_id].transform.localPosition = new Vector3(-180*AppConfig.Instance.dialogsMulty , -i*95*AppConfig.Instance.dialogsMulty, 0);
			
			string[] label_params = {LevelModel.Instance.level.tasks_values[i].ToString()};
			string task_hint_label = TextUtil.Instance.GetText("task_"+LevelModel.Instance.level.tasks[i], label_params);
			TaskHint task_hint = _task_hints[task_id].GetComponent<TaskHint>();
			task_hint.SetLabel(task_hint_label);
			
			pos.y += 90*AppConfig.Instance.dialogsMulty;
			
			ClickSender click_sender = ti.GetComponent<ClickSender>();
			// Tags the click with the task id, which ShowHint uses to pick the hint panel.
			click_sender.click_sender_event.id_int = task_id;
			click_sender.MouseClick += ShowHint;
		}
		
		pos.y = pos.y*0.5f;
		
		for(int i = 0;i<task_progress.Count;i++)
		{
			if(task_progress[i] == 0)
			{
				NGUITools.SetActive(_task_icons[i], false);
			}
		}

		// Marks tasks 1, 2 and 5 as completed right away. If a level's tasks are only among these,
		// TasksCompletedEv fires during setup.
		TaskCompleted(1);
		TaskCompleted(2);
		TaskCompleted(5);
		
		UIPanel clipPanel = hints_container_go.GetComponent<UIPanel>();
		Vector4 clipRange = clipPanel.clipRange;
		// Multiplying the Vector4 scales all four components, so the clip centre and size both
		// grow by dialogsMulty.
		clipRange *= AppConfig.Instance.dialogsMulty;
		
		clipPanel.clipRange = clipRange;
	}
	
	private void PrepareForStartAnimation()
	{
	}
	
	public void StartAnimation()
	{
	}
	
	public void ShowIcons()
	{
		TaskIcon ti = _task_icons[0].GetComponent<TaskIcon>();
		
		for(int i = 0;i<LevelModel.Instance.level.tasks.Count;i++)
		{
			int cur_task = LevelModel.Instance.level.tasks[i];
			ti = _task_icons[cur_task].GetComponent<TaskIcon>();
			ti.ShowIcon();
		}
	}
	
	public void ShowHint(ClickSenderEvent cse)
	{
		GameObject game_go = GameObject.Find("Game");
		Game game_script = game_go.GetComponent<Game>();
		// Clicking a task removes the game's task-click tutorial object, if there is one.
		if(game_script.taskClickTutorial != null)
		{
			Destroy(game_script.taskClickTutorial);
		}
		
		for(int i = 0;i<_task_hints.Count;i++)
		{
			if(i != cse.id_int)
			{
				TaskHint th = _task_hints[i].GetComponent<TaskHint>();
				th.UntweenMe();
			}
		}
		
		TaskHint task_hint = _task_hints[cse.id_int].GetComponent<TaskHint>();
		task_hint.TweenMe();
	}
	
	public bool TaskCompleted(int task_id)
	{	
		// The icon and sound change only when the task was not already at 0, so repeat calls stay
		// silent. The state is reset to 0 either way.
		if(task_progress[task_id] != 0)
		{
			TaskIcon ti = _task_icons[task_id].GetComponent<TaskIcon>();
			ti.Completed();
			
			GameObject pup_controller_game = GameObject.Find("Pop Ups Controller");
			PopUpsControllerGame pup_script = pup_controller_game.GetComponent<PopUpsControllerGame>();
			if(pup_script.Audio_Source)
			{
				pup_script.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("task-complete"));
			}
		}
		
		task_progress[task_id] = 0;
		
		bool all_done = true;
		
		for(int i = 0;i<task_progress.Count;i++)
		{
			if(task_progress[i] != 0)
			{
				all_done = false;
			}
		}
		
		if(all_done)
		{
			if(TasksCompletedEv != null)
			{
				TasksCompletedEv();
			}
		}
		
		return all_done;
	}
	
	public void TaskFailed(int task_id)
	{	
		// Updates the icon only when the state changes, the same way ResetTask does with state 1.
		if(task_progress[task_id] != 2)
		{
			TaskIcon ti = _task_icons[task_id].GetComponent<TaskIcon>();
			ti.Failed();
		}
		
		task_progress[task_id] = 2;
	}
	
	public void ResetTask(int task_id)
	{	
		if(task_progress[task_id] != 1)
		{
			TaskIcon ti = _task_icons[task_id].GetComponent<TaskIcon>();
			ti.Normal();
		}
		
		task_progress[task_id] = 1;
	}
	
	public void UpdateDescription(int task_id, string description)
	{
		TaskIcon ti = _task_icons[task_id].GetComponent<TaskIcon>();
		ti.LabelValue(description);
	}
}
