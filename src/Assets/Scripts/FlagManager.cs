/*
 * A flag button that switches the game language when clicked. It checks that its language is a key
 * in AppConfig's language table and saves the choice. It then destroys the named model and
 * controller objects and reloads the "Start" scene. Init scales the flag and its collider by the
 * dialog multiplier, and InitColor makes the title white for the active language and yellow for
 * the others.
 */
using UnityEngine;

public class FlagManager : MonoBehaviour {
	
    public UITexture texture;
	public UILabel title;
	
	public string language;
	private SettingsDialogNew dialog;
	
	void OnClick(){
		
    	string l = string.Empty;
    	// l stays empty when language is not a key, which sends an error stat and returns early.
    	foreach (System.Collections.Generic.KeyValuePair<string, string> elem in AppConfig.Instance.languages) {
    		if (elem.Key == language)
    		{
    			l = elem.Key;
    			break;
    		}
    	}
    	
    	if (string.IsNullOrEmpty(l))
    	{
    		AppModel.Instance.SendStats_error("map", "[FlagManager] Cannot find languge by this.language [" + language + "]");
    		return;	
    	}
    
    	// Clicking the flag of the language already in use does nothing.
    	if ( TextUtil.Instance.current_language != language)
    	{
	        TextUtil.Instance.current_language = l;
	        // The preference key includes the app version, so a saved choice is tied to that
	        // version.
	        PlayerPrefs.SetString("s_t_lang" + AppConfig.Instance.app_version, TextUtil.Instance.current_language);
	        
	        // GameObject.Find returns null when an object is absent, so each Destroy may receive
	        // null.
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
	        go = GameObject.Find("_FacebookController");
	        GameObject.Destroy(go);
	
	        Application.LoadLevel("Start");
	    }
	}

    public void Init(SettingsDialogNew sdialog)
	{
        dialog = sdialog;
		// The texture is scaled by half the multiplier; with a multiplier of 2 the scale stays the
		// same.
		texture.transform.localScale *= AppConfig.Instance.dialogsMulty * 0.5f;
		// With a multiplier of 2 the collider becomes 300 by 100 by 2, since the z size is scaled
		// too.
		GetComponent<BoxCollider>().size = new Vector3(150, 100, 1) *AppConfig.Instance.dialogsMulty;
        title.text = "";
	}
	
    public void InitColor()
    {
        if ( TextUtil.Instance.current_language == language)
            title.color = Color.white;
        else
            title.color = Color.yellow;
    }
}
