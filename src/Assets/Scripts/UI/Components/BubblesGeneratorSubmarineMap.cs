using UnityEngine;

// Lets bubbles rise from the submarine on the map: from position, at depth deep, while allowGeneration.
public class BubblesGeneratorSubmarineMap : MonoBehaviour
{
	public GameObject bubble_pf;
	public float interval = 0.5f;
	public bool allowGeneration;
	public int deep;
	public Vector3 position;

	private float _next;

	void Update()
	{
		if (!allowGeneration || bubble_pf == null || Time.time < _next)
			return;
		// Counted from now, not from the last due time, so a slow frame spawns one bubble, never a
		// burst.
		_next = Time.time + interval;
		GameObject bubble = NGUITools.AddChild(gameObject, bubble_pf);
		bubble.transform.localPosition = position;
		bubble.GetComponent<UISprite>().depth = deep;
		TweenPosition.Begin(bubble, 2f, position + new Vector3(0f, 60f, 0f) * AppConfig.Instance.dialogsMulty);
		// Lifetime matches the 2-second rise, so each bubble is removed as it tops out.
		Destroy(bubble, 2f);
	}
}
