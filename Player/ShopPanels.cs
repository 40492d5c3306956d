using UnityEngine;

// The map's shop and reward popups: the daily bonus ("bonus_daily"). The cash shop and the permanent booster's offer
// are MapPanels' (the level scene has the cash shop too).
public static class ShopPanels
{
	public static GameObject[] OnMap(PopUpsController popups)
	{
		return new[] { BonusDaily(popups.gameObject) };
	}

	// "bonus_daily": the five days in a row with their coins (and cash on the fifth), the daily bonus, the coin
	// doubler (owned, or "buy now"), and Collect with the total; collected coins fly off as "coin" copies.
	static GameObject BonusDaily(GameObject popups)
	{
		GameObject go = Make.Child(popups, "bonus_daily", false);
		go.AddComponent<RemoteManager>();
		BonusDaily bonus = go.AddComponent<BonusDaily>();
		bonus.pop_ups_controller_go = popups;
		bonus.label_txt_go = Make.Label(go, "title").gameObject;
		bonus.slot_1_go = Day(go, 1);
		bonus.slot_2_go = Day(go, 2);
		bonus.slot_3_go = Day(go, 3);
		bonus.slot_4_go = Day(go, 4);
		bonus.slot_5_go = Day(go, 5);
		bonus.daily_bonus_txt_go = Make.Label(go, "daily_bonus").gameObject;
		bonus.daily_amount_txt_go = Make.Label(go, "daily_amount").gameObject;
		bonus.doub_daily_go = Doubler(go);
		ClickSender collect = Make.Sender(go, "collect");
		collect.label_2_go = Make.Label(collect.gameObject, "total").gameObject;
		bonus.collect_btn_go = collect.gameObject;
		bonus.close_btn_go = Make.Sender(go, "close").gameObject;
		bonus.coinPrefab = MapPrefabs.Award("coin");
		return go;
	}

	// A day of the row: its number and coins (the game fills them), greyed through its panel; the fifth also gives cash.
	static GameObject Day(GameObject parent, int day)
	{
		DailyBonusSlot slot = Make.Child<DailyBonusSlot>(parent, "day_" + day);
		slot.gameObject.AddComponent<UIPanel>();
		slot.back = Make.Sprite(slot.gameObject, "back", "gift_slot_bg_cyan");
		slot.border = Make.Sprite(slot.gameObject, "border", "pre_level_img_bg_cyan");
		slot.bg_go = slot.back.gameObject;
		slot.label_1_txt_go = Make.Label(slot.gameObject, "number", day.ToString()).gameObject;
		slot.label_2_txt_go = Make.Label(slot.gameObject, "day", "Day").gameObject;
		slot.coin = Make.Sprite(slot.gameObject, "coin", "coin");
		slot.coin_go = slot.coin.gameObject;
		slot.label_3_txt_go = Make.Label(slot.gameObject, "coins").gameObject;
		if (day == 5)
		{
			Make.Sprite(slot.gameObject, "cash_icon", "cash");
			Make.Label(slot.gameObject, "cash", "1");
		}
		return slot.gameObject;
	}

	// The coin doubler: the offer with "buy now", or the bonus owned.
	static GameObject Doubler(GameObject parent)
	{
		DoubleDailyBonus doubler = Make.Child<DoubleDailyBonus>(parent, "doubler");
		GameObject go = doubler.gameObject;
		doubler.double_bonus_go = Make.Sprite(go, "double_bonus", "double_bonus").gameObject;
		doubler.double_bonus_big_go = Make.Sprite(go, "double_bonus_big", "double_bonus_big").gameObject;
		doubler.label_txt_1_go = Make.Label(go, "offer").gameObject;
		doubler.label_txt_2_go = Make.Label(go, "owned").gameObject;
		doubler.label_txt_3_go = Make.Label(go, "bonus").gameObject;
		doubler.buy_btn_go = Make.Sender(go, "buy_now").gameObject;
		doubler.buy_icon_go = Make.Sprite(go, "buy_icon", "cash").gameObject;
		return go;
	}
}
