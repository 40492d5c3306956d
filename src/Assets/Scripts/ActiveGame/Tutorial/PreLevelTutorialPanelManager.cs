/*
 * Runs a two-step pre-level tutorial over a PreLevelPuzzle panel for each of four boosters, using
 * string action names as its step state. A StartTutorial coroutine prepares one booster,
 * highlights it with the circle, the arrow and the text panel, and stores a step name in the
 * circle's actionStep. BoxClicked maps that name to the matching Step1 coroutine, which selects
 * the booster and moves the highlight box onto the play button. The box's actionStep then leads to
 * Step2, which starts the level and hides this panel. OnClickAction separately decides what a
 * click on this panel itself does. Each step clears both names first and sets the next ones only
 * after a short wait, so clicks during a transition fall into the "none" cases.
 */
using UnityEngine;
using System.Collections;

public class PreLevelTutorialPanelManager : MonoBehaviour
{
	/// <summary>
	/// Hidden from the inspector, so it must be assigned from code before Start runs and before any
	/// tutorial starts, because both read tablet_mode and the booster and play button transforms
	/// from it.
	/// </summary>
	[HideInInspector]
	public PreLevelPuzzle preLevelPanel;
	public Transform arrow = null;
	public TutorialTextPanelManager textPanel;
	public UISprite background;
	public TutorialCircleManager tutorialCircle;
	public TutorialBoxesManager tutorial1Boxes;
	
	/// <summary>
	/// Scale saved just before a punch animation, so a punch that is still running can be cancelled
	/// and its target restored to normal size. Both help methods share it, so it holds whichever
	/// object was punched last; this works only because the circle is hidden before the box starts
	/// pulsing.
	/// </summary>
	private Vector3 tutorial1BoxesSize;
	
	/// <summary>
	/// Picks the reaction in OnClick. "none" ignores clicks, and any value without a case logs a
	/// warning.
	/// </summary>
	private string OnClickAction = "none";
	
	/// <summary>
	/// Places the panel at z -48 and, in tablet mode, shifts it right by 130 scaled units; with
	/// dialogsMulty 1.5 that is x = 195.
	/// </summary>
	void Start ()
	{
		transform.localPosition = new Vector3(0f, 0f, -48.0f);
		if (preLevelPanel.tablet_mode)
		{
			transform.localPosition += new Vector3(130f, 0f, 0f) * AppConfig.Instance.dialogsMulty;
		}
	}
	
	/// <summary>
	/// Click handler for this panel's own object, selected by OnClickAction. While a tutorial waits
	/// for the circle or the box, the help cases pulse that highlight, so a click outside the
	/// target points back to it.
	/// </summary>
	void OnClick()
	{
		switch (OnClickAction)
		{
		case "none":
			break;
			
		case "close":
			NGUITools.SetActive(gameObject, false);
			break;

		case "Tutorial5Step1Help":
			Tutorial5Step1Help();
			break;
				
		case "Tutorial5Step1HelpBox":
			Tutorial5Step1HelpBox();
			break;

		default:
			Debug.LogWarning("[TutorialPanelManager] [OnClick] action parse error! this.OnClickAction = " + OnClickAction);
			break;
		}
	}
	
	/// <summary>
	/// Only actionName is read. The Step1 actions are coroutines because they wait between phases,
	/// so they must go through StartCoroutine; calling them directly would only create an iterator
	/// and run nothing. The Step2 actions finish at once.
	/// </summary>
	public void BoxClicked(int targetField, string actionName, string targetType = "box")
	{
		switch (actionName)
		{
		case "none":
			break;
			
		case "Tutorial5Step1Action":
			StartCoroutine(Tutorial5Step1Action());
			break;
			
		case "Tutorial5Step2Action":
			Tutorial5Step2Action();
			break;
			
			
			
			
		case "Tutorial10Step1Action":
			StartCoroutine(Tutorial10Step1Action());
			break;
			
		case "Tutorial10Step2Action":
			Tutorial10Step2Action();
			break;
			
			
			
			
		case "Tutorial20Step1Action":
			StartCoroutine(Tutorial20Step1Action());
			break;
			
		case "Tutorial20Step2Action":
			Tutorial20Step2Action();
			break;
			
			
			
			
		case "Tutorial54Step1Action":
			StartCoroutine(Tutorial54Step1Action());
			break;
			
		case "Tutorial54Step2Action":
			Tutorial54Step2Action();
			break;
			
			

		default:
			Debug.LogWarning("[TutorialPanelManager] [BoxClicked] action parse error! actionName = " + actionName);
			break;
		}
	}
	
