/*
 * Turns a CodePageType into a one-byte table number and appends a code-page selection command to a
 * byte list the caller owns. Each of the four builders has its own lookup table over the same
 * code-page keys; they differ only in the numbers chosen and the command prefix. Two builders emit
 * ESC GS 't' n (4 bytes) and two emit ESC 't' n (3 bytes). The tables are rebuilt on every call
 * and read with the dictionary indexer, so a type missing from a table throws KeyNotFoundException
 * before anything is appended. The placeholder appends nothing.
 */
using System.Collections.Generic;

using MivaDex.StarIOExtension;

internal class CodePageCommands
{
    /// <summary>
    /// Looks up the type and appends four bytes; for example, CP858 maps to 0x04 and gives 1B 1D 74
    /// 04.
    /// </summary>
    public static void AppendCodePage(List<byte> builder, CodePageType codePageType)
    {
        // Different keys can share a number: CP999 and CP1252 both map to 0x20, so they produce
        // identical bytes. CP998 maps to 0x00 and Blank to 0xFF.
        Dictionary<CodePageType, byte> dict = new Dictionary<CodePageType, byte>
        {
            {CodePageType.CP437,  0x01},
            {CodePageType.CP737,  0x0F},
            {CodePageType.CP772,  0x13},
            {CodePageType.CP774,  0x14},
            {CodePageType.CP851,  0x10},
            {CodePageType.CP852,  0x05},
            {CodePageType.CP855,  0x0B},
            {CodePageType.CP857,  0x0C},
            {CodePageType.CP858,  0x04},
            {CodePageType.CP860,  0x06},
            {CodePageType.CP861,  0x07},
            {CodePageType.CP862,  0x0D},
            {CodePageType.CP863,  0x08},
            {CodePageType.CP864,  0x0E},
            {CodePageType.CP865,  0x09},
            {CodePageType.CP866,  0x0A},
            {CodePageType.CP869,  0x11},
            {CodePageType.CP874,  0x15},
            {CodePageType.CP928,  0x12},
            {CodePageType.CP932,  0x02},
            {CodePageType.CP998,  0x00},
            {CodePageType.CP999,  0x20},
            {CodePageType.CP1001, 0x48},
            {CodePageType.CP1250, 0x21},
            {CodePageType.CP1251, 0x22},
            {CodePageType.CP1252, 0x20},
            {CodePageType.CP2001, 0x49},
            {CodePageType.CP3001, 0x4A},
            {CodePageType.CP3002, 0x4B},
            {CodePageType.CP3011, 0x4C},
            {CodePageType.CP3012, 0x4D},
            {CodePageType.CP3021, 0x4E},
            {CodePageType.CP3041, 0x4F},
            {CodePageType.CP3840, 0x40},
            {CodePageType.CP3841, 0x41},
            {CodePageType.CP3843, 0x42},
            {CodePageType.CP3844, 0x43},
            {CodePageType.CP3845, 0x44},
            {CodePageType.CP3846, 0x45},
            {CodePageType.CP3847, 0x46},
            {CodePageType.CP3848, 0x47},
            {CodePageType.UTF8,   0x80},
            {CodePageType.Blank,  0xff}
        };

        // The dictionary lookup runs while this array is built, before AddRange is called, so a
        // missing key throws and the list is left unchanged.
        builder.AddRange(new byte[] {
            ControlBytes.Esc,
            ControlBytes.Gs,
            (byte)'t',
            dict[codePageType]
        });
    }

    /// <summary>
    /// Appends nothing, whatever code page is passed.
    /// </summary>
    public static void AppendCodePagePlaceholder(List<byte> builder, CodePageType codePageType)
    {
        // No process.
    }

