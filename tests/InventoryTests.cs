/*
 * Covers the backpack, the hotbar and the worn equipment through scripted clicks and drags and
 * direct controller calls. Item finds an asset by name in the hotbar's item list, and Give adds it
 * to the backpack. Bag, Bar and Worn take 0-based indices while UI names count from 1, so
 * Inventory.Slot3 is Bag(s, 2). Slots flattens every slot into one string, so a save-and-reload
 * can be compared exactly. Most scenarios turn on the stack size 99 and the backpack's MAXSLOTS
 * slots.
 */
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

public class InventoryTests
{
    internal static ItemAsset Item(Session s, string name) { return s.Game.hotkey.itemsList.items.First(i => i.name == name); }

    internal static void Give(Session s, string name, int qty = 1) { s.Game.inventory.AddToInventory(Item(s, name), qty); }

    static InventorySlot Worn(Session s, int i) { return s.Game.equipment.GetEquipmentSlot(i); }

    static InventorySlot Bag(Session s, int i) { return s.Game.inventory.GetInventorySlot(i); }

    static InventorySlot Bar(Session s, int i) { return s.Game.hotkey.GetInventorySlot(i); }

    /// <summary>
    /// Reads the player's "defense" field through Host.Scene.Get. The field holds an ObscuredInt,
    /// which is converted to int on return.
    /// </summary>
    static int Defense(Session s) { return (ObscuredInt)Host.Scene.Get(s.Game.player, "defense"); }

    // Loot dropped at the player's feet, as a drop lands.
    static void Drop(Session s, string name)
    {
        s.Game.map.LootSpawn(s.Game.player.transform.position, Item(s, name), false);
        // The wait lets the drop be picked up before the caller inspects slots.
        s.Do("wait 0.3");
    }

    [Fact]
    public void LootStacksOnTheHotbarElseGoesToTheBackpackElseStaysOnTheGround()
    {
        Session s = new Session().NewGame();
        Give(s, "Wood", 2);
        // The 2 Wood move to hotbar slot 3, so a dropped Wood stacks there (2 → 3). The Apple has
        // no hotbar stack and takes the now-empty backpack slot 0.
        s.Do("click Hud.Inventory", "drag Inventory.Slot1 HotKeys.Slot3", "click Hud.Inventory");
        Drop(s, "Wood");
        Drop(s, "Apple");
        Assert.Equal(3, Bar(s, 2).Quantity);
        Assert.Equal("Apple", Bag(s, 0).item.name);

        // MAXSLOTS - 1 helmets, one per slot, fill every slot after the Apple. The Stone then has
        // no place and stays as the only Stone loot, yet a second Apple still stacks (1 → 2).
        for (int i = 1; i < Definitions.MAXSLOTS; i++) Give(s, "Iron Helmet");
        Drop(s, "Stone");
        Assert.Contains("[message] Inventory is full", s.Output);
        Assert.Single(Object.FindObjectsOfType<LootItem>(), l => l.asset.name == "Stone");
        Drop(s, "Apple");
        Assert.Equal(2, Bag(s, 0).Quantity);
    }

    [Fact]
    public void DragStacksOrSwapsSlotsAndARepairKitMendsAWeapon()
    {
        Session s = new Session().NewGame();
        // Wood 5 then 99 fills slot 0 to 99 and leaves 5 in slot 1. Sword, Repair Kits and helmet
        // take slots 2 to 4, and the sword is worn down twice.
        Give(s, "Wood", 5);
        Give(s, "Wood", 99);
        Give(s, "Wooden Sword");
        Give(s, "Repair Kit", 2);
        Give(s, "Iron Helmet");
        Bag(s, 2).DecreaseLife();
        Bag(s, 2).DecreaseLife();
        // Dropping the 5 Wood onto the full 99 on the hotbar leaves both stacks as they were.
        s.Do("click Hud.Inventory", "drag Inventory.Slot1 HotKeys.Slot1", "drag Inventory.Slot3 HotKeys.Slot2", "drag Inventory.Slot2 HotKeys.Slot1");
        Assert.Equal(new[] { 99, 5 }, new[] { Bar(s, 0).Quantity, Bag(s, 1).Quantity });
        // Dropping the 5 onto the 99 in backpack slot 7 swaps them, so slot 2 gets 99 and slot 7
        // gets 5. The sword then moves from hotbar slot 2 to slot 4.
        s.Do("drag HotKeys.Slot1 Inventory.Slot7", "drag Inventory.Slot2 Inventory.Slot7", "drag HotKeys.Slot2 HotKeys.Slot4");
        Assert.Equal(new[] { 99, 5 }, new[] { Bag(s, 1).Quantity, Bag(s, 6).Quantity });
        Assert.Equal("Wooden Sword", Bar(s, 3).item.name);

        int worn = Bar(s, 3).ItemLife;
        // A Repair Kit dropped on the sword restores 2 life and uses one of the two kits.
        s.Do("drag Inventory.Slot4 HotKeys.Slot4");
        Assert.Equal(worn + 2, Bar(s, 3).ItemLife);
        Assert.Equal(1, Bag(s, 3).Quantity);

        // The helmet dropped on the Armor slot lands in the HELMET slot. The screen shows the held
        // sword and the helmet sprite.
        s.Do("drag Inventory.Slot5 Equipment.Armor", "click HotKeys.Slot4", "screen");
        Assert.Equal("Iron Helmet", Worn(s, EquipmentController.HELMET).item.name);
        Assert.Contains("sprite=<Wooden Sword>", s.Output);
        Assert.Contains("helmetSprite=<Iron Helmet>", s.Output);
    }

