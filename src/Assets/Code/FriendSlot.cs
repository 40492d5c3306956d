/*
 * Drives one slot in a friends row. Each mode method stores the friend, fills the labels, picks
 * the icons and rebinds the click handler. Three modes are possible: invite (plus icon), send a
 * life (heart icon) and the player's own slot (locked). On enable the avatar is hidden until a
 * coroutine has rescaled it for dialogsMulty. ShowPhoto then shows friendTexture and asks the
 * friend object for its texture through a callback, which swaps the texture in when it arrives.
 */
using UnityEngine;

using System.Collections.Generic;
using System.Collections;

public class FriendSlot : MonoBehaviour {
	
	public UISprite heart_go, plus_go;
	public GameObject number_txt_go, up_txt_go, down_txt_go;
	
	public Texture def_avatar;
	
	public UISprite number_holder;
	
	public UITexture avatar;
	
	public Texture friendTexture;
	
	public bool tabletSize;
	
	private string _imageURL;
	
	private UITexture ui_texture;
	
	private UserVO _friend;
	
	private UIPanel panelController;
	
	EventHandlerFriend avatarCallback;
	
	int avatarSize = 60;
	
	
	/// <summary>
	/// The default texture is set again on each enable, so a slot reused for another friend first
	/// shows the placeholder. Once tabletSize is seen, avatarSize stays at 40.
	/// </summary>
	private void OnEnable(){
		avatar.mainTexture = def_avatar;
		
		if(tabletSize){
			avatarSize = 40;
		}
		
		if(avatar != null 
			&&  avatar.gameObject != null){
				avatar.enabled = false;
				
				StartCoroutine(ReinitAvatar());
		}
	}
	
	private void Awake() {
		panelController = this.gameObject.GetComponent<UIPanel>();
		
		if(panelController != null){
			// The panel stays off from Awake until ReinitAvatar has finished rescaling, so the
			// avatar never shows at its raw size.
			panelController.enabled = false;
		}
	}
	
	private IEnumerator ReinitAvatar() {
		yield return new WaitForEndOfFrame();
		
		if(number_holder != null){
			// Scaling happens over two end-of-frame waits: first the number badge, then the
			// avatar. Only after both does the avatar appear and the panel come back on.
			number_holder.transform.localScale = new Vector3(26, 26, 1) * AppConfig.Instance.dialogsMulty;
		}

		yield return new WaitForEndOfFrame();
		
		avatar.transform.localScale = new Vector3(avatarSize * AppConfig.Instance.dialogsMulty, avatarSize * AppConfig.Instance.dialogsMulty, 1);
		
		avatar.enabled = true;
		
		if(panelController != null){
			panelController.enabled = true;
		}
	}
	
	public void InviteMode(UserVO friend, int number){
		
		_friend = friend;
		
		ClickSender cs = this.gameObject.GetComponent<ClickSender>();
		cs.is_locked = false;
		cs.gameObject.GetComponent<BoxCollider>().enabled = true;
		cs.MouseClick -= SendLife;	// shown again (SetList at each OnEnable), the slot still acts once per click
		cs.MouseClick -= InviteFriend;
		cs.MouseClick += InviteFriend;
		
		UILabel lbl = up_txt_go.GetComponent<UILabel>();
		lbl.text = TextUtil.Instance.GetText("text_invite");
		
		lbl = number_txt_go.GetComponent<UILabel>();
		// The caller passes a zero-based position, and the slot shows it one-based.
		lbl.text = "" + (number + 1);
		
		lbl = down_txt_go.GetComponent<UILabel>();
		lbl.text = friend.FirstName();
		
		heart_go.enabled = false;
		
		plus_go.enabled = true;
		
		_imageURL = friend.photo_Path;
		
		ShowPhoto(true);
	}
	
	public void FriendMode(UserVO friend, int number){
		
		_friend = friend;
		
		ClickSender cs = this.gameObject.GetComponent<ClickSender>();
		cs.is_locked = false;
		cs.MouseClick -= InviteFriend;
		cs.MouseClick -= SendLife;
		cs.MouseClick += SendLife;
		
		UILabel lbl = up_txt_go.GetComponent<UILabel>();
		lbl.text = friend.FirstName();
		
		lbl = number_txt_go.GetComponent<UILabel>();
		lbl.text = "" + (number + 1);
		
		lbl = down_txt_go.GetComponent<UILabel>();
		
		// Scores are read using current_level - 1. A friend with no score for that key shows 0.
		if(friend.hi_scores.ContainsKey(LevelModel.Instance.current_level - 1)){
			lbl.text = "" + friend.hi_scores[LevelModel.Instance.current_level - 1];
		}
		else{
			lbl.text = "0";
		}
		
		if(AppConfig.Instance.GIFT_LIFE_ALLOWED)
			heart_go.enabled = true;
		else{
			// When life gifts are off, the collider is disabled, so the SendLife handler bound
			// above never receives a click.
			heart_go.enabled = false;
			cs.gameObject.GetComponent<BoxCollider>().enabled = false;
		}
		
		plus_go.enabled = false;
		
		_imageURL = friend.photo_Path;
		
		ShowPhoto(true);
	}
	
