namespace MivaDex.VelvoRia.StarXpandCommand.Printer
{
    /// <summary>
    /// BlackMark parameter class.
    /// </summary>
    public class BlackMarkParameter
    {
        /// <summary>
        /// Whether to enable black mark
        /// </summary>
        public bool Enable { get; private set; } = true;

        /// <summary>
        /// Position of the search start to detect the black mark
        /// </summary>
        public BlackMarkPosition Position { get; private set; } = BlackMarkPosition.Back;

        /// <summary>
        /// Set whether to allow black mark search
        /// </summary>
        /// <param name="enable">Whether to detect the black mark(Default: ON)</param>
        public BlackMarkParameter SetEnable(bool enable)
        {
            // Detection starts enabled, so SetEnable(false) is the only way to switch it off here.
            this.Enable = enable;
            return this;
        }

        /// <summary>
        /// Set the search start position to detect the black mark
        /// </summary>
        /// <param name="position">Start position of the black mark search(Default: Back)</param>
        public BlackMarkParameter SetPosition(BlackMarkPosition position)
        {
            // Stored independently of Enable, so a position set while detection is disabled is
            // still kept.
            this.Position = position;
            return this;
        }
    }
}
