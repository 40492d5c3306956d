// Stand-in for NGUI, written from the game's calls: UICamera, the touch that the Player and the tests deliver.
// NGUI sends OnPress(true), OnPress(false), then OnClick (and OnDoubleClick for a quick second click) to the
// object under the touch; here the caller names
// the object. Only an active object whose collider (if it has one) is enabled receives the touch.
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public static Vector2 lastTouchPosition;
	static GameObject mPressed, mLastClicked;
	static float mLastClickTime = -1f;

	// A tap: press and release on target. False if target can't receive it (inactive, or its collider disabled).
	public static bool Click(GameObject target)
	{
		if (!Press(target, true))
			return false;
		Press(target, false);
		return true;
	}

	// A press, or the release that ends it: OnPress(false), then OnClick when target is the pressed object and
	// still receives touches. False if target is inactive (or, for a press, its collider is disabled).
	// A long press: Press(target, true), step the frames, Press(target, false).
	public static bool Press(GameObject target, bool pressed)
	{
		if (pressed)
		{
			if (!Receives(target))
				return false;
			lastTouchPosition = target.transform.position;
			mPressed = target;
			target.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
			return true;
		}
		bool same = mPressed != null && mPressed == target;
		mPressed = null;
		if (target == null || !target.activeInHierarchy)
			return false;
		target.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
		if (same && Receives(target))
		{
			target.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
			// a second click on the same object within a quarter second is also a double click
			if (mLastClicked == target && Time.time - mLastClickTime < 0.25f)
				target.SendMessage("OnDoubleClick", null, SendMessageOptions.DontRequireReceiver);
			mLastClicked = target;
			mLastClickTime = Time.time;
		}
		return true;
	}

	static bool Receives(GameObject target)
	{
		if (target == null || !target.activeInHierarchy)
			return false;
		Collider c = target.GetComponent<Collider>();
		return c == null || c.enabled;
	}
}
