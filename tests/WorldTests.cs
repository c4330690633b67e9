/*
 * Drives a seeded game through a scripted Session and checks the world by reading tile ids and
 * brush ids straight off the map and floor object layers. Most tests follow one pattern: Ground
 * clears and repaints the cell in front of the player, Hold equips and taps a hotbar item, Swing
 * uses it, and Cell reads the result. Save tests give the Session a fresh folder, return to the
 * menu, then open a second Session on that folder and compare what was restored.
 */
using System.IO;
using System.Linq;
using CreativeSpore.SuperTilemapEditor;
using UnityEngine;
using Xunit;
using GD = Host.GameData;

// The world: floors, tiles, resources and their saving; a new game in a fixed world, the player facing right.
public class WorldTests
{
    static Session Start(string folder = null)
    {
        // Seeding Unity's Random before the new game makes the generated world and later rolls
        // repeatable; the short step right then stop leaves the player facing right, which Front
        // depends on.
        Random.InitState(7);
        return new Session(folder).NewGame().Do("move 1 0", "wait 0.02", "move 0 0", "wait 0.3");
    }

    // The cell the player acts on: his action spot + (0.5, 0.5), as PlayerWeapon rounds it.
    static (int x, int y) Front(Session s)
    {
        // actionSpot is read by name through Host.Scene.Get rather than through a public member of
        // PlayerWeapon.
        Vector3 p = ((Transform)Host.Scene.Get(s.Game.player.GetComponentInChildren<PlayerWeapon>(), "actionSpot")).position;
        // Adding 0.5 before flooring picks the nearest cell: a spot at (10.6, -3.4) gives (floor
        // 11.1, floor -2.9) = (11, -3).
        return (Mathf.FloorToInt(p.x + 0.5f), Mathf.FloorToInt(p.y + 0.5f));
    }

    // The cell in front: object erased, ground brush set, maybe an object tile put on it.
    static (int x, int y) Ground(Session s, BrushType brush, int objectTile = 0)
    {
        var c = Front(s);
        // The object is erased before the brush changes, so every test starts from a bare cell
        // whatever the world generated there.
        s.Game.map.EreaseFloorObject(c.x, c.y, s.Game.map.CurrentFloor, -1);
        s.Game.map.ChangeTileTo(c.x, c.y, s.Game.map.CurrentFloor, (int)brush);
        // An objectTile of 0 means no object; taking an int lets both GD constants and
        // MapFloorObjectTile values be passed.
        if (objectTile > 0) s.Game.map.PlaceObjectTileObject(new Vector2(c.x, c.y), (MapFloorObjectTile)objectTile);
        return c;
    }

    static TileData Cell(Session s, (int x, int y) c, bool objects = false, int floor = -1)
    {
        MapController m = s.Game.map;
        // A negative floor means the current floor; objects picks floorObjectLayer instead of the
        // ground map, and the raw tile data is wrapped in TileData to read tileId and brushId.
        return new TileData((objects ? m.floorObjectLayer : m.map)[floor < 0 ? m.CurrentFloor : floor].GetTileData(c.x, c.y));
    }

    /// <summary>
    /// A new GUID per call gives each save test its own empty folder, so slots from other runs
    /// cannot be loaded.
    /// </summary>
    static string Folder() { return Path.Combine(Path.GetTempPath(), "world-" + System.Guid.NewGuid().ToString("N")); }

    /// <summary>
    /// The save tests rely on this return to the main menu to write the slot before a new Session
    /// reloads it.
    /// </summary>
    static Session Menu(Session s) { return s.Do("click Hud.Menu", "click Menu.ReturnToMenu", "click Confirm.Yes", "wait 1"); }

    // An item put in hotbar slot `slot`, which is then tapped.
    static void Hold(Session s, int slot, string name = null, int qty = 1)
    {
        // With no name the slot keeps whatever it holds and is only tapped; First throws if no
        // item carries the given name.
        if (name != null) s.Game.hotkey.GetInventorySlot(slot).UpdateItem(s.Game.map.items.items.First(i => i.name == name), qty, new ItemProperties());
        // The hotbar button is found by its Index and clicked through its GameObject name.
        s.Do("click " + Object.FindObjectsOfType<UI_HotKeySlot>().First(h => h.Index == slot).name);
    }

