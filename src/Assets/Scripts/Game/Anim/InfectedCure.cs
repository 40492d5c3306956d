using UnityEngine;


// The remedy that flies from the played cure card to an infected card (TableWithCards.CureInfected drives the
// TweenPosition of this object; OnFinishedCureInfected then starts an InfectedCureAnim on card_to_cure).
public class InfectedCure : MonoBehaviour
{
	public UISprite infected_cure_pf;

	/// <summary>
	/// Set by the spawner before the flight; used when it lands.
	/// </summary>
	[HideInInspector]
	public Card card_to_cure;

	void Start()
	{
		infected_cure_pf.MakePixelPerfect();
	}
}
