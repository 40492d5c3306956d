/*
 * Fills a shop slot's info and price labels and shows either the cash icon or the coin icon.
 */
using UnityEngine;
using AssemblyCSharp;

public class BuySlot : MonoBehaviour 
{
	public GameObject info;
	public GameObject price;
	public GameObject coin_icon;
	public GameObject cash_icon;

	private UILabel _info;
	private UILabel _price;

	private void Start()
	{
		this._info = this.info.GetComponent<UILabel>();
		this._price = this.price.GetComponent<UILabel>();
	}

	public void DressMe(string info_s, string price_s, string icon_s)
	{
		Start();

		this._info.text = info_s;
		this._price.text = price_s;

		// Any value other than "cash" or "coins" leaves both icons as they were.
		if (icon_s == "cash")
		{
			this.cash_icon.SetActive(true);
			this.coin_icon.SetActive(false);
		}
		else if (icon_s == "coins")
		{
			this.cash_icon.SetActive(false);
			this.coin_icon.SetActive(true);
		}
	}
}
