/*
 * Shows a life purchase option with info and price labels, and can be dimmed and made unclickable.
 */
using UnityEngine;

public class BuyLifeSlot : MonoBehaviour 
{
	public GameObject info;
	public GameObject price;
	public UISprite background;
	public UISprite icon;

	private UILabel _info;
	private UILabel _price;

	private void Start()
	{
		this._info = this.info.GetComponent<UILabel>();
		this._price = this.price.GetComponent<UILabel>();
	}

	public void DressMe(string info_s, string price_s)
	{
		// Caches the labels even when DressMe runs before Unity's Start.
		Start();

		this._info.text = info_s;
		this._price.text = price_s;

		icon.alpha = 1;
		background.alpha = 1;
		_info.alpha = 1;
		_price.alpha = 1;
	}

	/// <summary>
	/// Relies on labels cached by Start or DressMe. DressMe restores the opacity but not the
	/// collider.
	/// </summary>
	public void Disable()
	{
		this.gameObject.GetComponent<BoxCollider>().enabled = false;

		icon.alpha = 0.5f;
		background.alpha = 0.5f;
		_info.alpha = 0.5f;
		_price.alpha = 0.5f;
	}
}
