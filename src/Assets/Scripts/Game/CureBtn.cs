using UnityEngine;


// A "cure all" button of the level HUD (HUDGame.cure_1..3), bound by ActivateCure to the cure booster of one kind of
// obstacle. Its ClickSender (same object) carries the clicks to HUDGame.CureAction. Unused buttons stay hidden.
public class CureBtn : MonoBehaviour
{
	public UISprite icon;

	/// <summary>
	/// Hidden in the Inspector; HUDGame copies it into this button's ClickSender id.
	/// </summary>
	[HideInInspector]
	public string _cure_type;

	private bool _active;

	public bool isActive { get { return _active; } }

	void Start()
	{
		// A button activated before its first frame stays shown; only one never activated is
		// hidden here.
		if(!_active)
		{
			NGUITools.SetActive(gameObject, false);
		}
	}

	// Shows the button for the cure booster cure_type (AppConfig.BOOST_CURE_ALL_*).
	public void ActivateCure(string cure_type)
	{
		_cure_type = cure_type;
		_active = true;

		NGUITools.SetActive(gameObject, true);
		icon.spriteName = "booster_icon_" + cure_type;
		// A near-instant tween to white, which also undoes an earlier Disable.
		TweenColor.Begin(icon.gameObject, 0.01f, Color.white);
	}

	// No obstacle of its kind left: the button goes away.
	public void Deactivate()
	{
		_active = false;
		NGUITools.SetActive(gameObject, false);
	}

	// The player cannot pay for it: the icon turns gray.
	public void Disable()
	{
		TweenColor.Begin(icon.gameObject, 0.01f, Color.gray);
	}

	public void Undisable()
	{
		TweenColor.Begin(icon.gameObject, 0.01f, Color.white);
	}
}
