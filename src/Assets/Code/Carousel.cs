/*
 * Scrolls a row of card objects sideways as the user drags, and scales each card by its distance
 * from the centre so the nearest card is largest. Presses on this object arrive through OnPress,
 * and presses on a card arrive through OnCardPress once Init has run; both turn on a drag flag.
 * Update reads the flag, moves every card by the finger's movement each frame and updates the
 * cards' scale. AddScroll fakes a single-frame drag so a button can step the row.
 */
using UnityEngine;
using System.Collections.Generic;

public class Carousel:MonoBehaviour {
	
	/// <summary>
	/// Must be ordered left to right and non-empty. Update reads index 0 and the last index as the
	/// row's two ends.
	/// </summary>
	public List<GameObject> carousel_elements;
	public List<int> element_positions;
	
	private float _start_x, _prev_x, _fin_x;
	private bool _drag_me;
	
	private float _pressed_time;
	
	private int _division;
	
	private bool removeDrag;
	
	public float max_scale = 1.2f;
	
	private void Start() {
		_drag_me = false;
		
		_division = 100;
		
		// Sizing the collider to the screen lets a press anywhere on this object's area start a
		// drag, not just a press on a card.
		BoxCollider c = this.gameObject.GetComponent<BoxCollider>();
		c.size = new Vector3(Screen.width, Screen.height, 1);
		
	}
	
	/// <summary>
	/// Call once after carousel_elements is filled. A second call subscribes OnCardPress again.
	/// </summary>
	public void Init() {
		for(int i = 0; i < carousel_elements.Count; i++){
			ClickSender cs =  carousel_elements[i].GetComponent<ClickSender>();
			cs.Press += OnCardPress;
		}
	}
	
	/// <summary>
	/// Sets _prev_x so that on the next Update delta_x is about -160*direction*dialogsMulty. A
	/// positive direction therefore moves the cards left. removeDrag makes Update drop the drag
	/// after that one frame.
	/// </summary>
	public void AddScroll(int direction) {
		_drag_me = true;
		removeDrag = true;
		
		_pressed_time = 0.5f;
		
		_prev_x = UICamera.lastTouchPosition.x + 160*direction*AppConfig.Instance.dialogsMulty;
		
	}
	
	private void Update() {
		
		if(_drag_me){
			
			_pressed_time += Time.deltaTime;
			
			
			float cur_x = UICamera.lastTouchPosition.x;
			// _prev_x only advances when a branch below moves the cards. While the row is held at
			// an end, the offset keeps building from the point where it stopped.
			int delta_x = Mathf.FloorToInt(cur_x - _prev_x);
			
			// Moving right is allowed only while the first card is left of centre. The move is
			// clamped so that card stops at x = 0. For example, with the first card at -30 and
			// delta_x at 50, delta_x becomes 30.
			if(carousel_elements[0].transform.localPosition.x < 0 && delta_x > 0){
				
				if(carousel_elements[0].transform.localPosition.x + delta_x > 0){
					delta_x = (int)Mathf.Abs(carousel_elements[0].transform.localPosition.x);
				}
				
				for(int i = 0; i < carousel_elements.Count; i++){
					GameObject _go = carousel_elements[i];
					
					Vector3 _p = _go.transform.localPosition;
					_p.x += delta_x;
					
					
					_go.transform.localPosition = _p;
					
					// The card's scale falls linearly with distance from the centre. For example,
					// with card_width 100 and max_scale 1.2, max_x = 6*125 = 750, and a card at x
					// = 375 gets scale 1.2 - 0.5 = 0.7.
					float max_x = 6 * (AppConfig.Instance.card_width*max_scale + 5);
					
					Vector3 _s = _go.transform.localScale;
					_s.x = max_scale - Mathf.Abs(_p.x/max_x);
					_s.y = _s.x;
					
					_go.transform.localScale = _s;
				}
				
				_prev_x = cur_x;
			}
			else
			if(carousel_elements[carousel_elements.Count - 1].transform.localPosition.x > 0 && delta_x < 0){
				
				if(carousel_elements[carousel_elements.Count - 1].transform.localPosition.x + delta_x < 0){
					delta_x = (int)carousel_elements[carousel_elements.Count - 1].transform.localPosition.x*-1;
				}
				
				for(int i = 0; i < carousel_elements.Count; i++){
					GameObject _go = carousel_elements[i];
					
					Vector3 _p = _go.transform.localPosition;
					_p.x += delta_x;
					
					
					_go.transform.localPosition = _p;
					
					float max_x = 6*(AppConfig.Instance.card_width*max_scale + 5);
					
					Vector3 _s = _go.transform.localScale;
					_s.x = max_scale - Mathf.Abs(_p.x/max_x);
					_s.y = _s.x;
					
					_go.transform.localScale = _s;
				}
				
				_prev_x = cur_x;
			}
			
			if(removeDrag){
				removeDrag = false;
				_drag_me = false;
			}
		}
		
	}
	
	private void OnPress(bool isDown){
		if(isDown){
			_drag_me = true;
			
			_start_x = UICamera.lastTouchPosition.x;
			_prev_x = _start_x;
			
		}
		else{
			_fin_x = UICamera.lastTouchPosition.x;
			
			_drag_me = false;
		}
	}
	
	private void OnCardPress(ClickSenderEvent cse){
		if(cse.bool_var){
			_drag_me = true;
			
			_start_x = UICamera.lastTouchPosition.x;
			_prev_x = _start_x;
			
		}
		else{
			_fin_x = UICamera.lastTouchPosition.x;
		
			_drag_me = false;
		}
	}
	
	/// <summary>
	/// Projects a fling from the release point. The move is scaled by 4/_pressed_time, so a shorter
	/// hold gives a longer move, and the same offset is tweened on every card. _pressed_time must
	/// be non-zero here, and it is reset afterwards.
	/// </summary>
	private void CreateTween(){
		int delta_x = Mathf.FloorToInt(_fin_x - _prev_x);
		
		int s = 4;
		
		GameObject _go = carousel_elements[0];
		Vector3 _p = _go.transform.localPosition;
		_p.x += delta_x*s/_pressed_time;
		// If the projected first card would pass centre, the step is replaced by that projected
		// position, negated.
		if(delta_x > 0 && _p.x >= 0){
			delta_x = Mathf.FloorToInt(0 - _p.x);
		}
		
		_go = carousel_elements[carousel_elements.Count - 1];
		_p = _go.transform.localPosition;
		_p.x += delta_x*s/_pressed_time;
		if(delta_x < 0 && _p.x <= 0){
			delta_x = Mathf.FloorToInt(0 - _p.x);
		}
		
		for(int i = 0; i < carousel_elements.Count; i++){
			_go = carousel_elements[i];
			
			_p = _go.transform.localPosition;
			_p.x += delta_x*s/_pressed_time;
			
			TweenPosition tp = TweenPosition.Begin(_go, 0.5f, _p);
			
			_go.transform.localPosition = _p;
		}
			
		_pressed_time = 0;
	}
	
}
