using UnityEngine;


// The sand blowing off a card, played once by Card.CureSand; it goes away when done.
public class SandAnim : PlayOnceAnim
{
	public UISprite animSprite;

	protected override void Begin()
	{
		// Runs in Start, before the animation is reset and played.
		animSprite.MakePixelPerfect();
	}
}
