/*
 * Slides its GameObject horizontally with iTween, from the right of the screen to the mirrored
 * position on the left, over 1.5 seconds with circular ease-in. It then raises AnimCompleted with
 * the stored event data and destroys itself.
 */
using System.Collections;
using UnityEngine;

public class AnimWizardContainer : MonoBehaviour 
{
	public delegate void SendEvent(GameEventArgs gea);
	public event SendEvent AnimCompleted;
	
	public GameObject anim;
	
	private UISpriteAnimation _anim_cs;
	public GameEventArgs game_event_args = new GameEventArgs();
	
	void Start () 
	{
		_anim_cs = anim.GetComponent<UISpriteAnimation>();
		
		Vector3 to_pos = transform.localPosition;
		// The start x is half the screen width scaled by pixelSize, and the target is that value
		// negated: 400 becomes -400.
		to_pos.x = (Screen.width*0.5f)*AppConfig.Instance.pixelSize;
		transform.localPosition = to_pos;
		to_pos.x *= -1;
		
		Hashtable hash = new Hashtable();
		hash.Add("position", to_pos);
		hash.Add("islocal", true);
		hash.Add("time", 1.5f);
		hash.Add("easetype", iTween.EaseType.easeInCirc);
		hash.Add("oncomplete", "AnimationFinished");
		hash.Add("oncompletetarget", gameObject);
		
		iTween.MoveTo(gameObject, hash);
	}
	
	private void AnimationFinished()
	{
		if(AnimCompleted != null)
		{
			AnimCompleted(game_event_args);
		}
		
		Destroy(gameObject);
	}
}
