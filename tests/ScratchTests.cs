using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Xunit.Abstractions;

public class ScratchTests
{
    readonly ITestOutputHelper o;
    public ScratchTests(ITestOutputHelper o) { this.o = o; }

    static ObjectAsset Item(Session s, string name) { return s.Game.hotkey.itemsList.items.First(i => i.name == name); }
    static int Hp(Session s) { return ((PlayerProperties)Host.Scene.Get(s.Game.player, "playerProperties")).CurrentHP; }
    static int UHp(Unit u) { return (ObscuredInt)Host.Scene.Get(u, "_currentHP"); }

    static void Hold(Session s, string name, int qty = 1, int key = 0)
    {
        GameController g = s.Game;
        g.inventory.AddToInventory(Item(s, name), qty);
        for (int i = 0; i < Definitions.MAXSLOTS; i++)
        {
            if (g.inventory.GetInventorySlot(i).item == Item(s, name)) { g.hotkey.MoveInventoryToHotKey(i, key); break; }
        }
        s.Do("click HotKey_" + key);
    }

    static string Hud(Session s)
    {
        var g = s.Game;
        string st = string.Join(" ", g.hud.ui_Status.statuses.Select((x, i) => x.gameObject.activeSelf ? ((StatusEffect)i) + ":" + x.counter.text : null).Where(x => x != null));
        return "hp " + Hp(s) + " hunger " + ((PlayerProperties)Host.Scene.Get(g.player, "playerProperties")).CurrentHunger + " status [" + st + "]";
    }

    [Fact]
    public void Eat()
    {
        var cw = new System.IO.StringWriter(); System.Console.SetError(cw);
        Session s = new Session().NewGame();
        GameController g = s.Game;
        o.WriteLine("statuses " + g.hud.ui_Status.statuses.Length);
        Hold(s, "Antidote", 1, 6);
        s.Do("down Hud.Attack", "wait 0.1", "up Hud.Attack", "wait 1.5");
        o.WriteLine("mushroom " + Hud(s));
        Hold(s, "Antidote", 1, 1);
        s.Do("down Hud.Attack", "wait 0.1", "up Hud.Attack", "wait 1.5");
        o.WriteLine("antidote " + Hud(s));
        Hold(s, "Haste Potion", 1, 2);
        s.Do("down Hud.Attack", "wait 0.1", "up Hud.Attack", "wait 1.5");
        o.WriteLine("haste " + Hud(s));
        Hold(s, "Regen Potion", 1, 3);
        s.Do("wait 5", "down Hud.Attack", "wait 0.1", "up Hud.Attack", "wait 1.5");
        o.WriteLine("regen " + Hud(s));
        Hold(s, "Med Kit", 1, 4);
        s.Do("down Hud.Attack", "wait 0.1", "up Hud.Attack", "wait 1.5");
        o.WriteLine("medkit " + Hud(s));
        Hold(s, "Heart Fruit", 1, 5);
        s.Do("down Hud.Attack", "wait 0.1", "up Hud.Attack", "wait 1.5", "screen");
        o.WriteLine("heart " + Hud(s));
        o.WriteLine(s.Output);
        System.IO.File.WriteAllText("/tmp/plyr/log.txt", cw.ToString() + "END");
    }

    [Fact]
    public void Die()
    {
        var cw = new System.IO.StringWriter(); System.Console.SetError(cw);
        Session s = new Session().NewGame();
        GameController g = s.Game;
        g.player.TakeDamage(60, null);
        s.Do("wait 0.1");
        o.WriteLine("after 60 " + Hud(s));
        g.player.TakeDamage(60, null);
        s.Do("wait 0.5");
        o.WriteLine("after 120 " + Hud(s) + " playing " + g.IsPlaying() + " over " + g.IsGameOver());
        s.Do("wait 2", "screen");
        o.WriteLine("thumb " + g.hud.ui_Gameover.thumbnail.sprite);
        s.Do("click Gameover.Respawn", "wait 1", "screen");
        o.WriteLine("respawned " + Hud(s) + " playing " + g.IsPlaying() + " pos " + g.player.MyPosition);
        o.WriteLine(s.Output);
        System.IO.File.WriteAllText("/tmp/plyr/log.txt", cw.ToString() + "END");
    }

