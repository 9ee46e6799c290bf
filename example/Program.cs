// The start: does the engine's part. It registers the scenes the scripts load, loads "MainMenu" first and plays frames.
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        Scenes.Register();
        Engine.LoadScene("MainMenu");
        Engine.Run(1);
        Engine.Quit();
    }
}
