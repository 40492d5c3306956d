using System;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using Amf;

public class ApplicationInitCommand : MonoBehaviour {

	public PopUpsController popUpsController;
	public WaitingManager wManager;
	public AudioSource music;

	private RemoteManagerSimple _remote_manager_simple;
	private RemoteManager remote_manager;

	public void StartCommand() {
		AppConfig.Instance.loginManager.loaderCapsule.currentScore = 10;
		InitApiCall();
	}

	public void StartCommandMerge() {
		AppConfig.Instance.loginManager.loaderCapsule.currentScore = 10;
		InitApiCallMerge();
	}

	private void StartGame() {
		AppConfig.Instance.loginManager.loaderCapsule.currentScore = 100;
		if (PlayerModel.Instance.player.hi_scores.Count < 1) {
			if (ChronoModel.Instance.unlimited_lifes_time < ChronoModel.Instance.current_time) {
				Amf3Array array = new Amf3Array();
				AMFRequest request = new AMFRequest(AppConfig.Instance.LIVE_SERVICE, AppConfig.Instance.REMOVE_LIFE_METHOD, array);
				request.successHandler += OnRemoveLiveSuccess;
				request.failHandler += OnRemoveLifeFail;
				remote_manager.Call(request);
			} else {
				OnRemoveLiveSuccess(null);
			}
		} else {
			bool checkBackground = false;
			if (PlayerPrefs.HasKey("map_backgrounds_ready_12_2015") && PlayerPrefs.GetInt("map_backgrounds_ready_12_2015") > 0) {
				checkBackground = true;
			}
			if (PlayerModel.Instance.player.max_level > 20 && !checkBackground) {
				AppModel.Instance.backgroundUpdate += CheckBackgroundDownload;
				AppModel.Instance.GetBackgroundIfNeeded();
			} else {
				StartCoroutine(LoadMapInDelay());
			}
		}
	}

	private void CheckBackgroundDownload() {
		if(AppConfig.Instance.loginManager == null || AppConfig.Instance.loginManager.loaderCapsule == null) {
			return;
		}
		if(AppConfig.Instance.loginManager.loaderCapsule.currentScore == 100) {
			//we are invoked after update was completed
			if(!PlayerPrefs.HasKey("map_backgrounds_ready_12_2015") || PlayerPrefs.GetInt("map_backgrounds_ready_12_2015") == 0) {
				AppConfig.Instance.loginManager.loaderCapsule.Reset();
				AppConfig.Instance.loginManager.login_txt.text = "Downloading...";
			}
		}
		AppConfig.Instance.loginManager.loaderCapsule.currentScore += 25;
		if(AppConfig.Instance.loginManager.loaderCapsule.currentScore > 100) {
			AppConfig.Instance.loginManager.loaderCapsule.currentScore = 100;
		}
		if(PlayerPrefs.HasKey("map_backgrounds_ready_12_2015") && PlayerPrefs.GetInt("map_backgrounds_ready_12_2015") == 1) {
			AppConfig.Instance.loginManager.loaderCapsule.currentScore = 100;
			StartCoroutine(LoadMapInDelay());
		}
	}

	IEnumerator LoadMapInDelay() {
		wManager.FadeIn();
		StartCoroutine(FadeInMusic());
		yield return new WaitForSeconds(0.6f);
		Application.LoadLevel("MapScene");
	}

	IEnumerator FadeInMusic() {
		AppConfig.Instance.stoppedMusic = music.time;
		float delta = music.volume / 5;
		int i = 0;

		while (i < 5) {
			music.volume -= delta;
			yield return new WaitForSeconds(0.1f);
			i++;
		}
		music.Stop();
	}

