/*
 * Makes the cobweb sprite pixel-perfect and places it at a fixed offset scaled by dialogsMulty.
 */
using UnityEngine;


public class Cobweb : MonoBehaviour
{
	public UISprite cobweb_pf;
	
	void Start()
	{
		cobweb_pf.MakePixelPerfect();
		
		transform.localPosition = new Vector3(-6, -35, 0) * AppConfig.Instance.dialogsMulty;
	}
}
