/*
 * Shows the outcome of one task as a text line with a success or fail sign. Succes and Fail set
 * the text and start two coroutines. The first waits 0.3 seconds, then grows the sign from tiny to
 * 30 times dialogsMulty over 0.5 seconds with an elastic ease and snaps it to native size. The
 * second re-measures the text at the end of the frame and caps its height at 15 times
 * dialogsMulty.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TaskResult : MonoBehaviour 
{
    public UISprite succesSign;
    public UISprite failSign;
    public UILabel description;
    
    void Start()
    {
        // Both signs start hidden, and ShowSign shows only the one it is given.
        succesSign.enabled = false;
        failSign.enabled = false;
    }
    private IEnumerator ReinitTextSize()
    {
        yield return new WaitForEndOfFrame();
        description.text = description.text + " ";
        description.MakePixelPerfect();
        Vector3 scale = description.transform.localScale;
        // With a dialogsMulty of 2, text taller than 30 is clamped to 30 by 30.
        if(scale.y > 15f*AppConfig.Instance.dialogsMulty)
        {
            description.transform.localScale = new Vector3(15f,15f, 1f) * AppConfig.Instance.dialogsMulty;
        }
    }
    public void Succes(string label)
    {
        description.text = label;
        description.MakePixelPerfect();
        StartCoroutine(ShowSign(succesSign));
        StartCoroutine(ReinitTextSize());
    }
    public void Fail(string label)
    {
        description.text = label;
        description.MakePixelPerfect();
        StartCoroutine(ShowSign(failSign));
        StartCoroutine(ReinitTextSize());
    }
    private IEnumerator ShowSign(UISprite sprite)
    {
        sprite.enabled = false;
        yield return new WaitForSeconds(0.3f);
        // Starting at 0.1 makes the scale tween grow the sign from almost nothing.
        sprite.transform.localScale = new Vector3(0.1f,0.1f,0.1f);
        sprite.enabled = true;
        Hashtable settings = new Hashtable();
        settings.Add("scale", new Vector3(30f, 30f, 0f) * AppConfig.Instance.dialogsMulty);
        settings.Add("time", 0.5f);
        settings.Add("easetype", iTween.EaseType.easeInOutElastic);
        settings.Add("oncomplete", "ResetSign");
        settings.Add("oncompletetarget", this.gameObject);
        iTween.ScaleTo(sprite.gameObject, settings);
        // The 0.6 second wait outlasts the 0.5 second tween, so native size is applied after the
        // animation ends.
        yield return new WaitForSeconds(0.6f);
        sprite.MakePixelPerfect();
    }
    /// <summary>
    /// Called by iTween when the tween finishes; it snaps whichever sign is visible to native size.
    /// </summary>
    private void ResetSign()
    {
        if(succesSign.enabled)
        {
            succesSign.MakePixelPerfect();
        }
        if(failSign.enabled)
        {
            failSign.MakePixelPerfect();
        }
    }
}