	private void OnRemoveLiveSuccess(object data) {
		if (data != null) {
			object body = ((AMFResponse)data).body.Content;
			Amf3Array lives = (Amf3Array)Resolver.Resolve(body,new string[]{"lives"});
			if (lives != null) {
				double lives_d = Math.Floor((double)lives.AssociativeArray["lives"]);			
				PlayerModel.Instance.player.lives = (int)lives_d;
				PlayerModel.Instance.player.life_slots = (int)lives.AssociativeArray["lifeSlots"];
				if (PlayerModel.Instance.player.lives < PlayerModel.Instance.player.life_slots) {
					double timeToRefill = ((double)lives.AssociativeArray["lives"] - (int)lives_d) * AppConfig.Instance.LIFE_REFILL_TIME;
					timeToRefill = AppConfig.Instance.LIFE_REFILL_TIME - timeToRefill;
					timeToRefill = Math.Round(timeToRefill);
					timeToRefill = ChronoModel.Instance.current_time + timeToRefill;
					ChronoModel.Instance.life_refill_time = (int)timeToRefill;
				} else {
					ChronoModel.Instance.life_refill_time = 0;
				}
			}
		}
		LevelModel.Instance.current_level = 1;
		LevelModel.Instance.level = AppModel.Instance.levels_library[0];
		LevelModel.Instance.level.InitLevelData();
		PlayerModel.Instance.player.current_level = 1;
		AppConfig.Instance.screenHeight = 0;
		Application.LoadLevel("LevelScene");
	}

	private void OnRemoveLifeFail(object data) {
		AppConfig.Instance.popupsController.ShowPanel("connection_problem");
	}

	private void OnFail(string data) {
		AppConfig.Instance.popupsController.ShowPanel("connection_problem");
	}

	private void InitApiCall() {

		string url;
		string isNewUser = "0";

		if (!PlayerPrefs.HasKey("newUserInited")) {//new online user
			PlayerPrefs.SetInt("newUserInited", 1);
			isNewUser = "1";
		}
		string deviceOS;
		#if UNITY_ANDROID
		deviceOS = "Android";
		#else
		deviceOS = "iOs";
		#endif

		if(AppModel.Instance.user_type == "guest") {
			url = AppConfig.Instance.REST_API_BASE_URL + "/initMobi/device_id/" + PlayerModel.Instance.device_id;
			string hash = AppConfig.Instance.Md5Sum(PlayerModel.Instance.device_id + AppConfig.Instance.API_SECRET);

			url += "/hash/" + hash;
			url += "/isNewUser/" + isNewUser;
			url += "/deviceOS/" + deviceOS;
			url += "/format/json";
		} else {
			url = AppConfig.Instance.REST_API_BASE_URL + "/init/uid/" + PlayerModel.Instance.player.user_id + "/token/" + FacebookController.Instance.GetAccessToken();
			string hash = AppConfig.Instance.Md5Sum(PlayerModel.Instance.player.user_id + FacebookController.Instance.GetAccessToken() + AppConfig.Instance.API_SECRET);

			url += "/hash/" + hash;
			url += "/isNewUser/" + isNewUser;
			url += "/deviceOS/" + deviceOS;
			url += "/format/json";
		}

		if(_remote_manager_simple == null) {
			_remote_manager_simple = gameObject.GetComponent<RemoteManagerSimple>();
		}
		_remote_manager_simple.url = url;
		_remote_manager_simple.SuccesHandler -= OnInitApiCallSuccess;
		_remote_manager_simple.FailHandler -= OnInitApiCallFail;
		_remote_manager_simple.SuccesHandler += OnInitApiCallSuccess;
		_remote_manager_simple.FailHandler += OnInitApiCallFail;
		_remote_manager_simple.Call();

	}

	private void InitApiCallMerge() {
		string url;
		url = AppConfig.Instance.REST_API_BASE_URL + "/mobileFbMerge/uid/" + PlayerModel.Instance.player.user_id + "/token/" + FacebookController.Instance.GetAccessToken();
		string hash = AppConfig.Instance.Md5Sum(PlayerModel.Instance.player.user_id + FacebookController.Instance.GetAccessToken() + AppConfig.Instance.API_SECRET);

		url = url + "/hash/" + hash + "/device_id/" + PlayerModel.Instance.device_id + "/format/json";

		if(_remote_manager_simple == null) {
			_remote_manager_simple = gameObject.GetComponent<RemoteManagerSimple>();
		}
		_remote_manager_simple.url = url;
		_remote_manager_simple.SuccesHandler -= OnMergeApiCallSuccess;
		_remote_manager_simple.FailHandler -= OnInitApiCallFail;
		_remote_manager_simple.SuccesHandler += OnMergeApiCallSuccess;
		_remote_manager_simple.FailHandler += OnInitApiCallFail;
		_remote_manager_simple.Call();
	}

