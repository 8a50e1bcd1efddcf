namespace MivaDex.VelvoRia.Spooler
{
    /// <summary>
    /// Interface through which the printer received a spool job (SpoolJobConverter).
    /// </summary>
    public enum SpoolJobReceivedInterface
    {
        Unknown,
        UsbPrinterClass,
        UsbAOA,
        UsbiAP,
        Bluetooth,
        Lan,
        CloudPRNT,
        WebPRNT,
        SMCS
    }
}
