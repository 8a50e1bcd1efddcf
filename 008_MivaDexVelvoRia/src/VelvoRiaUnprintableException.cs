namespace MivaDex.VelvoRia
{
    /// <summary>
    /// Indicates that the printer cannot print because of printer status error (Printer Not Ready, Cover Open, etc.).
    /// </summary>
    public class VelvoRiaUnprintableException : VelvoRiaException
    {
        private StarPrinterStatus _status;

        /// <summary>
        /// Gets the Status of StarPrinterStatus.
        /// </summary>
        public StarPrinterStatus Status { get => _status; internal set => _status = value; }

        /// <summary>
        /// Initializes a new instance of <see cref="VelvoRiaUnprintableException" />.
        /// </summary>
        /// <param name="message">Detail message.</param>
        public VelvoRiaUnprintableException(string message) : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of <see cref="VelvoRiaUnprintableException" />.
        /// </summary>
        /// <param name="message">Detail message.</param>
        /// <param name="innerException">The inner exception.</param>
        public VelvoRiaUnprintableException(string message, System.Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Initializes a new instance of <see cref="VelvoRiaUnprintableException" />.
        /// </summary>
        public VelvoRiaUnprintableException()
        {
        }
    }
}
