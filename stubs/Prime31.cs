// Stand-in for Prime31's Google In-App Billing plugin (namespace Prime31), a billing service that
// can't be had here. Billing is supported and the inventory query answers, but the store is unpaid:
// nothing is owned and a purchase fails, unless a test sets Pays or adds to Owned.
using System;
using System.Collections.Generic;
using UnityEngine;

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
        /// <summary>The store's catalogue; a sku not in it is answered with its name as title and description.</summary>
        public static readonly Dictionary<string, GoogleSkuInfo> Products = new Dictionary<string, GoogleSkuInfo>();
        /// <summary>The skus the player owns (not yet consumed).</summary>
        public static readonly List<string> Owned = new List<string>();
        /// <summary>Only a test sets it: then a purchase is paid.</summary>
        public static bool Pays;

        public static void init(string publicKey)
        {
            Engine.Enqueue(() => GoogleIABManager.BillingSupported());
        }

        public static void queryInventory(string[] skus)
        {
            List<GooglePurchase> purchases = Owned.ConvertAll(sku => new GooglePurchase { productId = sku });
            List<GoogleSkuInfo> infos = new List<GoogleSkuInfo>();
            foreach (string sku in skus)
            {
                GoogleSkuInfo info;
                if (!Products.TryGetValue(sku, out info))
                {
                    info = new GoogleSkuInfo { productId = sku, title = sku, description = sku, price = "0", priceCurrencyCode = "" };
                }
                infos.Add(info);
            }
            Engine.Enqueue(() => GoogleIABManager.QueryInventorySucceeded(purchases, infos));
        }

        public static void purchaseProduct(string sku)
        {
            if (Pays)
            {
                Owned.Add(sku);
                Engine.Enqueue(() => GoogleIABManager.PurchaseSucceeded(new GooglePurchase { productId = sku }));
            }
            else
            {
                Engine.Enqueue(() => GoogleIABManager.PurchaseFailed("Purchase not paid: " + sku, 6));
            }
        }

        public static void consumeProduct(string sku)
        {
            if (Owned.Remove(sku))
            {
                Engine.Enqueue(() => GoogleIABManager.ConsumePurchaseSucceeded(new GooglePurchase { productId = sku }));
            }
            else
            {
                Engine.Enqueue(() => GoogleIABManager.ConsumePurchaseFailed("Not owned: " + sku));
            }
        }
    }

    public static class GoogleIABManager
    {
        public static event Action billingSupportedEvent;
        public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
        public static event Action<GooglePurchase> purchaseSucceededEvent;
        public static event Action<string, int> purchaseFailedEvent;
        public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
        public static event Action<string> consumePurchaseFailedEvent;

        internal static void BillingSupported() { billingSupportedEvent?.Invoke(); }
        internal static void QueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus) { queryInventorySucceededEvent?.Invoke(purchases, skus); }
        internal static void PurchaseSucceeded(GooglePurchase purchase) { purchaseSucceededEvent?.Invoke(purchase); }
        internal static void PurchaseFailed(string message, int response) { purchaseFailedEvent?.Invoke(message, response); }
        internal static void ConsumePurchaseSucceeded(GooglePurchase purchase) { consumePurchaseSucceededEvent?.Invoke(purchase); }
        internal static void ConsumePurchaseFailed(string message) { consumePurchaseFailedEvent?.Invoke(message); }
    }
}
