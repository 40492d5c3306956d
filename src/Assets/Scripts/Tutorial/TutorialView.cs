/*
 * Positions a tutorial hint (label, background and one or two bouncing arrows) next to a target UI
 * object, with the layout chosen by a tutorial id and gated by the current level, then bounces the
 * arrows back and forth forever. DressMe can be called before Start: until Start runs it only
 * stores its arguments, and Start replays it with them. Each case places the arrow relative to
 * this view and this view relative to a target's local position, scaled by AppConfig.dialogsMulty.
 * Ids whose level test fails deactivate the view. The bounce is a chain of one-second
 * TweenPosition calls: DressMe starts the first, MoveArrow restarts it from each finished tween,
 * and _direction flips every time.
 */
using UnityEngine;

public class TutorialView : MonoBehaviour
{
	public GameObject bg_go;
	public UISprite bg_decor_top;
	public UISprite bg_decor_bottom;
	/// <summary>
	/// arrow_go is the main pointer; arrow_2_go is hidden on every DressMe and shown again only for
	/// id 3.
	/// </summary>
	public GameObject arrow_go;
	public GameObject arrow_2_go;
	public GameObject label_go;
	
	//
	//	private
	//
	private string _info;
	/// <summary>
	/// _tut_id selects the switch case in DressMe; -1 is the one case with no level check.
	/// </summary>
	private int _tut_id;
	private GameObject _main_target_go;
	private GameObject _target_go;
	
	/// <summary>
	/// Becomes true in Start; DressMe lays out only while it is true, otherwise it just records its
	/// arguments for Start to replay.
	/// </summary>
	private bool _available = false;
	/// <summary>
	/// Marks that a layout has run, so Start does not lay out a second time.
	/// </summary>
	private bool _dressed = false;
	/// <summary>
	/// _direction is +1 or -1 and flips after each bounce leg is started; _step is the leg length
	/// in local units.
	/// </summary>
	private int _direction;
	private int _step;
	
	//
	//	MonoBehaviour
	//
	private void Awake()
	{
		// Awake runs on instantiation, before callers can reach DressMe, so both flags start
		// cleared and an early DressMe is deferred.
		_available = false;
		_dressed = false;
	}
	
	private void Start()
	{
		// Replays a DressMe that arrived before Start; if none did, the stored id is 0, which
		// matches no case, so the view deactivates itself.
		_available = true;
		if (!_dressed)
			DressMe(_info, _tut_id, _main_target_go, _target_go);
	}
	
