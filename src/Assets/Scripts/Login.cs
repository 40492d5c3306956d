/*
 * Runs the startup login screen. Awake restores the sound, music and language settings saved in
 * PlayerPrefs and starts two coroutines: one sizes the background and fonts for the device, and
 * the other chooses between a stored Facebook user, the register panel, and an automatic Facebook
 * or guest login. Both login paths end by hiding the register buttons, showing a loading label and
 * starting ApplicationInitCommand, which is given the WaitingManager first. The Facebook path
 * subscribes to FacebookController events, and either outcome's handler removes both
 * subscriptions. Every PlayerPrefs key ends with AppConfig.Instance.app_version, so values saved
 * under another version are not read.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class Login : MonoBehaviour
{
    public ApplicationInitCommand command;

    public GameObject pop_ups_controller_go;

    public RegisterUser registerUser;

    public UILabel login_txt;

    public WaitingManager wManager;

    public UITexture background;
    public Texture iPad;
    public Texture iPad3;
    public Texture iPhone45;
    public Texture android1200;
    public Texture android800;
    public Texture android640;

    public UIFont[] fonts;

    public LoaderCapsuleManager loaderCapsule;

    public AudioSource music;

    static Dictionary<string, int> ik;

    void Awake()
    {
        // Stops the device screen from dimming while login and loading run.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        AppConfig.Instance.loginManager = this;
        AppConfig.Instance.mapFirstLoad = true;

        AppConfig.Instance.UnSetNotifications();

        // GetString returns an empty string for a missing key, so sound and music stay on below
        // unless "off" was stored.
        string sound = PlayerPrefs.GetString("s_t_sound" + AppConfig.Instance.app_version);
        string music = PlayerPrefs.GetString("s_t_music" + AppConfig.Instance.app_version);

        AppModel.Instance.Sound = true;
        AppModel.Instance.Music = true;
        if (sound == "off")
        {
            AppModel.Instance.Sound = false;
        }

        if (music == "off")
        {
            AppModel.Instance.Music = false;
        }

        if (AppModel.Instance.Music)
        {
            // this. is needed because the local string named music above hides the AudioSource
            // field.
            this.music.Play();
        }
        else
        {
            this.music.Stop();
        }

        string curLang = PlayerPrefs.GetString("s_t_lang" + AppConfig.Instance.app_version);
        // With no saved language, such as on a first run or under a new version suffix, TextUtil
        // falls back to its default language.
        if (curLang == string.Empty)
        {
            TextUtil.Instance.current_language = TextUtil.Instance.default_language;
        }
        else
        {
            TextUtil.Instance.current_language = curLang;
        }
        // Both coroutines wait for the end of the first frame before doing any work.
        StartCoroutine(InitBackground());
        StartCoroutine(CheckInternetAndInit());
    }

    IEnumerator CheckInternetAndInit()
    {
        yield return new WaitForEndOfFrame();

        // Restores the id and first name saved by OnFacebookUserAuthenticated when the model has
        // no user yet.
        if (string.IsNullOrEmpty(PlayerModel.Instance.player.user_id))
        {
            if (PlayerPrefs.HasKey("s_t_user_id" + AppConfig.Instance.app_version))
            {
                PlayerModel.Instance.player.user_id = PlayerPrefs.GetString("s_t_user_id" + AppConfig.Instance.app_version);
                PlayerModel.Instance.player.username = PlayerPrefs.GetString("s_t_first_name" + AppConfig.Instance.app_version);
            }
        }



        if (!string.IsNullOrEmpty(PlayerModel.Instance.player.user_id))
        {
            // A known user goes straight to Facebook login. Passing null skips the click sound and
            // the fade-in that a button press triggers.
            FbLogin(null);
        }
        else
        {
            NGUITools.SetActive(registerUser.gameObject, true);
        }

        // The buttons are wired on every run, even after login has started, so the panel still
        // works if OnLoginFailed shows it again.
        ClickSender btn = registerUser.fb_register_go.GetComponent<ClickSender>();
        btn.SetLabel("Play on Facebook", string.Empty);
        btn.MouseClick += FbLogin;

        btn = registerUser.register_btn_go.GetComponent<ClickSender>();

        btn.SetLabel("Play as Guest", String.Empty);
        btn.MouseClick += RegisterAsGuest;

        // With no user and a loaded language table, the register panel is bypassed: a valid
        // Facebook session logs in through Facebook, and anything else registers as a guest.
        if (string.IsNullOrEmpty(PlayerModel.Instance.player.user_id) && TextUtil.Instance.lang.Count > 0)
        {
            if (FacebookAndroid.isSessionValid())
            {
                FbLogin(null);
            }
            else
            {
                RegisterAsGuest(null);
            }
        }
    }

    IEnumerator InitBackground()
    {
        yield return new WaitForEndOfFrame();
        SetBackground();
        PrepareFontsForResolution();
        yield return new WaitForEndOfFrame();
        // The panel is positioned one frame after the background and fonts are set. For example,
        // dialogsMulty 2 gives (0, 110, -10).
        transform.localPosition = new Vector3(0f, 55f, -5f) * AppConfig.Instance.dialogsMulty;
    }

    /// <summary>
    /// cse is never read, so the automatic call with null still plays the click sound.
    /// </summary>
    void RegisterAsGuest(ClickSenderEvent cse)
    {
        pop_ups_controller_go.GetComponent<PopUpsController>().Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("button-click"));

        AppModel.Instance.user_type = "guest";

        // A stored "guest" type later makes OnFacebookUserAuthenticated call StartCommandMerge
        // instead of StartCommand.
        PlayerPrefs.SetString("s_t_type" + AppConfig.Instance.app_version, "guest");
        PlayerPrefs.SetString("s_t_device_id" + AppConfig.Instance.app_version, PlayerModel.Instance.device_id);

        NGUITools.SetActive(registerUser.coinsBonus, false);
        NGUITools.SetActive(registerUser.fb_register_go, false);
        NGUITools.SetActive(registerUser.register_btn_go, false);
        NGUITools.SetActive(login_txt.gameObject, true);
        NGUITools.SetActive(loaderCapsule.gameObject, true);

        login_txt.text = "Loading...";
        login_txt.MakePixelPerfect();

        command.wManager = wManager;
        command.StartCommand();
    }

    /// <summary>
    /// Reached from the Facebook button, from a stored user id, or from a valid session at startup.
    /// </summary>
    void FbLogin(ClickSenderEvent cse)
    {
        NGUITools.SetActive(registerUser.gameObject, false);

        if (cse != null)
        {
            pop_ups_controller_go.GetComponent<PopUpsController>().Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("button-click"));

            wManager.FadeIn();
        }

        FacebookAndroid.init(true);
        if (!FacebookAndroid.isSessionValid())
        {
            // Handlers are added only when an interactive login is needed. OnLoginFailed and
            // OnFacebookUserAuthenticated each remove both, so a retry does not stack them.
            FacebookController.Instance.onUserAuthenticated += new FacebookController.OnUserAuthenticatedDelegate(OnFacebookUserAuthenticated);
            FacebookController.Instance.onLoginFailed += new FacebookController.OnLoginFailedDelegate(OnLoginFailed);
            FacebookController.Instance.Login();
        }
        else
        {

            // With a valid session, identity comes from PlayerPrefs rather than a new login.
            // Passing false keeps the waiting overlay from being faded out at this point.
            FacebookController.Instance.UserId = PlayerPrefs.GetString("s_t_user_id" + AppConfig.Instance.app_version);
            PlayerModel.Instance.player.user_id = PlayerPrefs.GetString("s_t_user_id" + AppConfig.Instance.app_version);
            PlayerModel.Instance.player.username = PlayerPrefs.GetString("s_t_first_name" + AppConfig.Instance.app_version);

            OnFacebookUserAuthenticated(false);
        }
    }

    void OnLoginFailed(string error)
    {
        // Removing a newly built delegate works because delegates compare equal by target and
        // method.
        FacebookController.Instance.onUserAuthenticated -= new FacebookController.OnUserAuthenticatedDelegate(OnFacebookUserAuthenticated);
        FacebookController.Instance.onLoginFailed -= new FacebookController.OnLoginFailedDelegate(OnLoginFailed);

        NGUITools.SetActive(registerUser.gameObject, true);
        wManager.FadeOut();
        // Only errors starting with "URL" raise the connection popup. Any other error, or null,
        // just returns the user to the register panel.
        if (error != null && error.StartsWith("URL"))
        {
            pop_ups_controller_go.GetComponent<PopUpsController>().ShowPanel("connection_problem");
        }
    }

    void OnFacebookUserAuthenticated(bool hideLoader = true)
    {
        FacebookController.Instance.onUserAuthenticated -= new FacebookController.OnUserAuthenticatedDelegate(OnFacebookUserAuthenticated);
        FacebookController.Instance.onLoginFailed -= new FacebookController.OnLoginFailedDelegate(OnLoginFailed);
        if (hideLoader)
        {
            wManager.FadeOut();
        }

        // Saving the id and name here is what lets CheckInternetAndInit skip the register panel on
        // the next launch.
        PlayerPrefs.SetString("s_t_user_id" + AppConfig.Instance.app_version, PlayerModel.Instance.player.user_id);
        PlayerPrefs.SetString("s_t_first_name" + AppConfig.Instance.app_version, PlayerModel.Instance.player.username);

        PlayerModel.Instance.fb_token = FacebookController.Instance.GetAccessToken();

        AppModel.Instance.user_type = "fb";

        NGUITools.SetActive(registerUser.coinsBonus, false);
        NGUITools.SetActive(registerUser.fb_register_go, false);
        NGUITools.SetActive(registerUser.register_btn_go, false);
        NGUITools.SetActive(login_txt.gameObject, true);
        NGUITools.SetActive(loaderCapsule.gameObject, true);

        login_txt.text = "Loading...";
        login_txt.MakePixelPerfect();

        command.wManager = wManager;

        // A player whose stored type is "guest" goes through StartCommandMerge; everyone else gets
        // a plain StartCommand.
        if (PlayerPrefs.HasKey("s_t_type" + AppConfig.Instance.app_version) && PlayerPrefs.GetString("s_t_type" + AppConfig.Instance.app_version) == "guest")
        {
            command.StartCommandMerge();
        }
        else
        {

            command.StartCommand();
        }
    }

    /// <summary>
    /// Scales the background quad by the device name from retinaProAtlasController. Most cases fit
    /// the texture's height to AppConfig.Instance.screenHeight, while the iPad cases stretch it to
    /// the full screen and ignore its aspect.
    /// </summary>
    void SetBackground()
    {
        float scale = -1;

        switch (retinaProAtlasController.realDeviceName)
        {
            case "iPhone@2x":

                background.mainTexture = iPhone45;
                scale = AppConfig.Instance.screenHeight / background.mainTexture.height;
                // iPhone@2x always applies pixelSize, android1200 applies it only when it is
                // positive, and android640 and android800 never do.
                scale *= AppConfig.Instance.pixelSize;
                background.transform.localScale = new Vector3(background.mainTexture.width * scale, background.mainTexture.height * scale, 1f);


                break;

            case "iPad":

                background.mainTexture = iPad;
                background.transform.localScale = new Vector3(Screen.width * AppConfig.Instance.pixelSize, Screen.height * AppConfig.Instance.pixelSize, 1f);

                break;
            case "iPad@2x":
                background.mainTexture = iPad3;
                background.transform.localScale = new Vector3(Screen.width * AppConfig.Instance.pixelSize, Screen.height * AppConfig.Instance.pixelSize, 1f);
                break;

            case "android640":
                background.mainTexture = android640;
                scale = AppConfig.Instance.screenHeight / background.mainTexture.height;
                background.transform.localScale = new Vector3(background.mainTexture.width * scale, background.mainTexture.height * scale, 1f);
                break;

            case "android800":

                background.mainTexture = android800;
                scale = AppConfig.Instance.screenHeight / background.mainTexture.height;
                background.transform.localScale = new Vector3(background.mainTexture.width * scale, background.mainTexture.height * scale, 1f);
                break;

            case "android1200":

                background.mainTexture = android1200;
                scale = AppConfig.Instance.screenHeight / background.mainTexture.height;
                background.transform.localScale = new Vector3(background.mainTexture.width * scale, background.mainTexture.height * scale, 1f);

                if (AppConfig.Instance.pixelSize > 0)
                {
                    background.transform.localScale = background.transform.localScale * AppConfig.Instance.pixelSize;
                }

                break;

            // Unknown devices keep whatever texture is already assigned and fit it to
            // Screen.height, halved from 1080 px up. For example, a 2048x1536 texture at height
            // 1080 gives w 1440, then (720, 540, 0.5), since the halving also scales z.
            default:
                float scaleFactorH = 1;
                if (Screen.height >= 1080)
                {
                    scaleFactorH = 0.5f;
                }
                float w = background.mainTexture.width * ((float)Screen.height / (float)background.mainTexture.height);
                background.transform.localScale = new Vector3(w, Screen.height, 1f) * scaleFactorH;
                break;
        }
    }

    /// <summary>
    /// Sizes each dynamic font from its DefSizeOfFont value times multy / dialogsResolution, shrunk
    /// for longer-text languages. Only one language can match, so the factors never stack. For
    /// example, multi 1.0 with "fr" and a default size of 30 gives 24.
    /// </summary>
    void PrepareFontsForResolution()
    {
        float multi = AppConfig.Instance.multy / AppConfig.Instance.dialogsResolution;
        string lang = TextUtil.Instance.current_language;

        if (lang == "de")
        {
            multi *= 0.9f;
        }

        if (lang == "pt")
        {
            multi *= 0.85f;
        }

        if (lang == "fr")
        {
            multi *= 0.8f;
        }

        if (lang == "el")
        {
            multi *= 0.8f;
        }

        for (int i = 0; i < fonts.Length; i++)
        {
            fonts[i].dynamicFontSize = Mathf.RoundToInt(fonts[i].GetComponent<DefSizeOfFont>().size * multi);
            fonts[i].pixelSize = AppConfig.Instance.pixelSize;
        }

        // Raised only after every font in the array has been resized.
        AppConfig.Instance.fontsAreReady = true;
    }
}
