namespace MivaDex.VelvoRia.StarXpandCommand.Printer
{
    /// <summary>
    /// HoldPrint parameter class.
    /// </summary>
    public class HoldPrintParameter
    {
        /// <summary>
        /// Enable HoldPrint
        /// </summary>
        public bool Enable { get; private set; }

        /// <summary>
        /// Set HoldPrint.
        /// </summary>
        /// <param name="enable">Enable HoldPrint</param>
        public HoldPrintParameter(bool enable)
        {
            // No member here changes Enable after construction, so switching it needs a new
            // instance.
            this.Enable = enable;
        }
    }
}
