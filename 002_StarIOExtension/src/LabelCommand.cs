/*
 * Writes the label setting command Esc Rs 120 followed by 0, 1 or 2, chosen by AppendLabelType
 * from the LabelType value.
 */
using System.Collections.Generic;
using MivaDex.StarIOExtension;

internal class LabelCommand {
    /// <summary>
    /// コマンドを生成します。
    /// </summary>
    /// <param name="commands">生成したコマンドを格納するリスト。</param>
    /// <param name="value">設定値。</param>
    public static void AppendLabelReserved(List<byte> commands, LabelType value) {
    }
    
    /// <summary>
    /// コマンドを生成します。
    /// </summary>
    /// <param name="commands">生成したコマンドを格納するリスト。</param>
    /// <param name="value">設定値。</param>
    public static void AppendLabelType(List<byte> commands, LabelType value) {
        // Unlike the dictionary-based builders, an unrecognised value never throws here: the
        // default arm shares the Invalid branch and sends 0.
        switch (value) {
            case LabelType.Invalid:
            default:
                commands.AddRange(new byte[] {ControlBytes.Esc,  ControlBytes.Rs,  120,  0});
                return;
            case LabelType.Valid:
                // Valid sends 1, so the final byte is the only part that varies between the three
                // cases.
                commands.AddRange(new byte[] {ControlBytes.Esc,  ControlBytes.Rs,  120,  1});
                return;
            case LabelType.ValidWithDetection:
                // ValidWithDetection sends 2; each case appends all four bytes itself and returns.
                commands.AddRange(new byte[] {ControlBytes.Esc,  ControlBytes.Rs,  120,  2});
                return;
        }
    }
    
    /// <summary>
    /// コマンドを生成します。
    /// </summary>
    /// <param name="commands">生成したコマンドを格納するリスト。</param>
    /// <param name="value">設定値。</param>
    public static void AppendLabelSpare(List<byte> commands, LabelType value) {
    }

    /// <summary>
    /// コマンドを生成します。
    /// </summary>
    /// <param name="commands">生成したコマンドを格納するリスト。</param>
    /// <param name="value">設定値。</param>
    public static void AppendLabelSpare2(List<byte> commands, LabelType value) {
    }
    
    public static void AppendLabelSpare3(List<byte> commands, LabelType value) {
    }
}
