/*
 * Turns barcode requests into printer command bytes appended to a caller's List<byte>, in one of
 * several printer dialects. Each public Append method drops null data, bounds the height where it
 * is sent as one byte, and hands off to a private writer. The writers pick an Emulation value and
 * translate symbology, bar width and the text flag into bytes through the lookup tables. The
 * raster path instead draws bars into a BarcodeImage and sends them as repeated pixel rows,
 * optionally followed by a text image taken from that same BarcodeImage.
 */
using System.Linq;
using System.Collections.Generic;
using MivaDex.StarIOExtension;

internal class BarcodeCommandWriter
{
    /// <summary>
    /// Each table property builds a new Dictionary on every read. StarPRNT and StarLine both use
    /// this table, so changing an entry changes the byte sent for that symbology in both.
    /// </summary>
    static Dictionary<BarcodeSymbology, byte> StarSymbologyCodes { get { return new Dictionary<BarcodeSymbology, byte>() { { BarcodeSymbology.UPCE, 48 }, {  BarcodeSymbology.UPCA, 49 }, {  BarcodeSymbology.JAN8, 50 }, {  BarcodeSymbology.JAN13, 51 }, {  BarcodeSymbology.Code39, 52 }, {  BarcodeSymbology.ITF, 53 }, {  BarcodeSymbology.Code128, 54 }, {  BarcodeSymbology.Code93, 55 }, {  BarcodeSymbology.NW7, 56 } }; } }
    static Dictionary<BarcodeSymbology, byte> EscPosSymbologyCodes { get { return new Dictionary<BarcodeSymbology, byte>() { { BarcodeSymbology.UPCE, 66 }, {  BarcodeSymbology.UPCA, 65 }, {  BarcodeSymbology.JAN8, 68 }, {  BarcodeSymbology.JAN13, 67 }, {  BarcodeSymbology.Code39, 69 }, {  BarcodeSymbology.ITF, 70 }, {  BarcodeSymbology.Code128, 73 }, {  BarcodeSymbology.Code93, 72 }, {  BarcodeSymbology.NW7, 71 } }; } }

    /// <summary>
    /// ExtMode1 to ExtMode9 reuse the codes of Mode1 to Mode9, so in the Star dialects each such
    /// pair prints identically.
    /// </summary>
    static Dictionary<BarcodeWidth, byte> StarWidthCodes { get { return new Dictionary<BarcodeWidth, byte>() { { BarcodeWidth.Mode1, 49 }, {  BarcodeWidth.Mode2, 50 }, {  BarcodeWidth.Mode3, 51 }, {  BarcodeWidth.Mode4, 52 }, {  BarcodeWidth.Mode5, 53 }, {  BarcodeWidth.Mode6, 54 }, {  BarcodeWidth.Mode7, 55 }, {  BarcodeWidth.Mode8, 56 }, {  BarcodeWidth.Mode9, 57 }, {  BarcodeWidth.Mode10, 65 }, {  BarcodeWidth.Mode11, 66 }, {  BarcodeWidth.Mode12, 67 }, {  BarcodeWidth.Mode13, 68 }, {  BarcodeWidth.Mode14, 69 }, {  BarcodeWidth.Mode15, 70 }, {  BarcodeWidth.ExtMode1, 49 }, {  BarcodeWidth.ExtMode2, 50 }, {  BarcodeWidth.ExtMode3, 51 }, {  BarcodeWidth.ExtMode4, 52 }, {  BarcodeWidth.ExtMode5, 53 }, {  BarcodeWidth.ExtMode6, 54 }, {  BarcodeWidth.ExtMode7, 55 }, {  BarcodeWidth.ExtMode8, 56 }, {  BarcodeWidth.ExtMode9, 57 } }; } }
    /// <summary>
    /// Mode1 to Mode15 cycle through 2, 3 and 4, so Mode4, Mode7 and Mode10 all give 2. ExtMode1 to
    /// ExtMode6 give 1 to 6, and ExtMode7 to ExtMode9 give 1.
    /// </summary>
    static Dictionary<BarcodeWidth, byte> EscPosWidthCodes { get { return new Dictionary<BarcodeWidth, byte>() { { BarcodeWidth.Mode1, 2 }, {  BarcodeWidth.Mode2, 3 }, {  BarcodeWidth.Mode3, 4 }, {  BarcodeWidth.Mode4, 2 }, {  BarcodeWidth.Mode5, 3 }, {  BarcodeWidth.Mode6, 4 }, {  BarcodeWidth.Mode7, 2 }, {  BarcodeWidth.Mode8, 3 }, {  BarcodeWidth.Mode9, 4 }, {  BarcodeWidth.Mode10, 2 }, {  BarcodeWidth.Mode11, 3 }, {  BarcodeWidth.Mode12, 4 }, {  BarcodeWidth.Mode13, 2 }, {  BarcodeWidth.Mode14, 3 }, {  BarcodeWidth.Mode15, 4 }, {  BarcodeWidth.ExtMode1, 1 }, {  BarcodeWidth.ExtMode2, 2 }, {  BarcodeWidth.ExtMode3, 3 }, {  BarcodeWidth.ExtMode4, 4 }, {  BarcodeWidth.ExtMode5, 5 }, {  BarcodeWidth.ExtMode6, 6 }, {  BarcodeWidth.ExtMode7, 1 }, {  BarcodeWidth.ExtMode8, 1 }, {  BarcodeWidth.ExtMode9, 1 } }; } }
    /// <summary>
    /// Same as EscPosWidthCodes except ExtMode7 and ExtMode8, which give 7 and 8 here instead of 1.
    /// </summary>
    static Dictionary<BarcodeWidth, byte> EscPosMobileWidthCodes { get { return new Dictionary<BarcodeWidth, byte>() { { BarcodeWidth.Mode1, 2 }, {  BarcodeWidth.Mode2, 3 }, {  BarcodeWidth.Mode3, 4 }, {  BarcodeWidth.Mode4, 2 }, {  BarcodeWidth.Mode5, 3 }, {  BarcodeWidth.Mode6, 4 }, {  BarcodeWidth.Mode7, 2 }, {  BarcodeWidth.Mode8, 3 }, {  BarcodeWidth.Mode9, 4 }, {  BarcodeWidth.Mode10, 2 }, {  BarcodeWidth.Mode11, 3 }, {  BarcodeWidth.Mode12, 4 }, {  BarcodeWidth.Mode13, 2 }, {  BarcodeWidth.Mode14, 3 }, {  BarcodeWidth.Mode15, 4 }, {  BarcodeWidth.ExtMode1, 1 }, {  BarcodeWidth.ExtMode2, 2 }, {  BarcodeWidth.ExtMode3, 3 }, {  BarcodeWidth.ExtMode4, 4 }, {  BarcodeWidth.ExtMode5, 5 }, {  BarcodeWidth.ExtMode6, 6 }, {  BarcodeWidth.ExtMode7, 7 }, {  BarcodeWidth.ExtMode8, 8 }, {  BarcodeWidth.ExtMode9, 1 } }; } }

