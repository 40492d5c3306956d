using UnityEngine;
using System.Collections;


// The icon of an incidental booster over a table card. IncidentalBoosterController shows it by enabling its
// UIPanel and runs the countdown on ring (fillAmount); each time it appears, the ring is full and the icon pops.
public class IBIcon : MonoBehaviour
{
	public UISprite ring;

	private UIPanel panel;
	private bool shown;

	void Start()
	{
		panel = GetComponent<UIPanel>();
	}

	void Update()
	{
		bool now_shown = panel != null && panel.enabled;
		// Pops only on the hidden-to-shown edge; shown holds last frame's state, so a panel left
		// enabled pops just once.
		if(now_shown && !shown)
		{
			ring.fillAmount = 1f;

			Hashtable hash = new Hashtable();
			hash.Add("amount", new Vector3(0.3f, 0.3f, 0f));
			hash.Add("time", 0.5f);
			iTween.PunchScale(gameObject, hash);
		}
		shown = now_shown;
	}
}
