namespace MivaDex.VelvoRia
{
    /// <summary>
    /// Indicates that some problem occurred in communicating with the printer.
    /// </summary>
    public class VelvoRiaCommunicationException : VelvoRiaException
    {
        /// <summary>
        /// Initializes a new instance of <see cref="VelvoRiaCommunicationException" />.
        /// </summary>
        /// <param name="message">Detail message.</param>
        public VelvoRiaCommunicationException(string message) : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of <see cref="VelvoRiaCommunicationException" />.
        /// </summary>
        /// <param name="message">Detail message.</param>
        /// <param name="innerException">The inner exception.</param>
        public VelvoRiaCommunicationException(string message, System.Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Initializes a new instance of <see cref="VelvoRiaCommunicationException" />.
        /// </summary>
        public VelvoRiaCommunicationException()
        {
        }
    }
}
