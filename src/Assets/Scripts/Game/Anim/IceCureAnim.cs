using UnityEngine;
using System.Collections.Generic;


// The ice cracking over the table after an IceCure. When it is over, each still frozen card takes a cure step
// (all its ice at once for a final cure), the cards freed leave the table's ice list, and it goes away.
public class IceCureAnim : PlayOnceAnim
{
	public UISprite anim;

	[HideInInspector]
	public bool final_cure;
	[HideInInspector]
	public List<Card> ice_cards = new List<Card>();

	protected override void Finished()
	{
		CureCards();
	}

	private void CureCards()
	{
		for(int i = 0; i < ice_cards.Count; i++)
		{
			Card card = ice_cards[i];
			// Cards removed or killed during the animation are skipped.
			if(card == null || card.killed)
			{
				continue;
			}

			Ice ice = card.GetComponentInChildren<Ice>();
			if(ice == null || ice.Cured)
			{
				continue;
			}

			// "all" takes every remaining step at once; "" takes one.
			card.CureIce(final_cure ? "all" : "");

			// Only fully freed cards leave the list by id; cracked ice stays listed.
			if(ice.Cured && card.table != null && card.table._tcc_cs != null)
			{
				card.table._tcc_cs.ice_cards.Remove(card.id);
			}
		}
	}
}
