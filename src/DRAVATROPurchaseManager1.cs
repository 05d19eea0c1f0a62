/*
 * Drives in-app billing through the AndroidInAppPurchaseManager plugin as a single shared manager
 * and credits purchases to an IPlayerPurchaseData store. Init registers the eight SKUs and the
 * event listeners, then loads the store. Billing setup success requests product details, and their
 * arrival fills ProductDetails, restores owned items and fires OnInitiated. A bought cash pack is
 * consumed first and credited only when the consume succeeds, while the other items are credited
 * as soon as the purchase succeeds.
 */
using UnionAssets.FLE;
using System.Collections.Generic;
using System;

public class DRAVATROPurchaseManager1 : DRAVATROSingleManager<DRAVATROPurchaseManager1>
{
	/// <summary>
	/// Store data for one SKU; Valid stays false until SetProductDetails copies a store template
	/// in, and GetProductDetails hands out only valid entries.
	/// </summary>
	public class ProductDetails
	{
		private const string appName = "(Rally Racer Dirt)";
		
		public bool Valid;
		public string SKU;
		public string price;
		public string title;
		public string description;
		public string priceAmountMicros;
		public string priceCurrencyCode;
		public bool isConsumable;
		
		public ProductDetails(bool consumableProduct)
		{
			Valid = false;
			SKU = string.Empty;
			price = string.Empty;
			title = string.Empty;
			description = string.Empty;
			priceAmountMicros = string.Empty;
			priceCurrencyCode = string.Empty;
			
			isConsumable = consumableProduct;
		}

		public void SetProductDetails(GoogleProductTemplate product)
		{
			// Drops everything from the first '(' and then trailing spaces, so "REMOVE ADS (X)"
			// becomes "REMOVE ADS".
			char[] sep = {'('};
			string[] titleArr = product.title.Split(sep);
			sep[0] = ' ';

			SKU = product.SKU;
			price = product.price;
			title = titleArr[0].TrimEnd(sep);
			description = product.description;
			priceAmountMicros = product.priceAmountMicros;
			priceCurrencyCode = product.priceCurrencyCode;
			Valid = true;
		}
	}
		
	public const string _50kItemProductId		= "get50k";
	public const string _100kItemProductId 		= "get100k";
	public const string _300kItemProductId 		= "get300k";
	public const string _600kItemProductId 		= "get600k";
	public const string _cashDoublerItemProductId = "cashdoubler";
	public const string _removeAdsItemProductId = "rmads";
	public const string _removeAdsAnd100kProductId = "rmadsget100k";
	public const string _removeAdsAnd300kProductId = "rmadsget300k";
	
	public const string ANDROID_TEST_PURCHASED = "android.test.purchased";
	public const string ANDROID_TEST_CANCELED = "android.test.canceled";
	public const string ANDROID_TEST_REFUNDED = "android.test.refunded";
	public const string ANDROID_TEST_ITEM_UNAVALIABLE = "android.test.item_unavailable";
	public const string base64EncodedPublicKey = "YOUR_GOOGLE_PLAY_LICENSE_KEY";
	
	private IPlayerPurchaseData PlayerPurchaseData;
	private ISBKScreenLogger mLogger;
	private bool mLogScreenEnabled;
	private bool mLogDebugEnabled = true;

	private Dictionary<string, ProductDetails> mProductInventory;
	private bool mInitiated = false;
	private bool mInventoryLoaded = false;

	public event Action<bool> OnInitiated;
	public event Action<string> OnProductPurchasedEvent;
	public event Action OnCashChangedEvent;

	/// <summary>
	/// Both arrays are indexed by PlayerPurchaseData.GetLanguageIndex(), which must return 0 or 1
	/// for these two-element arrays.
	/// </summary>
	private static string[] purchaseSuccessStr = new string[2]{"Payment Success", "Odeme Basarili"};
	private static string[] productPurchasedStr = new string[2]{" is purchased.", " satin alindi."};

	public DRAVATROPurchaseManager1()
	{

	}

	/// <summary>
	/// Each output needs a logger set through Init or Logger; with none set, messages are
	/// discarded.
	/// </summary>
	void LogToScreen(string message)
	{
		if(mLogScreenEnabled && mLogger != null) mLogger.LogToScreen(message + " , DRAVATROPurchaseManager");
		if(mLogDebugEnabled && mLogger != null) mLogger.DebugLog(message);
	}

