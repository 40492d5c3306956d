/*
 * Shows the flag for the current language and keeps exactly one flag object active. The change
 * button asks PopUpsController to open the "language" panel, and UpdateFlag swaps the flag when a
 * language is picked there. It relies on Awake having built the table that maps language codes to
 * flags.
 */
using UnityEngine;
using System.Collections.Generic;

public class LanguageSelector : MonoBehaviour
{
    public GameObject pop_ups_controller_go;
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

    public GameObject change_lang_go;
    public GameObject languages_go;

    private PopUpsController _pop_ups_controller;
    private Dictionary<string, GameObject> _current_flags;
    /// <summary>
    /// The index order ties each code to a flag in Awake, and the same list appears in
    /// LanguagesPanel.
    /// </summary>
    private string[] _langs = new string[] { "de", "el", "en", "es", "fr", "it", "nb", "nl", "pt", "sv", "tr" };
    private float _igrek = 104f;

	private void Awake () {
        // pop_ups_controller_go must carry a PopUpsController, or ChangeLanguage has nothing to
        // call.
        _pop_ups_controller = pop_ups_controller_go.GetComponent<PopUpsController>();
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
        
        // hide all flags panels (icons and labels for its)
        foreach (KeyValuePair<string, GameObject> elem in _current_flags)
        {
            GameObject go = elem.Value;
            NGUITools.SetActive(go, false);
        }

        // show current flag panel
        GameObject cur_flag = _current_flags[TextUtil.Instance.current_language];
        NGUITools.SetActive(cur_flag, true);

        ClickSender cs = change_lang_go.GetComponent<ClickSender>();
        cs.MouseClick += new ClickSender.SendClick(ChangeLanguage);

        LanguagesPanel lp = languages_go.GetComponent<LanguagesPanel>();
        // UpdateFlag also runs whenever the panel raises SendClick.
        lp.SendClick += new LanguagesPanel.SendEvent(UpdateFlag);
	}
    /// <summary>
    /// cse.id must be a language code. For example, "nb" shows norway_go. An unknown id throws only
    /// after all flags are already hidden.
    /// </summary>
    public void UpdateFlag(ClickSenderEvent cse){

        foreach (KeyValuePair<string, GameObject> elem in _current_flags)
        {
            GameObject go = elem.Value;
            NGUITools.SetActive(go, false);
        }
        GameObject cur_flag = _current_flags[cse.id];
        NGUITools.SetActive(cur_flag, true);
        
    }
    /// <summary>
    /// This only opens the panel; the flag changes later, through UpdateFlag.
    /// </summary>
    private void ChangeLanguage(ClickSenderEvent cse)
    {
        _pop_ups_controller.ShowPanel("language");
    }
    
}
