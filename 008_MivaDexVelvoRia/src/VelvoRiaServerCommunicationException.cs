using System;

namespace MivaDex.VelvoRia
{
    /// <summary>
    /// Separate type so callers can catch server communication failures apart from other VelvoRia
    /// errors.
    /// </summary>
    public class VelvoRiaServerCommunicationException : VelvoRiaException
    {
        public VelvoRiaServerCommunicationException(string message)
            : base(message)
        {
        }

        public VelvoRiaServerCommunicationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        public VelvoRiaServerCommunicationException()
        {
        }
    }
}
