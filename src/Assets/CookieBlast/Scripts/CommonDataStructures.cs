/*
 * Enumerations for swap directions, target kinds, tile kinds and waffle levels. Each one starts
 * with NONE, which as the first member has the value zero and is the default for any unassigned
 * field of that type.
 */
using UnityEngine;

namespace Assets.CookieBlast.Scripts
{
    public enum SWAP_DIRECTION
    {
        NONE,
        TOP,
        RIGHT,
        BOTTOM,
        LEFT
    };

    public enum TARGET_TYPE
    {
        NONE,
        SCORE,
        COOKIE,
        MARSHMALLOW,
        WAFFLE,
        COLLECTIBLE,
        COLUMN_ROW_BREAKER,
        BOMB_BREAKER,
        X_BREAKER,
        CAGE,
        RAINBOW,
        GINGERBREAD,
        CHOCOLATE,
        ROCK_CANDY
    };

    public enum TILE_TYPE
    {
        NONE,
        PASS_THROUGH,
        LIGHT_TILE,
        DARD_TILE
    };

    public enum WAFFLE_TYPE
    {
        NONE,
        WAFFLE_1,
        WAFFLE_2,
        WAFFLE_3,
        WAFFLE_4
    };
}