    static void Swing(Session s, int times = 1)
    {
        // Each swing is a press, a 0.05 s hold and a release, followed by 0.45 s so one use ends
        // before the next starts.
        for (int i = 0; i < times; i++) s.Do("down Hud.Attack", "wait 0.05", "up Hud.Attack", "wait 0.45");
    }

    [Fact]
    public void StairsPlacedInTheHotbarLeadDownAndBackUpWithTheFade()
    {
        Session s = Start();
        MapController m = s.Game.map;
        var c = Ground(s, BrushType.Sand);
        m.ChangeTileTo(c.x, c.y, 1, (int)BrushType.Blank);  // a crafting table below, which the stairs replace
        // The final argument puts item 60 on floor 1, under the cell where the stairs will go.
        Assert.True(m.PlaceObject(new Vector2(c.x, c.y), m.items.Item(60), false, 1));
        s.Do("wait 0.5");
        Hold(s, 0, "Stairs Down");
        Swing(s);
        Assert.Equal(GD.StairsDownTile, Cell(s, c, true).tileId);
        Assert.Equal(GD.StairsUpTile, Cell(s, c, true, 1).tileId);
        // Building the stairs must have removed item 60 from the world.
        Assert.Null(s.Game.world.FindObject(m.items.Item(60)));

        Hold(s, 1);
        // No wait after the release, so the fade can be caught while still active.
        s.Do("down Hud.Attack", "wait 0.05", "up Hud.Attack");
        Assert.Equal(1, m.CurrentFloor);
        Assert.True(s.Game.hud.ui_Fade.gameObject.activeSelf);
        s.Do("wait 3");
        Assert.False(s.Game.hud.ui_Fade.gameObject.activeSelf);
        // The player arrives on the same cell, one floor down.
        Assert.Equal(new Vector2(c.x, c.y), (Vector2)s.Game.player.transform.position);

        // On floor 1 the tapped slot is used again and leads back up; only floor 0's container
        // stays active.
        Swing(s);
        Assert.Equal(0, m.CurrentFloor);
        Assert.True(m.FloorContainerTransform(0).gameObject.activeSelf && !m.FloorContainerTransform(1).gameObject.activeSelf);
    }

    [Fact]
    public void ToolsFromTheHotbarTillWaterDigFillBuildAndBreakForLoot()
    {
        Session s = Start();
        var c = Ground(s, BrushType.Grass);
        Hold(s, 0, "Wooden Hoe");  // two hits till grass
        Swing(s, 2);
        Assert.Equal((int)BrushType.TilledWet, Cell(s, c).brushId);
        Hold(s, 1, "Water Bucket");
        Swing(s);
        Assert.Equal((int)BrushType.TilledWatered, Cell(s, c).brushId);

        // The player has not moved, so Ground repaints the same cell c.
        Ground(s, BrushType.Grass);
        Hold(s, 2, "Wooden Shovel");  // a hole, which a floor tile fills
        Swing(s, 2);
        Assert.Equal((int)BrushType.Shoveled, Cell(s, c).brushId);
        Hold(s, 3, "Wood Floor", 2);
        Swing(s);
        Assert.Equal((int)BrushType.WoodFloor, Cell(s, c).brushId);
        Hold(s, 4, "Wood Wall");  // a wall on the object layer blocks the way
        Swing(s);
        Assert.Equal((int)WallBrushType.WoodWall, Cell(s, c, true).brushId);
        // The walkability check takes the cell's centre, c plus 0.5 on each axis.
        Assert.False(s.Game.map.CheckFloorObjectWalkable(new Vector2(c.x + 0.5f, c.y + 0.5f)));

        Ground(s, BrushType.Water);
        Hold(s, 5, "Bucket");
        Swing(s);
        // Using an empty bucket on water replaces the equipped item with a Water Bucket.
        Assert.Equal("Water Bucket", s.Game.hotkey.EquippedItem.name);

        Ground(s, BrushType.Grass, GD.TreeTile);
        Hold(s, 6, "Wooden Axe");  // power 2 on a tree of three hits
        Swing(s, 2);
        // After two axe hits the tree's object tile reads 65535.
        Assert.Equal(65535, Cell(s, c, true).tileId);
        // Stepping onto the next cell to the right picks up what the tree dropped, which must
        // include item 1.
        s.Do("wait 0.5", "move 1 0", "wait 0.4", "move 0 0", "wait 0.1");  // walking over the loot
        Assert.True(s.Game.inventory.GetQuantityOf(s.Game.map.items.Item(1)) > 0);

        c = Ground(s, BrushType.DeepRock);
        Hold(s, 7, "Wooden Pickaxe");  // too weak for deep rock
        Swing(s);
        // Tool messages are echoed into s.Output with a "[message]" prefix.
        Assert.Contains("[message] You need a better tool", s.Output);
        Assert.Equal((int)BrushType.DeepRock, Cell(s, c).brushId);
        Hold(s, 8, "Iron Pickaxe");
        // Three hits with the iron pickaxe turn deep rock into Blank ground.
        Swing(s, 3);
        Assert.Equal((int)BrushType.Blank, Cell(s, c).brushId);
    }