    [Fact]
    public void Stone()
    {
        var cw = new System.IO.StringWriter(); System.Console.SetError(cw);
        Session s = new Session().NewGame();
        GameController g = s.Game;
        Hold(s, "Resurrection Stone");
        s.Do("move 1 0", "move 0 0", "wait 0.3", "down Hud.Attack", "wait 0.1", "up Hud.Attack", "wait 0.5");
        o.WriteLine("stone " + g.world.ResStone + " at " + (g.world.ResStone != null ? g.world.ResStone.MyPosition.ToString() : "") + " player " + g.player.MyPosition);
        s.Do("move 0 -1", "wait 2", "move 0 0");
        g.player.TakeDamage(150, null);
        s.Do("wait 2", "click Gameover.Respawn", "wait 1", "screen");
        o.WriteLine("respawned " + Hud(s) + " pos " + g.player.MyPosition + " stone " + g.world.ResStone);
        g.HARDCORE = true;
        g.player.TakeDamage(150, null);
        s.Do("wait 2", "screen", "click Gameover.Respawn", "wait 1", "screen", "click MainMenu.Play", "screen");
        o.WriteLine(s.Output);
        System.IO.File.WriteAllText("/tmp/plyr/log.txt", cw.ToString() + "END");
    }

    [Fact]
    public void Ride()
    {
        var cw = new System.IO.StringWriter(); System.Console.SetError(cw);
        Session s = new Session().NewGame();
        GameController g = s.Game;
        Vector3 a = g.player.transform.position;
        s.Do("move 1 0", "wait 1", "move 0 0");
        float walk = g.player.transform.position.x - a.x;
        Hold(s, "Horse Saddle");
        s.Do("down Hud.Attack", "wait 0.1", "up Hud.Attack", "wait 0.5");
        o.WriteLine("mounted " + g.player.mounted);
        a = g.player.transform.position;
        s.Do("move -1 0", "wait 1", "move 0 0");
        o.WriteLine("walk " + walk + " ride " + (a.x - g.player.transform.position.x));
        s.Do("down Hud.Attack", "wait 0.1", "up Hud.Attack", "wait 0.5");
        o.WriteLine("mounted " + g.player.mounted);
        Hold(s, "Pup Whistle", 1, 1);
        s.Do("down Hud.Attack", "wait 0.1", "up Hud.Attack", "wait 0.5");
        s.Do("down Hud.Attack", "wait 0.6", "up Hud.Attack", "wait 0.5");
        o.WriteLine("pets " + string.Join(",", Object.FindObjectsOfType<Unit>().Select(u => u.asset.name + "@" + u.MyPosition + " layer " + u.gameObject.layer)) + " player " + g.player.MyPosition);
        s.Do("wait 3");
        o.WriteLine("pets " + string.Join(",", Object.FindObjectsOfType<Unit>().Select(u => u.asset.name + "@" + u.MyPosition)) + " player " + g.player.MyPosition + Hud(s));
        o.WriteLine(s.Output);
        System.IO.File.WriteAllText("/tmp/plyr/log.txt", cw.ToString() + "END");
    }

