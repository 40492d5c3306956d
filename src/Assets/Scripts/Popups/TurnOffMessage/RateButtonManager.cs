/*
 * Shows a localized label and, on click, shows the Android review prompt with a fixed title and
 * message; DisableButton hides the button's game object.
 */
using UnityEngine;

public class RateButtonManager : MonoBehaviour 
{
    
    public UILabel         label;

    void Start()
    {
        label.text = TextUtil.Instance.GetText("Promo.RateUs");
    }
    public void DisableButton()
    {
        NGUITools.SetActive(this.gameObject, false);
    }
    private void OnClick()
    {
        string title   = "Do you like Solitaire Atlantis?";
        string message = "If you enjoy our mobile game, please rate it and help us make it better!";    
        EtceteraAndroid.askForReviewNow( title, message, false );
    }
}
