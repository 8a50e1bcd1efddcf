/*
 * Base class for input-device callbacks: communication errors, connection, disconnection and
 * received bytes. All default bodies do nothing, so a subclass overrides just the events it
 * handles.
 */
using System.Collections.Generic;
using MivaDex.VelvoRia.Delegate;
using MivaDex.VelvoRia.StarXpandCommand.Printer;

namespace MivaDex.VelvoRia.Delegate
{
    public abstract class InputDeviceDelegate
    {
        public virtual void OnCommunicationError(object sender, VelvoRiaException exception)
        {
        }

        public virtual void OnConnected(object sender)
        {
        }

        public virtual void OnDisconnected(object sender)
        {
        }

        /// <summary>
        /// The received bytes are typed as a read-only list rather than an array.
        /// </summary>
        public virtual void OnDataReceived(object sender, IReadOnlyList<byte> data)
        {
        }
    }
}
