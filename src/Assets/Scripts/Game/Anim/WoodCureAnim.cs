using UnityEngine;


// The effect over the table when all wood is cured (TableWithCards.CureAllWood; the cards break their planks
// themselves, after a delay); it goes away when done.
public class WoodCureAnim : PlayOnceAnim
{
	/// <summary>
	/// The sprite the wood-cure effect is drawn with.
	/// </summary>
	public UISprite anim;
}
