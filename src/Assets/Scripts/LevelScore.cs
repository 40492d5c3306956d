using UnityEngine;

public class LevelScore : MonoBehaviour {
	
	
	public GameObject l0_txt;
	
	

	
	private UILabel _l0_txt;
	
	// Use this for initialization
	void Start () {
		
		
		_l0_txt = l0_txt.GetComponent<UILabel>();
		
		_l0_txt.text = "0";
		
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	
    /// <summary>
    /// Shows "0" until the first call.
    /// </summary>
    public void UpdateScore(string s) {
		_l0_txt.text = s;
	}
	

}
