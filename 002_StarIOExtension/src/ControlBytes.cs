/// <summary>
/// Names the 32 ASCII C0 control codes, 0x00 through 0x1F, as static readonly bytes that the
/// command builders place inside their byte arrays. Because the fields are static, callers read
/// them through the class name. The empty public constructor creates an instance that holds no
/// state.
/// </summary>
internal class ControlBytes
{
    public ControlBytes()
    {
    }

    public static readonly byte Nul = 0x00;
    public static readonly byte Soh = 0x01;
    public static readonly byte Stx = 0x02;
    public static readonly byte Etx = 0x03;
    public static readonly byte Eot = 0x04;
    public static readonly byte Enq = 0x05;
    public static readonly byte Ack = 0x06;
    public static readonly byte Bel = 0x07;
    public static readonly byte Bs  = 0x08;
    public static readonly byte Ht  = 0x09;
    public static readonly byte Lf  = 0x0A;
    public static readonly byte Vt  = 0x0B;
    public static readonly byte Ff  = 0x0C;
    public static readonly byte Cr  = 0x0D;
    public static readonly byte So  = 0x0E;
    public static readonly byte Si  = 0x0F;
    public static readonly byte Dle = 0x10;
    public static readonly byte Dc1 = 0x11;
    public static readonly byte Dc2 = 0x12;
    public static readonly byte Dc3 = 0x13;
    public static readonly byte Dc4 = 0x14;
    public static readonly byte Nak = 0x15;
    public static readonly byte Syn = 0x16;
    public static readonly byte Etb = 0x17;
    public static readonly byte Can = 0x18;
    public static readonly byte Em  = 0x19;
    public static readonly byte Sub = 0x1A;
    /// <summary>
    /// Esc, Fs, Gs and Rs are the codes the command builders here use as command prefixes.
    /// </summary>
    public static readonly byte Esc = 0x1B;
    public static readonly byte Fs  = 0x1C;
    public static readonly byte Gs  = 0x1D;
    public static readonly byte Rs  = 0x1E;
    public static readonly byte Us  = 0x1F;
}
