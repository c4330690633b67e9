/*
 * Plays the arena, dungeon and PVP modes end to end through scripted sessions. Each test hosts an
 * online room via AtMaster, which walks from the waiting area to that mode's master and taps it.
 * The test then drives clicks and waits and checks controller state, the player's position, the
 * log and item counts. The waits are sized so the mode's countdowns, such as the 5-second wave gap
 * and the exit timer, have passed before the next check.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class ArenaTests
{
    // Hosts a room of the mode and walks from the waiting area's start to its master (2 right, 2 up) and taps it.
    static Session AtMaster(string tab, string create)
    {
        return OnlineTests.Hosting(tab, create).Do("move 1 0", "wait 0.66", "move 0 1", "wait 0.5", "move 0 0", "down Hud.Attack", "up Hud.Attack", "wait 0.2");
    }

    static List<Unit> Spawned(Session s)
    {
        // ToList takes a copy, so a ForEach that kills units runs over a fixed snapshot of the
        // controller's "spawned" field.
        return ((List<Unit>)OnlineTests.Get(s.scene.Get<ArenaController>(), "spawned")).ToList();
    }

    static void Kill(Session s, Unit unit)
    {
        unit.TakeDamage(1000, s.Game.player);
    }

    static int Count(Session s, string item)
    {
        // First throws when no item in the world's list has that name, so a misspelt name fails
        // the test instead of counting zero.
        return s.Game.inventory.GetQuantityOf(s.Game.world.itemAssetList.items.First(i => i.name == item));
    }

    [Fact]
    public void ArenaWavesRewardsMedalAndMerchant()
    {
        Session s = AtMaster("ShowArena", "CreatePublicArenaGame");
        Assert.True(s.Game.hud.ui_Arena.Active);
        // Map 1 plus 5.5 seconds lets the arena start. Vector3 == accepts a squared difference
        // below about 1e-10, so the position check survives float rounding.
        s.Do("click ArenaMap.Select1", "wait 5.5");
        ArenaController arena = s.scene.Get<ArenaController>();
        Assert.True(arena.Running && s.Game.player.transform.position == new Vector3(310, 10, 0));
        for (int wave = 0; wave < 2; wave++)
        {
            // Each wave puts two live units in the strip 300 <= x < 320. The 6-second wait covers
            // the 5-second gap to the next wave, and after the second wave it covers the exit
            // countdown.
            Assert.Equal(2, Spawned(s).Count(u => u.Alive && u.transform.position.x >= 300 && u.transform.position.x < 320));
            Spawned(s).ForEach(u => Kill(s, u));
            s.Do("wait 6");
        }
        Assert.True(s.Output.Contains("Exiting arena in 5 seconds") && !arena.Running);
        // Two cleared waves pay exactly one Wood, one Gem and one Arena Medal, and the exit leaves
        // the player at (340, 8, 0).
        Assert.Equal(new[] { 1, 1, 1 }, new[] { Count(s, "Wood"), Count(s, "Gem"), Count(s, "Arena Medal") });
        Assert.Equal(new Vector3(340, 8, 0), s.Game.player.transform.position);

        // From the exit point the player walks left and up to the merchant. Buying shop slot 0
        // takes the one Medal (1 → 0) and gives a Wooden Sword.
        s.Do("move -1 0", "wait 1", "move 0 1", "wait 0.5", "move 0 0", "down Hud.Attack", "up Hud.Attack", "wait 0.2");
        Assert.True(s.Game.hud.ui_IAP.Active);
        s.Do("click ShopSlot_0", "click IAP.Buy", "wait 0.1");
        Assert.Equal(new[] { 0, 1 }, new[] { Count(s, "Arena Medal"), Count(s, "Wooden Sword") });
    }

    [Fact]
    public void ArenaAboveLevelIsRefusedAndAWaveEndsWhenAllItsUnitsAreDead()
    {
        Session s = AtMaster("ShowArena", "CreatePrivateArenaGame");
        // Map 2 asks for a higher level than a fresh character has, so it is refused and the arena
        // doesn't run.
        s.Do("click ArenaMap.Select2", "wait 0.1");
        ArenaController arena = s.scene.Get<ArenaController>();
        Assert.True(s.Output.Contains("Your level is not high enough") && !arena.Running);

        s.Do("click ArenaMap.Select1", "wait 5.5");
        // Killing only the first of the wave's two units must not end the wave: 3 seconds later
        // there is no Wave 2 and no Wood. Killing index 1 ends it within a second and pays one
        // Wood.
        Spawned(s).Take(1).ToList().ForEach(u => Kill(s, u));
        s.Do("wait 3");
        Assert.True(!s.Output.Contains("Wave 2") && Count(s, "Wood") == 0);
        Kill(s, Spawned(s)[1]);
        s.Do("wait 1");
        Assert.True(s.Output.Contains("Wave 2 in 5 seconds") && Count(s, "Wood") == 1);

        // Returning to the menu mid-arena must stop the arena, hide its content object and clear
        // the multiplayer Arena flag.
        s.Do("click Hud.Menu", "click Menu.ReturnToMenu", "click Confirm.Yes", "wait 0.2");
        Assert.False(arena.Running || ((GameObject)OnlineTests.Get(arena, "arenaContent")).activeSelf || s.Game.multiplayer.Arena);
    }

    [Fact]
    public void DungeonPortalBuildsTheRolledDungeonAndBossesLeadOut()
    {
        Session s = AtMaster("ShowDungeon", "CreatePublicDungeonGame");
        // The confirm dialog names the level range before entry, and Yes puts the player on the
        // instance's Entrance.
        Assert.StartsWith("This portal are for player levels between 1 and 10", ((TMPro.TextMeshProUGUI)OnlineTests.Get(s.Game.hud.ui_Confirm, "message")).text);
        s.Do("click Confirm.Yes", "wait 0.2");
        DungeonInstanceController instance = s.Game.multiplayer.CurrentDungeon;
        Assert.True(instance.gameObject.activeInHierarchy && s.Game.player.transform.position == instance.Entrance);
        // Monsters, mini boss and boss stand on their spawn points, the treasures lie on theirs.
        Objects[] near = Object.FindObjectsOfType<Objects>().Where(o => instance.GetComponentsInChildren<Transform>().Skip(2).Any(t => Vector2.Distance(t.position, o.transform.position) < 1f)).ToArray();
        Assert.Equal(new[] { 5, 2 }, new[] { near.Count(o => o is Unit), near.Count(o => o is LootItem) });
        // The unit within 1 of the first boss spawn is the boss. Killing it ends the dungeon:
        // after 6 seconds the instance is inactive, CurrentDungeon is null and the player stands
        // at (370, 8, 0).
        Unit boss = (Unit)near.First(o => Vector2.Distance(o.transform.position, instance.bossSpawns[0].position) < 1f);
        Assert.Equal("Slime Queen", boss.asset.name);
        Kill(s, boss);
        s.Do("wait 6");
        Assert.True(s.Output.Contains("Exiting arena in 5 seconds") && s.Game.multiplayer.CurrentDungeon == null && !instance.gameObject.activeSelf);
        Assert.Equal(new Vector3(370, 8, 0), s.Game.player.transform.position);
    }

    [Fact]
    public void PVPBattleUntilDeathThenRespawnInTheWaitingArea()
    {
        Session s = AtMaster("ShowPVPArena", "CreatePublicPVPArenaGame");
        // Accepting the ready prompt turns on battle mode and sets the pvp controller's foginited
        // field.
        Assert.Equal("Are you ready?", ((TMPro.TextMeshProUGUI)OnlineTests.Get(s.Game.hud.ui_Confirm, "message")).text);
        s.Do("click Confirm.Yes", "wait 0.1");
        PVPArenaController pvp = s.Game.pvpArenaController;
        Assert.True(pvp.BattleMode && (bool)OnlineTests.Get(pvp, "foginited"));
        // On one of the holder's spawn points, not on the holder itself.
        Assert.Contains(((GameObject)OnlineTests.Get(pvp, "spawnPointHolder")).GetComponentsInChildren<Transform>().Skip(1), t => t.position == s.Game.player.transform.position);

        // Damage with no attacker kills the player, and 2 seconds later battle mode is off.
        // Respawn then returns the player to the waiting area at (400, 8, 0).
        s.Game.player.TakeDamage(1000, null);
        s.Do("wait 2");
        Assert.False(pvp.BattleMode);
        s.Do("click Gameover.Respawn", "wait 0.5");
        Assert.True(s.Game.IsPlaying() && s.Game.player.transform.position == new Vector3(400, 8, 0));
    }
}
