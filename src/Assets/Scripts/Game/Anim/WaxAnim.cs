using UnityEngine;


// The wax breaking on a card, played once when Card.CureWax removes the seal; it goes away when done.
public class WaxAnim : PlayOnceAnim
{
	public UISprite animSprite;

	protected override void Begin()
	{
		animSprite.MakePixelPerfect();
	}

	/// <summary>
	/// Lets the caller draw the breaking wax at the seal's depth.
	/// </summary>
	public void SetDepth(int my_depth)
	{
		animSprite.depth = my_depth;
	}
}
