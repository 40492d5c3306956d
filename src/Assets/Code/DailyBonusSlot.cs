/*
 * A slot in the daily bonus display: one frame after start it scales its first label by the dialog
 * multiplier, and GrayMe switches the panel between a half-transparent gray look and a fully
 * opaque cyan look.
 */
using UnityEngine;
using System.Collections;

public class DailyBonusSlot : MonoBehaviour {
	
	public UISprite border, back;
	public UISprite coin;
	
	public GameObject label_1_txt_go, label_2_txt_go, label_3_txt_go;
	
	public GameObject bg_go, coin_go;
	
	
	
	void Start () {
		StartCoroutine(InitNumSize());
	}
	
	private IEnumerator InitNumSize() {
		// Waiting for the end of the frame applies the scale only after this frame's Start and
		// Update calls have run.
		yield return new WaitForEndOfFrame();
	
		label_1_txt_go.transform.localScale = new Vector3(40f, 40f, 1) * AppConfig.Instance.dialogsMulty;
		
		yield break;
	}
	
	public void GrayMe(bool b){
		UIPanel panel = this.GetComponent<UIPanel>();
		
		if(b){
			panel.alpha = 0.5f;
			border.spriteName = "pre_level_img_bg";
			back.spriteName = "gift_slot_bg";
			coin.color = Color.gray;
		}
		else{
			panel.alpha = 1;
			border.spriteName = "pre_level_img_bg_cyan";
			back.spriteName = "gift_slot_bg_cyan";
			coin.color = Color.white;
		}
	}
	
}
