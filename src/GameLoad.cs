using UnityEngine;
public static class GameLoad
{
    /// <summary>
    /// A flag that GameManager.Update clears once to restore a saved game.
    /// </summary>
    public static bool loadGame;
}
