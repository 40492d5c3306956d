/*
 * Sets the attached UISprite to the named sprite and resizes it to that sprite's native pixel
 * size.
 */
using UnityEngine;

public class CardBody : MonoBehaviour
{
	public void ShowCard(string body)
	{
		UISprite back = gameObject.GetComponent<UISprite>();
		if(back != null)
		{
			back.spriteName = body;
			back.MakePixelPerfect();
		}
	}
}