	/// <summary>
	/// Write-only; a null value is ignored, so an existing logger is kept.
	/// </summary>
	public ISBKScreenLogger Logger
	{
		set
		{
			if(value != null)
			{
				mLogger = value;
			}
		}
	}

	/// <summary>
	/// Runs setup once. On later calls it only re-raises OnInitiated with the current load state,
	/// and only when the plugin reports a connection; an onInit passed on such a call is not
	/// subscribed. Listeners are added before loadStore so the setup-finished event finds its
	/// handler.
	/// </summary>
	public void Init(IPlayerPurchaseData playerPurchaseData, ISBKScreenLogger logger = null, Action<bool> onInit = null)
	{
		if(logger != null)
		{
			mLogger = logger;
		}

		if(mInitiated)
		{
			if(OnInitiated != null)
			{
				if(AndroidInAppPurchaseManager.instance.IsConnectd)
					OnInitiated(mInventoryLoaded);
			}
			
			return;
		}

		OnInitiated += onInit;
		PlayerPurchaseData = playerPurchaseData;

		mProductInventory = new Dictionary<string, ProductDetails>();
		mProductInventory.Add(_50kItemProductId		, new ProductDetails(true));
		mProductInventory.Add(_100kItemProductId	, new ProductDetails(true));
		mProductInventory.Add(_300kItemProductId	, new ProductDetails(true));
		mProductInventory.Add(_600kItemProductId	, new ProductDetails(true));
		mProductInventory.Add(_removeAdsAnd100kProductId, new ProductDetails(false));
		mProductInventory.Add(_removeAdsAnd300kProductId, new ProductDetails(false));		
		mProductInventory.Add(_cashDoublerItemProductId, new ProductDetails(false));
		mProductInventory.Add(_removeAdsItemProductId	, new ProductDetails(false));
		
		// Each SKU is registered with the plugin so that retrieveProducDetails fetches its details
		// later.
		List<string> skuList = new List<string>(mProductInventory.Keys);
		for(int i = 0; i < skuList.Count; i++)
		{
			AndroidInAppPurchaseManager.instance.addProduct(skuList[i]);
		}
		
		AndroidInAppPurchaseManager.instance.addEventListener ("on_product_purchased", OnProductPurchased);
		AndroidInAppPurchaseManager.instance.addEventListener ("on_product_consumed", OnProductConsumed);
		AndroidInAppPurchaseManager.instance.addEventListener ("on_billing_setup_finished", OnBillingConnected);

		AndroidInAppPurchaseManager.instance.loadStore(base64EncodedPublicKey);

		mInitiated = true;
	}

	public bool InventoryLoaded
	{
		get
		{
			return mInventoryLoaded;
		}
	}

	/// <summary>
	/// Never returns null: before init, before the inventory loads, or for an unknown or unfilled
	/// SKU, it returns a fresh placeholder with Valid false and empty strings.
	/// </summary>
	public ProductDetails GetProductDetails(string SKU)
	{
		if(!mInitiated)
		{
			LogToScreen("DRAVATRO Purchase Manager Not Initiated");
			return new ProductDetails(true);
		}
		
		if(!mInventoryLoaded)
		{
			LogToScreen("DRAVATRO Purchase Manager Inventory Not Loaded");
			return new ProductDetails(true);
		}
		
		if(mProductInventory.ContainsKey(SKU))
		{
			ProductDetails productDetails = mProductInventory[SKU];
			if(productDetails.Valid)
				return productDetails;
		}
		
		LogToScreen("Invalid Inventory, GetProductDetails");
		return new ProductDetails(true);
	}

	/// <summary>
	/// Only mInitiated is checked, not the inventory; the outcome comes back through
	/// OnProductPurchased.
	/// </summary>
	public void BuyItem(string productId)
	{
		if(!mInitiated)
		{
			LogToScreen("DRAVATRO Purchase Manager Not Initiated");
			return;
		}

		LogToScreen("Buy Item..");
		AndroidInAppPurchaseManager.instance.purchase (productId);
	}

