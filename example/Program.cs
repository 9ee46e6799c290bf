// The start: does the engine's part. It registers the scenes the scripts load, loads "MainMenu" first and plays
// frames, with the player's actions read from standard input, one a line, until it ends.
using System;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        Scenes.Register();
        Engine.LoadScene("MainMenu");
        Engine.Step(Engine.FrameTime);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            var error = Player.Command(line);
            if (error != null) Console.WriteLine(error);
        }
        Engine.Quit();
    }
}