    [Fact]
    public void Fish()
    {
        var cw = new System.IO.StringWriter(); System.Console.SetError(cw);
        Session s = new Session().NewGame();
        GameController g = s.Game;
        var layer = g.map.floorObjectLayer[0];
        CreativeSpore.SuperTilemapEditor.TileData d = new CreativeSpore.SuperTilemapEditor.TileData();
        Vector2 spot = Vector2.zero;
        for (int x = 1; x < 200 && spot == Vector2.zero; x++) for (int y = 0; y < 200; y++) { d.SetData(layer.GetTileData(x, y)); if (d.tileId == Host.GameData.FishTile) { spot = new Vector2(x, y); break; } }
        o.WriteLine("spot " + spot);
        g.player.transform.position = new Vector3(spot.x - 1, spot.y, 0);
        Hold(s, "Fishing Rod");
        s.Do("move 1 0", "move 0 0", "wait 0.3", "down Hud.Attack", "wait 0.1", "up Hud.Attack", "wait 1.2", "screen");
        for (int i = 0; i < 40 && g.hud.ui_Fishing.Active; i++)
        {
            Slider gem = (Slider)Host.Scene.Get(g.hud.ui_Fishing, "gem"), bar = (Slider)Host.Scene.Get(g.hud.ui_Fishing, "bar");
            if (bar.value < gem.value) s.Do("click Fishing.Reel");
            s.Do("wait 0.2");
        }
        s.Do("wait 1", "screen");
        o.WriteLine(s.Output);
        o.WriteLine("inv " + string.Join(",", Enumerable.Range(0, 9).Select(i => g.hotkey.GetInventorySlot(i).item + "x" + g.hotkey.GetInventorySlot(i).Quantity)));
        o.WriteLine("bag " + string.Join(",", Enumerable.Range(0, 5).Select(i => g.inventory.GetInventorySlot(i).item + "x" + g.inventory.GetInventorySlot(i).Quantity)));
        o.WriteLine("loot " + string.Join(",", Object.FindObjectsOfType<LootItem>().Select(l => l.asset.name + "@" + l.transform.position + " col " + l.myCollider.enabled)) + " player " + g.player.transform.position);
        System.IO.File.WriteAllText("/tmp/plyr/log.txt", cw.ToString() + "END");
    }

    [Fact]
    public void SaveLoad()
    {
        var cw = new System.IO.StringWriter(); System.Console.SetError(cw);
        Session s = new Session().NewGame();
        GameController g = s.Game;
        Hold(s, "Heart Fruit");
        s.Do("down Hud.Attack", "wait 0.1", "up Hud.Attack", "wait 0.5");
        g.player.TakeDamage(30, null);
        s.Do("move 1 0", "wait 0.5", "move 0 0", "wait 20");
        o.WriteLine("before " + Hud(s) + " pos " + g.player.transform.position);
        s.Do("click Hud.Menu", "click Menu.ReturnToMenu", "click Confirm.Yes", "wait 1", "click MainMenu.Play", "click CharacterSelect.Slot1", "wait 2");
        o.WriteLine("after " + Hud(s) + " pos " + g.player.transform.position);
        s.Do("screen");
        o.WriteLine(s.Output);
        System.IO.File.WriteAllText("/tmp/plyr/log.txt", cw.ToString() + "END");
    }

    [Fact]
    public void Tree()
    {
        var cw = new System.IO.StringWriter(); System.Console.SetError(cw);
        Session s = new Session().NewGame();
        GameController g = s.Game;
        var layer = g.map.floorObjectLayer[0];
        CreativeSpore.SuperTilemapEditor.TileData d = new CreativeSpore.SuperTilemapEditor.TileData();
        Vector2 spot = Vector2.zero;
        for (int x = 1; x < 200 && spot == Vector2.zero; x++) for (int y = 0; y < 200; y++) { d.SetData(layer.GetTileData(x, y)); if (d.tileId == 1) { d.SetData(layer.GetTileData(x-1, y)); if (d.tileId == 65535) { spot = new Vector2(x, y); break; } } }
        g.player.transform.position = new Vector3(spot.x - 1, spot.y + 1, 0);
        s.Do("move 0 -1", "wait 0.33", "move 1 0", "move 0 0", "wait 0.3");
        o.WriteLine("player " + g.player.transform.position + " spot " + spot + " weapon rot " + g.player.GetComponentInChildren<PlayerWeapon>().transform.rotation.eulerAngles + " action " + ((Transform)Host.Scene.Get(g.player.GetComponentInChildren<PlayerWeapon>(), "actionSpot")).position);
        s.Do("down Hud.Attack", "wait 3", "up Hud.Attack");
        d.SetData(layer.GetTileData((int)spot.x, (int)spot.y));
        o.WriteLine("tile now " + d.tileId);
        System.IO.File.WriteAllText("/tmp/plyr/log.txt", cw.ToString() + "END");
    }

