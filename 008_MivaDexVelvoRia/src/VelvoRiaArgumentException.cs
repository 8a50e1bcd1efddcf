namespace MivaDex.VelvoRia
{
    /// <summary>
    /// Indicates that the parameter value is not valid.
    /// </summary>
    public class VelvoRiaArgumentException : VelvoRiaException
    {
        /// <summary>
        /// Initializes a new instance of <see cref="VelvoRiaArgumentException" />.
        /// </summary>
        /// <param name="message">Detail message.</param>
        public VelvoRiaArgumentException(string message) : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of <see cref="VelvoRiaArgumentException" />.
        /// </summary>
        /// <param name="message">Detail message.</param>
        /// <param name="innerException">The inner exception.</param>
        public VelvoRiaArgumentException(string message, System.Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Initializes a new instance of <see cref="VelvoRiaArgumentException" />.
        /// </summary>
        public VelvoRiaArgumentException()
        {
        }
    }
}
