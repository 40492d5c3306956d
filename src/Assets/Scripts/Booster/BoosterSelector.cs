/*
 * Shows one purchasable pre-level booster. Init picks an owned or buyable look and an icon sprite
 * from item_name, and GrayMe switches between those two looks later. Holding the button opens a
 * price tip: Start subscribes to the ClickSender on the same object, whose MouseHold fires once
 * after a long press and again with action "up" on release, and that second event closes the tip.
 * Init and GrayMe(false) clear the quantity text, and SetQty sets it.
 */
using UnityEngine;



public class BoosterSelector : MonoBehaviour
{
	public GameObject tip_pf;
	public GameObject bg;
	public UISprite booster_icon;
	public UISprite coin_icon;
	public UILabel label;
	public UISprite selected_bg;
	public UISprite box_bg;
	public GameObject qty_txt_go;
	public UISprite booster_plus_2;


	[HideInInspector]
	public string item_name;
	[HideInInspector]
	public bool already_owned;
	[HideInInspector]
	public bool tablet_mode;

	private GameObject _tip_go;

	void Start()
	{
		ClickSender sender = this.gameObject.GetComponent<ClickSender>();
		sender.MouseHold += this.OnMouseHold;
	}

	public void Init()
	{
		NGUITools.SetActive(gameObject, true);

		// Owned boosters show the selected background and hide the price and coin. When
		// selected_bg is null, neither branch changes anything.
		if (already_owned)
		{	
			if(selected_bg != null)
			{
				selected_bg.enabled = true;
				if(box_bg != null)
				{
					box_bg.enabled = false;
				}
				coin_icon.enabled = false;
				label.enabled = false;
			}
		}
		else
		{
			if(selected_bg != null)
			{
				selected_bg.enabled = false;
				if(box_bg != null)
				{
					box_bg.enabled = true;
				}
				coin_icon.enabled = true;
				label.enabled = true;
			}
		}

		if(item_name == "extra_cards")
		{
			booster_icon.spriteName = "pre_level_add_5_cards";
		}
		if(item_name == "save_card")
		{
			booster_icon.spriteName = "pre_level_save_card";
		}
		if(item_name == "extra_joker")
		{
			booster_icon.spriteName = "pre_level_joker";
		}
		if(item_name == "wild_card")
		{
			booster_icon.spriteName = "pre_level_wild";
		}
		if(item_name == "extra_time")
		{
			booster_icon.spriteName = "pre_level_time_15";
		}
		// The plus-two overlay is hidden for every item and re-enabled only for "add_jokers"
		// below.
		if(booster_plus_2 != null)
		{
			booster_plus_2.enabled = false;
		}
		if(item_name == "start_with_joker")
		{
			booster_icon.spriteName = "pre_level_joker";
		}
		if(item_name == "unlock_all_slotes")
		{
			booster_icon.spriteName = "pre_level_unlock_slotes";
		}
		if(item_name == "add_jokers")
		{
			booster_icon.spriteName = "pre_level_joker";
			booster_plus_2.enabled = true;
		}
		if(item_name == "add_cards_and_joker")
		{
			booster_icon.spriteName = "pre_level_add_5_cards";
		}

		// Phone layouts use their own sprites. For example, "extra_time" outside tablet mode
		// becomes "pre_level_time_15_mobile".
		if(!tablet_mode)
		{
			booster_icon.spriteName += "_mobile";
		}

		booster_icon.MakePixelPerfect();

		UILabel qty_label = qty_txt_go.GetComponent<UILabel>();
		qty_label.text = string.Empty;
	}

	public void InitForTutorial()
	{
		if( label != null)
		{
			label.text = "0";
		}
	}

	private void OnMouseHold(ClickSenderEvent cse)
	{
		// The first hold event builds the tip from the item's library entry, its localised name
		// and its description keys, and places it 70 units up. Any later event whose action is
		// "up" destroys the tip.
		if (this._tip_go == null)
		{
			this._tip_go = NGUITools.AddChild(gameObject, this.tip_pf);
			TipPrice tip = this._tip_go.GetComponent<TipPrice>();
			
			ItemVO item = AppModel.Instance.items_library[this.item_name];
			
			string item_name_formatted = TextUtil.Instance.GetText("booster_" + item.name);
			string item_price = string.Empty + item.price;
			string item_description = TextUtil.Instance.GetText("info_" + item.name);
			
			tip.DressMe(item_name_formatted, item_price, item_description, new Vector3(0, 70, 0));
			tip.ShowIcon("coin");
		}
		else
		{
			if (cse.action == "up")
			{
				HideTip();
			}
		}
	}

	private void HideTip()
	{
		GameObject.Destroy(this._tip_go);
		this._tip_go = null;
	}

	public void SetQty(int qty)
	{
		UILabel qty_label = qty_txt_go.GetComponent<UILabel>();
		qty_label.text = "x" + qty;
	}

	/// <summary>
	/// Only tablet mode is dimmed. Passing true sets the background, icon, coin and label to half
	/// opacity, and false restores full opacity.
	/// </summary>
	public void GrayBoosterSprites(bool b)
	{
		if(tablet_mode)
		{
			float opac = 1f;
			if(b)
			{
				opac = 0.5f;
			}

			if(bg != null)
			{
				bg.GetComponent<UISprite>().alpha = (opac);
			}
			if(booster_icon != null)
			{
				booster_icon.GetComponent<UISprite>().alpha = (opac);
			}
			if(coin_icon != null)
			{
				coin_icon.GetComponent<UISprite>().alpha = (opac);
			}
			if(label != null)
			{
				label.GetComponent<UILabel>().alpha = (opac);
			}
		}
	}

	/// <summary>
	/// True gives the owned look. False gives the buyable look and clears the quantity text.
	/// </summary>
	public void GrayMe(bool b)
	{
		if(b)
		{
			if(selected_bg != null)
			{
				selected_bg.enabled = true;
			}
			if(box_bg != null)
			{
				box_bg.enabled = false;
			}
			coin_icon.enabled = false;
			label.enabled = false;
		}
		else
		{
			if(selected_bg != null)
			{
				selected_bg.enabled = false;
			}
			if(box_bg != null)
			{
				box_bg.enabled = true;
			}
			coin_icon.enabled = true;
			label.enabled = true;
			UILabel qty_label = qty_txt_go.GetComponent<UILabel>();
			qty_label.text = string.Empty;
		}
	}
}
