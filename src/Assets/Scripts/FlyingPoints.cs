using UnityEngine;


// The score that rises from a removed card (Card moves it up); DressMe shows the points, then it fades out and
// goes away.
public class FlyingPoints : MonoBehaviour
{
	public UILabel label;

	public void DressMe(string points)
	{
		label.text = "+" + points;
		label.alpha = 1f;

		TweenAlpha ta = TweenAlpha.Begin(label.gameObject, 0.4f, 0f);
		// Fades over 0.4s after 0.5s, ending at 0.9s, just before the 1s destroy.
		ta.delay = 0.5f;

		Destroy(gameObject, 1f);
	}
}
