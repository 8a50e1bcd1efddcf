/*
 * Writes data for a port using the CD5 emulation straight to the port, without running the
 * pre-send and post-send waits that the base class puts around each write. Both wait hooks
 * complete at once. A port error is reported as a print timeout only if the call has run past its
 * timeout.
 */
namespace MivaDex.VelvoRia.Internal.PrinterControl
{
    using MivaDex.VelvoRia.Internal.Log;
    using MivaDex.VelvoRia.Internal.PrinterPort;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Threading.Tasks;

    internal class Cd5Printer : PrinterCommandBase
    {
        public Cd5Printer(PrinterPortConnection port, bool supportsModel = false, bool supportsExtended = false)
            : base(port, supportsModel, supportsExtended)
        {
        }

        public override Task WaitBeforeSend(int timeout)
        {
            return Task.CompletedTask;
        }

        public override Task WaitAfterSend(int timeout)
        {
            return Task.CompletedTask;
        }

        public async override Task WriteDataAsync(IEnumerable<byte> aData, int timeout)
        {
            var sw = new Stopwatch();
            sw.Start();

            try
            {
                // The stopwatch was started just before this line, so nearly the whole timeout is
                // handed to the port.
                await Port.WriteAsync(aData, timeout - (int)sw.ElapsedMilliseconds).ConfigureAwait(false);
            }
            catch (VelvoRiaException)
            {
                // A port failure becomes the timed-out unprintable error only once the time budget
                // has run out. An earlier failure is rethrown unchanged and keeps its own stack.
                if (timeout < sw.ElapsedMilliseconds)
                {
                    var e = new VelvoRiaUnprintableException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.PrintTimedOut)) { ErrorCode = (int)VelvoRiaErrorCode.PrintTimedOut };
                    LogHelper.Create(typeof(PrinterCommandBase), 45).Log(() => LogHelper.Error(e));
                    throw e;
                }
                else
                {
                    throw;
                }
            }

            return;
        }
    }
}
