/*
 * Emits the paper-present status setting: AppendPaperPresentStatus and
 * AppendPaperPresentStatusAlternate both delegate to AppendPaperPresentStatusCode, which appends
 * Esc Syn Dc4 and one code byte.
 */
using System.Collections.Generic;
using MivaDex.StarIOExtension;

internal class PaperPresentStatusCommand {
    /// <summary>
    /// コマンドを生成します。
    /// </summary>
    /// <param name="commands">生成したコマンドを格納するリスト。</param>
    /// <param name="value">設定値。</param>
    public static void AppendPaperPresentStatus(List<byte> commands, PaperPresentStatusType value) {
        // Produces exactly the same bytes as the Alternate variant.
        AppendPaperPresentStatusCode(commands,value);
    }

    /// <summary>
    /// コマンドを生成します。
    /// </summary>
    /// <param name="commands">生成したコマンドを格納するリスト。</param>
    /// <param name="value">設定値。</param>
    public static void AppendPaperPresentStatusAlternate(List<byte> commands, PaperPresentStatusType value) {
        AppendPaperPresentStatusCode(commands,value);
    }
    
    /// <summary>
    /// コマンドを生成します。
    /// </summary>
    /// <param name="commands">生成したコマンドを格納するリスト。</param>
    /// <param name="value">設定値。</param>
    public static void AppendPaperPresentStatusOff(List<byte> commands, PaperPresentStatusType value) {
    }

    /// <summary>
    /// コマンドを生成します。
    /// </summary>
    /// <param name="commands">生成したコマンドを格納するリスト。</param>
    /// <param name="value">設定値。</param>
    public static void AppendPaperPresentStatusReserved(List<byte> commands, PaperPresentStatusType value) {
    }
    
    public static void AppendPaperPresentStatusSpare(List<byte> commands, PaperPresentStatusType value) {
    }

    public static void AppendPaperPresentStatusSpare2(List<byte> commands, PaperPresentStatusType value) {
    }
    
    public static void AppendPaperPresentStatusCode(List<byte> commands, PaperPresentStatusType value) {
        // Invalid, Valid and Default map to 0, 1 and 255; any other value throws
        // KeyNotFoundException, so nothing is appended for it.
        Dictionary<PaperPresentStatusType, byte> codes = new Dictionary<PaperPresentStatusType, byte>() { { PaperPresentStatusType.Invalid, (byte)0 }, { PaperPresentStatusType.Valid, (byte)1 }, { PaperPresentStatusType.Default, (byte)255 } };
        // Shares the Esc Syn prefix and value table with the hold-print builder; only Dc4 in the
        // third byte tells them apart, so Default appends Esc Syn Dc4 255.
        commands.AddRange(new byte[] {ControlBytes.Esc,  ControlBytes.Syn,  ControlBytes.Dc4,  codes[value]});
    }
}
