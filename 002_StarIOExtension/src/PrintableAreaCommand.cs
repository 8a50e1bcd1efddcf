/*
 * Writes the printable area command Esc Rs 65 plus one code byte; AppendPrintableArea and
 * AppendPrintableAreaAlternate produce identical output through the private
 * AppendPrintableAreaCode.
 */
using System.Collections.Generic;
using MivaDex.StarIOExtension;

internal class PrintableAreaCommand {
    /// <summary>
    /// コマンドを生成します。
    /// </summary>
    /// <param name="commands">生成したコマンドを格納するリスト。</param>
    /// <param name="value">設定値。</param>
    public static void AppendPrintableArea(List<byte> commands, PrintableAreaType value) {
        AppendPrintableAreaCode(commands, value);
    }

    /// <summary>
    /// コマンドを生成します。
    /// </summary>
    /// <param name="commands">生成したコマンドを格納するリスト。</param>
    /// <param name="value">設定値。</param>
    public static void AppendPrintableAreaAlternate(List<byte> commands, PrintableAreaType value) {
        AppendPrintableAreaCode(commands, value);
    }
    
    /// <summary>
    /// コマンドを生成します。
    /// </summary>
    /// <param name="commands">生成したコマンドを格納するリスト。</param>
    /// <param name="value">設定値。</param>
    public static void AppendPrintableAreaReserved(List<byte> commands, PrintableAreaType value) {
    }
    
    private static void AppendPrintableAreaCode(List<byte> commands, PrintableAreaType value) {
        // Standard and Type1 to Type4 map to 0-4 in order, so Type3 sends 3; other values throw
        // KeyNotFoundException.
        Dictionary<PrintableAreaType, byte> codes = new Dictionary<PrintableAreaType, byte>() { {PrintableAreaType.Standard, 0}, {PrintableAreaType.Type1, 1}, {PrintableAreaType.Type2, 2}, {PrintableAreaType.Type3, 3}, {PrintableAreaType.Type4, 4}};
        // The code byte is the only part that varies, so each call adds four bytes.
        commands.AddRange(new byte[] {ControlBytes.Esc,  ControlBytes.Rs,  65,  codes[value]});
    }
}
