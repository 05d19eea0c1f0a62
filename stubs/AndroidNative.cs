// Stand-in for Android Native's billing (AndroidInAppPurchaseManager, with UnionAssets.FLE's CEvent)
// and its AndroidMessage dialog, a billing service and a device that can't be had here. Billing
// connects and the product details come back, but the store is unpaid: nothing is owned and a
// purchase fails, unless a test sets Pays or adds to Owned.
using System;
using System.Collections.Generic;
using UnionAssets.FLE;
using UnityEngine;

namespace UnionAssets.FLE
{
    public class CEvent
    {
        public CEvent(string name, object data) { this.name = name; this.data = data; }
        public string name { get; private set; }
        public object data { get; private set; }
    }
}

public class GooglePurchaseTemplate
{
    public string SKU;
}

public class GoogleProductTemplate
{
    public string SKU;
    public string title;
    public string price;
    public string description;
    public string priceAmountMicros;
    public string priceCurrencyCode;
}

public class BillingResult
{
    public bool isSuccess;
    public GooglePurchaseTemplate purchase;
}

public class AndroidInventory
{
    internal readonly Dictionary<string, GoogleProductTemplate> mProducts = new Dictionary<string, GoogleProductTemplate>();

    /// <summary>
    /// Reads the static Owned list, unlike Android Native, which takes ownership from the inventory
    /// Google Play returns.
    /// </summary>
    public bool IsProductPurchased(string SKU) { return AndroidInAppPurchaseManager.Owned.Contains(SKU); }

    public GoogleProductTemplate GetProductDetails(string SKU)
    {
        GoogleProductTemplate product;
        return mProducts.TryGetValue(SKU, out product) ? product : null;
    }
}

public class AndroidInAppPurchaseManager
{
    static AndroidInAppPurchaseManager sInstance;
    /// <summary>The skus the player owns (not yet consumed).</summary>
    public static readonly List<string> Owned = new List<string>();
    /// <summary>Only a test sets it: then a purchase is paid.</summary>
    public static bool Pays;

    readonly List<string> mSkus = new List<string>();
    readonly Dictionary<string, List<Action<CEvent>>> mListeners = new Dictionary<string, List<Action<CEvent>>>();
    readonly AndroidInventory mInventory = new AndroidInventory();

    public static AndroidInAppPurchaseManager instance { get { return sInstance ?? (sInstance = new AndroidInAppPurchaseManager()); } }
    public bool IsConnectd { get; private set; }
    public AndroidInventory inventory { get { return mInventory; } }

    public void addProduct(string SKU) { mSkus.Add(SKU); }

    /// <summary>
    /// The key is ignored and Google Play is never contacted: a queued step just marks billing
    /// connected and reports success.
    /// </summary>
    public void loadStore(string base64EncodedPublicKey)
    {
        Engine.Enqueue(() =>
        {
            IsConnectd = true;
            Dispatch("on_billing_setup_finished", true, null);
        });
    }

    public void retrieveProducDetails()
    {
        Engine.Enqueue(() =>
        {
            foreach (string sku in mSkus)
            {
                // Details are built from the SKU with a zero price, not fetched from Google Play.
                mInventory.mProducts[sku] = new GoogleProductTemplate { SKU = sku, title = sku, description = sku, price = "0", priceAmountMicros = "0", priceCurrencyCode = "" };
            }
            Dispatch("on_retrieve_produc_finished", true, null);
        });
    }

    /// <summary>
    /// No Google Play purchase dialog opens, unlike Android Native; success depends only on Pays,
    /// read at the time of the call.
    /// </summary>
    public void purchase(string SKU)
    {
        bool paid = Pays;
        if (paid)
        {
            Owned.Add(SKU);
        }
        Engine.Enqueue(() => Dispatch("on_product_purchased", paid, SKU));
    }

    public void consume(string SKU)
    {
        bool consumed = Owned.Remove(SKU);
        Engine.Enqueue(() => Dispatch("on_product_consumed", consumed, SKU));
    }

    public void addEventListener(string eventName, Action<CEvent> handler)
    {
        if (!mListeners.ContainsKey(eventName))
        {
            mListeners[eventName] = new List<Action<CEvent>>();
        }
        mListeners[eventName].Add(handler);
    }

    public void removeEventListener(string eventName, Action<CEvent> handler)
    {
        if (mListeners.ContainsKey(eventName))
        {
            mListeners[eventName].Remove(handler);
        }
    }

    void Dispatch(string eventName, bool success, string SKU)
    {
        BillingResult result = new BillingResult { isSuccess = success, purchase = SKU == null ? null : new GooglePurchaseTemplate { SKU = SKU } };
        if (mListeners.ContainsKey(eventName))
        {
            foreach (Action<CEvent> handler in mListeners[eventName].ToArray())
            {
                handler(new CEvent(eventName, result));
            }
        }
    }
}

public static class AndroidMessage
{
    /// <summary>Each dialog shown, as "title - message".</summary>
    public static readonly List<string> Shown = new List<string>();

    public static void Create(string title, string message)
    {
        Shown.Add(title + " - " + message);
        Debug.Log("AndroidMessage: " + title + " - " + message);
    }
}
