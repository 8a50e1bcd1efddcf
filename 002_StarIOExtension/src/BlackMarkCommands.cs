/*
 * Appends black-mark commands for a BlackMarkType to a byte list the caller owns. The methods
 * never clear or return the list, so calls can be chained onto one buffer in order. Three builders
 * map Invalid, Valid and ValidWithDetection to the choice values 0, 1 and 2, and any other value
 * is treated like Invalid. Two builders write the choice as an ASCII digit; one writes it as a raw
 * byte and puts a 'z' command before the 'm' command. The placeholder methods leave the list
 * untouched.
 */
using System.Collections.Generic;

using MivaDex.StarIOExtension;

internal class BlackMarkCommands
{
    /// <summary>
    /// Emits one 4-byte command whose last byte is the ASCII digit for the choice. For example,
    /// Valid gives 1B 1E 6D 31, where the digit is the character '1' (0x31), not the value 1.
    /// </summary>
    public static void AppendBlackMarkMode(List<byte> builder, BlackMarkType blackMarkType)
    {
        switch (blackMarkType)
        {
            case BlackMarkType.Invalid:
            {
                builder.AddRange(new byte[] {
                    ControlBytes.Esc,
                    ControlBytes.Rs,
                    (byte)'m',
                    (byte)'0'
                });

                break;
            }

            case BlackMarkType.Valid:
            {
                builder.AddRange(new byte[] {
                    ControlBytes.Esc,
                    ControlBytes.Rs,
                    (byte)'m',
                    (byte)'1'
                });

                break;
            }

            case BlackMarkType.ValidWithDetection:
            {
                builder.AddRange(new byte[] {
                    ControlBytes.Esc,
                    ControlBytes.Rs,
                    (byte)'m',
                    (byte)'2'
                });

                break;
            }

            // Any value outside the three named cases, such as a cast integer, lands here and
            // produces the same four bytes as Invalid.
            default:
            // When you do not specify a black mark.
            {
                builder.AddRange(new byte[] {
                    ControlBytes.Esc,
                    ControlBytes.Rs,
                    (byte)'m',
                    (byte)'0'
                });

                break;
            }
        }
    }

    /// <summary>
    /// Takes the same arguments as the other builders but appends nothing, so the list keeps its
    /// length.
    /// </summary>
    public static void AppendBlackMarkPlaceholder(List<byte> commands, BlackMarkType blackMarkType)
    {
        // No process.
    }

    /// <summary>
    /// Emits two commands, 9 bytes in all. Unlike AppendBlackMarkMode, it writes the raw values 0,
    /// 1 and 2 rather than ASCII digits, and its 'm' command ends with an extra 0 byte. For
    /// example, ValidWithDetection gives 1B 1E 7A 02 and then 1B 1E 6D 02 00.
    /// </summary>
    public static void AppendBlackMarkSetting(List<byte> commands, BlackMarkType blackMarkType)
    {
        switch (blackMarkType)
        {
            case BlackMarkType.Invalid:
            {
                commands.AddRange(new byte[] {
                    ControlBytes.Esc,
                    ControlBytes.Rs,
                    (byte)'z',
                    (byte)0
                });

                // This 'm' command is five bytes long, one more than the 'z' command before it,
                // because the choice value is followed by a 0 byte.
                commands.AddRange(new byte[] {
                    ControlBytes.Esc,
                    ControlBytes.Rs,
                    (byte)'m',
                    (byte)0, (byte)0
                });

                break;
            }

            case BlackMarkType.Valid:
            {
                commands.AddRange(new byte[] {
                    ControlBytes.Esc,
                    ControlBytes.Rs,
                    (byte)'z',
                    (byte)1
                });

                commands.AddRange(new byte[] {
                    ControlBytes.Esc,
                    ControlBytes.Rs,
                    (byte)'m',
                    (byte)1, (byte)0
                });

                break;
            }

            case BlackMarkType.ValidWithDetection:
            {
                commands.AddRange(new byte[] {
                    ControlBytes.Esc,
                    ControlBytes.Rs,
                    (byte)'z',
                    (byte)2
                });

                commands.AddRange(new byte[] {
                    ControlBytes.Esc,
                    ControlBytes.Rs,
                    (byte)'m',
                    (byte)2, (byte)0
                });

                break;
            }

            // For any unlisted value this emits the same two commands as Invalid.
            default:
            // When you do not specify a black mark.
            {
                commands.AddRange(new byte[] {
                    ControlBytes.Esc,
                    ControlBytes.Rs,
                    (byte)'z',
                    (byte)0
                });

                commands.AddRange(new byte[] {
                    ControlBytes.Esc,
                    ControlBytes.Rs,
                    (byte)'m',
                    (byte)0, (byte)0
                });

                break;
            }
        }
    }

    /// <summary>
    /// Also appends nothing; both arguments are ignored.
    /// </summary>
    public static void AppendBlackMarkPlaceholderAlt(List<byte> commands, BlackMarkType blackMarkType)
    {
        // No process.
    }

    /// <summary>
    /// Produces the same bytes as AppendBlackMarkMode for every input. The only difference is that
    /// Invalid has no case of its own and is folded into the default branch.
    /// </summary>
    public static void AppendBlackMarkModeCompact(List<byte> commands, BlackMarkType blackMarkType)
    {
        switch (blackMarkType)
        {
            case BlackMarkType.Valid:
            {
                commands.AddRange(new byte[] {
                    ControlBytes.Esc,
                    ControlBytes.Rs,
                    (byte)'m',
                    (byte)'1'
                });

                break;
            }

            case BlackMarkType.ValidWithDetection:
            {
                commands.AddRange(new byte[] {
                    ControlBytes.Esc,
                    ControlBytes.Rs,
                    (byte)'m',
                    (byte)'2'
                });

                break;
            }

            default:
            // Invalid, or when you do not specify a black mark.
            {
                commands.AddRange(new byte[] {
                    ControlBytes.Esc,
                    ControlBytes.Rs,
                    (byte)'m',
                    (byte)'0'
                });

                break;
            }
        }
    }
}
