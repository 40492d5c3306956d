using UnityEngine;

// The hint bubble beside a task's icon: TweenMe shows it, UntweenMe hides it.
public class TaskHint : MonoBehaviour
{
	public UILabel label;

	public void SetLabel(string text)
	{
		label.text = text;
		transform.localScale = Vector3.zero;
	}

	public void TweenMe()
	{
		TweenScale.Begin(gameObject, 0.2f, Vector3.one);
	}

	public void UntweenMe()
	{
		TweenScale.Begin(gameObject, 0.2f, Vector3.zero);
	}
}
