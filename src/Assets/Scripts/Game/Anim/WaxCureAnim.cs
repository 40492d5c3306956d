using UnityEngine;


// The flame that flies to a waxed card (TableWithCards.CureWax drives the TweenPosition of this object and cures
// card_to_cure when it ends); once it has landed it fades out and goes away.
public class WaxCureAnim : MonoBehaviour
{
	public UISprite anim;
	public UISpriteAnimation animAnim;

	[HideInInspector]
	public Card card_to_cure;

	private TweenPosition flight;
	private bool started;
	private bool landed;

	void Start()
	{
		if(animAnim != null)
		{
			// The sprite animation is optional.
			animAnim.Reset(0);
		}
		flight = GetComponent<TweenPosition>();
		started = true;
	}

	void Update()
	{
		if(started && !landed)
		{
			// Landed once the flight tween stops or is missing; it fades for 0.3s and goes as the
			// fade ends.
			if(flight == null || !flight.enabled)
			{
				landed = true;
				TweenAlpha.Begin(anim.gameObject, 0.3f, 0f);
				Destroy(gameObject, 0.3f);
			}
		}
	}
}
