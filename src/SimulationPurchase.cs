/*
 * Simulates a store so purchases can be exercised without billing. It fills the shared product
 * table with fixed titles, prices and values and completes purchases locally. InitializeAbstract
 * schedules that fill five seconds later on the GameLoader instance; the fill then marks billing
 * supported and the inventory loaded, and raises ThrowOnInventoryLoadedEvent. BuyItem waits one
 * second and credits the item through the base class's consumable or non-consumable handler.
 */
using System.Collections.Generic;

public class SimulationPurchase : DRAVATROPurchaseManager
{
	public SimulationPurchase()
	{
	}

	/// <summary>
	/// Uses the same three guards as AndroidPurchase.BuyItem; once they pass, the item is credited
	/// one second later with no store involved.
	/// </summary>
	public override void BuyItem(string aProductId)
	{
		if (!mInitialized) 
			return;
		if (!mInventoryLoaded)
			return;
		if (!mBillingSupported)
			return;

		new DelayedInvoke(DRAVATROSingleManager<GameLoader>.Instance, 1f, delegate {
			onTransactionCompleteSimulation(aProductId);
		});
	}

	/// <summary>
	/// Only runs the guards; no purchases are replayed in this mode.
	/// </summary>
	public override void RestorePurchases()
	{
		if (!mInitialized) 
			return;
		if (!mBillingSupported) 
			return;
	}

	protected override void InitializeAbstract()
	{
		_50kItemProductId	= "get50k";
		_100kItemProductId	= "get100k";
		_300kItemProductId	= "get300k";
		_600kItemProductId	= "get600k";
		_cashDoublerItemProductId	= "cashdoubler";
		_removeAdsItemProductId		= "rmads";
		_removeAdsAnd100kProductId	= "rmadsget100k1";
		_removeAdsAnd300kProductId	= "rmadsget300k1";
		
		mProductInventory = new Dictionary<string, ProductDetails>();
		mProductInventory.Add(_50kItemProductId		, new ProductDetails(true));
		mProductInventory.Add(_100kItemProductId	, new ProductDetails(true));
		mProductInventory.Add(_300kItemProductId	, new ProductDetails(true));
		mProductInventory.Add(_600kItemProductId	, new ProductDetails(true));
		mProductInventory.Add(_cashDoublerItemProductId, new ProductDetails(false));
		mProductInventory.Add(_removeAdsItemProductId	, new ProductDetails(false));
		mProductInventory.Add(_removeAdsAnd100kProductId, new ProductDetails(false));
		mProductInventory.Add(_removeAdsAnd300kProductId, new ProductDetails(false));

		if(mProductInventory.Count != 0)
		{
			// Fills every entry after five seconds through DelayedInvoke; only then does this
			// class set mBillingSupported and mInventoryLoaded.
			new DelayedInvoke(DRAVATROSingleManager<GameLoader>.Instance, 5f, delegate {
				List<string> skuList = new List<string>(mProductInventory.Keys);
				
				for(int i = 0; i < skuList.Count; i++)
				{
					if(skuList[i] == _50kItemProductId)
					{
						mProductInventory[skuList[i]].price = "TRY 7.99";
						// Cash packs carry their cash amount in Value, while the non-cash items
						// get the codes -1 to -4.
						mProductInventory[skuList[i]].Value = 50000;
						mProductInventory[skuList[i]].title = "50 000 CASH";
					}
					else if(skuList[i] == _100kItemProductId)
					{
						mProductInventory[skuList[i]].price = "TRY 13";
						mProductInventory[skuList[i]].Value = 100000;
						mProductInventory[skuList[i]].title = "100 000 CASH";
					}
					else if(skuList[i] == _300kItemProductId)
					{
						mProductInventory[skuList[i]].price = "TRY 20";
						mProductInventory[skuList[i]].Value = 300000;
						mProductInventory[skuList[i]].title = "300 000 CASH";
					}
					else if(skuList[i] == _600kItemProductId)
					{
						mProductInventory[skuList[i]].price = "TRY 30";
						mProductInventory[skuList[i]].Value = 600000;
						mProductInventory[skuList[i]].title = "600 000 CASH";
					}
					else if(skuList[i] == _cashDoublerItemProductId)
					{
						mProductInventory[skuList[i]].price = "TRY 13";
						mProductInventory[skuList[i]].Value = -1;
						mProductInventory[skuList[i]].title = "CASH DOUBLER";
					}
					else if(skuList[i] == _removeAdsItemProductId)
					{
						mProductInventory[skuList[i]].price = "TRY 7.0";
						mProductInventory[skuList[i]].Value = -2;
						mProductInventory[skuList[i]].title = "REMOVE ADS";
					}
					else if(skuList[i] == _removeAdsAnd100kProductId)
					{
						mProductInventory[skuList[i]].price = "TRY 7.99";
						mProductInventory[skuList[i]].Value = -3;
						mProductInventory[skuList[i]].title = "100 000 CASH AND REMOVE ADS";
					}
					else if(skuList[i] == _removeAdsAnd300kProductId)
					{
						mProductInventory[skuList[i]].price = "TRY 15.99";
						mProductInventory[skuList[i]].Value = -4;
						mProductInventory[skuList[i]].title = "300 000 CASH AND REMOVE ADS";
					}
					// These fields are set for every SKU, whatever branch matched; all entries
					// share priceAmountMicros -1 and currency TRY.
					mProductInventory[skuList[i]].SKU = skuList[i];
					mProductInventory[skuList[i]].description = "desc " + skuList[i];
					mProductInventory[skuList[i]].priceAmountMicros = -1;
					mProductInventory[skuList[i]].priceCurrencyCode = "TRY";
					mProductInventory[skuList[i]].Valid = true;
				}
				
				mBillingSupported = true;
				mInventoryLoaded = true;
				if(mInventoryLoaded)
					RestorePurchases();
				ThrowOnInventoryLoadedEvent(mInventoryLoaded);
			});
		}
	}

	/// <summary>
	/// productId must be a key in mProductInventory, otherwise the indexer throws. isConsumable
	/// picks the base class handler, and restore is passed as false so bundles grant their cash.
	/// </summary>
	protected void onTransactionCompleteSimulation(string productId)
	{
		bool success = true;
		
		if(success)
		{
			if(mProductInventory[productId].isConsumable)
			{
				handleConsumablePurchasedProduct(productId);
			}
			else
			{
				handleNonConsumablePurchasedProduct(productId, false);
			}
		}
		else
		{
			ThrowOnProductPurchaseFailedEvent();
		}
	}
}
