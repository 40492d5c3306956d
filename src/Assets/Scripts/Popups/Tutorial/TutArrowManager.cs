/*
 * Sets the arrow to native size, then bounces it up and down by 0.1 times dialogsMulty local units
 * without end, taking 0.6 seconds per leg.
 */
using UnityEngine;
using System.Collections;

public class TutArrowManager : MonoBehaviour 
{
    public UISprite arrowSprite;

    void Start()
    {
        arrowSprite.MakePixelPerfect();
        Hashtable settings = new Hashtable();
        settings.Add("amount", new Vector3(0, 0.1f, 0) * AppConfig.Instance.dialogsMulty);
        settings.Add("time", 0.6f);
        settings.Add("islocal", true);
        settings.Add("easetype", iTween.EaseType.easeInOutCirc);
        settings.Add("looptype", iTween.LoopType.pingPong);
        iTween.MoveBy(arrowSprite.gameObject, settings);
    }
}
