/*
 * Once the first frame ends, moves itself to half the screen width and minus half the screen
 * height, scaled by pixelSize. A double click toggles the on-screen Console and stores the choice
 * in PlayerPrefs under "console".
 */
using UnityEngine;
using System.Collections;

public class ConsoleSwitcher : MonoBehaviour 
{
	void Start()
	{
		StartCoroutine(Init());
	}

	private IEnumerator Init()
	{
		yield return new WaitForEndOfFrame();

		transform.localPosition = new Vector3(Screen.width *0.5f *AppConfig.Instance.pixelSize,
		                                      -Screen.height*0.5f*AppConfig.Instance.pixelSize,
		                                      -10f);
	}

	private void OnDoubleClick()
	{
		GameObject ui_root = GameObject.Find("UI Root (2D)");
		Console cns = ui_root.GetComponent<Console>();

		// A missing key counts as off, so the first double click turns the console on.
		if(PlayerPrefs.HasKey("console") && PlayerPrefs.GetInt("console") == 1)
		{
			cns.enabled = false;
			PlayerPrefs.SetInt("console", 0);
		}
		else
		{
			cns.enabled = true;
			PlayerPrefs.SetInt("console", 1);
			AppConfig.Instance.timeConsoleEnabled = true;
		}
	}
}