    /// <summary>
    /// Uses the shorter 3-byte ESC 't' n form. Most entries in its table are 0x00, so every page
    /// without its own number emits the same bytes as CP437; for example, CP864 gives 1B 74 00.
    /// </summary>
    public static void AppendCodePageSelect(List<byte> builder, CodePageType codePageType)
    {
        // Only these pages have non-zero numbers here: CP932 0x01, CP860 0x03, CP863 0x04, CP865
        // 0x05, CP999 and CP1252 0x10, CP866 0x11, CP852 0x12 and CP858 0x13. Blank keeps 0xFF, as
        // it does in AppendCodePage.
        Dictionary<CodePageType, byte> dict = new Dictionary<CodePageType, byte>
        {
            {CodePageType.CP437,  0x00},
            {CodePageType.CP737,  0x00},
            {CodePageType.CP772,  0x00},
            {CodePageType.CP774,  0x00},
            {CodePageType.CP851,  0x00},
            {CodePageType.CP852,  0x12},
            {CodePageType.CP855,  0x00},
            {CodePageType.CP857,  0x00},
            {CodePageType.CP858,  0x13},
            {CodePageType.CP860,  0x03},
            {CodePageType.CP861,  0x00},
            {CodePageType.CP862,  0x00},
            {CodePageType.CP863,  0x04},
            {CodePageType.CP864,  0x00},
            {CodePageType.CP865,  0x05},
            {CodePageType.CP866,  0x11},
            {CodePageType.CP869,  0x00},
            {CodePageType.CP874,  0x00},
            {CodePageType.CP928,  0x00},
            {CodePageType.CP932,  0x01},
            {CodePageType.CP998,  0x00},
            {CodePageType.CP999,  0x10},
            {CodePageType.CP1001, 0x00},
            {CodePageType.CP1250, 0x00},
            {CodePageType.CP1251, 0x00},
            {CodePageType.CP1252, 0x10},
            {CodePageType.CP2001, 0x00},
            {CodePageType.CP3001, 0x00},
            {CodePageType.CP3002, 0x00},
            {CodePageType.CP3011, 0x00},
            {CodePageType.CP3012, 0x00},
            {CodePageType.CP3021, 0x00},
            {CodePageType.CP3041, 0x00},
            {CodePageType.CP3840, 0x00},
            {CodePageType.CP3841, 0x00},
            {CodePageType.CP3843, 0x00},
            {CodePageType.CP3844, 0x00},
            {CodePageType.CP3845, 0x00},
            {CodePageType.CP3846, 0x00},
            {CodePageType.CP3847, 0x00},
            {CodePageType.CP3848, 0x00},
            {CodePageType.UTF8,   0x00},
            {CodePageType.Blank,  0xFF}
        };

        // The command is built only after the lookup succeeds, so an unknown type adds no bytes.
        builder.AddRange(new byte[] {
            ControlBytes.Esc,
            (byte)'t',
            dict[codePageType]
        });
    }

    /// <summary>
    /// Uses the same 3-byte ESC 't' n form as AppendCodePageSelect but with its own numbering. Here
    /// Blank maps to 0x00 like CP437, and CP999 and CP1252 share 0x11; for example, CP874 gives 1B
    /// 74 10.
    /// </summary>
    public static void AppendCodePageTable(List<byte> builder, CodePageType codePageType)
    {
        // Many pages, including CP851, CP869, CP928, CP998 and the CP1001 to CP3848 range, map to
        // 0x00 here. Their output therefore cannot be told apart from CP437's.
        Dictionary<CodePageType, byte> dict = new Dictionary<CodePageType, byte>
        {
            {CodePageType.CP437,  0x00},
            {CodePageType.CP737,  0x0D},
            {CodePageType.CP772,  0x0E},
            {CodePageType.CP774,  0x0F},
            {CodePageType.CP851,  0x00},
            {CodePageType.CP852,  0x06},
            {CodePageType.CP855,  0x09},
            {CodePageType.CP857,  0x0A},
            {CodePageType.CP858,  0x02},
            {CodePageType.CP860,  0x03},
            {CodePageType.CP861,  0x07},
            {CodePageType.CP862,  0x0B},
            {CodePageType.CP863,  0x04},
            {CodePageType.CP864,  0x0C},
            {CodePageType.CP865,  0x05},
            {CodePageType.CP866,  0x08},
            {CodePageType.CP869,  0x00},
            {CodePageType.CP874,  0x10},
            {CodePageType.CP928,  0x00},
            {CodePageType.CP932,  0x01},
            {CodePageType.CP998,  0x00},
            {CodePageType.CP999,  0x11},
            {CodePageType.CP1001, 0x00},
            {CodePageType.CP1250, 0x00},
            {CodePageType.CP1251, 0x00},
            {CodePageType.CP1252, 0x11},
            {CodePageType.CP2001, 0x00},
            {CodePageType.CP3001, 0x00},
            {CodePageType.CP3002, 0x00},
            {CodePageType.CP3011, 0x00},
            {CodePageType.CP3012, 0x00},
            {CodePageType.CP3021, 0x00},
            {CodePageType.CP3041, 0x00},
            {CodePageType.CP3840, 0x00},
            {CodePageType.CP3841, 0x00},
            {CodePageType.CP3843, 0x00},
            {CodePageType.CP3844, 0x00},
            {CodePageType.CP3845, 0x00},
            {CodePageType.CP3846, 0x00},
            {CodePageType.CP3847, 0x00},
            {CodePageType.CP3848, 0x00},
            {CodePageType.UTF8,   0x00},
            {CodePageType.Blank,  0x00}
        };

        builder.AddRange(new byte[] {
            ControlBytes.Esc,
            (byte)'t',
            dict[codePageType]
        });
    }

