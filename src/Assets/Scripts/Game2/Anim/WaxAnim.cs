using UnityEngine;


// The wax breaking on a card, played once when Card.CureWax removes the seal; it goes away when done.
public class WaxAnim : MonoBehaviour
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

	public void SetDepth(int my_depth)
	{
		animSprite.depth = my_depth;
	}
}
