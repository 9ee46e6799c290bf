using UnityEngine;

public static class GameModeState
{
    //游戏模式 1代表蟑螂 2代表蚊子
    public static int gameMode = 2;
}
