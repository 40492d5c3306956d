/*
 * Shows the eleven language flags as buttons. Awake stamps each flag's ClickSender event with its
 * language code and subscribes to its clicks. A click stores the code in PlayerPrefs, tells the
 * LanguageSelector to show that flag, and hides the panel.
 */
using UnityEngine;
using System.Collections.Generic;

public class LanguagesPanel : MonoBehaviour
{
    public delegate void SendEvent(ClickSenderEvent cse);
    public event SendEvent SendClick;

    public GameObject language_selector_go;
    public GameObject belgium_go;
    public GameObject france_go;
    public GameObject germany_go;
    public GameObject greece_go;
    public GameObject italy_go;
    public GameObject norway_go;
    public GameObject portugal_go;
    public GameObject spain_go;
    public GameObject sweden_go;
    public GameObject turkey_go;
    public GameObject us_go;

    private Dictionary<string, GameObject> _current_flags;
    /// <summary>
    /// The index order decides which code each flag object sends, so it must stay aligned with the
    /// Add calls below.
    /// </summary>
    private string[] _langs = new string[] { "de", "el", "en", "es", "fr", "it", "nb", "nl", "pt", "sv", "tr" };
    private float _igrek = 104f;

    private void Awake () {

        _current_flags = new Dictionary<string, GameObject>();
        _current_flags.Add(_langs[0], germany_go);
        _current_flags.Add(_langs[1], greece_go);
        _current_flags.Add(_langs[2], us_go);
        _current_flags.Add(_langs[3], spain_go);
        _current_flags.Add(_langs[4], france_go);
        _current_flags.Add(_langs[5], italy_go);
        _current_flags.Add(_langs[6], norway_go);
        _current_flags.Add(_langs[7], belgium_go);
        _current_flags.Add(_langs[8], portugal_go);
        _current_flags.Add(_langs[9], sweden_go);
        _current_flags.Add(_langs[10], turkey_go);
        
        foreach (KeyValuePair<string, GameObject> elem in _current_flags)
        {
            GameObject go = elem.Value;
            ClickSender cs = go.GetComponent<ClickSender>();
            // The code travels in the click event, so one handler serves all eleven flags.
            cs.click_sender_event.id = elem.Key;
            cs.MouseClick += new ClickSender.SendClick(ChangeLanguage);
            BoxCollider bc = go.GetComponent<BoxCollider>();
            // Every flag's click area is set to 22 by 15 units, whatever its sprite size.
            bc.size = new Vector3(22f, 15f, 0f);
            
        }

	}

    private void ChangeLanguage(ClickSenderEvent cse)
    {
        // The key includes app_version, so a choice saved under one version is not read under a
        // different version's key.
        PlayerPrefs.SetString("s_t_lang" + AppConfig.Instance.app_version, cse.id);
        LanguageSelector ls = language_selector_go.GetComponent<LanguageSelector>();
        ls.UpdateFlag(cse);
        // Hides this panel's own game object once the choice is applied.
        NGUITools.SetActive(gameObject, false);
    }
}
