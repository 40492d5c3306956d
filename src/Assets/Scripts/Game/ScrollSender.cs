/*
 * Forwards NGUI press events as a Press event, with bool_var set to whether the press is down or
 * up.
 */
using UnityEngine;

public class ScrollSender : MonoBehaviour
{

    public delegate void SendPress(ClickSenderEvent cse);
    public event SendPress Press;
    /// <summary>
    /// Every press sends this same instance, so a listener that keeps it will see later values.
    /// </summary>
    public ClickSenderEvent click_sender_event = new ClickSenderEvent();

    private void OnPress(bool isDown)
    {
        this.click_sender_event.bool_var = isDown;
        if (this.Press != null)
            Press(this.click_sender_event);
    }

}