	public void PlayerMode(UserVO friend, int number){
		
		_friend = friend;
		
		ClickSender cs = this.gameObject.GetComponent<ClickSender>();
		// Locking the ClickSender is the only click change this method makes. It removes no
		// handler from an earlier mode.
		cs.is_locked = true;
		
		UILabel lbl = up_txt_go.GetComponent<UILabel>();
		// An empty first name falls back to the localized guest text.
		if(friend.FirstName().Length > 0)
			lbl.text = friend.FirstName();
		else
			lbl.text = TextUtil.Instance.GetText("Prelevel.Guest");
		
		lbl = number_txt_go.GetComponent<UILabel>();
		lbl.text = "" + (number + 1);
		
		lbl = down_txt_go.GetComponent<UILabel>();
		
		if(friend.hi_scores.ContainsKey(LevelModel.Instance.current_level - 1)){
			lbl.text = "" + friend.hi_scores[LevelModel.Instance.current_level - 1];
		}
		else{
			lbl.text = "0";
		}
		
		heart_go.enabled = false;
		
		plus_go.enabled = false;
		
		_imageURL = friend.photo_Path;
		
		ShowPhoto(true);
	}
	
	/// <summary>
	/// Clears the text labels and icons but keeps the number, and leaves _friend and the avatar as
	/// they were.
	/// </summary>
	public void Deactivate(int number){
		
		ClickSender cs = this.gameObject.GetComponent<ClickSender>();
		cs.is_locked = true;
		
		UILabel lbl = up_txt_go.GetComponent<UILabel>();
		lbl.text = "";
		
		lbl = number_txt_go.GetComponent<UILabel>();
		lbl.text = "" + (number + 1);
		
		lbl = down_txt_go.GetComponent<UILabel>();
		lbl.text = "";
		
		heart_go.enabled = false;
		
		plus_go.enabled = false;
	}
	
	public void ShowPhoto(bool b) {
		StartCoroutine(ShowPhotoIE(b));
	}
	
	/// <summary>
	/// _friend must be set before this runs, as every mode method does. With b false, or with no
	/// photo path, the current avatar stays.
	/// </summary>
	private IEnumerator ShowPhotoIE(bool b) {
		yield return new WaitForEndOfFrame();
		
		if(b && !string.IsNullOrEmpty(_friend.photo_Path)){
			avatar.material = null;
			avatar.mainTexture = friendTexture;
			avatar.shader = Shader.Find("Unlit/Transparent Colored");
			
			// The delegate is created once and reused, so RemoveListener in OnPlayerInitialized
			// can match the same instance.
			if(avatarCallback == null)
				avatarCallback = new EventHandlerFriend(OnPlayerInitialized);
			
			
			_friend.GetFriendsTexture(avatarCallback);
			_friend.Refresh();
		}
	}
	
	private void OnPlayerInitialized(UserVO fr){
		
		// Unity's bool check on the widget skips the update if the avatar object has been
		// destroyed.
		if(avatar){
			avatar.mainTexture = fr.GetFriendsTexture();
		}
		
		//clean up
		if(avatarCallback != null) {
			// The listener is removed from _friend, which is the slot's current friend at callback
			// time, not necessarily fr.
			_friend.RemoveListener(avatarCallback);
		}
	}
	
	/// <summary>
	/// Builds a new material around the texture on each call. If the shader is missing, an error
	/// stat is sent and the avatar is left as it was.
	/// </summary>
	public void SetAvatar(Texture2D texture){
		
		Shader shader = Shader.Find("Unlit/Transparent Colored");
		
		if(shader == null)
		{
			AppModel.Instance.SendStats_error("avatar", "[FriendSlot] [SetAvatar] Shader not found");
			return;
		}
		
		Material material = new Material(shader);
		material.name = "ForAvatar";
		avatar.material = material;
		
		avatar.material.mainTexture = texture;
		
		avatar.transform.localScale = new Vector3(avatarSize * AppConfig.Instance.dialogsMulty, avatarSize * AppConfig.Instance.dialogsMulty, 1);
	}
	
	/// <summary>
	/// Downloads _imageURL and caches the result on the friend before applying it. Images of 10 px
	/// or less on a side, or a failed request, leave the avatar unchanged.
	/// </summary>
	private IEnumerator LoadImage() {
		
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
						_friend.avatar = loadingImage.texture;
						SetAvatar(loadingImage.texture);
					}
				}
				
				loadingImage.Dispose();
				loadingImage = null;
			}
		}
		yield return 0;
	}
	
	/// <summary>
	/// Hiding both icons after the request gives the user visible feedback that the slot was used.
	/// </summary>
	private void InviteFriend(ClickSenderEvent cse) {
		FacebookController.Instance.InviteGivenFriend(_friend.user_id);
		
		heart_go.enabled = false;
		
		plus_go.enabled = false;
	}
	
	private void SendLife(ClickSenderEvent cse) {
		FacebookController.Instance.SendGift(_friend.user_id, AppConfig.Instance.GIFT_LIFE);
		
		heart_go.enabled = false;
		
		plus_go.enabled = false;
	}
	
}
