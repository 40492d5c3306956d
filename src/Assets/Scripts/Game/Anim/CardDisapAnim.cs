/*
 * Plays a one-shot sprite animation over a card, fades the card out and destroys both objects once
 * the animation stops. Start adds a UIPanel to the card so the whole card can be faded through one
 * alpha. Update starts the fade when the animation is at frame index 3.
 */
using UnityEngine;


public class CardDisapAnim : MonoBehaviour
{
	public UISprite animSprite;
	public UISpriteAnimation animAnim;
	
	[HideInInspector]
	public Card card;
	
	private bool started;
	private bool alphaAdded;
	private UIPanel cardPanel;

	void Start()
	{
		animSprite.MakePixelPerfect();
		animSprite.transform.localScale *= 1.5f;
		
		animAnim.Reset(0);
		started = true;
		
		cardPanel = card.gameObject.AddComponent<UIPanel>();
		
		NGUITools.SetActive(card.gameObject, false);
		NGUITools.SetActive(card.gameObject, true);
		
		cardPanel.alpha = 1;
	}
	
	void Update()
	{
		if(started)
		{
			if(!animAnim.isPlaying)
			{
				Destroy(gameObject);
				Destroy(card.gameObject);
			}
		}
		
		if(!alphaAdded && animAnim.mIndex == 3 && card != null && card.gameObject != null)
		{
			alphaAdded = true;
		}
		
		if(alphaAdded)
		{
			// At 8 fps the fade lowers alpha by 1 per second, so it takes one second from full; at
			// any other speed it lowers by 5 per second, so it takes 0.2 seconds.
			if(animAnim.framesPerSecond == 8)
			{
				cardPanel.alpha -= 1.00f * Time.deltaTime;
			}
			else
			{
				cardPanel.alpha -= 5.00f * Time.deltaTime;
			}
		}
	}
	
	public void SetSpeed(int framesPerSecond)
	{
		this.animAnim.framesPerSecond = framesPerSecond;
	}
	
}
