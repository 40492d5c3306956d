/*
 * A gate object that can be hidden or shown and, when asked, shows a tutorial arrow that points at
 * itself.
 */
using UnityEngine;
using System.Collections;

public class Gate : MonoBehaviour 
{
	public GameObject gate;
	public GameObject arrow_go;

	private int _move;
	private GameObject createdArrow;

	public void ShowTutorial()
	{
		StartCoroutine(ShowTutorialDo());
	}

	/// <summary>
	/// After one second, creates the arrow only if none exists and places it 100 units up, scaled
	/// by dialogsMulty. After one more frame it shifts the arrow by (10, 20), scaled the same way.
	/// </summary>
	private IEnumerator ShowTutorialDo()
	{
		yield return new WaitForSeconds(1);

		if (createdArrow == null) 
		{
			yield return new WaitForEndOfFrame ();

			createdArrow = NGUITools.AddChild(gameObject, arrow_go);

			createdArrow.transform.localPosition = new Vector3(0, 100*AppConfig.Instance.dialogsMulty, 0);

			TutorialView tutManager =  createdArrow.GetComponent<TutorialView>();

			tutManager.DressMe(TextUtil.Instance.GetText("Tutorial.Text.Touch"), -1, gameObject, gameObject);
			NGUITools.SetActive(createdArrow, true);

			yield return new WaitForEndOfFrame();

			createdArrow.transform.localPosition += new Vector3(10f,20f,0f) * AppConfig.Instance.dialogsMulty;
		}
	}

	public void Lock()
	{
		NGUITools.SetActive(gameObject, false);

	}

	public void Unlock()
	{
		NGUITools.SetActive(gameObject, true);
	}
}
