using UnityEngine;

/// <summary>The MainMenu scene (placeholder: the start issue fills it).</summary>
public static class MainMenuScene
{
    public static void Build() { }
}
