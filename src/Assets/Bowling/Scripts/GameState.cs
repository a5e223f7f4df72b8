namespace Assets.Bowling.Scripts
{
    /// <summary>
    /// Shares its name with the backgammon and block-stacking GameState, but its members and order
    /// differ: it adds ReplayIdle, Recording and Draw. Values count from 0 in declaration order.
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
        /// My's player turn replay oppponent moves
        /// </summary>
        OpponentReplay,

        /// <summary>
        /// No replay
        /// </summary>
        ReplayIdle,

        /// <summary>
        /// My's player play game
        /// </summary>
        MyTurn,

        /// <summary>
        /// My's player play game and record
        /// </summary>
        Recording,

        /// <summary>
        /// Opponent was play game, So I lost game.
        /// </summary>
        Lose,

        /// <summary>
        /// No one win.
        /// </summary>
        Draw,

        /// <summary>
        /// All players are end game, Win scoring player.
        /// </summary>
        Win
    }
}
