/*
 * Runs a dialog telling the player that the friend in user2 has passed them. The description uses
 * user2's first name. Share posts a friend-passed call with user2's id and user1.max_level - 1.
 * The avatars stay hidden for two frames, are then scaled from avatarSize and dialogsMulty, and
 * are filled from a cached texture or downloaded from the user's photo path. Closing goes to the
 * promo screen or the map, depending on the level numbers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FriendPassedDialog : MonoBehaviour
{
	public UILabel title;
	public UILabel description;
	
	public ClickSender shareButton;
	public ClickSender closeButton;
	
	public UITexture avatar1;
	public UITexture avatar2;
	
	/// <summary>
	/// Hidden from the inspector, so it must be assigned from code before CloseMe runs.
	/// </summary>
	[HideInInspector]
	public PopUpsControllerGame pop_ups_controller;
	
	/// <summary>
	/// Both users must be set before Start, which reads user2's first name for the description.
	/// </summary>
	public UserVO user1;
	public UserVO user2;
		   
	public Console debug_temp_console;
	
	void Start()
	{		
		closeButton.MouseClick += CloseMe;
		
		shareButton.MouseClick += Share;
		shareButton.SetLabel(TextUtil.Instance.GetText("btn_share"), "");

		title.text = TextUtil.Instance.GetText("label_friendPassed");
		description.text = TextUtil.Instance.GetText("info_friendPassed", user2.FirstName());
		
		avatar1.enabled = false;
		avatar2.enabled = false;
		
		StartCoroutine(InitAvatars());
	}
	
	void Show()
	{	
		StartCoroutine(ShowIE());
	}
	
	/// <summary>
	/// Waits two frames before tweening to local (0, 0, -10), compared with one frame in the other
	/// pop-ups.
	/// </summary>
	IEnumerator ShowIE() {
		this.transform.localPosition = new Vector3(Screen.width * 0.5f * AppConfig.Instance.pixelSize, 0, -10);
		
		yield return new WaitForEndOfFrame();	
		yield return new WaitForEndOfFrame();
	
		Hashtable settings = new Hashtable();
		settings.Add("position", new Vector3(0, 0, -10));
		settings.Add("islocal", true);
		settings.Add("time", 0.3f);
		settings.Add("easetype", iTween.EaseType.linear);
		iTween.MoveTo(gameObject, settings);
	}
	
	/// <summary>
	/// Avatar side length before scaling; with a dialogsMulty of 1.5, each avatar becomes 120 ×
	/// 120.
	/// </summary>
	private float avatarSize = 80;
	
	IEnumerator InitAvatars() {
		
		yield return new WaitForEndOfFrame();	
		yield return new WaitForEndOfFrame();
		
		avatar1.enabled = true;
		avatar2.enabled = true;
		
		Vector3 size = new Vector3(avatarSize, avatarSize, 1) * AppConfig.Instance.dialogsMulty;
		avatar1.transform.localScale = size;
		avatar2.transform.localScale = size;
		
		if (user1.avatar != null)
			SetAvatar(avatar1, user1.avatar);
		else
			StartCoroutine(LoadAvatar(user1, avatar1));
		
		if (user2.avatar != null)
			SetAvatar(avatar2, user2.avatar);
		else
			StartCoroutine(LoadAvatar(user2, avatar2));
	}
	
	/// <summary>
	/// Builds a new material with the unlit transparent shader and applies the texture. If the
	/// shader is not found, it reports an error stat and leaves the avatar as it was.
	/// </summary>
	public void SetAvatar(UITexture avatar, Texture2D texture)
	{
		Shader sh = Shader.Find("Unlit/Transparent Colored");
		if (sh == null) 
		{
			AppModel.Instance.SendStats_error("avatar", "[FriendPassedDialog] [SetAvatar] Shader not found");
			return;
		}
		
		Material mat = new Material(sh);
		mat.name = "ForAvatar";
		
		avatar.material = mat;
		avatar.material.mainTexture = texture;
		
		avatar.transform.localScale = new Vector3(avatarSize * AppConfig.Instance.dialogsMulty, avatarSize * AppConfig.Instance.dialogsMulty, 1);
	}
	
	/// <summary>
	/// Skips a null or empty photo path. After the download, a texture is applied only when there
	/// is no error and both sides are larger than 10 pixels, so an 8 × 8 image is ignored. The
	/// request is disposed either way.
	/// </summary>
	IEnumerator LoadAvatar(UserVO user, UITexture avatar) {
		string imageURL = user.photo_Path;
		if (!string.IsNullOrEmpty(imageURL)) {
            WWW loadingImage = null;
            try
            {
                loadingImage = new WWW(imageURL);
            }
            catch (Exception e)
            {
                throw e;
            }
            
            if (loadingImage != null)
            {
                yield return loadingImage;
                if (loadingImage.error == null)
                {
                    Texture2D texture = loadingImage.texture;
                    Debug.LogWarning("loadingImage.texture.width = " + texture.width);
                    if (texture.width > 10 && texture.height > 10)
                    {
                        avatar.material = null;
                        avatar.mainTexture = texture;
                        avatar.shader = Shader.Find("Unlit/Transparent Colored");
                        avatar.mainTexture.wrapMode = TextureWrapMode.Clamp;
						avatar.transform.localScale = new Vector3(avatarSize, avatarSize, 1) * AppConfig.Instance.dialogsMulty;
                    }
                }

                loadingImage.Dispose();
                loadingImage = null;
            }
		}
	}
	
	/// <summary>
	/// Sends user2's id and user1.max_level - 1 to FacebookController, then closes the dialog.
	/// </summary>
	void Share(ClickSenderEvent cse)
	{		
		FacebookController.Instance.DoFriendPassedCall(user2.user_id, user1.max_level - 1);
		CloseMe(null);
	}
	
	void ShareDone()
	{
		CloseMe(null);
	}
	
	/// <summary>
	/// Goes to the promo screen when this is not a retry and both the player's max_level - 1 and
	/// the current level are multiples of PROMO_LEVELS_DELTA. For example, with a delta of 5, a
	/// max_level of 11 and a current level of 10, the promo is shown. Otherwise it goes to the map
	/// and hides the dialog.
	/// </summary>
	void CloseMe(ClickSenderEvent cse)
	{		
		if (!AppModel.Instance.try_again && (PlayerModel.Instance.player.max_level - 1)%AppConfig.Instance.PROMO_LEVELS_DELTA == 0 &&
			LevelModel.Instance.current_level%AppConfig.Instance.PROMO_LEVELS_DELTA == 0)
		{
			pop_ups_controller.GoToPromo();
		} else {
			pop_ups_controller.GoToMap();	
		NGUITools.SetActive (this.gameObject, false);
		}
	}
}
