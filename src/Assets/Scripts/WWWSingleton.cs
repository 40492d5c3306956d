/*
 * Runs each download as a coroutine on one object, created on first use and kept across scene
 * loads, so a request outlives the scene that started it. The byte path calls back only on
 * success; the texture path always calls back.
 */
using System.Collections;
using UnityEngine;

public delegate void EventHandlerWWWTexture(Texture2D texture);
public delegate void EventHandlerWWWBytes(byte[] bytes);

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
	// the downloaded bytes go to the callback; a failed download is only logged
	public void RunRequestGetBytes(string url, EventHandlerWWWBytes callback)
	{
		StartCoroutine(GetBytes(url, callback));
	}

	private IEnumerator GetBytes(string url, EventHandlerWWWBytes callback)
	{
		WWW www = new WWW(url);
		// Yielding the WWW resumes the coroutine once the download ends, whether it succeeded or
		// failed.
		yield return www;
		// On failure the bytes callback is never called, so a caller waiting for it gets no
		// signal.
		if (www.error == null)
			callback(www.bytes);
		else
			Debug.LogWarning("[WWWSingleton] " + url + ": " + www.error);
	}

	// -------------------------------------------------------------------------
	// the downloaded image as a texture, or null when the download failed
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