	private void OnMergeApiCallSuccess(string data) {
		_remote_manager_simple.SuccesHandler -= OnMergeApiCallSuccess;
		JSONObject obj = new JSONObject(data);
		if (obj.HasField ("userData") && obj ["userData"].type == JSONObject.Type.BOOL && obj ["userData"].b) {
			PlayerPrefs.SetString ("s_t_type" + AppConfig.Instance.app_version, string.Empty);
			PlayerPrefs.SetString ("s_t_device_id" + AppConfig.Instance.app_version, string.Empty);
			AppModel.Instance.user_type = "fb";
			InitApiCall ();
		}
		else {
			Debug.LogWarning("[ServerController] [OnMergeApiCallSuccess] userData not present in answer or has error");
		}
	}

	private void OnInitApiCallSuccess(string data) {
		Debug.Log("[OnInitApiCallSuccess]");
		AppConfig.Instance.loginManager.loaderCapsule.currentScore = 30;
		if (data != null) {
			SimpleJSON.JSONNode json_object = SimpleJSON.JSON.Parse(data);

			AppConfig.Instance.GATEWAY_URL = NodeToString(json_object ["gameServer"]);
			Debug.Log("AppConfig.Instance.GATEWAY_URL = " + AppConfig.Instance.GATEWAY_URL);
			if(AppModel.Instance.user_type == "guest") {
				PlayerModel.Instance.mobi_id = NodeToString(json_object ["userData"] ["userId"]);
				Debug.Log("PlayerModel.Instance.mobi_id = " + PlayerModel.Instance.mobi_id);
			}
			int isBonus = int.Parse((string)json_object ["dailyBonus"] ["isBonus"]);
			if (isBonus == 0) {
				AppModel.Instance.is_bonus = false;
			} else {
				AppModel.Instance.is_bonus = true;
			}
			AppModel.Instance.consecutive_days = int.Parse ((string)json_object ["dailyBonus"] ["consecutive"]);

			if (json_object["livesXpromoUrl"] == null) {//dev has forgot to add this field
				Debug.LogWarning("livesXpromoUrl is null");
			} else {
				AppConfig.livesXpromoUrl = NodeToString(json_object ["livesXpromoUrl"]);
			}

			SimpleJSON.JSONArray packages = json_object ["paymentPackages"].AsArray;
			for (int i = 0; i < packages.Count; ++i) {
				PackageVO vo = new PackageVO ();
				vo.id = int.Parse ((string)packages [i] ["id"]);
				vo.server_id = vo.id;

				if(vo.id == 1 || vo.id == 6) {//don't need creditCardentry in sdk
					continue;
				}

				if(vo.id < 11) {//id correction && skip creditCardentry for games 
					vo.id--;
				}

				if(vo.id == 15) {
					vo.id = 5;
				}

				if(vo.id == 16) {
					vo.id = 10;
				}

				vo.title = (string)packages [i] ["title"];
				vo.currency = int.Parse ((string)packages [i] ["currency"]);
				vo.description = (string)packages [i] ["description"];

				AppModel.Instance.packages.Add (vo);
			}
		
			InitData();
		}

	}

	private void OnInitApiCallFail(string data) {
		AppConfig.Instance.popupsController.ShowPanel ("connection_problem");
	}

	private string NodeToString(SimpleJSON.JSONNode node) {
		string s = node.ToString ();
		s = s.Substring (1, s.Length - 2);
		return s;
	}

