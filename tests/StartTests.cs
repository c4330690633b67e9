/*
 * Plays the game from launch: it makes an offline character, walks it, leaves to the menu and
 * loads the save back. It also checks that a click on a hidden button is refused, and that map
 * generation depends only on floor and seed. The first test records name, map seed, hour and
 * position before leaving, and compares them after loading slot 1.
 */
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void NewOfflineGameIsCreatedPlayedSavedAndLoadedBack()
    {
        Session s = new Session();
        Assert.True(s.Game.hud.ui_MainMenu.Active);

        Vector3 start = s.NewGame("Ayla").Game.player.transform.position;
        // The 12 s idle lets the clock move on by at least an hour without any connection.
        s.Do("move 1 0", "wait 1", "move 0 0", "wait 12");
        Assert.True(s.Game.IsPlaying());
        Assert.True(s.Game.multiplayer.IsMaster);
        Assert.Equal("Ayla", s.Game.charCreator.CharName);
        // The map seed is read from a private field and must match after the reload.
        int seed = (int)Host.Scene.Get(s.Game.map, "seed");
        Vector3 position = s.Game.player.transform.position;
        Assert.True(position.x > start.x, "the player walks");
        int hour = s.Game.time.CurrentTime;
        Assert.True(hour >= 1, "the clock runs offline");

        s.Do("click Hud.Menu", "click Menu.ReturnToMenu", "click Confirm.Yes", "wait 1");
        Assert.False(s.Game.IsPlaying());
        Assert.True(s.Game.hud.ui_MainMenu.Active);

        s.Do("click MainMenu.Play", "click CharacterSelect.Slot1", "wait 2");
        Assert.True(s.Game.IsPlaying());
        Assert.Equal("Ayla", s.Game.charCreator.CharName);
        Assert.Equal(1, s.Game.charCreator.CurrentHair);
        Assert.Equal(1, s.Game.charCreator.CurrentFace);
        Assert.Equal(seed, (int)Host.Scene.Get(s.Game.map, "seed"));
        Assert.Equal(hour, s.Game.time.CurrentTime);
        // Position is compared within 0.01 instead of exactly, to allow for float rounding through
        // the save.
        Assert.True(Vector3.Distance(position, s.Game.player.transform.position) < 0.01f);
    }

    [Fact]
    public void ATapOnAHiddenButtonDoesNothingAndSaysSo()
    {
        Session s = new Session().NewGame().Do("move 1 0", "wait 1", "move 0 0");
        Vector3 position = s.Game.player.transform.position;
        // Respawn is not on screen while the player lives, so Do logs it and the player stays put.
        s.Do("click Gameover.Respawn", "wait 0.1");
        Assert.Contains("not on screen: Gameover.Respawn", s.Output);
        Assert.Equal(position, s.Game.player.transform.position);
    }

    [Fact]
    public void MapGeneratorIsDeterministicInFloorAndSeed()
    {
        MapGenerator generator = new GameObject("gen").AddComponent<MapGenerator>();
        // The same floor and seed give equal maps, and changing either one gives a different map.
        MapData a = generator.GenerateMap(1, 42), b = generator.GenerateMap(1, 42), c = generator.GenerateMap(1, 43), d = generator.GenerateMap(0, 42);
        Assert.Equal(a.brushType, b.brushType);
        Assert.NotEqual(a.brushType, c.brushType);
        Assert.NotEqual(a.brushType, d.brushType);
        // brushType holds one entry per cell of a size by size grid.
        Assert.Equal(generator.size * generator.size, a.brushType.Length);
    }
}