	//============================================================================== Tutorial5
	public IEnumerator StartTutorial5()
	{
		// Must run as a coroutine. In phone mode the circle ends at booster y + 190m + 25m - 45m =
		// booster y + 170m at scale 0.5m, where m is dialogsMulty; with m = 1 and the booster at y
		// -300, that is y -130. In tablet mode it sits at booster y + 15m with scale 0.35m. The
		// collider is 300 by 300 scaled units in both modes.
		OnClickAction = "none";
		tutorialCircle.actionStep = "none";
		
		yield return new WaitForSeconds(0.1f);
		
		// Prepares this booster before the circle is placed over it. Step1 later selects the same
		// booster through SelectBooster.
		preLevelPanel.booster_4.InitForTutorial();
		
		Vector3 tmp = preLevelPanel.booster_4.transform.localPosition + new Vector3(0f, 190f, 0f) * AppConfig.Instance.dialogsMulty + new Vector3(0f, 25f, 0f) * AppConfig.Instance.dialogsMulty;
		// Every tutorial element is put at z -10, so the circle, arrow, box and text panel share
		// one depth.
		tmp.z = -10.0f;
		
		tutorialCircle.transform.localPosition = tmp;
		tutorialCircle.transform.localScale = new Vector3(0.5f, 0.5f, 1f) * AppConfig.Instance.dialogsMulty;
		tutorialCircle.gameObject.GetComponent<BoxCollider>().size = new Vector3(300f, 300f, 1f) * AppConfig.Instance.dialogsMulty;
				
		if (preLevelPanel.tablet_mode)
		{
			tutorialCircle.transform.localScale *= 0.7f;
			tmp =preLevelPanel.booster_4.transform.localPosition + new Vector3(0f, 15f, 0f) * AppConfig.Instance.dialogsMulty;
			tmp.z = -10.0f;
			tutorialCircle.transform.localPosition = tmp;
		}
		else
		{
			tmp.y -= 45f * AppConfig.Instance.dialogsMulty;
			tutorialCircle.transform.localPosition = tmp;	
		}
		
		NGUITools.SetActive(tutorialCircle.gameObject, true);
		
		yield return new WaitForSeconds(0.1f);
		
		// The step name and the help action are set only after the second wait, so clicks during
		// the first 0.2 s do nothing.
		tutorialCircle.targetField = -1;
		tutorialCircle.actionStep = "Tutorial5Step1Action";
		
		OnClickAction = "Tutorial5Step1Help";
		
		//---- arrow
		tmp.y -= 90f * AppConfig.Instance.dialogsMulty;
		arrow.localPosition = new Vector3(tmp.x, tmp.y + 190f * AppConfig.Instance.dialogsMulty, -10.0f);
		NGUITools.SetActive(arrow.gameObject, true);
		
		//---- textbox
		textPanel.transform.localPosition = new Vector3(tmp.x - 200f * AppConfig.Instance.dialogsMulty, tmp.y + 180f * AppConfig.Instance.dialogsMulty, -10.0f);
		textPanel.SetTitle(TextUtil.Instance.GetText("booster_wild_card"));
		textPanel.SetDescription(TextUtil.Instance.GetText("info_wild_card"));
	}
	
	/// <summary>
	/// If an earlier punch is still running, it is destroyed and the saved scale is put back before
	/// a new one starts. Without this, a click in the middle of a punch would capture an inflated
	/// scale, and each later pulse would grow from it. The punch amount is half the current scale,
	/// so 0.5 gives 0.25 over 0.5 s.
	/// </summary>
	private void Tutorial5Step1Help()
	{
		iTween tw = tutorialCircle.gameObject.GetComponent<iTween>();
		if (tw != null)
		{
			Destroy(tw);
			tutorialCircle.transform.localScale = tutorial1BoxesSize;
		}
		
		tutorial1BoxesSize = tutorialCircle.transform.localScale;
		Hashtable args = new Hashtable();
		args.Add("amount", tutorialCircle.transform.localScale * 0.5f);
		args.Add("islocal", true);
		args.Add("time", 0.5f);
		iTween.PunchScale(tutorialCircle.gameObject, args);
	}
	
