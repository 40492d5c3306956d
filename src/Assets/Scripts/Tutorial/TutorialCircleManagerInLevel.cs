/*
 * Forwards a click to the in-level TutorialPanelManager with the target field, action step and
 * target type stored on this object.
 */
using UnityEngine;
using AssemblyCSharp;

public class TutorialCircleManagerInLevel : MonoBehaviour 
{
	public TutorialPanelManager panelManager;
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
