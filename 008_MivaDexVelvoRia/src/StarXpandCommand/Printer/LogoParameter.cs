namespace MivaDex.VelvoRia.StarXpandCommand.Printer
{
    /// <summary>
    /// Logo parameter class.
    /// </summary>
    public class LogoParameter
    {
        /// <summary>
        /// Logo area specification"key code"
        /// </summary>
        public string KeyCode { get; private set; }

        /// <summary>
        /// Set logo parameter.
        /// </summary>
        /// <param name="keyCode">Specify the key code set in the logo area.</param>
        public LogoParameter(string keyCode)
        {
            // The key code is stored as given, and null or empty strings are not rejected here.
            this.KeyCode = keyCode;
        }
    }
}