	/// <summary>
	/// Same pulse as Tutorial5Step1Help, applied to the highlight box and sharing
	/// tutorial1BoxesSize with it.
	/// </summary>
	private void Tutorial5Step1HelpBox()
	{
		iTween tw = tutorial1Boxes.gameObject.GetComponent<iTween>();
		if (tw != null)
		{
			Destroy(tw);
			tutorial1Boxes.transform.localScale = tutorial1BoxesSize;
		}
		
		tutorial1BoxesSize = tutorial1Boxes.transform.localScale;
		Hashtable args = new Hashtable();
		args.Add("amount", tutorial1Boxes.transform.localScale * 0.5f);
		args.Add("islocal", true);
		args.Add("time",  0.5f);
		
		iTween.PunchScale(tutorial1Boxes.gameObject, args);
	}
	
	/// <summary>
	/// Clears the step names first so that a second click on the circle cannot start this coroutine
	/// again while it runs. Any punch still on the box is removed and given 0.1 s to stop before
	/// the box is moved.
	/// </summary>
	private IEnumerator Tutorial5Step1Action()
	{
		OnClickAction = "none";
		tutorialCircle.actionStep = "none";
		
		yield return new WaitForSeconds(0.2f);
		
		iTween tw = tutorial1Boxes.gameObject.GetComponent<iTween>();
		if (tw != null)
		{
			Destroy(tw);
			yield return new WaitForSeconds(0.1f);
		}
		
		NGUITools.SetActive(tutorialCircle.gameObject, false);
		
		// Selects the booster through the panel's own click path with id_int 3, as if the player
		// had tapped it.
		ClickSenderEvent cse = new ClickSenderEvent();
		cse.id_int = 3;
		cse.id = AppConfig.BOOST_WILD_CARD;
		preLevelPanel.SelectBooster(cse);
		
		// Box placement: in phone mode y = play button y + 190m - 20m = +170m at scale 1.05m by
		// 0.8m; in tablet mode it sits on the play button at 0.85m by 0.7m. The collider is 420 by
		// 160 scaled units in both modes.
		Vector3 tmp = preLevelPanel.play_btn.transform.localPosition;
		tmp.y += 190f * AppConfig.Instance.dialogsMulty;
		tmp.z = -10.0f;
		
		tutorial1Boxes.transform.localPosition = tmp;
		tutorial1Boxes.transform.localScale = new Vector3(0.85f, 0.7f, 1f) * AppConfig.Instance.dialogsMulty;
		tutorial1Boxes.gameObject.GetComponent<BoxCollider>().size = new Vector3(420f, 160f, 1f) * AppConfig.Instance.dialogsMulty;
		NGUITools.SetActive(tutorial1Boxes.gameObject, true);
		
		if (preLevelPanel.tablet_mode)
		{
			tmp = preLevelPanel.play_btn.transform.localPosition;
			tmp.z = -10.0f;
			tutorial1Boxes.transform.localPosition = tmp;
		}
		else
		{
			tmp.y -= 20f * AppConfig.Instance.dialogsMulty;
			tutorial1Boxes.transform.localPosition = tmp;
			tutorial1Boxes.transform.localScale = new Vector3(1.05f, 0.8f, 1f) * AppConfig.Instance.dialogsMulty;
		}
		
		// The arrow is switched off around its move and then on again, ending 90m above the box:
		// play button y + 260m in phone mode, +90m in tablet mode.
		NGUITools.SetActive(arrow.gameObject, false);
		arrow.localPosition = new Vector3(tmp.x, tmp.y + 90f * AppConfig.Instance.dialogsMulty, -10.0f);
		NGUITools.SetActive(arrow.gameObject, true);
		NGUITools.SetActive(textPanel.gameObject, false);
		
		yield return new WaitForSeconds(0.3f);
		
		// After a 0.3 s pause the box becomes the active target; its click leads to
		// Tutorial5Step2Action through BoxClicked.
		tutorial1Boxes.targetField = -1;
		tutorial1Boxes.actionStep = "Tutorial5Step2Action";
		
		// From here, clicks on this panel pulse the box instead of the hidden circle.
		OnClickAction = "Tutorial5Step1HelpBox";
	}
	
