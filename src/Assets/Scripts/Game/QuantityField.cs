using UnityEngine;

// The badge that shows how many of an item the player owns; none, no badge.
public class QuantityField : MonoBehaviour
{
	public UILabel label;
	public GameObject badge;

	public void ShowQuantity(int quantity)
	{
		label.text = quantity.ToString();
		// The label shows every value, zero included; only the badge hides, at zero or below.
		if (badge != null)
			NGUITools.SetActive(badge, quantity > 0);
	}
}
