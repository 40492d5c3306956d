/*
 * Two frames after Start, makes the background pixel-perfect, then one frame later doubles its
 * scale.
 */
using System.Collections;
using UnityEngine;

public class WildScrollButton : MonoBehaviour
{
	
	public UISprite background;
	
    void Start()
	{
		StartCoroutine(InitSize());
	}
	
	private IEnumerator InitSize()
	{
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		
		background.MakePixelPerfect();
		yield return new WaitForEndOfFrame();
		
		background.transform.localScale *= 2;
	}
	
}
