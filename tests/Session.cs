using System;
using System.IO;
using Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// A game started as the host starts it, in a fresh save folder, driven by the host's input commands.
public class Session
{
    public readonly Scene scene;
    public readonly Commands commands;
    readonly StringWriter output = new StringWriter();

    public Session(string saveFolder = null)
    {
        string folder = saveFolder ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", folder);
        PlayerPrefs.Reload();
        UnityEngine.Random.InitState(7);
        scene = SceneBuilder.Build();
        commands = new Commands(scene, output);
        commands.Frames(2);
    }

    public GameController Game { get { return scene.game; } }

    public string Output { get { return output.ToString(); } }

    public Session Do(params string[] lines)
    {
        foreach (string line in lines)
        {
            commands.Execute(line);
        }
        return this;
    }

    // Main menu → empty slot → character creation with a look and a name → the game loads.
    public Session NewGame(string name = "Ayla", int slot = 1)
    {
        return Do("click MainMenu.Play", "click CharacterSelect.Slot" + slot, "click CharacterCreate.NextHair", "click CharacterCreate.NextFace",
            "type CharacterCreate.Name " + name, "click CharacterCreate.Create", "wait 2");
    }
}
