namespace MivaDex.VelvoRia
{
    /// <summary>
    /// Indicates that the credentials are incorrect.
    /// </summary>
    public class VelvoRiaAuthenticationException : VelvoRiaException
    {
        /// <summary>
        /// Initializes a new instance of <see cref="VelvoRiaAuthenticationException" />.
        /// </summary>
        /// <param name="message">Detail message.</param>
        public VelvoRiaAuthenticationException(string message) : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of <see cref="VelvoRiaAuthenticationException" />.
        /// </summary>
        /// <param name="message">Detail message.</param>
        /// <param name="innerException">The inner exception.</param>
        public VelvoRiaAuthenticationException(string message, System.Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Initializes a new instance of <see cref="VelvoRiaAuthenticationException" />
        /// </summary>
        public VelvoRiaAuthenticationException()
        {
        }
    }
}
