/*
 * Pages through a storyboard of numbered images, each paired with a localized caption keyed by its
 * number. Start shows caption 1. A coroutine then waits a frame, loads image 1, wires the close
 * and arrow buttons, places them at the screen edges and sets the caption width, and finally hides
 * the left arrow. The arrows move the shared index within 1 to totalImages, hiding the arrow that
 * has reached its end and showing the other. MoveCore reloads the image and caption for the new
 * index, and closing loads the map scene.
 */
using UnityEngine;
using System.Collections;

public class Story : MonoBehaviour 
{
	public StoryImg storyImage;
	public GameObject close_btn_go;
	public GameObject arrow_left_btn_go;
	public GameObject arrow_right_btn_go;
	public GameObject label_1_go;
	public GameObject waiting_go;

	private GameObject[] _imgs;
	/// <summary>
	/// One-based index of the shown image, kept between 1 and totalImages; it also forms the
	/// caption key, e.g. "story_board_3".
	/// </summary>
	private int _current_img;
	private int totalImages = 6; //change this no of bg when size is changed
	
	void Start()
	{
		_current_img = 1;
		UILabel label = this.label_1_go.GetComponent<UILabel>();
		label.text = TextUtil.Instance.GetText("story_board_" + _current_img);
		label.MakePixelPerfect();
		StartCoroutine(this.SetPositions());
	}
	
	private IEnumerator SetPositions()
	{
		yield return new WaitForEndOfFrame();
		this.storyImage.DownloadImg(_current_img);
		yield return new WaitForEndOfFrame();

		ClickSender click_sender = this.close_btn_go.GetComponent<ClickSender>();
		click_sender.DoubleHitArea();
		click_sender.MouseClick += CloseMe;

		click_sender = this.arrow_right_btn_go.GetComponent<ClickSender>();
		click_sender.DoubleHitArea();
		click_sender.MouseClick += GoRight;

		click_sender = this.arrow_left_btn_go.GetComponent<ClickSender>();
		click_sender.DoubleHitArea();
		click_sender.MouseClick += GoLeft;

		Vector3 pos = this.close_btn_go.transform.localPosition;
		pos.x = Screen.width * 0.5f * AppConfig.Instance.pixelSize - 40f * AppConfig.Instance.dialogsMulty;
		pos.y = Screen.height * 0.5f * AppConfig.Instance.pixelSize - 40f * AppConfig.Instance.dialogsMulty;
		this.close_btn_go.transform.localPosition = pos;
		
		pos = this.arrow_left_btn_go.transform.localPosition;
		// The left arrow sits 60 scaled units inside the left edge. For example, width 800,
		// pixelSize 1 and dialogsMulty 1 give x = -340.
		pos.x = - Screen.width * 0.5f * AppConfig.Instance.pixelSize + 60f * AppConfig.Instance.dialogsMulty;
		pos.y = 0f;
		this.arrow_left_btn_go.transform.localPosition = pos;
		
		pos = this.arrow_right_btn_go.transform.localPosition;
		pos.x = Screen.width * 0.5f * AppConfig.Instance.pixelSize - 60f * AppConfig.Instance.dialogsMulty;
		pos.y = 0f;
		this.arrow_right_btn_go.transform.localPosition = pos;
		
		pos = this.label_1_go.transform.localPosition;
		pos.y = - Screen.height * 0.5f * AppConfig.Instance.pixelSize + 70f * AppConfig.Instance.dialogsMulty;
		this.label_1_go.transform.localPosition = pos;
		
		
		UILabel ui_label = this.label_1_go.GetComponent<UILabel>();
		// The caption wraps at 70% of the screen width in local units, e.g. 560 for 800 pixels at
		// pixelSize 1.
		ui_label.lineWidth = Mathf.RoundToInt(Screen.width * AppConfig.Instance.pixelSize * 0.7f);
		
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		
		// The story opens on image 1, so there is no earlier page for the left arrow to reach.
		NGUITools.SetActive(this.arrow_left_btn_go, false);
	}
	
	private void GoRight(ClickSenderEvent cse)
	{
		_current_img++;
		// The clamp holds the index at totalImages if the right arrow fires on the last image.
		if (_current_img > totalImages)
		{
			_current_img =  totalImages;
		}
		if (_current_img == totalImages)
		{
			NGUITools.SetActive(this.arrow_right_btn_go, false);
		}
		NGUITools.SetActive(this.arrow_left_btn_go, true);
		this.MoveCore();
	}
	
	private void GoLeft(ClickSenderEvent cse)
	{
		_current_img--;
		if (_current_img < 1)
		{
			_current_img = 1;
		}
		if (_current_img == 1)
		{
			NGUITools.SetActive(this.arrow_left_btn_go, false);
		}
		NGUITools.SetActive(this.arrow_right_btn_go, true);
		this.MoveCore();
	}
	
	private void MoveCore()
	{
		this.storyImage.DownloadImg(_current_img);
		UILabel ui_label = this.label_1_go.GetComponent<UILabel>();
		ui_label.text = TextUtil.Instance.GetText("story_board_" + _current_img);
	}
	
	private void CloseMe(ClickSenderEvent cse)
	{
		Application.LoadLevel("MapScene");
	}
}
