/*
 * Switches the daily-bonus panel between its purchase layout and its owned layout by turning child
 * objects on or off and filling their labels with localized text. Owned hides the buy controls and
 * shows the permanent-bonus text with the POWERUP_BONUS value. NotOwned does the reverse and
 * relabels the buy button. The owned field records which layout was last applied.
 */
using UnityEngine;

public class DoubleDailyBonus : MonoBehaviour {
	
	public GameObject buy_btn_go, buy_icon_go, double_bonus_go, double_bonus_big_go;
	
	public GameObject label_txt_1_go, label_txt_2_go, label_txt_3_go;

	public bool owned;
	
	public void Owned(){
		owned = true;
		
		NGUITools.SetActive(buy_btn_go, false);
		NGUITools.SetActive(buy_icon_go, false);
		NGUITools.SetActive(double_bonus_go, false);
		
		NGUITools.SetActive(double_bonus_big_go, true);
		
		NGUITools.SetActive(label_txt_1_go, false);
		NGUITools.SetActive(label_txt_2_go, true);
		NGUITools.SetActive(label_txt_3_go, true);
		
		UILabel lbl = label_txt_2_go.GetComponent<UILabel>();
		lbl.text = TextUtil.Instance.GetText("text_permanentBonus");
		
		lbl = label_txt_3_go.GetComponent<UILabel>();
		// The bonus value is written raw, with no localized wrapper, next to the permanent-bonus
		// label.
		lbl.text = "" + AppConfig.Instance.POWERUP_BONUS;
	}
	
	public void NotOwned(){
		owned = false;
		
		NGUITools.SetActive(buy_btn_go, true);
		NGUITools.SetActive(buy_icon_go, true);
		NGUITools.SetActive(double_bonus_go, true);
		
		NGUITools.SetActive(double_bonus_big_go, false);
		
		NGUITools.SetActive(label_txt_1_go, true);
		NGUITools.SetActive(label_txt_2_go, false);
		NGUITools.SetActive(label_txt_3_go, false);
		
		UILabel lbl = label_txt_1_go.GetComponent<UILabel>();
		lbl.text = TextUtil.Instance.GetText("text_doubleBonus");
		
		ClickSender btn_txt = buy_btn_go.GetComponent<ClickSender>();
		btn_txt.SetLabel(TextUtil.Instance.GetText("btn_buyNow"), "");
		
	}
	
}
