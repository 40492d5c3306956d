using UnityEngine;

public class AppConfig : MonoBehaviour
{
	// screen and layout figures
	public float dialogsMulty = 1f;
	public float card_width = 74f;
	public float card_height = 100f;

	private static AppConfig _instance;

	public static AppConfig Instance{
		get{
			if (_instance == null)
			{
				GameObject appConfigGameObject = new GameObject("AppConfig");
				DontDestroyOnLoad(appConfigGameObject);
				_instance = appConfigGameObject.AddComponent<AppConfig>();
			}

			return _instance;
		}
	}
}
