namespace MivaDex.VelvoRia.StarXpandCommand.Printer
{
    /// <summary>
    /// Label parameter class.
    /// </summary>
    public class LabelParameter
    {
        /// <summary>
        /// Enable Label
        /// </summary>
        public bool Enable { get; private set; } = true;

        /// <summary>
        /// Set whether to enable Label.
        /// </summary>
        /// <param name="enable">Enable Label(Default: ON)</param>
        public LabelParameter SetEnable(bool enable)
        {
            // This class is declared in the Printer namespace. Enable starts true, so only
            // SetEnable(false) turns it off.
            this.Enable = enable;
            return this;
        }
    }
}
