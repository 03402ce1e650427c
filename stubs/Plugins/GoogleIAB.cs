// Plain stand-in for the Google Play in-app billing plug-in (GoogleIAB). There is no store here: billing is supported,
// and the inventory holds no purchase, so the member stays unpaid. Only a test may put a purchase in (SetPurchaseForTest).
// Its events reach the app through the app's own listener on the "IAB" GameObject.
using System;
using System.Collections.Generic;
using System.Linq;

public static class GoogleIAB
{
	public static event Action billingSupportedEvent;
	public static event Action<string> billingNotSupportedEvent;
	/// <summary>The owned purchases of the asked products, each "purchase json|signature".</summary>
	public static event Action<string[]> queryInventorySucceededEvent;
	public static event Action<string> queryInventoryFailedEvent;

	static readonly Dictionary<string, string> purchases = new Dictionary<string, string>();
	static bool ready;

	public static void init(string publicKey)
	{
		ready = !string.IsNullOrEmpty(publicKey);
		if (ready) billingSupportedEvent?.Invoke();
		else billingNotSupportedEvent?.Invoke("no public key");
	}
	public static void enableLogging(bool on) { }
	public static void setAutoVerifySignatures(bool on) { }
	public static void queryInventory(string[] skus)
	{
		if (!ready) { queryInventoryFailedEvent?.Invoke("billing is not set up"); return; }
		queryInventorySucceededEvent?.Invoke(skus.Where(purchases.ContainsKey).Select(s => purchases[s]).ToArray());
	}

	/// <summary>For tests only: the store now holds a purchase of the product (signature unchecked here).</summary>
	public static void SetPurchaseForTest(string sku, string purchaseJson, string signature)
	{
		if (purchaseJson == null) purchases.Remove(sku); else purchases[sku] = purchaseJson + "|" + signature;
	}
}
