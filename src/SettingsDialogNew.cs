/*
 * Sets up a settings dialog once its first frame has ended. It stretches three backgrounds to the
 * screen, gives each flag a reference to the dialog and refreshes their colors, pins an enlarged
 * close button to the top-right corner, and fills in the localized language title. Start records
 * the current language and launches that setup. A click on the close button deactivates the
 * dialog's game object.
 */
using UnityEngine;
using System.Collections;

public class SettingsDialogNew : MonoBehaviour 
{
	public UISprite fullBack;
	public UISprite settingsBack;
	public UISprite languageBack;
	public UILabel languageTitle;
	
	public GameObject closeButton;
	
	public FlagManager[] flags;
	
	private string startLanguage;
	
	public void Start()
	{
		this.startLanguage = TextUtil.Instance.current_language;
		StartCoroutine(this.InitSpecialElements());
	}
	
	private void Show()
	{
		
	}
	
	protected IEnumerator InitSpecialElements()
	{
		// Sizing and placement happen only after the first frame has ended, not inside Start.
		yield return new WaitForEndOfFrame();
		this.fullBack.transform.localScale = new Vector3(AppConfig.Instance.screenWidth + 10, AppConfig.Instance.screenHeight + 200, 1.0f);
		this.settingsBack.transform.localScale = new Vector3(AppConfig.Instance.screenWidth + 10, 285 * AppConfig.Instance.dialogsMulty, 1.0f);
		this.languageBack.transform.localScale = new Vector3(AppConfig.Instance.screenWidth + 10, 620 * AppConfig.Instance.dialogsMulty, 1.0f);
		for (int i = 0; i < this.flags.Length; i++)
		{
			// Each flag gets this dialog before its colors are refreshed by InitFlagsColors below.
			this.flags[i].Init(this);
		}
		InitFlagsColors();

		// Half the screen size times pixelSize is the top-right corner in local units, and the
		// button sits 40 scaled units inward from it. For example, width 800, pixelSize 1 and
		// dialogsMulty 1 give x = 360.
		this.closeButton.transform.localPosition = new Vector3(Screen.width * 0.5f * AppConfig.Instance.pixelSize - 40 * AppConfig.Instance.dialogsMulty, Screen.height * 0.5f * AppConfig.Instance.pixelSize - 40 * AppConfig.Instance.dialogsMulty, 0);
		this.closeButton.transform.localScale *= 1.5f;

		ClickSender click_sender = this.closeButton.GetComponent<ClickSender>();
		click_sender.MouseClick += CloseDialog;
		
		this.languageTitle.text = TextUtil.Instance.GetText("Dialogs.Settings.LanguageTitle");
		this.languageTitle.MakePixelPerfect();

		Vector3 dialogPos = this.transform.localPosition;
		// Only z changes, so the dialog keeps its x and y.
		dialogPos.z = -40f;
		this.transform.localPosition = dialogPos;
	}
	
	public void InitFlagsColors()
	{
		for (int i = 0; i < this.flags.Length; i++)
		{
			this.flags[i].InitColor();
		}
	}
	
	private void CloseDialog(ClickSenderEvent cse)
	{
		NGUITools.SetActive(this.gameObject, false);
	}
	
	void OnDisable()
	{
		ClickSender click_sender = this.closeButton.GetComponent<ClickSender>();
		click_sender.MouseClick += this.CloseDialog;
	}
}
