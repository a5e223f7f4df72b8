/*
 * Player colors and turn or result states. RED and MY_TURN, being first, are the zero defaults.
 */
using UnityEngine;

namespace Assets.CookieBlast.Scripts.MyScripts
{
    public enum PLAYER_COLOR
    {
        RED,
        BLUE
    }

    public enum GAME_STATE
    {
        MY_TURN,
        OPPONENT_TURN,
        REPLAYING,
        WIN,
        LOSE,
        DRAW
    }
}