	/// <summary>
	/// Starts the level while this panel is still active, then hides the panel, which ends the
	/// tutorial.
	/// </summary>
	private void Tutorial5Step2Action()
	{
		preLevelPanel.Play();		
		NGUITools.SetActive(gameObject, false);
	}
	//============================================================================== /Tutorial5
	
	
	//============================================================================== Tutorial10
	public IEnumerator StartTutorial10()
	{
		// Same flow as StartTutorial5 for booster_2, except that the text panel is placed 200m to
		// the right of the circle.
		OnClickAction = "none";
		tutorialCircle.actionStep = "none";
		
		yield return new WaitForSeconds(0.1f);
		
		preLevelPanel.booster_2.InitForTutorial();
		
		Vector3 tmp = preLevelPanel.booster_2.transform.localPosition + new Vector3(0f, 190f, 0f) * AppConfig.Instance.dialogsMulty + new Vector3(0f, 25f, 0f) * AppConfig.Instance.dialogsMulty;
		tmp.z = -10.0f;
		
		tutorialCircle.transform.localPosition = tmp;
		tutorialCircle.transform.localScale = new Vector3(0.5f, 0.5f, 1f) * AppConfig.Instance.dialogsMulty;
		tutorialCircle.gameObject.GetComponent<BoxCollider>().size = new Vector3(300f, 300f, 1f) * AppConfig.Instance.dialogsMulty;
				
		if (preLevelPanel.tablet_mode)
		{
			tutorialCircle.transform.localScale *= 0.7f;
			tmp =preLevelPanel.booster_2.transform.localPosition + new Vector3(0f, 15f, 0f) * AppConfig.Instance.dialogsMulty;
			tmp.z = -10.0f;
			tutorialCircle.transform.localPosition = tmp;
		}
		else
		{
			tmp.y -= 45f * AppConfig.Instance.dialogsMulty;
			tutorialCircle.transform.localPosition = tmp;	
		}
		
		NGUITools.SetActive(tutorialCircle.gameObject, true);
		
		yield return new WaitForSeconds(0.1f);
		
		tutorialCircle.targetField = -1;
		tutorialCircle.actionStep = "Tutorial10Step1Action";
		
		// Reuses the Tutorial5 circle pulse, since the help behaviour is the same for every
		// booster.
		OnClickAction = "Tutorial5Step1Help";
		
		//---- arrow
		tmp.y -= 90f * AppConfig.Instance.dialogsMulty;
		arrow.localPosition = new Vector3(tmp.x, tmp.y + 190f * AppConfig.Instance.dialogsMulty, -10.0f);
		NGUITools.SetActive(arrow.gameObject, true);
		
		//---- textbox
		textPanel.transform.localPosition = new Vector3(tmp.x + 200f * AppConfig.Instance.dialogsMulty, tmp.y + 180f * AppConfig.Instance.dialogsMulty, -10.0f);
		textPanel.SetTitle(TextUtil.Instance.GetText("booster_extra_joker"));
		textPanel.SetDescription(TextUtil.Instance.GetText("info_extra_joker"));
	}
	
	/// <summary>
	/// Same sequence as Tutorial5Step1Action, but it selects booster_2's booster with id_int 1 and
	/// AppConfig.BOOST_EXTRA_JOKER.
	/// </summary>
	private IEnumerator Tutorial10Step1Action()
	{
		OnClickAction = "none";
		tutorialCircle.actionStep = "none";
		
		yield return new WaitForSeconds(0.2f);
		
		iTween tw = tutorial1Boxes.gameObject.GetComponent<iTween>();
		if (tw != null)
		{
			Destroy(tw);
			yield return new WaitForSeconds(0.1f);
		}
		
		NGUITools.SetActive(tutorialCircle.gameObject, false);
		
		ClickSenderEvent cse = new ClickSenderEvent();
		cse.id_int = 1;
		cse.id = AppConfig.BOOST_EXTRA_JOKER;
		preLevelPanel.SelectBooster(cse);
		
		Vector3 tmp = preLevelPanel.play_btn.transform.localPosition;
		tmp.y += 190f * AppConfig.Instance.dialogsMulty;
		tmp.z = -10.0f;
		
		tutorial1Boxes.transform.localPosition = tmp;
		tutorial1Boxes.transform.localScale = new Vector3(0.85f, 0.7f, 1f) * AppConfig.Instance.dialogsMulty;
		tutorial1Boxes.gameObject.GetComponent<BoxCollider>().size = new Vector3(420f, 160f, 1f) * AppConfig.Instance.dialogsMulty;
		NGUITools.SetActive(tutorial1Boxes.gameObject, true);
		
		if (preLevelPanel.tablet_mode)
		{
			tmp = preLevelPanel.play_btn.transform.localPosition;
			tmp.z = -10.0f;
			tutorial1Boxes.transform.localPosition = tmp;
		}
		else
		{
			tmp.y -= 20f * AppConfig.Instance.dialogsMulty;
			tutorial1Boxes.transform.localPosition = tmp;
			tutorial1Boxes.transform.localScale = new Vector3(1.05f, 0.8f, 1f) * AppConfig.Instance.dialogsMulty;
		}
		
		NGUITools.SetActive(arrow.gameObject, false);
		arrow.localPosition = new Vector3(tmp.x, tmp.y + 90f * AppConfig.Instance.dialogsMulty, -10.0f);
		NGUITools.SetActive(arrow.gameObject, true);
		NGUITools.SetActive(textPanel.gameObject, false);
		
		yield return new WaitForSeconds(0.3f);
		
		tutorial1Boxes.targetField = -1;
		// The box's next click runs Tutorial10Step2Action.
		tutorial1Boxes.actionStep = "Tutorial10Step2Action";
		
		// Reuses the Tutorial5 box pulse.
		OnClickAction = "Tutorial5Step1HelpBox";
	}
	
