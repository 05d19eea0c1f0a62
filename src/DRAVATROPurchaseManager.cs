/*
 * Turns a bought or restored product id into what PlayerData records. The four cash packs add
 * cash, and the non-consumables set flags, two of them also adding cash. Instance picks the
 * concrete store once, on first read, by Application.isEditor. A subclass implements the store
 * calls and reports results through the protected helpers, which raise the public events.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the store purchase managers: SimulationPurchase in the editor, AndroidPurchase
/// otherwise. What a purchase grants goes to PlayerData.
/// </summary>
public abstract class DRAVATROPurchaseManager
{
    /// <summary>
    /// One store product; the constructor marks it not valid and empties its strings, leaving the
    /// remaining fields to whoever fills it in.
    /// </summary>
    public class ProductDetails
    {
        public bool Valid;
        public string SKU;
        public string price;
        public string title;
        public string description;
        public long priceAmountMicros;
        public string priceCurrencyCode;
        public bool isConsumable;
        public int Value;

        public ProductDetails(bool consumableProduct)
        {
            Valid = false;
            SKU = string.Empty;
            price = string.Empty;
            title = string.Empty;
            description = string.Empty;
            priceCurrencyCode = string.Empty;
            isConsumable = consumableProduct;
        }
    }

    protected bool mInitialized;
    protected bool mInventoryLoaded;
    protected bool mBillingSupported;

    /// <summary>
    /// Compared against the incoming ids in the handle methods; nothing in this class assigns them.
    /// </summary>
    protected string _50kItemProductId;
    protected string _100kItemProductId;
    protected string _300kItemProductId;
    protected string _600kItemProductId;
    protected string _cashDoublerItemProductId;
    protected string _removeAdsItemProductId;
    protected string _removeAdsAnd100kProductId;
    protected string _removeAdsAnd300kProductId;

    protected Dictionary<string, ProductDetails> mProductInventory;

    private static DRAVATROPurchaseManager mInstance = null;

    public event Action<bool> OnInventoryLoadedEvent;
    public event Action OnProductPurchaseFailedEvent;
    public event Action<string> OnProductPurchasedEvent;
    public event Action OnCashChangedEvent;

    /// <summary>
    /// The first read fixes the subclass for the rest of the run: SimulationPurchase in the editor,
    /// AndroidPurchase on every other platform.
    /// </summary>
    public static DRAVATROPurchaseManager Instance
    {
        get
        {
            if (mInstance == null)
            {
                if (Application.isEditor)
                {
                    mInstance = new SimulationPurchase();
                }
                else
                {
                    mInstance = new AndroidPurchase();
                }
            }
            return mInstance;
        }
    }

    /// <summary>
    /// InitializeAbstract runs at most once. The flag is set only after it returns, so if it
    /// throws, a later call tries again.
    /// </summary>
    public void Initialize()
    {
        if (mInitialized)
        {
            return;
        }
        InitializeAbstract();
        mInitialized = true;
    }

    public abstract void BuyItem(string aProductId);
    public abstract void RestorePurchases();
    protected abstract void InitializeAbstract();

    /// <summary>
    /// Events are raised only when something has subscribed, since invoking an empty event would
    /// throw.
    /// </summary>
    protected void ThrowOnInventoryLoadedEvent(bool inventoryLoaded)
    {
        if (OnInventoryLoadedEvent != null)
        {
            OnInventoryLoadedEvent(inventoryLoaded);
        }
    }

    protected void ThrowOnProductPurchaseFailedEvent()
    {
        if (OnProductPurchaseFailedEvent != null)
        {
            OnProductPurchaseFailedEvent();
        }
    }

    /// <summary>
    /// Maps a consumable id to cash; e.g. the id equal to _300kItemProductId adds 300000 to
    /// PlayerData's "cash" and raises OnCashChangedEvent. An unknown id leaves cash at 0 and does
    /// nothing. Unlike the non-consumable path, this one never raises OnProductPurchasedEvent.
    /// </summary>
    protected void handleConsumablePurchasedProduct(string id)
    {
        int cash = 0;
        if (id == _50kItemProductId)
        {
            cash = 50000;
        }
        else if (id == _100kItemProductId)
        {
            cash = 100000;
        }
        else if (id == _300kItemProductId)
        {
            cash = 300000;
        }
        else if (id == _600kItemProductId)
        {
            cash = 600000;
        }

        if (cash > 0)
        {
            DRAVATROSingletone<PlayerData>.Instance.AddConsumable("cash", cash);
            ThrowOnCashChangedEvent();
        }
    }

    protected void handleNonConsumablePurchasedProduct(string id, bool restore)
    {
        int cash = 0;
        if (id == _removeAdsItemProductId)
        {
            DRAVATROSingletone<PlayerData>.Instance.PurchaseNonConsumable("removeAds");
        }
        else if (id == _cashDoublerItemProductId)
        {
            DRAVATROSingletone<PlayerData>.Instance.PurchaseNonConsumable("cashDoubler");
        }
        else if (id == _removeAdsAnd100kProductId)
        {
            DRAVATROSingletone<PlayerData>.Instance.PurchaseNonConsumable("removeAds");
            cash = 100000;
        }
        else if (id == _removeAdsAnd300kProductId)
        {
            DRAVATROSingletone<PlayerData>.Instance.PurchaseNonConsumable("removeAds");
            cash = 300000;
        }
        else
        {
            // Unknown ids return before any event, so OnProductPurchasedEvent fires only for the
            // four known non-consumables.
            return;
        }

        // A restored bundle brings its ads flag back, but its cash was paid when it was bought.
        if (cash > 0 && !restore)
        {
            DRAVATROSingletone<PlayerData>.Instance.AddConsumable("cash", cash);
            ThrowOnCashChangedEvent();
        }

        // Raised for purchases and restores alike, after PlayerData has been updated, so handlers
        // already see the new flags.
        if (OnProductPurchasedEvent != null)
        {
            OnProductPurchasedEvent(id);
        }
    }

    private void ThrowOnCashChangedEvent()
    {
        if (OnCashChangedEvent != null)
        {
            OnCashChangedEvent();
        }
    }
}
