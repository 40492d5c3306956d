/*
 * Declares a public sprite reference and three private fields, with no methods.
 */
using UnityEngine;

public class ViewFinderManager : MonoBehaviour
{
	public UISprite sprite;
	
	private int shakeCounter = 0;
	private bool isBlack = false;
	private float delta = -0.003f;
}