    /// <summary>
    /// False selects the first byte and true the second; the three text-flag tables differ only in
    /// these values.
    /// </summary>
    static Dictionary<bool, byte> StarHriCodes { get { return new Dictionary<bool, byte>() { {  false, 49 }, {  true, 50 } }; } }
    static Dictionary<bool, byte> EscPosHriCodes { get { return new Dictionary<bool, byte>() { {  false, 48 }, {  true, 50 } }; } }
    static Dictionary<bool, byte> EscPosMobileHriCodes { get { return new Dictionary<bool, byte>() { {  false, 0 }, {  true, 1 } }; } }

    /// <summary>
    /// Null data writes nothing, not even the terminator byte. Some symbologies are re-encoded
    /// before the command is built.
    /// </summary>
    public static void AppendStarBarcode(List<byte> commands, byte[] data, BarcodeSymbology symbology, BarcodeWidth width, int height, bool hri)
    {
        if (data == null)
        {
            return;
        }

        // Bounds the height because it is sent as one byte: 0 becomes 1 and 300 becomes 255, so
        // the later (byte) cast never wraps.
        height = Clamp(height, 1, 255);

        byte[] encoded = EncodeData(data, symbology);

        WriteStarBarcode(commands, encoded, symbology, width, height, hri);
    }

    /// <summary>
    /// Unlike the other Append methods, height is not clamped here; it is only a row count, so zero
    /// or a negative value gives no bar rows. The text is written after the bars from the same
    /// image, so keep this order.
    /// </summary>
    public static void AppendBarcodeRaster(List<byte> commands, byte[] data, BarcodeSymbology symbology, BarcodeWidth width, int height, bool hri, int position)
    {
        if (data == null)
        {
            return;
        }

        BarcodeImage image = BarcodeImage.Create(symbology, position);

        WriteBarcodeRaster(commands, data, symbology, width, height, position, image);

        if (hri)
        {
            WriteBarcodeText(commands, symbology, position, image);
        }
    }

    /// <summary>
    /// Data goes through unchanged; there is no Code128 re-encoding on this path.
    /// </summary>
    public static void AppendEscPosBarcode(List<byte> commands, byte[] data, BarcodeSymbology symbology, BarcodeWidth width, int height, bool hri)
    {
        if (data == null)
        {
            return;
        }

        height = Clamp(height, 1, 255);

        WriteEscPosBarcode(commands, data, symbology, width, height, hri);
    }

