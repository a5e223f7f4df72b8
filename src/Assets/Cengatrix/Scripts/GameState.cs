namespace Assets.Cengatrix.Scripts
{


    /// <summary>
    /// The game state.
    /// </summary>
    public enum GameState
    {
        /// <summary>
        /// Player play and will record OpponentTurn.
        /// </summary>
        OpponentTurn,

        /// <summary>
        /// Wait for opponent to start game.
        /// </summary>
        WaitForOpponent,

        /// <summary>
        /// Play record and wait my Turn.
        /// </summary>
        Replay,

        /// <summary>
        /// Play own game and Touted will record MyRecord.
        /// </summary>
        MyTurn,

        /// <summary>
        /// Game is pause by any situation.
        /// </summary>
        Pause,

        /// <summary>
        /// Use for single play as original Tetris()
        /// </summary>
        PlayNRecord,

        /// <summary>
        /// All end game and check did I exceeded the threshold.
        /// </summary>
        CheckThresholds,

        /// <summary>
        /// Player lost game.
        /// </summary>
        LostGame,

        /// <summary>
        /// Player Won game.
        /// </summary>
        WinGame,

        /// <summary>
        /// The move is over: its records are sent, then the game waits for the opponent.
        /// </summary>
        None
    }
}