	/// <summary>
	/// Starts the level, then hides the panel.
	/// </summary>
	private void Tutorial10Step2Action()
	{
		preLevelPanel.Play();		
		NGUITools.SetActive(gameObject, false);
	}
	//============================================================================== /Tutorial10
	
	//============================================================================== Tutorial20
	public IEnumerator StartTutorial20()
	{
		// Same flow as StartTutorial5 for booster_1, with the text panel placed 200m to the right.
		OnClickAction = "none";
		tutorialCircle.actionStep = "none";
		
		yield return new WaitForSeconds(0.1f);
		
		preLevelPanel.booster_1.InitForTutorial();
		
		Vector3 tmp = preLevelPanel.booster_1.transform.localPosition + new Vector3(0f, 190f, 0f) * AppConfig.Instance.dialogsMulty + new Vector3(0f, 25f, 0f) * AppConfig.Instance.dialogsMulty;
		tmp.z = -10.0f;
		
		tutorialCircle.transform.localPosition = tmp;
		tutorialCircle.transform.localScale = new Vector3(0.5f, 0.5f, 1f) * AppConfig.Instance.dialogsMulty;
		tutorialCircle.gameObject.GetComponent<BoxCollider>().size = new Vector3(300f, 300f, 1f) * AppConfig.Instance.dialogsMulty;
				
		if (preLevelPanel.tablet_mode)
		{
			tutorialCircle.transform.localScale *= 0.7f;
			tmp =preLevelPanel.booster_1.transform.localPosition + new Vector3(0f, 15f, 0f) * AppConfig.Instance.dialogsMulty;
			tmp.z = -10.0f;
			tutorialCircle.transform.localPosition = tmp;
		}
		else
		{
			tmp.y -= 45f * AppConfig.Instance.dialogsMulty;
			tutorialCircle.transform.localPosition = tmp;	
		}
		
		NGUITools.SetActive(tutorialCircle.gameObject, true);
		
		yield return new WaitForSeconds(0.1f);
		
		tutorialCircle.targetField = -1;
		tutorialCircle.actionStep = "Tutorial20Step1Action";
		
		// Reuses the Tutorial5 circle pulse.
		OnClickAction = "Tutorial5Step1Help";
		
		//---- arrow
		tmp.y -= 90f * AppConfig.Instance.dialogsMulty;
		arrow.localPosition = new Vector3(tmp.x, tmp.y + 190f * AppConfig.Instance.dialogsMulty, -10.0f);
		NGUITools.SetActive(arrow.gameObject, true);
		
		//---- textbox
		textPanel.transform.localPosition = new Vector3(tmp.x + 200f * AppConfig.Instance.dialogsMulty, tmp.y + 180f * AppConfig.Instance.dialogsMulty, -10.0f);
		textPanel.SetTitle(TextUtil.Instance.GetText("booster_extra_cards"));
		textPanel.SetDescription(TextUtil.Instance.GetText("info_extra_cards"));
	}
	
