using System.Linq;
using UnityEngine;
using Xunit;

public class InventoryTests
{
    internal static ItemAsset Item(Session s, string name)
    {
        return s.Game.hotkey.itemsList.items.First(i => i.name == name);
    }

    static InventorySlot Bag(Session s, int i) { return s.Game.inventory.GetInventorySlot(i); }

    static InventorySlot Bar(Session s, int i) { return s.Game.hotkey.GetInventorySlot(i); }

    static int Defense(Session s) { return (CodeStage.AntiCheat.ObscuredTypes.ObscuredInt)Host.Scene.Get(s.Game.player, "defense"); }

    // Loot dropped where the player stands, as a monster's or a tree's drop lands.
    static void Drop(Session s, string name)
    {
        s.Game.map.LootSpawn(s.Game.player.transform.position, Item(s, name), false);
        s.Do("wait 0.3");
    }

    [Fact]
    public void LootStacksOnTheHotbarElseGoesToTheBackpackAndStaysOnTheGroundWhenBothAreFull()
    {
        Session s = new Session().NewGame();
        s.Game.inventory.AddToInventory(Item(s, "Wood"), 2);
        s.Do("click Hud.Inventory", "drag Inventory.Slot1 HotKeys.Slot3", "click Hud.Inventory");
        Drop(s, "Wood");
        Drop(s, "Apple");
        Assert.Equal(3, Bar(s, 2).Quantity);
        Assert.Equal("Apple", Bag(s, 0).item.name);
        Assert.Null(Bag(s, 1).item);

        for (int i = 1; i < Definitions.MAXSLOTS; i++) s.Game.inventory.AddToInventory(Item(s, "Iron Helmet"), 1);
        Drop(s, "Stone");
        Assert.Contains("[message] Inventory is full", s.Output);
        Assert.Single(Object.FindObjectsOfType<LootItem>(), l => l.asset.name == "Stone");
        Drop(s, "Apple");
        Assert.Equal(2, Bag(s, 0).Quantity);
    }

    [Fact]
    public void ItemsMoveByDragBetweenBackpackHotbarAndBodyAndARepairKitMendsAWornWeapon()
    {
        Session s = new Session().NewGame();
        InventoryController bag = s.Game.inventory;
        bag.AddToInventory(Item(s, "Wood"), 5);
        bag.AddToInventory(Item(s, "Wood"), 99);
        bag.AddToInventory(Item(s, "Wooden Sword"), 1);
        bag.AddToInventory(Item(s, "Repair Kit"), 2);
        bag.AddToInventory(Item(s, "Iron Helmet"), 1);
        Bag(s, 2).DecreaseLife();
        Bag(s, 2).DecreaseLife();
        s.Do("click Hud.Inventory", "drag Inventory.Slot1 HotKeys.Slot1", "drag Inventory.Slot3 HotKeys.Slot2", "drag Inventory.Slot2 HotKeys.Slot1");
        Assert.Equal(99, Bar(s, 0).Quantity);
        Assert.Equal(5, Bag(s, 1).Quantity);
        s.Do("drag HotKeys.Slot1 Inventory.Slot7", "drag Inventory.Slot2 Inventory.Slot7", "drag HotKeys.Slot2 HotKeys.Slot4");
        Assert.Equal(5, Bag(s, 6).Quantity);
        Assert.Equal(99, Bag(s, 1).Quantity);
        Assert.Equal("Wooden Sword", Bar(s, 3).item.name);

        int worn = Bar(s, 3).ItemLife;
        s.Do("drag Inventory.Slot4 HotKeys.Slot4");
        Assert.Equal(worn + 2, Bar(s, 3).ItemLife);
        Assert.Equal(1, Bag(s, 3).Quantity);

        s.Do("drag Inventory.Slot5 Equipment.Armor", "click HotKeys.Slot4", "screen");
        Assert.Equal("Iron Helmet", s.Game.equipment.GetEquipmentSlot(EquipmentController.HELMET).item.name);
        Assert.Contains("[message] Equipped Iron Helmet", s.Output);
        Assert.Contains("sprite=<Wooden Sword>", s.Output);
        Assert.Contains("helmetSprite=<Iron Helmet>", s.Output);
    }

    [Fact]
    public void TheHeroWearsHelmetArmourTwoAccessoriesAndArrowsButCannotTakeOffACursedRing()
    {
        Session s = new Session().NewGame();
        foreach (string name in new[] { "Iron Helmet", "Iron Armor", "Wooden Shield", "Ring of Vigor", "Cursed Ring" })
            s.Game.inventory.AddToInventory(Item(s, name), 1);
        s.Game.inventory.AddToInventory(Item(s, "Arrow"), 10);
        s.Do("click Hud.Inventory");
        for (int i = 1; i <= 4; i++) s.Do("click Inventory.Slot" + i, "click ItemInfo.Equip");
        s.Do("click Inventory.Slot6", "click ItemInfo.Equip", "screen");
        EquipmentController body = s.Game.equipment;
        Assert.Equal(new[] { "Iron Helmet", "Iron Armor", "Wooden Shield", "Ring of Vigor", "Arrow" }, Enumerable.Range(0, 5).Select(i => body.GetEquipmentSlot(i).item.name));
        Assert.Equal(10, body.GetEquipmentSlot(EquipmentController.QUIVER).Quantity);
        Assert.Equal(4, Defense(s));
        Assert.Contains("armorSprite=<Iron Armor.Body>", s.Output);

        s.Do("click Equipment.Accessory2", "click Inventory.Slot5", "click ItemInfo.Equip");
        Assert.Equal("Cursed Ring", body.GetEquipmentSlot(EquipmentController.ACCESSORY2).item.name);
        Assert.Equal(3, Defense(s));
        s.Do("click Equipment.Accessory2", "click Inventory.Slot5", "click ItemInfo.Equip");
        Assert.Equal("Cursed Ring", body.GetEquipmentSlot(EquipmentController.ACCESSORY2).item.name);
        Assert.Contains("[message] Unable to remove cursed item", s.Output);
        Assert.Equal("Wooden Shield", body.GetEquipmentSlot(EquipmentController.ACCESSORY).item.name);
        Assert.Equal("Ring of Vigor", Bag(s, 0).item.name);

        while (s.Game.inventory.AddToInventory(Item(s, "Iron Helmet"), 1) != -1) { }
        s.Do("click Equipment.Helmet");
        Assert.Equal("Iron Helmet", body.GetEquipmentSlot(EquipmentController.HELMET).item.name);
        s.Do("click Inventory.Slot2", "click Hud.Trash");
        Assert.Null(Bag(s, 1).item);
        s.Do("click Equipment.Helmet");
        Assert.Null(body.GetEquipmentSlot(EquipmentController.HELMET).item);
        Assert.Equal(2, Defense(s));
    }
}
