/*
 * Turns NGUI press and click messages on this object into three events, all carrying the same
 * ClickSenderEvent instance. OnPress marks the button down and raises Press. Update times the
 * press and raises MouseHold once after 0.6 s. OnClick then raises MouseClick for a short press,
 * or raises MouseHold again with action "up" after a hold. Start sets up the optional labels and a
 * collider sized from a sprite.
 */
using UnityEngine;

public class ClickSender : MonoBehaviour 
{ 
	private const float TIME_BORDER = 0.6f;

	public GameObject   label_go;
	public GameObject   label_2_go;

	public GameObject   colliding_sprite;
	public string id;
	public int id_int;
	public bool is_locked;

	private UILabel _label;
	private UILabel _label_2;
	private string  _label_value;
	private string  _label_value_2;

	private float _pressed_time;
	private bool  _is_down;
	private bool  _hold_sent;

	public ClickSenderEvent click_sender_event = new ClickSenderEvent();

	public delegate void SendClick(ClickSenderEvent cse);
	public delegate void SendHold(ClickSenderEvent cse);
	public delegate void SendPress(ClickSenderEvent cse);

	public event SendClick MouseClick;
	public event SendHold MouseHold;
	public event SendPress Press;

	void Start()
	{
		this._pressed_time = 0;
		_is_down = false;
		_hold_sent = false;

		if (this.click_sender_event.clicked_game_object == null)
		{
			click_sender_event.clicked_game_object = this.gameObject;
		}

		// Text passed to SetLabel before Start is stored and applied here, once the label
		// components are cached.
		if(this.label_go != null)
		{
			this._label = this.label_go.GetComponent<UILabel>();
			this._label.text = this._label_value;
			this._label.MakePixelPerfect();
		}


		if(this.label_2_go != null)
		{
			this._label_2 = this.label_2_go.GetComponent<UILabel>();
			this._label_2.text = this._label_value_2;
		}

		if (this.colliding_sprite != null)
		{
			// The collider takes the sprite's scale, and its centre is the sprite's position moved
			// by -1 on z.
			BoxCollider col = this.gameObject.GetComponent<BoxCollider>();

			col.size   = this.colliding_sprite.transform.localScale;
			col.center = this.colliding_sprite.transform.localPosition - new Vector3(0, 0, 1);
		}
	}

	void Update()
	{
		
		if (this._is_down)
		{
			this._pressed_time += Time.deltaTime;
			
			if (this._pressed_time > ClickSender.TIME_BORDER && !this._hold_sent)
			{
				this._hold_sent = true;
				if (this.MouseHold != null)
				{
					this.MouseHold(this.click_sender_event);
				}
			}
		}
	}

	public void SetLabel(string text, string text_2= "")
	{
		this._label_value = text;
		this._label_value_2 = text_2;
		
		if (this._label != null)
		{
			this._label.text = text;
		}
		if (this._label_2 != null)
		{
			this._label_2.text = text_2;
		}
	}

	public void SetHitArea(Vector3 scale, Vector3 position)
	{
		BoxCollider col = this.gameObject.GetComponent<BoxCollider>();
		col.size   = scale;
		col.center = position;
	}
	
	public void DoubleHitArea()
	{
		BoxCollider col = this.gameObject.GetComponent<BoxCollider>();
		col.size   = 2f * col.size;
	}
	
	private void OnClick()
	{
		// The component's id is copied into the event only while the event's id is below 1.
		if (this.id_int > 0 && click_sender_event.id_int < 1)
		{
			click_sender_event.id_int = this.id_int;
		}
		// A 0.4 s press raises MouseClick unless is_locked. A 0.8 s press has already raised
		// MouseHold at 0.6 s, so here it raises MouseHold again with action "up" and then restores
		// the previous action.
		if (this._pressed_time < ClickSender.TIME_BORDER)
		{
			if (this.MouseClick != null && !this.is_locked)
			{
				this.MouseClick(this.click_sender_event);
			}
		} 
		else if (this.MouseHold != null && this._hold_sent)
		{
			string action = click_sender_event.action;
			click_sender_event.action = "up";
			this.MouseHold(this.click_sender_event);
			click_sender_event.action = action;
		}
		// Reset here so the next press is timed from zero.
		this._pressed_time = 0;
		_hold_sent = false;
	}

	private void OnPress(bool isDown)
	{
		this._is_down = isDown;
		this.click_sender_event.bool_var = isDown;

		if (this.Press != null)
		{
			this.Press(this.click_sender_event);
		}
	}
}
