using UnityEngine;


// An effect that plays its sprite animation once from the start, then does its work (Finished) and goes away.
public class PlayOnceAnim : MonoBehaviour
{
	public UISpriteAnimation animAnim;

	private bool started;

	void Start()
	{
		Begin();
		// Restarts from the first frame; Update then waits for it to stop.
		animAnim.Reset(0);
		started = true;
	}

	void Update()
	{
		if(started)
		{
			if(!animAnim.isPlaying)
			{
				// Cleared first so Finished runs only once.
				started = false;
				Finished();
				Destroy(gameObject);
			}
		}
	}

	protected virtual void Begin()
	{
	}

	protected virtual void Finished()
	{
	}
}
