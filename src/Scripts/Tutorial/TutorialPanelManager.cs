/*
 * Runs in-level tutorial overlays that highlight one HUD control, booster, joker or task item at a
 * time, then perform that control's effect when the highlight is tapped. Each StartTutorialN
 * coroutine places the shared highlight circle, arrow and text panel relative to a target object.
 * It then arms two string keys: the circle's actionStep, a name that BoxClicked accepts as
 * actionName, and OnClickAction, which OnClick reads when the panel itself is tapped. BoxClicked
 * routes to a TutorialNStep1Action method, which triggers the real game action through the HUD,
 * joker container or task info and then deactivates this panel. Both tap handlers unpause the
 * level before dispatching.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// The StartTutorialN methods are iterators, so their bodies only run when handed to
/// StartCoroutine. Calling one directly builds the enumerator and nothing else.
/// </summary>
public class TutorialPanelManager : MonoBehaviour {
	
	
	/// <summary>
	/// Holds the booster and cure buttons that the circle is placed over. It also receives the
	/// booster and cure calls fired when a step completes.
	/// </summary>
	public HUDGame hud;
	/// <summary>
	/// Supplies the task info items and the level timer that tutorials 14, 40 and 50 point at, hint
	/// from and pause.
	/// </summary>
	public Game game;
	
	/// <summary>
	/// Target of tutorial 25. Its position anchors the circle, and its AddJoker is the step's
	/// action.
	/// </summary>
	public JokerContainer joker;
	
	/// <summary>
	/// Pointer placed beside the circle. Most tutorials put it 100 scaled units above; tutorials
	/// 14, 40 and 50 put it to the right and turn it -90 degrees about z.
	/// </summary>
	public Transform arrow;
	
	/// <summary>
	/// Shows the title and description beside the circle. The task-info tutorials hide it.
	/// </summary>
	public TutorialTextPanelManager textPanel;
	
	public UISprite background;
	
	/// <summary>
	/// The one highlight reused by every tutorial. Each start coroutine moves and rescales it,
	/// resizes its BoxCollider and sets its actionStep.
	/// </summary>
	public TutorialCircleManagerInLevel tutorialCircle;
	public TutorialBoxesManager tutorial1Boxes;
	/// <summary>
	/// Circle scale captured when the last pulse began, so an interrupted pulse can be undone
	/// before the next one. It stays the zero vector until the first pulse.
	/// </summary>
	private Vector3 tutorial1BoxesSize;
	
	/// <summary>
	/// Key that OnClick switches on. Every start coroutine sets it to "none" during setup and then
	/// to "Tutorial7Step1Help". Until one runs it is null, and a tap falls to the default warning.
	/// </summary>
	private string OnClickAction;
	#region Start Method
	void Start () {
		// Places the panel at z = -48 in its parent on startup. The tutorial widgets are then set
		// to z = -10 inside it.
		this.transform.localPosition = new Vector3(0, 0, -48);
	}
	#endregion
	
	#region OnClick
	/// <summary>
	/// NGUI calls this when this object's collider is tapped. The level is unpaused on every tap,
	/// before the key is checked, so even "none" and unknown keys resume play.
	/// </summary>
	private void OnClick() {
		LevelModel.Instance.PauseLevel(false);
		switch(OnClickAction) {
			case "none": break;
			// "close" only hides the panel and runs no game action.
			case "close": NGUITools.SetActive(this.gameObject, false); break;
			case "Tutorial7Step1Help": Tutorial7Step1Help(); break;
			// Reached by a null key before any tutorial has started, or by any unlisted name.
			default: Debug.LogWarning("[TutorialPanelManager] [OnClick] action parse error! this.OnClickAction = "+OnClickAction); break;
		}
	}
	#endregion
	
	#region Step1Action
	/// <summary>
	/// Entry point for a tap on the highlight; actionName is the circle's actionStep. It unpauses
	/// the level, then runs the matching step action. "none", the value held during setup, does
	/// nothing, and an unlisted name only logs a warning.
	/// </summary>
	public void BoxClicked(int targetField,string actionName,string targetType = "box") {
		LevelModel.Instance.PauseLevel(false);
		switch(actionName) {
			case "none": break;
			case "Tutorial7Step1Action": Tutorial7Step1Action(); break;
			case "Tutorial15Step1Action": Tutorial15Step1Action(); break;
			case "Tutorial17Step1Action": Tutorial17Step1Action(); break;
			case "Tutorial22Step1Action": Tutorial22Step1Action(); break;
			case "Tutorial19Step1Action": Tutorial19Step1Action(); break;
			case "Tutorial28Step1Action": Tutorial28Step1Action(); break;
			case "Tutorial47Step1Action": Tutorial47Step1Action(); break;
			case "Tutorial58Step1Action": Tutorial58Step1Action(); break;
			case "Tutorial67Step1Action": Tutorial67Step1Action(); break;
			case "Tutorial262Step1Action": Tutorial262Step1Action(); break;
			case "Tutorial25Step1Action": Tutorial25Step1Action(); break;
			case "Tutorial14Step1Action": Tutorial14Step1Action(); break;
			case "Tutorial40Step1Action": Tutorial40Step1Action(); break;
			case "Tutorial50Step1Action": Tutorial50Step1Action(); break;
			default: Debug.LogWarning("[TutorialPanelManager] [BoxClicked] action parse error! actionName = "+actionName); break;
		}
	}
	#endregion
	
	#region tut7
	/// <summary>
	/// Highlights the wizard booster. Tutorials 15, 17 and 22 repeat this exact sequence with
	/// another HUD button and other text keys. The circle is placed first, and the tap handlers are
	/// armed only after a second 0.1 s wait.
	/// </summary>
	public IEnumerator StartTutorial7() {
		// Disarms both handlers first, so a tap during the two setup waits does nothing instead of
		// firing a stale action.
		OnClickAction = "none";
		tutorialCircle.actionStep = "none";
		yield return new WaitForSeconds(0.1f);
		
		// The offset scales with dialogsMulty; with dialogsMulty 2 it becomes (-280, 120) from the
		// wizard's local position.
		Vector3 position = hud.wizard.transform.localPosition + new Vector3(-140f, 60f, 0f) * AppConfig.Instance.dialogsMulty;
		// Lowers the point by half the screen height in local units. For example, a 768 px screen
		// with pixelSize 1 moves it down by 384.
		position.y -= (float)Screen.height/2f * AppConfig.Instance.pixelSize;
		// Every tutorial widget is set to z = -10 inside this panel.
		position.z = -10;
		tutorialCircle.transform.localPosition = position;
		// The scale is 0.5 × dialogsMulty on x and y. Both the arrow and text offsets below and
		// this scale grow with the same factor.
		tutorialCircle.transform.localScale = new Vector3(0.5f, 0.5f, 1f) * AppConfig.Instance.dialogsMulty;
		// A BoxCollider size is in the object's local space and is multiplied by its scale. With
		// dialogsMulty 1, the 300 × 300 box at scale 0.5 gives a 150 × 150 tap area.
		tutorialCircle.gameObject.GetComponent<BoxCollider>().size = new Vector3(300f, 300f, 1f) * AppConfig.Instance.dialogsMulty;
		NGUITools.SetActive(tutorialCircle.gameObject, true);
		yield return new WaitForSeconds(0.1f);
		// Arming happens only now, after the circle is visible and in place. targetField is -1
		// because none of these steps targets a board field.
		tutorialCircle.targetField = -1;
		// This name comes back as BoxClicked's actionName and selects Tutorial7Step1Action.
		tutorialCircle.actionStep = "Tutorial7Step1Action";
		// A tap that reaches the panel instead of the circle pulses the circle.
		OnClickAction = "Tutorial7Step1Help";
		// The arrow sits 100 scaled units directly above the circle centre.
		arrow.localPosition = new Vector3(position.x, position.y + 100f * AppConfig.Instance.dialogsMulty, -10f);
		NGUITools.SetActive(arrow.gameObject, true);
		// The text panel is offset 200 right and 80 up, scaled. The cure and joker tutorials
		// mirror it to the left.
		textPanel.transform.localPosition = new Vector3(position.x + 200f * AppConfig.Instance.dialogsMulty, position.y + 80f * AppConfig.Instance.dialogsMulty, -10f);
		// The title and description are looked up by key through TextUtil.
		textPanel.SetTitle(TextUtil.Instance.GetText("booster_change_open_card"));
		textPanel.SetDescription(TextUtil.Instance.GetText("info_change_open_card"));
	}
	
	/// <summary>
	/// Shared by every tutorial as the hint shown when the player taps beside the circle: a short
	/// punch of the circle's scale.
	/// </summary>
	private void Tutorial7Step1Help() {
		iTween tw = tutorialCircle.gameObject.GetComponent<iTween>();
		// If a previous pulse is still running, its iTween is destroyed and the scale is reset to
		// the value saved when that pulse began. Without this, rapid taps would leave the circle
		// at a mid-pulse size.
		if(tw != null) {
			Destroy(tw);
			tutorialCircle.transform.localScale = tutorial1BoxesSize;
		}
		// Captures the resting scale so the next interrupted pulse can restore it.
		tutorial1BoxesSize = tutorialCircle.transform.localScale;
		Hashtable ht = new Hashtable();
		// The punch is half the current scale. At scale (0.5, 0.5, 1) each axis swings by up to
		// (0.25, 0.25, 0.5) over 0.5 s.
		ht.Add("amount", tutorialCircle.transform.localScale*0.5f);
		ht.Add("islocal", true);
		ht.Add("time", 0.5f);
		iTween.PunchScale(tutorialCircle.gameObject, ht);
	}
	
	/// <summary>
	/// Fires the wizard booster as if its button were used, passing null as the event.
	/// hud.tutorialMode is true only for the length of that call, then the panel is deactivated.
	/// </summary>
	private void Tutorial7Step1Action() {
		hud.tutorialMode = true;
		hud.BoosterWizard(null);
		hud.tutorialMode = false;
		NGUITools.SetActive(this.gameObject, false);
	}
	#endregion
	
	#region tut15
	/// <summary>
	/// Same sequence as tutorial 7, anchored on hud.goblin and finished by Tutorial15Step1Action.
	/// </summary>
	public IEnumerator StartTutorial15() {
		OnClickAction = "none";
		tutorialCircle.actionStep = "none";
		yield return new WaitForSeconds(0.1f);
		
		Vector3 position = hud.goblin.transform.localPosition + new Vector3(-140f, 60f, 0f) * AppConfig.Instance.dialogsMulty;
		position.y -= (float)Screen.height/2f * AppConfig.Instance.pixelSize;
		position.z = -10;
		tutorialCircle.transform.localPosition = position;
		tutorialCircle.transform.localScale = new Vector3(0.5f, 0.5f, 1f) * AppConfig.Instance.dialogsMulty;
		tutorialCircle.gameObject.GetComponent<BoxCollider>().size = new Vector3(300f, 300f, 1f) * AppConfig.Instance.dialogsMulty;
		NGUITools.SetActive(tutorialCircle.gameObject, true);
		yield return new WaitForSeconds(0.1f);
		tutorialCircle.targetField = -1;
		tutorialCircle.actionStep = "Tutorial15Step1Action";
		OnClickAction = "Tutorial7Step1Help";
		arrow.localPosition = new Vector3(position.x, position.y + 100f * AppConfig.Instance.dialogsMulty, -10f);
		NGUITools.SetActive(arrow.gameObject, true);
		textPanel.transform.localPosition = new Vector3(position.x + 200f * AppConfig.Instance.dialogsMulty, position.y + 80f * AppConfig.Instance.dialogsMulty, -10f);
		textPanel.SetTitle(TextUtil.Instance.GetText("booster_show_x_cards"));
		textPanel.SetDescription(TextUtil.Instance.GetText("info_show_x_cards"));
	}
	
	/// <summary>
	/// Fires the goblin booster with tutorialMode set only around the call, then hides the panel.
	/// </summary>
	private void Tutorial15Step1Action() {
		hud.tutorialMode = true;
		hud.BoosterGoblin(null);
		hud.tutorialMode = false;
		NGUITools.SetActive(this.gameObject, false);
	}
	#endregion
	
	#region tut17
	/// <summary>
	/// Same sequence as tutorial 7, anchored on hud.dwarf.
	/// </summary>
	public IEnumerator StartTutorial17() {
		OnClickAction = "none";
		tutorialCircle.actionStep = "none";
		yield return new WaitForSeconds(0.1f);
		
		Vector3 position = hud.dwarf.transform.localPosition + new Vector3(-140f, 60f, 0f) * AppConfig.Instance.dialogsMulty;
		position.y -= (float)Screen.height/2f * AppConfig.Instance.pixelSize;
		position.z = -10;
		tutorialCircle.transform.localPosition = position;
		tutorialCircle.transform.localScale = new Vector3(0.5f, 0.5f, 1f) * AppConfig.Instance.dialogsMulty;
		tutorialCircle.gameObject.GetComponent<BoxCollider>().size = new Vector3(300f, 300f, 1f) * AppConfig.Instance.dialogsMulty;
		NGUITools.SetActive(tutorialCircle.gameObject, true);
		yield return new WaitForSeconds(0.1f);
		tutorialCircle.targetField = -1;
		tutorialCircle.actionStep = "Tutorial17Step1Action";
		OnClickAction = "Tutorial7Step1Help";
		arrow.localPosition = new Vector3(position.x, position.y + 100f * AppConfig.Instance.dialogsMulty, -10f);
		NGUITools.SetActive(arrow.gameObject, true);
		textPanel.transform.localPosition = new Vector3(position.x + 200f * AppConfig.Instance.dialogsMulty, position.y + 80f * AppConfig.Instance.dialogsMulty, -10f);
		textPanel.SetTitle(TextUtil.Instance.GetText("booster_strike_cards"));
		textPanel.SetDescription(TextUtil.Instance.GetText("info_strike_cards"));
	}
	
	/// <summary>
	/// Fires the dwarf booster with tutorialMode set only around the call, then hides the panel.
	/// </summary>
	private void Tutorial17Step1Action() {
		hud.tutorialMode = true;
		hud.BoosterDwarf(null);
		hud.tutorialMode = false;
		NGUITools.SetActive(this.gameObject, false);
	}
	#endregion
	
	#region tut22
	/// <summary>
	/// Same sequence as tutorial 7, anchored on hud.elf.
	/// </summary>
	public IEnumerator StartTutorial22() {
		OnClickAction = "none";
		tutorialCircle.actionStep = "none";
		yield return new WaitForSeconds(0.1f);
		
		Vector3 position = hud.elf.transform.localPosition + new Vector3(-140f, 60f, 0f) * AppConfig.Instance.dialogsMulty;
		position.y -= (float)Screen.height/2f * AppConfig.Instance.pixelSize;
		position.z = -10;
		tutorialCircle.transform.localPosition = position;
		tutorialCircle.transform.localScale = new Vector3(0.5f, 0.5f, 1f) * AppConfig.Instance.dialogsMulty;
		tutorialCircle.gameObject.GetComponent<BoxCollider>().size = new Vector3(300f, 300f, 1f) * AppConfig.Instance.dialogsMulty;
		NGUITools.SetActive(tutorialCircle.gameObject, true);
		yield return new WaitForSeconds(0.1f);
		tutorialCircle.targetField = -1;
		tutorialCircle.actionStep = "Tutorial22Step1Action";
		OnClickAction = "Tutorial7Step1Help";
		arrow.localPosition = new Vector3(position.x, position.y + 100f * AppConfig.Instance.dialogsMulty, -10f);
		NGUITools.SetActive(arrow.gameObject, true);
		textPanel.transform.localPosition = new Vector3(position.x + 200f * AppConfig.Instance.dialogsMulty, position.y + 80f * AppConfig.Instance.dialogsMulty, -10f);
		textPanel.SetTitle(TextUtil.Instance.GetText("booster_remove_selected_card"));
		textPanel.SetDescription(TextUtil.Instance.GetText("info_remove_selected_card"));
	}
	
	/// <summary>
	/// Fires the elf booster with tutorialMode set only around the call, then hides the panel.
	/// </summary>
	private void Tutorial22Step1Action() {
		hud.tutorialMode = true;
		hud.BoosterElf(null);
		hud.tutorialMode = false;
		NGUITools.SetActive(this.gameObject, false);
	}
	#endregion
	
	#region tut19
	/// <summary>
	/// Highlights the first cure button. Tutorials 28, 47, 58 and 67 repeat this with other text
	/// keys, and 262 uses the second cure button. The text panel goes to the left of the circle.
	/// </summary>
	public IEnumerator StartTutorial19() {
		OnClickAction = "none";
		tutorialCircle.actionStep = "none";
		yield return new WaitForSeconds(0.1f);
		
		// The offset is added to cure_1's local position. With dialogsMulty 1 and cure_1 at the
		// origin, the circle starts at (334, 97) before the half-screen shift.
		Vector3 position = new Vector3(334f, 97f, 0f) * AppConfig.Instance.dialogsMulty + hud.cure_1.transform.localPosition;
		position.y -= (float)Screen.height/2f * AppConfig.Instance.pixelSize;
		position.z = -10;
		tutorialCircle.transform.localPosition = position;
		tutorialCircle.transform.localScale = new Vector3(0.5f, 0.5f, 1f) * AppConfig.Instance.dialogsMulty;
		tutorialCircle.gameObject.GetComponent<BoxCollider>().size = new Vector3(300f, 300f, 1f) * AppConfig.Instance.dialogsMulty;
		NGUITools.SetActive(tutorialCircle.gameObject, true);
		yield return new WaitForSeconds(0.1f);
		tutorialCircle.targetField = -1;
		tutorialCircle.actionStep = "Tutorial19Step1Action";
		OnClickAction = "Tutorial7Step1Help";
		arrow.localPosition = new Vector3(position.x, position.y + 100f * AppConfig.Instance.dialogsMulty, -10f);
		NGUITools.SetActive(arrow.gameObject, true);
		// The text is placed 200 scaled units left of the circle rather than right.
		textPanel.transform.localPosition = new Vector3(position.x - 200f * AppConfig.Instance.dialogsMulty, position.y + 80f * AppConfig.Instance.dialogsMulty, -10f);
		textPanel.SetTitle(TextUtil.Instance.GetText("booster_unravel_double_play_cards"));
		textPanel.SetDescription(TextUtil.Instance.GetText("info_unravel_double_play_cards"));
	}
	
	/// <summary>
	/// Builds the event a tap on cure_1 would send, using the cobweb cure id, and passes it to
	/// hud.CureAction. tutorialMode is set only around that call.
	/// </summary>
	private void Tutorial19Step1Action() {
		hud.tutorialMode = true;
		ClickSenderEvent baseEvent = new ClickSenderEvent();
		baseEvent.id = AppConfig.BOOST_CURE_ALL_COBEWEB;
		baseEvent.clicked_game_object = hud.cure_1;
		hud.CureAction(baseEvent);
		hud.tutorialMode = false;
		NGUITools.SetActive(this.gameObject, false);
	}
	#endregion
	
	#region tut28
	/// <summary>
	/// Same sequence as tutorial 19, with the frozen-cure text.
	/// </summary>
	public IEnumerator StartTutorial28() {
		OnClickAction = "none";
		tutorialCircle.actionStep = "none";
		yield return new WaitForSeconds(0.1f);
		
		Vector3 position = new Vector3(334f, 97f, 0f) * AppConfig.Instance.dialogsMulty + hud.cure_1.transform.localPosition;
		position.y -= (float)Screen.height/2f * AppConfig.Instance.pixelSize;
		position.z = -10;
		tutorialCircle.transform.localPosition = position;
		tutorialCircle.transform.localScale = new Vector3(0.5f, 0.5f, 1f) * AppConfig.Instance.dialogsMulty;
		tutorialCircle.gameObject.GetComponent<BoxCollider>().size = new Vector3(300f, 300f, 1f) * AppConfig.Instance.dialogsMulty;
		NGUITools.SetActive(tutorialCircle.gameObject, true);
		yield return new WaitForSeconds(0.1f);
		tutorialCircle.targetField = -1;
		tutorialCircle.actionStep = "Tutorial28Step1Action";
		OnClickAction = "Tutorial7Step1Help";
		arrow.localPosition = new Vector3(position.x, position.y + 100f * AppConfig.Instance.dialogsMulty, -10f);
		NGUITools.SetActive(arrow.gameObject, true);
		textPanel.transform.localPosition = new Vector3(position.x - 200f * AppConfig.Instance.dialogsMulty, position.y + 80f * AppConfig.Instance.dialogsMulty, -10f);
		textPanel.SetTitle(TextUtil.Instance.GetText("booster_cure_all_frozen"));
		textPanel.SetDescription(TextUtil.Instance.GetText("info_cure_all_frozen"));
	}
	
	/// <summary>
	/// Sends the cure_1 event with the frozen cure id.
	/// </summary>
	private void Tutorial28Step1Action() {
		hud.tutorialMode = true;
		ClickSenderEvent baseEvent = new ClickSenderEvent();
		baseEvent.id = AppConfig.BOOST_CURE_ALL_FROZEN;
		baseEvent.clicked_game_object = hud.cure_1;
		hud.CureAction(baseEvent);
		hud.tutorialMode = false;
		NGUITools.SetActive(this.gameObject, false);
	}
	#endregion
	
	#region tut47
	/// <summary>
	/// Same sequence as tutorial 19, with the unlock text.
	/// </summary>
	public IEnumerator StartTutorial47() {
		OnClickAction = "none";
		tutorialCircle.actionStep = "none";
		yield return new WaitForSeconds(0.1f);
		
		Vector3 position = new Vector3(334f, 97f, 0f) * AppConfig.Instance.dialogsMulty + hud.cure_1.transform.localPosition;
		position.y -= (float)Screen.height/2f * AppConfig.Instance.pixelSize;
		position.z = -10;
		tutorialCircle.transform.localPosition = position;
		tutorialCircle.transform.localScale = new Vector3(0.5f, 0.5f, 1f) * AppConfig.Instance.dialogsMulty;
		tutorialCircle.gameObject.GetComponent<BoxCollider>().size = new Vector3(300f, 300f, 1f) * AppConfig.Instance.dialogsMulty;
		NGUITools.SetActive(tutorialCircle.gameObject, true);
		yield return new WaitForSeconds(0.1f);
		tutorialCircle.targetField = -1;
		tutorialCircle.actionStep = "Tutorial47Step1Action";
		OnClickAction = "Tutorial7Step1Help";
		arrow.localPosition = new Vector3(position.x, position.y + 100f * AppConfig.Instance.dialogsMulty, -10f);
		NGUITools.SetActive(arrow.gameObject, true);
		textPanel.transform.localPosition = new Vector3(position.x - 200f * AppConfig.Instance.dialogsMulty, position.y + 80f * AppConfig.Instance.dialogsMulty, -10f);
		textPanel.SetTitle(TextUtil.Instance.GetText("booster_unlock_cards"));
		textPanel.SetDescription(TextUtil.Instance.GetText("info_unlock_cards"));
	}
	
	/// <summary>
	/// Sends the cure_1 event with the wax cure id.
	/// </summary>
	private void Tutorial47Step1Action() {
		hud.tutorialMode = true;
		ClickSenderEvent baseEvent = new ClickSenderEvent();
		baseEvent.id = AppConfig.BOOST_CURE_ALL_WAX;
		baseEvent.clicked_game_object = hud.cure_1;
		hud.CureAction(baseEvent);
		hud.tutorialMode = false;
		NGUITools.SetActive(this.gameObject, false);
	}
	#endregion
	
	#region tut58
	/// <summary>
	/// Same sequence as tutorial 19, with the sand-cure text.
	/// </summary>
	public IEnumerator StartTutorial58() {
		OnClickAction = "none";
		tutorialCircle.actionStep = "none";
		yield return new WaitForSeconds(0.1f);
		
		Vector3 position = new Vector3(334f, 97f, 0f) * AppConfig.Instance.dialogsMulty + hud.cure_1.transform.localPosition;
		position.y -= (float)Screen.height/2f * AppConfig.Instance.pixelSize;
		position.z = -10;
		tutorialCircle.transform.localPosition = position;
		tutorialCircle.transform.localScale = new Vector3(0.5f, 0.5f, 1f) * AppConfig.Instance.dialogsMulty;
		tutorialCircle.gameObject.GetComponent<BoxCollider>().size = new Vector3(300f, 300f, 1f) * AppConfig.Instance.dialogsMulty;
		NGUITools.SetActive(tutorialCircle.gameObject, true);
		yield return new WaitForSeconds(0.1f);
		tutorialCircle.targetField = -1;
		tutorialCircle.actionStep = "Tutorial58Step1Action";
		OnClickAction = "Tutorial7Step1Help";
		arrow.localPosition = new Vector3(position.x, position.y + 100f * AppConfig.Instance.dialogsMulty, -10f);
		NGUITools.SetActive(arrow.gameObject, true);
		textPanel.transform.localPosition = new Vector3(position.x - 200f * AppConfig.Instance.dialogsMulty, position.y + 80f * AppConfig.Instance.dialogsMulty, -10f);
		textPanel.SetTitle(TextUtil.Instance.GetText("booster_cure_all_sand"));
		textPanel.SetDescription(TextUtil.Instance.GetText("info_cure_all_sand"));
	}
	
	/// <summary>
	/// Sends the cure_1 event with the sand cure id.
	/// </summary>
	private void Tutorial58Step1Action() {
		Debug.Log("Tutorial58Step1Action");
		hud.tutorialMode = true;
		ClickSenderEvent baseEvent = new ClickSenderEvent();
		baseEvent.id = AppConfig.BOOST_CURE_ALL_SAND;
		baseEvent.clicked_game_object = hud.cure_1;
		hud.CureAction(baseEvent);
		hud.tutorialMode = false;
		NGUITools.SetActive(this.gameObject, false);
	}
	#endregion
	
	#region tut67
	/// <summary>
	/// Same sequence as tutorial 19, with the infected-cure text.
	/// </summary>
	public IEnumerator StartTutorial67() {
		OnClickAction = "none";
		tutorialCircle.actionStep = "none";
		yield return new WaitForSeconds(0.1f);
		
		Vector3 position = new Vector3(334f, 97f, 0f) * AppConfig.Instance.dialogsMulty + hud.cure_1.transform.localPosition;
		position.y -= (float)Screen.height/2f * AppConfig.Instance.pixelSize;
		position.z = -10;
		tutorialCircle.transform.localPosition = position;
		tutorialCircle.transform.localScale = new Vector3(0.5f, 0.5f, 1f) * AppConfig.Instance.dialogsMulty;
		tutorialCircle.gameObject.GetComponent<BoxCollider>().size = new Vector3(300f, 300f, 1f) * AppConfig.Instance.dialogsMulty;
		NGUITools.SetActive(tutorialCircle.gameObject, true);
		yield return new WaitForSeconds(0.1f);
		tutorialCircle.targetField = -1;
		tutorialCircle.actionStep = "Tutorial67Step1Action";
		OnClickAction = "Tutorial7Step1Help";
		arrow.localPosition = new Vector3(position.x, position.y + 100f * AppConfig.Instance.dialogsMulty, -10f);
		NGUITools.SetActive(arrow.gameObject, true);
		textPanel.transform.localPosition = new Vector3(position.x - 200f * AppConfig.Instance.dialogsMulty, position.y + 80f * AppConfig.Instance.dialogsMulty, -10f);
		textPanel.SetTitle(TextUtil.Instance.GetText("booster_cure_all_infected"));
		textPanel.SetDescription(TextUtil.Instance.GetText("info_cure_all_infected"));
	}
	
	/// <summary>
	/// Sends the cure_1 event with the infected cure id.
	/// </summary>
	private void Tutorial67Step1Action() {
		hud.tutorialMode = true;
		ClickSenderEvent baseEvent = new ClickSenderEvent();
		baseEvent.id = AppConfig.BOOST_CURE_ALL_INFECTED;
		baseEvent.clicked_game_object = hud.cure_1;
		hud.CureAction(baseEvent);
		hud.tutorialMode = false;
		NGUITools.SetActive(this.gameObject, false);
	}
	#endregion
	
	#region tut262
	/// <summary>
	/// Same sequence as tutorial 19, but anchored on cure_2 instead of cure_1.
	/// </summary>
	public IEnumerator StartTutorial262() {
		OnClickAction = "none";
		tutorialCircle.actionStep = "none";
		yield return new WaitForSeconds(0.1f);
		
		// Same (334, 97) scaled offset as the cure_1 tutorials, applied to cure_2's position.
		Vector3 position = new Vector3(334f, 97f, 0f) * AppConfig.Instance.dialogsMulty + hud.cure_2.transform.localPosition;
		position.y -= (float)Screen.height/2f * AppConfig.Instance.pixelSize;
		position.z = -10;
		tutorialCircle.transform.localPosition = position;
		tutorialCircle.transform.localScale = new Vector3(0.5f, 0.5f, 1f) * AppConfig.Instance.dialogsMulty;
		tutorialCircle.gameObject.GetComponent<BoxCollider>().size = new Vector3(300f, 300f, 1f) * AppConfig.Instance.dialogsMulty;
		NGUITools.SetActive(tutorialCircle.gameObject, true);
		yield return new WaitForSeconds(0.1f);
		tutorialCircle.targetField = -1;
		tutorialCircle.actionStep = "Tutorial262Step1Action";
		OnClickAction = "Tutorial7Step1Help";
		arrow.localPosition = new Vector3(position.x, position.y + 100f * AppConfig.Instance.dialogsMulty, -10f);
		NGUITools.SetActive(arrow.gameObject, true);
		textPanel.transform.localPosition = new Vector3(position.x - 200f * AppConfig.Instance.dialogsMulty, position.y + 80f * AppConfig.Instance.dialogsMulty, -10f);
		textPanel.SetTitle(TextUtil.Instance.GetText("booster_cure_all_wood"));
		textPanel.SetDescription(TextUtil.Instance.GetText("info_cure_all_wood"));
	}
	
	/// <summary>
	/// Sends the wood cure id with cure_2 as the clicked object, matching the button the circle was
	/// placed on.
	/// </summary>
	private void Tutorial262Step1Action() {
		hud.tutorialMode = true;
		ClickSenderEvent baseEvent = new ClickSenderEvent();
		baseEvent.id = AppConfig.BOOST_CURE_ALL_WOOD;
		baseEvent.clicked_game_object = hud.cure_2;
		hud.CureAction(baseEvent);
		hud.tutorialMode = false;
		NGUITools.SetActive(this.gameObject, false);
	}
	#endregion
	
	#region tut25
	/// <summary>
	/// Highlights the joker container with a smaller circle.
	/// </summary>
	public IEnumerator StartTutorial25() {
		OnClickAction = "none";
		tutorialCircle.actionStep = "none";
		yield return new WaitForSeconds(0.1f);
		
		
		// The circle is placed 49 scaled units above the joker's local position.
		Vector3 position = joker.transform.localPosition + new Vector3(0f, 49f, 0f) * AppConfig.Instance.dialogsMulty;
		position.y -= (float)Screen.height/2f * AppConfig.Instance.pixelSize;
		position.z = -10;
		tutorialCircle.transform.localPosition = position;
		// Scale 0.3 with a 200 × 200 collider gives a 60 × 60 tap area at dialogsMulty 1.
		tutorialCircle.transform.localScale = new Vector3(0.3f, 0.3f, 1f) * AppConfig.Instance.dialogsMulty;
		tutorialCircle.gameObject.GetComponent<BoxCollider>().size = new Vector3(200f, 200f, 1f) * AppConfig.Instance.dialogsMulty;
		NGUITools.SetActive(tutorialCircle.gameObject, true);
		yield return new WaitForSeconds(0.1f);
		tutorialCircle.targetField = -1;
		tutorialCircle.actionStep = "Tutorial25Step1Action";
		OnClickAction = "Tutorial7Step1Help";
		arrow.localPosition = new Vector3(position.x, position.y + 100f * AppConfig.Instance.dialogsMulty, -10f);
		NGUITools.SetActive(arrow.gameObject, true);
		textPanel.transform.localPosition = new Vector3(position.x - 200f * AppConfig.Instance.dialogsMulty, position.y + 80f * AppConfig.Instance.dialogsMulty, -10f);
		textPanel.SetTitle(TextUtil.Instance.GetText("booster_extra_joker"));
		textPanel.SetDescription(TextUtil.Instance.GetText("info_extra_joker"));
	}
	
	/// <summary>
	/// Adds a joker directly. Unlike the HUD steps, it does not toggle hud.tutorialMode.
	/// </summary>
	private void Tutorial25Step1Action() {
		joker.AddJoker();
		NGUITools.SetActive(this.gameObject, false);
	}
	#endregion
	
	#region tut14
	/// <summary>
	/// Highlights the task-cards item of the task info. Tutorials 40 and 50 repeat this for other
	/// task items. The arrow points from the right and the text panel is hidden.
	/// </summary>
	public IEnumerator StartTutorial14() {
		OnClickAction = "none";
		tutorialCircle.actionStep = "none";
		yield return new WaitForSeconds(0.1f);
		
		// The two offsets sum to (40, -160) × dialogsMulty before the task item's position is
		// added.
		Vector3 position = new Vector3(40f, -40f, 0f) * AppConfig.Instance.dialogsMulty + new Vector3(0f, -120f, 0f) * AppConfig.Instance.dialogsMulty + game._task_info_cs.task_cards_table.transform.localPosition;
		// Shifts left by half the screen width and up by half the height plus 7 scaled units. For
		// a 1024 × 768 screen with pixelSize and dialogsMulty 1, x moves by -512 and y by +391.
		position.x += -(float)Screen.width * AppConfig.Instance.pixelSize * 0.5f;
		position.y += (float)Screen.height/2f * AppConfig.Instance.pixelSize + 7f * AppConfig.Instance.dialogsMulty;
		position.z = -10;
		tutorialCircle.transform.localPosition = position;
		// Scale 0.45 with a 200 × 200 collider gives a 90 × 90 tap area at dialogsMulty 1.
		tutorialCircle.transform.localScale = new Vector3(0.45f, 0.45f, 1f) * AppConfig.Instance.dialogsMulty;
		tutorialCircle.gameObject.GetComponent<BoxCollider>().size = new Vector3(200f, 200f, 1f) * AppConfig.Instance.dialogsMulty;
		NGUITools.SetActive(tutorialCircle.gameObject, true);
		yield return new WaitForSeconds(0.1f);
		tutorialCircle.targetField = -1;
		tutorialCircle.actionStep = "Tutorial14Step1Action";
		OnClickAction = "Tutorial7Step1Help";
		// The arrow sits 100 scaled units to the right and is turned -90 degrees about z.
		arrow.localPosition = new Vector3(position.x + 100f * AppConfig.Instance.dialogsMulty, position.y, -10f);
		arrow.localRotation = Quaternion.Euler(0f,0f,-90f);
		NGUITools.SetActive(arrow.gameObject, true);
		// No text accompanies the task-info tutorials.
		NGUITools.SetActive(textPanel.gameObject, false);
	}
	
	/// <summary>
	/// Asks the task info to show hint 3, passing this panel as the clicked object, then hides the
	/// panel.
	/// </summary>
	private void Tutorial14Step1Action() {
		ClickSenderEvent baseEvent = new ClickSenderEvent();
		baseEvent.id_int = 3;
		baseEvent.clicked_game_object = this.gameObject;
		game._task_info_cs.ShowHint(baseEvent);
		NGUITools.SetActive(this.gameObject, false);
	}
	#endregion
	
	#region tut40
	/// <summary>
	/// Same sequence as tutorial 14, anchored on the task streak item.
	/// </summary>
	public IEnumerator StartTutorial40() {
		OnClickAction = "none";
		tutorialCircle.actionStep = "none";
		yield return new WaitForSeconds(0.1f);
		
		Vector3 position = new Vector3(40f, -40f, 0f) * AppConfig.Instance.dialogsMulty + new Vector3(0f, -120f, 0f) * AppConfig.Instance.dialogsMulty + game._task_info_cs.task_streak.transform.localPosition;
		position.x += -(float)Screen.width * AppConfig.Instance.pixelSize * 0.5f;
		position.y += (float)Screen.height/2f * AppConfig.Instance.pixelSize + 7f * AppConfig.Instance.dialogsMulty;
		position.z = -10;
		tutorialCircle.transform.localPosition = position;
		tutorialCircle.transform.localScale = new Vector3(0.45f, 0.45f, 1f) * AppConfig.Instance.dialogsMulty;
		tutorialCircle.gameObject.GetComponent<BoxCollider>().size = new Vector3(200f, 200f, 1f) * AppConfig.Instance.dialogsMulty;
		NGUITools.SetActive(tutorialCircle.gameObject, true);
		yield return new WaitForSeconds(0.1f);
		tutorialCircle.targetField = -1;
		tutorialCircle.actionStep = "Tutorial40Step1Action";
		OnClickAction = "Tutorial7Step1Help";
		arrow.localPosition = new Vector3(position.x + 100f * AppConfig.Instance.dialogsMulty, position.y, -10f);
		arrow.localRotation = Quaternion.Euler(0f,0f,-90f);
		NGUITools.SetActive(arrow.gameObject, true);
		NGUITools.SetActive(textPanel.gameObject, false);
	}
	
	/// <summary>
	/// Shows task hint 4, then hides the panel.
	/// </summary>
	private void Tutorial40Step1Action() {
		ClickSenderEvent baseEvent = new ClickSenderEvent();
		baseEvent.id_int = 4;
		baseEvent.clicked_game_object = this.gameObject;
		game._task_info_cs.ShowHint(baseEvent);
		NGUITools.SetActive(this.gameObject, false);
	}
	#endregion
	
	#region tut50
	/// <summary>
	/// Same sequence as tutorial 14, anchored on the task time item. It adds a second, inert
	/// highlight over the level timer and then pauses that timer.
	/// </summary>
	public IEnumerator StartTutorial50() {
		OnClickAction = "none";
		tutorialCircle.actionStep = "none";
		yield return new WaitForSeconds(0.1f);
		
		Vector3 position = new Vector3(40f, -40f, 0f) * AppConfig.Instance.dialogsMulty + new Vector3(0f, -120f, 0f) * AppConfig.Instance.dialogsMulty + game._task_info_cs.task_time.transform.localPosition;
		position.x += -(float)Screen.width * AppConfig.Instance.pixelSize * 0.5f;
		position.y += (float)Screen.height/2f * AppConfig.Instance.pixelSize + 7f * AppConfig.Instance.dialogsMulty;
		position.z = -10;
		tutorialCircle.transform.localPosition = position;
		tutorialCircle.transform.localScale = new Vector3(0.45f, 0.45f, 1f) * AppConfig.Instance.dialogsMulty;
		tutorialCircle.gameObject.GetComponent<BoxCollider>().size = new Vector3(200f, 200f, 1f) * AppConfig.Instance.dialogsMulty;
		NGUITools.SetActive(tutorialCircle.gameObject, true);
		yield return new WaitForSeconds(0.1f);
		tutorialCircle.targetField = -1;
		tutorialCircle.actionStep = "Tutorial50Step1Action";
		OnClickAction = "Tutorial7Step1Help";
		arrow.localPosition = new Vector3(position.x + 100f * AppConfig.Instance.dialogsMulty, position.y, -10f);
		arrow.localRotation = Quaternion.Euler(0f,0f,-90f);
		NGUITools.SetActive(arrow.gameObject, true);
		NGUITools.SetActive(textPanel.gameObject, false);
		
		// 2-nd circle
		position = new Vector3(0f, 49f, 0f) * AppConfig.Instance.dialogsMulty + game._level_time_cs.transform.localPosition;
		position.y -= (float)Screen.height/2f * AppConfig.Instance.pixelSize;
		position.z = -10;
		// Clones the circle as it is now, already placed and armed. The copy carries the circle's
		// components and field values.
		var second_circle = Instantiate(tutorialCircle.gameObject) as GameObject;
		// Parented to this panel, so deactivating the panel hides the clone too.
		second_circle.transform.parent = this.transform;
		second_circle.transform.localPosition = position;
		// Scaled wider than tall, 0.65 by 0.35, to frame the timer.
		second_circle.transform.localScale = new Vector3(0.65f, 0.35f, 1f) * AppConfig.Instance.dialogsMulty;
		// Turning off the clone's collider keeps taps on it from reaching its copied components,
		// so only the real circle completes the step.
		second_circle.gameObject.GetComponent<BoxCollider>().enabled = false;
		// The timer keeps running for 1.1 s after the highlights appear, then is paused.
		yield return new WaitForSeconds(1.1f);
		game._level_time_cs.Pause();
	}
	
	/// <summary>
	/// Shows task hint 2 and resumes the level timer paused at the end of StartTutorial50, then
	/// hides the panel.
	/// </summary>
	private void Tutorial50Step1Action() {
		ClickSenderEvent baseEvent = new ClickSenderEvent();
		baseEvent.id_int = 2;
		baseEvent.clicked_game_object = this.gameObject;
		game._task_info_cs.ShowHint(baseEvent);
		game._level_time_cs.Resume();
		NGUITools.SetActive(this.gameObject, false);
	}
	#endregion
	
}
