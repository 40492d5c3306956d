/*
 * Hides the wood sprite at a given index after moving it up by ten units times dialogsMulty.
 */
using UnityEngine;

public class CardWood : MonoBehaviour {
	
	public UISprite[] woods;
	
	private void RemoveFinished(int num)
	{
		
		woods[num].transform.localPosition += new Vector3(0, 10, 0) * AppConfig.Instance.dialogsMulty;
		woods[num].enabled = false;
	}
}
