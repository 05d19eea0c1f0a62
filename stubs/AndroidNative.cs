// Stand-in for Android Native's billing (AndroidInAppPurchaseManager, with UnionAssets.FLE's CEvent)
// and its AndroidMessage dialog, a billing service and a device that can't be had here.
using System;
using System.Collections.Generic;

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
    public bool IsProductPurchased(string SKU) { return false; }
    public GoogleProductTemplate GetProductDetails(string SKU) { return null; }
}

public class AndroidInAppPurchaseManager
{
    static AndroidInAppPurchaseManager sInstance;
    public static AndroidInAppPurchaseManager instance { get { return sInstance ?? (sInstance = new AndroidInAppPurchaseManager()); } }
    public bool IsConnectd { get { return false; } }
    public AndroidInventory inventory { get { return new AndroidInventory(); } }
    public void addProduct(string SKU) { }
    public void loadStore(string base64EncodedPublicKey) { }
    public void retrieveProducDetails() { }
    public void purchase(string SKU) { }
    public void consume(string SKU) { }
    public void addEventListener(string eventName, Action<UnionAssets.FLE.CEvent> handler) { }
    public void removeEventListener(string eventName, Action<UnionAssets.FLE.CEvent> handler) { }
}

public static class AndroidMessage
{
    public static void Create(string title, string message) { UnityEngine.Debug.Log("AndroidMessage: " + title + " - " + message); }
}
