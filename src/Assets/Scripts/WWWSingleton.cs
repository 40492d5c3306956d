using System.Collections;
using UnityEngine;

public delegate void EventHandlerWWWTexture(Texture2D texture);

public class WWWSingleton : MonoBehaviour
{
	private static WWWSingleton _instance;

	public static WWWSingleton Instance{
		get{
			if (_instance == null)
			{
				GameObject wwwGameObject = new GameObject("WWWSingleton");
				DontDestroyOnLoad(wwwGameObject);
				_instance = wwwGameObject.AddComponent<WWWSingleton>();
			}

			return _instance;
		}
	}

	// -------------------------------------------------------------------------
	public void RunRequestGetTexture(string url, EventHandlerWWWTexture callback)
	{
		StartCoroutine(GetTexture(url, callback));
	}

	private IEnumerator GetTexture(string url, EventHandlerWWWTexture callback)
	{
		WWW www = new WWW(url);
		yield return www;
		callback(www.error == null ? www.texture : null);
	}
}