    /// <summary>
    /// Emits the same 4-byte ESC GS 't' n command as AppendCodePage, with the same number for every
    /// key except Blank. Blank maps to 0x00 here instead of 0xFF, which makes its bytes identical
    /// to CP998's.
    /// </summary>
    public static void AppendCodePageExtended(List<byte> builder, CodePageType codePageType)
    {
        Dictionary<CodePageType, byte> dict = new Dictionary<CodePageType, byte>
        {
            {CodePageType.CP437,  0x01},
            {CodePageType.CP737,  0x0F},
            {CodePageType.CP772,  0x13},
            {CodePageType.CP774,  0x14},
            {CodePageType.CP851,  0x10},
            {CodePageType.CP852,  0x05},
            {CodePageType.CP855,  0x0B},
            {CodePageType.CP857,  0x0C},
            {CodePageType.CP858,  0x04},
            {CodePageType.CP860,  0x06},
            {CodePageType.CP861,  0x07},
            {CodePageType.CP862,  0x0D},
            {CodePageType.CP863,  0x08},
            {CodePageType.CP864,  0x0E},
            {CodePageType.CP865,  0x09},
            {CodePageType.CP866,  0x0A},
            {CodePageType.CP869,  0x11},
            {CodePageType.CP874,  0x15},
            {CodePageType.CP928,  0x12},
            {CodePageType.CP932,  0x02},
            {CodePageType.CP998,  0x00},
            {CodePageType.CP999,  0x20},
            {CodePageType.CP1001, 0x48},
            {CodePageType.CP1250, 0x21},
            {CodePageType.CP1251, 0x22},
            {CodePageType.CP1252, 0x20},
            {CodePageType.CP2001, 0x49},
            {CodePageType.CP3001, 0x4A},
            {CodePageType.CP3002, 0x4B},
            {CodePageType.CP3011, 0x4C},
            {CodePageType.CP3012, 0x4D},
            {CodePageType.CP3021, 0x4E},
            {CodePageType.CP3041, 0x4F},
            {CodePageType.CP3840, 0x40},
            {CodePageType.CP3841, 0x41},
            {CodePageType.CP3843, 0x42},
            {CodePageType.CP3844, 0x43},
            {CodePageType.CP3845, 0x44},
            {CodePageType.CP3846, 0x45},
            {CodePageType.CP3847, 0x46},
            {CodePageType.CP3848, 0x47},
            {CodePageType.UTF8,   0x80},
            {CodePageType.Blank,  0x00}
        };

        builder.AddRange(new byte[] {
            ControlBytes.Esc,
            ControlBytes.Gs,
            (byte)'t',
            dict[codePageType]
        });
    }
}
