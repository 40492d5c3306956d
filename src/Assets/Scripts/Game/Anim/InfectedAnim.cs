using UnityEngine;


// The moss going away from a card, played once by Card.CureInfected; it goes away when done.
public class InfectedAnim : PlayOnceAnim
{
	public UISprite animSprite;

	/// <summary>
	/// Runs in Start, before the animation is reset and played.
	/// </summary>
	protected override void Begin()
	{
		animSprite.MakePixelPerfect();
	}
}
