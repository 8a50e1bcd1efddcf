/*
 * Builds spacing commands from a single setting clamped to 0–7 and appends them to a byte list the
 * caller owns. The clamp keeps every derived value, at most 18, within one byte when it is cast.
 */
using System.Collections.Generic;

internal class SpacingCommands
{
    /// <summary>
    /// Emits three commands, 11 bytes in all: character space n, then line space 2n and a 't' value
    /// n, each of the last two preceded by a 0 byte. For example, spacing 3 gives 1B 20 03 1B 73 00
    /// 06 1B 74 00 03.
    /// </summary>
    public static void AppendCharacterSpacing(List<byte> builder, int spacing)
    {
        if (spacing < 0)
        {
            spacing = 0;
        }

        if (spacing > 7)
        {
            spacing = 7;
        }

        int characterSpace = spacing;
        int lineSpace = spacing * 2;

        builder.AddRange(new byte[] {
            ControlBytes.Esc,
            (byte)' ',
            (byte)characterSpace,
            ControlBytes.Esc,
            (byte)'s',
            (byte)0, (byte)lineSpace,
            ControlBytes.Esc,
            (byte)'t',
            (byte)0, (byte)characterSpace
        });
    }

    /// <summary>
    /// Appends nothing.
    /// </summary>
    public static void AppendSpacingPlaceholder(List<byte> builder, int spacing)
    {
        // No process.
    }

    /// <summary>
    /// Emits 7 bytes: the same character-space command, then FS 'S' 0 2n in place of the 's' and
    /// 't' commands.
    /// </summary>
    public static void AppendCharacterSpacingFs(List<byte> builder, int spacing)
    {
        if (spacing < 0)
        {
            spacing = 0;
        }

        if (spacing > 7)
        {
            spacing = 7;
        }

        int characterSpace = spacing;
        int lineSpace = spacing * 2;

        builder.AddRange(new byte[] {
            ControlBytes.Esc,
            (byte)' ',
            (byte)characterSpace,
            ControlBytes.Fs,
            (byte)'S',
            (byte)0, (byte)lineSpace
        });
    }

    /// <summary>
    /// Line space is 4 + 2n, which ranges from 4 to 18, and the final byte is half of that, 2 + n.
    /// For example, spacing 10 is clamped to 7, giving 18 and 9.
    /// </summary>
    public static void AppendLineSpacing(List<byte> builder, int spacing)
    {
        if (spacing < 0)
        {
            spacing = 0;
        }

        if (spacing > 7)
        {
            spacing = 7;
        }

        int characterSpace = spacing;
        int lineSpace = 4 + spacing * 2;

        builder.AddRange(new byte[] {
            ControlBytes.Esc,
            (byte)' ',
            (byte)characterSpace,
            ControlBytes.Esc,
            (byte)'s',
            (byte)0, (byte)lineSpace,
            ControlBytes.Esc,
            (byte)'t',
            (byte)0, (byte)(lineSpace / 2)
        });
    }
}
