/*
 * Drives one task icon: it shows or hides the task symbol with its label text, and switches
 * between completed, failed and neutral marks. The text passed to LabelValue is kept, so ShowIcon
 * can restore it after HideIcon blanks it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TaskIcon : MonoBehaviour 
{
	public GameObject task_symbol;
	public GameObject completed_sign;
	public GameObject failed_sign;
	public GameObject label_txt;
	
	private string _label;
	
	void Start ()
	{
		StartCoroutine(Init());
	}
	
	/// <summary>
	/// Waits until the screen height is known and the fonts are ready, then ends without doing
	/// anything else.
	/// </summary>
	IEnumerator Init()
	{
		while(AppConfig.Instance.screenHeight == 0 || !AppConfig.Instance.fontsAreReady)
		{
			yield return new WaitForEndOfFrame();
		}
	}
	
	public void HideIcon()
	{
		NGUITools.SetActive(task_symbol, false);
		// label_txt is optional. When it is null, only the symbol is toggled, and LabelValue
		// stores nothing.
		if(label_txt != null)
		{
			UILabel label_txt_label = label_txt.GetComponent<UILabel>();
			label_txt_label.text = string.Empty;
		}
	}
	
	public void ShowIcon()
	{
		NGUITools.SetActive(task_symbol, true);
		if(label_txt != null)
		{
			UILabel label_txt_label = label_txt.GetComponent<UILabel>();
			label_txt_label.text = _label;
		}
	}
	
	public void Completed()
	{
		NGUITools.SetActive(completed_sign, true);
		NGUITools.SetActive(failed_sign, false);
	}
	
	public void Failed()
	{
		NGUITools.SetActive(completed_sign, false);
		NGUITools.SetActive(failed_sign, true);
	}
	
	public void Normal()
	{
		NGUITools.SetActive(completed_sign, false);
		NGUITools.SetActive(failed_sign, false);
	}
	
	public void LabelValue(string s)
	{	
		if(label_txt != null)
		{
			UILabel label_txt_label = label_txt.GetComponent<UILabel>();
			label_txt_label.text = s;
			_label = s;
		}
	}
}
