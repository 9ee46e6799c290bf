using UnityEngine;

/// <summary>The scenes the scripts load, built in code.</summary>
public static class Scenes
{
    public static void Register()
    {
        Engine.RegisterScene("MainMenu", () => new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>());
    }
}