	/// <summary>
	/// Walks every registered SKU against the plugin's inventory. Owned consumables are consumed,
	/// and the consume handler then credits their cash; owned non-consumables are credited with
	/// restore set, so bundle cash is not granted again.
	/// </summary>
	public void restorePurchases()
	{
		if(!mInitiated)
		{
			LogToScreen("DRAVATRO Purchase Manager Not Initiated");
			return;
		}

		LogToScreen("restoring non consumable products");

		List<string> skuList = new List<string>(mProductInventory.Keys);
		foreach(string key in skuList)
		{
			bool owned = AndroidInAppPurchaseManager.instance.inventory.IsProductPurchased(key);
			if(owned)
			{
				if(mProductInventory[key].isConsumable)
				{
					AndroidInAppPurchaseManager.instance.consume (key);
				}
				else
				{
					handleNonConsumablePurchasedProduct(key, true);
				}
			}
		}
	}

	/// <summary>
	/// Failed or cancelled purchases are ignored here, and no event is raised for them.
	/// </summary>
	private void OnProductPurchased(CEvent e)
	{
		LogToScreen("On Prodct Purchased");
		BillingResult result = e.data as BillingResult;
		

		if(result.isSuccess)
		{
			LogToScreen("On Prodct Purchased Success");
			ProcessingPurchasedProduct(result.purchase);
		}
	}

	private void OnProductConsumed(CEvent e) 
	{
		LogToScreen("On Product Consumed");
		BillingResult result = e.data as BillingResult;
	

		if(result.isSuccess) 
		{
			LogToScreen("On Product Consumed Success");
			ProcessingConsumeProduct(result.purchase);
		}
	}

	/// <summary>
	/// Cash packs are only consumed here; the credit and the message follow in
	/// ProcessingConsumeProduct. The other four items are credited right away, and a localized
	/// success message shows the store title. SKUs that match neither list are ignored.
	/// </summary>
	private void ProcessingPurchasedProduct(GooglePurchaseTemplate purchase)
	{
		if(purchase.SKU == _100kItemProductId || purchase.SKU == _300kItemProductId || purchase.SKU == _50kItemProductId || purchase.SKU == _600kItemProductId)
		{
			AndroidInAppPurchaseManager.instance.consume (purchase.SKU);
		}
		else if(purchase.SKU == _cashDoublerItemProductId || purchase.SKU == _removeAdsItemProductId || purchase.SKU == _removeAdsAnd100kProductId || purchase.SKU == _removeAdsAnd300kProductId)
		{
			handleNonConsumablePurchasedProduct(purchase.SKU, false);
			GoogleProductTemplate product = AndroidInAppPurchaseManager.instance.inventory.GetProductDetails(purchase.SKU);
			AndroidMessage.Create(purchaseSuccessStr[PlayerPurchaseData.GetLanguageIndex()], product.title + productPurchasedStr[PlayerPurchaseData.GetLanguageIndex()]);
		}
	}

	private void ProcessingConsumeProduct(GooglePurchaseTemplate purchase)
	{
		if(purchase.SKU == _100kItemProductId || purchase.SKU == _300kItemProductId || purchase.SKU == _50kItemProductId || purchase.SKU == _600kItemProductId)
		{
			handleConsumablePurchasedProduct(purchase.SKU);
			GoogleProductTemplate product = AndroidInAppPurchaseManager.instance.inventory.GetProductDetails(purchase.SKU);
			AndroidMessage.Create(purchaseSuccessStr[PlayerPurchaseData.GetLanguageIndex()], product.title + productPurchasedStr[PlayerPurchaseData.GetLanguageIndex()]);
		}
	}

	/// <summary>
	/// The listener removes itself so setup is handled once; on failure nothing else happens, so
	/// OnInitiated is not raised from this path.
	/// </summary>
	private void OnBillingConnected(CEvent e)
	{
		BillingResult result = e.data as BillingResult;
		AndroidInAppPurchaseManager.instance.removeEventListener ("on_billing_setup_finished", OnBillingConnected);
		
		if(result.isSuccess) 
		{			
			//we can now make purchases.
			AndroidInAppPurchaseManager.instance.addEventListener ("on_retrieve_produc_finished", OnRetriveProductsFinised);
			AndroidInAppPurchaseManager.instance.retrieveProducDetails();
			LogToScreen("On billing connected success");
		}
	}

