// Stand-in for the firmware update server client's log report (FirmwareLogReport, PrinterInfo),
// which 008_MivaDexVelvoRia's StarPrinterSettingFirmware builds before an update when diagnostic
// upload is enabled. See FirmwareService.cs.
using System;

namespace MivaDex.VelvoRia.Internal.Setting.Firmware
{
    /// <summary>The printer a firmware log report is about.</summary>
    internal class PrinterInfo
    {
        public PrinterInfo(string modelName, int? connectedInterface, string currentVersion, string latestVersion, string serialNumber)
        {
            ModelName = modelName;
            ConnectedInterface = connectedInterface;
            CurrentVersion = currentVersion;
            LatestVersion = latestVersion;
            SerialNumber = serialNumber;
        }

        public string ModelName { get; }
        public int? ConnectedInterface { get; }
        public string CurrentVersion { get; }
        public string LatestVersion { get; }
        public string SerialNumber { get; }
    }

    internal class FirmwareLogReport
    {
        public FirmwareLogReport(PrinterInfo printer)
        {
            Printer = printer;
            Time = DateTime.UtcNow;
        }

        public PrinterInfo Printer { get; }

        public DateTime Time { get; }

        /// <summary>Tab-separated: time, model, interface, current version, latest version, serial number.</summary>
        public string ToLine()
        {
            return string.Join("\t", Time.ToString("o"), Printer.ModelName, Printer.ConnectedInterface?.ToString() ?? "",
                Printer.CurrentVersion, Printer.LatestVersion, Printer.SerialNumber);
        }
    }
}
