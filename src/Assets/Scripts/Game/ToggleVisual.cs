/*
 * Switches the background between the enabled and the disabled top-button sprite, depending on the
 * flag.
 */
using UnityEngine;

public class ToggleVisual : MonoBehaviour
{
	public UISprite background;
	
	public void TurnOn(bool b)
	{
		if(b)
			this.background.spriteName = "top_button_bg";
		else
			this.background.spriteName = "top_button_bg_disabled";
	}
}
