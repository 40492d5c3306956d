/*
 * Forwards a click to the pre-level tutorial panel with the target field, action step and target
 * type stored on this object.
 */
using UnityEngine;

public class TutorialCircleManager : MonoBehaviour 
{
	public PreLevelTutorialPanelManager panelManager;
	[HideInInspector]
	public int targetField;
	[HideInInspector]
	public string actionStep;
	[HideInInspector]
	public string targetType;

	public void OnClick()
	{
		panelManager.BoxClicked(targetField, actionStep, targetType);
	}
}