	private void InitData(){

		AppConfig.Instance.loginManager.loaderCapsule.currentScore = 50;

		Amf3Object globalDataObject = new Amf3Object();
		if(AppModel.Instance.user_type == "guest") {
			globalDataObject["userId"] = PlayerModel.Instance.mobi_id;
			globalDataObject["userType"] = "mobi";
		} else {
			globalDataObject["userId"] = PlayerModel.Instance.player.user_id;
			globalDataObject["userType"] = "fb";
		}
		AMFRequest.addGlobalHeader("data", false, globalDataObject);
		if(remote_manager == null) {
			remote_manager = gameObject.GetComponent<RemoteManager>();
			remote_manager.AddHeader("Content-Type", "application/x-amf");
			remote_manager.AddHeader("Accept-Encoding", "gzip,deflate,sdch");
			remote_manager.url = AppConfig.Instance.GATEWAY_URL;
		}
		Amf3Array args = new Amf3Array();
		args.DenseArray.Add(new Amf3Array().DenseArray);
		args.DenseArray.Add(TextUtil.Instance.current_language);
		int maxAreaInFiles = 0;
		if(PlayerPrefs.HasKey("maxArea")) {
			maxAreaInFiles = PlayerPrefs.GetInt("maxArea");
		}
		args.DenseArray.Add(maxAreaInFiles);
		Debug.Log("Do AppConfig.Instance.INIT_SERVICE [" + AppConfig.Instance.INIT_SERVICE + "] maxArea=" + maxAreaInFiles);
		AMFRequest request = new AMFRequest(AppConfig.Instance.INIT_SERVICE, AppConfig.Instance.GAME_METHOD, args);
		request.successHandler += OnRemoteResponse;
		request.failHandler += OnRemoteFail;
		remote_manager.Call(request);
	}

	private void OnRemoteResponse(System.Object data) {
		AppConfig.Instance.loginManager.loaderCapsule.currentScore = 80;
		StartCoroutine (OnRemoteResponseIE (data));
	}

