// Stand-in for Prime31's Google billing plugin (Android in-app billing): it answers unpaid.
// The store has every product asked for (price by its place in the query: "$0.99", "$1.99", ...) and the player owns
// nothing; a purchase fails as cancelled by the user (response 1). A product already owned can't be bought again (response 7).
// Test hook, for tests only: GoogleIAB.PayNextPurchase() makes the next purchase succeed; nothing else makes the
// stand-in pay (GoogleIAB.Reset() takes that back). What was paid is owned (and listed by queryInventory) until it is consumed.
// The events are raised during the call that causes them (the game subscribes before it calls); a handler's exception
// is logged, as Unity logs the plugin's messages, and doesn't reach the caller.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using UnityEngine;

public static class GoogleIAB
{
	static bool payNext;
	static int orders;
	static readonly List<GooglePurchase> owned = new List<GooglePurchase>();

	// For tests only: the next purchaseProduct of a product not owned is paid.
	public static void PayNextPurchase() { payNext = true; }

	// For tests only: nothing to be paid and nothing owned, as on a new device.
	public static void Reset() { payNext = false; owned.Clear(); }

	public static void init(string publicKey) { GoogleIABManager.Raise(GoogleIABManager.billingSupported); }

	public static void queryInventory(string[] skus)
	{
		List<GoogleSkuInfo> products = new List<GoogleSkuInfo>();
		for (int i = 0; skus != null && i < skus.Length; i++)
			products.Add(new GoogleSkuInfo { productId = skus[i], price = "$" + i.ToString(CultureInfo.InvariantCulture) + ".99" });
		List<GooglePurchase> purchases = new List<GooglePurchase>(owned);
		GoogleIABManager.Raise(() => GoogleIABManager.queryInventorySucceeded(purchases, products));
	}

	public static void purchaseProduct(string sku)
	{
		if (owned.Exists(p => p.productId == sku))
		{
			Debug.Log("[GoogleIAB] purchase of " + sku + " refused: already owned");
			GoogleIABManager.Raise(() => GoogleIABManager.purchaseFailed("Item already owned (response: 7)", 7));
			return;
		}
		if (!payNext)
		{
			Debug.Log("[GoogleIAB] purchase of " + sku + " not paid");
			GoogleIABManager.Raise(() => GoogleIABManager.purchaseFailed("User canceled (response: 1)", 1));
			return;
		}
		payNext = false;
		string orderId = "GPA.0000-0000-0000-" + (++orders).ToString("D5");
		Dictionary<string, object> json = new Dictionary<string, object>
		{
			{ "orderId", orderId }, { "productId", sku }, { "purchaseState", 0 }, { "purchaseToken", "token." + orderId }
		};
		GooglePurchase purchase = new GooglePurchase { orderId = orderId, productId = sku, originalJson = JsonSerializer.Serialize(json) };
		// Not Google's RSA signature (nobody holds that key here): a digest of originalJson, so it is tied to it.
		purchase.signature = Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(purchase.originalJson)));
		owned.Add(purchase);
		Debug.Log("[GoogleIAB] purchase of " + sku + " paid: order " + orderId);
		GoogleIABManager.Raise(() => GoogleIABManager.purchaseSucceeded(purchase));
	}

	public static void consumeProduct(string sku)
	{
		if (owned.RemoveAll(p => p.productId == sku) > 0)
			Debug.Log("[GoogleIAB] consumed " + sku);
	}

	public static void consumeProducts(string[] skus)
	{
		foreach (string sku in skus ?? new string[0])
			consumeProduct(sku);
	}
}

public static class GoogleIABManager
{
#pragma warning disable 67
	public static event Action billingSupportedEvent;
	public static event Action<string> billingNotSupportedEvent;
	public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static event Action<string> queryInventoryFailedEvent;
	public static event Action<GooglePurchase> purchaseSucceededEvent;
	public static event Action<string, int> purchaseFailedEvent;
#pragma warning restore 67

	internal static void billingSupported() { if (billingSupportedEvent != null) billingSupportedEvent(); }
	internal static void queryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> products)
	{
		if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(purchases, products);
	}
	internal static void purchaseSucceeded(GooglePurchase purchase) { if (purchaseSucceededEvent != null) purchaseSucceededEvent(purchase); }
	internal static void purchaseFailed(string error, int response) { if (purchaseFailedEvent != null) purchaseFailedEvent(error, response); }

	internal static void Raise(Action raise)
	{
		try { raise(); }
		catch (Exception e) { Debug.LogException(e); }
	}
}

public class GooglePurchase
{
	public string orderId { get; internal set; }
	public string productId { get; internal set; }
	public string originalJson { get; internal set; }
	public string signature { get; internal set; }
}

public class GoogleSkuInfo
{
	public string productId { get; internal set; }
	public string price { get; internal set; }
}
