// Stand-in for Prime31's Google In-App Billing plugin (namespace Prime31), a billing service that
// can't be had here.
using System;
using System.Collections.Generic;

namespace Prime31
{
    public class GooglePurchase
    {
        public string productId { get; set; }
    }

    public class GoogleSkuInfo
    {
        public string productId { get; set; }
        public string title { get; set; }
        public string description { get; set; }
        public string price { get; set; }
        public long priceAmountMicros { get; set; }
        public string priceCurrencyCode { get; set; }
    }

    public static class GoogleIAB
    {
        public static void init(string publicKey) { }
        public static void queryInventory(string[] skus) { }
        public static void purchaseProduct(string sku) { }
        public static void consumeProduct(string sku) { }
    }

    public static class GoogleIABManager
    {
        public static event Action billingSupportedEvent;
        public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
        public static event Action<GooglePurchase> purchaseSucceededEvent;
        public static event Action<string, int> purchaseFailedEvent;
        public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
        public static event Action<string> consumePurchaseFailedEvent;
    }
}
