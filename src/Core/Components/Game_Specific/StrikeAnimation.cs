using UnityEngine;

// The streak's flame: shown while enabled, the bigger the longer the streak (power).
public class StrikeAnimation : MonoBehaviour
{
	public UISprite flame;
	public int power;

	void OnEnable()
	{
		NGUITools.SetActive(flame.gameObject, true);
	}

	void Update()
	{
		flame.transform.localScale = Vector3.one * (1f + 0.05f * Mathf.Min(power, 20));
	}

	void OnDisable()
	{
		NGUITools.SetActive(flame.gameObject, false);
	}
}
