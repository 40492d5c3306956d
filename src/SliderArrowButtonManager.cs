using UnityEngine;

/// <summary>
/// Manages events for the left and right arrows of a scroll bar, increasing and decreasing the scroll value
/// </summary>
public class SliderArrowButtonManager : MonoBehaviour 
{
	#region Properties
	
	public UIScrollBar scrollBar;
	public int direction;
	
	private float touchStarted;
	
	private float step = 0.1f;
	private float touchDelta = 0.2f;
	
	#endregion
	
	private void OnClick()
	{
		scrollBar.scrollValue += this.step * direction;
	}
	
	private void OnPress(bool isDown)
	{
		if(isDown) this.touchStarted = Time.time;
		else this.touchStarted = 0.0f;
	}
	
	private void Update()
	{
		if(this.touchStarted > 0.0f && Time.time - this.touchStarted >= this.touchDelta)
		{
			this.OnClick();
			this.touchStarted = Time.time;
		}
	}
}
