/*
 * Runs the exit-confirmation pop-up. Start sets its texts and wires the close and resume buttons
 * to CloseMe and the exit button to EndGame. CloseMe hides the panel and unpauses the level.
 * EndGame sends the player to the map, first clearing collected wild cards in puzzle mode.
 */
using UnityEngine;
using System.Collections;

public class ExitGame : MonoBehaviour
{
	public GameObject pop_ups_controller_go;
	public GameObject game_go;	
	public GameObject label_txt;
	public GameObject close_btn;
	public GameObject resume_btn; 
	public GameObject exit_btn;
	public GameObject description_txt_go;
	
	private PopUpsControllerGame _pop_ups_controller;
	
	private void Start()	
	{
		_pop_ups_controller = pop_ups_controller_go.GetComponent<PopUpsControllerGame>();
		
		UILabel label = label_txt.GetComponent<UILabel>();
		label.text = TextUtil.Instance.GetText("label_exit");
			
		label = description_txt_go.GetComponent<UILabel>();
		label.text = TextUtil.Instance.GetText("info_exit");
		
		
		ClickSender cs = close_btn.GetComponent<ClickSender>();
		cs.MouseClick += CloseMe;
		
		
		cs = resume_btn.GetComponent<ClickSender>();
		cs.SetLabel( TextUtil.Instance.GetText("btn_resume"), "");
		cs.MouseClick += CloseMe;
	
		cs = exit_btn.GetComponent<ClickSender>();
		cs.SetLabel( TextUtil.Instance.GetText("btn_exitNow"), "");
		cs.MouseClick += EndGame;
	}
	
	/// <summary>
	/// Starts the slide-in: half a screen width to the right, then a 0.3 s linear move to local (0,
	/// 0, -10).
	/// </summary>
	private void Show(){
		StartCoroutine(ShowIE());
	}
	
	IEnumerator ShowIE() {
		this.transform.localPosition = new Vector3(Screen.width * 0.5f * AppConfig.Instance.pixelSize, 0, -10);
		
		yield return new WaitForEndOfFrame();	
	
		Hashtable settings = new Hashtable();
		settings.Add("position", new Vector3(0, 0, -10));
		settings.Add("islocal", true);
		settings.Add("time", 0.3f);
		settings.Add("easetype", iTween.EaseType.linear);
		iTween.MoveTo(gameObject, settings);
	}
	
	private void EndGame(ClickSenderEvent cse){
		if (_pop_ups_controller.Audio_Source) _pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("button-click"));
		
		// In puzzle mode, the Game object is looked up by name when it was not assigned, and its
		// collected wild cards are removed before leaving for the map.
		if (LevelModel.Instance.level.mode == "puzzle"){
			if (game_go == null) game_go = GameObject.Find("Game");
			Game game = game_go.GetComponent<Game>();
			game.RemoveCollectedWildCards();
		}		
		
		_pop_ups_controller.GoToMap();
	}
	
	/// <summary>
	/// cse defaults to null, so CloseMe can also be called directly, not only as a click handler.
	/// </summary>
	private void CloseMe(ClickSenderEvent cse = null) {
		if (_pop_ups_controller.Audio_Source) _pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("button-click"));
		
		NGUITools.SetActive (this.gameObject, false);
		LevelModel.Instance.PauseLevel(false);
	}
}
