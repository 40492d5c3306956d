/*
 * Checks a sprite animation each frame. Once it has stopped playing, raises AnimCompleted with the
 * stored event data and destroys its own GameObject.
 */
using UnityEngine;

public class AnimContainer : MonoBehaviour 
{
	public delegate void SendEvent(GameEventArgs gea);
	public event SendEvent AnimCompleted;
	
	public GameObject anim;
	
	private UISpriteAnimation _anim_cs;
	public GameEventArgs game_event_args = new GameEventArgs();
	
	private void Start() 
	{
		_anim_cs = anim.GetComponent<UISpriteAnimation>();
	}
	
	private void Update()
	{
		if(_anim_cs.isPlaying == false)
		{
			if(AnimCompleted != null)
			{
				AnimCompleted(game_event_args);
			}
			
			Destroy(gameObject);
		}
	}
}
