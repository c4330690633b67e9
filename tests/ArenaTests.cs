using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class ArenaTests
{
    // Hosts a room of the mode and walks from the waiting area's start up to the master standing 2 right, 2 up of it.
    static Session AtMaster(string tab, string create)
    {
        return OnlineTests.Hosting(tab, create).Do("move 1 0", "wait 0.66", "move 0 1", "wait 0.5", "move 0 0", "down Hud.Attack", "up Hud.Attack", "wait 0.2");
    }

    static List<Unit> Spawned(Session s)
    {
        return ((List<Unit>)Host.Scene.Get(s.scene.Get<ArenaController>(), "spawned")).ToList();
    }

    static void Kill(Session s, Unit unit)
    {
        unit.TakeDamage(1000, s.Game.player);
    }

    static int Count(Session s, string item)
    {
        return s.Game.inventory.GetQuantityOf(s.Game.world.itemAssetList.items.First(i => i.name == item));
    }

    [Fact]
    public void ArenaWavesRewardsMedalAndMerchant()
    {
        Session s = AtMaster("ShowArena", "CreatePublicArenaGame");
        Assert.True(s.Game.hud.ui_Arena.Active);
        Assert.Equal(2, s.scene.Named("ArenaMap.Select").Count(g => g.activeInHierarchy));

        s.Do("click ArenaMap.Select", "wait 5.5");
        ArenaController arena = s.scene.Get<ArenaController>();
        Assert.True(arena.Running);
        Assert.Equal(new Vector3(310, 10, 0), s.Game.player.transform.position);
        for (int wave = 0; wave < 2; wave++)
        {
            Assert.Equal(2, Spawned(s).Count(u => u.Alive && u.transform.position.x >= 300 && u.transform.position.x < 320));
            Spawned(s).ForEach(u => Kill(s, u));
            s.Do("wait 6");
        }
        Assert.Contains("Exiting arena in 5 seconds", s.Output);
        Assert.Equal(new[] { 1, 1, 1 }, new[] { Count(s, "Wood"), Count(s, "Gem"), Count(s, "Arena Medal") });
        Assert.False(arena.Running);
        Assert.Equal(new Vector3(340, 8, 0), s.Game.player.transform.position);

        s.Do("move -1 0", "wait 1", "move 0 1", "wait 0.5", "move 0 0", "down Hud.Attack", "up Hud.Attack", "wait 0.2");
        Assert.True(s.Game.hud.ui_IAP.Active);
        UIInput.Click(s.Game.hud.ui_IAP.GetComponentsInChildren<UI_ShopSlot>().First().gameObject);
        s.Do("click IAP.Buy", "wait 0.1");
        Assert.Equal(new[] { 0, 1 }, new[] { Count(s, "Arena Medal"), Count(s, "Wooden Sword") + s.Game.hotkey.GetQuantityOf(s.Game.world.itemAssetList.items.First(i => i.name == "Wooden Sword")) });
    }

    [Fact]
    public void ArenaAboveLevelIsRefusedAndAWaveEndsWhenAllItsUnitsAreDead()
    {
        Session s = AtMaster("ShowArena", "CreatePrivateArenaGame");
        UIInput.Click(s.scene.Named("ArenaMap.Select").Where(g => g.activeInHierarchy).ElementAt(1));
        s.Do("wait 0.1");
        Assert.Contains("Your level is not high enough", s.Output);
        ArenaController arena = s.scene.Get<ArenaController>();
        Assert.False(arena.Running);

        s.Do("click ArenaMap.Select", "wait 5.5");
        Spawned(s).Take(1).ToList().ForEach(u => Kill(s, u));
        s.Do("wait 3");
        Assert.DoesNotContain("Wave 2", s.Output);
        Assert.Equal(0, Count(s, "Wood"));
        Kill(s, Spawned(s)[1]);
        s.Do("wait 1");
        Assert.Contains("Wave 2 in 5 seconds", s.Output);
        Assert.Equal(1, Count(s, "Wood"));

        s.Do("click Hud.Menu", "click Menu.ReturnToMenu", "click Confirm.Yes", "wait 0.2");
        Assert.False(arena.Running);
        Assert.False(((GameObject)Host.Scene.Get(arena, "arenaContent")).activeSelf);
        Assert.False(s.Game.multiplayer.Arena);
    }

    [Fact]
    public void DungeonPortalBuildsTheRolledDungeonAndBossesLeadOut()
    {
        Session s = AtMaster("ShowDungeon", "CreatePublicDungeonGame");
        Assert.Contains("This portal are for player levels between 1 and 10", s.Output + ((TMPro.TextMeshProUGUI)Host.Scene.Get(s.Game.hud.ui_Confirm, "message")).text);
        s.Do("click Confirm.Yes", "wait 0.2");
        DungeonInstanceController instance = s.Game.multiplayer.CurrentDungeon;
        Assert.True(instance != null && instance.gameObject.activeInHierarchy);
        Assert.Equal(instance.Entrance, s.Game.player.transform.position);
        Vector3[] spawns = instance.monsterSpawns.Concat(instance.miniBossSpawns).Concat(instance.bossSpawns).Select(t => t.position).ToArray();
        Unit[] units = Object.FindObjectsOfType<Unit>().Where(u => u.Alive).ToArray();
        Assert.Equal(5, units.Length);
        Assert.All(units, u => Assert.Contains(spawns, p => Vector2.Distance(p, u.transform.position) < 1f));
        Assert.Equal("Slime King", units.First(u => Vector2.Distance(u.transform.position, instance.bossSpawns[0].position) < 1f).asset.name);
        Assert.Equal(2, Object.FindObjectsOfType<Objects>().Count(o => !(o is Unit) && instance.treasureSpawns.Any(t => Vector2.Distance(t.position, o.transform.position) < 1f)));

        units.Where(u => u.asset.name == "Slime King").ToList().ForEach(u => u.TakeDamage(1000, s.Game.player));
        s.Do("wait 6");
        Assert.Contains("Exiting arena in 5 seconds", s.Output);
        Assert.Null(s.Game.multiplayer.CurrentDungeon);
        Assert.False(instance.gameObject.activeSelf);
        Assert.Equal(new Vector3(370, 8, 0), s.Game.player.transform.position);
    }

    [Fact]
    public void PVPBattleUntilDeathThenRespawnInTheWaitingArea()
    {
        Session s = AtMaster("ShowPVPArena", "CreatePublicPVPArenaGame");
        Assert.Equal("Are you ready?", ((TMPro.TextMeshProUGUI)Host.Scene.Get(s.Game.hud.ui_Confirm, "message")).text);
        s.Do("click Confirm.Yes", "wait 0.1");
        PVPArenaController pvp = s.Game.pvpArenaController;
        Assert.True(pvp.BattleMode);
        Transform holder = ((GameObject)Host.Scene.Get(pvp, "spawnPointHolder")).transform;
        Assert.Contains(holder.GetComponentsInChildren<Transform>(), t => t.position == s.Game.player.transform.position);
        Assert.True((bool)Host.Scene.Get(pvp, "foginited"));

        s.Game.player.TakeDamage(1000, null);
        s.Do("wait 2");
        Assert.False(pvp.BattleMode);
        s.Do("click Gameover.Respawn", "wait 0.5");
        Assert.True(s.Game.IsPlaying() && s.Game.multiplayer.PVPArena);
        Assert.Equal(new Vector3(400, 8, 0), s.Game.player.transform.position);
    }
}
