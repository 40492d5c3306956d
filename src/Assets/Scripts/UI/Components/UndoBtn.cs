/*
 * Controls the look and lock state of an undo button: gray and locked, normal, or showing a buy
 * icon, graying also when the player's cash is below the undo item's price. Awake starts it locked
 * and gray with the icon hidden; Init captures, a frame later, the base scale that Blink needs.
 */
using UnityEngine;
using System.Collections;

public class UndoBtn : MonoBehaviour
{
	public UISprite btn_go;
	public UISprite buy_icon_go;
	
	public ClickSender click_sender;
	
	private Vector3 base_scale;
	
	private bool _buy_mode = false;
	
	//
	// MonoBehaviour
	//
	private void Awake()
	{
		_buy_mode = false;
		buy_icon_go.enabled = false;
		
		// Replaces any inspector-assigned ClickSender with the one on this object; GrayMe sets its
		// lock.
		click_sender = gameObject.GetComponent<ClickSender>();
		
		GrayMe(true, true);
		
		StartCoroutine(Init());
	}
	
	private IEnumerator Init()
	{
		yield return new WaitForEndOfFrame();
		
		btn_go.MakePixelPerfect();
		
		base_scale = btn_go.transform.localScale;
	}
	
	//
	//	BUY mode
	//
	public void BuyMode()
	{
		buy_icon_go.enabled = true; 
		buy_icon_go.MakePixelPerfect();
		
		ItemVO vo = AppModel.Instance.items_library[AppConfig.BOOST_UNDO];
		if (PlayerModel.Instance.player.cash < vo.price)
			TweenColor.Begin(btn_go.gameObject, 0.01f, Color.gray);
	}
	
	//
	//	немодное состояние (нельзя пользоватся/купить)
	//
	public void GrayMe(bool b, bool first = false)
	{
		// Locking shows the buy icon and grays the button only if cash is short; with first, the
		// icon is hidden and gray is forced.
		if (b)
		{	
			buy_icon_go.enabled = true;
			buy_icon_go.MakePixelPerfect();
			
			ItemVO vo = AppModel.Instance.items_library[AppConfig.BOOST_UNDO];
			if (PlayerModel.Instance.player.cash < vo.price)
				TweenColor.Begin(btn_go.gameObject, 0.01f, Color.gray);
			
			if (first)
			{
				buy_icon_go.enabled = false;
				TweenColor.Begin(btn_go.gameObject, 0.01f, Color.gray);
			}
		}
		else
		{
			// Unlocking restores white and shows the icon only if BuyMode(true) was set.
			if (_buy_mode) 
			{
				buy_icon_go.enabled = true;
				buy_icon_go.MakePixelPerfect();
			}
			else
				buy_icon_go.enabled = false;
			
			TweenColor.Begin(btn_go.gameObject, 0.01f, Color.white);
		}
		click_sender.is_locked = b;
	}
	
	public void BuyMode(bool b)
	{
		_buy_mode = b;
		if (b)
		{
			buy_icon_go.enabled = true;
			buy_icon_go.MakePixelPerfect();
			
			ItemVO vo = AppModel.Instance.items_library[AppConfig.BOOST_UNDO];
			if (PlayerModel.Instance.player.cash < vo.price)
				TweenColor.Begin(btn_go.gameObject, 0.01f, Color.gray);
		}
		else
			buy_icon_go.enabled = false;
	}
	
	/// <summary>
	/// Pulses to 1.2 times base_scale over 0.2 s, and ScaleBack returns it; base_scale is zero
	/// until Init's frame has ended.
	/// </summary>
	public void Blink()
	{
		Vector3 scale = new Vector3();
		scale.x = base_scale.x*1.2f;
		scale.y = base_scale.y*1.2f;
		scale.z = base_scale.z*1.2f;
		TweenScale t = TweenScale.Begin(btn_go.gameObject, 0.2f, scale);
		t.onFinished += ScaleBack;
	}
	
	private void ScaleBack(UITweener ui_tween)
	{
		ui_tween.onFinished -= ScaleBack;
		
		Vector3 scale = new Vector3();
		scale.x = base_scale.x;
		scale.y = base_scale.y;
		scale.z = base_scale.z;
		TweenScale t = TweenScale.Begin(btn_go.gameObject, 0.2f, scale);
	}
}
