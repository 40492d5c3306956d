/*
 * Shows the overlay at full alpha at once and fades it out frame by frame, keeping isActive in
 * step. Show and FadeOut stop running coroutines first, so a new call cancels a pending fade.
 */
using System.Collections;
using UnityEngine;

// The "please wait" overlay shown during server calls, with or without its dark background.
public class WaitingManager : MonoBehaviour
{
	public GameObject back;
	public UIPanel panel;
	public bool isActive;

	public void FadeIn()
	{
		Show(true);
	}

	public void FadeInNoBack()
	{
		Show(false);
	}

	public void FadeOut(float speed = 0.04f, float delay = 0f)
	{
		// Coroutines can't start on an inactive object, so this branch only clears the flag.
		if (!gameObject.activeInHierarchy)
		{
			isActive = false;
			return;
		}
		StopAllCoroutines();
		StartCoroutine(Hide(speed, delay));
	}

	public void FadeOutNoBack(float speed, float delay)
	{
		FadeOut(speed, delay);
	}

	private void Show(bool withBack)
	{
		isActive = true;
		NGUITools.SetActive(gameObject, true);
		StopAllCoroutines();
		if (back != null)
			NGUITools.SetActive(back, withBack);
		if (panel != null)
			panel.alpha = 1f;
	}

	private IEnumerator Hide(float speed, float delay)
	{
		yield return new WaitForSeconds(delay);
		while (panel != null && panel.alpha > 0f)
		{
			// At the default speed of 0.04 per frame, the fade from 1 takes about 25 frames.
			panel.alpha -= speed;
			yield return null;
		}
		isActive = false;
		NGUITools.SetActive(gameObject, false);
	}
}
