/*
 * Controls a treasure chest icon: Unlock shows it and Lock hides it, Open and Close swap its
 * sprite, and a label shows star progress.
 */
using UnityEngine;

using AssemblyCSharp;



public class Chest : MonoBehaviour {

	public UISprite sprite;
	public UILabel label_txt;

	public void Lock()
	{
		NGUITools.SetActive(this.gameObject, false);
	}

	public void Unlock()
	{
		NGUITools.SetActive(this.gameObject, true);

		// Multiplies the current position, so each Unlock call scales it again.
		label_txt.transform.localPosition *= (AppConfig.Instance.dialogsMulty);

		sprite.MakePixelPerfect();
	}

	public void Open()
	{
		sprite.spriteName = "chest_opened";
		sprite.MakePixelPerfect();
	}
	
	public void Close()
	{
		sprite.spriteName = "chest_closed";
		sprite.MakePixelPerfect();
	}



	/// <summary>
	/// Caps the shown count at the target: 7 of 10 stars reads "7/10", and 12 of 10 reads "10/10".
	/// </summary>
	public void Descripion(int treasure_stars)
	{
		if(PlayerModel.Instance.player.overall_stars < treasure_stars)
		{
			label_txt.text = string.Empty + PlayerModel.Instance.player.overall_stars + "/" + treasure_stars;
		}
		else
		{
			label_txt.text = string.Empty + treasure_stars + "/" + treasure_stars;
		}

		label_txt.MakePixelPerfect();
	}
}
