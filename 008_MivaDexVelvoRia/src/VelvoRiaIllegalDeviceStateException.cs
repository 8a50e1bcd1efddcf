namespace MivaDex.VelvoRia
{
    /// <summary>
    /// Indicates a state in which communication of some kind cannot be performed.
    /// </summary>
    public class VelvoRiaIllegalDeviceStateException : VelvoRiaException
    {
        /// <summary>
        /// Initializes a new instance of <see cref="VelvoRiaIllegalDeviceStateException" />.
        /// </summary>
        /// <param name="message">Detail message.</param>
        public VelvoRiaIllegalDeviceStateException(string message) : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of <see cref="VelvoRiaIllegalDeviceStateException" />.
        /// </summary>
        /// <param name="message">Detail message.</param>
        /// <param name="innerException">The inner exception.</param>
        public VelvoRiaIllegalDeviceStateException(string message, System.Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Initializes a new instance of <see cref="VelvoRiaIllegalDeviceStateException" />.
        /// </summary>
        public VelvoRiaIllegalDeviceStateException()
        {
        }
    }
}