    public static void AppendEscPosMobileBarcode(List<byte> commands, byte[] data, BarcodeSymbology symbology, BarcodeWidth width, int height, bool hri)
    {
        if (data == null)
        {
            return;
        }

        height = Clamp(height, 1, 255);

        WriteEscPosMobileBarcode(commands, data, symbology, width, height, hri);
    }

    /// <summary>
    /// Takes the same arguments as the other Append methods and appends nothing.
    /// </summary>
    public static void AppendBarcodeNoOp(List<byte> commands, byte[] data, BarcodeSymbology symbology, BarcodeWidth width, int height, bool hri)
    {
    }

    /// <summary>
    /// Bounds are inclusive and min is checked first, so if min exceeded max the result would be
    /// max.
    /// </summary>
    static int Clamp(int value, int min, int max)
    {
        if (value < min) value = min;

        if (value > max) value = max;

        return value;
    }

    /// <summary>
    /// Only Code128 and Code93 are transformed, Code93 through Code39Writer.EncodeFullAscii. Every
    /// other symbology returns the caller's own array.
    /// </summary>
    static byte[] EncodeData(byte[] data, BarcodeSymbology symbology)
    {
        byte[] result;

        switch (symbology)
        {
            case BarcodeSymbology.Code128:
                result = Code128Encoder.Encode(data);
                break;

            case BarcodeSymbology.Code93:
                result = Code39Writer.EncodeFullAscii(data);
                break;

            default:
                result = data;
                break;
        }

        return result;
    }

    /// <summary>
    /// The emulation is fixed to StarPRNT. StarPRNT and StarLine select the same tables, so either
    /// would give the same bytes here.
    /// </summary>
    static void WriteStarBarcode(List<byte> commands, byte[] data, BarcodeSymbology symbology, BarcodeWidth width, int height, bool hri)
    {
        Emulation emulation = Emulation.StarPRNT;

        byte symbologyCode = GetSymbologyCode(symbology, emulation);
        byte hriCode = GetHriCode(hri, emulation);
        byte widthCode = GetWidthCode(width, emulation);

        if (data != null)
        {
            // Header order is fixed: Esc, 98, symbology, text flag, width, height. The caller
            // clamped height to 1..255, so the cast keeps its value.
            commands.AddRange(new byte[] { ControlBytes.Esc, 98, symbologyCode, hriCode, widthCode, (byte)height });
            commands.AddRange(data);
        }

        // Appended even when data is null, so a null encoding still leaves this single byte in the
        // buffer.
        commands.Add(ControlBytes.Rs);
    }

    static void WriteEscPosBarcode(List<byte> commands, byte[] data, BarcodeSymbology symbology, BarcodeWidth width, int height, bool hri)
    {
        WriteEscPosBarcodeCommon(commands, data, symbology, width, height, hri, false);
    }

    static void WriteEscPosMobileBarcode(List<byte> commands, byte[] data, BarcodeSymbology symbology, BarcodeWidth width, int height, bool hri)
    {
        WriteEscPosBarcodeCommon(commands, data, symbology, width, height, hri, true);
    }

    /// <summary>
    /// Sends four Gs-prefixed commands in one block: 72 with the text-flag code, 104 with the
    /// height, 119 with the width code, and 107 with the symbology code and a one-byte length. The
    /// data follows.
    /// </summary>
    static void WriteEscPosBarcodeCommon(List<byte> commands, byte[] data, BarcodeSymbology symbology, BarcodeWidth width, int height, bool hri, bool mobile)
    {
        Emulation emulation = Emulation.EscPos;

        if (mobile)
        {
            emulation = Emulation.EscPosMobile;

            // Only Code128 is re-encoded for mobile. A null result returns before any byte is
            // added, leaving the buffer untouched.
            if (symbology == BarcodeSymbology.Code128)
            {
                data = Code128Encoder.EncodeForMobile(data);

                if (data == null)
                {
                    return;
                }
            }
        }

        byte symbologyCode = GetSymbologyCode(symbology, emulation);
        byte hriCode = GetHriCode(hri, emulation);
        byte widthCode = GetWidthCode(width, emulation);

        // Only the low 8 bits of the length are kept, so 300 data bytes give a length byte of 44.
        commands.AddRange(new byte[] { ControlBytes.Gs, 72, hriCode, ControlBytes.Gs, 104, (byte)height, ControlBytes.Gs, 119, widthCode, ControlBytes.Gs, 107, symbologyCode, (byte)data.Length });
        commands.AddRange(data);

        if (mobile)
        {
            // Only the mobile emulation adds this trailing line feed.
            commands.Add(ControlBytes.Lf);
        }
    }

