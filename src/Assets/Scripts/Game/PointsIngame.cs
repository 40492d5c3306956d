/*
 * Shows the in-game points label, starting at "0". SetPoints puts in the given text as it is. On
 * iPhone, one frame after Start, the icon moves 2 units left and 2 up.
 */
using UnityEngine;
using System.Collections;

public class PointsIngame : MonoBehaviour
{
    public UILabel   number;
    public UISprite icon;
    
	void Start()
    {
		this.number.text = "0";
		StartCoroutine(Init());
	}
	
	private IEnumerator Init()
	{
		yield return new WaitForEndOfFrame();
		if(Application.platform == RuntimePlatform.IPhonePlayer)
		{	
			icon.transform.localPosition += new Vector3(-2,2,0);	
		}
	}
	
	public void SetPoints(string num)
	{
		this.number.text = num;
	}
	
}
