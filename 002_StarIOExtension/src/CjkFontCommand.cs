/*
 * Builds the command that selects an ordered list of CJK ideograph fonts: AppendCjkFont appends a
 * fixed seven-byte header, then the four code bytes that ToFontCodes derives from the requested
 * fonts.
 */
using System.Collections.Generic;
using MivaDex.StarIOExtension;

internal class CjkFontCommand {
    /// <summary>
    /// コマンドを生成します。
    /// </summary>
    /// <param name="commands">生成したコマンドを格納するリスト。</param>
    /// <param name="value">設定値。</param>
    public static void AppendCjkFont(List<byte> commands, params CjkUnifiedIdeographFont[] value) {
        byte[] fontCodes = ToFontCodes(value);
        // The header is always followed by exactly four code bytes, whatever number of fonts was
        // passed.
        commands.AddRange(new byte[] {ControlBytes.Esc,  ControlBytes.Gs,  41,  85,  5,  0,  65});
        commands.AddRange(fontCodes);
    }
    
    /// <summary>
    /// コマンドを生成します。
    /// </summary>
    /// <param name="commands">生成したコマンドを格納するリスト。</param>
    /// <param name="value">設定値。</param>
    public static void AppendCjkFontReserved(List<byte> commands, params CjkUnifiedIdeographFont[] value) {
    }

    public static void AppendCjkFontSelect(List<byte> commands, params CjkUnifiedIdeographFont[] value) {
    }

    public static void AppendCjkFontReset(List<byte> commands, params CjkUnifiedIdeographFont[] value) {
    }

    private static byte[] ToFontCodes(params CjkUnifiedIdeographFont[] fonts) {
        Dictionary<CjkUnifiedIdeographFont, byte> codes = new Dictionary<CjkUnifiedIdeographFont, byte>() { { CjkUnifiedIdeographFont.Japanese, (byte)1 }, { CjkUnifiedIdeographFont.SimplifiedChinese, (byte)2 }, { CjkUnifiedIdeographFont.TraditionalChinese, (byte)3 }, { CjkUnifiedIdeographFont.Hangul, (byte)4 } };
        byte[] result = new byte[4];

        // No fonts yields four zero bytes, so the command keeps its full length.
        if (fonts.Length == 0) {
            return result;
        }
        
        // Duplicates are dropped and first-occurrence order is kept, so (Hangul, Japanese, Hangul)
        // gives {4, 1, 0, 0}, with unfilled slots staying zero.
        CjkUnifiedIdeographFont[] distinctFonts = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Distinct(fonts));
        for (int index = 0; index < distinctFonts.Length; index++) {
            // A font value outside the four-entry table throws KeyNotFoundException.
            result[index] = codes[distinctFonts[index]];
        }
        
        return result;
    }
}
