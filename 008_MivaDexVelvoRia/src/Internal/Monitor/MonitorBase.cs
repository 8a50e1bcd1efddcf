namespace MivaDex.VelvoRia.Internal.Monitor
{
    /// <summary>
    /// One link of PrinterMonitor2's poll: it says whether it needs the printer status, which bytes
    /// it wants sent, and takes the status, the replies and communication errors.
    /// </summary>
    internal interface MonitorBase
    {
        StarPrinter Printer2 { get; set; }

        bool IsExclusive { get; }

        byte[] Buffer { get; }

        bool Process(StarPrinterStatus status);

        bool Process(byte[] data);

        void ReportError(VelvoRiaException exception);
    }

    /// <summary>
    /// Told by the monitor when polling fails (StarPrinter implements it).
    /// </summary>
    internal interface IMonitorDelegate
    {
        void OnCommunicationError(VelvoRiaException exception);
    }
}
