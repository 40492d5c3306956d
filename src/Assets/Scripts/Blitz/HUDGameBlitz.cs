using UnityEngine;


// The blitz part of the level HUD: blitz tables have no obstacles nor goals, so in a blitz level it hides the HUD
// objects only puzzle levels use (puzzle_only: the cure buttons, the wild cards cubby...).
public class HUDGameBlitz : MonoBehaviour
{
	public GameObject[] puzzle_only;

	void Start()
	{
		// Runs once, at start. With no level loaded or any mode but blitz, every object is left as
		// it is.
		if(puzzle_only == null || LevelModel.Instance.level == null || LevelModel.Instance.level.mode != "blitz")
		{
			return;
		}

		for(int i = 0; i < puzzle_only.Length; i++)
		{
			NGUITools.SetActive(puzzle_only[i], false);
		}
	}
}
