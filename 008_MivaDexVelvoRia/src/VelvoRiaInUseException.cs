namespace MivaDex.VelvoRia
{
    /// <summary>
    /// Indicates that another process currently exclusively uses the printer.
    /// </summary>
    public class VelvoRiaInUseException : VelvoRiaException
    {
        /// <summary>
        /// Initializes a new instance of <see cref="VelvoRiaInUseException" />.
        /// </summary>
        /// <param name="message">Detail message.</param>
        public VelvoRiaInUseException(string message) : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of <see cref="VelvoRiaInUseException" />.
        /// </summary>
        /// <param name="message">Detail message.</param>
        /// <param name="innerException">The inner exception.</param>
        public VelvoRiaInUseException(string message, System.Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Initializes a new instance of <see cref="VelvoRiaInUseException" />.
        /// </summary>
        public VelvoRiaInUseException()
        {
        }
    }
}
