/*
 * Checks crafting through the inventory UI and directly on recipe assets, using Item and Give from
 * InventoryTests. The first two tests script clicks and drags in a new game and read the log and
 * the "screen" dump. The third fills bare InventorySlot arrays and asks a table recipe whether
 * they are enough.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class CraftingTests
{
    static ItemAsset Item(Session s, string name) { return InventoryTests.Item(s, name); }

    static void Give(Session s, string name, int qty = 1) { InventoryTests.Give(s, name, qty); }

    [Fact]
    public void ADiscoveredRecipeIsCraftedFromBackpackAndHotbarAndStaysKnown()
    {
        Session s = new Session().NewGame();
        Give(s, "Wood", 2);
        Give(s, "Stone");
        // Wood with Stone in the crafting grid matches no recipe. Wood alone then discovers the
        // Crafting Table, whose cost shows as "Wood 0/5", so crafting it at once fails on
        // materials.
        s.Do("click Hud.Inventory", "drag Inventory.Slot1 Crafting.Slot1", "drag Inventory.Slot2 Crafting.Slot2", "click Crafting.Discover");
        Assert.Contains("[message] Nothing happened", s.Output);
        s.Do("drag Crafting.Slot2 Inventory.Slot2", "click Crafting.Discover", "click Crafting.Recipe1", "click Crafting.Craft", "screen");
        Assert.Contains("[message] Discovered Crafting Table", s.Output);
        Assert.Contains("materials: \"Wood 0/5\"", s.Output);
        Assert.Contains("[message] Missing required materials", s.Output);

        s.Do("click Hud.Inventory");
        // This makes 100 Wood in all, part of it dragged to the hotbar. The 5-Wood craft leaves 0
        // in the backpack and 95 on the hotbar, so the cost is drawn across both.
        Give(s, "Wood", 98);
        s.Do("click Hud.Inventory", "drag Inventory.Slot3 HotKeys.Slot1", "click Crafting.Recipe1", "click Crafting.Craft");
        Assert.Equal("Crafting Table", s.Game.inventory.GetInventorySlot(0).item.name);
        Assert.Equal(new[] { 0, 95 }, new[] { s.Game.inventory.GetQuantityOf(Item(s, "Wood")), s.Game.hotkey.GetQuantityOf(Item(s, "Wood")) });
        Assert.Contains("[message] +2 EXP", s.Output);

        // After a return to the menu and a reload of slot 1, the discovery is kept: DiscoveredList
        // holds recipe 1 and the book's title counts 1.
        s.Do("click Hud.Inventory", "click Hud.Menu", "click Menu.ReturnToMenu", "click Confirm.Yes", "wait 1", "click MainMenu.Play", "click CharacterSelect.Slot1", "wait 2");
        s.Do("click Hud.Inventory", "click InventoryMenu.CraftableList", "screen");
        Assert.Equal(new[] { 1 }, s.Game.craftable.DiscoveredList);
        Assert.Contains("title: \"Recipes Discovered 1\"", s.Output);
    }

    [Fact]
    public void APlacedCraftingTableShowsItsOwnRecipesUnderItsTitle()
    {
        Session s = new Session().NewGame();
        Give(s, "Crafting Table");
        Give(s, "Wood", 9);
        s.Do("click Hud.Inventory", "drag Inventory.Slot1 HotKeys.Slot1", "drag Inventory.Slot2 HotKeys.Slot2", "click Hud.Inventory");
        // Table and Wood go on hotbar slots 1 and 2. With the table selected, a short move up and
        // an attack tap place it. A tap with Wood selected then opens the table's own recipe list.
        s.Do("click HotKeys.Slot1", "move 0 1", "wait 0.1", "move 0 0", "down Hud.Attack", "up Hud.Attack", "wait 0.5", "click HotKeys.Slot2", "down Hud.Attack", "up Hud.Attack", "screen");
        Assert.Contains("title: \"Crafting Table\"", s.Output);
        Assert.Contains("Crafting.Recipe1: <Wooden Axe>", s.Output);
        Assert.Matches(@"Crafting\.Recipe\d+: <Cursed Ring>", s.Output);
        // Crafting the axe puts it in backpack slot 0 and takes 3 Wood from the hotbar stack (9 →
        // 6).
        s.Do("click Crafting.Recipe1", "click Crafting.Craft");
        Assert.Equal("Wooden Axe", s.Game.inventory.GetInventorySlot(0).item.name);
        Assert.Equal(6, s.Game.hotkey.GetInventorySlot(1).Quantity);
        // The hand panel after the table's: closed, and after a tap on the table with the menu open on another tab.
        s.Do("click Hud.Inventory", "click Hud.Inventory", "click InventoryMenu.Level", "wait 0.5", "down Hud.Attack", "up Hud.Attack", "click Hud.Inventory", "screen");
        // Only the text after the last "Hand Crafting" header is searched, so the table panel's
        // recipe lines printed earlier don't count.
        Assert.DoesNotContain("Crafting.Recipe", s.Output.Substring(s.Output.LastIndexOf("Hand Crafting")));
    }

    [Fact]
    public void EasyCraftMatchesTheKindsOfMaterialsWhateverTheirAmounts()
    {
        Session s = new Session();
        CraftingRecipeAsset pickaxe = ((MachineAsset)Item(s, "Crafting Table")).customCraftList.items.First(r => r.productAsset.name == "Iron Pickaxe");
        InventorySlot[] slots = Enumerable.Range(0, 3).Select(i => new InventorySlot()).ToArray();
        slots[0].UpdateItem(Item(s, "Iron Bar"), 2, new ItemProperties());
        // With true, only the kinds of material must match. Iron Bar alone fails, while Iron Bar
        // and Wood at amounts 2, 2, 1 pass. The strict check fails on those amounts until the
        // first Iron Bar stack rises from 2 to 3.
        Assert.False(pickaxe.CanCraftFromThese(slots, true));
        slots[1].UpdateItem(Item(s, "Wood"), 2, new ItemProperties());
        slots[2].UpdateItem(Item(s, "Iron Bar"), 1, new ItemProperties());
        Assert.True(pickaxe.CanCraftFromThese(slots, true));
        Assert.False(pickaxe.CanCraftFromThese(slots));
        slots[0].AddQty(1);
        Assert.True(pickaxe.CanCraftFromThese(slots));
        // RecipeContains gives 2 for Wood and -1 for Gem, which the recipe lacks.
        Assert.Equal(2, pickaxe.RecipeContains(Item(s, "Wood").id));
        Assert.Equal(-1, pickaxe.RecipeContains(Item(s, "Gem").id));
    }
}
