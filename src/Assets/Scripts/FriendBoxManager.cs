/*
 * Shows one friend's entry, with the name cut to 8 characters, a checkbox and an avatar. Start
 * hides the avatar, and a coroutine shows it again after two frames at 58 units scaled by the
 * dialog multiplier. Init sets a placeholder texture and registers a callback, which puts in the
 * loaded picture and then removes itself.
 */
using UnityEngine;
using System.Collections;

public class FriendBoxManager : MonoBehaviour {
	
	public UILabel name;
	public UITexture avatar;
	public Material defMaterial;
	public UICheckbox checkbox;
	public Texture friendTexture;
	[HideInInspector]
	public UserVO friendData;
	
	Vector3 avatarSize;
	
	void Start () {
		NGUITools.SetActive(avatar.gameObject, false);
		StartCoroutine(ReturnAvatar());
	}
	
	IEnumerator ReturnAvatar() {	
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		
		avatarSize = new Vector3(58, 58, 1);
		avatarSize *= AppConfig.Instance.dialogsMulty;
		avatar.transform.localScale = avatarSize;
		NGUITools.SetActive(avatar.gameObject, true);
	}
	
	public void Init()
	{	    
		name.text = Common.StringMaxLength(friendData.FirstName(), 8, "");
		
		avatar.material = null;
		avatar.mainTexture = friendTexture;
		avatar.shader = Shader.Find("Unlit/Transparent Colored");
		
    	// The delegate is created once and reused, so RemoveListener gets the same instance that
    	// was registered.
    	if (avatarCallback == null)
			avatarCallback = new EventHandlerFriend(OnPlayerInitialized);
		friendData.GetFriendsTexture(avatarCallback);
		friendData.Refresh();	
	}
	
    private EventHandlerFriend avatarCallback;

    private void OnPlayerInitialized(UserVO fr)
    {
        // Unity's null check skips the update if the avatar was destroyed before the picture
        // arrived.
        if (avatar)
        {
			avatar.mainTexture = fr.GetFriendsTexture();
        }

        if (avatarCallback != null)
            friendData.RemoveListener(avatarCallback);
    }
}
