/*
 * Shows a localized "more games" button. Two frames after Start, it caches the waiting manager
 * from the "Pop ups panel" object; until then wManager is null. A click fades the waiting screen
 * in, waits 0.2 seconds, loads the "Promo" scene and destroys the button's parent.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MoreGamesButtonManager : MonoBehaviour 
{
    
    public UILabel         label;
    
    private WaitingManager wManager;
    
    public void DisableButton()
    {
        NGUITools.SetActive(this.gameObject, false);
    }
    void Start()
    {
        StartCoroutine(InitDelay());
        label.text = TextUtil.Instance.GetText("Promo.MoreGames");
    }
    
    private IEnumerator InitDelay()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        wManager = GameObject.Find("Pop ups panel").GetComponent<PopUpsController>().waiting;
    }
    
    private void OnClick()
    {
        StartCoroutine(StartPromo());
    }
    private IEnumerator StartPromo()
    {
        wManager.FadeIn();
        yield return new WaitForSeconds(0.2f);
        Application.LoadLevel("Promo");
        Destroy(transform.parent.gameObject);
    }
}
