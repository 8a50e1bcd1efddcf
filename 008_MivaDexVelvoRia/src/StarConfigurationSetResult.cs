namespace MivaDex.VelvoRia
{
    /// <summary>
    /// Result of StarPrinter.SetStarConfigurationAsync: the printer took the document (Accepted)
    /// or has already applied it (Applied).
    /// </summary>
    public enum StarConfigurationSetResult
    {
        Accepted,
        Applied
    }
}
