/*
 * Plays a sprite animation from its first frame at 1.2 times pixel-perfect size, then destroys its
 * own object once playback stops; SetSpeed changes the frame rate.
 */
using UnityEngine;


public class CardMatchAnim : MonoBehaviour
{
	public UISprite animSprite;
	public UISpriteAnimation animAnim;
	
	[HideInInspector]
	public Card card;
	
	private bool started;
	private bool alphaAdded;
	private UIPanel cardPanel;

	void Start()
	{
		animSprite.MakePixelPerfect();
		animSprite.transform.localScale *= 1.2f;
		
		animAnim.Reset(0);
		started = true;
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
	
	public void SetSpeed(int framesPerSecond)
	{
		this.animAnim.framesPerSecond = framesPerSecond;
	}
	
}
