/*
 * Shows a friend's avatar beside a level placeholder, with an optional gift button that sends that
 * friend a life. Init stores the user and path, sets a default texture and asks the user for its
 * texture through a callback. It then starts ReturnAvatar, which two frames later scales the
 * avatar and places it left of, right of or below the placeholder. SetAvatar does the same layout
 * at once with a given texture in a new material; LoadImage downloads _photo_path and passes the
 * result to SetAvatar. The gift appears only for users other than the current player, and only
 * when GIFT_LIFE_ALLOWED is set.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class LevelPlaceholderAvatar : MonoBehaviour
{
	public UITexture avatarPhoto;
	public UISprite avatarHolder;
	public UISprite gift;
	public BoxCollider collider;
	public Texture friendTexture;
	
	[HideInInspector]
	public LevelPlaceholder levelPlaceholder;
	
	UserVO _user;
	string _photo_path;
	/// <summary>
	/// Avatar side length and distance from the placeholder centre, in units before dialogsMulty is
	/// applied.
	/// </summary>
	int avatarSize = 40;
	int avatarDistance = 55;
	
	Vector3 avatarVSize;
	
	EventHandlerFriend avatarCallback;
	
	public void Init(string photo_path, UserVO user)
	{
		
		// A null user or an empty path stores nothing and changes nothing.
		if(user == null || String.IsNullOrEmpty(photo_path))
		{
			Debug.Log("[LevelPlaceholderAvatar] [Init] user is null - return");
			return;
		}
		
		_photo_path = photo_path;
		_user = user;
	
		// An inactive object keeps the user and path but skips the rest, because StartCoroutine
		// cannot run on an inactive object.
		if(!gameObject.activeInHierarchy)
		{
			Debug.Log("[LevelPlaceholderAvatar] [Init] gameObject is not active");
			return;	
		}
		
		avatarPhoto.material = null;
		avatarPhoto.mainTexture = friendTexture;
		avatarPhoto.shader = Shader.Find("Unlit/Transparent Colored");
		
		// The delegate is created once and reused, so that OnPlayerInitialized removes the same
		// instance it registered.
		if(this.avatarCallback == null) this.avatarCallback = new EventHandlerFriend(OnPlayerInitialized);
		_user.GetFriendsTexture(this.avatarCallback);
		
		_user.Refresh();
		
		// The click area is 1.5 times the avatar size; for example, 40 × 1.5 = 60 units before
		// dialogsMulty. It stays off until the layout decides whether the gift is shown.
		collider.size = new Vector3(avatarSize*1.5f*AppConfig.Instance.dialogsMulty, avatarSize*1.5f*AppConfig.Instance.dialogsMulty, 1);
		collider.center = new Vector3(0, 0, -5);
		collider.enabled = false;
		
		if(_user!=null && PlayerModel.Instance.player != null && _user.user_id != PlayerModel.Instance.player.user_id)
		{
			gift.MakePixelPerfect();
			// The gift sits toward the lower left, 0.4 × 40 = 16 scaled units from the centre on
			// each axis. It stays hidden until the layout finishes.
			gift.transform.localPosition = new Vector3(-avatarSize * 0.4f * AppConfig.Instance.dialogsMulty, -avatarSize * 0.4f * AppConfig.Instance.dialogsMulty, -2);
			gift.transform.localScale *= 0.7f;
			
			NGUITools.SetActive(gift.gameObject, false);
		}
		
		StartCoroutine(ReturnAvatar());
	}
	
	IEnumerator ReturnAvatar()
	{
		
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		
		avatarPhoto.transform.localScale = new Vector3(avatarSize * AppConfig.Instance.dialogsMulty, avatarSize * AppConfig.Instance.dialogsMulty, 1);
		avatarHolder.transform.localScale *= AppConfig.Instance.dialogsMulty;
		
		NGUITools.SetActive(avatarPhoto.gameObject, true);
		NGUITools.SetActive(avatarHolder.gameObject, true);		
		
		Vector3 avatarPos = Vector3.zero;
		// The default side is left, at -55 scaled units. Right mirrors it to +55, and Bottom moves
		// it to x 0 and 55 units below.
		avatarPos.x = -avatarDistance * AppConfig.Instance.dialogsMulty;
			
		if(levelPlaceholder != null)
		{
			if(levelPlaceholder.avatarPosition == AvatarPosition.Right)
				avatarPos.x *= -1;
			
			if(levelPlaceholder.avatarPosition == AvatarPosition.Bottom)
			{
				avatarPos.x = 0;
				avatarPos.y = -avatarDistance * AppConfig.Instance.dialogsMulty;
			}
		}
			
		avatarPos.z = -1;
		this.transform.localPosition = avatarPos;
		
		// GIFT
		if(_user!=null && PlayerModel.Instance.player != null && _user.user_id != PlayerModel.Instance.player.user_id)
		{
			// Only other players get a clickable gift. When GIFT_LIFE_ALLOWED is off, both the
			// gift and its collider are turned off again.
			collider.enabled = true;
			gift.depth = 9999;
			
			if(AppConfig.Instance.GIFT_LIFE_ALLOWED)
			{
				NGUITools.SetActive(gift.gameObject, true);
			}
			else
			{
				NGUITools.SetActive(gift.gameObject, false);
				collider.enabled = false;
			}
		}
	}
	
	/// <summary>
	/// Runs when the user's texture is ready: it swaps that texture in and unsubscribes, so later
	/// notifications are ignored.
	/// </summary>
	void OnPlayerInitialized(UserVO fr)
	{
		
		if(avatarPhoto)
		{
			avatarPhoto.mainTexture = fr.GetFriendsTexture();
		}
		
		if(avatarCallback!=null) _user.RemoveListener(avatarCallback);
		
	}
	
	/// <summary>
	/// Disables the collider and hides the gift before sending, so one avatar sends one gift.
	/// </summary>
	void OnClick()
	{
		collider.enabled = false;
		NGUITools.SetActive(gift.gameObject, false);
		FacebookController.Instance.SendGift(_user.user_id, AppConfig.Instance.GIFT_LIFE);
	}
	
	/// <summary>
	/// Does the same layout and gift setup as ReturnAvatar, but at once, with the texture in a new
	/// material named ForAvatar. If the shader is not found, it reports an error stat and changes
	/// nothing.
	/// </summary>
	public void SetAvatar(Texture2D _texture)
	{
		
		Shader shader = Shader.Find("Unlit/Transparent Colored");
		if(shader == null)
		{
			AppModel.Instance.SendStats_error("map","[LevelPlaceholderAvatar] [SetAvatar] Shader not found");
			return;
		}
		
		NGUITools.SetActive(avatarHolder.gameObject, true);
		NGUITools.SetActive(avatarPhoto.gameObject, true);		
		
		Material m = new Material(shader);
		m.name = "ForAvatar";
		
		avatarPhoto.material = m;
		avatarPhoto.material.mainTexture = _texture;
		
		avatarPhoto.transform.localScale = new Vector3(avatarSize * AppConfig.Instance.dialogsMulty, avatarSize * AppConfig.Instance.dialogsMulty, 1);
		// The holder scale is multiplied rather than set, so each call grows it by dialogsMulty
		// again.
		avatarHolder.transform.localScale *= AppConfig.Instance.dialogsMulty;
		
		Vector3 avatarPos = Vector3.zero;
		avatarPos.x = -avatarDistance * AppConfig.Instance.dialogsMulty;
			
		if(levelPlaceholder != null)
		{
			if(levelPlaceholder.avatarPosition == AvatarPosition.Right)
				avatarPos.x *= -1;
			
			if(levelPlaceholder.avatarPosition == AvatarPosition.Bottom)
			{
				avatarPos.x = 0;
				avatarPos.y = -avatarDistance * AppConfig.Instance.dialogsMulty;
			}
		}
			
		avatarPos.z = -1;
		this.transform.localPosition = avatarPos;
		
		// GIFT
		if(_user!=null && PlayerModel.Instance.player != null && _user.user_id != PlayerModel.Instance.player.user_id)
		{
			collider.enabled = true;
			gift.depth = 9999;
			
			if(AppConfig.Instance.GIFT_LIFE_ALLOWED)
			{
				NGUITools.SetActive(gift.gameObject, true);
			}
			else
			{
				NGUITools.SetActive(gift.gameObject, false);
				collider.enabled = false;
			}
		}
	}
	
	/// <summary>
	/// Waits one frame, then downloads the photo and keeps it only if both sides exceed 10 pixels.
	/// The texture is stored on the friend, or on the player when no user is set, and is then shown
	/// through SetAvatar.
	/// </summary>
	IEnumerator LoadImage()
	{
		yield return new WaitForEndOfFrame();
		
		if(!string.IsNullOrEmpty(_photo_path))
		{
			WWW loadingImage = null;
			
			try
			{
				loadingImage = new WWW(_photo_path);
			}
			catch(Exception err)
			{
				throw err;
			}
		
			if(loadingImage != null)
			{
				yield return loadingImage;
				
				if(loadingImage.error == null)
				{
					if(loadingImage.texture.width>10 && loadingImage.texture.height>10)
					{
						if(_user != null)
						{
							_user.avatar = loadingImage.texture;
						}
						else
						{
							PlayerModel.Instance.player.avatar = loadingImage.texture;
						}
						SetAvatar(loadingImage.texture);
					}
					else
						Debug.Log("Avatar:: Texture.width="+loadingImage.texture.width);
				}
				else
					Debug.Log("Avatar:: loadingImage.error="+loadingImage.error);
				
				// The request is disposed whether the download succeeded or failed.
				loadingImage.Dispose();
		 		loadingImage = null;
			}
			else
			{
				Debug.LogWarning("Avatar:: loadingImage is NULL! url="+_photo_path);
			}
		}
	}
	
}
