using UnityEngine;

// The map's shop and reward popups.
public static class ShopPanels
{
	public static GameObject[] OnMap(PopUpsController popups)
	{
		return new GameObject[0];
	}
}
