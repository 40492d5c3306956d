/*
 * Represents one friend entry in a multi-select invite list. Each click toggles a check mark, and
 * the public SelectMe overload lets a caller set the state directly. ShowUser fills in the name
 * and id, adds a texture widget and starts a coroutine that downloads the photo and crops it to a
 * square.
 */
using UnityEngine;

using System.Collections.Generic;
using System.Collections;

public class FriendInviteSlot : MonoBehaviour {
		
	public GameObject name_txt_go, check_mark_go;
	
	public string user_id;
	
	private bool _is_selected = false;

	private string _imageURL;
	
	private UITexture ui_texture;
	
	/// <summary>
	/// Subscribing here and removing in OnDisable keeps exactly one SelectMe handler attached,
	/// however often the slot is shown again.
	/// </summary>
	private void OnEnable(){
		ClickSender cs = this.gameObject.GetComponent<ClickSender>();
		cs.MouseClick += SelectMe;
	}
	
	private void OnDisable(){
		ClickSender cs = this.gameObject.GetComponent<ClickSender>();
		cs.MouseClick -= SelectMe;
	}
	
	private void SelectMe(ClickSenderEvent cse) {
		_is_selected = !_is_selected;
		NGUITools.SetActive(check_mark_go, _is_selected);
	}
	
	public void SelectMe(bool b) {
		_is_selected = b;
		NGUITools.SetActive(check_mark_go, b);
	}
	
	public bool Is_selected
	{
		get{ return _is_selected;}
	}
	
	public void ShowUser(string user_name, string photo_url, string friend_id){
		
		UILabel lbl = name_txt_go.GetComponent<UILabel>();
		lbl.text = user_name;
		
		user_id = friend_id;
		
		_imageURL = photo_url;
		
		// Each call adds a new UITexture child, so calling ShowUser again on the same slot stacks
		// widgets.
		ui_texture = NGUITools.AddWidget<UITexture>(gameObject);
		ui_texture.material = new Material(Shader.Find("Unlit/Transparent Colored"));
		ui_texture.transform.localPosition = new Vector3(0, 0, -1);
		ui_texture.transform.localScale = new Vector3(46, 46, 0);
		
		StartCoroutine(LoadImage());
		
		
	}
	
	private IEnumerator LoadImage() {
		
		// An empty or null URL skips the download and leaves the texture without an image. A
		// failed download or an image of 10 px or less on a side does the same.
		if(_imageURL != null && _imageURL.Length > 0){
			WWW loadingImage = null;
			
			try{
				loadingImage = new WWW(_imageURL);
			}
			catch(System.Exception e){
				throw e;
			}
			
			if(loadingImage != null){
				yield return loadingImage;
				
				if(loadingImage.error == null){
					if(loadingImage.texture.width > 10 && loadingImage.texture.height > 10){
						ui_texture.material.mainTexture = loadingImage.texture;
						
						int w = ui_texture.material.mainTexture.width;
						int h = ui_texture.material.mainTexture.height;
						
						// Shrinking the longer axis through mainTextureScale crops the image to a
						// square. For example, a 200x100 image gives minSide 100 and scale (0.5,
						// 1), so half the width is drawn. The offset is left unchanged.
						float minSide = Mathf.Min(w, h);
						
						if(h == minSide){
							ui_texture.material.mainTextureScale = new Vector2(minSide/w, 1.0f);
						} else {
							ui_texture.material.mainTextureScale = new Vector2(1.0f, minSide/h);
						}
					}
				}
				
				loadingImage.Dispose();
				loadingImage = null;
			}
		}
		yield return 0;
	}
	
}
