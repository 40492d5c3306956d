using UnityEngine;

// The scenes that the game loads by name, each built as Unity would load it from its scene file.
public static class Scenes
{
	public static void Register()
	{
		Engine.RegisterScene("Start", StartScene.Build);
		Engine.RegisterScene("MapScene", MapScene.Build);
		Engine.RegisterScene("LevelScene", LevelScene.Build);
		Engine.RegisterScene("Story", StoryScene.Build);
		Engine.RegisterScene("Promo", PromoScene.Build);
	}
}
