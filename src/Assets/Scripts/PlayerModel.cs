/*
 * Singleton that survives scene loads and holds the local player's PlayerVO, several friend maps
 * keyed by user id (one by int), and received and pending gifts. Other code fills these
 * collections and calls Updated to raise DataUpdate; GetUser and RemovePendingGift read and trim
 * them.
 */
using System.Text;
using System.Net.Sockets;
using System.Collections.Generic;

using UnityEngine;

public class PlayerModel : MonoBehaviour
{
	public delegate void SendUpdate();
	public event SendUpdate DataUpdate;
	
	public PlayerVO player = new PlayerVO();
	public Dictionary<string, UserVO> friends = new Dictionary<string, UserVO>();
	public Dictionary<int, UserVO> friendsToLevels = new Dictionary<int, UserVO>();
	public Dictionary<string, UserVO> random_friends = new Dictionary<string, UserVO>();
	public Dictionary<string, UserVO> facebook_friends = new Dictionary<string, UserVO>();


	public Dictionary<string, GiftVO> gifts_received = new Dictionary<string, GiftVO>();
	public List<GiftVO> gifts_pending = new List<GiftVO>();

	public string fb_token = "_";
	public string mobi_id = "_";
	/// <summary>
	/// On first read, stores SystemInfo.deviceUniqueIdentifier in PlayerPrefs; every later read
	/// returns the stored value, even if the system value changes.
	/// </summary>
	public string device_id
	{
		get{
			if (PlayerPrefs.HasKey ("deviceUniqueIdentifier"))
			{
				return PlayerPrefs.GetString("deviceUniqueIdentifier");
			}else{
				PlayerPrefs.SetString("deviceUniqueIdentifier", SystemInfo.deviceUniqueIdentifier);
				return PlayerPrefs.GetString("deviceUniqueIdentifier");
			}
		}
	}
	
	private static PlayerModel _instance;
	
	// -------------------------------------------------------------------------
	// -------------------------------------------------------------------------
	public static PlayerModel Instance{
		get{
			// A new GameObject, kept across scene loads, is made on first access or after the old
			// one is destroyed.
			if (_instance == null)
			{
				GameObject playerModelGameObject = new GameObject("PlayerModel");
				DontDestroyOnLoad(playerModelGameObject);
				_instance = playerModelGameObject.AddComponent<PlayerModel>();
			}
			
			return _instance;
		}
	}

	// -------------------------------------------------------------------------
	public void Updated()
	{
		if(DataUpdate != null)
			DataUpdate();
	}
	
	// -------------------------------------------------------------------------
	public UserVO GetUser(string user_id)
	{
		// Looks in friends first, then facebook_friends, so friends wins for an id found in both.
		// random_friends and friendsToLevels are not searched, and an unknown id gives null.
		if(friends.ContainsKey(user_id))
		{
			return (friends[user_id]);
		}
		else if(facebook_friends.ContainsKey(user_id))
		{
			return (facebook_friends[user_id]);
		}
		
		return null;
	}

	// -------------------------------------------------------------------------
	public void RemovePendingGift(string request_id)
	{
		// Removes only the first gift with this request_id; an unknown id leaves the list
		// unchanged.
		for(int i = 0; i < gifts_pending.Count; i++)
		{
			if(gifts_pending[i].request_id == request_id)
			{
				gifts_pending.RemoveAt(i);
				break;
			}
		}
	}

	// -------------------------------------------------------------------------
	private void OnDisable()
	{
		// Clears all DataUpdate subscribers when the component is disabled.
		if(DataUpdate != null)
			DataUpdate = null;

	}
}
