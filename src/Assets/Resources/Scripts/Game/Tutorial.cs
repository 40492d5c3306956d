/*
 * Tutorial popup: one frame after Awake it looks up the tutorial id for the current level, fills
 * its labels from text keys, wires the close and play buttons to CloseMe, and on level 1 starts an
 * arrow bouncing sideways. Show slides the panel in and builds a demo card whose obstacle depends
 * on the id. For ids above 1 it then loops forever, removing and reapplying that obstacle.
 * CureCard and InfectCard map the same id to matching Card calls.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Tutorial : MonoBehaviour {
	public GameObject pop_ups_controller_go;

	public GameObject label_txt;
	public GameObject close_btn;
	public GameObject play_btn;
	public GameObject tut_1_txt_go;
	public GameObject tut_2_txt_go;
	public GameObject tut_3_txt_go;

	// ARROW
	public GameObject arrow_go;

	public GameObject cardContainer;
	public GameObject cardPrefab;

	private PopUpsControllerGame _pop_ups_controller;
	private string _imageURL;
	private UITexture ui_texture;
	private int _img_counter;
	private int _tut_id;
	private float _move;
	/// <summary>
	/// Wood pieces on the demo card in tutorial 6. Each cure step counts it down by one, and it is
	/// reset to 4 after a cycle.
	/// </summary>
	int woodCardPieces = 4;

	/// <summary>
	/// Setup waits for end of frame, so _tut_id stays 0 until InitImages has run.
	/// </summary>
	void Awake() {
		StartCoroutine(InitImages());
	}


	// ANIMATIONS ////////////////////////////////////////////////////////////	
	void Show() {
		StartCoroutine(ShowIE());
	}

	IEnumerator ShowIE() {
		// Starts half a screen width to the right so the tween below slides the panel to x = 0 at
		// the same height.
		transform.localPosition = new Vector3(Screen.width * 0.5f * AppConfig.Instance.pixelSize, 10 * AppConfig.Instance.dialogsMulty, -20f);
		yield return new WaitForEndOfFrame();

		Hashtable settings = new Hashtable();
		settings.Add("position", new Vector3 (0, 10 * AppConfig.Instance.dialogsMulty, -20f));
		settings.Add("islocal", true);
		settings.Add("time", 0.3f);
		settings.Add("easetype", iTween.EaseType.linear);
		iTween.MoveTo(gameObject, settings);

		// Multiplies the current scale by 2 on every call.
		cardContainer.transform.localScale *= 2f;

		GameObject card_go = NGUITools.AddChild(cardContainer, cardPrefab);
		card_go.transform.localPosition = new Vector3(0, 0, 0);
		card_go.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);


		Card temp_card = card_go.GetComponent<Card>();
		temp_card.killed = false;
		temp_card.iks = 0f;
		temp_card.igrek = 0f;
		temp_card.card_front_pf.depth = -10;
		temp_card.AddCardFace("color_karo");
		temp_card.ShowFace(false, true);
		temp_card.Activate();

		InfectCard(temp_card);

		if(!temp_card.gameObject.activeInHierarchy) {
			NGUITools.SetActive(temp_card.gameObject, true);
		}

		// Tutorial 1 only marks the card as the goal once; higher ids animate.
		if(_tut_id > 1) 
        {
			if(_tut_id == 6)
            {
				// Id 6: wait 2s, remove one wood piece per second (CureWood with 4, 3, 2, 1), wait
				// 4s, then add pieces 1 to 4 back. This loop never exits, so the loop below is not
				// reached for id 6.
				while(true) 
                {
					yield return new WaitForSeconds(2f);
					while(woodCardPieces > 0)
					{
						CureCard(temp_card);
						yield return new WaitForSeconds(1f);
						woodCardPieces--;
					}
					yield return new WaitForSeconds(4f);
					woodCardPieces=4;
					temp_card.AddWood(1);
					temp_card.AddWood(2);
					temp_card.AddWood(3);
					temp_card.AddWood(4);
				}
			}
			// Other ids: cure after 2s, reapply after another 5s, repeating.
			while(true) 
            {
				yield return new WaitForSeconds(2f);

				CureCard(temp_card);
				
				yield return new WaitForSeconds(5f);
				
				InfectCard(temp_card);		
			}			
		}
	}

	/// <summary>
	/// Ids without a matching branch, such as 1, do nothing here.
	/// </summary>
	private void CureCard(Card temp_card)
	{
		if (_tut_id == 2) temp_card.CureWax();
		if (_tut_id == 3)  temp_card.CureSand();
		if (_tut_id == 4)  temp_card.CureCobweb();
		if (_tut_id == 5)  temp_card.CureIce("all", true);
		if (_tut_id == 6)  temp_card.CureWood(woodCardPieces);
		if (_tut_id == 7)  temp_card.CureInfected();
	}

	private void InfectCard(Card temp_card)
	{
			if(_tut_id == 1) temp_card.turnGoal(true);
			if(_tut_id == 2) temp_card.TurnWax(true);
			if(_tut_id == 3) temp_card.TurnSand(true);
			if(_tut_id == 4) temp_card.TurnCobweb(true);
			if(_tut_id == 5) temp_card.TurnIce(true);
		if (_tut_id == 6) temp_card.TurnWood(woodCardPieces, true);
		if (_tut_id == 7) temp_card.TurnInfected(true);
	}

	private IEnumerator InitImages() {
		yield return new WaitForEndOfFrame();
		// A level with no entry leaves the labels and buttons untouched and the arrow visible.
		if(AppConfig.Instance.TUTORIALS.ContainsKey(LevelModel.Instance.current_level)) {
			_tut_id = AppConfig.Instance.TUTORIALS[LevelModel.Instance.current_level];

			_pop_ups_controller = pop_ups_controller_go.GetComponent<PopUpsControllerGame>();
			UILabel ui_label = label_txt.GetComponent<UILabel>();
			// Keys are built from the id. For example, id 3 reads label_tut_3, then tut_3_1 to
			// tut_3_3.
			ui_label.text = TextUtil.Instance.GetText("label_tut_" + _tut_id);

			ui_label = tut_1_txt_go.GetComponent<UILabel>();
			ui_label.text = TextUtil.Instance.GetText("tut_" + _tut_id + "_1");
			ui_label = tut_2_txt_go.GetComponent<UILabel>();
			ui_label.text = TextUtil.Instance.GetText("tut_" + _tut_id + "_2");
			ui_label = tut_3_txt_go.GetComponent<UILabel>();
			ui_label.text = TextUtil.Instance.GetText("tut_" + _tut_id + "_3");

			ClickSender click_sender = close_btn.GetComponent<ClickSender>();
			click_sender.MouseClick += CloseMe;

			click_sender = play_btn.GetComponent<ClickSender>();
			click_sender.SetLabel(TextUtil.Instance.GetText("btn_play"));
			click_sender.MouseClick += CloseMe;

			// Level 1 only: the arrow is shifted right by 50*dialogsMulty, then tweened
			// 20*dialogsMulty back left.
			if(LevelModel.Instance.current_level == 1) {
				arrow_go.transform.localScale *= 1.3f;
				_move = -20 * AppConfig.Instance.dialogsMulty;
				Vector3 vec_3 = arrow_go.transform.localPosition;
				vec_3.x += 50 * AppConfig.Instance.dialogsMulty;
				arrow_go.transform.localPosition = vec_3;

				vec_3.x += _move;

				TweenPosition tween_position = TweenPosition.Begin(arrow_go, 1f, vec_3);
				tween_position.onFinished += Move;
			} else {
				NGUITools.SetActive(arrow_go, false);
			}
		}
	}

	/// <summary>
	/// Each finished tween unsubscribes, flips the sign of _move and tweens the same distance back.
	/// With dialogsMulty 1, x runs +50, +30, +50, and so on.
	/// </summary>
	private void Move(UITweener ui_tweener) {
		if(ui_tweener != null) {
			ui_tweener.onFinished -= Move;

			_move *= -1f;

			Vector3 vec_3 = arrow_go.transform.localPosition;
			vec_3.x += _move;
			
			TweenPosition tween_position = TweenPosition.Begin(arrow_go, 1f, vec_3);
			tween_position.onFinished += Move;
		}
	}
	
	/// <summary>
	/// Deactivating the popup also stops its running coroutines.
	/// </summary>
	private void CloseMe(ClickSenderEvent cse = null) {
		_pop_ups_controller.ShowPanel("task_panel");
		if(_pop_ups_controller.Audio_Source) _pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("button-click"));
		
		NGUITools.SetActive(gameObject, false);
	}
}
