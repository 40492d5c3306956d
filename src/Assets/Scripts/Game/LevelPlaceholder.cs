/*
 * Drives one level button on the map: its look (new, normal, disabled or hidden), its star rating,
 * friend avatars and a tutorial arrow. A click raises MouseClick with level_id. Awake scales the
 * label and bottom sprite by dialogsMulty. On each enable a coroutine does the one-time sizing a
 * frame later and then applies the stars cached by ShowStars. Each Look method records a mode
 * string, and ShowPhoto checks that string before adding an avatar.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class LevelPlaceholder : MonoBehaviour
{
	public UILabel ui_label;
	public UISprite background;
	public UISprite bottom;
	public UISprite starSprite;
	public GameObject arrow;
	public GameObject placeholderAnimation;
	
	[HideInInspector]
	public GameObject arrow_go;
	
	public GameObject avatarPlaceholder;
	public int min_depth;
	public int max_depth;
	public int level_id;
	public AvatarPosition avatarPosition;
	public Transform tr;
	
	private UITexture ui_texture;
	
	private string _mode;
	
	private bool reInited = false;
	
	private int stars;

	public delegate void SendClick(int level_id);
	public event SendClick MouseClick;
	
	void Awake()
	{
		reInited = false;
		ui_label.MakePixelPerfect();
		
		Vector3 tmpPos = ui_label.transform.localPosition;
		// The label keeps its scaled y, but it is centred horizontally and set to z -2.
		tmpPos *= AppConfig.Instance.dialogsMulty;
		
		tmpPos.x = 0;
		tmpPos.z = -2;
		
		ui_label.transform.localPosition = tmpPos;
		
		
		ui_texture = null;
		
		bottom.transform.localPosition *= AppConfig.Instance.dialogsMulty * 1.3f;
	}

	void OnEnable()
	{
		StartCoroutine(ReinitPlaceholder());
	}
	
	/// <summary>
	/// Does its work once per object: after the first full pass reInited stays true, so later
	/// enables exit at once. Stars passed to ShowStars before this point are applied here.
	/// </summary>
	IEnumerator ReinitPlaceholder()
	{
		if(reInited)
			yield break;
		
		background.MakePixelPerfect();
		yield return new WaitForEndOfFrame();
		
		BoxCollider bx = this.gameObject.GetComponent<BoxCollider>();
		bx.size *= AppConfig.Instance.dialogsMulty;
		reInited = true;
		
		ShowStars(stars);
		
		// ARROW
		if((level_id == 2 && PlayerModel.Instance.player.max_level == 2) || (level_id == 3 && PlayerModel.Instance.player.max_level == 3))
		{
			// The arrow is added only while the player's max level equals this level, for level 2
			// or 3. It is added only once, because arrow_go is kept.
			if(arrow_go == null)
			{
				yield return new WaitForEndOfFrame();
				
				arrow_go = NGUITools.AddChild(gameObject, arrow);
				arrow_go.transform.localPosition = new Vector3(0, 100*AppConfig.Instance.dialogsMulty, 0);
				
				TutorialView tutManager = arrow_go.GetComponent<TutorialView>();
				tutManager.DressMe(TextUtil.Instance.GetText("Tutorial.Text.Touch"), -1, gameObject, gameObject);
				
				NGUITools.SetActive(arrow_go, true);
				
			}
		}
		
	}
	
	/// <summary>
	/// Does nothing without a subscriber. With one, it also removes the tutorial arrow after the
	/// click is sent.
	/// </summary>
	void OnClick()
	{
		if(MouseClick!=null)
		{
			MouseClick(level_id);
			
			if(arrow_go != null)
			{
				Destroy(arrow_go);
			}
		
			return; 
		
		}
	}
	
	public void Hide()
	{
		_mode = "hide";
		NGUITools.SetActive(gameObject, false);
	}

	public void LookNew()
	{
		_mode = "new";
		
		background.spriteName = "level_new";
		bottom.spriteName = "level_new_bottom";
		bottom.MakePixelPerfect();
		
		// The new-level animation is stretched to twice as wide as tall and moved left by 3 scaled
		// units.
		GameObject animGO = NGUITools.AddChild(gameObject, placeholderAnimation);
		animGO.transform.localScale = new Vector3(2.6f, 1.3f, 1);
		animGO.transform.localPosition -= new Vector3(3, 0, 0)*AppConfig.Instance.dialogsMulty;
	}
	
	public void LookNormal()
	{
		_mode = "normal";
		
		background.spriteName = "level_normal";
		bottom.MakePixelPerfect();
	}
	
	public void LookDisabled()
	{
		_mode = "disabled";
		
		background.spriteName = "level_disabled";
		background.alpha = 0.9f;
		bottom.spriteName = "level_disabled_bottom";
		bottom.alpha = 0.9f;
			
		ui_label.alpha = 0.8f;
		
	}
	
	
	public void HidePhoto()	{}
	
	public void ShowPhoto(string photo_path, UserVO user)
	{
		// Avatars are added only after LookNew, LookNormal or LookDisabled has run. After Hide, or
		// before any Look call, the request is logged and dropped.
		if(_mode != "new" && _mode != "normal" && _mode != "disabled")
		{
			Debug.Log("[ShowPhoto] this._mode = "+_mode+" is not allowed");
			return;	
		}
		
		if(user != null)
		{
			GameObject avatar = NGUITools.AddChild(gameObject, avatarPlaceholder);
			LevelPlaceholderAvatar lp_avatar = avatar.GetComponent<LevelPlaceholderAvatar>();
			lp_avatar.levelPlaceholder = this;
			lp_avatar.Init(photo_path, user);
		}
		else
		{
			Debug.Log("[ShowPhoto] user is null");	
		}
	}
	
	public void ShowStars(int starCount)
	{
		stars = starCount;
		
		// Before reinit the count is only stored; ReinitPlaceholder applies it later.
		if(!reInited)
			return;
		
		// Any count other than 1, 2 or 3, including 0 or a negative number, hides the star sprite.
		if(starCount == 1)
			starSprite.spriteName = "star_1";
		else
		if(starCount == 2)
			starSprite.spriteName = "star_2";
		else
		if(starCount == 3)
			starSprite.spriteName = "star_3";
		else // Stars == 0 	
			NGUITools.SetActive(starSprite.gameObject, false);
		
		// Each call after reinit multiplies the current position again. For example, with
		// dialogsMulty 2, two calls move a star at x=10 to x=40.
		starSprite.transform.localPosition *= AppConfig.Instance.dialogsMulty;
		starSprite.MakePixelPerfect();
		
	}
	
	
	
	public void SetDepth(int my_depth)
	{
		
		
		this.min_depth = my_depth;
		// The placeholder claims four depths; for example, 10 gives min 10 and max 13.
		this.max_depth = this.min_depth + 3;
		
	}
	
}