    [Fact]
    public void WornItemsSetDefenceAndACursedRingStaysOn()
    {
        Session s = new Session().NewGame();
        foreach (string name in new[] { "Iron Helmet", "Iron Armor", "Wooden Shield", "Ring of Vigor", "Cursed Ring" }) Give(s, name);
        Give(s, "Arrow", 10);
        s.Do("click Hud.Inventory");
        // Equipping backpack slots 1 to 4, then slot 6 with the Arrows (the Cursed Ring is in slot
        // 5), fills the five worn slots in order and gives 4 defence.
        for (int i = 1; i <= 4; i++) s.Do("click Inventory.Slot" + i, "click ItemInfo.Equip");
        s.Do("click Inventory.Slot6", "click ItemInfo.Equip", "screen");
        Assert.Equal(new[] { "Iron Helmet", "Iron Armor", "Wooden Shield", "Ring of Vigor", "Arrow" }, Enumerable.Range(0, 5).Select(i => Worn(s, i).item.name));
        Assert.Equal(4, Defense(s));
        Assert.Contains("armorSprite=<Iron Armor.Body>", s.Output);

        // With Accessory2 selected, the Cursed Ring swaps out the Ring of Vigor (defence 4 → 3),
        // which goes to the free backpack slot 0. Trying to swap it back is refused.
        s.Do("click Equipment.Accessory2", "click Inventory.Slot5", "click ItemInfo.Equip");
        Assert.Equal("Cursed Ring", Worn(s, EquipmentController.ACCESSORY2).item.name);
        Assert.Equal(3, Defense(s));
        s.Do("click Equipment.Accessory2", "click Inventory.Slot5", "click ItemInfo.Equip");
        Assert.Contains("[message] Unable to remove cursed item", s.Output);
        Assert.Equal("Ring of Vigor", Bag(s, 0).item.name);

        // AddToInventory returns -1 once nothing fits, so the loop fills the backpack and a tap
        // can't unequip the helmet. Trashing slot 2 frees a place, and the next tap removes it
        // (defence 3 → 2).
        while (s.Game.inventory.AddToInventory(Item(s, "Iron Helmet"), 1) != -1) { }
        s.Do("click Equipment.Helmet");
        Assert.Equal("Iron Helmet", Worn(s, EquipmentController.HELMET).item.name);
        s.Do("click Inventory.Slot2", "click Hud.Trash");
        Assert.Null(Bag(s, 1).item);
        s.Do("click Equipment.Helmet");
        Assert.Null(Worn(s, EquipmentController.HELMET).item);
        Assert.Equal(2, Defense(s));
    }

