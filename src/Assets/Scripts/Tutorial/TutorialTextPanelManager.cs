/*
 * A tutorial text box with a title and a description whose size and layout scale with
 * AppConfig.dialogsMulty.
 */
using UnityEngine;

public class TutorialTextPanelManager : MonoBehaviour 
{
	public UILabel 		title; 
	public UILabel      description; 
	public UISprite     background;

	private bool        needMouse = false;
	private bool        currentStatus = false;
	private float       mouseLastTimeSwitch;
	private float       mouseDeltaTimeSwitch = 0.7f;


	/// <summary>
	/// With dialogsMulty at 1.5, the background becomes 420 by 180, the title sits at y 45 and the
	/// description at y -15. Both line widths also grow by half, rounded to whole numbers.
	/// </summary>
	void Start() 
	{
		background.transform.localScale = new Vector3(280f, 120f , 1) * AppConfig.Instance.dialogsMulty;

		title.transform.localPosition = new Vector3(0, 30,-1) * AppConfig.Instance.dialogsMulty;
		description.transform.localPosition = new Vector3(0, -10,-1) * AppConfig.Instance.dialogsMulty;
		title.lineWidth = Mathf.RoundToInt(title.lineWidth * AppConfig.Instance.dialogsMulty);
		description.lineWidth = Mathf.RoundToInt(description.lineWidth * AppConfig.Instance.dialogsMulty);
	}




	public void SetTitle(string text)
	{
		title.text = text; 
		title.MakePixelPerfect();
	}


	public void SetDescription(string text)
	{
		description.text = text; 
		description.MakePixelPerfect();
	}
}
