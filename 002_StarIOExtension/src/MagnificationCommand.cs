/*
 * Writes the base magnification command: a fixed seven-byte header, then 1 for X1_5 or 0
 * otherwise.
 */
using System.Collections.Generic;
using MivaDex.StarIOExtension;

internal class MagnificationCommand {
    /// <summary>
    /// コマンドを生成します。
    /// </summary>
    /// <param name="commands">生成したコマンドを格納するリスト。</param>
    /// <param name="value">設定値。</param>
    public static void AppendBaseMagnification(List<byte> commands, BaseMagnificationType value) {
        // The header is appended before the switch, so every call adds exactly eight bytes.
        commands.AddRange(new byte[] {ControlBytes.Esc,  ControlBytes.Gs,  41,  69,  2,  0,  48});
        // X1_5 appends 1 and returns early; Standard and any other value fall through to the 0
        // below.
        switch (value) {
            case BaseMagnificationType.Standard:
                break;
            case BaseMagnificationType.X1_5:
                commands.Add(1);
                return;
        }
        commands.Add(0);
    }
    
    /// <summary>
    /// コマンドを生成します。
    /// </summary>
    /// <param name="commands">生成したコマンドを格納するリスト。</param>
    /// <param name="value">設定値。</param>
    public static void AppendBaseMagnificationReserved(List<byte> commands, BaseMagnificationType value) {
    }
}
