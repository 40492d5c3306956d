using UnityEngine;
using System.Collections.Generic;


// The sand storm over the table after a SandCure. When it is over, every sand card still covered is cured and
// leaves the table's sand list, and it goes away.
public class SandCureAnim : PlayOnceAnim
{
	public UISprite sprite;

	[HideInInspector]
	public List<Card> sand_cards = new List<Card>();

	protected override void Finished()
	{
		CureCards();
	}

	private void CureCards()
	{
		for(int i = 0; i < sand_cards.Count; i++)
		{
			Card card = sand_cards[i];
			// Cards already uncovered, gone or killed are skipped.
			if(card == null || card.killed || card.GetComponentInChildren<Sand>() == null)
			{
				continue;
			}

			card.CureSand();

			if(card.table != null && card.table._tcc_cs != null)
			{
				// Leaves the table's sand list by id once cured.
				card.table._tcc_cs.sand_cards.Remove(card.id);
			}
		}
	}
}
