/*
 * Drives one row of the gifts list. DressMe sets the time and title text and picks the icon from
 * the gift type. Each enable waits for a frame to end, resizes the icon, arrow and labels, then
 * waits another frame before showing the avatar and downloading the URL that ShowPhoto stored, so
 * ShowPhoto has to be called before that. Update counts time_left down and shows it as H:MM:SS.
 * When it reaches zero, the slot clears the timing fields of the gifts_received entry for
 * gift.label and asks giftsPanel to rebuild the list, so gift and giftsPanel must be set before
 * any countdown ends.
 */
using UnityEngine;
using System;
using System.Collections;

public class GiftSlot : MonoBehaviour {
    public UITexture avatar;
    public UILabel title_txt;
    public UILabel info_txt;
    public UILabel time_txt;
    public GameObject   accept_btn_go;
    public UISprite     icon;
    public UISprite     arrow;
    public PanelPositionInit panelInit;

    [HideInInspector]
    public GiftVO       gift;
    [HideInInspector]
    public Gifts giftsPanel;
    /// <summary>
    /// The countdown label is redrawn at most once every 0.2 seconds.
    /// </summary>
    private float       time_update_delta = 0.2f;
    public  ClickSender click_sender;

    private double      _time_left;
    /// <summary>
    /// The setter stamps the current Time.time, so the countdown is measured from the moment a
    /// value is assigned.
    /// </summary>
    public  double      time_left {
							get { 
									return _time_left;
							}
							set {
									_time_left  = value;
									last_time_update = Time.time;
							}
					}
    /// <summary>
    /// A value of 0 marks the expiry as handled. The field also starts at 0, so a slot whose
    /// time_left is never set never runs the expiry branch.
    /// </summary>
    private float       last_time_update;
    private string      _imageURL;
    private UITexture   ui_texture;
	/// <summary>
	/// The avatar is 55 units square, times dialogsMulty.
	/// </summary>
	float avatarSize = 55f;
    /// <summary>
    /// The arrow has no MakePixelPerfect reset before it is scaled, so this flag stops it halving
    /// again on every later enable.
    /// </summary>
    private bool        arrowInited = false;

    private void OnEnable() {
        StartCoroutine(InitIconSize());
    }
	
	void Start () {
	
	}

    private IEnumerator InitIconSize() {
        yield return new WaitForEndOfFrame();
        // The small life sprite keeps its current scale. Every other icon is reset to native size
        // first, so shrinking it to 47 percent does not compound across enables.
        if (icon.spriteName == "gift_icon_small_life") {
        } else {
            icon.MakePixelPerfect();
            icon.transform.localScale *= 0.47f;
        }
        if (!arrowInited) {
            arrow.transform.localScale *= 0.5f;
            arrowInited = true;
        }

        StartCoroutine(InitAvatar());

        title_txt.MakePixelPerfect();
        info_txt.MakePixelPerfect();
        time_txt.MakePixelPerfect();
    }
    public void DressMe(string gift_type, string time, string title) {
        // The type is lowercased before it is compared with the AppConfig constants, so a constant
        // only matches if it is lowercase too. An unmatched type leaves the icon sprite unchanged.
        gift_type = gift_type.ToLower();
        // Lock relies on the click_sender cached here unless it was already set in the inspector.
        click_sender = accept_btn_go.GetComponent<ClickSender>();
        time_txt.text = time;
        title_txt.text = title;
        if (gift_type == AppConfig.Instance.GIFT_LIFE) {
            icon.spriteName = "life_1";
        }
        if (gift_type == AppConfig.Instance.GIFT_DWARF) {
            icon.spriteName = "booster_icon_dwarf";
        }
        if (gift_type == AppConfig.Instance.GIFT_ELF) {
            icon.spriteName = "booster_icon_elf";
        }
        if (gift_type == AppConfig.Instance.GIFT_WIZARD) {
            icon.spriteName = "booster_icon_wizard";
        }

        avatar.transform.localScale     = new Vector3(avatarSize, avatarSize, 1f) * AppConfig.Instance.dialogsMulty;
        panelInit.enabled = true;
    }

