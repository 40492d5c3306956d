/*
 * Drives one rising bubble sprite: Start picks its sprite by bubbleType plus a random speed and
 * size, and Update raises it each frame with a small side jitter, destroying it after it has risen
 * 0.7 of the screen height.
 */
using UnityEngine;

public class BubbleManager : MonoBehaviour {

	public UISprite bubbleSprite;
	[HideInInspector]
	public int bubbleType;

	private Transform bubbleTransform;
	private float bubbleSpeed;
	private float totalHeight;
	private bool allowMove;
	private float lastXdelta = -1;

	void Start () {

		bubbleSprite.spriteName = "boat_bubble_" + bubbleType.ToString();
		bubbleSprite.MakePixelPerfect();
		bubbleSprite.enabled = true;
		bubbleSpeed = Random.Range(60f, 100f);
		
		if(Random.Range(1,10) > 5){
			bubbleSpeed += 50 * bubbleType;
		}
		bubbleTransform = bubbleSprite.transform;
		bubbleTransform.localScale *= Random.Range(1,1.4f);
		if(Random.Range(1,10) > 7){
			bubbleTransform.localScale *= 1.5f;
			bubbleSpeed += 50 * bubbleType;
		}
		allowMove = true;
	}

	void Update () {
		
		if(allowMove){
			float deltaY = Time.deltaTime * bubbleSpeed;
			float deltaX = 0;
			
			// Integer Random.Range excludes 10, so about one frame in three the x offset flips
			// sign, giving a ±1 unit jitter.
			if(Random.Range(1,10) > 6)
			{
				deltaX = lastXdelta * -1;
				lastXdelta = deltaX;
			}
			
			bubbleTransform.localPosition += new Vector3(deltaX, deltaY, 0);
			
			totalHeight += deltaY;
			if(totalHeight > Screen.height * 0.7f){
				Destroy(gameObject);
			}
		}
	}
}
