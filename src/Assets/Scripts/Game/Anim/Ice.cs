using UnityEngine;
using System.Collections;


// Ice on a card. It takes as many cure steps as the level has ice-cure cards (LevelModel.iceCures, counted while
// the table is built); each step cracks it, the last one frees the card. CureAnim breaks it and removes it.
public class Ice : MonoBehaviour
{
	public UISprite ice_pf;

	/// <summary>
	/// -1 means not read yet; the step count is taken from the level on the first Cure.
	/// </summary>
	private int steps_total = -1;
	private int steps_left;
	private bool cured;
	private bool breaking;

	public bool Cured { get { return cured; } }

	void Start()
	{
		ice_pf.MakePixelPerfect();
	}

	// Takes steps cure steps off; true when the ice is gone.
	public bool Cure(int steps)
	{
		if(cured)
		{
			return true;
		}

		if(steps_total < 0)
		{
			// At least one step, even in a level counting no cure cards.
			steps_total = Mathf.Max(1, LevelModel.Instance.iceCures);
			steps_left = steps_total;
		}

		// Extra steps clamp to 0.
		steps_left -= steps;
		if(steps_left <= 0)
		{
			steps_left = 0;
			cured = true;
		}
		else
		{
			// cracked: thinner ice, and a knock
			ice_pf.alpha = 0.5f + 0.5f * steps_left / steps_total;

			Hashtable hash = new Hashtable();
			hash.Add("amount", new Vector3(0.15f, 0.15f, 0f));
			hash.Add("time", 0.4f);
			iTween.PunchScale(ice_pf.gameObject, hash);
		}

		return cured;
	}

	// The ice breaks: it grows, fades out, and the container goes away.
	public void CureAnim()
	{
		cured = true;
		steps_left = 0;

		// Repeated calls only mark it cured; the break plays once.
		if(breaking)
		{
			return;
		}
		breaking = true;

		TweenAlpha.Begin(ice_pf.gameObject, 0.4f, 0f);
		TweenScale.Begin(ice_pf.gameObject, 0.4f, ice_pf.transform.localScale * 1.3f);
		// Goes just after the 0.4s tweens end.
		Destroy(gameObject, 0.45f);
	}
}
