/*
 * Stretches a horizontal timeline across the screen and moves it down in fixed steps. One frame
 * after start, the line is widened and a holder is placed at each screen edge. BuildMe derives a
 * vertical step from the level's timeline count and places the line at top_y plus one step. Each
 * MoveMe call then lowers it by that same step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TimeLine : MonoBehaviour 
{
	public UISprite line;
	public UISprite leftHolder;
	public UISprite rightHolder;
	
	private int _number_of_timelines;
	private int _line_counter;
	private float _y_step;
	
	private void Start() 
	{
		StartCoroutine(InitInOneFrame());
	}
	
	IEnumerator InitInOneFrame()
	{
		yield return new WaitForEndOfFrame();
		
		line.MakePixelPerfect();
		
		Vector3 scale = line.transform.localScale;
		// The line spans the screen width minus 20 scaled units, and the holders sit 20 scaled
		// units inside each edge.
		scale.x = Screen.width - 20*AppConfig.Instance.dialogsMulty;
		scale.y *= AppConfig.Instance.dialogsMulty;
		line.transform.localScale = scale;
		
		float x = -Screen.width*0.5f+20*AppConfig.Instance.dialogsMulty;
		leftHolder.transform.localPosition = new Vector3 (x, 0, 0);
		x = Screen.width*0.5f - 20*AppConfig.Instance.dialogsMulty;
		rightHolder.transform.localPosition = new Vector3 (x, 0, 0);
	}
	
	
	public void BuildMe(int a, float top_y)
	{
		_number_of_timelines = LevelModel.Instance.level.timelines;
		_line_counter = 1;
		// a and the timeline count are ints, so the quotient is truncated before scaling: a=5 with
		// 1 timeline gives 5/2 = 2 row distances.
		_y_step =  (a/(_number_of_timelines+1))*AppConfig.Instance.ROW_DISTANCE*AppConfig.Instance.dialogsMulty;
		
		Vector3 position = gameObject.transform.localPosition;
		position.y = _y_step + top_y;
		position.x = 0;
		transform.localPosition = position;
	}
	
	public void MoveMe()
	{
		Vector3 position = gameObject.transform.localPosition;
		position.y -= _y_step;
		
		gameObject.transform.localPosition = position;		
	}
}
