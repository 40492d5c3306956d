/*
 * Start shows a message for LevelModel.lost_reason_id, which covers the values 0 to 8, such as not
 * enough points, time over, or jokers used. Any other value leaves the label text unchanged.
 */
using UnityEngine;

public class Fail : MonoBehaviour {
	
	public GameObject fail_info;
	private UILabel fail_info_label;
	
	void Start () {
		fail_info_label = fail_info.GetComponent<UILabel>();
		// The branches are checked in order, and only the one matching the id sets the text.
		if(LevelModel.Instance.lost_reason_id == 0){
			fail_info_label.text = "You haven't collected enough points.";
		} else if(LevelModel.Instance.lost_reason_id == 1){
			fail_info_label.text = "You finished with not enough cards in deck";
		} else if(LevelModel.Instance.lost_reason_id == 2){
			fail_info_label.text = "The time is over";	
		} else if(LevelModel.Instance.lost_reason_id == 3){
			fail_info_label.text = "You finished with to much cards on table";
		} else if(LevelModel.Instance.lost_reason_id == 4){
			fail_info_label.text = "You haven't obtained streak long enough.";
		} else if(LevelModel.Instance.lost_reason_id == 5){
			fail_info_label.text = "You shouldn't use any joker to complete this level.";
		} else if(LevelModel.Instance.lost_reason_id == 6){
			fail_info_label.text = "Goals cards not collected.";
		} else if (LevelModel.Instance.lost_reason_id == 7) {
			fail_info_label.text = "You left cards on table.";
		} else if (LevelModel.Instance.lost_reason_id == 8) {
			fail_info_label.text = "You haven't collected any star.";
		}
	}
	
	
	void Update () {
	
	}
}