	/// <summary>
	/// Same sequence as Tutorial5Step1Action, but it selects with id_int 0 and
	/// AppConfig.BOOST_EXTRA_CARDS.
	/// </summary>
	private IEnumerator Tutorial20Step1Action()
	{
		OnClickAction = "none";
		tutorialCircle.actionStep = "none";
		
		yield return new WaitForSeconds(0.2f);
		
		iTween tw = tutorial1Boxes.gameObject.GetComponent<iTween>();
		if (tw != null)
		{
			Destroy(tw);
			yield return new WaitForSeconds(0.1f);
		}
		
		NGUITools.SetActive(tutorialCircle.gameObject, false);
		
		ClickSenderEvent cse = new ClickSenderEvent();
		cse.id_int = 0;
		cse.id = AppConfig.BOOST_EXTRA_CARDS;
		preLevelPanel.SelectBooster(cse);
		
		Vector3 tmp = preLevelPanel.play_btn.transform.localPosition;
		tmp.y += 190f * AppConfig.Instance.dialogsMulty;
		tmp.z = -10.0f;
		
		tutorial1Boxes.transform.localPosition = tmp;
		tutorial1Boxes.transform.localScale = new Vector3(0.85f, 0.7f, 1f) * AppConfig.Instance.dialogsMulty;
		tutorial1Boxes.gameObject.GetComponent<BoxCollider>().size = new Vector3(420f, 160f, 1f) * AppConfig.Instance.dialogsMulty;
		NGUITools.SetActive(tutorial1Boxes.gameObject, true);
		
		if (preLevelPanel.tablet_mode)
		{
			tmp = preLevelPanel.play_btn.transform.localPosition;
			tmp.z = -10.0f;
			tutorial1Boxes.transform.localPosition = tmp;
		}
		else
		{
			tmp.y -= 20f * AppConfig.Instance.dialogsMulty;
			tutorial1Boxes.transform.localPosition = tmp;
			tutorial1Boxes.transform.localScale = new Vector3(1.05f, 0.8f, 1f) * AppConfig.Instance.dialogsMulty;
		}
		
		NGUITools.SetActive(arrow.gameObject, false);
		arrow.localPosition = new Vector3(tmp.x, tmp.y + 90f * AppConfig.Instance.dialogsMulty, -10.0f);
		NGUITools.SetActive(arrow.gameObject, true);
		NGUITools.SetActive(textPanel.gameObject, false);
		
		yield return new WaitForSeconds(0.3f);
		
		tutorial1Boxes.targetField = -1;
		// The box's next click runs Tutorial20Step2Action.
		tutorial1Boxes.actionStep = "Tutorial20Step2Action";
		
		// Reuses the Tutorial5 box pulse.
		OnClickAction = "Tutorial5Step1HelpBox";		
	}
	
	/// <summary>
	/// Starts the level, then hides the panel.
	/// </summary>
	private void Tutorial20Step2Action()
	{
		preLevelPanel.Play();		
		NGUITools.SetActive(gameObject, false);
	}
	//============================================================================== /Tutorial20
	
	//============================================================================== Tutorial54
	
	public IEnumerator StartTutorial54()
	{
				// Same flow as StartTutorial5 for booster_5, with the text panel 200m to the left
				// of the circle, as in Tutorial5.
				OnClickAction = "none";
		tutorialCircle.actionStep = "none";
		
		yield return new WaitForSeconds(0.1f);
		
		preLevelPanel.booster_5.InitForTutorial();
		
		Vector3 tmp = preLevelPanel.booster_5.transform.localPosition + new Vector3(0f, 190f, 0f) * AppConfig.Instance.dialogsMulty + new Vector3(0f, 25f, 0f) * AppConfig.Instance.dialogsMulty;
		tmp.z = -10.0f;
		
		tutorialCircle.transform.localPosition = tmp;
		tutorialCircle.transform.localScale = new Vector3(0.5f, 0.5f, 1f) * AppConfig.Instance.dialogsMulty;
		tutorialCircle.gameObject.GetComponent<BoxCollider>().size = new Vector3(300f, 300f, 1f) * AppConfig.Instance.dialogsMulty;
				
		if (preLevelPanel.tablet_mode)
		{
			tutorialCircle.transform.localScale *= 0.7f;
			tmp =preLevelPanel.booster_5.transform.localPosition + new Vector3(0f, 15f, 0f) * AppConfig.Instance.dialogsMulty;
			tmp.z = -10.0f;
			tutorialCircle.transform.localPosition = tmp;
		}
		else
		{
			tmp.y -= 45f * AppConfig.Instance.dialogsMulty;
			tutorialCircle.transform.localPosition = tmp;	
		}
		
		NGUITools.SetActive(tutorialCircle.gameObject, true);
		
		yield return new WaitForSeconds(0.1f);
		
		tutorialCircle.targetField = -1;
		tutorialCircle.actionStep = "Tutorial54Step1Action";
		
		// Reuses the Tutorial5 circle pulse.
		OnClickAction = "Tutorial5Step1Help";
		
		//---- arrow
		tmp.y -= 90f * AppConfig.Instance.dialogsMulty;
		arrow.localPosition = new Vector3(tmp.x, tmp.y + 190f * AppConfig.Instance.dialogsMulty, -10.0f);
		NGUITools.SetActive(arrow.gameObject, true);
		
		//---- textbox
		textPanel.transform.localPosition = new Vector3(tmp.x - 200f * AppConfig.Instance.dialogsMulty, tmp.y + 180f * AppConfig.Instance.dialogsMulty, -10.0f);
		textPanel.SetTitle(TextUtil.Instance.GetText("booster_extra_time"));
		textPanel.SetDescription(TextUtil.Instance.GetText("info_extra_time"));
	}
	