	IEnumerator OnRemoteResponseIE(System.Object data){
		object response = ((AMFResponse)data).body.Content;


		Amf3Array lang = (Amf3Array)Resolver.Resolve(response, new string[]{"locale"});
		Dictionary<string, string> parseLang = new Dictionary<string, string>();
		foreach(KeyValuePair<string, object> translate in lang.AssociativeArray) {
			parseLang.Add(translate.Key, translate.Value == null ? string.Empty : translate.Value.ToString());
		}
		TextUtil.Instance.lang = parseLang;
		yield return new WaitForEndOfFrame();

		Amf3Array items = (Amf3Array)Resolver.Resolve(response, new string[]{"items"});
		int collectionNumber = items.DenseArray.Count;
		ItemVO item_vo = null;
		Amf3Object currentObject = null;
		string config_entry = string.Empty;
		AppModel.Instance.items_library = new Dictionary<string,ItemVO>();
		int i = 0;
		while (i < collectionNumber) {
			currentObject = (Amf3Object)items.DenseArray[i];
			item_vo = new ItemVO ();
			item_vo.FillData (currentObject);
			AppModel.Instance.items_library.Add (item_vo.name, item_vo);
			i++;
		}

		Amf3Array config = (Amf3Array)Resolver.Resolve(response, new string[]{"config"});
		AppConfig.Instance.SUPPORT_EMAIL = config.AssociativeArray ["SUPPORT_EMAIL"].ToString ();
		AppConfig.Instance.FACEBOOK_PAGE_ID = config.AssociativeArray ["FACEBOOK_PAGE_ID"].ToString ();

		AppConfig.Instance.PROMO_LEVELS_DELTA = (int)config.AssociativeArray["PROMO_LEVELS_DELTA"];
		if(config.AssociativeArray.ContainsKey("LEVELS_VERSION")) {
			AppConfig.Instance.LEVELS_VERSION = config.AssociativeArray["LEVELS_VERSION"].ToString();
		} else {
			AppConfig.Instance.LEVELS_VERSION = "none";
		}
		AppConfig.Instance.CASH_VALUE = (int)config.AssociativeArray["cash_value"];
		AppConfig.Instance.FRIEND_VALUE = (int)config.AssociativeArray["friend_value"];
		AppConfig.Instance.JOKER_BONUS = (int)config.AssociativeArray["joker_bonus"];
		AppConfig.Instance.LONGEST_STREAK_CARD_BONUS = (int)config.AssociativeArray["longes_streak_bonus"];
		AppConfig.Instance.PERFECT_GAME_BONUS = (int)config.AssociativeArray["perfect_game_bonus"];

		AppConfig.Instance.POINTS_COEFFICIENT = (double)config.AssociativeArray["points_coefficient"];
		AppConfig.Instance.POINTS_STEP = (double)config.AssociativeArray["points_step"];
		AppConfig.Instance.POINTS_UNIT = (int)config.AssociativeArray["points_unit"];
		
		AppConfig.Instance.STREAK_BONUS_COINS_QUANTITY = (int)config.AssociativeArray["streak_bonus_coins_quantity"];
		AppConfig.Instance.STREAK_BONUS_COUNT = (int)config.AssociativeArray["streak_bonus_count"];
		
		AppConfig.Instance.LIFE_REFILL_TIME = (int)config.AssociativeArray["free_life_time"];
		
		AppConfig.Instance.POWERUP_BONUS = (int)config.AssociativeArray["powerup_bonus"];
		AppConfig.Instance.DAILY_BONUS = (int)config.AssociativeArray["daily_bonus"];
		AppConfig.Instance.DAY_COINS_BONUS = (int)config.AssociativeArray["coins_for_day"];
		AppConfig.Instance.DAY_CASH_BONUS = (int)config.AssociativeArray["cash_for_5_day"];
		AppConfig.END_EXTRA_CARDS_VALUE = (int)config.AssociativeArray["end_extra_cards_value"];
		AppConfig.END_EXTRA_TIME_VALUE = (int)config.AssociativeArray["end_extra_time_value"];

		/// Rating Popup consts
		AppConfig.Instance.LIKES_START = (int)config.AssociativeArray["likes_start"];
		AppConfig.Instance.LIKES_STEP = (int)config.AssociativeArray["likes_step"];

		// Gifting
		AppConfig.Instance.giftsCooldowns = new Dictionary<string, int>();
		AppConfig.Instance.giftsMaxQnt = new Dictionary<string, int>();

		AppConfig.Instance.giftsCooldowns.Add("life", (int)config.AssociativeArray["gift_life_cooldown"]);
		AppConfig.Instance.giftsCooldowns.Add("elf", (int)config.AssociativeArray["gift_elf_cooldown"]);
		AppConfig.Instance.giftsCooldowns.Add("dwarf", (int)config.AssociativeArray["gift_dwarf_cooldown"]);
		AppConfig.Instance.giftsCooldowns.Add("wizard", (int)config.AssociativeArray["gift_wizard_cooldown"]);

		AppConfig.Instance.giftsMaxQnt.Add("life", (int)config.AssociativeArray["gift_life_qty"]);
		AppConfig.Instance.giftsMaxQnt.Add("elf", (int)config.AssociativeArray["gift_elf_qty"]);
		AppConfig.Instance.giftsMaxQnt.Add("dwarf", (int)config.AssociativeArray["gift_dwarf_qty"]);
		AppConfig.Instance.giftsMaxQnt.Add("wizard", (int)config.AssociativeArray["gift_wizard_qty"]);

		AppConfig.Instance.notification_title = config.AssociativeArray["notification_title"].ToString();
		AppConfig.Instance.notification_description = config.AssociativeArray["notification_description"].ToString();

		if((int)config.AssociativeArray["gift_life_allowed"] == 1) {
			AppConfig.Instance.GIFT_LIFE_ALLOWED = true;
		}
		AppConfig.Instance.GIFT_LIFE_ALLOWED = true;
		
		string chests = (string)config.AssociativeArray["chests"];
		string[] all_chests = chests.Split(new char[]{','});
		AppConfig.Instance.TREASURES = new List<TreasureVO> ();
		i = 0;
		while (i < all_chests.Length) {
			config_entry = all_chests [i];
			string[] chest_fields = config_entry.Split (new char[]{ '_' });
			TreasureVO t_vo = new TreasureVO ();
			t_vo.cash = int.Parse (chest_fields [2]);
			t_vo.coins = int.Parse (chest_fields [1]);
			t_vo.id = i ;
			t_vo.stars = int.Parse (chest_fields [0]);
			AppConfig.Instance.TREASURES.Add (t_vo);
			i++;
		}
		
		string invite_display = (string)config.AssociativeArray["invite_display"];
		string[] all_invites = invite_display.Split(new char[]{','});
		AppConfig.Instance.INVITE_DISPLAY = new Dictionary<int, bool> ();
		i = 0;
		while (i < all_invites.Length) {
			int invite_id = int.Parse ( all_invites [i]);
			AppConfig.Instance.INVITE_DISPLAY.Add (invite_id, true);
			i++;
		}

		string tutorials = (string)config.AssociativeArray["tutorials"];
		string[] all_tutorials = tutorials.Split(new char[]{','});
		AppConfig.Instance.TUTORIALS = new Dictionary<int, int> ();
		i = 0;
		while (i < all_tutorials.Length) {
			config_entry = all_tutorials [i];
			string[] tut = config_entry.Split (new char[]{ '_' });
			int tut_id = int.Parse (tut [0]);
			int tut_level = int.Parse (tut [1]);

			AppConfig.Instance.TUTORIALS.Add (tut_level, tut_id);
			i++;
		}

		string f_helpers = (string)config.AssociativeArray["friend_helper"];
		string[] all_f_helpers = f_helpers.Split(new char[]{','});
		AppConfig.Instance.FRIEND_HELPER = new Dictionary<int, FriendHelperVO> ();
		i = 0;
		
		while (i < all_f_helpers.Length) {
			config_entry = all_f_helpers [i];
			string[] f_help = config_entry.Split (new char[]{ '_' });
			int helper_level = int.Parse (f_help [0]);
			FriendHelperVO friend_helper_vo = new FriendHelperVO ();
			friend_helper_vo.chance = int.Parse (f_help [1]);
			friend_helper_vo.card_threshold = int.Parse (f_help [2]);
			friend_helper_vo.cards_add = int.Parse (f_help [3]);
			AppConfig.Instance.FRIEND_HELPER.Add (helper_level, friend_helper_vo);
			i++;
		}

		Amf3Object user = (Amf3Object)Resolver.Resolve(response, new string[]{"userData"});
		PlayerModel.Instance.player.FillData(user);
		
		//friends
		Amf3Array friends = (Amf3Array)Resolver.Resolve(response, new string[]{"friends"});
		PlayerModel.Instance.friends = new Dictionary<string, UserVO>();
		if(friends != null) {
			collectionNumber = friends.DenseArray.Count;
			i = 0;
			for(i = 0; i < collectionNumber; i++) {
				currentObject = (Amf3Object)friends.DenseArray[i];

				int maxLevel = 0;
				try {
					maxLevel = int.Parse(currentObject["maxLevel"].ToString());
				} catch(Exception e) {
					AppModel.Instance.SendStats_error("app_init", "Get [maxLevel] error. " + e.Message);
					continue;
				}
				
				if(maxLevel > 0) {
					FriendVO friend_vo = new FriendVO();
					friend_vo.FillData(currentObject);

					PlayerModel.Instance.friends.Add(friend_vo.user_id, friend_vo);
				}
			}

			foreach(KeyValuePair<string, UserVO> entry in PlayerModel.Instance.friends) {
				if(entry.Value.user_id != PlayerModel.Instance.player.user_id) {
					PlayerModel.Instance.friendsToLevels[entry.Value.max_level] = entry.Value;
				}
			}
		}
		PlayerModel.Instance.friends[PlayerModel.Instance.player.user_id] = PlayerModel.Instance.player;

		Amf3Array lives = (Amf3Array)Resolver.Resolve(response, new string[]{"lives"});
		if(lives != null) {
			object time_stamp = Resolver.Resolve(response, new string[]{"timestamp"});
			double temp_double = Double.Parse(time_stamp.ToString());
			ChronoModel.Instance.current_time = temp_double;
			string secs = lives.AssociativeArray["freeLives"].ToString();
			int freeLives;
			int.TryParse(secs, out freeLives);
			ChronoModel.Instance.SetUnlimitedLivesTime(freeLives);
			ChronoModel.Instance.InitTimer();

			double lives_d = Math.Floor((double)lives.AssociativeArray["lives"]);
			PlayerModel.Instance.player.lives = (int)lives_d;
			PlayerModel.Instance.player.life_slots = (int)lives.AssociativeArray["lifeSlots"];
			if (PlayerModel.Instance.player.lives < PlayerModel.Instance.player.life_slots) {
				temp_double = ((double)lives.AssociativeArray["lives"] - (int)lives_d) * AppConfig.Instance.LIFE_REFILL_TIME;
				temp_double = AppConfig.Instance.LIFE_REFILL_TIME - temp_double;
				temp_double = Math.Round(temp_double);
				temp_double = ChronoModel.Instance.current_time + temp_double;
				ChronoModel.Instance.life_refill_time =  (int)temp_double;
			} else {
				ChronoModel.Instance.life_refill_time =  0;
			}
		}
		
		yield return new WaitForEndOfFrame();

		double serverTime = Convert.ToDouble(Resolver.Resolve(response, new string[]{"timestamp"}));

		//gifts
		Amf3Array gifts = (Amf3Array)Resolver.Resolve(response, new string[]{"gifts"});
		PlayerModel.Instance.gifts_received = new Dictionary<string, GiftVO>();
		if (gifts != null) {
			collectionNumber = gifts.DenseArray.Count;
			GiftVO gift_vo = null;
			currentObject = null;
			config_entry = string.Empty;
			i = 0;

			while (i < collectionNumber) {
				currentObject = (Amf3Object)gifts.DenseArray[i];
				gift_vo = new GiftVO();
				gift_vo.FillData(currentObject);
				gift_vo.name = gift_vo.label;
				if(!config.AssociativeArray.ContainsKey("gift_" + gift_vo.label + "_cooldown")) {
					Debug.LogWarning("incorect gift - " + gift_vo.label);
				} else {
					gift_vo.cooldown = (int)config.AssociativeArray["gift_" + gift_vo.label + "_cooldown"];
					gift_vo.max_quantity = (int)config.AssociativeArray["gift_" + gift_vo.label + "_qty"];
					gift_vo.localTimeCounterFinish = ChronoModel.Instance.current_time + (gift_vo.timestamp + gift_vo.cooldown - serverTime);
					
					PlayerModel.Instance.gifts_received.Add(gift_vo.label.ToLower(), gift_vo);
				}

				i++;
			}
		}
		
		yield return new WaitForEndOfFrame();

		//levels
		Amf3Array levels = (Amf3Array)Resolver.Resolve(response, new string[]{"levels"});
		collectionNumber = levels.DenseArray.Count;
		Debug.Log("LEVELS collectionNumber = " + collectionNumber);
		LevelVO level_vo = null;
		AreaVO area_vo = null;
		currentObject = null;
		AppModel.Instance.levels_library = new List<LevelVO>();
		int maxAreaInFiles = 0;
		if(PlayerPrefs.HasKey("maxArea")) {
			maxAreaInFiles = PlayerPrefs.GetInt("maxArea");
		}
		string pathToLevels = Application.persistentDataPath;
		pathToLevels = Path.Combine(pathToLevels, "levels.bin");

		if(maxAreaInFiles > 0 && File.Exists(pathToLevels)) {//load levels from files in documents (levels are immutable)
			using (Stream stream = File.Open(pathToLevels, FileMode.Open)) {
				System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bin = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
				AppModel.Instance.levels_library = (List<LevelVO>)bin.Deserialize(stream);
			}
		}

		LevelVO last_level = null;
		if(AppModel.Instance.levels_library.Count > 0) {
			last_level = AppModel.Instance.levels_library[AppModel.Instance.levels_library.Count - 1];
		}

		bool levelsAdded = false;

		i = 0;
		while (i < collectionNumber) {
			currentObject = (Amf3Object)levels.DenseArray[i];

			level_vo = new LevelVO();
			level_vo.FillData (currentObject);
			Debug.Log("level_vo.number = " + level_vo.number);
			if(last_level == null || level_vo.number > last_level.number) {
				AppModel.Instance.levels_library.Add(level_vo);
				levelsAdded = true;
			}

			i++;
		}
		if(levelsAdded) {
			try {
				using (Stream stream = File.Open(pathToLevels, FileMode.Create)) {
					System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bin = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
					bin.Serialize(stream, AppModel.Instance.levels_library);
				}
				PlayerPrefs.SetInt("maxArea", AppModel.Instance.levels_library[AppModel.Instance.levels_library.Count - 1].area);
			} catch (IOException e) {
				AppModel.Instance.SendStats_error("app_init", "Save levels error! [" + e.Message + "]");
			}
		}
		
		yield return new WaitForEndOfFrame();

		//areas
		Amf3Array areas = (Amf3Array)Resolver.Resolve(response, new string[]{"areas"});
		collectionNumber = areas.DenseArray.Count;
		Debug.Log("AREAS collectionNumber = " + collectionNumber);
		level_vo = null;
		area_vo = null;
		currentObject = null;
		AppModel.Instance.areas_library = new List<AreaVO>();
		i = 0;
		while (i < collectionNumber) {
			currentObject = (Amf3Object)areas.DenseArray[i];

			area_vo = new AreaVO();
			area_vo.FillData(currentObject);
			if (area_vo.owned) {
				for (int j = i - 1 ; j >=0;j--){
					AppModel.Instance.areas_library [j].owned = true;
				}
			}
			AppModel.Instance.areas_library.Add(area_vo);
			
			i++;
		}

		i = 0;
		while(i < AppModel.Instance.levels_library.Count) {
			level_vo = AppModel.Instance.levels_library[i];
			area_vo = AppModel.Instance.areas_library[level_vo.area - 1];
			area_vo.levels_library.Add(level_vo);
			
			i++;
		}

		if(AppModel.Instance.user_type != "guest") {
			FacebookController.Instance.GetFBFriends();
		}

		AppModel.Instance.InitPricing();

		if(AppModel.Instance.user_type == "fb") {
			FacebookController.Instance.GetActualGifts();
		}

		StartGame();

		//check level version
		if(!PlayerPrefs.HasKey("levels_version") || PlayerPrefs.GetString("levels_version") != AppConfig.Instance.LEVELS_VERSION) {
			DontDestroyOnLoad(gameObject);
			yield return new WaitForSeconds(5);
			DownloadLevels();
		}
	}

