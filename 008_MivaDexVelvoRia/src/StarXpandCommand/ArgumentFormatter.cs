/*
 * Converts command builder arguments into the strings that a StarXpandCommand document stores.
 * Each enum formatter passes its value to EnumNameProvider.GetName and returns the result
 * unchanged, so the document text for a value is decided there. EscapeString, which FormatText
 * also uses, prepares a string to sit inside a JSON string literal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MivaDex.VelvoRia.StarXpandCommand.Printer;

namespace MivaDex.VelvoRia.StarXpandCommand
{
    /// <summary>
    /// Turns builder arguments into the values a StarXpandCommand document holds: enum values by
    /// their document name (EnumNameProvider), strings escaped for the JSON writer, which writes
    /// strings as they are.
    /// </summary>
    internal static class ArgumentFormatter
    {
        /// <summary>
        /// Each enum formatter is a one-line pass-through; changing the text a value produces means
        /// changing EnumNameProvider, not these methods.
        /// </summary>
        public static string FormatAlignment(Alignment value) => EnumNameProvider.GetName(value);

        public static string FormatPrintDirection(PageModePrintDirection value) => EnumNameProvider.GetName(value);

        public static string FormatFontType(FontType value) => EnumNameProvider.GetName(value);

        public static string FormatBaseMagnificationText(BaseMagnification value) => EnumNameProvider.GetName(value);

        public static string FormatInternationalCharacterType(InternationalCharacterType value) => EnumNameProvider.GetName(value);

        public static string FormatCharacterEncodingType(CharacterEncodingType value) => EnumNameProvider.GetName(value);

        /// <summary>
        /// The types in the caller's order of priority.
        /// </summary>
        public static List<string> FormatCjkCharacterTypes(CjkCharacterType[] value) =>
            (value ?? new CjkCharacterType[0]).Select(type => EnumNameProvider.GetName(type)).ToList();

        public static string FormatAmbiguousCharacterWidthType(AmbiguousCharacterWidthType value) => EnumNameProvider.GetName(value);

        public static string FormatCutType(CutType value) => EnumNameProvider.GetName(value);

        public static string FormatTextWidthType(TextWidthType value) => EnumNameProvider.GetName(value);

        public static string FormatTextAlignment(TextAlignment value) => EnumNameProvider.GetName(value);

        public static string FormatTextEllipsizeType(TextEllipsizeType value) => EnumNameProvider.GetName(value);

        public static string FormatTextPrintType(TextPrintType value) => EnumNameProvider.GetName(value);

        public static string FormatBarcodeSymbology(BarcodeSymbology value) => EnumNameProvider.GetName(value);

        public static string FormatBarcodeBarRatioLevel(BarcodeBarRatioLevel value) => EnumNameProvider.GetName(value);

        public static string FormatPdf417Level(Pdf417Level value) => EnumNameProvider.GetName(value);

        public static string FormatQRCodeModel(QRCodeModel value) => EnumNameProvider.GetName(value);

        public static string FormatQRCodeLevel(QRCodeLevel value) => EnumNameProvider.GetName(value);

        public static string FormatLineStyle(LineStyle value) => EnumNameProvider.GetName(value);

        public static string FormatBlackMarkPosition(BlackMarkPosition value) => EnumNameProvider.GetName(value);

        public static string FormatChannel(Channel value) => EnumNameProvider.GetName(value);

        public static string FormatSoundStorageArea(SoundStorageArea value) => EnumNameProvider.GetName(value);

        /// <summary>
        /// These take the Display namespace's enum types, which share names with the printer types
        /// used above; the Display prefix selects them.
        /// </summary>
        public static string FormatInternationalCharacter(Display.InternationalCharacterType value) => EnumNameProvider.GetName(value);

        public static string FormatCharacterEncoding(Display.CharacterEncodingType value) => EnumNameProvider.GetName(value);

        public static string FormatCursorState(Display.CursorState value) => EnumNameProvider.GetName(value);

        public static string FormatContrast(Display.Contrast value) => EnumNameProvider.GetName(value);

        /// <summary>
        /// Text for the customer display, escaped like any other document string.
        /// </summary>
        public static string FormatText(string value) => EscapeString(value);

        /// <summary>
        /// Escapes a string for a JSON string literal: quote, backslash and control characters.
        /// A null string becomes empty.
        /// </summary>
        public static string EscapeString(string value)
        {
            // Null and empty input both return an empty string, so callers never get null back.
            if (string.IsNullOrEmpty(value))
            {
                return "";
            }

            // The eight extra slots leave room for a few escapes before the builder has to grow;
            // longer output still works.
            var builder = new StringBuilder(value.Length + 8);

            foreach (char c in value)
            {
                switch (c)
                {
                    // A quote or backslash left as it is would end the literal or start an escape,
                    // so each gets a backslash first: a"b becomes a\"b.
                    case '"': builder.Append("\\\""); break;
                    case '\\': builder.Append("\\\\"); break;
                    // The five control characters that have short JSON escapes use them; for
                    // example, a newline becomes a backslash followed by n.
                    case '\n': builder.Append("\\n"); break;
                    case '\r': builder.Append("\\r"); break;
                    case '\t': builder.Append("\\t"); break;
                    case '\b': builder.Append("\\b"); break;
                    case '\f': builder.Append("\\f"); break;
                    default:
                        if (c < 0x20)
                        {
                            builder.Append("\\u").Append(((int)c).ToString("x4"));
                        }
                        else
                        {
                            // Every character from 0x20 up, non-ASCII letters included, is copied
                            // unchanged, since JSON allows them raw inside a string.
                            builder.Append(c);
                        }
                        break;
                }
            }

            return builder.ToString();
        }
    }
}
