/*
 * Shows a booster chosen for a level in one slot. ShowBooster maps a booster name to a
 * "pre_level_" sprite, and Lock and Unlock swap the slot background between its disabled and
 * normal sprites.
 */
using UnityEngine;
using System.Collections.Generic;

public class BoosterSlot : MonoBehaviour 
{
	public UISprite boosterIcon;
	public UISprite lockedSprite;
	public UISprite backgroundSprite;
	public UILabel quantity;


	public bool tablet_mode;

	private Dictionary<string, GameObject> _boosters;

	private void Init()
	{
	}


	public void ShowBooster(string booster_name)
	{
		boosterIcon.enabled = true;
		boosterIcon.spriteName = GetSpriteName(booster_name);

		boosterIcon.MakePixelPerfect();
	}

	/// <summary>
	/// Appends the suffix for the matching name, then adds "_mobile" outside tablet mode. For
	/// example, "add_cards_and_joker" outside tablet mode gives "pre_level_add_5_cards_mobile".
	/// </summary>
	private string GetSpriteName(string booster_name)
	{
		string sprite_name = "pre_level_";

		if(booster_name == AppConfig.BOOST_EXTRA_CARDS)
		{
			sprite_name+= "add_5_cards";
		}
		if(booster_name == AppConfig.BOOST_EXTRA_JOKER)
		{
			sprite_name+= "joker";
		}
		if(booster_name == AppConfig.BOOST_SAVE_CARD)
		{
			sprite_name+= "save_card";
		}
		if(booster_name == AppConfig.BOOST_WILD_CARD)
		{
			sprite_name+= "wild";
		}
		if(booster_name == AppConfig.BOOST_EXTRA_TIME)
		{
			sprite_name+= "time_15";
		}
		if(booster_name == "start_with_joker")
		{
			sprite_name+= "joker";
		}
		if(booster_name == "unlock_all_slotes")
		{
			sprite_name+= "unlock_slotes";
		}
		if(booster_name == "add_jokers")
		{
			sprite_name+= "joker";
		}
		if(booster_name == "add_cards_and_joker")
		{
			sprite_name+= "add_5_cards";
		}
		if(!tablet_mode)
		{
			sprite_name+= "_mobile";
		}

		return sprite_name;
	}

	public void ShowQuantity(int quant)
	{
		quantity.text = "x" + quant.ToString();
	}

	public void HideBooster()
	{
		boosterIcon.enabled = false;
		quantity.text = string.Empty;
	}

	/// <summary>
	/// Dims the background to half opacity and clears the quantity. Unlock restores the sprite and
	/// opacity but not the quantity text.
	/// </summary>
	public void Lock()
	{
		this.backgroundSprite.spriteName = "selected_booster_bg_disabled";
		this.backgroundSprite.alpha = 0.5f;
		quantity.text = string.Empty;
	}
	
	public void Unlock()
	{
		this.backgroundSprite.spriteName = "selected_booster_bg";
		this.backgroundSprite.alpha = 1;
	}
}
