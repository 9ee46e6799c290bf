using UnityEngine;

/// <summary>The scenes the scripts load, built in code.</summary>
public static class Scenes
{
    public static void Register()
    {
        Engine.RegisterScene("MainMenu", MainMenuScene.Build);
        Engine.RegisterScene("GameMode1", () => GameScene.Build(1));
        Engine.RegisterScene("GameMode2", () => GameScene.Build(2));
    }
}
