namespace Assets.Backgammon.Scripts
{
    /// <summary>
    /// Values follow declaration order starting at 0, so anything stored or sent as an integer
    /// depends on this order. Reordering or inserting entries changes those meanings.
    /// </summary>
    public enum GameState
    {
        /// <summary>
        /// The game state.
        /// Wait for opponent to start game.
        /// </summary>
        WaitForOpponent,

        /// <summary>
        /// My's player turn replay oppponent moves
        /// </summary>
        MyReplay,

        /// <summary>
        /// Wait for record oppponent moves
        /// </summary>
        OpponentReplay,

        /// <summary>
        /// My's player turn to dice roll
        /// </summary>
        MyTurn,

        /// <summary>
        /// My's player turn is rolling dice
        /// </summary>
        DiceRolling,

        /// <summary>
        /// User can play
        /// </summary>
        Play,

        /// <summary>
        /// Player lost game
        /// </summary>
        LostGame,

        /// <summary>
        /// Player Won game
        /// </summary>
        WinGame
    }

    /// <summary>
    /// Gray comes first, so a default GameColor is Gray.
    /// </summary>
    public enum GameColor
    {
        Gray,
        Black,
        White
    }
}
