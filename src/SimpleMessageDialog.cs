/*
 * Shows a localized coming-soon message with one button that closes it. Start fills in the title,
 * the description and the button label, and hooks up the click. Show looks up the pop-ups
 * controller the first time it runs, then slides the dialog in from the right over 0.3 seconds.
 * Closing plays a click sound when that controller and its audio source are present, then
 * deactivates the dialog.
 */
using System.Collections;
using UnityEngine;

public class SimpleMessageDialog : MonoBehaviour 
{
	public GameObject pop_ups_controller;
	public UILabel title;
	public GameObject close_btn;
	public GameObject reload_btn;
	public UILabel description;

	private PopUpsControllerBase _pop_ups_controller;
	
	void Start()
	{
		this.title.text = TextUtil.Instance.GetText("new_levels_coming_soon");
		this.description.text = TextUtil.Instance.GetText("new_levels_coming_soon_description");
		ClickSender click_sender = this.reload_btn.GetComponent<ClickSender>();
		click_sender.SetLabel(TextUtil.Instance.GetText("btn_ok"));
		click_sender.MouseClick += this.CloseMe;
	}
	
	private void Show()
	{
		if (this._pop_ups_controller == null && this.pop_ups_controller != null)
			this._pop_ups_controller = this.pop_ups_controller.GetComponent<PopUpsControllerBase>();
		
		this.StartCoroutine(ShowIE());
	}
	
	private IEnumerator ShowIE()
	{
		// Starting half a screen to the right of centre lets the tween below move the dialog to x
		// = 0. For example, x = 400 for an 800-pixel screen at pixelSize 1.
		this.transform.localPosition = new Vector3((Screen.width * 0.5f) * AppConfig.Instance.pixelSize, 0, -60f);
		
		yield return new WaitForEndOfFrame();
		
		Hashtable settings = new Hashtable();
		settings.Add("position", new Vector3(0, 0, -60f));
		settings.Add("islocal", true);
		settings.Add("time", 0.3f);
		settings.Add("easetype", iTween.EaseType.linear);
		iTween.MoveTo(this.gameObject, settings);
	}
	
	private void CloseMe(ClickSenderEvent cse)
	{
		if (this._pop_ups_controller != null && this._pop_ups_controller.Audio_Source)
			this._pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("button-click"));
		NGUITools.SetActive(this.gameObject, false);
	}
}