    static int Count(MapController m, int f, System.Func<TileData, TileData, bool> match)
    {
        // Index i walks the floor row by row: with Width 4, i = 6 is (6 % 4, 6 / 4) = (2, 1);
        // match receives the ground tile first, then the object tile.
        return Enumerable.Range(0, m.Width * m.Height).Count(i => match(new TileData(m.map[f].GetTileData(i % m.Width, i / m.Width)), new TileData(m.floorObjectLayer[f].GetTileData(i % m.Width, i / m.Width))));
    }

    [Fact]
    public void ResourcesRegrowAtDeepNightButNoHoles()
    {
        Session s = Start();
        MapController m = s.Game.map;
        // A cell counts as grown if it holds any object tile other than 65535, or if its ground is
        // Rock or Stone.
        System.Func<TileData, TileData, bool> grown = (g, o) => o.tileId != 65535 || g.brushId == (int)BrushType.Rock || g.brushId == (int)BrushType.Stone,
            hole = (g, o) => o.tileId == (int)MapFloorObjectTile.HoleDown;
        int before = Count(m, 0, grown), holes = Count(m, 0, hole);
        s.Game.time.SetTime(20, 1);  // the clock strikes deep night
        s.Do("wait 0.2");
        // More than three new resources must appear, while the number of holes stays the same.
        Assert.True(Count(m, 0, grown) > before + 3);
        Assert.Equal(holes, Count(m, 0, hole));
    }

    [Fact]
    public void TheWorldIsSavedWithTheSlotAndResetWorldMakesANewOne()
    {
        string folder = Folder();
        Session s = Start(folder);
        var c = Ground(s, BrushType.Sand);
        Hold(s, 0, "Stairs Down");
        Swing(s);
        MapController m = s.Game.map;  // stairs on floor 1 under a rock of the surface
        m.ChangeTileTo(c.x, c.y + 2, 0, (int)BrushType.Rock);
        m.ChangeTileTo(c.x, c.y + 2, 1, (int)BrushType.Blank);
        // Item 309 goes on floor 1, two cells above the stairs, under the rock just painted on the
        // surface.
        Assert.True(m.PlaceObject(new Vector2(c.x, c.y + 2), m.items.Item(309), false, 1));
        // Seed and unit count are taken before leaving so the reloaded world can be compared with
        // them.
        int seed = (int)Host.Scene.Get(m, "seed"), units = Object.FindObjectsOfType<Unit>().Length;
        Menu(s);

        s = new Session(folder).Do("click MainMenu.Play", "click CharacterSelect.Slot1", "wait 2");
        Assert.Equal(seed, (int)Host.Scene.Get(s.Game.map, "seed"));
        Assert.Equal(GD.StairsDownTile, Cell(s, c, true, 0).tileId);
        Assert.Equal(GD.StairsUpTile, Cell(s, c, true, 1).tileId);
        Assert.Contains(Object.FindObjectsOfType<HoleDown>(), h => h.asset.id == 309);
        // Reloading may add units but must not lose any.
        Assert.True(units > 0 && Object.FindObjectsOfType<Unit>().Length >= units);
        Assert.Equal((int)BrushType.Rock, Cell(s, (c.x, c.y + 2), false, 0).brushId);

        // The screen command prints the visible UI, which lets the confirmation text be checked.
        Menu(s).Do("click MainMenu.Play", "click CharacterSelect.ResetWorld1", "screen");
        Assert.Contains("reset the world", s.Output);
        s.Do("click Confirm.Yes", "wait 1", "click CharacterSelect.Slot1", "wait 2");
        // No ground tile on floor 0 reads 65535 after the reset.
        Assert.Equal(0, Count(s.Game.map, 0, (g, o) => g.tileId == 65535));  // a whole new surface
        // Item 309's hole from the old world is gone.
        Assert.DoesNotContain(Object.FindObjectsOfType<HoleDown>(), h => h.asset.id == 309);
    }

