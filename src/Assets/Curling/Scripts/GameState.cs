/*
 * Turn and result states with explicit numbers. OpponentTurn, being zero, is the default.
 */
using UnityEngine;

namespace Assets.Curling.Scripts
{
    public enum GameState
    {
        OpponentTurn = 0,
        MyTurn = 1,
        Replay = 2,
        LostGame = 3,
        WinGame = 4,
        DrawGame = 5,
    };
}
