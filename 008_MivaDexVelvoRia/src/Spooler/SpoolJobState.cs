namespace MivaDex.VelvoRia.Spooler
{
    /// <summary>
    /// State of a spool job (codes 1 to 9 of the printer's reply, SpoolJobConverter).
    /// </summary>
    public enum SpoolJobState
    {
        Unknown,
        Accepted,
        PrintFailedByTimeoutBeforePrinting,
        Printing,
        WaitingPaperTaken,
        WaitingPrinterReady,
        PrintSucceeded,
        PrintFailedByPrinterError,
        PrintFailedByTimeout,
        PrintFailedByPowerOff
    }
}
