/*
 * Wraps a printer send with a pre-send handshake and a post-send wait. Before sending, it checks
 * status, writes a command sequence and polls until the status detail's EtbCounter reads zero,
 * then writes a dense-mode command and flushes. After sending, it writes another sequence and
 * polls until the counter reads one. Each wait times itself with its own stopwatch, so every port
 * call gets only what is left of the caller's timeout. Device errors and timeouts are logged and
 * thrown as VelvoRia exceptions.
 */
using MivaDex.VelvoRia.Internal;
using MivaDex.VelvoRia.Internal.Command;
using MivaDex.VelvoRia.Internal.Log;
using MivaDex.VelvoRia.Internal.PrinterPort;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;

namespace MivaDex.VelvoRia.Internal.PrinterControl
{
  internal class PrinterControlSession : PrinterCommandBase
  {
    public PrinterControlSession(PrinterPortConnection port, bool supportsModel = false, bool supportsExtended = false) : base(port, supportsModel, supportsExtended)
    {
    }

    public override Task WaitBeforeSend(int timeout)
    {
      return this.InitializeAsync(base.Port, timeout);
    }

    public override Task WaitAfterSend(int timeout)
    {
      return this.WaitForPrintCompletionAsync(base.Port, timeout);
    }

    /// <summary>
    /// Unlike the two waits, this sends a single write with the full timeout and does not poll.
    /// </summary>
    public Task SendCommandAsync(int timeout)
    {
      return PrinterControlSession.SendCutAsync(base.Port, timeout);
    }

    private async Task InitializeAsync(PrinterPortConnection port, int timeout)
    {
      Stopwatch stopwatch = new Stopwatch();
      stopwatch.Start();
      StarPrinterStatus starPrinterStatus = await port.GetStatusAsync(timeout - (int) stopwatch.ElapsedMilliseconds).ConfigureAwait(false);
      // This check runs before anything is written and sits outside the polling loop's catch, so
      // the device-error exception is logged and thrown directly.
      if (starPrinterStatus.HasError)
      {
        VelvoRiaException velvoRiaException = new VelvoRiaUnprintableException(global::MivaDex.VelvoRia.ErrorMessages.GetMessage(VelvoRiaErrorMessage.DeviceHasError))
        {
          ErrorCode = 1000,
          Status = starPrinterStatus
        };
        LogHelper.Create(this, 46).Log(() => LogHelper.Error(velvoRiaException));
        throw velvoRiaException;
      }
      // The three commands go out in this order as one buffer in a single write.
      List<byte> list = new List<byte>();
      list.AddRange(ModeCommands.DensityCommands.BuildLight());
      list.AddRange(OptionCommands.OptionSelectors.BuildOptionTwo());
      list.AddRange(OptionCommands.OptionSelectors.BuildOptionZero());
      await port.WriteAsync(list.ToArray(), timeout - (int) stopwatch.ElapsedMilliseconds).ConfigureAwait(false);
      while (true)
      {
        try
        {
          starPrinterStatus = await port.RequestStatusAsync(timeout - (int) stopwatch.ElapsedMilliseconds).ConfigureAwait(false);
          if (starPrinterStatus.HasError)
            throw new VelvoRiaUnprintableException(global::MivaDex.VelvoRia.ErrorMessages.GetMessage(VelvoRiaErrorMessage.DeviceHasError))
            {
              ErrorCode = 1000,
              Status = starPrinterStatus
            };
          int? etbCounter = starPrinterStatus.DetailInternal.EtbCounter;
          int num = 0;
          // Breaks only when the counter has a value equal to zero; a null counter keeps polling.
          if (etbCounter.GetValueOrDefault() == num & etbCounter.HasValue)
            break;
          // This bare exception is caught just below and replaced, because the elapsed time is
          // over the timeout by then.
          if (timeout < stopwatch.ElapsedMilliseconds)
          {
            throw new VelvoRiaException();
          }
          await Task.Delay(100).ConfigureAwait(false);
        }
        catch (VelvoRiaException ex)
        {
          VelvoRiaException ex1;
          // Once the budget is spent, any caught exception becomes InitializeFailed, even a device
          // error. For example, with a 3000 ms timeout and 3050 ms elapsed, InitializeFailed is
          // thrown. Within the budget, the original exception is rethrown unchanged.
          if (timeout < stopwatch.ElapsedMilliseconds)
          {
            ex1 = new VelvoRiaUnprintableException(global::MivaDex.VelvoRia.ErrorMessages.GetMessage(VelvoRiaErrorMessage.InitializeFailed));
          }
          else
          {
            ex1 = ex;
          }
          LogHelper.Create(this, 100).Log(() => LogHelper.Error(ex1));
          throw ex1;
        }
      }
      // Runs only after the counter reads zero; the flush comes last so that pending bytes are
      // pushed out before the send.
      await port.WriteAsync(ModeCommands.DensityCommands.BuildDense(), timeout - (int) stopwatch.ElapsedMilliseconds).ConfigureAwait(false);
      await port.FlushAsync(timeout - (int) stopwatch.ElapsedMilliseconds).ConfigureAwait(false);
    }

    private async Task WaitForPrintCompletionAsync(PrinterPortConnection port, int timeout)
    {
      Stopwatch stopwatch = new Stopwatch();
      stopwatch.Start();
      List<byte> list = new List<byte>();
      list.AddRange(OptionCommands.OptionSelectors.BuildOptionOne());
      list.AddRange(ModeCommands.DensityCommands.BuildLight());
      list.AddRange(OptionCommands.OptionSelectors.BuildOptionZero());
      // The try also covers the initial write, so a write failure gets the same timeout mapping as
      // a polling failure.
      try
      {
        await port.WriteAsync(list.ToArray(), timeout - (int)stopwatch.ElapsedMilliseconds).ConfigureAwait(false);
        while (true)
        {
          StarPrinterStatus starPrinterStatus = await port.RequestStatusAsync(timeout - (int)stopwatch.ElapsedMilliseconds).ConfigureAwait(false);
          if (starPrinterStatus.HasError)
          {
            throw new VelvoRiaUnprintableException(global::MivaDex.VelvoRia.ErrorMessages.GetMessage(VelvoRiaErrorMessage.DeviceHasError))
            {
              ErrorCode = 1000,
              Status = starPrinterStatus
            };
          }
          // GetValueOrDefault turns a null counter into 0, so only a reported value of one ends
          // the wait.
          if (starPrinterStatus.DetailInternal.EtbCounter.GetValueOrDefault() == 1)
            break;
          if (timeout < stopwatch.ElapsedMilliseconds)
          {
            throw new VelvoRiaException();
          }
          await Task.Delay(100).ConfigureAwait(false);
        }
      }
      catch (VelvoRiaException ex)
      {
        VelvoRiaException ex1;
        // A timeout here becomes PrintTimedOut with error code 1002, replacing whatever was
        // caught.
        if (timeout < stopwatch.ElapsedMilliseconds)
        {
          ex1 = new VelvoRiaUnprintableException(global::MivaDex.VelvoRia.ErrorMessages.GetMessage(VelvoRiaErrorMessage.PrintTimedOut))
          {
            ErrorCode = 1002
          };
        }
        else
        {
          ex1 = ex;
        }
        LogHelper.Create(this, 170).Log(() => LogHelper.Error(ex1));
        throw ex1;
      }
    }

    private static async Task SendCutAsync(PrinterPortConnection port, int timeout)
    {
      await port.WriteAsync(MiscCommands.DrawerCutCommands.BuildCutFull(), timeout).ConfigureAwait(false);
    }
  }
}
