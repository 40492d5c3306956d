// Stand-in for NGUI, written from the game's calls: UIGrid, UIScrollBar, UISlider, UICheckbox, UISpriteAnimation.
using UnityEngine;

// Lays out its active children in child order, one cell each: in a row, or in a column (Inspector: arrangement),
// wrapping after maxPerLine cells when that is set.
public class UIGrid : MonoBehaviour
{
	public enum Arrangement { Horizontal, Vertical }

	public Arrangement arrangement = Arrangement.Horizontal;
	public int maxPerLine;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool repositionNow;

	void Start() { Reposition(); }

	void Update()
	{
		if (repositionNow)
		{
			repositionNow = false;
			Reposition();
		}
	}

	public void Reposition()
	{
		int i = 0;
		for (int c = 0; c < transform.childCount; c++)
		{
			Transform t = transform.GetChild(c);
			if (!t.gameObject.activeSelf)
				continue;
			int along = maxPerLine > 0 ? i % maxPerLine : i, across = maxPerLine > 0 ? i / maxPerLine : 0;
			float z = t.localPosition.z;
			t.localPosition = arrangement == Arrangement.Horizontal
				? new Vector3(along * cellWidth, -across * cellHeight, z)
				: new Vector3(across * cellWidth, -along * cellHeight, z);
			i++;
		}
	}
}

public class UIScrollBar : MonoBehaviour
{
	public UISprite background;
	public UISprite foreground;
	float mScroll;

	public float scrollValue { get { return mScroll; } set { mScroll = Mathf.Clamp01(value); } }
}

public class UISlider : MonoBehaviour
{
	float mValue = 1f;

	public float sliderValue { get { return mValue; } set { mValue = Mathf.Clamp01(value); } }
}

// A click toggles it; a change of state sends functionName (Inspector) to eventReceiver with the new state.
public class UICheckbox : MonoBehaviour
{
	public GameObject eventReceiver;
	public string functionName = "OnActivate";
	bool mChecked;

	public bool isChecked
	{
		get { return mChecked; }
		set
		{
			if (mChecked == value)
				return;
			mChecked = value;
			if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
				eventReceiver.SendMessage(functionName, value, SendMessageOptions.DontRequireReceiver);
		}
	}

	void OnClick() { isChecked = !isChecked; }
}

// Plays the frames of its sprite at framesPerSecond: frames (Inspector) are the atlas's sprite names of the
// animation; without them it counts 8 frames and leaves the sprite's name alone. It stops at the last frame
// unless loop is set.
public class UISpriteAnimation : MonoBehaviour
{
	const int DefaultFrames = 8;

	public int framesPerSecond = 30;
	public bool loop;
	public string[] frames;
	public int mIndex;
	bool mActive = true;
	float mDelta;
	UISprite mSprite;

	public bool isPlaying { get { return mActive; } }

	int FrameCount { get { return frames != null && frames.Length > 0 ? frames.Length : DefaultFrames; } }

	public void Reset(int frame)
	{
		mActive = true;
		mDelta = 0f;
		mIndex = Mathf.Clamp(frame, 0, FrameCount - 1);
		Show();
	}

	void Update()
	{
		if (!mActive || framesPerSecond <= 0)
			return;
		mDelta += Time.deltaTime;
		float rate = 1f / framesPerSecond;
		while (mActive && mDelta >= rate)
		{
			mDelta -= rate;
			if (mIndex + 1 < FrameCount)
				mIndex++;
			else if (loop)
				mIndex = 0;
			else
				mActive = false;
			Show();
		}
	}

	void Show()
	{
		if (frames == null || frames.Length == 0)
			return;
		if (mSprite == null)
			mSprite = GetComponent<UISprite>();
		if (mSprite != null)
			mSprite.spriteName = frames[mIndex];
	}
}
