/*
 * Builds the horizontal tab stop command in three variants that differ only in how many stops they
 * keep: 16 for the plain form, 32 for the wide and extended forms. For null or empty input each
 * variant sends Esc 68 with no positions. Otherwise it runs the values through BuildTabPositions
 * and wraps the resulting bytes between Esc 68 and a Nul terminator.
 */
using System;
using System.Collections.Generic;
using MivaDex.StarIOExtension;

internal class HorizontalTabCommand {
    /// <summary>
    /// Cap for AppendHorizontalTabs; WideMaxTabCount and ExtendedMaxTabCount below are both 32.
    /// </summary>
    private static readonly int MaxTabCount = 16;

    private static readonly int ExtendedMaxTabCount = 32;

    private static readonly int WideMaxTabCount = 32;
    
    /// <summary>
    /// コマンドを生成します。
    /// </summary>
    /// <param name="commands">生成したコマンドを格納するリスト。</param>
    /// <param name="value">設定値。</param>
    public static void AppendHorizontalTabs(List<byte> commands, int[] value) {
        // Null and empty both produce the bare three-byte form Esc 68 Nul, with no positions in
        // between.
        if (value == null || value.Length == 0) {
            commands.AddRange(new byte[] {ControlBytes.Esc,  68,  ControlBytes.Nul});
            return;
        }

        // Positions are deduplicated and sorted here, so callers may pass them in any order.
        byte[] positions = BuildTabPositions(value,MaxTabCount);
        if (positions.Length == 0) {
            return;
        }
        
        commands.AddRange(new byte[] {ControlBytes.Esc,  68});
        commands.AddRange(positions);
        // The Nul closes the position list; clamping in BuildTabPositions keeps every position at
        // 1 or above.
        commands.Add(ControlBytes.Nul);
    }
    
    /// <summary>
    /// コマンドを生成します。
    /// </summary>
    /// <param name="commands">生成したコマンドを格納するリスト。</param>
    /// <param name="value">設定値。</param>
    public static void AppendHorizontalTabsReserved(List<byte> commands, int[] value) {
    }

    /// <summary>
    /// コマンドを生成します。
    /// </summary>
    /// <param name="commands">生成したコマンドを格納するリスト。</param>
    /// <param name="value">設定値。</param>
    public static void AppendHorizontalTabsWide(List<byte> commands, int[] value) {
        if (value == null || value.Length == 0) {
            commands.AddRange(new byte[] {ControlBytes.Esc,  68,  ControlBytes.Nul});
            return;
        }

        byte[] positions = BuildTabPositions(value,WideMaxTabCount);
        if (positions.Length == 0) {
            return;
        }
        
        commands.AddRange(new byte[] {ControlBytes.Esc,  68});
        commands.AddRange(positions);
        commands.Add(ControlBytes.Nul);
    }

    /// <summary>
    /// コマンドを生成します。
    /// </summary>
    /// <param name="commands">生成したコマンドを格納するリスト。</param>
    /// <param name="value">設定値。</param>
    public static void AppendHorizontalTabsSpare(List<byte> commands, int[] value) {
    }
    
    /// <summary>
    /// コマンドを生成します。
    /// </summary>
    /// <param name="commands">生成したコマンドを格納するリスト。</param>
    /// <param name="value">設定値。</param>
    public static void AppendHorizontalTabsExtended(List<byte> commands, int[] value) {
        if (value == null || value.Length == 0) {
            commands.AddRange(new byte[] {ControlBytes.Esc,  68,  ControlBytes.Nul});
            return;
        }

        byte[] positions = BuildTabPositions(value,ExtendedMaxTabCount);
        if (positions.Length == 0) {
            return;
        }
        
        commands.AddRange(new byte[] {ControlBytes.Esc,  68});
        commands.AddRange(positions);
        commands.Add(ControlBytes.Nul);
    }
    
    /// <summary>
    /// Clamps each value to 1-255, drops duplicates after clamping, sorts ascending and keeps only
    /// the smallest maxCount. For example, {0, 300, 5, 1, 5} clamps to 1, 255, 5, 1, 5 and ends as
    /// {1, 5, 255}.
    /// </summary>
    private static byte[] BuildTabPositions(int[] tabs, int maxCount) {
        List<int> positions = new List<int>();
        foreach (int tab in tabs) {
            int position = tab;
            if (position < 1) {
                position = 1;
            }
            if (255 < position) {
                position = 255;
            }
            if (!(positions.Contains(position))) {
                positions.Add(position);
            }
        }

        positions.Sort();
        
        // Trimming after the sort drops the largest positions: 20 distinct values with a cap of 16
        // lose their top four.
        if (positions.Count > maxCount) {
            int excess = positions.Count - maxCount;
            positions.RemoveRange(maxCount, excess);
        }

        List<byte> result = new List<byte>();

        foreach (int position in positions) {
            // The clamp above guarantees this cast never wraps.
            result.Add((byte)position);
        }

        return result.ToArray();
    }
}