    [Fact]
    public void TheCameraKeepsToTheMapAndTheDarkFollowsFloorAndClock()
    {
        Session s = Start();
        Camera cam = Camera.main;
        Assert.Equal((Vector2)s.Game.player.transform.position, (Vector2)cam.transform.position);
        s.Game.camera.CenterOnMe(new Vector3(-50, 500));
        // The camera is clamped to the map edges: with orthographicSize 5 and aspect 1.6 it stops
        // at (-1.5 + 8, 201.5 - 5) = (6.5, 196.5).
        Assert.Equal(new Vector2(-1.5f + cam.orthographicSize * cam.aspect, 201.5f - cam.orthographicSize), (Vector2)cam.transform.position);

        Assert.Equal(0f, FovController.Instance.Darkness);
        s.Game.time.SetTime(16, 1);
        // The darkness follows the clock: 0 at the start, 0.75 once the time is set with
        // SetTime(16, 1).
        Assert.Equal(0.75f, FovController.Instance.Darkness);
        s.Game.map.GoDown(s.Game.player.MyPosition);
        s.Do("wait 0.5");
        // Going underground raises it to 0.9.
        Assert.Equal(0.9f, FovController.Instance.Darkness);
    }

    [Fact]
    public void TileRulesDecideWalkingPlacingAndToolPowerAndADigRollMayGiveNothing()
    {
        Session s = Start();
        MapController m = s.Game.map;
        var c = Ground(s, BrushType.Rock);
        Vector2 at = new Vector2(c.x + 0.5f, c.y + 0.5f);
        ObjectAsset table = m.items.Item(60);
        // Rock blocks both the object check and the ground check.
        Assert.False(m.CheckFloorObjectWalkable(at) || m.WalkableTile(at));
        Ground(s, BrushType.Water);  // water: walked on, not built on, not filled
        Assert.True(m.CheckFloorObjectWalkable(at));
        Assert.False(m.PlaceObject(at, table) || m.FillTile(at, BrushType.WoodFloor) || m.PlaceWallTile(at, WallBrushType.WoodWall));
        Ground(s, BrushType.Sand, (int)MapFloorObjectTile.HoleDown);  // walked on, unlike a tree; not built on
        Assert.True(m.CheckFloorObjectWalkable(at));
        Assert.False(m.PlaceObject(at, table) || m.PlaceWallTile(at, WallBrushType.WoodWall));
        Ground(s, BrushType.Sand, GD.TreeTile);
        Assert.False(m.CheckFloorObjectWalkable(at));
        // Calls that refuse a cell return -1; the loops below treat -2 as "hit again" and stop on
        // any other value.
        Assert.Equal(-1, m.DigTileTo(at, 5, false, true));
        Assert.Equal(-1, m.ToolTheTile(at, 5, false, false, true));
        Ground(s, BrushType.Tilled, GD.WheatTile);  // a seed's tile whose plant is lost: the shovel (which seeds don't take) leaves it, the hoe clears it
        Assert.Equal(-1, m.DigTileTo(at, 1, false, true));
        Assert.Equal(GD.WheatTile, Cell(s, c, true).tileId);
        // The hoe path of DigTileTo, with default arguments, is repeated until the wheat tile is
        // cleared.
        while (m.DigTileTo(at, 1) == -2) { }
        Assert.Equal(65535, Cell(s, c, true).tileId);
        Ground(s, BrushType.Sand);
        Assert.True(m.PlaceObject(at, table));
        // A second table cannot go on a cell that already holds one.
        Assert.False(m.PlaceObject(at, table));

        Ground(s, BrushType.DeepRock);  // deep rock needs power 2
        // Power 1 is refused on deep rock, and so is power 5 with the other flag combination.
        Assert.Equal(-1, m.ToolTheTile(at, 1, false, false, true));
        Assert.Equal(-1, m.ToolTheTile(at, 5, false, true));
        while (m.ToolTheTile(at, 2, false, false, true) == -2) { }
        Assert.Equal((int)BrushType.Blank, Cell(s, c).brushId);

        var dug = new System.Collections.Generic.HashSet<int>();  // gravel dug: a hole half the time, else it stays
        for (int i = 0; i < 10; i++)
        {
            Ground(s, BrushType.Gravel);
            // Reseeding with each i makes every pair of digs repeatable; across the ten seeds both
            // outcomes must occur.
            Random.InitState(i);
            m.DigTileTo(at, 1, false, true);
            m.DigTileTo(at, 1, false, true);
            dug.Add(Cell(s, c).brushId);
        }
        Assert.True(dug.SetEquals(new[] { (int)BrushType.Gravel, (int)BrushType.Shoveled }));
    }