    [Fact]
    public void ItemInfoTrashWithConfirmationAndCoins()
    {
        Session s = new Session().NewGame();
        InventoryController bag = s.Game.inventory;
        Give(s, "Wood", 3);
        Give(s, "Ring of Vigor");
        Give(s, "Wooden Shield");
        Give(s, "Gem", 3);
        s.Do("click Hud.Inventory", "click Inventory.Slot2", "screen");
        Assert.Contains("title: \"<color=#858585FF>Ring of Vigor</color>\"", s.Output);
        Assert.Contains("desc: \"Regenerates health.", s.Output);
        // Trash on the ring is cancelled with No. Wood in slot 1 is trashed with no prompt, while
        // the ring needs Confirm.Yes.
        s.Do("click Hud.Trash", "click Confirm.No", "click Inventory.Slot1", "click Hud.Trash");
        Assert.Null(Bag(s, 0).item);
        Assert.Equal("Ring of Vigor", Bag(s, 1).item.name);
        s.Do("click Inventory.Slot2", "click Hud.Trash", "click Confirm.Yes");
        Assert.Null(Bag(s, 1).item);

        // The shield and 3 Gems go to hotbar slots 1 and 2, and deleting the shield asks for
        // confirmation. Selling the Gems gives 60 coins, and the Wooden Sword in shop slot 0 costs
        // 50, leaving 10.
        s.Do("drag Inventory.Slot3 HotKeys.Slot1", "drag Inventory.Slot4 HotKeys.Slot2", "drag HotKeys.Slot1 Hud.Delete", "click Confirm.Yes");
        Assert.Null(Bar(s, 0).item);
        s.Do("click InventoryMenu.IAP", "drag HotKeys.Slot2 IAP.Sell");
        Assert.Equal(60, bag.GetCurrency);
        s.Do("click ShopSlot_0", "click IAP.Buy", "screen");
        Assert.Equal(10, bag.GetCurrency);
        Assert.Equal("Wooden Sword", Bag(s, 0).item.name);
        Assert.Contains("coins: \"10\"", s.Output);
    }

    static string Slots(Session s)
    {
        // Backpack, then the 9 hotbar slots, then the 5 worn slots, joined by ';'. An empty slot
        // gives "-"; any other gives name, quantity, life/max HP and enchant value.
        return string.Join(";", Enumerable.Range(0, Definitions.MAXSLOTS).Select(i => Bag(s, i)).Concat(Enumerable.Range(0, 9).Select(i => Bar(s, i))).Concat(Enumerable.Range(0, 5).Select(i => Worn(s, i)))
            .Select(x => x.item == null ? "-" : x.item.name + " " + x.Quantity + " " + x.ItemLife + "/" + x.properties.MaxHP + " " + x.EnchantValue));
    }

    [Fact]
    public void BackpackHotbarBodyAndCoinsLoadBackExactly()
    {
        Session s = new Session().NewGame();
        InventoryController bag = s.Game.inventory;
        foreach (string name in new[] { "Gem", "Wooden Sword", "Iron Armor", "Cursed Ring" }) Give(s, name);
        Give(s, "Wood", 7);
        // Selling the Gem in slot 0 gives 20 coins. The sword, now in slot 1, is worn once and
        // enchanted by 2, so its entry reads "Wooden Sword 1 59/60 2".
        bag.SellItem(Bag(s, 0));
        Bag(s, 1).DecreaseLife();
        Bag(s, 1).Enchant(2);
        s.Do("click Hud.Inventory", "drag Inventory.Slot2 HotKeys.Slot5", "drag Inventory.Slot3 Equipment.Armor", "drag Inventory.Slot4 Equipment.Helmet", "click Hud.Inventory");
        string before = Slots(s);
        Assert.Equal(1, Defense(s));

        // After leaving to the menu and reloading slot 1, every slot, the 20 coins and the
        // recomputed defence of 1 must match.
        s.Do("click Hud.Menu", "click Menu.ReturnToMenu", "click Confirm.Yes", "wait 1", "click MainMenu.Play", "click CharacterSelect.Slot1", "wait 2");
        Assert.Equal(before, Slots(s));
        Assert.Equal(20, bag.GetCurrency);
        Assert.Equal(1, Defense(s));
        Assert.Contains("Sword 1 59/60 2", before);
    }

    [Fact]
    public void StacksFillToStackSizeAndRemovingReturnsWhatIsOwed()
    {
        Session s = new Session().NewGame();
        InventoryController bag = s.Game.inventory;
        ItemAsset wood = Item(s, "Wood");
        // 60 + 39 fills slot 0 to 99 and the last 1 starts slot 1. Each sword takes its own slot,
        // so the quantities read 99, 1, 1, 1.
        foreach (int n in new[] { 60, 39, 1 }) Give(s, "Wood", n);
        Give(s, "Wooden Sword");
        Give(s, "Wooden Sword");
        Assert.Equal(new[] { 99, 1, 1, 1 }, Enumerable.Range(0, 4).Select(i => Bag(s, i).Quantity));
        // The return value is the amount that couldn't be removed. Taking 50 from 100 comes out of
        // slot 0 (99 → 49) and returns 0. Taking 60 from the remaining 50 empties all Wood and
        // returns 10.
        Assert.Equal(0, bag.RemoveItemsFromInventory(wood, 50));
        Assert.Equal(49, Bag(s, 0).Quantity);
        Assert.Equal(10, bag.RemoveItemsFromInventory(wood, 60));
        Assert.Equal(0, bag.GetQuantityOf(wood));
    }
}
