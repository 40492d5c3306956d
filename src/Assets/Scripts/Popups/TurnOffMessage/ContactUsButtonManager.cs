/*
 * Shows a localized label and, on click, opens an Android email composer addressed to the
 * configured support email, with text naming the device and, when known, the player.
 */
using UnityEngine;

public class ContactUsButtonManager : MonoBehaviour 
{
    
    public UILabel         label;
    
    void Start()
    {
        label.text = TextUtil.Instance.GetText("Promo.ContactUs");
    }
    
    private void OnClick()
    {
        string emailText = "Mobile App feedback from ";
        // Username and id are added only when a user id exists; otherwise the text ends with the
        // device info alone.
        if (!string.IsNullOrEmpty(PlayerModel.Instance.player.user_id))
        {
            emailText += PlayerModel.Instance.player.username + " (" + PlayerModel.Instance.player.user_id + ") ";
        }
        emailText += "[" + SystemInfo.operatingSystem + ", " + SystemInfo.deviceModel + "]";
        EtceteraAndroid.showEmailComposer(AppConfig.Instance.SUPPORT_EMAIL, emailText, "", false);
    }
}
