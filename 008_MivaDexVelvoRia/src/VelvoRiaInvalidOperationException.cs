namespace MivaDex.VelvoRia
{
    /// <summary>
    /// Indicates that the operation was invalid.
    /// </summary>
    public class VelvoRiaInvalidOperationException : VelvoRiaException
    {
        /// <summary>
        /// Initializes a new instance of <see cref="VelvoRiaInvalidOperationException" />.
        /// </summary>
        /// <param name="message">Detail message.</param>
        public VelvoRiaInvalidOperationException(string message) : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of <see cref="VelvoRiaInvalidOperationException" />.
        /// </summary>
        /// <param name="message">Detail message.</param>
        /// <param name="innerException">The inner exception.</param>
        public VelvoRiaInvalidOperationException(string message, System.Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Initializes a new instance of <see cref="VelvoRiaInvalidOperationException" />.
        /// </summary>
        public VelvoRiaInvalidOperationException()
        {
        }
    }
}
