using UnityEngine;

// The popup manager of the start and map scenes; adds the pre-level booster tutorial overlay.
public class PopUpsController : PopUpsControllerBase
{
	public PreLevelTutorialPanelManager tutorialPanel;

	// the device's back key: the turn-off message (quit, rate, like, contact, more games)
	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
			ShowPanel("turn_off");
	}

	protected override void Dress(GameObject panel, ClickSenderEvent cse, GameEventArgs gea)
	{
		base.Dress(panel, cse, gea);

		// "permanent_booster": the booster named by the event's id
		PermanentBoosterPanel permanent = panel.GetComponent<PermanentBoosterPanel>();
		if (permanent != null && cse != null && !string.IsNullOrEmpty(cse.id))
			permanent.DressMe(cse.id);

		// "pre_level_puzzle" / "pre_level_puzzle_tablet": the level chosen on the map (LevelModel)
		PreLevelPuzzle preLevel = panel.GetComponent<PreLevelPuzzle>();
		if (preLevel != null)
			preLevel.DressMe();
	}
}
