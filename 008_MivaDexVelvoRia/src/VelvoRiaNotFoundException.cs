namespace MivaDex.VelvoRia
{
    /// <summary>
    /// Indicates that the device could not be found.
    /// </summary>
    public class VelvoRiaNotFoundException : VelvoRiaException
    {
        /// <summary>
        /// Initializes a new instance of <see cref="VelvoRiaNotFoundException" />.
        /// </summary>
        /// <param name="message">Detail message.</param>
        public VelvoRiaNotFoundException(string message) : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of <see cref="VelvoRiaNotFoundException" />.
        /// </summary>
        /// <param name="message">Detail message.</param>
        /// <param name="innerException">The inner exception.</param>
        public VelvoRiaNotFoundException(string message, System.Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Initializes a new instance of <see cref="VelvoRiaNotFoundException" />.
        /// </summary>
        public VelvoRiaNotFoundException()
        {
        }
    }
}
