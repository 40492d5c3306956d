using UnityEngine;


// The moss going away from a card, played once by Card.CureInfected; it goes away when done.
public class InfectedAnim : MonoBehaviour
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
