/*
 * Drives the purchase managers through their public calls and events and checks the player state
 * they change. Each test takes the singleton store, subscribes counters to its events and
 * initializes it. It then sets the store's Pays switch and runs the engine clock so the queued
 * store callbacks fire. Player cash, flags, owned lists and shown messages are checked against the
 * purchases made. Details reads the private product inventory by reflection so loaded titles,
 * prices and values can be checked. Because WorldTest resets every static before each test, each
 * one starts with zero cash and empty owned and shown lists.
 */
using System.Collections.Generic;
using System.Reflection;
using Prime31;
using UnityEngine;
using Xunit;

public class PurchaseTests : WorldTest
{
    /// <summary>
    /// The getter reads Instance on every access, so after a reset it returns the instance that is
    /// current then.
    /// </summary>
    static PlayerData Player { get { return DRAVATROSingletone<PlayerData>.Instance; } }

    static DRAVATROPurchaseManager.ProductDetails Details(DRAVATROPurchaseManager store, string sku)
    {
        // The cast below expects the non-public field to hold a Dictionary keyed by sku; asking
        // for a sku that was never loaded throws KeyNotFoundException.
        FieldInfo field = typeof(DRAVATROPurchaseManager).GetField("mProductInventory", BindingFlags.NonPublic | BindingFlags.Instance);
        return ((Dictionary<string, DRAVATROPurchaseManager.ProductDetails>)field.GetValue(store))[sku];
    }

