/*
 * Base class for cash-drawer callbacks: communication errors, changes of the open/close signal,
 * and status changes that carry a detail object. Each default body is empty, so overriding any of
 * them is optional.
 */
using MivaDex.VelvoRia.Delegate;
using MivaDex.VelvoRia.StarXpandCommand.Printer;

namespace MivaDex.VelvoRia.Delegate
{
    public abstract class DrawerDelegate
    {
        public virtual void OnCommunicationError(object sender, VelvoRiaException exception)
        {
        }

        public virtual void OnOpenCloseSignalSwitched(object sender, bool openCloseSignal)
        {
        }

        public virtual void OnStatusChanged(object sender, IStarPrinterStatusDetail statusDetail)
        {
        }
    }
}
