/*
 * Displays the points multiplier as "x" followed by a number; Start shows the current level number
 * until UpdateMe or Reset writes.
 */
using UnityEngine;

public class PointsMultiplier : MonoBehaviour {
	
	
	public GameObject l0_txt;
	
	

	
	private UILabel _l0_txt;
	
	// Use this for initialization
	void Start () {
		
		
		_l0_txt = l0_txt.GetComponent<UILabel>();
		
		_l0_txt.text = ""+LevelModel.Instance.current_level;
		
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void UpdateMe(float multiplier, float serie){
		// Above the streak border the shown value is the multiplier times 10. A streak from 2 up
		// to the border uses the coefficient plus one step per streak beyond 2, so streak 4 shows
		// multiplier*(coefficient+2*step).
		if (serie > AppConfig.Instance.STREAK_MULTIPLIER_BORDER) {
			_l0_txt.text = "x" + multiplier*10;
		}
		else {
			if (serie > 1) {
				_l0_txt.text = "x" + multiplier*(AppConfig.Instance.POINTS_COEFFICIENT+(serie-2)*AppConfig.Instance.POINTS_STEP);
			}
			else {
				_l0_txt.text = "x" + multiplier;
			}	
		}

	}

	public void Reset(){
		_l0_txt.text = "x" + 1;
	}

}
