using System;

namespace MivaDex.VelvoRia
{
    /// <summary>
    /// An exception that represents a failure related VelvoRia.
    /// </summary>
    public class VelvoRiaException : Exception
    {
        /// <summary>
        /// Gets or sets the on-screen error code.
        /// </summary>
        public int ErrorCode { get => base.HResult; set => base.HResult = value; }

        /// <summary>
        /// Initializes a new instance of <see cref="VelvoRiaException" />.
        /// </summary>
        /// <param name="message">Detail message.</param>
        /// <param name="innerException">The inner exception.</param>
        internal VelvoRiaException(string message, Exception innerException) : base(message, innerException)
        {
            base.HResult = (int) VelvoRiaErrorCode.Unknown;
        }

        /// <summary>
        /// Initializes a new instance of <see cref="VelvoRiaException" />.
        /// </summary>
        /// <param name="message">Detail message.</param>
        internal VelvoRiaException(string message) : this(message, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of <see cref="VelvoRiaException" />.
        /// </summary>
        internal VelvoRiaException() : this(null, null)
        {
        }
    }
}
