namespace Assets.Cengatrix.Scripts
{
    /// <summary>
    /// The block type.
    /// </summary>
    public enum BlockType
    {
        /// <summary>
        /// The i block.
        /// </summary>
        IBlock,

        /// <summary>
        /// The j block.
        /// </summary>
        JBlock,

        /// <summary>
        /// The l block.
        /// </summary>
        LBlock,

        /// <summary>
        /// The o block.
        /// </summary>
        OBlock,

        /// <summary>
        /// The s block.
        /// </summary>
        SBlock,

        /// <summary>
        /// The t block.
        /// </summary>
        TBlock,

        /// <summary>
        /// The z block.
        /// </summary>
        ZBlock
    }
}
