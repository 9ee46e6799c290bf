/// <summary>
/// The values of GameModeState.gameMode: 1 the cockroach, 2 the mosquito.
/// </summary>
public static class GameMode
{
    public const int Escape = 1;
    public const int Revenge = 2;
}
