using UnityEngine;

// Places its panel relative to the screen when enabled: screenPosition is a share of the screen from its centre.
public class PanelPositionInit : MonoBehaviour
{
	public Vector2 screenPosition;

	void OnEnable()
	{
		Vector3 position = transform.localPosition;
		position.x = Screen.width * screenPosition.x * AppConfig.Instance.pixelSize;
		position.y = Screen.height * screenPosition.y * AppConfig.Instance.pixelSize;
		transform.localPosition = position;
	}
}
