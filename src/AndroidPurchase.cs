/*
 * Implements the Google Play billing variant of DRAVATROPurchaseManager on top of the Prime31
 * GoogleIAB plugin. InitializeAbstract fills the shared product table with consumable cash packs
 * and non-consumable items, then hooks the plugin's events and starts the plugin. When billing is
 * reported supported, an inventory query runs, and OnInventoryLoaded copies store titles, prices
 * and cash values into the table and replays owned purchases. Purchases are routed by each entry's
 * isConsumable flag to the base class's grant handlers.
 */
using System.Collections.Generic;
using Prime31;

public class AndroidPurchase : DRAVATROPurchaseManager
{
    public AndroidPurchase()
    {
    }

    /// <summary>
    /// Returns silently unless the manager is initialized, the inventory query has finished without
    /// unknown SKUs, and billing was reported supported; the outcome arrives later through
    /// OnPurchased or OnPurchaseFailed.
    /// </summary>
    public override void BuyItem(string aProductId)
    {
        if (!mInitialized)
            return;
        if (!mInventoryLoaded)
            return;
        if (!mBillingSupported)
            return;

        GoogleIAB.purchaseProduct(aProductId);
    }

    /// <summary>
    /// Unlike BuyItem, this does not wait for a loaded inventory; it reruns the inventory query,
    /// and OnInventoryLoaded replays every purchase the store reports.
    /// </summary>
    public override void RestorePurchases()
    {
        if (!mInitialized)
            return;
        if (!mBillingSupported)
            return;

        // Fire up the check for already purchased items
        List<string> skuList = new List<string>(mProductInventory.Keys);
        string[] argv = skuList.ToArray();
        // OnInventoryLoaded unsubscribes itself when it runs, so it is subscribed again right
        // before each query.
        GoogleIABManager.queryInventorySucceededEvent += OnInventoryLoaded;
        GoogleIAB.queryInventory(argv);
    }

    protected override void InitializeAbstract()
    {
        _50kItemProductId	= "get50k";
        _100kItemProductId	= "get100k";
        _300kItemProductId	= "get300k";
        _600kItemProductId	= "get600k";
        _cashDoublerItemProductId	= "cashdoubler";
        _removeAdsItemProductId		= "rmads";
        _removeAdsAnd100kProductId	= "rmadsget100k";
        _removeAdsAnd300kProductId	= "rmadsget300k";

        // A duplicate id here would make Dictionary.Add throw; the bool marks the four cash packs
        // as consumable and the other four items as not.
        mProductInventory = new Dictionary<string, ProductDetails>();
        mProductInventory.Add(_50kItemProductId		, new ProductDetails(true));
        mProductInventory.Add(_100kItemProductId	, new ProductDetails(true));
        mProductInventory.Add(_300kItemProductId	, new ProductDetails(true));
        mProductInventory.Add(_600kItemProductId	, new ProductDetails(true));
        mProductInventory.Add(_cashDoublerItemProductId, new ProductDetails(false));
        mProductInventory.Add(_removeAdsItemProductId	, new ProductDetails(false));
        mProductInventory.Add(_removeAdsAnd100kProductId, new ProductDetails(false));
        mProductInventory.Add(_removeAdsAnd300kProductId, new ProductDetails(false));

        // Handlers are attached before GoogleIAB.init so that events raised once the plugin starts
        // find their handlers.
        GoogleIABManager.purchaseSucceededEvent += OnPurchased;
        GoogleIABManager.consumePurchaseSucceededEvent += OnConsumed;
        GoogleIABManager.purchaseFailedEvent += OnPurchaseFailed;
        GoogleIABManager.consumePurchaseFailedEvent += OnConsumeFailed;
        // Billing support is what triggers the first inventory query; until this delegate runs,
        // BuyItem and RestorePurchases return early.
        GoogleIABManager.billingSupportedEvent += delegate {
            mBillingSupported = true;
            List<string> skuList = new List<string>(mProductInventory.Keys);
            string[] argv = skuList.ToArray();
            GoogleIABManager.queryInventorySucceededEvent += OnInventoryLoaded;
            GoogleIAB.queryInventory(argv);
        };
        GoogleIAB.init("YOUR_GOOGLE_PLAY_LICENSE_KEY");
    }

