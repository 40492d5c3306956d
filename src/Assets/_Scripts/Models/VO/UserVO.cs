/*
 * Holds a user's profile and score data read from an AMF object, plus an avatar texture loaded on
 * demand. Refresh requests the picture from photo_Path when none is set; SetPicture stores it and
 * raises OnInit, and GetFriendsTexture(callback) either calls back at once or waits on that event.
 */
using UnityEngine;

using Amf;
using System.Collections.Generic;
using System;

public class TreasureVO
{
	public int id;
	public int stars;
	public int coins;
	public int cash;
	
	public TreasureVO() {}
}

public class UserVO : BaseData
{
	public bool is_friend;

	public string user_id;
	public string username;

	private string _photo_Path;
	
	public int the_value;
	public int treasures;
	public int treasures_added;
	public int overall_score;
	public int max_level;
	public string hi_scores_stars;
	public Texture2D avatar = null;
	
	private bool isPictureNormal = false;
		
	public Dictionary<int, int> stars = new Dictionary<int, int>();
	public Dictionary<int, int> hi_scores = new Dictionary<int, int>();
	
	public UserVO() {}
		
	public string photo_Path{
		get{
			return _photo_Path;
		}
		set{
			_photo_Path = value;
		}
	}
	
	public string FirstName()
	{
		// Split returns at least one piece, so parts[0] is the text before the first space, e.g.
		// Ann Lee gives Ann.
		var parts = username.Split(' ');
		if(parts.Length > 0)
			return parts[0];
		else
			return username;
	}

	public void Refresh()
	{
		// Once a picture has been accepted Refresh does nothing more.
		if(isPictureNormal == false)
		{
			if (avatar == null)
			{
				try
				{
					WWWSingleton.Instance.RunRequestGetTexture(photo_Path, new EventHandlerWWWTexture(SetPicture));
				}
				catch(Exception e)
				{
					isPictureNormal = false;
					Debug.Log(e.Message);
				}	
			}
			else
			{
				isPictureNormal = true;
				if(OnInit != null)
				{
					try
					{
						OnInit(this);
					}
					catch {}
				}
			}
		}
	}
	
	public Texture2D GetFriendsTexture()
	{
		// avatar must already be loaded; this sets Repeat wrap mode on the texture before
		// returning it.
		avatar.wrapMode = TextureWrapMode.Repeat;
		return avatar;
	}
	
	public void GetFriendsTexture(EventHandlerFriend callback)
	{		
		if(avatar != null)
			callback (this);
		else
			OnInit += callback;
	}

	public void RemoveListener(EventHandlerFriend callback)
	{
		OnInit -= callback;
	}
	
	private event EventHandlerFriend OnInit;
	
	protected override void fillData (Amf3Object data)
	{
		is_friend = false;
		user_id = (string)data["userId"];
		username = (string)data["username"];
		the_value = (int)data["value"];
		treasures = (int)data["treasures"];
		overall_score = (int)data["overallScore"];
		max_level = (int)data["maxLevel"];		
		hi_scores_stars = (string)data["highScores"];
		// highScores is a comma list of score-stars pairs keyed by position: 1200-3,800-2 gives
		// hi_scores[0]=1200, stars[0]=3, hi_scores[1]=800, stars[1]=2.
		var stars_str = hi_scores_stars.Split(new char[]{','}, StringSplitOptions.RemoveEmptyEntries);
		string score_entry = string.Empty;
		for(int i = 0; i < stars_str.Length; i++)
		{
			score_entry = stars_str[i];
			var hi_scores_stars_ar = score_entry.Split('-');
			hi_scores[i] = int.Parse(hi_scores_stars_ar[0]);
			stars[i] = int.Parse(hi_scores_stars_ar[1]);
		}
	}
	
	
	private void SetPicture(Texture2D texture)
	{
		if(texture == null)
			return;
		
		// A null texture or one of exactly 8 by 8 pixels is ignored, leaving isPictureNormal false
		// so a later Refresh asks again.
		if(texture.width == 8 && texture.height == 8)
			return;
		
		avatar = texture;
		isPictureNormal = true;
		
		if(OnInit != null)
		{
			// A listener that throws stops the remaining listeners, but the exception does not
			// leave this callback.
			try
			{
				OnInit(this);
			}
			catch {}
		}
	}
}
