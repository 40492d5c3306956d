// Stand-in for NGUI, written from the game's calls: UITweener and the tweens of position, scale, rotation, alpha and colour.
// A tween runs in Update: after delay it moves its property from `from` to `to` over duration, eased by method;
// at the end it sets `to`, disables itself, then calls onFinished and sends callWhenFinished to eventReceiver.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Method { Linear, EaseIn, EaseOut, EaseInOut }

	public delegate void OnFinished(UITweener tween);

	public Method method = Method.Linear;
	public float delay;
	public float duration = 1f;
	public OnFinished onFinished;
	public GameObject eventReceiver;
	public string callWhenFinished;
	float mElapsed;

	// Back to the start: the property takes `from`, and the tween runs again (after its delay) once enabled.
	public void Reset()
	{
		mElapsed = 0f;
		Apply(0f);
	}

	void Update()
	{
		mElapsed += Time.deltaTime;
		if (mElapsed < delay)
			return;
		float f = duration > 0f ? (mElapsed - delay) / duration : 1f;
		if (f < 1f)
		{
			Apply(Ease(f));
			return;
		}
		Apply(1f);
		enabled = false;
		if (onFinished != null)
			onFinished(this);
		if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
			eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
	}

	float Ease(float f)
	{
		switch (method)
		{
			case Method.EaseIn: return f * f;
			case Method.EaseOut: return 1f - (1f - f) * (1f - f);
			case Method.EaseInOut: return f * f * (3f - 2f * f);
			default: return f;
		}
	}

	internal abstract void Apply(float factor);

	// What every Begin does: the tween of type T on go (added if missing) restarts now over duration.
	internal static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T tween = go.GetComponent<T>() ?? go.AddComponent<T>();
		tween.duration = duration;
		tween.mElapsed = 0f;
		tween.onFinished = null;
		tween.eventReceiver = null;
		tween.callWhenFinished = null;
		tween.enabled = true;
		return tween;
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from, to;

	internal override void Apply(float f) { transform.localPosition = Vector3.Lerp(from, to, f); }

	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
	{
		TweenPosition tween = Begin<TweenPosition>(go, duration);
		tween.from = go.transform.localPosition;
		tween.to = pos;
		return tween;
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one, to = Vector3.one;

	internal override void Apply(float f) { transform.localScale = Vector3.Lerp(from, to, f); }

	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale tween = Begin<TweenScale>(go, duration);
		tween.from = go.transform.localScale;
		tween.to = scale;
		return tween;
	}
}

// from and to are Euler angles.
public class TweenRotation : UITweener
{
	public Vector3 from, to;

	internal override void Apply(float f) { transform.localRotation = Quaternion.Lerp(Quaternion.Euler(from.x, from.y, from.z), Quaternion.Euler(to.x, to.y, to.z), f); }

	public static TweenRotation Begin(GameObject go, float duration, Quaternion rot)
	{
		TweenRotation tween = Begin<TweenRotation>(go, duration);
		tween.from = go.transform.localRotation.eulerAngles;
		tween.to = rot.eulerAngles;
		return tween;
	}
}

// Works on the widget of its object, else on its panel.
public class TweenAlpha : UITweener
{
	public float from = 1f, to = 1f;
	float mAlpha = 1f;

	internal float value
	{
		get
		{
			UIWidget w = GetComponent<UIWidget>();
			if (w != null)
				return w.alpha;
			UIPanel p = GetComponent<UIPanel>();
			return p != null ? p.alpha : mAlpha;
		}
		set
		{
			mAlpha = value;
			UIWidget w = GetComponent<UIWidget>();
			UIPanel p = GetComponent<UIPanel>();
			if (w != null)
				w.alpha = value;
			else if (p != null)
				p.alpha = value;
		}
	}

	internal override void Apply(float f) { value = Mathf.Lerp(from, to, f); }

	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha tween = Begin<TweenAlpha>(go, duration);
		tween.from = tween.value;
		tween.to = alpha;
		return tween;
	}
}

// Works on the colour of the widget of its object.
public class TweenColor : UITweener
{
	public Color from = Color.white, to = Color.white;

	internal override void Apply(float f)
	{
		UIWidget w = GetComponent<UIWidget>();
		if (w != null)
			w.color = Color.Lerp(from, to, f);
	}

	public static TweenColor Begin(GameObject go, float duration, Color color)
	{
		TweenColor tween = Begin<TweenColor>(go, duration);
		UIWidget w = go.GetComponent<UIWidget>();
		tween.from = w != null ? w.color : color;
		tween.to = color;
		return tween;
	}
}
