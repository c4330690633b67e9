/*
 * Checks the coin shop, the gem store, promotion offers, the gift wheel and the item shop panel
 * through clicks and drags on a Session. Every test starts with Start, which clears PPPP's static
 * store fields by reflection before opening a new Session, so store setup runs again in each
 * scene. The helpers find items by asset name in the hotkey's itemsList and count them across
 * backpack and hotbar. Persistence tests pass one temp folder to two Start calls. Idle runs game
 * time on the main menu for offers that appear after two minutes.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Purchasing;
using Xunit;

public class ShopTests
{
    static ObjectAsset Item(Session s, string name)
    {
        // First throws when no item has that name, which fails the test at once.
        return s.Game.hotkey.itemsList.items.First(i => i.name == name);
    }

    static int Owned(Session s, ObjectAsset item)
    {
        // Counts backpack and hotbar only, so items dropped on the ground are not included.
        return s.Game.inventory.GetQuantityOf(item) + s.Game.hotkey.GetQuantityOf(item);
    }

    static string Folder()
    {
        // The N format gives 32 hex digits with no hyphens, so every call names a new folder.
        return Path.Combine(Path.GetTempPath(), "game-test-" + System.Guid.NewGuid().ToString("N"));
    }

    // A fresh process's store: PPPP keeps its store controller in static fields, which a new scene in this process would
    // otherwise find already set (and then never initialise the store again).
    public static Session Start(string folder = null)
    {
        foreach (string f in new[] { "m_StoreController", "m_StoreExtensionProvider" })
        {
            // SetValue with a null target writes the static field; if a field name isn't found,
            // GetField returns null and Start throws.
            typeof(PPPP).GetField(f, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }
        return new Session(folder);
    }

    // Game time passing on the main menu in one-second frames: the offers and the wheel come two minutes after launch.
    public static Session Idle(Session s, int seconds)
    {
        // fixedStep is saved and set back, so the wait runs in one-second steps and later steps
        // use the usual size again.
        float step = Time.fixedStep;
        Time.fixedStep = 1f;
        s.Do("wait " + seconds);
        Time.fixedStep = step;
        return s;
    }

    [Fact]
    public void SellToTheShopThenBuyWithCoins()
    {
        Session s = Start().NewGame();
        ObjectAsset stone = Item(s, "Stone"), axe = Item(s, "Wooden Axe");
        s.Game.inventory.AddToInventory(stone, 20);
        // Selling 20 stone by dragging them onto IAP.Sell gives 20 coins, one per stone.
        s.Do("click Hud.Inventory", "click InventoryMenu.IAP", "drag Inventory.Slot1 IAP.Sell");
        Assert.Equal(20, s.Game.inventory.GetCurrency);
        Assert.Equal(0, Owned(s, stone));

        // ShopSlot_2 costs 8 coins, so 20 goes down to 12 and one axe arrives.
        s.Do("click ShopSlot_2", "click IAP.Buy");
        Assert.Equal(12, s.Game.inventory.GetCurrency);
        Assert.Equal(1, Owned(s, axe));

        ObjectAsset bar = Item(s, "Iron Bar");
        s.Game.inventory.AddToInventory(bar, 4);
        // Buying ShopSlot_3 turns 4 iron bars into 1 and adds an Iron Pickaxe, so that slot costs
        // 3 bars.
        s.Do("click ShopSlot_3", "click IAP.Buy");
        Assert.Equal(1, Owned(s, bar));
        Assert.Equal(1, Owned(s, Item(s, "Iron Pickaxe")));
    }

    [Fact]
    public void BuyIsRefusedShortOfCoinsShortOfGemsOrIntoAFullBackpack()
    {
        Session s = Start().NewGame();
        ObjectAsset sword = Item(s, "Wooden Sword"), axe = Item(s, "Wooden Axe");
        // A new game has no coins, so ShopSlot_0 is refused and nothing is given.
        s.Do("click Hud.Inventory", "click InventoryMenu.IAP", "click ShopSlot_0", "click IAP.Buy");
        Assert.Contains("[message] Not enough coins", s.Output);
        Assert.Equal(0, Owned(s, sword));

        s.Do("click ShopSlot_1", "click IAP.Buy");
        Assert.Contains("[message] Not enough Gem", s.Output);
        Assert.True(s.Game.hud.ui_Purchase.Active, "too few gems opens the gem store");

        s.Game.inventory.AddToInventory(Item(s, "Stone"), 20);
        s.Do("click InventoryMenu.IAP", "drag Inventory.Slot1 IAP.Sell");
        // AddToInventory returns -1 once no room is left, so this loop fills the backpack with
        // swords.
        while (s.Game.inventory.AddToInventory(sword, 1) != -1) { }
        s.Do("click ShopSlot_2", "click IAP.Buy");
        Assert.Contains("[message] Inventory is full", s.Output);
        // The coins stay at 20 even though 8 would pay for ShopSlot_2, so a refused buy costs
        // nothing.
        Assert.Equal(20, s.Game.inventory.GetCurrency);
        Assert.Equal(0, Owned(s, axe));
    }

    [Fact]
    public void GemStoreShowsPricesButTheBillingStandInAndTheReceiptChecksGrantNothing()
    {
        Session s = Start().NewGame();
        s.Do("click Hud.Inventory", "click InventoryMenu.Purchase", "click Purchase.BuyPackage2", "wait 0.1");
        // The second price label shows PlaceholderPrice, and the Package2 purchase is logged as
        // declined.
        Assert.Equal(BillingStandIn.PlaceholderPrice, ((TMPro.TextMeshProUGUI[])Host.Scene.Get(s.Game.hud.ui_Purchase, "prices"))[1].text);
        Assert.Contains("IAP IAP=OnPurchaseFailed psg3_100 FailReason: PaymentDeclined", Analytics.Events);

        // The total owned is taken before the deliveries, so the check at the end can show they
        // added nothing.
        int items = s.Game.hotkey.itemsList.items.Sum(i => Owned(s, i));
        foreach (string product in new[] { "psg3_100", "psg3_bundle" })
        {
            // Both deliveries return Complete, yet each logs an Invalid Receipt event and grants
            // no gems and no items.
            Assert.Equal(PurchaseProcessingResult.Complete, BillingStandIn.DeliverForTest(product));
        }
        Assert.Equal(2, Analytics.Events.Count(e => e.StartsWith("IAP IAP=Invalid Receipt")));
        Assert.Equal(0, s.Game.diamond.Count);
        Assert.False(s.Game.diamond.Purchased);
        Assert.Equal(items, s.Game.hotkey.itemsList.items.Sum(i => Owned(s, i)));
    }

    [Fact]
    public void UpsellAndBundleOffersShow()
    {
        Session s = Start();
        // 47.5 hours ahead shows as 1d 23h because the half hour is dropped; a float holds a
        // current Unix time only to about two minutes, which that margin absorbs.
        PlayerPrefs.SetFloat("psg3_promo", (float)Helpers.ConvertToUnixTimestamp(System.DateTime.UtcNow.AddHours(47.5)));
        s.NewGame().Do("click Promotion.PurchaseUpsell", "click Promotion.Bundle", "click BundleSale.Slot1");
        Assert.Contains("1d 23h", ((TMPro.TextMeshProUGUI)Host.Scene.Get(s.Game.hud.ui_Promotion, "upsellTime")).text);
        Assert.True(s.Game.hud.ui_BundleSale.Active);
        Assert.Contains("Med Kit", ((TMPro.TextMeshProUGUI)Host.Scene.Get(s.Game.hud.ui_BundleSale, "itemTitle")).text);
    }

    [Fact]
    public void RewardedAdGivesAFreeGemKeptInTheGlobalSave()
    {
        string folder = Folder();
        Session s = Start(folder).NewGame();
        // 121 s is just past the two minutes after launch at which the free gem becomes clickable.
        Idle(s, 121);
        Assert.True(ServerController.IsUpdated);
        GameObject gem = s.scene.Named("Promotion.FreeGemClick")[0];
        Assert.True(gem.activeSelf);
        s.Do("click Promotion.FreeGemClick", "wait 2");
        Assert.False(gem.activeSelf);
        Assert.Equal(1, s.Game.diamond.Count);
        Assert.Equal("1", s.Game.hud.ui_Diamonds.text);

        // A new Start on the same folder shows the gem before any character is loaded, so the
        // count is kept in the global save.
        Assert.Equal(1, Start(folder).Game.diamond.Count);
    }

    [Fact]
    public void GiftWheelGivesOneFreeSpinADay()
    {
        string folder = Folder();
        Session s = Idle(Start(folder), 121);
        // After idling, the wheel is offered but stays hidden on the menu until a game starts.
        Assert.False(s.Game.hud.ui_GiftSpin.Active, "offered on the menu, shown in play");
        Assert.True(s.NewGame().Game.hud.ui_GiftSpin.Active);
        s.Do("click GiftSpin.Spin", "wait 4");
        string result = ((TMPro.TextMeshProUGUI)Host.Scene.Get(s.Game.hud.ui_GiftSpin, "resultText")).text;
        // The gift won is found by matching the result text against the titles of day 0's gifts.
        ObjectAsset gift = s.Game.spin.gifts.days[0].gifts.Select(g => g.gift).First(g => result.Contains(g.Title));
        int owned = Owned(s, gift);
        Assert.True(owned > 0);

        s.Do("click GiftSpin.Spin");
        s.Game.spin.ShowSpin();
        // Spinning again the same day, even after ShowSpin reopens the wheel, leaves the count
        // unchanged.
        s.Do("click GiftSpin.Spin", "wait 4");
        Assert.Equal(owned, Owned(s, gift));

        int all = s.Game.hotkey.itemsList.items.Sum(i => Owned(s, i));
        s.Do("click GiftSpin.WatchAd", "wait 1.5", "click GiftSpin.Spin", "wait 4");
        Assert.True(s.Game.hotkey.itemsList.items.Sum(i => Owned(s, i)) > all, "an ad buys one more spin");

        // Loading the same save again on the same day after idling does not show the wheel.
        Session again = Idle(Start(folder), 121).Do("click MainMenu.Play", "click CharacterSelect.Slot1", "wait 2");
        Assert.False(again.Game.hud.ui_GiftSpin.Active, "no second free spin the same day");
    }

    [Fact]
    public void GiftWheelDropsTheWholeGiftWhenTheBackpackIsFull()
    {
        Session s = Idle(Start(), 121).NewGame();
        ObjectAsset sword = Item(s, "Wooden Sword"), wood = Item(s, "Wood");
        // AddToInventory returns -1 once the backpack is full, so the gift cannot go into it.
        while (s.Game.inventory.AddToInventory(sword, 1) != -1) { }
        UnityEngine.Random.InitState(1);  // the wheel lands on Wood x10
        s.Do("click GiftSpin.Spin", "wait 4");
        Objects dropped = Object.FindObjectsOfType<Objects>().Single(l => l.asset == wood);
        // All 10 items land in a single dropped Objects, not split into several.
        Assert.Equal(10, (int)(CodeStage.AntiCheat.ObscuredTypes.ObscuredInt)Host.Scene.Get(dropped, "_quantity"));
    }

    [Fact]
    public void ItemShopPanelShowsTheItemsAndTheSelectedOnesInfoAndGivesNothing()
    {
        Session s = Start().NewGame();
        // Equip on the selected item changes nothing, and the helmet slot stays empty.
        s.Do("click Hud.Shop", "click ShopSlot_1", "click ItemInfo.Equip");
        Assert.True(s.Game.hud.ui_Shop.Active);
        // The panel makes one slot for each entry of DefaultList.
        Assert.Equal(s.Game.iap.DefaultList.Length, s.Game.hud.ui_Shop.ShopSlotCount);
        Assert.Contains("Iron Helmet", ((TMPro.TextMeshProUGUI)Host.Scene.Get(s.Game.hud.ui_ItemInfo, "title")).text);
        Assert.Null(s.Game.equipment.GetEquipmentSlot(EquipmentController.HELMET).item);
        s.Do("click Hud.Shop");
        Assert.False(s.Game.hud.ui_Shop.Active);
    }

    [Fact]
    public void ItemShopKeepsTheChosenSlotSelectedAndReopenedSlotsListenOnce()
    {
        Session s = Start().NewGame();
        s.Do("click Hud.Shop", "click ShopSlot_1");
        // Reads the private selectedMark of a slot's UI_ShopSlot to see whether it is marked.
        System.Func<int, bool> selected = i => ((GameObject)Host.Scene.Get(s.scene.Named("ShopSlot_" + i)[0].GetComponent<UI_ShopSlot>(), "selectedMark")).activeSelf;
        Assert.False(selected(0));
        Assert.True(selected(1));

        // Four toggles close and reopen the open shop twice, so it ends open.
        s.Do("click Hud.Shop", "click Hud.Shop", "click Hud.Shop", "click Hud.Shop");
        Assert.False(selected(1), "a reopened shop shows no selection");
        InventorySlot item = ((System.Collections.Generic.List<InventorySlot>)Host.Scene.Get(s.Game.shop, "shopSlots"))[1];
        // After two reopenings the second shop slot's onChange still has one handler, so reopening
        // does not add listeners again.
        Assert.Single(((System.Delegate)Host.Scene.Get(item, "onChange")).GetInvocationList());
    }
}