    /// <summary>
    /// Snapshot of floor 2's raw tile data, row by row, for comparison after reloading.
    /// </summary>
    static uint[] Cells(MapController m) { return Enumerable.Range(0, m.Width * m.Height).Select(i => m.map[2].GetTileData(i % m.Width, i / m.Width)).ToArray(); }

    [Fact]
    public void DeeperFloorsBehindTheQuestGateAreRebuiltFromTheSeedWithWhatWasDug()
    {
        string folder = Folder();
        Session s = Start(folder);
        MapController m = s.Game.map;
        Vector2 at = s.Game.player.MyPosition;
        m.GoDown(at);
        s.Do("wait 3");
        // The second descent is refused until floor 1's quest is done, and the player stays on
        // floor 1.
        m.GoDown(at);
        s.Do("wait 0.1");
        Assert.Equal(1, m.CurrentFloor);
        Assert.Contains("[message] You need to complete the following quest first: " + s.Game.quest.FloorQuestName(1), s.Output);
        s.Game.quest.floorQuestCompletionRequirement[1].MarkComplete();
        m.GoDown(at);
        s.Do("wait 1");
        Assert.Equal(2, m.CurrentFloor);

        var c = Ground(s, BrushType.CaveStone);
        // Power 9 is applied repeatedly until the cave stone stops asking for more hits.
        while (m.ToolTheTile(new Vector2(c.x + 0.5f, c.y + 0.5f), 9, false, false, true) == -2) { }
        uint[] cells = Cells(m);
        Menu(s);

        s = new Session(folder).Do("click MainMenu.Play", "click CharacterSelect.Slot1", "wait 2");
        m = s.Game.map;
        Assert.Equal(2, m.CurrentFloor);
        Assert.Equal((int)BrushType.Blank, Cell(s, c).brushId);
        // The arrival cell is left out of the comparison; with Width 100 and at = (12, 34) it is
        // index 3412.
        int arrival = m.Width * (int)at.y + (int)at.x;
        uint[] now = Cells(m);
        Assert.All(Enumerable.Range(0, cells.Length).Where(i => i != arrival), i => Assert.Equal(cells[i], now[i]));
    }

    // Dying before any save: floor 1 is rebuilt from the seed, walls over the cells the new game had opened under the holes;
    // going down a hole there still leaves its pit-up (the way back up) on the arrival cell.
    [Fact]
    public void AfterARespawnWithNoSaveAHoleOverARebuiltWallKeepsItsPitUp()
    {
        Session s = Start();
        MapController m = s.Game.map;
        // Floor 1 is regenerated from the saved seed to see which cells a rebuild would leave
        // unwalkable.
        MapData rebuilt = m.mapGen.GenerateMap(1, (int)Host.Scene.Get(m, "seed"));
        // First throws if no surface hole sits over such a cell.
        var hole = Enumerable.Range(0, m.Width * m.Height).Select(i => (x: i % m.Width, y: i / m.Width))
            .First(c => Cell(s, c, true, 0).tileId == (int)MapFloorObjectTile.HoleDown && !TilesetHelpers.WalkableBrush((int)rebuilt.brushType[c.y * m.Width + c.x]));
        // Before dying, the cell under the hole on floor 1 holds tile 108.
        Assert.Equal(108, Cell(s, hole, true, 1).tileId);
        s.Game.player.TakeDamage(1000, null);
        s.Do("wait 2", "click Gameover.Respawn", "wait 3");
        // The player is put directly on the hole, and an attack uses it.
        s.Game.player.transform.position = new Vector3(hole.x, hole.y);
        s.Do("down Hud.Attack", "up Hud.Attack", "wait 3");
        Assert.Equal(1, m.CurrentFloor);
        Assert.Equal(108, Cell(s, hole, true).tileId);
        // Arrival opens the rebuilt wall into Blank ground and keeps tile 108 on the object layer.
        Assert.Equal((int)BrushType.Blank, Cell(s, hole).brushId);
        // Using tile 108 leads back to the surface.
        s.Do("down Hud.Attack", "up Hud.Attack", "wait 3");
        Assert.Equal(0, m.CurrentFloor);
    }
}