	/// <summary>
	/// Same sequence as Tutorial5Step1Action, but it selects with id_int 0 and
	/// AppConfig.BOOST_EXTRA_TIME.
	/// </summary>
	private IEnumerator Tutorial54Step1Action()
	{
		OnClickAction = "none";
		tutorialCircle.actionStep = "none";
		
		yield return new WaitForSeconds(0.2f);
		
		iTween tw = tutorial1Boxes.gameObject.GetComponent<iTween>();
		if (tw != null)
		{
			Destroy(tw);
			yield return new WaitForSeconds(0.1f);
		}
		
		NGUITools.SetActive(tutorialCircle.gameObject, false);
		
		ClickSenderEvent cse = new ClickSenderEvent();
		cse.id_int = 0;
		cse.id = AppConfig.BOOST_EXTRA_TIME;
		preLevelPanel.SelectBooster(cse);
		
		Vector3 tmp = preLevelPanel.play_btn.transform.localPosition;
		tmp.y += 190f * AppConfig.Instance.dialogsMulty;
		tmp.z = -10.0f;
		
		tutorial1Boxes.transform.localPosition = tmp;
		tutorial1Boxes.transform.localScale = new Vector3(0.85f, 0.7f, 1f) * AppConfig.Instance.dialogsMulty;
		tutorial1Boxes.gameObject.GetComponent<BoxCollider>().size = new Vector3(420f, 160f, 1f) * AppConfig.Instance.dialogsMulty;
		NGUITools.SetActive(tutorial1Boxes.gameObject, true);
		
		if (preLevelPanel.tablet_mode)
		{
			tmp = preLevelPanel.play_btn.transform.localPosition;
			tmp.z = -10.0f;
			tutorial1Boxes.transform.localPosition = tmp;
		}
		else
		{
			tmp.y -= 20f * AppConfig.Instance.dialogsMulty;
			tutorial1Boxes.transform.localPosition = tmp;
			tutorial1Boxes.transform.localScale = new Vector3(1.05f, 0.8f, 1f) * AppConfig.Instance.dialogsMulty;
		}
		
		NGUITools.SetActive(arrow.gameObject, false);
		arrow.localPosition = new Vector3(tmp.x, tmp.y + 90f * AppConfig.Instance.dialogsMulty, -10.0f);
		NGUITools.SetActive(arrow.gameObject, true);
		NGUITools.SetActive(textPanel.gameObject, false);
		
		yield return new WaitForSeconds(0.3f);
		
		tutorial1Boxes.targetField = -1;
		// The box's next click runs Tutorial54Step2Action.
		tutorial1Boxes.actionStep = "Tutorial54Step2Action";
		
		// Reuses the Tutorial5 box pulse.
		OnClickAction = "Tutorial5Step1HelpBox";
	
	}
	
	/// <summary>
	/// Starts the level, then hides the panel.
	/// </summary>
	private void Tutorial54Step2Action()
	{
		preLevelPanel.Play();		
		NGUITools.SetActive(gameObject, false);
	}
	
	//============================================================================== /Tutorial54
}
