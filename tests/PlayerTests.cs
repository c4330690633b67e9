/*
 * Exercises the hero through the same scripted commands: movement and blocking, weapons,
 * consumables and status effects, hunger, defence, death and respawn, pets, fishing and saving.
 * Hold writes an item straight into a hotbar slot and selects it, Use adds an attack press, and
 * Stand teleports the hero and then nudges right so its facing is known. Cells scans the map from
 * 1 to 197 on both axes for cells matching a predicate, so tests locate walls, open ground or
 * water instead of using fixed coordinates. Private fields are read through the host's scene
 * helper.
 */
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PlayerTests
{
    static ObjectAsset Item(Session s, string name) => s.Game.hotkey.itemsList.items.First(i => i.name == name);
    static PlayerProperties Props(Session s) => (PlayerProperties)Host.Scene.Get(s.Game.player, "playerProperties");
    static int HP(Session s) => Props(s).CurrentHP;
    /// <summary>
    /// The HP field is an ObscuredInt, and its implicit conversion gives the plain int.
    /// </summary>
    static int Hp(Objects o) => (ObscuredInt)Host.Scene.Get(o, "_currentHP");
    static bool Shown(Session s, StatusEffect e) => s.Game.hud.ui_Status.statuses[(int)e].gameObject.activeSelf;
    static string Bar(UI_Bar.SliderType type) => Object.FindObjectsOfType<UI_Bar>().First(b => b.sliderType == type).valueText.text;
    static int Brush(Session s, int x, int y) => s.Game.map.GetTileBrush(new Vector3(x, y, 0));
    /// <summary>
    /// x is the outer loop, so First returns the matching cell with the lowest x, and the lowest y
    /// among those.
    /// </summary>
    static IEnumerable<Vector2> Cells(System.Func<int, int, bool> cell) =>
        Enumerable.Range(1, 197).SelectMany(x => Enumerable.Range(1, 197).Where(y => cell(x, y)).Select(y => new Vector2(x, y)));

    static int Tile(Session s, int x, int y) => CreativeSpore.SuperTilemapEditor.Tileset.GetTileIdFromTileData(s.Game.map.floorObjectLayer[0].GetTileData(x, y));

    // The item in a hotbar slot (as a drag from the backpack leaves it), that slot picked to hold.
    static InventorySlot Hold(Session s, string name, int key = 0)
    {
        // The slot's contents are replaced directly, then the matching on-screen slot is selected,
        // and a 0.1 s wait lets the selection take effect.
        InventorySlot slot = s.Game.hotkey.GetInventorySlot(key);
        slot.UpdateItem(Item(s, name), 1, new ItemProperties());
        s.Game.hud.ui_HotKeys.GetComponentsInChildren<UI_HotKeySlot>().First(h => h.Index == key).Select();
        s.Do("wait 0.1");
        return slot;
    }

    static void Use(Session s, string name, int key = 0)
    {
        Hold(s, name, key);
        s.Do("down Hud.Attack", "up Hud.Attack", "wait 0.5");
    }

    static void Stand(Session s, float x, float y)
    {
        s.Game.player.transform.position = new Vector3(x, y, 0);
        // A step right and a stop after teleporting set the facing to right and let physics
        // settle.
        s.Do("move 1 0", "move 0 0", "wait 0.3");
    }

    /// <summary>
    /// Spawns the unit with id 101 at dx to the side of the player on the same row; the asserts
    /// later treat its starting HP as 10.
    /// </summary>
    static Unit Spawn(Session s, float dx) => s.Game.map.SpawnUnit(s.Game.player.MyPosition.x + dx, s.Game.player.MyPosition.y, s.Game.world.unitAssetList.items.First(u => u.id == 101));

    [Fact]
    public void WalksOnWalkableGroundAtTheSpeedOfHasteAndMountWhichIsForTheSurfaceOnly()
    {
        Session s = new Session().NewGame();
        MapController map = s.Game.map;
        // The first walkable cell whose right neighbour is not walkable; walking right for a
        // second must stop short of half a cell past it.
        Vector2 wall = Cells((x, y) => map.CheckFloorObjectWalkable(new Vector2(x, y)) && !map.CheckFloorObjectWalkable(new Vector2(x + 1, y))).First();
        Stand(s, wall.x, wall.y);
        s.Do("move 1 0", "wait 1", "move 0 0");
        Assert.True(s.Game.player.transform.position.x < wall.x + 0.5f);

        // Requires 12 walkable cells running left from the start, so a half-second walk left never
        // meets a wall.
        Vector2 open = Cells((x, y) => Enumerable.Range(0, 12).All(d => map.CheckFloorObjectWalkable(new Vector2(x - d, y)))).First();
        // Returns the distance covered leftwards in 0.5 s, always from the same start.
        float Walk() { Stand(s, open.x, open.y); s.Do("move -1 0", "wait 0.5", "move 0 0"); return open.x - s.Game.player.transform.position.x; }
        float foot = Walk();
        Assert.Equal(FaceDirection.Left, s.Game.player.GetComponent<PlayerMovement>().FaceDirection);
        s.Game.player.MovePause(true);
        Assert.Equal(0f, Walk(), 0.01f);
        s.Game.player.MovePause(false);
        Use(s, "Haste Potion");
        Assert.True(Shown(s, StatusEffect.Haste));
        // Haste must multiply the walking distance by 1.5.
        Assert.Equal(foot * 1.5f, Walk(), 0.05f);
        // The 10 s wait outlasts the haste, since the dismounted walk later must match plain speed
        // again.
        s.Do("wait 10");
        // On floor 1 the saddle does nothing; back on floor 0 the same held saddle mounts the
        // hero, a second press dismounts it, and mounted speed equals haste speed.
        s.Game.player.SetFloor(1);
        Use(s, "Horse Saddle", 1);
        Assert.False(s.Game.player.mounted);
        s.Game.player.SetFloor(0);
        s.Do("down Hud.Attack", "up Hud.Attack", "wait 0.5");
        Assert.True(s.Game.player.mounted);
        Assert.Equal(foot * 1.5f, Walk(), 0.05f);
        s.Do("down Hud.Attack", "up Hud.Attack", "wait 0.5");
        Assert.False(s.Game.player.mounted);
        Assert.Equal(foot, Walk(), 0.05f);
    }

    [Fact]
    public void MeleeHitsTheMonsterInReachOncePerCooldownWearsTheWeaponAndKnocksBack()
    {
        Session s = new Session().NewGame();
        InventorySlot sword = Hold(s, "Wooden Sword");
        s.Do("move 1 0", "move 0 0", "wait 0.3");
        Unit unit = Spawn(s, 1f);
        // Holding attack for 0.3 s still deals a single hit: 10 − 3 = 7 HP, and the sword's life
        // ends at 59.
        s.Do("down Hud.Attack", "wait 0.3", "up Hud.Attack");
        Assert.Equal(10 - 3, Hp(unit));
        Assert.Equal(59, sword.ItemLife);
        Hold(s, "Ember Blade", 1);
        s.Do("wait 0.3");
        Rigidbody2D body = unit.GetComponent<Rigidbody2D>();
        float v = body.velocity.x;
        s.Do("down Hud.Attack", "up Hud.Attack");
        // The second blade hits for at least 4 more and speeds the unit rightwards by over 1 unit
        // per second.
        Assert.True(Hp(unit) <= 7 - 4);
        Assert.True(body.velocity.x > v + 1f);
    }

    [Fact]
    public void BowShootsOnlyWithArrowsInTheQuiverAndTheStaffShootsMagic()
    {
        Session s = new Session().NewGame();
        InventorySlot bow = Hold(s, "Wooden Bow");
        // With no arrows no Ammo object appears, and the bow's life stays at 80.
        s.Do("move 1 0", "move 0 0", "wait 0.3", "down Hud.Attack", "up Hud.Attack", "wait 0.1");
        Assert.Empty(Object.FindObjectsOfType<Ammo>());
        Assert.Equal(80, bow.ItemLife);

        s.Game.inventory.AddToInventory(Item(s, "Arrow"), 2);
        // The arrows in backpack slot 0 are equipped into the quiver.
        Assert.True(s.Game.equipment.Equip(s.Game.inventory.GetInventorySlot(0)));
        s.Do("wait 0.5", "down Hud.Attack", "up Hud.Attack", "wait 0.1");
        Assert.Single(Object.FindObjectsOfType<Ammo>());
        Assert.Equal(1, s.Game.equipment.GetEquipmentSlot(EquipmentController.QUIVER).Quantity);
        // One shot uses one arrow, leaving 1, and one point of bow life, leaving 79.
        Assert.Equal(79, bow.ItemLife);

        s.Do("wait 1");
        Unit unit = Spawn(s, 2.5f);
        Use(s, "Apprentice Staff", 1);
        Assert.Equal(10 - 3 - 2, Hp(unit));
    }

    [Fact]
    public void FoodPotionsAndMedKitHealOverTimeAndShowTheirStatus()
    {
        Session s = new Session().NewGame();
        s.Game.player.TakeDamage(50, null);
        Use(s, "Apple");
        // 100 − 50 leaves 50, and the apple brings it to 55.
        Assert.Equal(55, HP(s));
        Use(s, "Regen Potion");
        // Regen shows its own icon together with the potion block.
        Assert.True(Shown(s, StatusEffect.Regen) && Shown(s, StatusEffect.PotionBlock));
        int hp = HP(s);
        Use(s, "Iron Skin Potion", 1);
        s.Do("wait 3");
        // Over 3 s, regen adds at least 6.
        Assert.True(HP(s) >= hp + 6);
        hp = HP(s);
        Use(s, "Med Kit", 2);
        // The med kit must heal at least 5 per second: 4 s give at least 20.
        Assert.True(Shown(s, StatusEffect.MedKitBlock));
        s.Do("wait 4");
        Assert.True(HP(s) >= hp + 5 * 4);
        Use(s, "Heart Fruit", 3);
        // The heart fruit raises max HP, so the HP bar text ends in /110.
        Assert.EndsWith("/110", Bar(UI_Bar.SliderType.HP));
    }

    [Fact]
    public void PoisonTicksUntilTheAntidoteAndTheImmunityRingBlocksIt()
    {
        Session s = new Session().NewGame();
        // Three ticks within 2.5 s take HP from 100 to 97.
        s.Game.player.AddStatusEffect(StatusEffect.Poison, 10, 1);
        s.Do("wait 2.5");
        Assert.True(Shown(s, StatusEffect.Poison));
        Assert.Equal(97, HP(s));
        Use(s, "Antidote");
        Assert.False(Shown(s, StatusEffect.Poison));
        // A fresh 2-second poison after the antidote takes two more: 97 → 95.
        s.Game.player.AddStatusEffect(StatusEffect.Poison, 2, 1);
        s.Do("wait 2.5");
        Assert.Equal(95, HP(s));

        s.Game.inventory.AddToInventory(Item(s, "Antidote Ring"), 1);
        Assert.True(s.Game.equipment.Equip(s.Game.inventory.GetInventorySlot(0)));
        s.Game.player.AddStatusEffect(StatusEffect.Poison, 5, 1);
        // With the ring worn, poison neither shows nor hurts; the 4 lost points come from the
        // burning effect alone.
        s.Game.player.AddStatusEffect(StatusEffect.Burning, 2, 2);
        s.Do("wait 3");
        Assert.False(Shown(s, StatusEffect.Poison));
        Assert.Equal(95 - 4, HP(s));
    }

    [Fact]
    public void HungerFallsWithTheHoursAndStarvingHurts()
    {
        Session s = new Session().NewGame();
        // The wait is derived from the hour length and the hunger rate, so hunger falls from 99 to
        // 0.
        Props(s).UpdateHunger(99);
        s.Do("wait " + s.Game.time.HourInSeconds / Definitions.kHungerRate);
        Assert.Equal("0/100", Bar(UI_Bar.SliderType.Hunger));
        s.Do("wait 3");
        // Starving costs a few HP over 3 s; after eating, the loss over the same time is at most
        // 1.
        Assert.InRange(HP(s), 95, 98);
        Use(s, "Apple");
        int hp = HP(s);
        s.Do("wait 3");
        Assert.InRange(HP(s), hp - 1, hp);
    }

    [Fact]
    public void DefenceCutsDamageDownToOneAndMagicIsCutByMagicDefenceOnly()
    {
        Session s = new Session().NewGame();
        s.Game.inventory.AddToInventory(Item(s, "Iron Armor"), 1);
        s.Game.equipment.Equip(s.Game.inventory.GetInventorySlot(0));
        Use(s, "Iron Skin Potion");
        s.Game.player.TakeDamage(10, null);
        // Armour 2 and potion 3 cut 10 damage to 5, giving 95; then 3 damage is cut to the minimum
        // of 1, giving 94; the magic hit of 4 ignores both, giving 90.
        Assert.Equal(100 - (10 - 2 - 3), HP(s));
        s.Game.player.TakeDamage(3, null);
        Assert.Equal(94, HP(s));
        s.Game.player.TakeDamage(4, null, false, true);
        Assert.Equal(90, HP(s));
    }

    [Fact]
    public void DeathShowsTheScreenshotRespawnUsesTheStoneAndHardcoreDeletesTheSlot()
    {
        Session s = new Session().NewGame();
        // Three grass cells in a row with that tile id, so the stone has room in front and the
        // hero can step away from it.
        Vector2 grass = Cells((x, y) => Enumerable.Range(0, 3).All(d => Brush(s, x + d, y) == (int)BrushType.Grass && Tile(s, x + d, y) == 65535)).First();
        Stand(s, grass.x, grass.y);
        Use(s, "Resurrection Stone");
        ResurrectionStone stone = s.Game.world.ResStone;
        Vector2 at = stone.MyPosition;
        s.Do("move -1 0", "wait 0.5", "move 0 0");
        // 200 damage is more than the 100 HP, and 2.5 s let the game-over screen appear with its
        // 400-pixel-wide screenshot.
        s.Game.player.TakeDamage(200, null);
        s.Do("wait 2.5");
        Assert.True(s.Game.hud.ui_Gameover.Active);
        Assert.Equal(400, s.Game.hud.ui_Gameover.thumbnail.sprite.texture.width);
        s.Do("click Gameover.Respawn", "wait 0.5");
        // Respawn puts the hero exactly on the stone at full HP and deactivates the stone.
        Assert.Equal(at, s.Game.player.MyPosition);
        Assert.Equal(100, HP(s));
        Assert.False(stone.gameObject.activeSelf);

        // In hardcore, respawn goes back to the main menu and the slot's save is deleted.
        s.Game.HARDCORE = true;
        s.Game.player.TakeDamage(200, null);
        s.Do("wait 2.5", "click Gameover.Respawn", "wait 0.5");
        Assert.True(s.Game.hud.ui_MainMenu.Active);
        Assert.False(ES2.Exists(s.Game.SlotSavePath + s.Game.player.Tag));
    }

    [Fact]
    public void TheWhistleSummonsOnePetThatBitesMonsters()
    {
        Session s = new Session().NewGame();
        Use(s, "Pup Whistle");
        s.Do("down Hud.Attack", "up Hud.Attack", "wait 0.5");
        // Even after the extra press, exactly one pup exists, and it sits on the pet layer.
        Assert.Equal(Definitions.kPetLayer, Object.FindObjectsOfType<Unit>().Single(u => u.asset.name == "Pup").gameObject.layer);
        Unit foe = Spawn(s, 2f);
        s.Do("wait 4");
        // Left alone for 4 s, the pet must bite the monster below its 10 HP.
        Assert.True(Hp(foe) < 10);
    }

    [Fact]
    public void FishingLandsTheCatchKeptBehindTheGemLosesItOtherwiseEmptyWaterHooksNothing()
    {
        Session s = new Session().NewGame();
        Vector2[] spots = Cells((x, y) => Tile(s, x, y) == Host.GameData.FishTile).Take(2).ToArray();
        Vector2 water = Cells((x, y) => Brush(s, x, y) == (int)BrushType.Water && Tile(s, x, y) == 65535).First();
        Hold(s, "Fishing Rod");
        UI_Fishing panel = s.Game.hud.ui_Fishing;
        Slider gem = (Slider)Host.Scene.Get(panel, "gem"), bar = (Slider)Host.Scene.Get(panel, "bar");
        Stand(s, spots[0].x - 1, spots[0].y);
        s.Do("down Hud.Attack", "up Hud.Attack", "wait 1.1");
        // Reels while the bar is below the gem and waits otherwise, for up to 100 steps, stopping
        // as soon as the panel closes.
        for (int i = 0; i < 100 && panel.Active; i++)
        {
            s.Do(bar.value < gem.value ? "click Fishing.Reel" : "wait 0.1");
        }
        s.Do("wait 1");
        Assert.Equal(1, s.Game.inventory.GetQuantityOf(Item(s, "Fish")));
        Assert.Contains("[message] +2 EXP", s.Output);

        // At the second spot nothing is reeled, so after 5 s the catch is lost and the fish count
        // stays at 1.
        Stand(s, spots[1].x - 1, spots[1].y);
        s.Do("down Hud.Attack", "up Hud.Attack", "wait 1.1");
        Assert.True(panel.Active);
        s.Do("wait 5");
        Assert.Contains("[message] The treasure unhooked..", s.Output);
        Assert.Equal(1, s.Game.inventory.GetQuantityOf(Item(s, "Fish")));

        // On plain water the panel never opens.
        Stand(s, water.x - 1, water.y);
        s.Do("down Hud.Attack", "up Hud.Attack", "wait 1.1");
        Assert.False(panel.Active);
        Assert.Contains("[message] Nothing hooked on..", s.Output);
    }

    [Fact]
    public void HpHungerMaxHpAndPositionAreSavedWithTheSlot()
    {
        Session s = new Session().NewGame();
        Use(s, "Heart Fruit");
        s.Game.player.TakeDamage(30, null);
        // A diagonal move and a game hour of waiting change both position and hunger before the
        // save.
        s.Do("move 1 1", "wait 0.5", "move 0 0", "wait " + s.Game.time.HourInSeconds);
        int hunger = Props(s).CurrentHunger;
        Vector3 at = s.Game.player.transform.position;
        s.Do("click Hud.Menu", "click Menu.ReturnToMenu", "click Confirm.Yes", "wait 1", "click MainMenu.Play", "click CharacterSelect.Slot1", "wait 2");
        // 70 HP with a maximum of 110 show that the heart fruit raised the maximum while HP stayed
        // at 100 before the 30 damage.
        Assert.Equal(70, HP(s));
        Assert.Equal(110, Props(s).MaxHP);
        Assert.Equal(hunger, Props(s).CurrentHunger);
        Assert.True(Vector3.Distance(at, s.Game.player.transform.position) < 0.01f);
    }
}