    [Fact]
    public void Bow()
    {
        var cw = new System.IO.StringWriter(); System.Console.SetError(cw);
        Session s = new Session().NewGame();
        GameController g = s.Game;
        Hold(s, "Wooden Bow");
        s.Do("move 1 0", "move 0 0", "wait 0.3");
        Vector2 p = g.player.MyPosition;
        Unit u = g.map.SpawnUnit(p.x + 5f, p.y, g.world.unitAssetList.items[1]);
        s.Do("down Hud.Attack", "wait 0.5");
        o.WriteLine("ATT " + PlayerWeapon.ATTACKING + " cd " + Host.Scene.Get(g.player.GetComponentInChildren<PlayerWeapon>(), "coolingDown") + " playing " + g.IsPlaying() + " mine " + g.player.Mine);
        s.Do("up Hud.Attack");
        o.WriteLine("no arrows: unit hp " + UHp(u));
        g.inventory.AddToInventory(Item(s, "Arrow"), 5);
        for (int i = 0; i < Definitions.MAXSLOTS; i++) if (g.inventory.GetInventorySlot(i).item == Item(s, "Arrow")) { g.equipment.Equip(g.inventory.GetInventorySlot(i)); break; }
        o.WriteLine("quiver " + g.equipment.GetEquipmentSlot(4).item + " x" + g.equipment.GetEquipmentSlot(4).Quantity);
        s.Do("wait 0.5", "down Hud.Attack", "wait 0.1", "up Hud.Attack");
        for (int i = 0; i < 6; i++) { s.Do("wait 0.1"); o.WriteLine(i + " unit " + u.MyPosition + " hp " + UHp(u) + " " + u.gameObject.activeSelf + " arrows " + g.equipment.GetEquipmentSlot(4).Quantity + " player " + g.player.MyPosition + " ammo " + string.Join(",", Object.FindObjectsOfType<Ammo>().Select(a => a.transform.position + "/" + a.GetComponent<Rigidbody2D>().velocity))); }
        Hold(s, "Apprentice Staff", 1, 1);
        s.Do("wait 0.5", "down Hud.Attack", "wait 0.1", "up Hud.Attack");
        for (int i = 0; i < 6; i++) { s.Do("wait 0.1"); o.WriteLine(i + " unit " + u.MyPosition + " hp " + UHp(u) + " " + u.gameObject.activeSelf); }
        o.WriteLine(s.Output);
        System.IO.File.WriteAllText("/tmp/plyr/log.txt", cw.ToString() + "END");
    }

    [Fact]
    public void Explore()
    {
        Session s = new Session().NewGame();
        GameController g = s.Game;
        Hold(s, "Wooden Sword");
        o.WriteLine("held " + g.hotkey.EquippedItem);
        Vector2 p = g.player.MyPosition;
        Unit u = g.map.SpawnUnit(p.x + 0.8f, p.y, g.world.unitAssetList.items[0]);
        o.WriteLine("unit hp " + UHp(u) + " player hp " + Hp(s));
        for (int i = 0; i < 10; i++) { s.Do("wait 0.1"); o.WriteLine(i + " unit " + u.MyPosition + " " + u.transform.position + " hp " + UHp(u)); }
        s.Do("move 1 0", "move 0 0", "wait 0.3", "down Hud.Attack");
        for (int i = 0; i < 10; i++) { s.Do("wait 0.1"); o.WriteLine(i + " unit " + u.MyPosition + " hp " + UHp(u) + " active " + u.gameObject.activeSelf + " player " + g.player.MyPosition + " face " + g.player.GetComponent<PlayerMovement>().FaceDirection); }
        s.Do("up Hud.Attack", "wait 3");
        o.WriteLine("unit hp " + UHp(u) + " player hp " + Hp(s) + " unit at " + u.MyPosition + " player " + g.player.MyPosition + " alive " + u.gameObject.activeSelf);
        s.Do("screen");
        o.WriteLine(s.Output);
    }
}
