using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public class AppConfig : MonoBehaviour
{
	// the game's server: its base URL is a setting (GAME_SERVER_URL), the rest follows from it
	public static string SERVER_URL = Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? "http://localhost:8099";
	public string REST_API_BASE_URL = SERVER_URL + "/api";
	public string GATEWAY_URL = SERVER_URL + "/amf/gateway.php";
	public string RESOURCES_PART_URL = "/resources";
	public string STATS_URL = SERVER_URL + "/stats/";
	public string API_SECRET = "c4rd5h0w";

	// AMF services and their methods
	public string INIT_SERVICE = "InitService";
	public string GAME_METHOD = "game";
	public string LIVE_SERVICE = "LiveService";
	public string REMOVE_LIFE_METHOD = "removeLife";
	public string GET_LIVES_METHOD = "getLives";
	public string LEVEL_SERVICE = "LevelService";
	public string START_LEVEL_METHOD = "startLevel";
	public string USER_SERVICE = "UserService";
	public string SAVE_USER_DATA_METHOD = "saveUserData";
	public string STORE_SERVICE = "StoreService";
	public string CLAIM_AREA_METHOD = "claimArea";
	public string PAY_FOR_ITEMS_METHOD = "payForItems";
	public string PURCHASE_ITEMS_METHOD = "purchaseItems";
	public string REMOVE_ITEMS_METHOD = "removeItems";
	public string ADD_CASH_COINS_METHOD = "addCashCoins";
	public string GIFTS_SERVICE = "GiftsService";
	public string ACCEPT_GIFT_METHOD = "acceptGift";

	public string PRODUCT_ID = "com.solitaire.cash.";
	public string app_version = "_1_0";
	public string FACEBOOK_PAGE_ID;
	public string SUPPORT_EMAIL;
	public string LEVELS_VERSION;
	public string notification_title;
	public string notification_description;
	public static string livesXpromoUrl;

	// game rules (the game init sets most of them from the server's config)
	public int POINTS_UNIT;
	public double POINTS_COEFFICIENT;
	public double POINTS_STEP;
	public int STREAK_MULTIPLIER_BORDER = 2;
	public int JOKER_BONUS;
	public int LONGEST_STREAK_CARD_BONUS;
	public int PERFECT_GAME_BONUS;
	public int STREAK_BONUS_COUNT;
	public int STREAK_BONUS_COINS_QUANTITY;
	public int LIFE_REFILL_TIME;
	public int DAILY_BONUS;
	public int DAY_COINS_BONUS;
	public int DAY_CASH_BONUS;
	public int POWERUP_BONUS;
	public int CASH_VALUE;
	public int FRIEND_VALUE;
	public int LIKES_START;
	public int LIKES_STEP;
	public int PROMO_LEVELS_DELTA;
	public bool GIFT_LIFE_ALLOWED;
	public Dictionary<string, int> giftsCooldowns = new Dictionary<string, int>();
	public Dictionary<string, int> giftsMaxQnt = new Dictionary<string, int>();
	public List<TreasureVO> TREASURES = new List<TreasureVO>();
	public Dictionary<int, bool> INVITE_DISPLAY = new Dictionary<int, bool>();
	public Dictionary<int, int> TUTORIALS = new Dictionary<int, int>();
	public Dictionary<int, FriendHelperVO> FRIEND_HELPER = new Dictionary<int, FriendHelperVO>();
	public static int END_EXTRA_CARDS_VALUE;
	public static int END_EXTRA_TIME_VALUE;

	// items: the boosters (as the server names them)
	public const string BOOST_EXTRA_CARDS = "extra_cards";
	public const string BOOST_EXTRA_JOKER = "extra_joker";
	public const string BOOST_SAVE_CARD = "save_card";
	public const string BOOST_WILD_CARD = "wild_card";
	public const string BOOST_EXTRA_TIME = "extra_time";
	public const string BOOST_START_WITH_JOKER = "start_with_joker";
	public const string BOOST_UNLOCK_ALL_SLOTES = "unlock_all_slotes";
	public const string BOOST_ADD_JOKERS = "add_jokers";
	public const string BOOST_ADD_CARDS_AND_JOKERS = "add_cards_and_joker";
	public const string BOOST_WIZARD = "change_open_card";
	public const string BOOST_GOBLIN = "show_x_cards";
	public const string BOOST_DWARF = "strike_cards";
	public const string BOOST_ELF = "remove_selected_card";
	public const string BOOST_VERTICAL_EXPLOSIVES = "vertical_explosives";
	public const string BOOST_HORIZONTAL_EXPLOSIVES = "horizontal_explosives";
	public const string BOOST_UNDO = "undo";
	public const string BOOST_HIGHLIGHT_DECK = "highlight_deck";
	public const string BOOST_HIGHLIGHT_MATCHED = "highlight_matched";
	public const string BOOST_SEE_DECK_CARDS = "see_deck_cards";
	public const string BOOST_OPEN_BOOST_SLOT = "open_boost_slot";
	public const string BOOST_PERMANENT_WIZARD = "permanent_wizard";
	public const string BOOST_PERMANENT_DWARF = "permanent_dwarf";
	public const string BOOST_PERMANENT_ELF = "permanent_elf";
	public const string BOOST_PERMANENT_GOBLIN = "permanent_goblin";
	public const string BOOST_TAKE_AWAY_CARDS = "take_away_cards";
	public const string BOOST_ANTI_GOBLIN = "anti_goblin";
	public const string BOOST_DECK_JOKER = "deck_joker";
	public const string BOOST_CURE_ALL_COBEWEB = "cure_all_cobweb";
	public const string BOOST_CURE_ALL_FROZEN = "cure_all_frozen";
	public const string BOOST_CURE_ALL_INFECTED = "cure_all_infected";
	public const string BOOST_CURE_ALL_SAND = "cure_all_sand";
	public const string BOOST_CURE_ALL_WAX = "cure_all_wax";
	public const string BOOST_CURE_ALL_WOOD = "cure_all_wood";
	public const string END_BOOST_EXTRA_CARDS = "end_extra_cards";
	public const string END_BOOST_EXTRA_TIME = "end_extra_time";
	public const string UNDO_MOVE = "undo_move";
	public string BOOSTER_COINS = "coins_doubler";
	public string FRIEND_BOOST_EXTRA_CARDS = "friend_extra_cards";
	// the gifts (their labels, lowercase)
	public string GIFT_LIFE = "life";
	public string GIFT_ELF = "elf";
	public string GIFT_DWARF = "dwarf";
	public string GIFT_WIZARD = "wizard";

	public static List<string> PERMANENT_BOOSTERS = new List<string> { BOOST_UNDO, BOOST_HIGHLIGHT_DECK, BOOST_PERMANENT_WIZARD, BOOST_PERMANENT_DWARF, BOOST_HIGHLIGHT_MATCHED, BOOST_PERMANENT_ELF, BOOST_OPEN_BOOST_SLOT, BOOST_PERMANENT_GOBLIN, BOOST_SEE_DECK_CARDS };
	public static List<string> PUZZLE_PRE_LEVEL_BOOSTERS = new List<string> { BOOST_EXTRA_CARDS, BOOST_EXTRA_JOKER, BOOST_SAVE_CARD, BOOST_WILD_CARD, BOOST_EXTRA_TIME };
	public static List<string> BLITZ_PRE_LEVEL_BOOSTERS = new List<string> { BOOST_START_WITH_JOKER, BOOST_UNLOCK_ALL_SLOTES, BOOST_ADD_JOKERS, BOOST_ADD_CARDS_AND_JOKERS };
	public static List<string> PUZZLE_PERMANENT_BOOSTERS = new List<string> { BOOST_UNDO, BOOST_HIGHLIGHT_DECK, BOOST_HIGHLIGHT_MATCHED, BOOST_SEE_DECK_CARDS, BOOST_OPEN_BOOST_SLOT };
	public static List<string> BLITZ_PERMANENT_BOOSTERS = new List<string> { BOOST_UNDO, BOOST_HIGHLIGHT_DECK, BOOST_HIGHLIGHT_MATCHED };
	// one wild card a rank, A to K
	public static List<string> WILD_CARDS = new List<string> { "wild_a", "wild_2", "wild_3", "wild_4", "wild_5", "wild_6", "wild_7", "wild_8", "wild_9", "wild_10", "wild_j", "wild_q", "wild_k" };
	private static string[] CARD_VALUES = { "A", "2", "3", "4", "5", "6", "7", "8", "9", "10", "J", "Q", "K" };

	// the languages the settings offer: code, name
	public Dictionary<string, string> languages = new Dictionary<string, string> { { "en", "English" }, { "de", "Deutsch" }, { "fr", "Fran\u00e7ais" }, { "pt", "Portugu\u00eas" }, { "it", "Italiano" }, { "el", "\u0395\u03bb\u03bb\u03b7\u03bd\u03b9\u03ba\u03ac" }, { "es", "Espa\u00f1ol" }, { "tr", "T\u00fcrk\u00e7e" } };

	// screen and layout figures, computed at each scene's start (a scene that needs them anew sets screenHeight to 0)
	public float screenWidth;
	public float screenHeight;
	public float pixelSize = 1f;
	public float dialogsMulty = 1f;
	public float multy = 1f;
	public float dialogsResolution = 640f;
	public string resolution_suffix = string.Empty;
	public float card_width = 74f;
	public float card_height = 100f;
	public float ROW_DISTANCE = 30f;
	public float MAX_CARDS_PER_ROW = 10f;
	public float TABLE_HEIGHT = 160f;
	// a blitz column is up to this share longer or shorter than the average (kept small enough that the other
	// columns of the levels never leave the last one empty or overrun the level's cards)
	public float BLITZ_LINES_FACTOR = 0.25f;
	public float fb_to_mobile_pixel_factor = 1f;
	public float Start_single_card_animation_duration = 0.3f;
	public float Start_table_animation_duration = 1.5f;

	// state kept across scenes
	public bool fontsAreReady;
	public bool mapFirstLoad;
	public bool timeConsoleEnabled;
	public float stoppedMusic;

	// the sounds, and what the scenes set
	public AudioClip[] clips = new AudioClip[0];
	public Login loginManager;
	public PopUpsControllerBase popupsController;
	public GiftsButtonManager giftsButton;

	private static AppConfig _instance;

	public static AppConfig Instance{
		get{
			if (_instance == null)
			{
				GameObject appConfigGameObject = new GameObject("AppConfig");
				DontDestroyOnLoad(appConfigGameObject);
				_instance = appConfigGameObject.AddComponent<AppConfig>();
			}

			return _instance;
		}
	}

	void Awake()
	{
		ComputeScreen();
	}

	void Update()
	{
		if (screenHeight == 0)
			ComputeScreen();
	}

	// the screen in pixels; UI units are pixels times pixelSize (half on big screens); dialogs scale to a 640 high design
	private void ComputeScreen()
	{
		screenWidth = Screen.width;
		screenHeight = Screen.height;
		pixelSize = Screen.height >= 1080 ? 0.5f : 1f;
		resolution_suffix = pixelSize == 0.5f ? "@2x" : string.Empty;
		multy = screenHeight * pixelSize;
		dialogsMulty = multy / dialogsResolution;
	}

	// -------------------------------------------------------------------------
	public AudioClip GetClipByName(string clip_name)
	{
		foreach (AudioClip clip in clips)
			if (clip.name == clip_name)
				return clip;
		Debug.LogWarning("[AppConfig] no sound " + clip_name);
		return null;
	}

	// the face of the i-th wild card
	public string CardValue(int i)
	{
		return CARD_VALUES[i];
	}

	// the debug console on "UI Root (2D)" is on when the player switched it on (ConsoleSwitcher)
	public void Console()
	{
		if (PlayerPrefs.GetInt("console") == 1)
			timeConsoleEnabled = true;
		GameObject ui_root = GameObject.Find("UI Root (2D)");
		if (ui_root != null && ui_root.GetComponent<global::Console>() != null)
			ui_root.GetComponent<global::Console>().enabled = PlayerPrefs.GetInt("console") == 1;
	}

	public void ShowTimeLog()
	{
		if (timeConsoleEnabled)
			global::Console.Write("time " + Time.realtimeSinceStartup.ToString("0.00"));
	}

	// this game schedules no local notifications on this player: there is nothing to cancel but to say so
	public void UnSetNotifications()
	{
		Debug.Log("[AppConfig] local notifications cancelled");
	}

	// -------------------------------------------------------------------------
	// the requests' signature: lowercase hex md5 of the text
	public string Md5Sum(string text)
	{
		byte[] hash = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(text));
		StringBuilder sb = new StringBuilder();
		foreach (byte b in hash)
			sb.Append(b.ToString("x2"));
		return sb.ToString();
	}
}
