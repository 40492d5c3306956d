/*
 * Shows the localized quit label and quits the application when clicked; DisableButton does
 * nothing.
 */
using UnityEngine;

public class QuitButtonManager : MonoBehaviour 
{
    
    public UILabel         label;

    void Start()
    {
        label.text = TextUtil.Instance.GetText("btn_quit");
    }
    public void DisableButton()
    {
        
    }
    private void OnClick()
    {
        Application.Quit();
    }
}