	/// <summary>
	/// result.isSuccess is only logged; details are read from the plugin inventory either way.
	/// </summary>
	private void OnRetriveProductsFinised(CEvent e)
	{
		BillingResult result = e.data as BillingResult;
		AndroidInAppPurchaseManager.instance.removeEventListener ("on_retrieve_produc_finished", OnRetriveProductsFinised);

		LogToScreen("On retreive products finished is " + result.isSuccess.ToString());
		if(mProductInventory.Count != 0)
		{
			List<string> skuList = new List<string>(mProductInventory.Keys);
			for(int i = 0; i < skuList.Count; i++)
			{
				LogToScreen("Retreive Products , " + skuList[i]);
				// The flag is reset at the top of every iteration, so after the loop it reflects
				// only whether the last SKU in the list had details.
				mInventoryLoaded = false;
				GoogleProductTemplate product = AndroidInAppPurchaseManager.instance.inventory.GetProductDetails(skuList[i]);
				if(product != null)
				{
					mProductInventory[skuList[i]].SetProductDetails(product);
					mInventoryLoaded = true;
				}
				else
				{
					LogToScreen("product is null, On retrive products");
				}
			}
		}

		// Restoring runs before OnInitiated, so listeners see restored non-consumables already
		// credited.
		if(mInventoryLoaded)
		{
			restorePurchases();
		}

		if(OnInitiated != null)
		{
			OnInitiated(mInventoryLoaded);
		}
	}

	/// <summary>
	/// Maps the four cash SKUs to 50,000, 100,000, 300,000 and 600,000 cash; any other id changes
	/// nothing and raises no event.
	/// </summary>
	private void handleConsumablePurchasedProduct(string id)
	{
		bool onCashChange = false;
		if(id == _50kItemProductId)
		{
			PlayerPurchaseData.AddConsumable("cash", 50000);
			onCashChange = true;
		}
		else if(id == _100kItemProductId)
		{
			PlayerPurchaseData.AddConsumable("cash", 100000);
			onCashChange = true;
		}
		else if(id == _300kItemProductId)
		{
			PlayerPurchaseData.AddConsumable("cash", 300000);
			onCashChange = true;
		}
		else if(id == _600kItemProductId)
		{
			PlayerPurchaseData.AddConsumable("cash", 600000);
			onCashChange = true;
		}

		if(onCashChange)
		{
			if(OnCashChangedEvent != null)
			{
				OnCashChangedEvent();
			}
		}
	}

	/// <summary>
	/// Both bundles grant removeAds, and their 100,000 or 300,000 cash is added only when restore
	/// is false. OnProductPurchasedEvent fires for each of the four known ids, on restores too.
	/// </summary>
	private void handleNonConsumablePurchasedProduct(string id, bool restore = false)
	{
		LogToScreen("handleNonConsumablePurchasedProduct");
		bool onProductPurchase = false;
		if(id == _removeAdsItemProductId)
		{
			PlayerPurchaseData.PurchaseNonConsumable("removeAds");
			onProductPurchase = true;
		}
		else if(id == _cashDoublerItemProductId)
		{
			PlayerPurchaseData.PurchaseNonConsumable("cashDoubler");
			onProductPurchase = true;
		}
		else if(id == _removeAdsAnd100kProductId)
		{
			PlayerPurchaseData.PurchaseNonConsumable("removeAds");
			if(!restore)
			{
				PlayerPurchaseData.AddConsumable("cash", 100000);
				if(OnCashChangedEvent != null)
				{
					OnCashChangedEvent();
				}
			}
			onProductPurchase = true;
		}
		else if(id == _removeAdsAnd300kProductId)
		{
			PlayerPurchaseData.PurchaseNonConsumable("removeAds");
			if(!restore)
			{
				PlayerPurchaseData.AddConsumable("cash", 300000);
				if(OnCashChangedEvent != null)
				{
					OnCashChangedEvent();
				}
			}
			onProductPurchase = true;
		}
		
		if(onProductPurchase)
		{
			if(OnProductPurchasedEvent != null)
			{
				OnProductPurchasedEvent(id);
			}
		}
	}
}
