/*
 * Base class for printer callbacks: communication errors, ready versus error, the three paper
 * states (ready, near-empty, empty), and the cover opening and closing. Every virtual body is
 * empty, so subclasses override only the events they care about.
 */
using MivaDex.VelvoRia.Delegate;
using MivaDex.VelvoRia.StarXpandCommand.Printer;

namespace MivaDex.VelvoRia.Delegate
{
    public abstract class PrinterDelegate
    {
        public virtual void OnCommunicationError(object sender, VelvoRiaException exception)
        {
        }

        public virtual void OnReady(object sender)
        {
        }

        public virtual void OnError(object sender)
        {
        }

        public virtual void OnPaperReady(object sender)
        {
        }

        public virtual void OnPaperNearEmpty(object sender)
        {
        }

        public virtual void OnPaperEmpty(object sender)
        {
        }

        public virtual void OnCoverOpened(object sender)
        {
        }

        public virtual void OnCoverClosed(object sender)
        {
        }
    }
}
