namespace MivaDex.VelvoRia.Internal.Util
{
    /// <summary>
    /// Bit masks of the printers' status bytes. DcN is the same bit as Bit(N-1).
    /// </summary>
    internal enum ResponseConstants : byte
    {
        Bit0 = 0x01,
        Bit1 = 0x02,
        Bit2 = 0x04,
        Bit3 = 0x08,
        Bit4 = 0x10,
        Bit5 = 0x20,
        Bit6 = 0x40,
        Bit7 = 0x80,
        BIT0 = Bit0,
        BIT1 = Bit1,
        Dc1 = Bit0,
        Dc2 = Bit1,
        Dc3 = Bit2,
        Dc4 = Bit3,
        Dc5 = Bit4,
        Dc6 = Bit5,
        Dc7 = Bit6,
        Dc8 = Bit7,

        /// <summary>Set in a mobile ESC/POS printer's status reply; bit 7 is always clear in a plain ESC/POS one.</summary>
        Mobile = Bit7,

        BitPositionOfIsInfrastructureMode = Bit0,
        BitPositionOfIsConnectedWiredLan = Bit1,
        BitPositionOfIsWlanDisabled = Bit2,
        BitPositionOfIsAPConnectionSucceeded = Bit3,
    }
}