    /// <summary>
    /// Draws the bars once, then repeats that single row height times. A null bar line writes
    /// nothing. Layout runs after the line is taken and before the row byte count is read; keep
    /// that order.
    /// </summary>
    static void WriteBarcodeRaster(List<byte> commands, byte[] data, BarcodeSymbology symbology, BarcodeWidth width, int height, int position, BarcodeImage image)
    {
        image.WriteBarcode(data, width);

        byte[] line = image.GetBarLine();

        if (line == null)
        {
            return;
        }

        image.Layout();

        int lineBytes = image.GetLineByteCount();

        for (int row = 0; row < height; row++)
        {
            // Each row is 98 followed by its length in two bytes, low byte first: 72 gives 72, 0
            // and 300 gives 44, 1.
            commands.AddRange(new byte[] { (byte)98, (byte)(lineBytes % 256), (byte)(lineBytes / 256) });
            commands.AddRange(line);
        }
    }

    /// <summary>
    /// Writes TextLineCount rows from one flat text image. The rows are bracketed by two Esc 42 114
    /// 89 sequences whose fifth bytes are 50 before and 56 after. Null text writes nothing,
    /// including the brackets.
    /// </summary>
    static void WriteBarcodeText(List<byte> commands, BarcodeSymbology symbology, int position, BarcodeImage image)
    {
        byte[] text = image.GetTextImage();

        if (text == null)
        {
            return;
        }

        int lineBytes = image.GetLineByteCount();

        commands.AddRange(new byte[] { ControlBytes.Esc, 42, 114, 89, 50, ControlBytes.Nul });

        for (int row = 0; row < BarcodeImage.TextLineCount; row++)
        {
            commands.AddRange(new byte[] { (byte)98, (byte)(lineBytes % 256), (byte)(lineBytes / 256) });
            // Row r takes lineBytes bytes starting at r*lineBytes. With lineBytes 72, row 2 is
            // bytes 144 to 215. If the image is shorter, Take returns fewer bytes than the header
            // states.
            commands.AddRange(text.Skip(row * lineBytes).Take(lineBytes).ToArray());
        }

        commands.AddRange(new byte[] { ControlBytes.Esc, 42, 114, 89, 56, ControlBytes.Nul });
    }

    /// <summary>
    /// An emulation with no table, or a symbology missing from its table, yields 0 instead of an
    /// exception.
    /// </summary>
    static byte GetSymbologyCode(BarcodeSymbology symbology, Emulation emulation)
    {
        Dictionary<BarcodeSymbology, byte> table = GetSymbologyTable(emulation);

        if (table == null)
        {
            return 0;
        }

        if (!table.ContainsKey(symbology))
        {
            return 0;
        }

        return table[symbology];
    }

    static byte GetWidthCode(BarcodeWidth width, Emulation emulation)
    {
        Dictionary<BarcodeWidth, byte> table = GetWidthTable(emulation);

        if (table == null)
        {
            return 0;
        }

        if (!table.ContainsKey(width))
        {
            return 0;
        }

        return table[width];
    }

    /// <summary>
    /// Both bool keys are present in every table, so 0 comes only from an emulation with no table.
    /// </summary>
    static byte GetHriCode(bool hri, Emulation emulation)
    {
        Dictionary<bool, byte> table = GetHriTable(emulation);

        if (table == null)
        {
            return 0;
        }

        if (!table.ContainsKey(hri))
        {
            return 0;
        }

        return table[hri];
    }

    /// <summary>
    /// StarPRNT and StarLine share one table, and EscPos and EscPosMobile share another. Any other
    /// emulation returns null, which GetSymbologyCode turns into 0.
    /// </summary>
    static Dictionary<BarcodeSymbology, byte> GetSymbologyTable(Emulation emulation)
    {
        switch (emulation)
        {
            case Emulation.StarPRNT:
            case Emulation.StarLine: return StarSymbologyCodes;
            case Emulation.EscPos:
            case Emulation.EscPosMobile: return EscPosSymbologyCodes;
            default: return null;
        }
    }

    /// <summary>
    /// Unlike symbologies, EscPos and EscPosMobile have separate width tables; the text-flag
    /// selector below splits the same way.
    /// </summary>
    static Dictionary<BarcodeWidth, byte> GetWidthTable(Emulation emulation)
    {
        switch (emulation)
        {
            case Emulation.StarPRNT:
            case Emulation.StarLine: return StarWidthCodes;
            case Emulation.EscPos: return EscPosWidthCodes;
            case Emulation.EscPosMobile: return EscPosMobileWidthCodes;
            default: return null;
        }
    }

    static Dictionary<bool, byte> GetHriTable(Emulation emulation)
    {
        switch (emulation)
        {
            case Emulation.StarPRNT:
            case Emulation.StarLine: return StarHriCodes;
            case Emulation.EscPos: return EscPosHriCodes;
            case Emulation.EscPosMobile: return EscPosMobileHriCodes;
            default: return null;
        }
    }
}