	private void DownloadLevels() {
		Debug.Log("[DownloadLevels]");
		Amf3Object globalDataObject = new Amf3Object();
		if(AppModel.Instance.user_type == "guest") {
			globalDataObject["userId"] = PlayerModel.Instance.mobi_id;
			globalDataObject["userType"] = "mobi";
		} else {
			globalDataObject["userId"] = PlayerModel.Instance.player.user_id;
			globalDataObject["userType"] = "fb";
		}
		AMFRequest.addGlobalHeader("data", false, globalDataObject);
		if(remote_manager == null) {
			remote_manager = gameObject.GetComponent<RemoteManager>();
			remote_manager.AddHeader("Content-Type", "application/x-amf");
			remote_manager.AddHeader("Accept-Encoding", "gzip,deflate,sdch");
			remote_manager.url = AppConfig.Instance.GATEWAY_URL;
		}
		Amf3Array args = new Amf3Array();
		args.DenseArray.Add(new Amf3Array().DenseArray);
		args.DenseArray.Add(TextUtil.Instance.current_language);
		int maxAreaInFiles = 0;
		args.DenseArray.Add(maxAreaInFiles);
		AMFRequest request = new AMFRequest(AppConfig.Instance.INIT_SERVICE, AppConfig.Instance.GAME_METHOD, args);
		request.successHandler += OnRemoteLevelsResponse;
		request.failHandler += OnRemoteFail;
		remote_manager.Call(request);
	}

