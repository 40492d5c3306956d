/*
 * Plain holder of card_threshold, chance and cards_add, with no logic.
 */
using UnityEngine;

public class FriendHelperVO
{
	public int card_threshold;
	public int chance;
	public int cards_add;
}
