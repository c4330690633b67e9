/*
 * Plays placed objects through the same input path a player uses: each Hit selects a hotbar slot
 * and presses attack on the cell in front. The constructor clears spawns and a 5×5 grass patch
 * around cell (30, 30) and then faces right, so Front points at (31, 30). Wait speeds up long
 * waits by coarsening the fixed step, and Reload goes through the menu, so tests can check what
 * the save keeps. Got counts items that are either held or lying as loot near the front cell.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// Placed objects, farming, machines, storage and treasure, played with the host's commands in a new game. Items are
// handed over as loot would be (into the backpack) and dragged onto the hotbar; the player stands on a cleared meadow.
public class PlaceablesTests
{
    readonly Session s;
    readonly GameController g;

    public PlaceablesTests()
    {
        s = new Session().NewGame();
        g = s.Game;
        // Setting every floor spawn's limit to zero keeps new spawns out of the cleared patch
        // during the long waits.
        foreach (FloorSpawnAsset f in g.world.spawnAssetList.spawns) f.limit = 0;
        for (int i = -2; i <= 2; i++)
            for (int j = -2; j <= 2; j++)
            {
                // i and j run from -2 to 2, giving the 25 cells from (28, 28) to (32, 32); each
                // becomes grass with its floor object erased, so nothing blocks placement.
                g.map.ChangeTileTo(30 + i, 30 + j, 0, (int)BrushType.Grass, false, true);
                g.map.floorObjectLayer[0].Erase(30 + i, 30 + j);
            }
        g.player.transform.position = new Vector3(30, 30, 0);
        Face(1, 0);
    }

    ObjectAsset A(int id) { return g.world.itemAssetList.Item(id); }
    /// <summary>
    /// Counts the backpack and the hotbar together, because Give may leave an item in either one.
    /// </summary>
    int Has(int id) { return g.inventory.GetQuantityOf(A(id)) + g.hotkey.GetQuantityOf(A(id)); }

    // The names the slots have on screen: backpack, hotbar, chest.
    string Bag(int i) { return g.hud.ui_Inventory.GetComponentsInChildren<UI_InventorySlot>(true).First(x => x.Index == i).name; }
    string Key(int i) { return g.hud.ui_HotKeys.GetComponentsInChildren<UI_HotKeySlot>(true).First(x => x.Index == i).name; }
    string Box(int i) { return g.hud.ui_Storage.GetComponentsInChildren<UI_StorageSlot>(true).First(x => x.Index == i).name; }

    void Give(int id, int qty, int hotkey = -1)
    {
        // The slot is looked up before adding so it names where the stack will land, either an
        // existing stack of the same item or an empty slot; with a hotkey given, the backpack is
        // opened, that slot is dragged onto the key, and the backpack is closed again.
        int slot = g.inventory.GetSameOrEmptySlot(A(id), qty);
        g.inventory.AddToInventory(A(id), qty);
        if (hotkey >= 0) s.Do("click Hud.Inventory", "drag " + Bag(slot) + " " + Key(hotkey), "click Hud.Inventory");
    }

    // Each (id, quantity) into the hotbar's slots in order.
    void Hotbar(params (int id, int qty)[] items) { for (int i = 0; i < items.Length; i++) Give(items[i].id, items[i].qty, i); }

    /// <summary>
    /// A short move sets the facing; stopping and waiting half a second lets the player settle
    /// before the next action.
    /// </summary>
    void Face(int x, int y) { s.Do("move " + x + " " + y, "move 0 0", "wait 0.5"); }
    /// <summary>
    /// Clicks the hotbar slot to select it, holds attack for 0.1 s, then waits 0.4 s before the
    /// next press.
    /// </summary>
    void Hit(int hotkey, int times = 1) { for (int i = 0; i < times; i++) s.Do("click " + Key(hotkey), "down Hud.Attack", "wait 0.1", "up Hud.Attack", "wait 0.4"); }
    /// <summary>
    /// A fixed step of 0.25 s makes long waits take fewer simulation steps; the finally block
    /// restores 1/30 s even when the wait throws.
    /// </summary>
    void Wait(int seconds) { Time.fixedStep = 0.25f; try { s.Do("wait " + seconds); } finally { Time.fixedStep = 1f / 30f; } }
    /// <summary>
    /// Saves by returning to the menu and then loads slot 1 again, so any objects found afterwards
    /// are fresh instances from the save.
    /// </summary>
    void Reload() { s.Do("click Hud.Menu", "click Menu.ReturnToMenu", "click Confirm.Yes", "wait 1", "click MainMenu.Play", "click CharacterSelect.Slot1", "wait 2"); }

    Vector2 Front()
    {
        Transform spot = (Transform)Host.Scene.Get(g.player.GetComponentInChildren<PlayerWeapon>(), "actionSpot");
        // Adds half a cell to the weapon's action spot before converting it to a map position,
        // giving the cell the next action will act on.
        return g.map.CurrentMap.GetMapPosition((Vector2)spot.position + new Vector2(.5f, .5f));
    }
    T At<T>() where T : Objects { return g.world.FindObjectByPosition(Front()) as T; }
    static object F(object o, string field) { return Host.Scene.Get(o, field); }
    // Loot lying next to the cell in front, or already picked up by the player standing there.
    int Got(params int[] ids) { return ids.Sum(Has) + Object.FindObjectsOfType<Objects>().Count(o => o.Alive && ids.Contains(o.asset.id) && (o is LootItem || !o.ShouldSave) && Vector2.Distance(o.MyPosition, Front()) < 2); }

    [Fact]
    public void ObjectIsPlacedWhereItMayStandUsedAndBrokenBackIntoLoot()
    {
        Hotbar((62, 1), (10, 1));
        // Water in the front cell must refuse placement, and the item stays held.
        g.map.ChangeTileTo(31, 30, 0, (int)BrushType.Water, false, true);
        Hit(0);
        Assert.Null(At<StorageBox>());
        Assert.Equal(1, Has(62));
        g.map.ChangeTileTo(31, 30, 0, (int)BrushType.Grass, false, true);
        Hit(0);
        Assert.NotNull(At<StorageBox>());
        Assert.Equal(0, Has(62));
        // Hit(8) on the box opens its storage panel; the Inventory click closes it before the box
        // is hit with the second hotbar item.
        Hit(8);
        Assert.True(g.hud.ui_Storage.Active);
        s.Do("click Hud.Inventory");
        // Three hits break the box, which must drop back as its own item.
        Hit(1, 3);
        Assert.Null(At<StorageBox>());
        Assert.Equal(1, Got(62));
    }

    [Fact]
    public void SeedGrowsOnSprinkledSoilIsFertilisedAndHarvested()
    {
        Hotbar((13, 1), (50, 1), (580, 1), (582, 1));
        // Two hits with the first item prepare the front cell so that the seed in the second slot
        // can be planted there.
        Hit(0, 2);
        Hit(1);
        PlantObject plant = At<PlantObject>();
        // The sprinkler goes into the cell above, and the player then turns back to the plant.
        Face(0, 1);
        Hit(3);
        Assert.NotNull(At<Sprinkler>());
        Face(1, 0);
        // With the sprinkler next to it, 21 s reach stage 1; the third item then moves the plant
        // to stage 2 at once.
        Wait(21);
        Assert.Equal(1, plant.Stage);
        Hit(2);
        Assert.Equal(2, plant.Stage);
        Wait(21);
        Assert.True((bool)F(plant, "harvestable"));
        Hit(8);
        Assert.False(plant.Alive);
        // Harvesting must yield at least two of the produce, held or lying nearby.
        Assert.True(Got(51) >= 2);
    }

    [Fact]
    public void SeedPickedUpOffAPlantLeavesThePlantOnTheMap()
    {
        Hotbar((13, 1), (50, 2));
        Hit(0, 2);
        Hit(1);
        // a seed lying in the plant's cell, at its edge by the next cell, where the player walks
        Vector2 plant = Front();
        // The seed is dropped at (0.05, 0.95) inside the plant's cell, near its top edge, so
        // walking up and then right passes over it.
        g.map.LootSpawn(plant + new Vector2(0.05f, 0.95f), A(50), false);
        s.Do("move 0 1", "wait 0.35", "move 1 0", "wait 0.35", "move 0 0", "wait 0.5");
        // Of the two seeds given, one was planted and one is picked up from the map, which makes
        // 2; the plant's tile must still be there.
        Assert.Equal(2, Has(50));
        Assert.NotNull(g.map.floorObjectLayer[0].GetTile(plant));
    }

    [Fact]
    public void GrowthPausesOffItsSoil()
    {
        Hotbar((13, 1), (50, 1), (15, 1));
        Hit(0, 2);
        Hit(1);
        PlantObject plant = At<PlantObject>();
        // Without water nothing grows: the stage stays 0 and the grow timer stays at zero.
        Wait(21);
        Assert.Equal(0, plant.Stage);
        Assert.Equal(0, (int)(CodeStage.AntiCheat.ObscuredTypes.ObscuredInt)F(plant, "currentGrowTime"));
        // After the third item is used, 11 s reach stage 1 on tilled soil, but the next 11 s must
        // add no stage.
        Hit(2);
        Wait(11);
        Assert.Equal(1, plant.Stage);
        Assert.Equal((int)BrushType.Tilled, g.map.GetTileBrush(Front()));
        Wait(11);
        Assert.Equal(1, plant.Stage);
    }

    [Fact]
    public void MachinesWorkTheirHoursIncubatorHatchesAndCampfireBurnsOut()
    {
        // Seven hotbar slots are filled in order; Give(1, 1) puts one more material into the
        // backpack only, and the machine must draw it from there.
        Hotbar((61, 1), (583, 1), (590, 1), (590, 1), (10, 1), (3, 2), (584, 1));
        Give(1, 1);
        Hit(0);
        Face(0, -1);
        Hit(2);
        // The first campfire is placed and broken at once; its timer must not later remove the
        // second campfire, which is placed on the left.
        Hit(4);
        Assert.Null(At<MachineObject>());
        Wait(5);
        Face(-1, 0);
        Hit(3);
        MachineObject campfire = At<MachineObject>();
        Face(0, 1);
        Hit(1);
        Hit(6);
        Face(1, 0);
        Hit(5);
        // The furnace takes its whole recipe: both of item 3 from the hotbar and the item 1 from
        // the backpack.
        Assert.Equal(0, Has(3) + Has(1));
        Wait(21);
        Hit(8);
        // After 21 s the furnace's output is taken with Hit(8).
        Assert.Equal(1, Got(4));
        Face(0, 1);
        Hit(8);
        // The incubator above must hatch exactly one live unit.
        Assert.Single(Object.FindObjectsOfType<HatchedUnit>().Where(u => u.Alive));
        // The broken campfire started 5 s before the new one, so a timer left over from it would
        // end the new campfire before this check, while the new campfire's own timer ends only
        // within the last 5 s.
        Wait(11);
        Assert.True(campfire.Alive, "the broken campfire's timer does not end the next one");
        Wait(5);
        Assert.False(campfire.Alive);
    }

    [Fact]
    public void MachineShortOfOneMaterialTakesNothing()
    {
        Hotbar((61, 1), (3, 3));
        // Three of item 3 but no item 1 leave the recipe short: nothing may be taken, and the bake
        // timer stays at zero.
        Hit(0);
        Hit(1);
        Assert.Contains("[message] " + Translations.kMissingRequired, s.Output);
        Assert.Equal(3, Has(3));
        Assert.Equal(0, (int)(CodeStage.AntiCheat.ObscuredTypes.ObscuredInt)F(At<MachineObject>(), "currentBakeTimeRemaining"));
        Give(1, 1);
        Hit(1);
        // Once item 1 is added, the bake takes two of item 3 and the item 1, and the timer starts.
        Assert.Equal(1, Has(3));
        Assert.Equal(0, Has(1));
        Assert.True((int)(CodeStage.AntiCheat.ObscuredTypes.ObscuredInt)F(At<MachineObject>(), "currentBakeTimeRemaining") > 0);
    }

    [Fact]
    public void FeederIsFilledUpToFull()
    {
        Hotbar((586, 1), (51, 5));
        Hit(0);
        // Four uses with five held: the feeder takes three, refuses the fourth with the full
        // message, and two remain.
        Hit(1, 4);
        Assert.Equal(3, (int)(CodeStage.AntiCheat.ObscuredTypes.ObscuredInt)F(At<FeederObject>(), "feed"));
        Assert.Equal(2, Has(51));
        Assert.Contains("[message] " + Translations.kFeederIsFull, s.Output);
    }

    [Fact]
    public void StorageBoxAndShowcaseKeepTheirSlots()
    {
        Hotbar((62, 1), (587, 1), (1, 5));
        Give(5, 2);
        Hit(0);
        Face(0, 1);
        Hit(1);
        Face(1, 0);
        Hit(8);
        // Hotbar key 2 goes into box slot 0, backpack slot 0 (the two of item 5 from Give) into
        // box slot 1, and that stack back onto hotbar key 3.
        s.Do("drag " + Key(2) + " " + Box(0), "drag " + Bag(0) + " " + Box(1), "drag " + Box(1) + " " + Key(3), "click Hud.Inventory");
        Assert.Equal(2, g.hotkey.GetQuantityOf(A(5)));
        Face(0, 1);
        Hit(8);
        // The item dragged into the showcase must appear as its sprite.
        s.Do("drag " + Key(3) + " " + Box(0), "click Hud.Inventory");
        Assert.Equal("Gem", ((SpriteRenderer)F(At<Showcase>(), "showItem")).sprite.name);
        Reload();
        // After Reload the objects are new instances, so they are found by type instead of through
        // the earlier references.
        Assert.Equal("Gem", ((SpriteRenderer)F(Object.FindObjectsOfType<Showcase>().Single(b => b.Alive), "showItem")).sprite.name);
        // The Showcase has to be excluded because it is also a StorageBox and would match too.
        InventorySlot[] box = Object.FindObjectsOfType<StorageBox>().Single(b => b.Alive && !(b is Showcase)).Slots;
        Assert.Equal(A(1), box[0].item);
        Assert.Equal(5, box[0].Quantity);
    }

    [Fact]
    public void LockedChestShowsItsLootAndOpensWithItsKey()
    {
        Hotbar((588, 1), (589, 1));
        Hit(0);
        Hit(8);
        Assert.True(g.hud.ui_Treasure.Active);
        s.Do("click TreasureChest.Close");
        Hit(1);
        Assert.Equal(0, Has(589));
        Assert.Null(At<TreasureChest>());
        // Using the key consumes it and replaces the chest with its loot.
        Assert.True(Got(75, 584) > 0);
    }

    [Fact]
    public void LockedChestWithNoDropsOpensWithItsKey()
    {
        // the chest asset loads with no drops
        LockedTreasureAsset chest = (LockedTreasureAsset)A(588);
        chest.drops = new ItemDrop[0];
        chest.lootTable = null;
        // OnEnable is invoked by hand so the asset runs its setup again on the emptied fields; the
        // chest must still open and take the key.
        typeof(LockedTreasureAsset).GetMethod("OnEnable", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(chest, null);
        Hotbar((588, 1), (589, 1));
        Hit(0);
        Hit(1);
        Assert.Equal(0, Has(589));
        Assert.Null(At<TreasureChest>());
    }

    [Fact]
    public void ResurrectionStoneIsOneAndTheHeroRespawnsThereAdChestBreaksIntoLoot()
    {
        Hotbar((581, 1), (581, 1), (75, 1));
        Hit(0);
        Vector2 stone = At<ResurrectionStone>().MyPosition;
        Face(0, 1);
        Hit(1);
        // A second stone is refused with the cap message and stays held.
        Assert.Contains("[message] " + Translations.kResStoneCap, s.Output);
        Assert.Equal(1, Has(581));
        Hit(2);
        // The third item is placed and then broken open into loot.
        Hit(8);
        Assert.Null(At<AdChest>());
        Assert.True(Got(1, 2, 5, 31) > 0);
        g.player.TakeDamage(1000, null);
        // Four seconds let the game-over screen appear; respawning puts the hero on the stone and
        // uses it up, so ResStone is null afterwards.
        Wait(4);
        s.Do("click Gameover.Respawn", "wait 1");
        Assert.True(Vector2.Distance(stone, g.player.transform.position) < 0.5f);
        Assert.Null(g.world.ResStone);
    }

    [Fact]
    public void PlantAndMachineAreRestoredMidWork()
    {
        Hotbar((13, 1), (50, 1), (15, 1), (61, 1), (3, 2));
        Give(1, 1);
        Hit(0, 2);
        Hit(1);
        Hit(2);
        Face(0, 1);
        Hit(3);
        Hit(4);
        // Waiting 9 s leaves both objects mid-work before the save; after reload the plant must
        // still be at stage 1, and the furnace must have 1–5 s left with its recipe kept,
        // finishing within the next 6 s.
        Wait(9);
        Reload();
        Face(1, 0);
        Assert.Equal(1, At<PlantObject>().Stage);
        Face(0, 1);
        MachineObject furnace = At<MachineObject>();
        int left = (int)(CodeStage.AntiCheat.ObscuredTypes.ObscuredInt)F(furnace, "currentBakeTimeRemaining");
        Assert.InRange(left, 1, 5);
        Assert.NotNull(F(furnace, "currentRecipe"));
        Wait(6);
        Hit(8);
        Assert.Equal(1, Got(4));
    }

    [Fact]
    public void MachinesAtCellsOfTheSameDigitsBothComeBack()
    {
        Give(61, 2, 0);
        // cells whose x and y digits join the same way: 10|15 and 101|5
        foreach ((int x, int y) in new[] { (10, 15), (101, 5) })
        {
            g.map.ChangeTileTo(x, y, 0, (int)BrushType.Grass, false, true);
            g.map.floorObjectLayer[0].Erase(x, y);
            // Standing one cell to the left and facing right puts the front cell at (x, y).
            g.player.transform.position = new Vector3(x - 1, y, 0);
            Hit(0);
        }
        Reload();
        // Two live machines after reload show that neither position overwrote the other in the
        // save.
        Assert.Equal(2, Object.FindObjectsOfType<MachineObject>().Count(m => m.Alive));
    }
}
