/*
 * Wraps the Prime31 Android Facebook plugin in a singleton that is created on first use and
 * survives scene loads. It handles login, profile data, friend lists, dialogs, gifts and posts to
 * game servers. Login opens a session, and the session callback either resumes queued posts or
 * loads the profile, which fills UserId and raises onUserAuthenticated. Server posts wait in
 * pendingPosts until publishing is allowed; otherwise publish permission is requested, and the
 * reauthorization callbacks resume the queue. Graph results are written into PlayerModel
 * collections, and whether publishing is allowed is cached in PlayerPrefs.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Prime31;
using SimpleJSON;

public class FacebookController : MonoBehaviourGUI
{
    private static FacebookController _instance = null;

    private string _userId = string.Empty;
    private string _firstName = string.Empty;

    public string FBAPPID;

    public string UserId {
        get { return _userId; }
        set { _userId = value; }
    }

    public string FirstName {
        get { return _firstName; }
        set { _firstName = value; }
    }

	/// <summary>
	/// On first access this creates a persistent host object and runs Init. After OnDestroy clears
	/// the field, the next access builds a new one.
	/// </summary>
	public static FacebookController Instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject gameObject = new GameObject("_FacebookController");
				DontDestroyOnLoad(gameObject);
				_instance = gameObject.AddComponent<FacebookController>();
				_instance.Init();
			}
			return _instance;
		}
	}

    public delegate void OnUserAuthenticatedDelegate(bool hideLoader = true);
    public event OnUserAuthenticatedDelegate onUserAuthenticated;

    public delegate void OnLoginFailedDelegate(string error);
    public event OnLoginFailedDelegate onLoginFailed;

    public delegate void OnShareDoneDelegate();
    public event OnShareDoneDelegate onShareDone;

    /// <summary>
    /// Set while publish permission is being requested, so the session and reauthorization
    /// callbacks resume pendingPosts instead of loading profile data.
    /// </summary>
    private bool askPublishPermissions;

    /// <summary>
    /// Posts waiting for publish permission. The Do...Call methods fill it, and
    /// ProcessPendingRequests empties it once it sends them.
    /// </summary>
    private List<FBPostRequest> pendingPosts;

    private void OnDestroy ()
    {
        pendingPosts = null;

        if (_instance == this)
        {
            _instance = null;
        }
    }

	private void Init()
	{
        // InviteGivenFriend reads this app id.
        FBAPPID = "YOUR_FACEBOOK_APP_ID";

        pendingPosts = new List<FBPostRequest>();
		FacebookAndroid.init(true);
	}

    /// <summary>
    /// Requests friends who use the app. GetFBInvitableFriends is called from inside the callback,
    /// so invitable friends load only after this list was read successfully.
    /// </summary>
    public void GetFBFriends()
    {
        Facebook.instance.graphRequest ("/v2.0/me/friends?fields=id,name,picture", HTTPVerb.GET, (string error, object obj) => 
        {
            if (error != null)
            {
                AppModel.Instance.SendStats_error("facebook", "[FacebookController] [GetFBFriends] Request error. Message = " + error);
                return;
            }

            if (obj == null)
            {
                Debug.LogWarning("[FacebookController] [GetFBFriends] Answer object is NULL");
                return;
            }

            // The answer must hold a "data" list, and each entry needs id, name and
            // picture.data.url. A missing key throws KeyNotFoundException inside the callback.
            Dictionary<string, object> answer = (obj as Dictionary<string, object>);
            IList friends = (answer["data"] as IList);

            if (friends == null)
            {
                Debug.LogWarning("[FacebookController] [GetFBFriends] LIST is NULL");
                return;
            }

            if (PlayerModel.Instance.facebook_friends == null)
            {
                PlayerModel.Instance.facebook_friends = new Dictionary<string, UserVO>();
            }

            if (PlayerModel.Instance.friends == null)
            {
                PlayerModel.Instance.friends = new Dictionary<string, UserVO>();
            }

            for (var i = 0; i < friends.Count; i++)
            {
                var friend = (friends[i] as Dictionary<string, object>);
                string friendID = friend["id"].ToString();
                string friendName = friend["name"].ToString();


                UserVO usr = new UserVO();
                usr.is_friend = true;
                usr.user_id = friendID;
                usr.username = friendName;

                Dictionary<string, object> photoJson = friend["picture"] as Dictionary<string, object>;
                Dictionary<string, object> photoJsonPicture = photoJson["data"] as Dictionary<string, object>;
                usr.photo_Path = photoJsonPicture["url"].ToString();

                // Each friend is added to facebook_friends and merged into friends. If an entry
                // already exists there, it keeps its data but takes the new photo.
                PlayerModel.Instance.facebook_friends.Add(usr.user_id, usr);
                AddToFriendsIfNotExists(usr);
            }
            Instance.GetFBInvitableFriends();
        });

    }

    /// <summary>
    /// Parses the answer the same way as GetFBFriends, but for people who can be invited. They are
    /// added to facebook_friends and random_friends, not to friends.
    /// </summary>
    public void GetFBInvitableFriends()
    {
        Facebook.instance.graphRequest ("/v2.0/me/invitable_friends?fields=id,name,picture", HTTPVerb.GET, (string error, object obj) => 
        {
            if (error != null)
            {
                AppModel.Instance.SendStats_error("facebook", "[FacebookController] [GetFBFriends] Request error. Message = " + error);
                return;
            }

            if (obj == null)
            {
                Debug.LogWarning("[FacebookController] [GetFBFriends] Answer object is NULL");
                return;
            }

            Dictionary<string, object> answer = (obj as Dictionary<string, object>);
            IList friends = (answer["data"] as IList);

            if (friends == null)
            {
                Debug.LogWarning("[FacebookController] [GetFBFriends] LIST is NULL");
                return;
            }

            if (PlayerModel.Instance.facebook_friends == null)
            {
                PlayerModel.Instance.facebook_friends = new Dictionary<string, UserVO>();
            }

            if (PlayerModel.Instance.random_friends == null)
            {
                PlayerModel.Instance.random_friends = new Dictionary<string, UserVO>();
            }

            for (var i = 0; i < friends.Count; i++)
            {
                var friend = (friends[i] as Dictionary<string, object>);
                string friendID = friend["id"].ToString();
                string friendName = friend["name"].ToString();

                UserVO usr = new UserVO();
                usr.is_friend = true;
                usr.user_id = friendID;
                usr.username = friendName;

                Dictionary<string, object> photoJson = friend["picture"] as Dictionary<string, object>;
                Dictionary<string, object> photoJsonPicture = photoJson["data"] as Dictionary<string, object>;
                usr.photo_Path = photoJsonPicture["url"].ToString();

                PlayerModel.Instance.facebook_friends.Add(usr.user_id, usr);
                PlayerModel.Instance.random_friends.Add(usr.user_id, usr);
            }
        });

    }
    
    /// <summary>
    /// Example: if friends already holds id "42", only its photo_Path is replaced by the new URL;
    /// otherwise the new UserVO is stored.
    /// </summary>
    private void AddToFriendsIfNotExists(UserVO fr)
    {
        if (!PlayerModel.Instance.friends.ContainsKey(fr.user_id))
        {
            PlayerModel.Instance.friends.Add(fr.user_id, fr);
        }
        else
        {
            PlayerModel.Instance.friends[fr.user_id].photo_Path = fr.photo_Path;
        }
    }

    public string GetAccessToken()
    {
        return FacebookAndroid.getAccessToken();
    }

	public bool isSessionValid()
	{
		return FacebookAndroid.isSessionValid();
	}

    /// <summary>
    /// Reads the cached flag. A missing key counts as 0, so publishing is treated as not allowed
    /// until CheckPublishPermissions stores 1.
    /// </summary>
    public bool isPublishAllowed()
    {
        return ((PlayerPrefs.HasKey("publishAllowed") ? PlayerPrefs.GetInt("publishAllowed") : 0) == 1);
    }

    /// <summary>
    /// Does nothing without a session or once the flag is cached as allowed, so nothing here resets
    /// it from 1. Otherwise it stores 1 if the session permissions include publish_actions, and 0
    /// if they don't.
    /// </summary>
    private void CheckPublishPermissions()
    {
        if (!isSessionValid() || isPublishAllowed())
            return;

        int allowed = 0;

        List<object> perms = FacebookAndroid.getSessionPermissions();
        foreach (string perm in perms)
        {
            if (perm == "publish_actions")
            {
                allowed = 1;
                break;
            }
        }

        PlayerPrefs.SetInt("publishAllowed", allowed);
    }

    /// <summary>
    /// Asks only while the publishAsked key is absent. The key is set right after the request and
    /// is never cleared here, so later calls do nothing, even if the user declined.
    /// </summary>
    public void LoginWithPublisPermissions()
    {
        if (!isPublishAllowed() && !PlayerPrefs.HasKey("publishAsked"))
        { 
            // Set before the request, so the callbacks that follow resume the queue.
            askPublishPermissions = true;

            string[] writePermissions = new string[]{
                "publish_actions"
            };

            FacebookAndroid.reauthorizeWithPublishPermissions(writePermissions, FacebookSessionDefaultAudience.Everyone);
            PlayerPrefs.SetInt("publishAsked", 1);
        }
    }

	/// <summary>
	/// UserId stays empty until RequestMyData succeeds, so these URLs need a completed login first.
	/// </summary>
	public string OnlineBuddiesURL()
	{
		return "https://www.buddies.example/fb_graph3/index.php/friends/onlineFriends/" + UserId + "/" + GetAccessToken();
	}

	public string FacebookFriendsURL()
	{
		return "https://www.buddies.example/return_fb_friends.php?access_token=" + GetAccessToken();
	}

	public string LeaderboardURL()
	{
		return "https://www.buddies.example/fb_graph3/index.php/leaderboard/get_leaderboard/" + UserId + "/" + GetAccessToken();
	}

	/// <summary>
	/// Subscribes to the plugin's static events while enabled. OnDisable removes the same handlers,
	/// so a disabled or destroyed instance is not called.
	/// </summary>
	void OnEnable()
	{
		FacebookManager.sessionOpenedEvent += OnSessionOpenedEvent;
		FacebookManager.loginFailedEvent += OnLoginFailedEvent;
		FacebookManager.preLoginSucceededEvent += OnPreLoginSucceededEvent;
		FacebookManager.reauthorizationFailedEvent += OnReauthorizationFailedEvent;
		FacebookManager.reauthorizationSucceededEvent += OnReauthorizationSucceededEvent;
		FacebookManager.graphRequestCompletedEvent += OnGraphRequestCompletedEvent;
		FacebookManager.graphRequestFailedEvent += OnFacebookCustomRequestFailed;
		FacebookManager.dialogCompletedWithUrlEvent += OnDialogCompletedWithUrlEvent;
		FacebookManager.dialogFailedEvent += OnDialogFailedEvent;
	}


	void OnDisable()
	{
		FacebookManager.sessionOpenedEvent -= OnSessionOpenedEvent;
		FacebookManager.loginFailedEvent -= OnLoginFailedEvent;
		FacebookManager.preLoginSucceededEvent -= OnPreLoginSucceededEvent;
		FacebookManager.reauthorizationFailedEvent -= OnReauthorizationFailedEvent;
		FacebookManager.reauthorizationSucceededEvent -= OnReauthorizationSucceededEvent;
		FacebookManager.graphRequestCompletedEvent -= OnGraphRequestCompletedEvent;
		FacebookManager.graphRequestFailedEvent -= OnFacebookCustomRequestFailed;
		FacebookManager.dialogCompletedWithUrlEvent -= OnDialogCompletedWithUrlEvent;
		FacebookManager.dialogFailedEvent -= OnDialogFailedEvent;
	}

	/// <summary>
	/// Only starts login. The result arrives through OnSessionOpenedEvent or OnLoginFailedEvent.
	/// </summary>
	public void Login()
	{
		string[] readPermissions = new string[]{
			"public_profile",
			"email",
			"user_friends"
		};
		FacebookAndroid.loginWithReadPermissions( readPermissions );
	}

	public void Logout()
	{
		FacebookAndroid.logout();
	}

	/// <summary>
	/// Loads the user's id and first name, copies them into UserId, FirstName and the player model,
	/// and then raises onUserAuthenticated with true.
	/// </summary>
	public void RequestMyData()
	{
        Debug.Log("RequestMyData");
		Facebook.instance.graphRequest ("me", HTTPVerb.GET, (string error, object obj) => 
		{
			if (error != null)
			{
				AppModel.Instance.SendStats_error("facebook", "Request for user's data is failed! - error: " + error);
				return;
			}
			if (obj == null)
			{
				AppModel.Instance.SendStats_error("facebook", "'me' Graph Request failed: obj=" + obj);
				return;
			}

			var responseDictionary = (obj as Dictionary<string,object>);

			_userId = responseDictionary["id"].ToString();
			_firstName = responseDictionary["first_name"].ToString();
            

            PlayerModel.Instance.player.user_id = _userId;
            PlayerModel.Instance.player.username = _firstName;

            if (onUserAuthenticated != null)
            {
                onUserAuthenticated(true);
            }
		});
	}

    #region public API

    /// <summary>
    /// Opens a feed dialog aimed at friendID, and actions is passed as a ready JSON string.
    /// Example: levelId "7" makes the description end with "level 7".
    /// </summary>
    public void PostFriendPassed(string levelId, string friendID)
    {
		Dictionary<string, string> args = new Dictionary<string, string>();
		args["link"] = "https://apps.facebook.com/your_app_namespace/";
		args["picture"] = "https://www.cardgame.example/fb_graph3/images/generic-viral.png";
		args["to"] = friendID;
		args["name"] = "Solitaire Atlantis";
		args["caption"] = "You've Been Passed";
		args["description"] = "Catch up - I just passed you in level " + levelId;  
        args["actions"] = "{\"name\":\"Catch Me!\",\"link\":\"https://apps.facebook.com/your_app_namespace/\"}";
		
		FacebookAndroid.showDialog("feed", args);
    }

	public void ShowInviteFriends(){
		Dictionary<string, string> args = new Dictionary<string, string>();
		args.Add("message", "message");
		args.Add("title", "title");

		FacebookAndroid.showDialog("apprequests", args);
	}

	public void InviteGivenFriend(string fbUserId){
			Dictionary<string, string> args = new Dictionary<string, string>();
			args["app_id"] = FBAPPID;
			args["redirect_url"] = "https://apps.facebook.com/your_app_namespace/";
			args["to"] = fbUserId;
			args["title"] = "Invite your Friend!";
			args["message"] = "Unravel the mystery of the cards! Play Solitaire Atlantis!";

			FacebookAndroid.showDialog("apprequests", args);
	}

	/// <summary>
	/// The data field carries {"data":{"gift":gift_name,"qty":"1"}}, the shape that UpdateGifts
	/// reads back. For "invite" it is left out, so that request carries no gift payload.
	/// </summary>
	public void SendGift(string friend_to_invite, string gift_name){
		JSONClass obj = new JSONClass();
		JSONClass giftdata = new JSONClass();
		giftdata.Add ("gift", gift_name);
		giftdata.Add ("qty", "1");
		obj.Add ("data", giftdata);

		Dictionary<string, string> args = new Dictionary<string, string>();
		args.Add("message", "Unravel the mystery of the cards! Play Solitaire Atlantis");
		args.Add("title", "Send Free Gifts to Your Friends");
		args.Add("to", friend_to_invite);

		if (gift_name != "invite") {
			args.Add("data", obj.ToString());
		}

		FacebookAndroid.showDialog("apprequests", args);
	}
	/// <summary>
	/// Sends the same gift payload as SendGift but without a recipient, so the dialog lets the user
	/// choose friends.
	/// </summary>
	public void ShowFriendsForGift(string gift_name){
		JSONClass obj = new JSONClass();
		JSONClass giftdata = new JSONClass();
		giftdata.Add ("gift", gift_name);
		giftdata.Add ("qty", "1");
		obj.Add ("data", giftdata);
		
		Dictionary<string, string> args = new Dictionary<string, string>();
		args.Add("message", "Unravel the mystery of the cards! Play Solitaire Atlantis");
		args.Add("title", "Send Free Gifts to Your Friends");
		args.Add ("data", obj.ToString ());

		FacebookAndroid.showDialog("apprequests", args);
	}
	/// <summary>
	/// Fetches the user's app requests and rebuilds the pending gift list through UpdateGifts.
	/// Errors and empty replies are dropped without notice.
	/// </summary>
	public void GetActualGifts(){
		string accessToken = FacebookAndroid.getAccessToken();

		Facebook.instance.graphRequest ("me/apprequests?access_token=" + accessToken, HTTPVerb.GET, (string error, object obj) => 
		{
			if (error != null)
			{
				return;
			}
			if (obj == null)
			{
				return;
			}

			Dictionary<string, object> answer = (obj as Dictionary<string, object>);

			UpdateGifts(answer);
		});
	}

    #endregion

    #region private methods 

    /// <summary>
    /// Refreshes the permission cache first. If publishing is allowed, every queued post is started
    /// as a coroutine and the queue is cleared. Otherwise publish permission is requested and the
    /// posts stay queued.
    /// </summary>
    private void ProcessPendingRequests()
    {
        CheckPublishPermissions();

        if (isPublishAllowed())
        {
            if (pendingPosts.Count > 0)
            {
                for (int i = 0; i < pendingPosts.Count; i++)
                {
                    StartCoroutine(DoRequestByWWW(pendingPosts[i].Url, pendingPosts[i].Data));
                }
                pendingPosts.Clear();
            }
        }
        else
        {
            LoginWithPublisPermissions();
        }
    }

    #endregion

    #region call functions

    /// <summary>
    /// Deletes an app request by POSTing method=delete to its id; the result is ignored.
    /// </summary>
    public void DeleteAppRequest(string request_id){
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters["access_token"] = GetAccessToken();
        parameters["method"] = "delete";
        Facebook.instance.graphRequest ("/" + request_id, HTTPVerb.POST, parameters, (string error, object obj) => 
        {
            if (error != null)
            {
                return;
            }
            if (obj == null)
            {
                return;
            }
        });
    }

	/// <summary>
	/// Posts directly, skipping pendingPosts and the permission check.
	/// </summary>
	public void DoResultsGraphCall(int levelId, int score, int stars){
		string url = "http://www.cardgame.example/fb_graph3/index.php/og_lander/level/" + levelId;

		WWWForm form = new WWWForm();
		form.AddField("access_token", GetAccessToken());
		form.AddField("level", url);
		form.AddField("stars", stars);
		form.AddField("score", score);

		string request = "https://graph.facebook.com/me/your_app_namespace:complete";

        StartCoroutine(DoRequestByWWW(request, form));
	}

    public void DoUnlockZoneCall(int zoneId)
    {
        // Ignores users who are not Facebook users or have no cached publish permission, so their
        // post is dropped rather than queued.
        if (AppModel.Instance.user_type != "fb" || !isPublishAllowed())
            return;

        WWWForm form = new WWWForm();
        form.AddField("token", GetAccessToken());
        form.AddField("zone_id", zoneId);

        string request = "https://www.cardgame.example/service_og_post.php/unlock_zone";

        pendingPosts.Add(new FBPostRequest(request, form));
        ProcessPendingRequests();

        Debug.Log("[DoUnlockZoneCall] end");
    }

	/// <summary>
	/// Queued even without publish permission. ProcessPendingRequests then asks for permission, and
	/// the post waits until a callback resumes the queue.
	/// </summary>
	public void DoFriendPassedCall(string userId, int levelId){
        if (AppModel.Instance.user_type != "fb")
            return;

		WWWForm form = new WWWForm();
		form.AddField("token", GetAccessToken());
		form.AddField("user_id", userId);
		form.AddField("level_id", levelId);
		
		string request = "https://www.cardgame.example/service_og_post.php/surpass_profile";

        pendingPosts.Add(new FBPostRequest(request, form));
        ProcessPendingRequests();
	}

	public void DoHighscoreCall(int score){
        if (AppModel.Instance.user_type != "fb" || !isPublishAllowed())
            return;

		WWWForm form = new WWWForm();
		form.AddField("token", GetAccessToken());
		form.AddField("user_id", _userId);
		form.AddField("score", score);
		
		string request = "https://www.cardgame.example/service_og_post.php/post_highscore";

        pendingPosts.Add(new FBPostRequest(request, form));
        ProcessPendingRequests();
	}

	/// <summary>
	/// Like DoFriendPassedCall, it checks only the user type before queuing.
	/// </summary>
	public void DoCompleteLevelCall(int levelId, int score, int stars){
        if (AppModel.Instance.user_type != "fb")
            return;

		WWWForm form = new WWWForm();
		form.AddField("token", GetAccessToken());
		form.AddField("level_id", levelId);
		form.AddField("score", score);
		form.AddField("stars", stars);
		
		string request = "https://www.cardgame.example/service_og_post.php/complete_level";
		
        pendingPosts.Add(new FBPostRequest(request, form));
        ProcessPendingRequests();
	}

    #endregion

    /// <summary>
    /// Sends the POST and waits for it to finish; the response and any error are not read.
    /// </summary>
    private IEnumerator DoRequestByWWW(string url, WWWForm postData)
    {
        WWW www = new WWW(url, postData);

        yield return www;
    }

    #region callbacks

    /// <summary>
    /// Runs when login or reauthorization opens a session. If publish permission was being
    /// requested, the queue is resumed; otherwise the profile is loaded, which leads to
    /// onUserAuthenticated.
    /// </summary>
    void OnSessionOpenedEvent()
	{
		if (isSessionValid ())
		{
            CheckPublishPermissions();

            if (askPublishPermissions)
            {
                askPublishPermissions = false;

                ProcessPendingRequests();
            }
            else
            {
                RequestMyData();
            }
		} 
		else 
		{
            Debug.Log("Cannot connect to Facebook! Please check your Internet connection and re-start application...");
		}
	}

	void OnPreLoginSucceededEvent()
	{
		
	}

	/// <summary>
	/// If publish permission was being requested and the session is valid, a failure still resumes
	/// the queue so ProcessPendingRequests can recheck permissions. Any other failure is passed to
	/// onLoginFailed.
	/// </summary>
	void OnLoginFailedEvent( P31Error error )
	{
        if (isSessionValid() && askPublishPermissions)
        {
            askPublishPermissions = false;
            ProcessPendingRequests();
        }
        else if (onLoginFailed != null)
        {
            onLoginFailed(error.message);
        }
	}

    void OnReauthorizationSucceededEvent()
    {
        // If publishing is still not allowed, ProcessPendingRequests calls
        // LoginWithPublisPermissions, which does nothing because publishAsked is set, so the posts
        // stay queued.
        if (isSessionValid() && askPublishPermissions)
        {
            askPublishPermissions = false;
            ProcessPendingRequests();
        }
    }

    void OnReauthorizationFailedEvent(P31Error error)
    {
        if (isSessionValid() && askPublishPermissions)
        {
            askPublishPermissions = false;
            ProcessPendingRequests();
        }
        else if (onLoginFailed != null)
        {
            onLoginFailed(error.message);
        }
    }

	void OnGraphRequestCompletedEvent( object obj )
	{
		
	}
	
	/// <summary>
	/// Graph request failures and completed dialogs both raise onShareDone, so listeners are
	/// notified whether or not the action went through.
	/// </summary>
	void OnFacebookCustomRequestFailed( P31Error error )
	{
        if (onShareDone != null)
        {
            onShareDone();
        }
	}

	void OnDialogCompletedWithUrlEvent( string url )
	{
        if (onShareDone != null)
        {
            onShareDone();
        }
	}

	void OnDialogFailedEvent( P31Error error )
	{
	}

	#endregion

	/// <summary>
	/// Replaces gifts_pending with a new list on each call, so earlier entries are discarded even
	/// when the answer has no data.
	/// </summary>
	public void UpdateGifts(Dictionary<string, object> answer){
		PlayerModel.Instance.gifts_pending = new List<GiftVO> ();

		if (!answer.ContainsKey("data")){
			Debug.Log("[FacebookController] [UpdateGifts] answer does NOT have 'data' key");
			return;
		}

		IList apprequests = (answer["data"] as IList);

		foreach (object requestObj in apprequests)
		{
			Dictionary<string, object> requestData = (requestObj as Dictionary<string, object>);

			if (!requestData.ContainsKey("to")){
				Debug.Log("[FacebookController] [UpdateGifts] requestData does NOT have 'to' key");
				continue;
			}
			
			Dictionary<string, object> toObj = (requestData["to"] as Dictionary<string, object>);
			// Keeps only requests addressed to the current user, so UserId must already be set by
			// RequestMyData.
			if (toObj["id"].ToString() != UserId) 
				continue;		

			if (!requestData.ContainsKey("data")){
				Debug.Log("[FacebookController] [UpdateGifts] requestData does NOT have 'data' key");
				continue;
			}

			string data_str = requestData ["data"].ToString();

			// Example: the data string {"data":{"gift":"Life","qty":"1"}} gives the label "life"
			// after lowering, and quantity 1.
			JSONNode giftData = JSON.Parse(data_str);

			GiftVO gvo = new GiftVO ();
			UserVO sender;


			Dictionary<string, object> fromObj = (requestData["from"] as Dictionary<string, object>);
			string fromUserId = fromObj ["id"].ToString ();
			string fromUserName = fromObj ["name"].ToString ();
				
			// Uses the known player if there is one; otherwise it builds a new UserVO from the
			// request's sender id and name.
			sender = PlayerModel.Instance.GetUser(fromUserId);
			if (sender == null) {
				sender = new UserVO();
				sender.user_id = fromUserId;
				sender.username = fromUserName;
			}
			gvo.sender = sender;
			gvo.label = giftData["data"]["gift"];
			if (string.IsNullOrEmpty(gvo.label))
			{
				Debug.Log("[FacebookController] [UpdateGifts] JSON data Error. giftdata[data][gift] is NULL or empty");
				continue;
			}

			// The label is lowered before it is compared with the AppConfig gift labels. A label
			// that matches none of them gets no display name but is still added.
			gvo.label = gvo.label.ToLower ();
			gvo.request_id = requestData ["id"] as string;
			gvo.quantity = int.Parse(giftData["data"]["qty"]);
			if (gvo.label == AppConfig.Instance.GIFT_DWARF){
				gvo.name = TextUtil.Instance.GetText("booster_" + AppConfig.BOOST_DWARF);
			}else if (gvo.label == AppConfig.Instance.GIFT_ELF){
				gvo.name = TextUtil.Instance.GetText("booster_" + AppConfig.BOOST_ELF);
			}else if (gvo.label == AppConfig.Instance.GIFT_LIFE){
				gvo.name = TextUtil.Instance.GetText("gift_life");
			}else if (gvo.label == AppConfig.Instance.GIFT_WIZARD){
				gvo.name = TextUtil.Instance.GetText("booster_" + AppConfig.BOOST_WIZARD);
			}

			PlayerModel.Instance.gifts_pending.Add (gvo);
		}

		// Refreshes the count on the gifts button when one is registered.
		if (AppConfig.Instance.giftsButton != null) {
			AppConfig.Instance.giftsButton.SetCount();
		}
	}
}
