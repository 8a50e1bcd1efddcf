/*
 * Base class for display callbacks. Every method has an empty virtual body, so a subclass
 * overrides only the notifications it needs.
 */
using System;

namespace MivaDex.VelvoRia.Delegate
{
    public abstract class DisplayDelegate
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
    }
}
