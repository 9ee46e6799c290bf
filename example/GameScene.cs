using UnityEngine;

/// <summary>The scenes GameMode1 and GameMode2 (placeholder: the game scenes issue fills it).</summary>
public static class GameScene
{
    public static void Build(int mode) { }
}
