/*
 * Runs a pop-up that asks the player to log in with Facebook. When login succeeds, or an existing
 * session is found, it saves the user id and name to PlayerPrefs and records the access token with
 * user type "fb". It then destroys the named config and model objects and reloads the Start scene.
 * On failure it unsubscribes from the controller events and hides the waiting overlay. Show must
 * run before either button handler, because both use the controller it fetches.
 */
using UnityEngine;
using System.Collections;
using Amf;

public class FacebookLoginPanel : MonoBehaviour
{
	public GameObject pop_ups_controller;
	
	public UILabel title;
	
	public GameObject close_btn;	
	public GameObject login_btn; 
	public UILabel description;
	
	PopUpsControllerBase _pop_ups_controller;
	
	void Start()
	{		
		title.text = TextUtil.Instance.GetText("Dialogs.FBlogin.Title");
		
		ClickSender cs = close_btn.GetComponent<ClickSender>();
		cs.MouseClick += CloseMe;
		
		
		description.text = TextUtil.Instance.GetText("Dialogs.FBlogin.Description");
		
		cs = login_btn.GetComponent<ClickSender>();
		cs.SetLabel( TextUtil.Instance.GetText("Dialogs.FBlogin.FBbutton"), ""	);
		cs.MouseClick += LoginToFB;
	}
	
	/// <summary>
	/// Fetches the pop-up controller on first use; LoginToFB, CloseMe and the login callbacks all
	/// read it.
	/// </summary>
	void Show()
	{
		if (_pop_ups_controller == null)
			_pop_ups_controller = pop_ups_controller.GetComponent<PopUpsControllerBase>();
		
		StartCoroutine(ShowIE());
	}
	
	/// <summary>
	/// Same slide-in as the other pop-ups, but at depth -40.
	/// </summary>
	IEnumerator ShowIE() {
		this.transform.localPosition = new Vector3(Screen.width * 0.5f * AppConfig.Instance.pixelSize, 0, -40);
		
		yield return new WaitForEndOfFrame();	
	
		Hashtable settings = new Hashtable();
		settings.Add("position", new Vector3(0, 0, -40));
		settings.Add("islocal", true);
		settings.Add("time", 0.3f);
		settings.Add("easetype", iTween.EaseType.linear);
		iTween.MoveTo(gameObject, settings);
	}
	
	/// <summary>
	/// Starts the login flow and hides this panel straight away; the flow continues through the
	/// FacebookController callbacks.
	/// </summary>
	void LoginToFB(ClickSenderEvent cse)
	{
		if (_pop_ups_controller.Audio_Source) _pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("button-click"));
		
		FbLogin(null);
		NGUITools.SetActive (this.gameObject, false);
	}
	
	void CloseMe(ClickSenderEvent cse)
	{
		if (_pop_ups_controller.Audio_Source) _pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("button-click"));
		
		NGUITools.SetActive (this.gameObject, false);
	}
	
	// Login
	private void FbLogin(ClickSenderEvent cse)
	{				
		// With no valid Android session, subscribes to the success and failure events and calls
		// Login. With a valid session, it restores the user id and name from PlayerPrefs, using
		// keys suffixed with app_version, and goes straight to the authenticated path.
		_pop_ups_controller.waiting.FadeIn();
		
		if(!FacebookAndroid.isSessionValid())
		{
			FacebookController.Instance.onUserAuthenticated += OnFacebookUserAuthenticated;
			FacebookController.Instance.onLoginFailed += OnLoginFailed;
			FacebookController.Instance.Login();
		}
		else
		{
			PlayerModel.Instance.player.user_id = PlayerPrefs.GetString("s_t_user_id" + AppConfig.Instance.app_version);
			PlayerModel.Instance.player.username = PlayerPrefs.GetString("s_t_first_name" + AppConfig.Instance.app_version);
			
			OnFacebookUserAuthenticated(false);
		}
	}
	
	/// <summary>
	/// Unsubscribes both events, so a retry does not attach the handlers twice.
	/// </summary>
	private void OnLoginFailed (string error)
	{
		FacebookController.Instance.onUserAuthenticated -= OnFacebookUserAuthenticated;
		FacebookController.Instance.onLoginFailed -= OnLoginFailed;
		
		_pop_ups_controller.waiting.FadeOut(0.04f, 0);
	}
	
	// Facebook authenticate
	private void OnFacebookUserAuthenticated (bool hideLoader = true)
	{
		// Both events are removed on success too, so each login attempt leaves no subscriptions
		// behind.
		FacebookController.Instance.onUserAuthenticated -= OnFacebookUserAuthenticated;
		FacebookController.Instance.onLoginFailed -= OnLoginFailed;
		
		
		// Saves the id and name under the same app_version-suffixed keys that the valid-session
		// branch of FbLogin reads.
		PlayerPrefs.SetString("s_t_user_id" + AppConfig.Instance.app_version, PlayerModel.Instance.player.user_id);
		PlayerPrefs.SetString("s_t_first_name" + AppConfig.Instance.app_version, PlayerModel.Instance.player.username);
		
		PlayerModel.Instance.fb_token = FacebookController.Instance.GetAccessToken();
		AppModel.Instance.user_type = "fb";
		
		// Destroys these objects, found by name, before loading the Start scene.
		GameObject go = GameObject.Find("AppConfig");
		GameObject.Destroy(go);
		go = GameObject.Find("AppModel");
		GameObject.Destroy(go);
		go = GameObject.Find("ChronoModel");
		GameObject.Destroy(go);
		go = GameObject.Find("LevelModel");
		GameObject.Destroy(go);
		go = GameObject.Find("PlayerModel");
		GameObject.Destroy(go);
		go = GameObject.Find("TextUtil");	
		GameObject.Destroy(go);
		
		Application.LoadLevel("Start");
	}
}
