/*
 * A game-over popup that enlarges its background after one frame and moves its local z by -15.
 * Finish hides the popup and asks the pop-up controller to show the "result" panel.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class GameOver : MonoBehaviour
{
	
	public GameObject pop_ups_controller_go;
	public GameObject anim_go;
	
	public UISprite background;
	
	private PopUpsControllerBase _pop_ups_controller;
	
	// Use this for initialization
	private void Start ()
	{		
		// This is set in Start, so calling Finish before Start would use a null controller.
		_pop_ups_controller = pop_ups_controller_go.GetComponent<PopUpsControllerBase>();
		StartCoroutine(InitBackground());
	}

    IEnumerator InitBackground()
    {
        yield return new WaitForEndOfFrame();

        if (background != null)
        {
            background.transform.localScale = new Vector3(2000, 2000, 0) * AppConfig.Instance.dialogsMulty;
        }
		transform.localPosition += new Vector3(0, 0, -15);           
    }
	
    public void Finish()
    {
        CloseMeCore();
    }
	
	private void CloseMe(UITweener ui_tweener)
	{
        // Invoke finds the method by its name string after one second, so renaming CloseMeCore
        // would break this call.
        this.Invoke("CloseMeCore", 1);
	}
	
	private void CloseMeCore()
	{
		NGUITools.SetActive(this.gameObject, false);
		_pop_ups_controller.ShowPanel("result");
	}
	
}
