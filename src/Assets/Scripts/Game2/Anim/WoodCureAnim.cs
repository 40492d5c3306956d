using UnityEngine;


// The effect over the table when all wood is cured (TableWithCards.CureAllWood; the cards break their planks
// themselves, after a delay); it goes away when done.
public class WoodCureAnim : MonoBehaviour
{
	public UISprite anim;
	public UISpriteAnimation animAnim;

	private bool started;

	void Start()
	{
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