	private void OnRemoteLevelsResponse(System.Object data) {

		object response = ((AMFResponse)data).body.Content;
		//levels
		Amf3Array levels = (Amf3Array)Resolver.Resolve(response, new string[]{"levels"});
		int collectionNumber = levels.DenseArray.Count;
		Debug.Log("LEVELS UPDATE collectionNumber = " + collectionNumber);


		string pathToLevels = Application.persistentDataPath;
		pathToLevels = Path.Combine(pathToLevels, "levels.bin");

		LevelVO level_vo = null;
		Amf3Object currentObject = null;

		List<LevelVO> level_list = new List<LevelVO>();

		for (int i = 0; i < collectionNumber; i++) {
			currentObject = (Amf3Object)levels.DenseArray[i];
			level_vo = new LevelVO();
			level_vo.FillData (currentObject);
			level_list.Add(level_vo);
		}
		
		try {
			using (Stream stream = File.Open(pathToLevels, FileMode.Create)) {
				System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bin = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
				bin.Serialize(stream, level_list);
			}
			PlayerPrefs.SetInt("maxArea", level_list[level_list.Count - 1].area);
			PlayerPrefs.SetString("levels_version", AppConfig.Instance.LEVELS_VERSION);
		} catch (IOException e) {
			AppModel.Instance.SendStats_error("app_init", "Save levels error! [" + e.Message + "]");
		}
	}

	private void OnRemoteFail( System.Object data ){
		AppConfig.Instance.popupsController.ShowPanel ("connection_problem");
	}

}
