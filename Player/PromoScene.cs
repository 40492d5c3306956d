using UnityEngine;

// A stand-in for "Promo", the game's cross-promotion scene, which the more-games button and some ends of a level load
// (Result, FriendPassedDialog): none of its scripts came with the game. It is a plain page whose one button, "back",
// goes back to the map, so that the game goes on.
public static class PromoScene
{
	public static void Build()
	{
		GameObject ui = Make.Root("UI Root (2D)");
		Make.Label(ui, "title", "More games");
		GameObject back = Make.Button(ui, "back");
		back.AddComponent<BackToMap>();
		Make.Label(back, "label", "Back to the map");
		Make.Wake(ui);
	}

	// the button, clicked (NGUI's OnClick)
	class BackToMap : MonoBehaviour
	{
		void OnClick() { Application.LoadLevel("MapScene"); }
	}
}
