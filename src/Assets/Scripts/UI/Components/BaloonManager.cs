/*
 * Animates a ship marker travelling on a map from one level's position to another, then fades it
 * out, activates the target level object and destroys itself. StartBaloon must be called first: it
 * records both positions and starts Init, which waits a frame, picks sprite and facing, sets up
 * bubbles and starts the fade-in and pulse coroutines. The fade-in triggers an iTween chain (lift
 * ship, move whole object, drop ship) whose oncomplete callbacks reach MainMove and FinishMove by
 * name, ending in Finish. BaloonMorphing pulses the ship's scale for as long as the object lives.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BaloonManager : MonoBehaviour {

	public GameObject ship;
	public UISprite baloonTop;
	public UISprite baloonScrew;
	public UISprite baloonShadow;
	public UIPanel panel;
	public BubblesGeneratorSubmarineMap bubbleGenerator;

	private Vector3 fromPosition;
	private Vector3 toPosition;
	private Vector3 baloonTopBaseSize;
	private GameObject toLevelGo;

	private bool isFrontView;
	private bool isToRightView;
	
	//
	// from FromLevelView
	//
	public void StartBaloon(Transform toLevel, Transform fromLevel){

		// Hidden until StartAnimation fades it in.
		panel.alpha = 0;
		toPosition = toLevel.localPosition;

		toLevelGo = toLevel.gameObject;

		fromPosition = fromLevel.localPosition;
		fromPosition.z = -5;
		transform.localPosition = fromPosition;

		StartCoroutine(Init());
	}

	// load when fromPosition defined and MakeCorrectView()
	private IEnumerator Init(){

		yield return new WaitForEndOfFrame();
		MakeCorrectView();

		bubbleGenerator.deep = 10;
		bubbleGenerator.position = new Vector3(-23, 17, 0) * AppConfig.Instance.dialogsMulty;
		//из точки литают пузшы вниз
		if(isFrontView)
		{
			bubbleGenerator.deep = -1;
			bubbleGenerator.position = new Vector3(10, 14, 0) * AppConfig.Instance.dialogsMulty;
		}
		
		bubbleGenerator.allowGeneration = true;

		baloonTopBaseSize = ship.transform.localScale;

		StartCoroutine(BaloonMorphing());
		StartCoroutine(StartAnimation());
	}

	private void MakeCorrectView(){
		// Moving down the map uses the front sprite without the screw. The object is mirrored 180
		// degrees about y when a front view heads right or straight down, or a side view heads
		// left or straight up.
		if (fromPosition.y > toPosition.y) {
			isFrontView = true;
			baloonScrew.enabled = false;
			baloonTop.spriteName = "ship_front";
			baloonTop.MakePixelPerfect();
		}
		else
			isFrontView = false;

		if (isFrontView) {
			if (fromPosition.x > toPosition.x) {
				isToRightView = true;
			} 
			else {
				isToRightView = false;
				transform.eulerAngles = new Vector3(0, 180, 0);
			}
		} 
		else {
			if (fromPosition.x < toPosition.x)
				isToRightView =true;
			else 
			{
				isToRightView =false;
				transform.eulerAngles = new Vector3(0, 180, 0);
			}
		}

		Debug.Log ("this.isFrontView = " + isFrontView + " | this.isToRightView = " + isToRightView);
	}
	//
	//Animation
	//
	private IEnumerator StartAnimation(){
		for(int i = 1;i <= 10; i++){
			yield return new WaitForEndOfFrame();
			// Alpha rises 0.1 per frame; at half opacity the ship starts lifting.
			panel.alpha = (float)i / 10;
			if(i == 5){
				StartMoveToTop();
			}
		}
	}

	private void StartMoveToTop(){

		GameObject ppGo = GameObject.Find("Pop ups panel");
		PopUpsController ppCtrl = ppGo.GetComponent<PopUpsController>();
		
		if(ppCtrl.Audio_Source) {
			ppCtrl.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("baloon"));
		} 
		
		Hashtable args = new Hashtable();
		Vector3 vt = new Vector3(0, 30, 0) * AppConfig.Instance.dialogsMulty;
		args.Add("position", vt);
		args.Add("isLocal", true);
		args.Add("time", 1.5F);
		// iTween calls these by method name on the target object, so renaming MainMove or
		// FinishMove breaks the chain.
		args.Add("oncomplete", "MainMove");
		args.Add("oncompletetarget", this.gameObject);
		iTween.MoveTo(ship, args);
	}

	private void MainMove(){
		
		Hashtable args = new Hashtable();
		Vector3 vt = toPosition;
		vt.z = -5;
		args.Add("position", vt);
		args.Add("isLocal", true);
		// Speed rather than time, so longer map distances take longer.
		args.Add("speed", 40);
		args.Add("oncomplete", "FinishMove");
		args.Add("oncompletetarget", this.gameObject);
		iTween.MoveTo(this.gameObject, args);
	}

	private void FinishMove(){

		Hashtable argts = new Hashtable();
		Vector3 f_vt = Vector3.zero - new Vector3(0, 20, 0) * AppConfig.Instance.dialogsMulty;
		
		argts.Add("position", f_vt);
		argts.Add("isLocal", true);
		argts.Add("time", 0.7F);
		
		iTween.MoveTo(this.ship.gameObject, argts);
		StartCoroutine(Finish());
	}

	private IEnumerator Finish(){
		yield return new WaitForSeconds(0.3f);

		// Eleven steps of two frames take alpha from 1 to 0 and shrink scale by 0.1 per axis each
		// step; the target level object is activated at i 5.
		for (int i = 10; i >= 0; i--) {
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			panel.alpha = (float)i / 10;
			transform.localScale -= new Vector3(0.1f, 0.1f, 0.1f);
			if(i == 5){
				NGUITools.SetActive(toLevelGo, true);
			}
		}
		Destroy(gameObject);
	}

	private IEnumerator BaloonMorphing(){
		while(true){

			// Squashes x and y by up to 0.09*dialogsMulty below the base scale captured in Init,
			// then from 0.1 back to 0, two frames per step; the loop ends only when the object is
			// destroyed.
			for(int i = 0;i < 10; i++){
				yield return new WaitForEndOfFrame();
				ship.transform.localScale = baloonTopBaseSize + new Vector3(-0.01f * i, -0.01f * i, 0) * AppConfig.Instance.dialogsMulty;
				yield return new WaitForEndOfFrame();
			}

			for(int i = 10;i >= 0; i--){
				yield return new WaitForEndOfFrame();
				ship.transform.localScale = baloonTopBaseSize + new Vector3(-0.01f * i, -0.01f * i, 0) * AppConfig.Instance.dialogsMulty;
				yield return new WaitForEndOfFrame();
			}
		}
	}
}