	//
	//	startup
	//
	public void DressMe(string info, int tut_id, GameObject main_target_go, GameObject target_go = null)
	{
		// b_but is false on screens at least 800 tall or exactly 768 tall; on any other height
		// but_add is 20, pushing arrow and panel offsets 20 units further out. Example:
		// screenHeight 640 gives but_add 20, so id 1 puts the arrow at y (90+20)*dialogsMulty.
		bool b_but=true;
		
		{
			if (AppConfig.Instance.screenHeight >= 800 || //iphone5 480*800 ?
			    AppConfig.Instance.screenHeight == 768)//ipad 768*1024
				b_but=false;
		}
		
		float but_add = 0;
		if (b_but)
			but_add = 20;
		
		// Arguments are stored even when _available is false, so Start can replay this call with
		// them.
		_info = info;
		_tut_id = tut_id; //-1-hu
		_main_target_go = main_target_go;
		_target_go = target_go;
		// Resetting the bounce state means a repeated DressMe starts the swing in the positive
		// direction again.
		_direction = 1;
		_step = 10;
		
		bool is_valid = false;
		
		// Hidden here so that only id 3 shows it; the bounce code below checks it with GetActive.
		if (arrow_2_go != null)
			NGUITools.SetActive(arrow_2_go, false);
		
		
		// pos starts at the view's default depth; each case overwrites it, and it is reused after
		// the switch as the first bounce target.
		Vector3 pos = new Vector3(0, 0, -5);
		label_go.transform.localPosition = pos;
		
		// Layout needs Start to have run; before that the call only stores its arguments.
		if (_available)
		{
			_dressed = true;
			UILabel label = label_go.GetComponent<UILabel>();
			label.text = _info;
			label.MakePixelPerfect();
			
			// Each case tests the level, sets is_valid, rotates the arrow (0 or 180 flips it) and
			// places arrow and view. Targets are read without null checks: ids 1, 13, 14 and 18
			// need target_go, ids 2, 4, 19, 21, 22 and 23 need main_target_go, and ids 5, 6 and 20
			// need both.
			switch (_tut_id)
			{
			// No level test here: the view is raised 40*dialogsMulty and the arrow's existing
			// local offset is scaled by dialogsMulty rather than replaced.
			case -1://hu
				is_valid = true;
				Vector3 hu_pos = transform.localPosition;
				hu_pos.z = -10;
				hu_pos.y += 40 * AppConfig.Instance.dialogsMulty;
				transform.localPosition = hu_pos;
				arrow_go.transform.localPosition *= AppConfig.Instance.dialogsMulty;
				break;
				
			case 1://bg_top
				// Arrow sits 90 above the view and the view 170 below the target, each plus
				// but_add, all times dialogsMulty.
				if (LevelModel.Instance.current_level < 3)
				{
					is_valid = true;
					arrow_go.transform.localRotation = Quaternion.Euler(0,0,0);
					arrow_go.transform.localPosition = new Vector3(0, 90 + but_add, 0) * AppConfig.Instance.dialogsMulty;
					pos = _target_go.transform.localPosition;
					pos.x = _target_go.transform.localPosition.x;
					pos.y -= 170 * AppConfig.Instance.dialogsMulty + but_add * AppConfig.Instance.dialogsMulty;
					pos.z = -5;
					// If the view would fall more than a quarter of the screen height below
					// centre, it moves beside the target instead, with the arrow on the side
					// facing it, shifted 140 and raised 120. Example: dialogsMulty 1, but_add 0,
					// Screen.height*pixelSize 960, target (100,-200): pos.y -370 is below -240 and
					// x is positive, so the arrow goes to x 140 and the view to (-40,-250).
					if (pos.y < -Screen.height * AppConfig.Instance.pixelSize*0.25f )
					{
						if (pos.x > 0)
						{
							arrow_go.transform.localPosition = new Vector3(140+but_add, 0, 0) * AppConfig.Instance.dialogsMulty;
							pos.x -= 140 * AppConfig.Instance.dialogsMulty + but_add * AppConfig.Instance.dialogsMulty;
							pos.y += 120 * AppConfig.Instance.dialogsMulty;
						}
						else 
						{
							arrow_go.transform.localPosition = new Vector3(-140-but_add, 0, 0) * AppConfig.Instance.dialogsMulty;
							pos.x += 140 * AppConfig.Instance.dialogsMulty + but_add * AppConfig.Instance.dialogsMulty;
							pos.y += 120 * AppConfig.Instance.dialogsMulty;
						}
					}
					
					gameObject.transform.localPosition = pos;
				}
				break;
				
			case 2://bg_bottom
				// Mirror of id 1: arrow flipped 180 and placed below the view, the view 195 above
				// the main target.
				if (LevelModel.Instance.current_level < 4)
				{
					is_valid = true;
					arrow_go.transform.localRotation = Quaternion.Euler(0,0,180);
					arrow_go.transform.localPosition = new Vector3(0, -90-but_add, 0) * AppConfig.Instance.dialogsMulty;
					pos = _main_target_go.transform.localPosition;
					pos.y = _main_target_go.transform.localPosition.y + 195 * AppConfig.Instance.dialogsMulty + but_add * AppConfig.Instance.dialogsMulty;
					pos.z = -5;
					gameObject.transform.localPosition = pos;
				}
				break;
				
			case 3://task
				// The only id that shows both arrows; they share rotation and sit 110 apart, at
				// 145 and 255 right of the view.
				if (LevelModel.Instance.current_level == 3)
				{
					is_valid = true;
					NGUITools.SetActive(arrow_2_go, true);
					
					arrow_go.transform.localRotation = Quaternion.Euler(0,0,180);
					arrow_go.transform.localPosition = new Vector3(145 + but_add, 30, 0) * AppConfig.Instance.dialogsMulty;
					arrow_2_go.transform.localRotation = Quaternion.Euler(0,0,180);
					arrow_2_go.transform.localPosition = new Vector3(255 + but_add, 30, 0) * AppConfig.Instance.dialogsMulty;
					
					pos = new Vector3(0, 0, 0);
					// Height comes from the screen rather than a target: 0.69 of the screen height
					// in pixelSize units plus half the background's y scale, lowered by but_add.
					pos.y = Screen.height * 0.69f * AppConfig.Instance.pixelSize + bg_go.transform.localScale.y * 0.5f * AppConfig.Instance.pixelSize - but_add * AppConfig.Instance.dialogsMulty;
					pos.x = -185 * AppConfig.Instance.dialogsMulty - but_add * AppConfig.Instance.dialogsMulty;
					pos.z = -5;
					
					gameObject.transform.localPosition = pos;
				}
				break;
				
			case 4://score
				if (LevelModel.Instance.current_level == 3)
				{
					is_valid = true;
					// Rotation 90 makes the bounce after the switch run along x instead of y.
					arrow_go.transform.localRotation = Quaternion.Euler(0,0,90);
					arrow_go.transform.localPosition = new Vector3(-130 - but_add, 0, 0) * AppConfig.Instance.dialogsMulty;
					pos = _main_target_go.transform.localPosition;
					// Every component loaded from the main target is overwritten, so the view is
					// placed by screen size alone: 240*dialogsMulty (plus but_add) in from the
					// left edge, at 0.7 of the screen height.
					pos.x = -Screen.width*0.5f * AppConfig.Instance.pixelSize + 240 * AppConfig.Instance.dialogsMulty + but_add * AppConfig.Instance.dialogsMulty;
					pos.y = Screen.height*0.7f * AppConfig.Instance.pixelSize;
					pos.z = -5;
					gameObject.transform.localPosition = pos;
				}
				break;
				
			case 5://score
				if (LevelModel.Instance.current_level == 4)
				{
					is_valid = true;
					
					arrow_go.transform.localRotation = Quaternion.Euler(0,0,180);
					arrow_go.transform.localPosition = new Vector3(0, -100 - but_add, 0) * AppConfig.Instance.dialogsMulty;
					// pos is not reloaded from a target here; all three components are set, x as
					// the sum of both targets' local x.
					pos.y = _main_target_go.transform.localPosition.y + 250 * AppConfig.Instance.dialogsMulty - but_add * AppConfig.Instance.dialogsMulty;
					pos.x = _main_target_go.transform.localPosition.x + _target_go.transform.localPosition.x;
					pos.z = -5;
					gameObject.transform.localPosition = pos;
				}
				break;
				
			case 6://audio
				if (LevelModel.Instance.current_level == 5)
				{
					is_valid = true;
					arrow_go.transform.localRotation = Quaternion.Euler(0,0,180);
					arrow_go.transform.localPosition = new Vector3(0, -90 - but_add, 0) * AppConfig.Instance.dialogsMulty;
					pos = _main_target_go.transform.localPosition;
					pos.y = _main_target_go.transform.localPosition.y + 130 * AppConfig.Instance.dialogsMulty + but_add * AppConfig.Instance.dialogsMulty;
					pos.x = _main_target_go.transform.localPosition.x + _target_go.transform.localPosition.x;
					pos.z = -5;
					gameObject.transform.localPosition = pos;
				}
				break;
				
				// Ids 12 and 24 never set is_valid, so the view always deactivates for them.
				case 12://TapEnemy
				break;
				
			case 13:
				// Same layout as id 1, gated on a different level.
				if (LevelModel.Instance.current_level == 23)
				{
					is_valid = true;
					arrow_go.transform.localRotation = Quaternion.Euler(0,0,0);
					arrow_go.transform.localPosition = new Vector3(0, 90+but_add, 0) * AppConfig.Instance.dialogsMulty;
					pos = _target_go.transform.localPosition;
					pos.x = _target_go.transform.localPosition.x;
					pos.y -= 170 * AppConfig.Instance.dialogsMulty + but_add * AppConfig.Instance.dialogsMulty;
					pos.z = -5;
					if (pos.y < -Screen.height * AppConfig.Instance.pixelSize*0.25f )
					{
						if (pos.x > 0)
						{
							arrow_go.transform.localPosition = new Vector3(140+but_add, 0, 0) * AppConfig.Instance.dialogsMulty;
							pos.x -= 140 * AppConfig.Instance.dialogsMulty + but_add * AppConfig.Instance.dialogsMulty;
							pos.y += 120 * AppConfig.Instance.dialogsMulty;
						}
						else 
						{
							arrow_go.transform.localPosition = new Vector3(-140-but_add, 0, 0) * AppConfig.Instance.dialogsMulty;
							pos.x += 140 * AppConfig.Instance.dialogsMulty + but_add * AppConfig.Instance.dialogsMulty;
							pos.y += 120 * AppConfig.Instance.dialogsMulty;
						}
					}
					
					gameObject.transform.localPosition = pos;
				}
				break;
				
				case 14://SecondEnemy
				// Same layout as id 1, gated on a different level.
				if (LevelModel.Instance.current_level == 34)
				{
					is_valid = true;
					arrow_go.transform.localRotation = Quaternion.Euler(0,0,0);
					arrow_go.transform.localPosition = new Vector3(0, 90+but_add, 0) * AppConfig.Instance.dialogsMulty;
					pos = _target_go.transform.localPosition;
					pos.x = _target_go.transform.localPosition.x;
					pos.y -= 170 * AppConfig.Instance.dialogsMulty + but_add * AppConfig.Instance.dialogsMulty;
					pos.z = -5;
					if (pos.y < -Screen.height * AppConfig.Instance.pixelSize*0.25f )
					{
						if (pos.x > 0)
						{
							arrow_go.transform.localPosition = new Vector3(140+but_add, 0, 0) * AppConfig.Instance.dialogsMulty;
							pos.x -= 140 * AppConfig.Instance.dialogsMulty + but_add * AppConfig.Instance.dialogsMulty;
							pos.y += 120 * AppConfig.Instance.dialogsMulty;
						}
						else 
						{
							arrow_go.transform.localPosition = new Vector3(-140-but_add, 0, 0) * AppConfig.Instance.dialogsMulty;
							pos.x += 140 * AppConfig.Instance.dialogsMulty + but_add * AppConfig.Instance.dialogsMulty;
							pos.y += 120 * AppConfig.Instance.dialogsMulty;
						}
					}
					
					gameObject.transform.localPosition = pos;
				}
				break;
				
			case 18:
				if (LevelModel.Instance.current_level == 2 || LevelModel.Instance.current_level == 3)
				{
					is_valid = true;
					// Ids 18 and 19 show only the arrow: background, label and both decor sprites
					// are hidden, and but_add is not applied.
					NGUITools.SetActive(bg_go, false);
					NGUITools.SetActive(label_go, false);
					
					bg_decor_top.enabled = false;
					bg_decor_bottom.enabled = false;
					
					
					arrow_go.transform.localRotation = Quaternion.Euler(0,0,0);
					arrow_go.transform.localPosition = new Vector3(0, 90, 0) * AppConfig.Instance.dialogsMulty;
					pos = _target_go.transform.localPosition;
					pos.x = _target_go.transform.localPosition.x;
					pos.y -= 170 * AppConfig.Instance.dialogsMulty;
					pos.z = -5;
					
					gameObject.transform.localPosition = pos;
				}
				break;
				
			case 19:
				if (LevelModel.Instance.current_level <= 4)
				{
					is_valid = true;
					NGUITools.SetActive(bg_go, false);
					NGUITools.SetActive(label_go, false);
					
					bg_decor_top.enabled = false;
					bg_decor_bottom.enabled = false;
					
					
					arrow_go.transform.localRotation = Quaternion.Euler(0,0,180);
					arrow_go.transform.localPosition = new Vector3(0, -90, 0) * AppConfig.Instance.dialogsMulty;
					pos = _main_target_go.transform.localPosition;
					pos.y = _main_target_go.transform.localPosition.y + 195 * AppConfig.Instance.dialogsMulty;
					pos.z = -5;
					gameObject.transform.localPosition = pos;
				}
				break;
				
				
			case 20://side_panel
				if (LevelModel.Instance.current_level == 11)
				{
					is_valid = true;
					arrow_go.transform.localRotation = Quaternion.Euler(0,0,0);
					arrow_go.transform.localPosition = new Vector3(0, 90+but_add, 0) * AppConfig.Instance.dialogsMulty;
					pos = _target_go.transform.localPosition;
					// x follows the main target shifted 60 left, while y follows the second
					// target, 140 below it.
					pos.x = _main_target_go.transform.localPosition.x-60 * AppConfig.Instance.dialogsMulty;
					pos.y = _target_go.transform.localPosition.y*1-140 * AppConfig.Instance.dialogsMulty - but_add * AppConfig.Instance.dialogsMulty;
					pos.z = -5;
					gameObject.transform.localPosition = pos;
				}
				break;
				
			case 21://small_cards
				if (LevelModel.Instance.current_level == 11)
				{
					is_valid = true;
					arrow_go.transform.localRotation = Quaternion.Euler(0,0,0);
					arrow_go.transform.localPosition = new Vector3(0, 90+but_add, 0) * AppConfig.Instance.dialogsMulty;
					pos = _main_target_go.transform.localPosition;
					pos.y = _main_target_go.transform.localPosition.y*1-140 * AppConfig.Instance.dialogsMulty - but_add * AppConfig.Instance.dialogsMulty;
					pos.z = -5;
					gameObject.transform.localPosition = pos;
				}
				break;
				
			case 22://big_cards
				if (LevelModel.Instance.current_level == 11)
				{
					is_valid = true;
					arrow_go.transform.localRotation = Quaternion.Euler(0,0,0);
					arrow_go.transform.localPosition = new Vector3(0, 90+but_add, 0) * AppConfig.Instance.dialogsMulty;
					pos = _main_target_go.transform.localPosition;
					pos.y = _main_target_go.transform.localPosition.y*1-140 * AppConfig.Instance.dialogsMulty - but_add * AppConfig.Instance.dialogsMulty;
					pos.z = -5;
					gameObject.transform.localPosition = pos;
				}
				break;
				
			case 23://level_panel
				if (LevelModel.Instance.current_level == 11)
				{
					is_valid = true;
					arrow_go.transform.localRotation = Quaternion.Euler(0,0,180);
					arrow_go.transform.localPosition = new Vector3(0, -90-but_add, 0) * AppConfig.Instance.dialogsMulty;
					pos = _main_target_go.transform.localPosition;
					pos.y =  _main_target_go.transform.localPosition.y + 195 * AppConfig.Instance.dialogsMulty + but_add * AppConfig.Instance.dialogsMulty;
					pos.z = -5;
					gameObject.transform.localPosition = pos;
				}
				break;
				
				case 24://for all
				break;
		
			}
		
			// A failed level test or an id without a case disables the whole view; the bounce
			// tweens below are still started.
			if (!is_valid)
				NGUITools.SetActive(gameObject, false);
			
			
			// A z-rotation of 0 or 180 degrees gives quaternion z 0 or 1, so those arrows bounce
			// along y; the 90-degree arrow of id 4 has z about 0.707 and bounces along x.
			pos = arrow_go.transform.localPosition;
			if (arrow_go.transform.localRotation.z == 0 || arrow_go.transform.localRotation.z == 1)
				pos.y += _direction * _step;
			else
				pos.x += _direction * _step;
			
			TweenPosition t = TweenPosition.Begin(arrow_go, 1, pos);
			// Only the main arrow's tween chains to MoveArrow; the second arrow is re-tweened from
			// inside MoveArrow.
			t.onFinished += MoveArrow;
			
			if (NGUITools.GetActive(arrow_2_go))
			{
				pos = arrow_2_go.transform.localPosition;
				// The second arrow always bounces along y, which fits id 3 where it is rotated
				// 180.
				pos.y += _direction * _step;
				t = TweenPosition.Begin(arrow_2_go, 1, pos);
			}
			
			// Flipping makes the next leg return: with _step 10 the arrow swings between its base
			// and base+10.
			_direction = -_direction;
			
				
		}
	}
	
	//
	//	использую финиш твина перемещения стрелочек вверх/вниз
	//
	private void MoveArrow(UITweener ui_tweener)
	{
		// Unhook before starting the next leg so each finished tween calls this once; Begin may
		// hand back the same tween component, which would otherwise collect duplicate handlers.
		ui_tweener.onFinished -= MoveArrow;
		GameObject t_go = ui_tweener.gameObject;
		Vector3 pos = t_go.transform.localPosition;
		// Same axis rule as DressMe, read from the arrow whose tween just finished.
		if (t_go.transform.localRotation.z == 0 || t_go.transform.localRotation.z == 1)
			pos.y += _direction * _step;
		else
			pos.x += _direction * _step;
		
		TweenPosition t = TweenPosition.Begin(t_go, 1, pos);
		t.onFinished += MoveArrow;
		
		// The second arrow moves in step, using _direction before it is flipped.
		if (NGUITools.GetActive(arrow_2_go))
		{
			pos = arrow_2_go.transform.localPosition;
			pos.y += _direction * _step;
			t = TweenPosition.Begin(arrow_2_go, 1, pos);
		}
		
		_direction = -_direction;
	}
}
