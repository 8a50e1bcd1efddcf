/*
 * Emits the hold-print setting: AppendHoldPrint and AppendHoldPrintAlternate both delegate to
 * AppendHoldPrintState, which turns a HoldPrintType into one code byte after a fixed three-byte
 * prefix.
 */
using System.Collections.Generic;
using MivaDex.StarIOExtension;

internal class HoldPrintCommand {
    /// <summary>
    /// コマンドを生成します。
    /// </summary>
    /// <param name="commands">生成したコマンドを格納するリスト。</param>
    /// <param name="value">設定値。</param>
    public static void AppendHoldPrint(List<byte> commands, HoldPrintType value) {
        // Output is identical to AppendHoldPrintAlternate, since both go through the same encoder.
        AppendHoldPrintState(commands, value);
    }

    /// <summary>
    /// コマンドを生成します。
    /// </summary>
    /// <param name="commands">生成したコマンドを格納するリスト。</param>
    /// <param name="value">設定値。</param>
    public static void AppendHoldPrintAlternate(List<byte> commands, HoldPrintType value) {
        AppendHoldPrintState(commands, value);
    }
    
    /// <summary>
    /// コマンドを生成します。
    /// </summary>
    /// <param name="commands">生成したコマンドを格納するリスト。</param>
    /// <param name="value">設定値。</param>
    public static void AppendHoldPrintOff(List<byte> commands, HoldPrintType value) {
    }

    /// <summary>
    /// コマンドを生成します。
    /// </summary>
    /// <param name="commands">生成したコマンドを格納するリスト。</param>
    /// <param name="value">設定値。</param>
    public static void AppendHoldPrintReserved(List<byte> commands, HoldPrintType value) {
    }

    public static void AppendHoldPrintSpare(List<byte> commands, HoldPrintType value) {
    }

    public static void AppendHoldPrintSpare2(List<byte> commands, HoldPrintType value) {
    }
    
    public static void AppendHoldPrintState(List<byte> commands, HoldPrintType value) {
        // Default maps to 255 rather than continuing after 0 and 1; any HoldPrintType outside
        // these three throws KeyNotFoundException before anything is appended, leaving the list
        // untouched.
        Dictionary<HoldPrintType, byte> codes = new Dictionary<HoldPrintType, byte>() { { HoldPrintType.Invalid, (byte)0 }, { HoldPrintType.Valid, (byte)1 }, { HoldPrintType.Default, (byte)255 } };
        // Four bytes in total: Esc, Syn, Dc3, then the code, so Valid appends Esc Syn Dc3 1.
        commands.AddRange(new byte[] {ControlBytes.Esc,  ControlBytes.Syn,  ControlBytes.Dc3,  codes[value]});
    }
}
