/*
 * Plays monsters, townsfolk and farm animals in a live scene and checks them from outside: health,
 * targets, experience, loot and the spawn budget, partly read through private fields. Quiet zeroes
 * every floor spawn limit and resets the world, so only units a test spawns exist. Spawn places
 * units relative to the player, Hold puts an item by id into a hotbar slot and selects it, and
 * Reach steers the player at a unit with attack held. Owned also counts loot lying in the world,
 * so drops count before pickup. The RDSTable test needs no scene.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using rds;
using UnityEngine;
using Xunit;

// Monsters, NPCs and farm animals, played through the scene; the rules they rest on.
public class UnitsTests
{
    // A new game whose own spawner is kept still, so a test meets only the units it brings.
    static Session Quiet()
    {
        Session s = new Session().NewGame();
        // Limits are zeroed before Reset, so the reset world starts with no units of its own.
        foreach (FloorSpawnAsset f in s.Game.world.spawnAssetList.spawns) f.limit = 0;
        s.Game.world.Reset();
        return s;
    }

    static T Asset<T>(Session s, int id) where T : ObjectAsset
    {
        // Looks the id up in the map's items first and falls back to unit assets; the cast throws
        // if the asset found is not a T.
        return (T)((ObjectAsset)s.Game.map.items.Item(id) ?? s.Game.world.unitAssetList.Item(id));
    }

    static void Hold(Session s, int slot, int id, int qty)
    {
        s.Game.hotkey.GetInventorySlot(slot).UpdateItem(Asset<ObjectAsset>(s, id), qty, new ItemProperties());
        // Uses HotKey_n if that object exists, else the one-based HotKeys name, so slot 0 is
        // HotKey_0 or HotKeys.Slot1.
        s.Do("click " + (s.scene.Named("HotKey_" + slot).Any() ? "HotKey_" + slot : "HotKeys.Slot" + (slot + 1)));
    }

    // Places the held object on a free side of the player, facing it.
    static Objects Place(Session s, int slot, int id)
    {
        Hold(s, slot, id, 1);
        // Tries left, right, up and down in turn, then taps attack to place; it returns the first
        // live object with that id, or null if every side fails.
        foreach (string dir in new[] { "-1 0", "1 0", "0 1", "0 -1" })
        {
            s.Do("move " + dir, "wait 0.2", "move 0 0", "down Hud.Attack", "wait 0.1", "up Hud.Attack", "wait 0.6");
            Objects placed = UnityEngine.Object.FindObjectsOfType<Objects>().FirstOrDefault(o => o.asset.id == id && o.Alive);
            if (placed != null) return placed;
        }
        return null;
    }

    static Unit Spawn(Session s, int id, float dx, float dy)
    {
        Vector2 p = s.Game.player.MyPosition;
        // dx and dy are offsets in world units from the player's current position.
        return s.Game.map.SpawnUnit(p.x + dx, p.y + dy, Asset<ObjectAsset>(s, id));
    }

    // Walks at the unit with the attack button held, as a player does, until done says so.
    static void Reach(Session s, Objects u, Func<bool> done, int steps = 60)
    {
        s.Do("down Hud.Attack");
        // Stops after steps tries even if done never holds, so the default 60 spends about 6 s,
        // and callers assert afterwards.
        for (int i = 0; i < steps && !done(); i++)
        {
            Vector2 d = (u.MyPosition - s.Game.player.MyPosition).normalized;
            // The invariant culture writes decimals with a dot, as in move 0.71 -0.71, whatever
            // the machine's locale.
            s.Do(string.Format(CultureInfo.InvariantCulture, "move {0:0.00} {1:0.00}", d.x, d.y), "wait 0.1");
        }
        s.Do("move 0 0", "up Hud.Attack");
    }

    static int Hp(Session s) { return ((PlayerProperties)Host.Scene.Get(s.Game.player, "playerProperties")).currentHP; }
    static int Hp(Objects u) { return (int)(CodeStage.AntiCheat.ObscuredTypes.ObscuredInt)Host.Scene.Get(u, "_currentHP"); }
    /// <summary>
    /// The exp array holds ObscuredInt values indexed by skill, so Combat is read through its
    /// LevelSkills value.
    /// </summary>
    static int CombatExp(Session s) { return ((CodeStage.AntiCheat.ObscuredTypes.ObscuredInt[])Host.Scene.Get(s.Game.level, "exp"))[(int)LevelSkills.Combat]; }
    static int Owned(Session s, int id)
    {
        ObjectAsset a = Asset<ObjectAsset>(s, id);
        // Loot lying in the world counts too, so a drop is seen before the player picks it up.
        return s.Game.inventory.GetQuantityOf(a) + s.Game.hotkey.GetQuantityOf(a) + UnityEngine.Object.FindObjectsOfType<LootItem>().Count(l => l.asset == a);
    }
    static int Live(int id) { return UnityEngine.Object.FindObjectsOfType<Unit>().Count(u => u.asset.id == id); }
    /// <summary>
    /// The first entry of the world's currentSpawnLimit holds how much of the spawn budget is in
    /// use.
    /// </summary>
    static float Used(Session s) { return ((float[])Host.Scene.Get(s.Game.world, "currentSpawnLimit"))[0]; }

    [Fact]
    public void MonsterChasesStrikesTakesPoisonAndDiesForCombatExpAndLoot()
    {
        Session s = Quiet();
        Hold(s, 0, 20, 1);
        Unit skeleton = Spawn(s, 101, 3, 0);
        // A unit spawned by hand still takes one unit of budget, and its death gives it back to 0.
        Assert.Equal(1f, Used(s));
        s.Do("wait 3");
        Assert.Same(s.Game.player, skeleton.target);
        Assert.True(Hp(s) < 100, "the skeleton strikes");

        skeleton.AddStatusEffect(StatusEffect.Poison, 2, 1);
        s.Do("wait 2.1");
        Assert.Equal(8, Hp(skeleton));

        Reach(s, skeleton, () => !skeleton.Alive);
        Assert.False(skeleton.Alive);
        // The kill adds exactly 4 combat exp.
        Assert.Equal(4, CombatExp(s));
        Assert.True(Owned(s, 22) + Owned(s, 3) + Owned(s, 4) > 0, "its loot drops");
        Assert.Equal(0f, Used(s));
    }

    [Fact]
    public void UnitsWithoutAnHpBarStillDieOfWoundsAndHunger()
    {
        Session s = Quiet();
        s.Game.time.hourInSeconds = 2;
        Hold(s, 0, 20, 1);
        foreach (int id in new[] { 100, 585 })
            UnityEngine.Object.DestroyImmediate(Asset<UnitAsset>(s, id).prefab.GetComponent<EnergyBarToolkit.EnergyBarSpawnerUGUI>());
        Unit slime = Spawn(s, 100, 1.2f, 0);
        Reach(s, slime, () => !slime.Alive);
        Assert.False(slime.Alive);

        Unit chick = Spawn(s, 585, 0, 3);
        // At 2 s an hour, 50.5 s is about 25 game hours without food, and the chick dies.
        s.Do("wait 50.5");
        Assert.False(chick.Alive);
    }

    [Fact]
    public void ArcherShootsFromRangeAndTheMageTeleportsAcrossAndBack()
    {
        Session s = Quiet();
        Unit archer = Spawn(s, 102, 5, 0);
        s.Do("wait 6");
        float d = Vector2.Distance(archer.MyPosition, s.Game.player.MyPosition);
        // The archer stops and shoots from 2.5 to 3.6 units away instead of closing in.
        Assert.InRange(d, 2.5f, 3.6f);
        Assert.True(Hp(s) < 100, "its arrows hit");
        archer.Dead(false);

        Unit mage = Spawn(s, 103, -5.5f, 0);
        s.Do("wait 0.2");
        Vector2 before = mage.MyPosition, player = s.Game.player.MyPosition;
        // Calls the private TeleportToOtherSide; the mage is not alive while it crosses and
        // returns after 1.2 s at the point mirrored through the player, so from 5.5 units left it
        // ends about 5.5 right.
        typeof(MageUnit).GetMethod("TeleportToOtherSide", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(mage, null);
        Assert.False(mage.Alive);
        s.Do("wait 1.2");
        Assert.True(mage.Alive, "it comes back");
        Assert.True(Vector2.Distance(mage.MyPosition, player + (player - before)) < 0.5f);
    }

    [Fact]
    public void FifthSlimeKillSummonsTheSlimeKing()
    {
        Session s = Quiet();
        Hold(s, 0, 20, 1);
        // Four kills bring no king, and only after the fifth and 1.5 s more does one appear.
        for (int k = 1; k <= 5; k++)
        {
            Assert.Equal(0, Live(104));
            Unit slime = Spawn(s, 100, 1.2f, 0);
            Reach(s, slime, () => !slime.Alive);
            Assert.False(slime.Alive);
        }
        s.Do("wait 1.5");
        Assert.Equal(1, Live(104));
    }

    [Fact]
    public void FarmerSettlesAtTheStallAndOpensHisShopTheScribeTradesPages()
    {
        Session s = Quiet();
        Objects stall = Place(s, 0, 112);
        Vector2 side = stall.MyPosition - s.Game.player.MyPosition;
        // The farmer starts 5 units off to one side, at right angles to the line toward the stall:
        // with the stall at (1, 0) from the player, he spawns at (1, 5).
        NPCUnit farmer = (NPCUnit)Spawn(s, 110, side.x - side.y * 5, side.y + side.x * 5);
        s.Do("wait 7");
        Assert.Same(stall, farmer.target);
        Assert.True((bool)Host.Scene.Get(farmer, "stationed"));
        // Attacking the settled farmer opens his shop panel, and Reach stops there.
        Reach(s, farmer, () => s.Game.hud.ui_IAP.Active);
        string screen = s.Do("screen").Output;
        Assert.Contains("\"Farmer\"", screen);
        Assert.Contains("Farmer's Harvest", screen);
        Assert.Contains("Chicken Lure", screen);
        s.Do("click InventoryMenu.Close");

        Hold(s, 1, 113, 2);
        Unit scribe = Spawn(s, 111, 0, -1.5f);
        // Trading both held pages to the scribe discovers two recipes and empties hotbar slot 1.
        Reach(s, scribe, () => s.Game.craftable.DiscoveredList.Count == 2, 30);
        Assert.Equal(2, s.Game.craftable.DiscoveredList.Count);
        Assert.Equal(0, s.Game.hotkey.GetInventorySlot(1).Quantity);
    }

    [Fact]
    public void ChickHatchesEatsGrowsLaysGivesFollowsBecomesAPetAndIsSaved()
    {
        Session s = Quiet();
        s.Game.time.hourInSeconds = 2;
        Place(s, 0, 583);
        Hold(s, 1, 584, 2);
        // Two taps 5.5 s apart with item 584 held beside the placed object produce the
        // HatchedUnit.
        s.Do("down Hud.Attack", "wait 0.1", "up Hud.Attack", "wait 5.5", "down Hud.Attack", "wait 0.1", "up Hud.Attack", "wait 0.5");
        HatchedUnit chick = UnityEngine.Object.FindObjectOfType<HatchedUnit>();
        Assert.NotNull(chick);
        Place(s, 2, 586);
        Hold(s, 3, 51, 6);
        // Three taps with item 51 held put 3 feed into the feeder.
        for (int i = 0; i < 3; i++) s.Do("down Hud.Attack", "wait 0.1", "up Hud.Attack", "wait 0.5");
        FeederObject feeder = UnityEngine.Object.FindObjectOfType<FeederObject>();
        Assert.Equal(3, Feed(feeder));

        // 39 s at 2 s an hour is about 19.5 game hours, enough for the chick to grow, eat and lay.
        s.Do("move 0 1", "wait 0.6", "move 0 0", "wait 39");
        Assert.True(Adult(chick));
        Assert.True(Feed(feeder) < 3, "it ate");
        Assert.True(Owned(s, 584) > 0, "it laid an egg");

        s.Do("click Hud.Menu", "click Menu.ReturnToMenu", "click Confirm.Yes", "wait 1", "click MainMenu.Play", "click CharacterSelect.Slot1", "wait 2");
        chick = UnityEngine.Object.FindObjectOfType<HatchedUnit>();
        Assert.True(Adult(chick), "saved with the world");
        s.Do("click Hud.Inventory");
        Hold(s, 4, 114, 1);
        s.Do("click ItemInfo.Equip", "click InventoryMenu.Close", "move 1 0", "wait 1", "move 0 0", "wait 1");
        // With item 114 equipped, the grown chick takes the player as its target.
        Assert.Same(s.Game.player, chick.target);

        Hold(s, 3, 51, 1);
        Reach(s, chick, () => Owned(s, 115) > 0);
        Assert.Equal(1, Owned(s, 115));
        s.Do("wait 15");
        Hold(s, 5, 116, 1);
        Reach(s, chick, () => !chick.Alive);
        // The chick is killed with item 116 held, and exactly one of item 117 ends up in the
        // backpack.
        Assert.Equal(1, s.Game.inventory.GetQuantityOf(Asset<ObjectAsset>(s, 117)));
    }

    [Fact]
    public void TheWhistledPupStaysFromAHeroWithoutItsCharmAndFollowsOneWearingIt()
    {
        Session s = Quiet();
        Hold(s, 0, 511, 1);
        s.Do("down Hud.Attack", "up Hud.Attack", "wait 0.5", "move 1 0", "wait 3", "move 0 0", "wait 4");
        PetUnit pup = UnityEngine.Object.FindObjectOfType<PetUnit>();
        // Without its charm the pup stays more than 5 units from a player who walks away.
        Assert.True(Vector2.Distance(pup.MyPosition, s.Game.player.MyPosition) > 5);
        s.Do("click Hud.Inventory");
        Hold(s, 1, 517, 1);
        s.Do("click ItemInfo.Equip", "click InventoryMenu.Close", "move -1 0", "wait 4", "move 0 0", "wait 4");
        Assert.Same(s.Game.player, pup.target);
        // Once item 517 is worn, the pup follows and stays within 1.5 units.
        Assert.True(Vector2.Distance(pup.MyPosition, s.Game.player.MyPosition) < 1.5f);
    }

    /// <summary>
    /// Both fields are stored as obscured types and cast back to plain values here.
    /// </summary>
    static int Feed(FeederObject f) { return (int)(CodeStage.AntiCheat.ObscuredTypes.ObscuredInt)Host.Scene.Get(f, "feed"); }
    static bool Adult(HatchedUnit h) { return (bool)(CodeStage.AntiCheat.ObscuredTypes.ObscuredBool)Host.Scene.Get(h, "adult"); }

    [Fact]
    public void RdsTableDrawsByWeightUniqueOncePerDrawAlwaysFirst()
    {
        RDSTable table = new RDSTable();
        RDSObject common = new RDSObject(), rare = new RDSObject(), never = new RDSObject(), once = new RDSObject(), always = new RDSObject();
        table.AddEntry(common, 6);
        table.AddEntry(rare, 2);
        table.AddEntry(never, 0);
        table.AddEntry(once, 2, true);
        // The last entry has weight 0 but is flagged to come first, so each draw of 4 is that
        // entry plus three weighted picks.
        table.AddEntry(always, 0, false, true);
        table.rdsCount = 4;
        int commons = 0, rares = 0, onces = 0;
        for (int i = 0; i < 1000; i++)
        {
            // Each read of rdsResultList makes a new draw of rdsCount entries.
            var result = table.rdsResultList;
            Assert.Equal(4, result.Count);
            Assert.Same(always, result[0]);
            Assert.DoesNotContain(never, result);
            Assert.True(result.Count(r => r == once) <= 1);
            commons += result.Count(r => r == common);
            rares += result.Count(r => r == rare);
            onces += result.Count(r => r == once);
        }
        // Weights 6 and 2 give an expected ratio of 3, and 1000 draws must land between 2.4 and
        // 3.8.
        Assert.InRange(commons / (float)rares, 2.4f, 3.8f);
        // A unique entry appears at most once per draw but can come back in the next, so over 1000
        // draws it shows up more than 300 times.
        Assert.True(onces > 300, "a unique entry comes back in the next draw");
    }

    [Fact]
    public void SpawnBudgetFillsFromTheDayOrNightTableAndIdleUnitsFreeIt()
    {
        Session s = new Session().NewGame();
        s.Do("wait 14");
        // The default spawner fills a budget of 6 by 14 s, draws nothing from the night table by
        // day, and stays at 6 after 4 s more.
        Assert.Equal(6f, Used(s));
        Assert.Equal(0, Live(101));
        s.Do("wait 4");
        Assert.Equal(6f, Used(s));

        FloorSpawnAsset floor = s.Game.world.spawnAssetList.spawns[0];
        // 300 rolls from each table: the day one never gives 101 but does give 110, and the night
        // one gives 101 120 to 200 times and never 110.
        var day = Enumerable.Range(0, 300).Select(i => floor.RollUnit(true).id).ToList();
        var night = Enumerable.Range(0, 300).Select(i => floor.RollUnit(false).id).ToList();
        Assert.DoesNotContain(101, day);
        Assert.Contains(110, day);
        Assert.InRange(night.Count(i => i == 101), 120, 200);
        Assert.DoesNotContain(110, night);

        foreach (FloorSpawnAsset f in s.Game.world.spawnAssetList.spawns) f.limit = 0;
        s.Game.world.Reset();
        Unit slime = Spawn(s, 100, 0, 40);
        // A slime left alone 40 units away is gone within 31 s, and the budget falls back to 0.
        s.Do("wait 31");
        Assert.False(slime.Alive);
        Assert.Equal(0f, Used(s));
    }

    [Fact]
    public void StarvingAnimalLosesHealthEachMealItMissesAndDiesIntoItsLoot()
    {
        Session s = Quiet();
        s.Game.time.hourInSeconds = 2;
        Unit chick = Spawn(s, 585, 0, 3);
        // At 2 s an hour, 10.5 s without food leaves the chick at 4 HP, and 40 s more kill it.
        s.Do("wait 10.5");
        Assert.Equal(4, Hp(chick));
        s.Do("wait 40");
        Assert.False(chick.Alive);
        Assert.True(Owned(s, 115) > 0, "it leaves its feathers");
        // It drops item 115 and leaves no units of its kind behind.
        Assert.Equal(0, Live(585));
    }
}
