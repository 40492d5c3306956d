/*
 * Builds the texture at once in the TextureUnwrapper constructor, so WaitForUnwrapCompletion ends
 * immediately. FindTextureLoadManager makes the one persistent instance on its first call.
 */
using System.Collections;
using UnityEngine;

// Turns downloaded images into textures for the avatars and the story.
public class TextureLoadManager : MonoBehaviour
{
	public class TextureUnwrapper
	{
		public Texture2D Texture;

		public TextureUnwrapper(WWW www)
		{
			// LoadImage resizes the texture to the decoded image, so the starting 2x2 size doesn't
			// matter.
			Texture = new Texture2D(2, 2);
			Texture.LoadImage(www.bytes);
		}

		public IEnumerator WaitForUnwrapCompletion()
		{
			yield break;
		}
	}

	private static TextureLoadManager _instance;

	public static TextureLoadManager FindTextureLoadManager()
	{
		if (_instance == null)
		{
			GameObject go = new GameObject("TextureLoadManager");
			DontDestroyOnLoad(go);
			_instance = go.AddComponent<TextureLoadManager>();
		}
		return _instance;
	}

	public TextureUnwrapper CreateTextureUnwrapper(WWW www)
	{
		return new TextureUnwrapper(www);
	}
}
