/*
 * Shows a localized label and, on click, opens the Facebook page for the configured id;
 * DisableButton hides the button's game object.
 */
using UnityEngine;

public class LikeButtonManager : MonoBehaviour 
{
    
    public UILabel         label;
    
    void Start()
    {
        label.text = TextUtil.Instance.GetText("Promo.LikeUs");
    }
    public void DisableButton()
    {
        NGUITools.SetActive(this.gameObject, false);
    }
    private void OnClick()
    {
        string link = AppConfig.Instance.FACEBOOK_PAGE_ID;
        Application.OpenURL("http://www.facebook.com/"+link);
    }
}
