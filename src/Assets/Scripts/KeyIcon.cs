using UnityEngine;


// The key drawn on a key card (Card.KeyMode); Card puts key_sprite above the face.
public class KeyIcon : MonoBehaviour
{
	public UISprite key_sprite;

	/// <summary>
	/// Sizes the sprite to its atlas pixels before it is first drawn.
	/// </summary>
	void Start()
	{
		key_sprite.MakePixelPerfect();
	}
}
