/*
 * Shows the current level number and, after the first frame, shrinks the background to 90 percent
 * of its scale.
 */
using UnityEngine;
using System.Collections;

using AssemblyCSharp;

public class LevelNumberIngame : MonoBehaviour 
{
	public UILabel number;
	public UISprite background;

	void Start ()
	{
		number.text = LevelModel.Instance.level.number.ToString();

		StartCoroutine(Init());
	}

	private IEnumerator Init()
	{
		yield return new WaitForEndOfFrame();
		
		background.transform.localScale *= 0.9f;
	}
}
