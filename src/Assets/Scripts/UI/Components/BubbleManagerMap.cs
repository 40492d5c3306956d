/*
 * Map variant of a rising bubble: Start sets sprite, draw depth, random speed and size, and Update
 * raises it with side jitter until it passes a height limit, then destroys it.
 */
using UnityEngine;

public class BubbleManagerMap : MonoBehaviour {
	
	public UISprite bubbleSprite;
	[HideInInspector]
	public int bubbleType;
	[HideInInspector]
	public int bubbleDeep;
	
	private Transform bubbleTransform;
	private float bubbleSpeed;
	private float totalHeight;
	private bool allowMove;
	private float lastXdelta = -0.5f;
	
	void Start () 
	{
		
		bubbleSprite.spriteName = "boat_bubble_" + bubbleType.ToString();
		bubbleSprite.MakePixelPerfect();
		bubbleSprite.depth = bubbleDeep;
		
		// Depth-10 bubbles are also moved 4 units back in z.
		if (bubbleDeep == 10) //over cooridors
			//move boad_bubble_0 deep
			transform.localPosition -= new Vector3(0, 0, 4);

		bubbleSprite.enabled = true;
		bubbleSpeed = Random.Range(50f, 70f);
		
		if(Random.Range(1,10) > 6){
			bubbleSpeed += 10 * bubbleType;
		}
		
		bubbleTransform = bubbleSprite.transform;
		bubbleTransform.localScale *= Random.Range(1,1.4f);
		if(Random.Range(1,10) > 7){
			bubbleTransform.localScale *= 1.5f;
			bubbleSpeed += 10 * bubbleType;
		}
		allowMove = true;
	}
	
	void Update ()
	{
		if(allowMove){
			float deltaY = Time.deltaTime * bubbleSpeed;
			float deltaX = 0;
			
			if(Random.Range(1,10) > 6)
			{
				deltaX = lastXdelta * -1;
				lastXdelta = deltaX;
			}
			
			bubbleTransform.localPosition += new Vector3(deltaX, deltaY, 0);
			
			totalHeight += deltaY;
			// The limit is re-rolled every frame as (160 to 199)*dialogsMulty, since integer
			// Random.Range excludes 50.
			if(totalHeight > (150 + Random.Range(10,50))* AppConfig.Instance.dialogsMulty) {
				Destroy(gameObject);
			}
		}
	}
}
