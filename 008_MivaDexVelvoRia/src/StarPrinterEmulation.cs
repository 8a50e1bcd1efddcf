namespace MivaDex.VelvoRia
{
    /// <summary>
    /// Command emulation a printer speaks; detected at open (StarPrinterInformation.Emulation).
    /// </summary>
    public enum StarPrinterEmulation
    {
        Unknown,
        StarPRNT,
        StarLine,
        StarGraphic,
        StarDot,
        StarDotImpact,
        EscPos,
        EscPosMobile,
        EscPosMobilePOS,
        StarCD5
    }
}
