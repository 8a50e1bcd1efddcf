namespace MivaDex.VelvoRia
{
    /// <summary>
    /// Indicates that an unknown error has occurred.
    /// </summary>
    public class VelvoRiaUnknownException : VelvoRiaException
    {
        /// <summary>
        /// Initializes a new instance of <see cref="VelvoRiaUnknownException" />.
        /// </summary>
        /// <param name="message">Detail message.</param>
        public VelvoRiaUnknownException(string message) : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of <see cref="VelvoRiaUnknownException" />.
        /// </summary>
        /// <param name="message">Detail message.</param>
        /// <param name="innerException">The inner exception.</param>
        public VelvoRiaUnknownException(string message, System.Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Initializes a new instance of <see cref="VelvoRiaUnknownException" />.
        /// </summary>
        public VelvoRiaUnknownException()
        {
        }
    }
}
