using System;
using UnityEngine;

namespace Host
{
    // The start: what the Unity player does. Builds the scene, runs its frames and reads a player's input, one command a line.
    public static class Program
    {
        public static int Main(string[] args)
        {
            Scene scene = SceneBuilder.Build(Array.IndexOf(args, "--hardcore") >= 0);
            Commands commands = new Commands(scene, Console.Out);
            commands.Frames(2);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (!commands.Execute(line))
                {
                    break;
                }
            }
            return 0;
        }
    }
}
