/*
 * Plays the cobweb sprite animation once from frame 0, at the same scaled offset that Cobweb uses,
 * then destroys its object when playback stops.
 */
using UnityEngine;


public class CobwebAnim : MonoBehaviour
{
	public UISprite animSprite;
	public UISpriteAnimation animAnim;
	
	private bool started;

	void Start()
	{
		animSprite.MakePixelPerfect();

		animAnim.Reset(0);
		started = true;
		
		transform.localPosition = new Vector3(-6, -35, 0) * AppConfig.Instance.dialogsMulty;
	}
	
	void Update()
	{
		if(started)
		{
			if(!animAnim.isPlaying)
			{
				Destroy(gameObject);
			}
		}
	}
}
