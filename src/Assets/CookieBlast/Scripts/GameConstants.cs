/*
 * Enumerations for the cookie match game: board item kinds, breaker effects, boosters, match
 * search direction, game phase, cage type and map level status. Each enum holds only values,
 * numbered in the order they are declared.
 */
using UnityEngine;

namespace Assets.CookieBlast.Scripts
{
	/// <summary>
	/// Only NONE and COOKIE_RAMDOM set a value, and each later member counts up by one, so adding a
	/// member renumbers all that follow it. For example, COOKIE_RAINBOW is 2 and COLLECTIBLE_20 is
	/// 73.
	/// </summary>
	public enum ITEM_TYPE {
        NONE = 0,

		//COOKIE
		COOKIE_RAMDOM = 1,
		COOKIE_RAINBOW,
		
		/// <summary>
		/// Each colour is a group of four: the plain cookie, then its column, row and bomb
		/// breakers. So COOKIE_n is 3 + 4 × (n − 1); for example, COOKIE_6 is 23.
		/// </summary>
		COOKIE_1,
		COOKIE_1_COLUMN_BREAKER,
		COOKIE_1_ROW_BREAKER,
		COOKIE_1_BOMB_BREAKER,
		
		COOKIE_2,
		COOKIE_2_COLUMN_BREAKER,
		COOKIE_2_ROW_BREAKER,
		COOKIE_2_BOMB_BREAKER,
		
		COOKIE_3,
		COOKIE_3_COLUMN_BREAKER,
		COOKIE_3_ROW_BREAKER,
		COOKIE_3_BOMB_BREAKER,
		
		COOKIE_4,
		COOKIE_4_COLUMN_BREAKER,
		COOKIE_4_ROW_BREAKER,
		COOKIE_4_BOMB_BREAKER,
		
		COOKIE_5,
		COOKIE_5_COLUMN_BREAKER,
		COOKIE_5_ROW_BREAKER,
		COOKIE_5_BOMB_BREAKER,
		
		COOKIE_6,
		COOKIE_6_COLUMN_BREAKER,
		COOKIE_6_ROW_BREAKER,
		COOKIE_6_BOMB_BREAKER,
		
		//MARSHMALLOW
		MARSHMALLOW,
		
		//GINGERBREAD
		GINGERBREAD_RANDOM,
		
		GINGERBREAD_1,
		GINGERBREAD_2,
		GINGERBREAD_3,
		GINGERBREAD_4,
		GINGERBREAD_5,
		GINGERBREAD_6,
		
		//CHOCOLATE
		CHOCOLATE_1_LAYER,
		CHOCOLATE_2_LAYER,
		CHOCOLATE_3_LAYER,
		CHOCOLATE_4_LAYER,
		CHOCOLATE_5_LAYER,
		CHOCOLATE_6_LAYER,
		
		//ROCK_CANDY
		ROCK_CANDY_RANDOM,
		
		ROCK_CANDY_1,
		ROCK_CANDY_2,
		ROCK_CANDY_3,
		ROCK_CANDY_4,
		ROCK_CANDY_5,
		ROCK_CANDY_6,
		
		/// <summary>
		/// The X breakers sit apart from their colour groups, at 48 to 53, so they fall outside the
		/// four-per-colour layout.
		/// </summary>
		COOKIE_1_X_BREAKER,
		COOKIE_2_X_BREAKER,
		COOKIE_3_X_BREAKER,
		COOKIE_4_X_BREAKER,
		COOKIE_5_X_BREAKER,
		COOKIE_6_X_BREAKER,

		COLLECTIBLE_1,
		COLLECTIBLE_2,
		COLLECTIBLE_3,
		COLLECTIBLE_4,
		COLLECTIBLE_5,
		COLLECTIBLE_6,
		COLLECTIBLE_7,
		COLLECTIBLE_8,
		COLLECTIBLE_9,
		COLLECTIBLE_10,
		COLLECTIBLE_11,
		COLLECTIBLE_12,
		COLLECTIBLE_13,
		COLLECTIBLE_14,
		COLLECTIBLE_15,
		COLLECTIBLE_16,
		COLLECTIBLE_17,
		COLLECTIBLE_18,
		COLLECTIBLE_19,
		COLLECTIBLE_20
    };

    /// <summary>
    /// No value is set here, so NORMAL is 0 and the default value, while NONE comes last at 6.
    /// </summary>
    public enum BREAKER_EFFECT
    {
        NORMAL,
        BIG_ROW_BREAKER,
        BIG_COLUMN_BREAKER,
        CROSS,
        CROSS_X_BREAKER,
        BOMB_X_BREAKER,
        NONE
    };

    public enum BOOSTER_TYPE
    {
        NONE = 0,
        SINGLE_BREAKER,
        COLUMN_BREAKER,
        ROW_BREAKER,
        RAINBOW_BREAKER,
        OVEN_BREAKER,
        BEGIN_FIVE_MOVES,
        BEGIN_RAINBOW_BREAKER,
        BEGIN_BOMB_BREAKER,
    };

    public enum FIND_DIRECTION
    {
        NONE = 0,
        ROW,
        COLUMN
    };

    public enum GAME_STATE
    {
        PREPARING_LEVEL = 0,
        WAITING_USER_SWAP,
        PRE_WIN_AUTO_PLAYING,
        OPENING_POPUP,
        NO_MATCHES_REGENERATING,
        DESTROYING_ITEMS,
    };

    public enum CAGE_TYPE
    {
        NONE = 0,
        CAGE_1,
    };

    public enum MAP_LEVEL_STATUS
    {
        LOCKED = 0,
        CURRENT ,
        OPENED,
    };
}
