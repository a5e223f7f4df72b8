namespace Assets.Backgammon.Scripts
{
    /// <summary>
    /// Board helpers shared by the replay and the restore of a received turn.
    /// </summary>
    public static class BackgammonUtil
    {
        /// <summary>
        /// Each player numbers the points 0-23 from their own start, so a point sent by the
        /// opponent (the received turn was theirs and it is now the user's turn) is mirrored: their
        /// 0 is this board's 23. The user's own turn is kept as it was sent.
        /// </summary>
        public static int ConvertBoardValue(int value, bool turnMine)
        {
            return turnMine ? 23 - value : value;
        }
    }
}
