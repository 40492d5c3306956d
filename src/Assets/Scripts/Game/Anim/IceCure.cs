using UnityEngine;
using System.Collections.Generic;


// The ice-cure mark: on a card it glows behind it (Card.TurnIceCure); on the table it is the burst that grows over
// the frozen cards (TableWithCards.CureIce, whose TweenScale on this object ends in OnFinishedCureIce).
public class IceCure : MonoBehaviour
{
	public UISprite ice_cure_pf;

	/// <summary>
	/// Filled in at runtime, so kept out of the inspector.
	/// </summary>
	[HideInInspector]
	public bool final_cure;
	[HideInInspector]
	public List<Card> ice_cards = new List<Card>();

	void Start()
	{
		ice_cure_pf.MakePixelPerfect();
	}
}
