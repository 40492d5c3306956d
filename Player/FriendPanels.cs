using UnityEngine;

// The popups of friends and Facebook, on the map and in a level.
public static class FriendPanels
{
	public static GameObject[] OnMap(PopUpsController popups)
	{
		return new GameObject[0];
	}

	public static GameObject[] InLevel(PopUpsControllerGame popups)
	{
		return new GameObject[0];
	}
}
