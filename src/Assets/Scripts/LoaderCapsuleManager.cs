using UnityEngine;

// The loading bar of the login screen: its fill runs up to currentScore (0..100).
public class LoaderCapsuleManager : MonoBehaviour
{
	public UISprite fill;
	public int currentScore;

	private float _shown;

	public void Reset()
	{
		currentScore = 0;
		_shown = 0f;
	}

	void Update()
	{
		// The fill rises at 100 units per second and never passes currentScore. Lowering
		// currentScore drops it at once.
		_shown = Mathf.Min(_shown + 100f * Time.deltaTime, currentScore);
		if (fill != null)
			fill.fillAmount = _shown / 100f;
	}
}
