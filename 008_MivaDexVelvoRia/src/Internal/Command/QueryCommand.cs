namespace MivaDex.VelvoRia.Internal.Command
{
    /// <summary>
    /// Function byte of a text query (1B 1D 29 fn, see TextFrames.BuildSymbol) and of its reply.
    /// </summary>
    internal enum QueryCommand : byte
    {
        /// <summary>Read the printer's StarConfiguration (the value is the password).</summary>
        GetStarConfiguration = 0x24,

        /// <summary>Read the printer's default StarConfiguration.</summary>
        GetDefaultStarConfiguration = 0x25,
    }
}
