/*
 * Shows a permanent booster slot in one of three states: locked with a padlock and dark tint,
 * buyable with a dollar sign and grey tint, or owned in white. LockMode hooks ShowTip to clicks,
 * which shows the unlock level for two seconds. The other two modes unhook it and set the click
 * action to "panel". Each mode starts SetSize to size the sprite.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class PermanentBooster : MonoBehaviour
{
	
	public GameObject tip_pf;
	public GameObject padlock;
	public GameObject dollar;
	public UISprite booster;
	
	private int _unlock_level;
	private GameObject _tip_go;
	
	private bool inited;
	
	public void LockMode(int unlock_lvl)
	{
		this._unlock_level = unlock_lvl;
		
		NGUITools.SetActive(padlock, true);
		NGUITools.SetActive(dollar, false);
		NGUITools.SetActive(booster.gameObject, true);
		
		TweenColor tween = TweenColor.Begin(booster.gameObject, 0.01f, new Color(0.4f, 0.4f, 0.4f));
		ClickSender btn = gameObject.GetComponent<ClickSender>();
		btn.is_locked = false;
		btn.click_sender_event.action = "tip";
		// Calling LockMode again subscribes ShowTip again, but the _tip_go check stops a second
		// tip from appearing.
		btn.MouseClick += ShowTip;
		
		StartCoroutine(SetSize());
	}
	
	public void BuyMode()
	{
		NGUITools.SetActive(padlock, false);
		NGUITools.SetActive(dollar, true);
		NGUITools.SetActive(booster.gameObject, true);
		
		TweenColor tween = TweenColor.Begin(booster.gameObject, 0.01f, Color.gray);
		ClickSender btn = gameObject.GetComponent<ClickSender>();
		btn.is_locked = false;
		btn.click_sender_event.action = "panel";
		btn.MouseClick -= ShowTip;
		
		StartCoroutine(SetSize());
	}
	
	public void OwnMode()
	{
		NGUITools.SetActive(padlock, false);
		NGUITools.SetActive(dollar, false);
		NGUITools.SetActive(booster.gameObject, true);
		
		TweenColor tween = TweenColor.Begin(booster.gameObject, 0.01f, Color.white);
		ClickSender btn = gameObject.GetComponent<ClickSender>();
		btn.is_locked = false;
		btn.click_sender_event.action = "panel";
		btn.MouseClick -= ShowTip;
		
		StartCoroutine(SetSize());
	}
	
	public void ShowTip(ClickSenderEvent cse)
	{
		if(this._tip_go == null)
		{
			this._tip_go = NGUITools.AddChild(gameObject, tip_pf);
			Tip tp = this._tip_go.GetComponent<Tip>();
            string text = TextUtil.Instance.GetText("text_unlock", ""+this._unlock_level);
			tp.DressMe(text, new Vector3(0, 35, 0));
			
			// Invoke finds HideTip by name and calls it after 2 seconds.
			Invoke("HideTip", 2.0f);
		}
	}
	
	private void HideTip()
	{
		Destroy(this._tip_go);
		this._tip_go = null;
	}
	
	/// <summary>
	/// Hides the sprite, makes it pixel-perfect after a frame, shrinks it to 0.56 of that size and
	/// shows it again one second later. inited is set only at the end, so modes switched within
	/// that second each run the whole sequence.
	/// </summary>
	private IEnumerator SetSize()
	{
		if(this.inited)
			yield break;
		
		booster.enabled = false;
		
		yield return new WaitForEndOfFrame();
		
		booster.MakePixelPerfect();
		
    	Vector3 baseScale = booster.transform.localScale;
    
    	booster.transform.localScale *= 0.56f;
    
	    yield return new WaitForSeconds(1.0f);
	    
	    booster.enabled = true;
    	// Setting the scale from baseScale gives 0.56 of the pixel-perfect size even if the scale
    	// changed during the wait.
    	booster.transform.localScale = baseScale*0.56f;
		
		inited = true;
		
	}
	
}
