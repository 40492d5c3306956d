using UnityEngine;


// The sand blowing off a card, played once by Card.CureSand; it goes away when done.
public class SandAnim : MonoBehaviour
{
	public UISprite animSprite;
	public UISpriteAnimation animAnim;

	private bool started;

	void Start()
	{
		animSprite.MakePixelPerfect();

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
}
