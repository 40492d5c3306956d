/*
 * Lazily created singleton that survives scene loads and holds shared app data: levels, areas,
 * packages, items, store purchases and prices. It also runs three background jobs. For background
 * images, GetBackgroundIfNeeded or GetLevelBackgroundIfNeeded finds the first missing file under
 * persistentDataPath and starts its download; SaveBytes then writes the file. For map backgrounds,
 * once the player's max_level is above 20, SaveBytes calls back in to fetch the next file. Each
 * statistics call posts a form to the stats server as a fire-and-forget coroutine. InitPricing
 * subscribes to the billing plugin's events, queries prices for every package and retries failures
 * up to 30 times.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using System.Collections;

public class AppModel : MonoBehaviour
{
	public delegate void WorldUpdate(GameEventArgs gea);
	/// <summary>
	/// Raised by Updated with whatever GameEventArgs the caller passes, possibly null.
	/// </summary>
	public event WorldUpdate DataUpdate;

	/// <summary>
	/// Raised after every saved background file, and also when GetBackgroundIfNeeded finds every
	/// map background already present.
	/// </summary>
	public event EventHandler backgroundUpdate;

	public bool try_again = false;
	public bool is_bonus  = false;
	public int consecutive_days = 0;
	public string user_type = "guest";

	public List<LevelVO> levels_library = new List<LevelVO>();
	public List<AreaVO> areas_library = new List<AreaVO>();
	public List<PackageVO> packages = new List<PackageVO>();
	public List<GooglePurchase> google_purchases = new List<GooglePurchase>();
	public List<GoogleSkuInfo> google_sku_info = new List<GoogleSkuInfo>();
	public Dictionary<string, ItemVO> items_library = new Dictionary<string, ItemVO>();
	[HideInInspector]
	private List<string> _skus = new List<string>();
	
	private static AppModel _instance;
	private bool _sound = true;
	private bool _music = true;
	private string deviceName = "";
	/// <summary>
	/// downloadSourceType and downloadSourceName are shared by the download methods, SaveBytes and
	/// SaveBackgroundPicture, which build the save path from them. Every fetch overwrites them.
	/// </summary>
	private string downloadSourceType = "";
	private string downloadSourceName = "";

	/// <summary>
	/// Counts billing retries across both failure handlers and is never reset in this class, so one
	/// instance retries at most 30 times in total.
	/// </summary>
	private int _query_inventory_tries = 0;

	/// <summary>
	/// Highest map background index; GetBackgroundIfNeeded checks indices 3 through this value.
	/// </summary>
	private int mapBackgroundCount = 11;

	// -------------------------------------------------------------------------
	// -------------------------------------------------------------------------
	public static AppModel Instance{
		get{
			// Unity's null check is also true for a destroyed component. A new AppModel
			// GameObject, kept across scene loads, is therefore made on first access or after the
			// old one is destroyed.
			if (_instance == null) {
				GameObject appModelGameObject = new GameObject("AppModel");
				DontDestroyOnLoad(appModelGameObject);
				_instance = appModelGameObject.AddComponent<AppModel>();
			}
			
			return _instance;
		}
	}
	
	// -------------------------------------------------------------------------
	// metodo que chequea que exista los fondos de pantallas q bajamos
	// -------------------------------------------------------------------------
	public void CheckBackground()
	{
		StartCoroutine(InitBackgroundsDownloader());
	}

	/// <summary>
	/// Maps a store product id to the server id of the first package with that id, e.g. "3" with a
	/// package {id 3, server_id 105} gives "105". The id must parse as an int or int.Parse throws;
	/// with no match it reports an error to the stats server and returns "0".
	/// </summary>
	public string ProductStoreIdToServerId(string product_id)
	{
		int checkPID = int.Parse(product_id);
		
		for(int i = 0; i < packages.Count; i++)
		{
			if(packages[i].id == checkPID)
			{
				return packages[i].server_id.ToString();
			}
		}
		
		Instance.SendStats_error("ProductStoreIdToServerId", "Cannot find [product store id] in packages by product_id [" + product_id + "]");
		return "0";
	}

	private IEnumerator InitBackgroundsDownloader()
	{
		// Polls once per frame until AppConfig reports a nonzero screen height and ready fonts,
		// then runs the map background check once.
		while(AppConfig.Instance.screenHeight == 0 || AppConfig.Instance.fontsAreReady == false)
		{
			yield return new WaitForEndOfFrame();
		}

		GetBackgroundIfNeeded();
		yield break;
	}

	// -------------------------------------------------------------------------
	public void GetBackgroundIfNeeded()
	{
		// This local shadows the deviceName field; the real device name picks both the remote
		// folder and the local folder.
		string deviceName = retinaProAtlasController.realDeviceName;
		downloadSourceType = "MapBackgrounds_03_2015";


		// Remote base is the gateway URL with /gateway.php replaced by the resources part,
		// followed by the source type and the URL-escaped device name.
		string backgroundsPath = AppConfig.Instance.GATEWAY_URL.Replace("/gateway.php", AppConfig.Instance.RESOURCES_PART_URL) + "/" + downloadSourceType + "/" + WWW.EscapeURL(deviceName) + "/";
		
		// Indices 3 to 11 give map03.jpg through map11.jpg, except index 7, which uses its own
		// file name.
		for(int i = 3; i <= mapBackgroundCount; i++)
		{
			if(i == 7)
			{
				downloadSourceName = "map07_.jpg";
			}
			else if(i < 10)
			{
				downloadSourceName = "map0" + i + ".jpg";
			}
			else
			{
				downloadSourceName = "map" + i + ".jpg";
			}

			// Local path is persistentDataPath/type/device/name, the same layout SaveBytes writes
			// to, so a saved file is found on the next pass.
			string storePath = Path.Combine(Application.persistentDataPath, downloadSourceType);
			storePath = Path.Combine(storePath, deviceName);
			storePath = Path.Combine(storePath, downloadSourceName);

			// Only the first missing file is requested and the method returns. The ready flag
			// stays cleared until a later pass finds every file, and the following files come only
			// when SaveBytes calls this method again.
			if(!File.Exists(storePath))
			{
				PlayerPrefs.SetInt("map_backgrounds_ready_12_2015", 0);

				string bg = backgroundsPath + downloadSourceName;

				try
				{
					Debug.LogWarning("[AppModel] [GetBackgroundIfNeeded] load: " + bg);
					// SaveBytesAs binds this type and name to the callback, so the file is saved
					// here even if the shared fields change before the download ends.
					WWWSingleton.Instance.RunRequestGetBytes(bg, SaveBytesAs(downloadSourceType, downloadSourceName));
				}
				catch(Exception ex)
				{
					Debug.LogWarning("[AppModel] [GetBackgroundIfNeeded] Error. Image [" + bg + "] not downloaded. Error message: " + ex.Message);
				}

				return;
			}
		}

		// Reached only when every index has a local file: sets the ready flag and notifies
		// listeners.
		PlayerPrefs.SetInt("map_backgrounds_ready_12_2015", 1);

		if(backgroundUpdate != null)
		{
			backgroundUpdate.Invoke();
		}

	}

	// -------------------------------------------------------------------------
	public void GetLevelBackgroundIfNeeded(int levelId = 0, int zoneId = 0)
	{
		string deviceName = retinaProAtlasController.realDeviceName;
		downloadSourceType = "LevelsBackgrounds";
		string backgroundsPath = AppConfig.Instance.GATEWAY_URL.Replace("/gateway.php", AppConfig.Instance.RESOURCES_PART_URL) + "/" + downloadSourceType + "/" + WWW.EscapeURL(deviceName) + "/";

		// levelId is shifted by one, and only a result divisible by 11 names a zone, computed as
		// levelId/11 + 1. For example, 10 becomes 11 and gives zone 2, 21 becomes 22 and gives
		// zone 3, and 5 becomes 6 and leaves zone 0.
		int zoneToGet = 0;

			if(levelId > 0)
			{
				levelId ++;
				if(levelId % 11 == 0)
				{
					zoneToGet = levelId / 11;
					zoneToGet ++;
				}

				// Zone 0 or 1 means no zone background applies, so the map background check runs
				// instead.
				if(zoneToGet < 2)
				{
					GetBackgroundIfNeeded();
					return;
				}
			}
			else if(zoneId > 0)
			{
				// A positive zoneId is used as given, without the fallback check.
				zoneToGet = zoneId;
			}
			else
			{
				// With neither id given, fetches the first missing zone-N.jpg for N from 2 to 20.
				// SaveBytes does not chain level backgrounds, so each call adds at most one file.
				for(int i = 2; i <= 20; i++)
				{
					downloadSourceName = "zone-" + i + ".jpg";

					string storePath = Path.Combine(Application.persistentDataPath, downloadSourceType);
					storePath = Path.Combine(storePath, deviceName);
					storePath = Path.Combine(storePath, downloadSourceName);

					if(!File.Exists(storePath))
					{
						string bg = backgroundsPath + downloadSourceName;

						try
						{
							WWWSingleton.Instance.RunRequestGetBytes(bg, SaveBytesAs(downloadSourceType, downloadSourceName));
						}
						catch(Exception ex)
						{
							Debug.LogWarning("[AppModel] [GetLevelBackgroundIfNeeded] Error. Image [" + bg + "] not downloaded. Error message: " + ex.Message);
						}

						return;
					}
				}

				// All zones 2 to 20 are present; the level flag is set, but backgroundUpdate is
				// not raised here.
				PlayerPrefs.SetInt("level_backfrounds_ready", 1);
				return;
			}

		downloadSourceName = "zone-" + zoneToGet + ".jpg";
		
		string storePath2 = Path.Combine(Application.persistentDataPath, downloadSourceType);
		storePath2 = Path.Combine(storePath2, deviceName);
		storePath2 = Path.Combine(storePath2, downloadSourceName);
		
		// Downloads only when the zone file is absent; an existing file leaves everything
		// unchanged and raises no event.
		if(!File.Exists(storePath2))
		{
			string zbg = backgroundsPath + downloadSourceName;

			try
			{
				WWWSingleton.Instance.RunRequestGetBytes(zbg, SaveBytesAs(downloadSourceType, downloadSourceName));
			}
			catch(Exception ex)
			{
				Debug.LogWarning("[AppModel] [GetLevelBackgroundIfNeeded] Error. Image [" + zbg + "] not downloaded. Error message: " + ex.Message);
			}

			return;
		}
	}

	// -------------------------------------------------------------------------
	// the bytes of a download saved under the folder and name it was asked for, whatever was asked for since
	// -------------------------------------------------------------------------
	private EventHandlerWWWBytes SaveBytesAs(string sourceType, string sourceName)
	{
		return delegate(byte[] bytes)
		{
			// The closure keeps its own type and name and restores the shared fields first,
			// because SaveBytes reads the fields, not its arguments.
			downloadSourceType = sourceType;
			downloadSourceName = sourceName;
			SaveBytes(bytes);
		};
	}

	// -------------------------------------------------------------------------
	// metodo que ejecuto cuando cargo la imagen desde la nube
	// -------------------------------------------------------------------------
	public void SaveBytes(byte[] bytes)
	{
		string deviceName = retinaProAtlasController.realDeviceName;
		
		// Creates the type folder and then the device folder when they are absent;
		// File.WriteAllBytes replaces any existing file.
		string storePath = Path.Combine(Application.persistentDataPath, downloadSourceType);

		if(!Directory.Exists(storePath))
		{
			Directory.CreateDirectory(storePath);
		}

		storePath = Path.Combine(storePath, deviceName);

		if(!Directory.Exists(storePath))
		{
			Directory.CreateDirectory(storePath);
		}
		
		storePath = Path.Combine(storePath, downloadSourceName);
		
		File.WriteAllBytes(storePath, bytes);

		// For map backgrounds with the player's max_level above 20, each save starts the check for
		// the next missing map file, so the whole set downloads one file after another. At 20 or
		// below, each check fetches only one file.
		if(downloadSourceType == "MapBackgrounds_03_2015" && PlayerModel.Instance.player.max_level > 20)
		{
			GetBackgroundIfNeeded();
		}
		
		// Listeners are notified after every save, including each step of the chain.
		if(backgroundUpdate != null)
		{
			backgroundUpdate.Invoke();
		}
	}
	
	// -------------------------------------------------------------------------
	// metodo que ejecuto despues de cargar la imagen y la penso en memoria
	// -------------------------------------------------------------------------
	public void SaveBackgroundPicture(Texture2D texture)
	{
		string deviceName = retinaProAtlasController.realDeviceName;
		
		// Writes the texture PNG-encoded to the path built from the current shared type and name,
		// so these must already name the intended file when this runs; otherwise it follows the
		// same steps as SaveBytes.
		string storePath = Path.Combine(Application.persistentDataPath, downloadSourceType);
		
		if(!Directory.Exists(storePath))
		{
			Directory.CreateDirectory(storePath);
		}
		
		storePath = Path.Combine(storePath, deviceName);
		
		if(!Directory.Exists(storePath))
		{
			Directory.CreateDirectory(storePath);
		}
		
		storePath = Path.Combine(storePath, downloadSourceName);

		File.WriteAllBytes(storePath, texture.EncodeToPNG());

		if(downloadSourceType == "MapBackgrounds_03_2015" && PlayerModel.Instance.player.max_level > 20)
		{
			GetBackgroundIfNeeded();
		}


		if(backgroundUpdate != null)
		{
			backgroundUpdate.Invoke();
		}
		
	}

	public void Updated(GameEventArgs gea = null)
	{
		// Passes gea, null by default, to every DataUpdate subscriber; nothing happens when there
		// are none.
		if(DataUpdate != null)
			DataUpdate(gea);
	}
	
	public bool Sound
	{
		get{
			return _sound;
		}
		// Persists "on" or "off" under a key that includes the app version, so each version keeps
		// its own setting. The getter only returns the in-memory value, which starts true.
		set{
			_sound = value;
			if(_sound)
			{
				PlayerPrefs.SetString("s_t_sound" + AppConfig.Instance.app_version, "on");
			}
			else
			{
				PlayerPrefs.SetString("s_t_sound" + AppConfig.Instance.app_version, "off");
			}
		}
	}
		
	public bool Music
	{
		get
		{
			return _music;
		}
		// Same storage rule as Sound, with its own key.
		set
		{
			_music = value;
			if(_music)
			{
				PlayerPrefs.SetString("s_t_music" + AppConfig.Instance.app_version, "on");
			}
			else
			{
				PlayerPrefs.SetString("s_t_music" + AppConfig.Instance.app_version, "off");
			}
		}
	}
	
	// -------------------------------------------------------------------------
	//
	// ESTADISTICAS
	//
	// -------------------------------------------------------------------------

	public void SendStats_post_helper(string helper_id, int level_id)
	{
		// Each stats method packs its fields into a form and posts it under its own method name
		// through SendStats.
		WWWForm sendData = new WWWForm();
		// A helper id of "undo" is sent as "undo_it".
		if(helper_id == "undo")
		{
			helper_id = "undo_it";
		}
		sendData.AddField("helper_id", helper_id);
		sendData.AddField("level_id", level_id);
		StartCoroutine(SendStats("post_helper", sendData));
	}

	public void SendStats_post_helper_pre(string helper_id, int level_id)
	{
		WWWForm sendData = new WWWForm();
		if(helper_id == "undo")
		{
			helper_id = "undo_it";
		}
		sendData.AddField("helper_id", helper_id);
		sendData.AddField("level_id", level_id);
		StartCoroutine(SendStats("post_helper_pre", sendData));
	}

	public void SendStats_post_helper_perm(string helper_id)
	{
		WWWForm sendData = new WWWForm();
		if(helper_id == "undo")
		{
			helper_id = "undo_it";
		}
		sendData.AddField("helper_id", helper_id);
		StartCoroutine(SendStats("post_helper_perm", sendData));
	}
	
	public void SendStats_post_level_fail(string fail_id, int level_id)
	{
		WWWForm sendData = new WWWForm();
		sendData.AddField("fail_id", fail_id);
		sendData.AddField("level_id", level_id);
		StartCoroutine(SendStats("post_level_fail", sendData));
	}
	
	public void SendStats_post_buy_bubbles(string buy_id, int level_id)
	{
		WWWForm sendData = new WWWForm();
		sendData.AddField("buy_id", buy_id);
		sendData.AddField("level_id", level_id);
		StartCoroutine(SendStats("post_buy_bubbles", sendData));
	}
	
	public void SendStats_post_stars_num(string stars_ach, int level_id)
	{
		WWWForm sendData = new WWWForm();
		sendData.AddField("stars_ach", stars_ach);
		sendData.AddField("level_id", level_id);
		StartCoroutine(SendStats("post_stars_num", sendData));
	}
	
	public void SendStats_post_bubble_delta(int num_bubbles, int is_buyer, int level_id, string stars_ach)
	{
		WWWForm sendData = new WWWForm();
		sendData.AddField("num_bubbles", num_bubbles);
		sendData.AddField("is_buyer", is_buyer);
		sendData.AddField("level_id", level_id);
		sendData.AddField("stars_ach", stars_ach);
		StartCoroutine(SendStats("post_bubble_delta", sendData));
	}
	
	public void SendStats_post_cages_fail(int num_cages, int level_id)
	{
		WWWForm sendData = new WWWForm();
		sendData.AddField("num_cages", num_cages);
		sendData.AddField("level_id", level_id);
		StartCoroutine(SendStats("post_cages_fail", sendData));
	}
	
	public void SendStats_post_level_attempts(int level_id)
	{
		WWWForm sendData = new WWWForm();
		sendData.AddField("level_id", level_id);
		StartCoroutine(SendStats("post_level_attempts", sendData));
	}
	
	public void SendStats_error(string error_id, string error_message)
	{
		WWWForm sendData = new WWWForm();
		string uid = string.Empty;
		// The uid is the player's user_id when user_type is "fb", and "guest_" plus mobi_id
		// otherwise. The error is also logged locally before posting.
		if(Instance.user_type == "fb")
		{
			uid = PlayerModel.Instance.player.user_id;
		}
		else
		{
			uid = "guest_" + PlayerModel.Instance.mobi_id;
		}
		sendData.AddField("uid", uid);
		sendData.AddField("error_id", error_id);
		sendData.AddField("text", error_message);
		Debug.LogError("Error [" + error_id + "] " + error_message);
		StartCoroutine(SendStats("log_error_msg", sendData));
	}
	
	private IEnumerator SendStats(string method, WWWForm sendData)
	{
		// Posts to STATS_URL plus the method name, waits for the request to finish, ignores the
		// response and disposes it. It runs as a coroutine on this component, so it stops if the
		// GameObject is destroyed.
		string targetURL = AppConfig.Instance.STATS_URL + method;
		WWW www = new WWW(targetURL, sendData);
		yield return www;
		www.Dispose();
	}

	// -------------------------------------------------------------------------
	// metodo que inicia los precios de los productos desde la plataforma
	// -------------------------------------------------------------------------
	public void InitPricing()
	{
		// Runs only while no SKU info is stored; after a successful query that returned products,
		// later calls only log.
		if(Instance.google_sku_info == null || Instance.google_sku_info.Count < 1)
		{
			// Handlers are attached before init so that the billing result events reach them.
			GoogleIABManager.billingSupportedEvent += OnBillingSupported;
			GoogleIABManager.billingNotSupportedEvent += OnBillingNotSupported;
			GoogleIABManager.queryInventorySucceededEvent += OnQueryInventorySucceeded;
			GoogleIABManager.queryInventoryFailedEvent += OnQueryInventoryFailed;
			
			InitPricingAndroid();
		}
		else
		{
			Debug.LogWarning("ApplicationInitCommand - InitPricing ALREADY INITED");
		}
	}
	
	// -------------------------------------------------------------------------
	private void  InitPricingAndroid ()
	{
		// Starts billing setup; the result comes back through billingSupportedEvent or
		// billingNotSupportedEvent.
		GoogleIAB.init("YOUR_GOOGLE_PLAY_PUBLIC_KEY");
	}

	// -------------------------------------------------------------------------
	void OnBillingSupported ()
	{
		Debug.Log ("ApplicationInitCommand - OnBillingSupported");

		// Builds one SKU per package as PRODUCT_ID followed by the package id, then queries their
		// inventory and prices.
		string[] skus = new string[Instance.packages.Count];
		for(int i = 0; i < Instance.packages.Count; i++)
		{
			skus[i] = AppConfig.Instance.PRODUCT_ID + Instance.packages[i].id;
			Debug.Log ("OnBillingSupported - skus[ " + i + " ] = " + skus[i]);
		}

		Debug.Log ("OnBillingSupported - skus.Length = " + skus.Length);
		
		GoogleIAB.queryInventory (skus);
	}
	
	// -------------------------------------------------------------------------
	void OnQueryInventorySucceeded (List<GooglePurchase> purchases, List<GoogleSkuInfo> products)
	{
		Debug.Log ("ApplicationInitCommand - OnQueryInventorySucceeded purchase: " + purchases.Count + "; products: " + products.Count);

		// Success detaches all four handlers, so later billing events no longer reach this object.
		GoogleIABManager.billingSupportedEvent -= OnBillingSupported;
		GoogleIABManager.billingNotSupportedEvent -= OnBillingNotSupported;
		GoogleIABManager.queryInventorySucceededEvent -= OnQueryInventorySucceeded;
		GoogleIABManager.queryInventoryFailedEvent -= OnQueryInventoryFailed;

		Instance.google_purchases = purchases;
		Instance.google_sku_info = products;

		// Every purchase the query returned is passed to consumeProducts.
		string[] consumePurchases = new string[purchases.Count];
		for( int i = 0; i < purchases.Count; i++ )
		{
			consumePurchases[i] = purchases[i].productId;
		}
		GoogleIAB.consumeProducts(consumePurchases);

		for( int i = 0; i < products.Count; i ++ )
		{
			Debug.Log ("ApplicationInitCommand - OnQueryInventorySucceeded " + products[i].productId + " | " + products[i].price);
		}
	}
	
	// -------------------------------------------------------------------------
	void OnBillingNotSupported (string error)
	{
		Debug.Log ("ApplicationInitCommand - OnBillingNotSupported: " + error);
		
		// Not-supported and query-failed share one counter. Each failure retries init at once
		// until 30 retries in total, then detaches the handlers and stops.
		if(_query_inventory_tries < 30)
		{
			_query_inventory_tries ++;

			InitPricingAndroid();
		}
		else
		{
			GoogleIABManager.billingSupportedEvent -= OnBillingSupported;
			GoogleIABManager.billingNotSupportedEvent -= OnBillingNotSupported;
			GoogleIABManager.queryInventorySucceededEvent -= OnQueryInventorySucceeded;
			GoogleIABManager.queryInventoryFailedEvent -= OnQueryInventoryFailed;
		}
	}
	
	// -------------------------------------------------------------------------
	void OnQueryInventoryFailed (string error)
	{
		Debug.Log ("ApplicationInitCommand - OnQueryInventoryFailed: " + error);

		// The connection problem panel is shown on every failed query, including those that are
		// retried.
		AppConfig.Instance.popupsController.ShowPanel("connection_problem");

		if(_query_inventory_tries < 30)
		{
			_query_inventory_tries ++;

			InitPricingAndroid();
		}
		else
		{
			GoogleIABManager.billingSupportedEvent -= OnBillingSupported;
			GoogleIABManager.billingNotSupportedEvent -= OnBillingNotSupported;
			GoogleIABManager.queryInventorySucceededEvent -= OnQueryInventorySucceeded;
			GoogleIABManager.queryInventoryFailedEvent -= OnQueryInventoryFailed;
		}
	}
	
	// -------------------------------------------------------------------------
	void OnConsumePurchaseSucceeded (GooglePurchase purchase)
	{
	}

	// -------------------------------------------------------------------------
	void OnConsumePurchaseFailed (string error)
	{
	}

	// -------------------------------------------------------------------------
	private void OnDisable()
	{
		// Drops all DataUpdate subscribers when the component is disabled.
		if(DataUpdate != null)
		{
			DataUpdate = null;
		}
	}
}
