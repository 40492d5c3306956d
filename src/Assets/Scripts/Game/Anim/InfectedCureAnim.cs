using UnityEngine;
using System.Collections.Generic;


// The moss cure over one card (card_to_cure) or over the table (infected_cards, cure all). When it is over, each
// card still infected is cured, and it goes away. TableWithCards has already taken the cards off its list.
public class InfectedCureAnim : PlayOnceAnim
{
	public UISprite sprite;

	[HideInInspector]
	public Card card_to_cure;
	[HideInInspector]
	public List<Card> infected_cards = new List<Card>();

	protected override void Finished()
	{
		// Null for a table-wide cure; CureCard skips null, killed or already cured cards.
		CureCard(card_to_cure);
		for(int i = 0; i < infected_cards.Count; i++)
		{
			CureCard(infected_cards[i]);
		}
	}

	private void CureCard(Card card)
	{
		if(card != null && !card.killed && card.GetComponentInChildren<Infected>() != null)
		{
			card.CureInfected();
		}
	}
}