    private IEnumerator InitAvatar() {
        yield return new WaitForEndOfFrame();
        avatar.enabled              = true;
        StartCoroutine(LoadImage());
    }

    /// <summary>
    /// Locking blocks the accept button and tints its sprite and label gray; unlocking restores
    /// white. The 0.01 second tween makes the change look immediate.
    /// </summary>
    public void Lock(bool b) {
        click_sender.is_locked = b;
        if (b) {
            TweenColor.Begin(click_sender.colliding_sprite, 0.01f, Color.gray);
            TweenColor.Begin(click_sender.label_go, 0.01f, Color.gray);
        }else {
            TweenColor.Begin(click_sender.colliding_sprite, 0.01f, Color.white);
            TweenColor.Begin(click_sender.label_go, 0.01f, Color.white);
        }
    }

    private void Update() {
        // Example: 3725.4 seconds truncates to 3725, giving 62 minutes, then 1 hour with 2 minutes
        // left, and 3725 - (120 + 3600) = 5 seconds, so the label shows "1:02:05". The hour part
        // is dropped when it is zero, so 125 seconds shows "02:05".
        if (_time_left > 0 && (Time.time - last_time_update) > time_update_delta) {
            // The real elapsed time since the last tick is subtracted, not the fixed 0.2, so an
            // irregular frame rate does not skew the clock.
            _time_left -= Time.time - last_time_update;
            last_time_update = Time.time;
            
            System.Int32 time_left_int = (System.Int32)_time_left;
            
            Int32 resultMin = time_left_int / 60;
            Int32 resultHrs = resultMin / 60;
            resultMin -= resultHrs * 60;
            Int32 resultSec = time_left_int - (resultMin * 60 + resultHrs * 60*60);
            string resultSecStr = resultSec.ToString();
            if(resultSecStr.Length == 1) {
                resultSecStr = "0" + resultSecStr;
            }
            string resultMinStr = resultMin.ToString();
            if (resultMinStr.Length == 1)
            {
                resultMinStr = "0" + resultMinStr;
            }

            string resultStr    = string.Empty;
            if(resultHrs>0)
                resultStr   = resultStr + resultHrs.ToString() + ":";
            resultStr       = resultStr + resultMinStr + ":" + resultSecStr;

            time_txt.text = resultStr;
        }
        // Runs once per expiry, because last_time_update is zeroed here.
        if (_time_left <= 0 && last_time_update != 0) {
            last_time_update = 0f;
            PlayerModel.Instance.gifts_received[gift.label].timestamp = 0.0;                    
            PlayerModel.Instance.gifts_received[gift.label].localTimeCounterFinish = 0;      
            time_txt.text = string.Empty;
            giftsPanel.RefreshGiftsList();
        }
    }
    public void ShowPhoto(string photo_url) {
        _imageURL = photo_url;
    }
    /// <summary>
    /// An empty URL does nothing. A download error, or a texture of 10 pixels or less on a side,
    /// leaves the current avatar in place. The request is disposed either way.
    /// </summary>
    private IEnumerator LoadImage() {
        if (!string.IsNullOrEmpty(_imageURL)) {
            WWW loadingImage = null;
            try {
                loadingImage = new WWW(_imageURL);
            } catch (Exception err) {
                throw err;
            }

            if (loadingImage != null) {
                yield return loadingImage;
                if (loadingImage.error == null) {
                    Texture2D texture = loadingImage.texture;
                    Debug.LogWarning("loadingImage.texture.width = " + texture.width);
                    if (texture.width > 10 && texture.height > 10) {
                        // The material is cleared so that the assigned texture and shader are used
                        // to draw the avatar.
                        avatar.material = null;
                        avatar.mainTexture = texture;
                        avatar.shader = Shader.Find("Unlit/Transparent Colored");
                        
                        avatar.mainTexture.wrapMode = TextureWrapMode.Clamp;
                        avatar.transform.localScale = new Vector3(avatarSize, avatarSize, 1f) * AppConfig.Instance.dialogsMulty;
                    }
                }
                loadingImage.Dispose();
                loadingImage = null;
            }
        }
        yield return 0;
    }
}
