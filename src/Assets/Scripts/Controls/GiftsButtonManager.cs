/*
 * Shows the pending gift count on a button badge and refreshes it every three seconds while the
 * coroutine runs. Start also registers this instance in AppConfig.
 */
using UnityEngine;
using System.Collections;

public class GiftsButtonManager : MonoBehaviour 
{
	public UILabel counter;

	public void SetCount()
	{
		// A null or empty pending-gift list hides the badge.
		if(PlayerModel.Instance.gifts_pending != null &&
		   PlayerModel.Instance.gifts_pending.Count > 0)
		{
			counter.text = PlayerModel.Instance.gifts_pending.Count.ToString();
			counter.MakePixelPerfect();
			counter.transform.localScale = counter.transform.localScale * 1.2f;
			counter.enabled = true;
		}
		else
		{
			counter.enabled = false;
		}
	}

	void Start()
	{
		AppConfig.Instance.giftsButton = this;
		
		counter.transform.localPosition = new Vector3(29 * AppConfig.Instance.dialogsMulty, -37 * AppConfig.Instance.dialogsMulty, -5);


		SetCount();
		StartCoroutine(UpdateGiftsCount());
	}
	
	private IEnumerator UpdateGiftsCount()
	{
		while (true)
		{
			yield return new WaitForSeconds(3);
			
			this.SetCount();
		}
	}
}