    /// <summary>
    /// Copies store data into the matching ProductDetails entries. If any returned SKU is missing
    /// from mProductInventory, owned purchases are not replayed and mInventoryLoaded keeps its
    /// previous value, which is still passed to ThrowOnInventoryLoadedEvent.
    /// </summary>
    private void OnInventoryLoaded(List<GooglePurchase> aPurchaseList, List<GoogleSkuInfo> aSkuList)
    {
        GoogleIABManager.queryInventorySucceededEvent -= OnInventoryLoaded;

        bool isUnknownSkuExist = false;
        for(int i = 0; i < aSkuList.Count; i++)
        {
            GoogleSkuInfo googleSKU = aSkuList[i];
            if(mProductInventory.ContainsKey(googleSKU.productId))
            {
                ProductDetails productDetails = mProductInventory[googleSKU.productId];
                productDetails.SKU = googleSKU.productId;
                // A title such as "50 000 CASH (X)" splits at '(' into "50 000 CASH ", and the
                // trailing spaces are then trimmed to give "50 000 CASH"; a title with no '(' is
                // kept whole apart from trailing spaces.
                char[] sep = {'('};
                string[] titleArr = googleSKU.title.Split(sep);
                sep[0] = ' ';
                productDetails.title = titleArr[0].TrimEnd(sep);
                productDetails.description = googleSKU.description;
                productDetails.priceAmountMicros = googleSKU.priceAmountMicros;
                productDetails.priceCurrencyCode = googleSKU.priceCurrencyCode.ToUpper();
                // Micros are divided as integers by 1000, then as float by 1000: 7,990,000 becomes
                // 7990 and then 7.99, so with currency TRY the label reads "TRY 7.99"; any part
                // below one thousand micros is dropped.
                productDetails.price = productDetails.priceCurrencyCode + " " + (googleSKU.priceAmountMicros / 1000L / 1000f).ToString();

                // The "CASH" check is case-sensitive; when the text GetNumerics returns does not
                // parse as an int, Value keeps whatever it had.
                if(googleSKU.title.Contains("CASH"))
                {
                    string cashValStr = DRAVATROSingletone<DRAVATROUtils>.Instance.GetNumerics(googleSKU.description);
                    int cashVal = -1;
                    if(int.TryParse(cashValStr, out cashVal))
                        productDetails.Value = cashVal;
                }

                productDetails.Valid = true;

                DRAVATROSingletone<DRAVATROUtils>.Instance.Log("DRAVATROPurchaseManager googleSKu.priceAmountMicros : " + googleSKU.priceAmountMicros);
                DRAVATROSingletone<DRAVATROUtils>.Instance.Log("DRAVATROPurchaseManager googleSKu.price : " + googleSKU.price);
                DRAVATROSingletone<DRAVATROUtils>.Instance.Log("DRAVATROPurchaseManager productDetails.Value : " + productDetails.Value.ToString());
                DRAVATROSingletone<DRAVATROUtils>.Instance.Log("DRAVATROPurchaseManager productDetails.price : " + productDetails.price.ToString());
            }
            else
            {
                DRAVATROSingletone<DRAVATROUtils>.Instance.Log("DRAVATROPurchaseManager unknown product is retreived from store");
                isUnknownSkuExist = true;
            }
        }


        // Passing true sends non-consumables through the restore path of the base handler.
        if(!isUnknownSkuExist)
        {
            for (int i = 0; i < aPurchaseList.Count; i++)
            {
                _OnPurchased(aPurchaseList[i], true);
            }

            mInventoryLoaded = true;
        }

        ThrowOnInventoryLoadedEvent(mInventoryLoaded);
    }

    private void OnPurchased(GooglePurchase aPurchase)
    {
        _OnPurchased(aPurchase, false);
    }

    /// <summary>
    /// The product id must be a key in mProductInventory, otherwise the indexer throws. Consumables
    /// are consumed on the store and credited at once, without waiting for OnConsumed.
    /// </summary>
    private void _OnPurchased(GooglePurchase aPurchase, bool fromRestore)
    {
        if (mProductInventory[aPurchase.productId].isConsumable)
        {
            GoogleIAB.consumeProduct(aPurchase.productId);

            handleConsumablePurchasedProduct(aPurchase.productId);
        }
        else
        {
            handleNonConsumablePurchasedProduct(aPurchase.productId, fromRestore);
        }
    }

    private void OnConsumed(GooglePurchase aPurchase)
    {
    }

    /// <summary>
    /// The message and response code are dropped; listeners only learn that a purchase or consume
    /// failed.
    /// </summary>
    private void OnPurchaseFailed(string aResultMessage, int aResponse)
    {
        ThrowOnProductPurchaseFailedEvent();
    }

    private void OnConsumeFailed(string aResultMessage)
    {
        ThrowOnProductPurchaseFailedEvent();
    }
}
