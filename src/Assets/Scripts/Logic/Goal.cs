/*
 * Flashes the goal sprite toward red twice, every four seconds. Update starts a coroutine on a
 * timer, and the coroutine lowers the sprite's green and blue channels, then raises them back, one
 * step per frame.
 */
using System.Collections;
using UnityEngine;

public class Goal : MonoBehaviour
{
	public UISprite goal_pf;
	
	private float lastTime = 0.0f;
	private float timeDelta = 4.0f;
	
	void Start()
	{
		goal_pf.MakePixelPerfect();
	}
				
	void Update()
	{
		// The first flash starts once Time.time passes 4, since lastTime starts at 0.
		if (this.lastTime + this.timeDelta < Time.time)
		{
			this.lastTime = Time.time;
			StartCoroutine(ShowTilt());
		}
	}
	
	private IEnumerator ShowTilt()
	{
		int steps = 20;
		float delta = 4;
		float current = 255;
		
		// Eighteen steps of 4 take current from 255 down to 183, and the next loop climbs back in
		// eighteen steps to exactly 255.
		for(int i=0; i<steps-2; i++)
		{
			current -= delta;
			goal_pf.color = new Color(1, current/255, current/255);
			yield return new WaitForEndOfFrame();
		}
		
		yield return new WaitForEndOfFrame();
		
		while(current<255)
		{
			current += delta;
			goal_pf.color = new Color(1, current/255, current/255);
			yield return new WaitForEndOfFrame();
		}
		
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		
		for(int i=0; i<steps-2; i++)
		{
			current -= delta;
			goal_pf.color = new Color(1, current/255, current/255);
			yield return new WaitForEndOfFrame();
		}
		
		yield return new WaitForEndOfFrame();
		
		while(current<255)
		{
			current += delta;
			goal_pf.color = new Color(1, current/255, current/255);
			yield return new WaitForEndOfFrame();
		}

	}

}
