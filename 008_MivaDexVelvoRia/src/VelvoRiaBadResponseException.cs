namespace MivaDex.VelvoRia
{
    /// <summary>
    /// Indicates that the host received an illegal response through the communication.
    /// </summary>
    public class VelvoRiaBadResponseException : VelvoRiaException
    {
        /// <summary>
        /// Initializes a new instance of <see cref="VelvoRiaBadResponseException" />.
        /// </summary>
        /// <param name="message">Detail message.</param>
        public VelvoRiaBadResponseException(string message) : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of <see cref="VelvoRiaBadResponseException" />.
        /// </summary>
        /// <param name="message">Detail message.</param>
        /// <param name="innerException">The inner exception.</param>
        public VelvoRiaBadResponseException(string message, System.Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Initializes a new instance of <see cref="VelvoRiaBadResponseException" />.
        /// </summary>
        public VelvoRiaBadResponseException()
        {
        }
    }
}