    [Fact]
    public void AndroidPurchaseLoadsTheInventoryAndTheUnpaidStoreFailsAPurchase()
    {
        // The sku is registered before Initialize so the inventory load finds it; the title
        // carries a "(Game)" suffix that the checks below expect gone from the loaded details.
        GoogleIAB.Products["get50k"] = new GoogleSkuInfo { productId = "get50k", title = "50 000 CASH (Game)", description = "Get 50 000 cash", price = "TRY 13", priceAmountMicros = 13000000, priceCurrencyCode = "try" };
        DRAVATROPurchaseManager store = DRAVATROPurchaseManager.Instance;
        // Engine.IsEditor is left false here, and Instance then resolves to AndroidPurchase; the
        // simulation test sets it to get SimulationPurchase instead.
        Assert.IsType<AndroidPurchase>(store);
        List<bool> loaded = new List<bool>();
        int failed = 0;
        store.OnInventoryLoadedEvent += l => loaded.Add(l);
        store.OnProductPurchaseFailedEvent += () => failed++;
        store.Initialize();
        GoogleIAB.Pays = true;
        // This buy is issued before the engine has run the inventory load. By the checks below it
        // adds no cash, raises no failure event and leaves get50k unowned.
        store.BuyItem("get50k");
        Engine.Run(0.1f);
        Assert.Equal(new[] { true }, loaded);
        Assert.Empty(GoogleIAB.Owned);
        DRAVATROPurchaseManager.ProductDetails cash = Details(store, "get50k");
        Assert.True(cash.Valid);
        Assert.Equal("50 000 CASH", cash.title);
        Assert.Equal("TRY 13", cash.price);
        Assert.Equal(50000, cash.Value);
        // get100k was never registered in the store's product table, yet its details exist, with
        // the sku itself as the title.
        Assert.Equal("get100k", Details(store, "get100k").title);

        // With Pays false the second buy raises the failed event exactly once, and cash stays 0.
        GoogleIAB.Pays = false;
        store.BuyItem("get50k");
        Engine.Run(0.1f);
        Assert.Equal(1, failed);
        Assert.Equal(0, Player.Cash);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AndroidPurchasePaidGrantsCashAndFlagsAndRestoreBringsBackOwnedProducts()
    {
        DRAVATROPurchaseManager store = DRAVATROPurchaseManager.Instance;
        List<string> purchased = new List<string>();
        int cashChanged = 0;
        store.OnProductPurchasedEvent += id => purchased.Add(id);
        store.OnCashChangedEvent += () => cashChanged++;
        // The inventory is loaded first, so all three buys below are made against loaded products.
        store.Initialize();
        Engine.Run(0.1f);
        GoogleIAB.Pays = true;
        store.BuyItem("get100k");
        store.BuyItem("cashdoubler");
        store.BuyItem("rmadsget300k");
        // Worked total: get100k adds 100000 and rmadsget300k adds 300000, for 400000. Only these
        // two raise the cash event, which is why the count is 2, while cashdoubler only sets its
        // flag.
        Engine.Run(0.1f);
        Assert.Equal(400000, Player.Cash);
        Assert.Equal(2, cashChanged);
        Assert.True(Player.CashDoubler);
        Assert.False(Player.AdsEnabled);
        // The cash-only get100k is not left owned. The purchased event lists only the two products
        // that stay owned.
        Assert.Equal(new[] { "cashdoubler", "rmadsget300k" }, GoogleIAB.Owned);

        // Ads are turned back on and the owned rmadsget300k is swapped for rmadsget100k. This way
        // restore must act on what the store reports now.
        Player.AdsEnabled = true;
        GoogleIAB.Owned.Remove("rmadsget300k");
        GoogleIAB.Owned.Add("rmadsget100k");
        store.RestorePurchases();
        Engine.Run(0.1f);
        Assert.False(Player.AdsEnabled);
        Assert.Equal(400000, Player.Cash);
        // Restore raises the purchased event again for each owned product in store order and turns
        // ads off. Cash stays at 400000, so restoring does not grant cash a second time.
        Assert.Equal(new[] { "cashdoubler", "rmadsget300k", "cashdoubler", "rmadsget100k" }, purchased);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void SimulationPurchaseFillsTheInventoryAfter5sAndGrantsAfter1s()
    {
        // With IsEditor set, Instance resolves to SimulationPurchase; the GameLoader is created
        // disabled so its own startup does not run.
        Engine.IsEditor = true;
        Make<GameLoader>("GameLoader", g => g.enabled = false);
        DRAVATROPurchaseManager store = DRAVATROPurchaseManager.Instance;
        Assert.IsType<SimulationPurchase>(store);
        bool loaded = false;
        store.OnInventoryLoadedEvent += l => loaded = l;
        store.Initialize();
        Engine.Run(4.9f);
        Assert.False(loaded);
        // Bought at 4.9 s, before the inventory arrives between 4.9 and 5.1 s; this buy never adds
        // cash, as the zero check below shows.
        store.BuyItem("get50k");
        Engine.Run(0.2f);
        Assert.True(loaded);
        DRAVATROPurchaseManager.ProductDetails cash = Details(store, "get600k");
        Assert.Equal("TRY 30", cash.price);
        Assert.Equal("600 000 CASH", cash.title);
        Assert.Equal(600000, cash.Value);

        store.BuyItem("rmadsget300k1");
        // The grant lands between 0.9 and 1.1 s after the buy: cash is still 0 at 0.9 s and is
        // 300000 by 1.1 s, and ads are off.
        Engine.Run(0.9f);
        Assert.Equal(0, Player.Cash);
        Engine.Run(0.2f);
        Assert.Equal(300000, Player.Cash);
        Assert.False(Player.AdsEnabled);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void PurchaseManager1RetrievesTheProductsAndTheUnpaidStoreGrantsNothing()
    {
        DRAVATROPurchaseManager1 manager = DRAVATROPurchaseManager1.Instance;
        List<bool> initiated = new List<bool>();
        // The callback reports true once, after the engine runs, and not during Init; before that,
        // product details are not valid.
        manager.Init(Player, null, l => initiated.Add(l));
        Assert.False(manager.GetProductDetails("rmads").Valid);
        Engine.Run(0.1f);
        Assert.Equal(new[] { true }, initiated);
        Assert.True(manager.InventoryLoaded);
        Assert.True(manager.GetProductDetails("rmads").Valid);
        Assert.Equal("rmads", manager.GetProductDetails("rmads").title);

        // With Pays left false, neither buy changes the player: ads stay on, cash stays 0 and no
        // message is shown.
        manager.BuyItem("rmads");
        manager.BuyItem("get50k");
        Engine.Run(0.1f);
        Assert.True(Player.AdsEnabled);
        Assert.Equal(0, Player.Cash);
        Assert.Empty(AndroidMessage.Shown);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void PurchaseManager1PaidConsumesCashWithTheLocalisedMessageAndRestoresOwned()
    {
        // Language index 1 selects the message text checked below.
        Player.LanguageIndex = 1;
        DRAVATROPurchaseManager1 manager = DRAVATROPurchaseManager1.Instance;
        manager.Init(Player);
        Engine.Run(0.1f);
        AndroidInAppPurchaseManager.Pays = true;
        manager.BuyItem("get300k");
        Engine.Run(0.1f);
        Assert.Equal(300000, Player.Cash);
        // get300k is consumed: the cash is granted and nothing is left in the owned list.
        Assert.Empty(AndroidInAppPurchaseManager.Owned);
        Assert.Equal(new[] { "Odeme Basarili - get300k satin alindi." }, AndroidMessage.Shown);

        AndroidInAppPurchaseManager.Owned.Add("rmadsget100k");
        // The restore call is checked without running the engine, so its effects are immediate.
        // The owned rmadsget100k turns ads off, and cash is not changed.
        manager.restorePurchases();
        Assert.False(Player.AdsEnabled);
        Assert.Equal(300000, Player.Cash);
        Assert.Empty(Engine.Exceptions);
    }
}
