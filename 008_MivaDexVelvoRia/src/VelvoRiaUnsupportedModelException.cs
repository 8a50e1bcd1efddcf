namespace MivaDex.VelvoRia
{
    /// <summary>
    /// Indicates that the device model is not supported.
    /// </summary>
    public class VelvoRiaUnsupportedModelException : VelvoRiaException
    {
        /// <summary>
        /// Initializes a new instance of <see cref="VelvoRiaUnsupportedModelException" />.
        /// </summary>
        /// <param name="message">Detail message.</param>
        public VelvoRiaUnsupportedModelException(string message) : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of <see cref="VelvoRiaUnsupportedModelException" />.
        /// </summary>
        /// <param name="message">Detail message.</param>
        /// <param name="innerException">The inner exception.</param>
        public VelvoRiaUnsupportedModelException(string message, System.Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Initializes a new instance of <see cref="VelvoRiaUnsupportedModelException" />
        /// </summary>
        public VelvoRiaUnsupportedModelException()
        {
        }
    }
}
