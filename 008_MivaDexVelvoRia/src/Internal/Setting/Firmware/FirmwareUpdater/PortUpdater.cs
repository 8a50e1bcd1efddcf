using System.Collections.Generic;
using System.Threading.Tasks;
using MivaDex.VelvoRia.Internal.PrinterControl;
using MivaDex.VelvoRia.Internal.PrinterPort;

namespace MivaDex.VelvoRia.Internal.Setting.Firmware.FirmwareUpdater
{
    /// <summary>
    /// Sends a firmware image to the printer (StarPrinterSettingFirmware's updater).
    /// </summary>
    internal interface IFirmwareUpdater
    {
        Task Send(IEnumerable<byte> data);
    }

    /// <summary>
    /// Base of the firmware updaters: the port and control the image goes through; each updater
    /// sends it in its own way.
    /// </summary>
    internal abstract class PortUpdater : IFirmwareUpdater
    {
        protected PortUpdater(PrinterPortConnection port, PrinterControlChannel control)
        {
            Port = port;
            Control = control;
        }

        public PrinterPortConnection Port { get; }

        public PrinterControlChannel Control { get; }

        public Task Send(IEnumerable<byte> data)
        {
            return SendAsync(data);
        }

        public abstract Task SendAsync(IEnumerable<byte> data);
    }
}
