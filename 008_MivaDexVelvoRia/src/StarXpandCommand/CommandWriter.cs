/*
 * Turns print requests into a nested tree of ordered dictionaries, one entry per command, each
 * shaped as a "method" name plus a "parameter" dictionary. Every method takes the same `structs`
 * root and appends to one of the two lists it holds. Setting-type entries (template extension,
 * page-mode area) go under "parameters", and printable or style actions go under "contents".
 * Entries are appended, so the order of calls is the order of commands. Enum arguments pass
 * through ArgumentFormatter and free text through its EscapeString. Image commands first go
 * through PrepareImage, and an image that cannot be prepared adds nothing.
 */
using System;
using System.Collections.Generic;
using MivaDex.VelvoRia.Internal.Util;

namespace MivaDex.VelvoRia.StarXpandCommand
{
    /// <summary>
    /// Stateless static helper: every method works only on the `structs` dictionary it is given.
    /// Callers share state only by passing the same dictionary to successive calls.
    /// </summary>
    internal class CommandWriter
    {
        /// <summary>
        /// Adds a "Setting.TemplateExtension" entry to the "parameters" list, carrying only the
        /// array-field-data flag.
        /// </summary>
        public static void AddPrinterTemplateExtension(OrderedDictionary<string, dynamic> structs, Printer.PrinterParameter obj)
        {
            // A missing TemplateExtension is not an error. No entry is written, so the output has
            // no template-extension setting at all rather than one with a default value.
            if (obj.TemplateExtension == null)
            {
                return;
            }

            // `structs` is typed dynamic, so `Add` is bound at run time. The "parameters" value
            // must be a list that accepts these dictionaries, or the call fails when it runs
            // rather than at compile time.
            structs["parameters"].Add(new OrderedDictionary<string, object>()
            {
                { "method", "Setting.TemplateExtension" },
                {
                    "parameter",
                    new OrderedDictionary<string, object>()
                    {
                        { "enableArrayFieldData", obj.TemplateExtension.EnableArrayFieldData }
                    }
                }
            });
        }

        /// <summary>
        /// Writes the same "Setting.TemplateExtension" entry as AddPrinterTemplateExtension, but
        /// reads it from a page-mode parameter object. Both produce identical dictionaries, so a
        /// change to the entry's shape must be made in both.
        /// </summary>
        public static void AddPageModeTemplateExtension(OrderedDictionary<string, dynamic> structs, Printer.PageModeParameter obj)
        {
            if (obj.TemplateExtension == null)
            {
                return;
            }

            structs["parameters"].Add(new OrderedDictionary<string, object>()
            {
                { "method", "Setting.TemplateExtension" },
                {
                    "parameter",
                    new OrderedDictionary<string, object>()
                    {
                        { "enableArrayFieldData", obj.TemplateExtension.EnableArrayFieldData }
                    }
                }
            });
        }

        #region Style

        /// <summary>
        /// Adds a "Style.Alignment" entry to "contents". The enum is turned into its command value
        /// by ArgumentFormatter.FormatAlignment instead of being written as the raw enum.
        /// </summary>
        public static void AddAlignment(OrderedDictionary<string, dynamic> structs, Printer.Alignment value)
        {
            structs["contents"].Add(
                new OrderedDictionary<string, object>()
                {
                    { "method", "Style.Alignment" },
                    {
                        "parameter",
                        new OrderedDictionary<string, object>()
                        {
                            { "position", ArgumentFormatter.FormatAlignment(value) }
                        }
                    }
                }
            );
        }

        /// <summary>
        /// Unlike the other Style methods, this writes to "parameters" rather than "contents", so
        /// the page-mode area is placed with the settings and not in the command sequence. X, Y,
        /// Width and Height are copied as given, with no rounding or range check here.
        /// </summary>
        public static void AddPageModeArea(OrderedDictionary<string, dynamic> structs, Printer.PageModeAreaParameter value)
        {
            structs["parameters"].Add(
                new OrderedDictionary<string, object>()
                {
                    { "method", "Style.PageMode.Area" },
                    {
                        "parameter",
                        new OrderedDictionary<string, object>()
                        {
                            { "x", value.X },
                            { "y", value.Y },
                            { "width", value.Width },
                            { "height", value.Height }
                        }
                    }
                }
            );
        }

        /// <summary>
        /// Adds a "Style.PrintDirection" entry. The page-mode direction enum is formatted by
        /// ArgumentFormatter.FormatPrintDirection.
        /// </summary>
        public static void AddPageModePrintDirection(OrderedDictionary<string, dynamic> structs, Printer.PageModePrintDirection value)
        {
            structs["contents"].Add(
                new OrderedDictionary<string, object>()
                {
                    { "method", "Style.PrintDirection" },
                    {
                        "parameter",
                        new OrderedDictionary<string, object>()
                        {
                            { "direction", ArgumentFormatter.FormatPrintDirection(value) }
                        }
                    }
                }
            );
        }

        /// <summary>
        /// Absolute vertical move: the value is written unchanged under "position". Compare
        /// AddVerticalPositionBy, which uses the same key for a relative move.
        /// </summary>
        public static void AddVerticalPositionTo(OrderedDictionary<string, dynamic> structs, double value)
        {
            structs["contents"].Add(
                new OrderedDictionary<string, object>()
                {
                    { "method", "Style.VerticalPositionTo" },
                    {
                        "parameter",
                        new OrderedDictionary<string, object>()
                        {
                            { "position", value }
                        }
                    }
                }
            );
        }

        /// <summary>
        /// Relative vertical move. It shares the "position" key with the absolute version, and only
        /// the method name tells the two apart.
        /// </summary>
        public static void AddVerticalPositionBy(OrderedDictionary<string, dynamic> structs, double value)
        {
            structs["contents"].Add(
                new OrderedDictionary<string, object>()
                {
                    { "method", "Style.VerticalPositionBy" },
                    {
                        "parameter",
                        new OrderedDictionary<string, object>()
                        {
                            { "position", value }
                        }
                    }
                }
            );
        }

        /// <summary>
        /// Adds a "Style.Font" entry with the font enum formatted by
        /// ArgumentFormatter.FormatFontType.
        /// </summary>
        public static void AddFont(OrderedDictionary<string, dynamic> structs, Printer.FontType value)
        {
            structs["contents"].Add(
                new OrderedDictionary<string, object>()
                {
                    { "method", "Style.Font" },
                    {
                        "parameter",
                        new OrderedDictionary<string, object>()
                        {
                            { "type", ArgumentFormatter.FormatFontType(value) }
                        }
                    }
                }
            );
        }

        /// <summary>
        /// Bold, Invert and UnderLine share one shape: a single boolean under "enable". True turns
        /// the style on and false writes an explicit off entry; neither case is skipped.
        /// </summary>
        public static void AddBold(OrderedDictionary<string, dynamic> structs, bool value)
        {
            structs["contents"].Add(
                new OrderedDictionary<string, object>()
                {
                    { "method", "Style.Bold" },
                    {
                        "parameter",
                        new OrderedDictionary<string, object>()
                        {
                            { "enable", value }
                        }
                    }
                }
            );
        }

        public static void AddInvert(OrderedDictionary<string, dynamic> structs, bool value)
        {
            structs["contents"].Add(
                new OrderedDictionary<string, object>()
                {
                    { "method", "Style.Invert" },
                    {
                        "parameter",
                        new OrderedDictionary<string, object>()
                        {
                            { "enable", value }
                        }
                    }
                }
            );
        }

        public static void AddUnderLine(OrderedDictionary<string, dynamic> structs, bool value)
        {
            structs["contents"].Add(
                new OrderedDictionary<string, object>()
                {
                    { "method", "Style.UnderLine" },
                    {
                        "parameter",
                        new OrderedDictionary<string, object>()
                        {
                            { "enable", value }
                        }
                    }
                }
            );
        }

        /// <summary>
        /// Writes width and height magnification exactly as held by the MagnificationParameter,
        /// with no formatting or bounds check in this method.
        /// </summary>
        public static void AddMagnification(OrderedDictionary<string, dynamic> structs, MagnificationParameter value)
        {
            structs["contents"].Add(
                new OrderedDictionary<string, object>()
                {
                    { "method", "Style.Magnification" },
                    {
                        "parameter",
                        new OrderedDictionary<string, object>()
                        {
                            { "width", value.Width },
                            { "height", value.Height }
                        }
                    }
                }
            );
        }

        /// <summary>
        /// Only the Text property of the parameter is written, converted by
        /// ArgumentFormatter.FormatBaseMagnificationText. Any other property of that object does
        /// not reach the output.
        /// </summary>
        public static void AddBaseMagnification(OrderedDictionary<string, dynamic> structs, Printer.BaseMagnificationParameter value)
        {
            structs["contents"].Add(
                new OrderedDictionary<string, object>()
                {
                    { "method", "Style.BaseMagnification" },
                    {
                        "parameter",
                        new OrderedDictionary<string, object>()
                        {
                            { "text", ArgumentFormatter.FormatBaseMagnificationText(value.Text) }
                        }
                    }
                }
            );
        }

        /// <summary>
        /// Character spacing is written unchanged as "width". Note the key differs from the method
        /// name.
        /// </summary>
        public static void AddCharacterSpace(OrderedDictionary<string, dynamic> structs, double value)
        {
            structs["contents"].Add(
                new OrderedDictionary<string, object>()
                {
                    { "method", "Style.CharacterSpace" },
                    {
                        "parameter",
                        new OrderedDictionary<string, object>()
                        {
                            { "width", value }
                        }
                    }
                }
            );
        }

        /// <summary>
        /// Line spacing is written unchanged under "height".
        /// </summary>
        public static void AddLineSpace(OrderedDictionary<string, dynamic> structs, double value)
        {
            structs["contents"].Add(
                new OrderedDictionary<string, object>()
                {
                    { "method", "Style.LineSpace" },
                    {
                        "parameter",
                        new OrderedDictionary<string, object>()
                        {
                            { "height", value }
                        }
                    }
                }
            );
        }

        /// <summary>
        /// Absolute horizontal move, written as "position". The "By" variant below uses the same
        /// key for a relative offset.
        /// </summary>
        public static void AddHorizontalPositionTo(OrderedDictionary<string, dynamic> structs, double value)
        {
            structs["contents"].Add(
                new OrderedDictionary<string, object>()
                {
                    { "method", "Style.HorizontalPositionTo" },
                    {
                        "parameter",
                        new OrderedDictionary<string, object>()
                        {
                            { "position", value }
                        }
                    }
                }
            );
        }

        /// <summary>
        /// Relative horizontal move. It is distinguished from the absolute move only by the
        /// "Style.HorizontalPositionBy" method name.
        /// </summary>
        public static void AddHorizontalPositionBy(OrderedDictionary<string, dynamic> structs, double value)
        {
            structs["contents"].Add(
                new OrderedDictionary<string, object>()
                {
                    { "method", "Style.HorizontalPositionBy" },
                    {
                        "parameter",
                        new OrderedDictionary<string, object>()
                        {
                            { "position", value }
                        }
                    }
                }
            );
        }

        /// <summary>
        /// Tab stops are stored as the int array itself, with no formatting, sorting or
        /// de-duplication. Calling it with no arguments stores an empty array, because params
        /// yields a zero-length array.
        /// </summary>
        public static void AddHorizontalTabPositions(OrderedDictionary<string, dynamic> structs, params int[] value)
        {
            structs["contents"].Add(
                new OrderedDictionary<string, object>()
                {
                    { "method", "Style.HorizontalTabPositions" },
                    {
                        "parameter",
                        new OrderedDictionary<string, object>()
                        {
                            { "positions", value }
                        }
                    }
                }
            );
        }

        /// <summary>
        /// Adds an international character set selection, formatted by
        /// ArgumentFormatter.FormatInternationalCharacterType.
        /// </summary>
        public static void AddInternationalCharacter(OrderedDictionary<string, dynamic> structs, Printer.InternationalCharacterType value)
        {
            structs["contents"].Add(
                new OrderedDictionary<string, object>()
                {
                    { "method", "Style.InternationalCharacter" },
                    {
                        "parameter",
                        new OrderedDictionary<string, object>()
                        {
                            { "type", ArgumentFormatter.FormatInternationalCharacterType(value) }
                        }
                    }
                }
            );
        }

        /// <summary>
        /// Adds the second-priority encoding selection, formatted by
        /// ArgumentFormatter.FormatCharacterEncodingType.
        /// </summary>
        public static void AddSecondPriorityCharacterEncoding(OrderedDictionary<string, dynamic> structs, Printer.CharacterEncodingType value)
        {
            structs["contents"].Add(
                new OrderedDictionary<string, object>()
                {
                    { "method", "Style.SecondPriorityCharacterEncoding" },
                    {
                        "parameter",
                        new OrderedDictionary<string, object>()
                        {
                            { "type", ArgumentFormatter.FormatCharacterEncodingType(value) }
                        }
                    }
                }
            );
        }

        /// <summary>
        /// The params array of CJK types is handed as a whole to FormatCjkCharacterTypes, which
        /// decides how the order and count of types appear under "types".
        /// </summary>
        public static void AddCjkCharacterPriority(OrderedDictionary<string, dynamic> structs, params Printer.CjkCharacterType[] value)
        {
            structs["contents"].Add(
                new OrderedDictionary<string, object>()
                {
                    { "method", "Style.CjkCharacterPriority" },
                    {
                        "parameter",
                        new OrderedDictionary<string, object>()
                        {
                            { "types", ArgumentFormatter.FormatCjkCharacterTypes(value) }
                        }
                    }
                }
            );
        }

        /// <summary>
        /// Adds an ambiguous-width setting; the width enum is converted by
        /// ArgumentFormatter.FormatAmbiguousCharacterWidthType before it is stored under "type".
        /// </summary>
        public static void AddAmbiguousCharacterWidth(OrderedDictionary<string, dynamic> structs, Printer.AmbiguousCharacterWidthType value)
        {
            structs["contents"].Add(
                new OrderedDictionary<string, object>()
                {
                    { "method", "Style.AmbiguousCharacterWidthType" },
                    {
                        "parameter",
                        new OrderedDictionary<string, object>()
                        {
                            { "type", ArgumentFormatter.FormatAmbiguousCharacterWidthType(value) }
                        }
                    }
                }
            );
        }

        #endregion Style

        #region Action

        /// <summary>
        /// Adds an "Action.Cut" entry with the cut enum formatted by
        /// ArgumentFormatter.FormatCutType.
        /// </summary>
        public static void AddCut(OrderedDictionary<string, dynamic> structs, Printer.CutType value)
        {
            structs["contents"].Add(
                new OrderedDictionary<string, object>()
                {
                    { "method", "Action.Cut" },
                    {
                        "parameter",
                        new OrderedDictionary<string, object>()
                        {
                            { "type", ArgumentFormatter.FormatCutType(value) }
                        }
                    }
                }
            );
        }

        /// <summary>
        /// Feeds by a distance ("height", a double). AddFeedLine feeds by a whole number of lines
        /// instead.
        /// </summary>
        public static void AddFeedUnit(OrderedDictionary<string, dynamic> structs, double value)
        {
            structs["contents"].Add(
                new OrderedDictionary<string, object>()
                {
                    { "method", "Action.Feed.Unit" },
                    {
                        "parameter",
                        new OrderedDictionary<string, object>()
                        {
                            { "height", value }
                        }
                    }
                }
            );
        }

        /// <summary>
        /// Feeds by a count of lines. The int goes out unchanged as "lines".
        /// </summary>
        public static void AddFeedLine(OrderedDictionary<string, dynamic> structs, int value)
        {
            structs["contents"].Add(
                new OrderedDictionary<string, object>()
                {
                    { "method", "Action.Feed.Line" },
                    {
                        "parameter",
                        new OrderedDictionary<string, object>()
                        {
                            { "lines", value }
                        }
                    }
                }
            );
        }

        /// <summary>
        /// A separator feed takes no arguments, but the entry still carries an empty "parameter"
        /// dictionary so every command keeps the same two-key shape.
        /// </summary>
        public static void AddFeedSeparator(OrderedDictionary<string, dynamic> structs)
        {
            structs["contents"].Add(
                new OrderedDictionary<string, object>()
                {
                    { "method", "Action.Feed.Separator" },
                    {
                        "parameter",
                        new OrderedDictionary<string, object>()
                    }
                }
            );
        }

        /// <summary>
        /// Builds an "Action.Print.Text" entry. Escaped content is always present; the
        /// width-related keys appear only when a TextParameter with a non-null Width is given.
        /// </summary>
        public static void AddText(OrderedDictionary<string, dynamic> structs, string content, Printer.TextParameter parameter = null)
        {
            // The dynamic "contents" value is converted to a typed list here. It must be a List of
            // OrderedDictionary<string, object> at run time, or this line fails before anything is
            // added.
            List<OrderedDictionary<string, object>> methods = structs["contents"];

            // Content is escaped through ArgumentFormatter.EscapeString before storage, as every
            // other method in this class does for free text.
            OrderedDictionary<string, object> commandDictionary = new OrderedDictionary<string, object>()
            {
                { "content", ArgumentFormatter.EscapeString(content) }
            };

            // With no TextParameter the entry holds only "content", so the text prints with
            // whatever style entries came before it in "contents".
            if (parameter != null)
            {
                // Width gates the other four keys: without a width, widthType, alignment,
                // ellipsizeType and printType are not written even if a WidthParameter was set.
                if (parameter.Width != null)
                {
                    commandDictionary.Add("width", parameter.Width);
                    // When Width is set but no WidthParameter is given, a default
                    // TextWidthParameter supplies all four values, so the four keys are always
                    // written together as a set.
                    Printer.TextWidthParameter widthParameter = parameter?.WidthParameter ?? new Printer.TextWidthParameter();
                    commandDictionary.Add("widthType", ArgumentFormatter.FormatTextWidthType(widthParameter.WidthType));
                    commandDictionary.Add("alignment", ArgumentFormatter.FormatTextAlignment(widthParameter.Alignment));
                    commandDictionary.Add("ellipsizeType", ArgumentFormatter.FormatTextEllipsizeType(widthParameter.EllipsizeType));
                    commandDictionary.Add("printType", ArgumentFormatter.FormatTextPrintType(widthParameter.PrintType));
                }
            }

            // The entry is built after all optional keys are added, so the "parameter" dictionary
            // already holds its final keys when it joins the list.
            methods.Add(new OrderedDictionary<string, object>() { { "method", "Action.Print.Text" }, { "parameter", commandDictionary } });
        }

        /// <summary>
        /// A logo is referred to by its key code, escaped like other text and stored under
        /// "key_code".
        /// </summary>
        public static void AddLogo(OrderedDictionary<string, dynamic> structs, Printer.LogoParameter value)
        {
            structs["contents"].Add(
                new OrderedDictionary<string, object>()
                {
                    { "method", "Action.Print.Logo" },
                    {
                        "parameter",
                        new OrderedDictionary<string, object>()
                        {
                            { "key_code", ArgumentFormatter.EscapeString(value.KeyCode) }
                        }
                    }
                }
            );
        }

        /// <summary>
        /// Writes a barcode entry. Content is escaped, symbology and bar ratio level are formatted
        /// enums, and bar dots, height and the print-HRI flag are copied unchanged.
        /// </summary>
        public static void AddBarcode(OrderedDictionary<string, dynamic> structs, Printer.BarcodeParameter value)
        {
            structs["contents"].Add(
                new OrderedDictionary<string, object>()
                {
                    { "method", "Action.Print.Barcode" },
                    {
                        "parameter",
                        new OrderedDictionary<string, object>()
                        {
                            { "content", ArgumentFormatter.EscapeString(value.Content) },
                            { "symbology", ArgumentFormatter.FormatBarcodeSymbology(value.Symbology) },
                            { "bar_dots", value.BarDots },
                            { "bar_ratio_level", ArgumentFormatter.FormatBarcodeBarRatioLevel(value.BarRatioLevel) },
                            { "height", value.Height },
                            { "print_hri", value.PrintHri }
                        }
                    }
                }
            );
        }

        /// <summary>
        /// Writes a PDF417 entry. Only Level goes through a formatter; column, line, module and
        /// aspect are copied as numbers without validation here.
        /// </summary>
        public static void AddPdf417(OrderedDictionary<string, dynamic> structs, Printer.Pdf417Parameter value)
        {
            structs["contents"].Add(
                new OrderedDictionary<string, object>()
                {
                    { "method", "Action.Print.Pdf417" },
                    {
                        "parameter",
                        new OrderedDictionary<string, object>()
                        {
                            { "content", ArgumentFormatter.EscapeString(value.Content) },
                            { "column", value.Column },
                            { "line", value.Line },
                            { "module", value.Module },
                            { "aspect", value.Aspect },
                            { "level", ArgumentFormatter.FormatPdf417Level(value.Level) }
                        }
                    }
                }
            );
        }

        /// <summary>
        /// Writes a QR code entry with escaped content, formatted model and error level, and the
        /// cell size unchanged.
        /// </summary>
        public static void AddQrCode(OrderedDictionary<string, dynamic> structs, Printer.QRCodeParameter value)
        {
            structs["contents"].Add(
                new OrderedDictionary<string, object>()
                {
                    { "method", "Action.Print.QRCode" },
                    {
                        "parameter",
                        new OrderedDictionary<string, object>()
                        {
                            { "content", ArgumentFormatter.EscapeString(value.Content) },
                            { "model", ArgumentFormatter.FormatQRCodeModel(value.Model) },
                            { "level", ArgumentFormatter.FormatQRCodeLevel(value.Level) },
                            { "cell_size", value.CellSize }
                        }
                    }
                }
            );
        }

        /// <summary>
        /// Rasterizes the image first, then adds an "Action.Print.Image" entry using the padded
        /// dimensions PrepareImage returns, not the requested width.
        /// </summary>
        public static void AddImage(OrderedDictionary<string, dynamic> structs, Printer.ImageParameter value)
        {
            var tuple = PrepareImage(value);
            // An empty bit image means PrepareImage rejected the width or hit an exception. The
            // command is then dropped without an error, and later commands still go in.
            if (string.IsNullOrEmpty(tuple.bitImage))
            {
                return;
            }
            structs["contents"].Add(
                new OrderedDictionary<string, object>()
                {
                    { "method", "Action.Print.Image" },
                    {
                        "parameter",
                        new OrderedDictionary<string, object>()
                        {
                            { "source", tuple.bitImage },
                            { "width", tuple.outputWidth },
                            { "height", tuple.outputHeight }
                        }
                    }
                }
            );
        }

        /// <summary>
        /// Page-mode images reuse the same rasterizing as ordinary images. The page-mode settings
        /// are repacked into an ImageParameter so the padding and threshold logic lives only in
        /// PrepareImage.
        /// </summary>
        public static void AddPageModeImage(OrderedDictionary<string, dynamic> structs, Printer.PageModeImageParameter value)
        {
            // Image, Width, Threshold and EffectDiffusion are carried over. X and Y are not needed
            // for rasterizing and are taken straight from `value` when the entry is built.
            var tuple = PrepareImage(new Printer.ImageParameter(value.Image, value.Width)
                                        .SetThreshold(value.Threshold)
                                        .SetEffectDiffusion(value.EffectDiffusion));
            // As in AddImage, a failed or zero-width preparation skips the entry entirely.
            if (string.IsNullOrEmpty(tuple.bitImage))
            {
                return;
            }
            // The position (x, y) is written as supplied, while width and height are the values
            // padded up to multiples of 8 by PrepareImage.
            structs["contents"].Add(
                new OrderedDictionary<string, object>()
                {
                    { "method", "Action.Print.PageModeImage" },
                    {
                        "parameter",
                        new OrderedDictionary<string, object>()
                        {
                            { "source", tuple.bitImage },
                            { "x", value.X },
                            { "y", value.Y },
                            { "width", tuple.outputWidth },
                            { "height", tuple.outputHeight }
                        }
                    }
                }
            );
        }

        /// <summary>
        /// Ruled line in normal mode: horizontal start and width plus thickness; the line style
        /// enum is formatted by ArgumentFormatter.FormatLineStyle.
        /// </summary>
        public static void AddRuledLine(OrderedDictionary<string, dynamic> structs, Printer.RuledLineParameter value)
        {
            structs["contents"].Add(
                new OrderedDictionary<string, object>()
                {
                    { "method", "Action.Print.RuledLine" },
                    {
                        "parameter",
                        new OrderedDictionary<string, object>()
                        {
                            { "x", value.X },
                            { "width", value.Width },
                            { "thickness", value.Thickness },
                            { "lineStyle", ArgumentFormatter.FormatLineStyle(value.LineStyle) }
                        }
                    }
                }
            );
        }

        /// <summary>
        /// Page-mode ruled line given by start and end points, so it can run in any direction
        /// within the page area; coordinates are copied unchanged.
        /// </summary>
        public static void AddPageModeRuledLine(OrderedDictionary<string, dynamic> structs, Printer.PageModeRuledLineParameter value)
        {
            structs["contents"].Add(
                new OrderedDictionary<string, object>()
                {
                    { "method", "Action.Print.PageModeRuledLine" },
                    {
                        "parameter",
                        new OrderedDictionary<string, object>()
                        {
                            { "xStart", value.XStart },
                            { "yStart", value.YStart },
                            { "xEnd", value.XEnd },
                            { "yEnd", value.YEnd },
                            { "thickness", value.Thickness },
                            { "lineStyle", ArgumentFormatter.FormatLineStyle(value.LineStyle) }
                        }
                    }
                }
            );
        }

        /// <summary>
        /// Page-mode rectangle. The corner radius is written whether or not roundCorner is true;
        /// how it is used is left to the consumer of the entry.
        /// </summary>
        public static void AddPageModeRectangle(OrderedDictionary<string, dynamic> structs, Printer.PageModeRectangleParameter value)
        {
            structs["contents"].Add(
                new OrderedDictionary<string, object>()
                {
                    { "method", "Action.Print.PageModeRectangle" },
                    {
                        "parameter",
                        new OrderedDictionary<string, object>()
                        {
                            { "x", value.X },
                            { "y", value.Y },
                            { "width", value.Width },
                            { "height", value.Height },
                            { "thickness", value.Thickness },
                            { "lineStyle", ArgumentFormatter.FormatLineStyle(value.LineStyle) },
                            { "roundCorner", value.RoundCorner },
                            { "cornerRadius", value.CornerRadius }
                        }
                    }
                }
            );
        }

        /// <summary>
        /// Converts an image into a bit-image string and returns it with the final output size.
        /// Both dimensions are rounded up to multiples of 8. Failure of any kind is reported as
        /// ("", 0, 0), which both image writers treat as "skip this image".
        /// </summary>
        public static (string bitImage, int outputWidth, int outputHeight) PrepareImage(Printer.ImageParameter imageParameter)
        {
            // A zero or negative requested width yields the failure tuple without touching the
            // image.
            if (imageParameter.Width <= 0)
            {
                return ("", 0, 0);
            }
            // Every error from loading, scaling or converting the image is caught and turned into
            // the failure tuple, so no exception from here reaches the caller.
            try
            {
                ImageRasterizer image = new ImageRasterizer(imageParameter.Image);
                // Rounds the width up to the next multiple of 8. For example, a request of 100
                // gives 100 % 8 = 4, so 100 + (8 − 4) = 104, while 96 stays 96.
                int outputWidth = imageParameter.Width % 8 == 0 ? imageParameter.Width : imageParameter.Width + (8 - imageParameter.Width % 8);
                // The scale comes from the padded width, so height keeps the source aspect ratio
                // relative to the padded width. For a 200×150 source at width 104: ratio 0.52, and
                // 150 × 0.52 = 78 after truncation.
                double ratio = (double)outputWidth / (double)image.ImageWidth;
                int outputHeight = (int)(image.ImageHeight * ratio);
                // Height is padded up the same way: 78 % 8 = 6, so it becomes 80. A result that is
                // already a multiple of 8, including 0, is left unchanged.
                outputHeight = outputHeight % 8 == 0 ? outputHeight : outputHeight + (8 - outputHeight % 8);
                // The padded size is set on the rasterizer, so the returned width and height match
                // the produced bit image.
                image.SetWidthHeight(outputWidth, outputHeight);
                // Diffusion and threshold are exclusive. With EffectDiffusion on, Threshold is
                // ignored; otherwise the threshold level decides each pixel.
                if (imageParameter.EffectDiffusion)
                {
                    image.SetDiffusion();
                }
                else
                {
                    image.SetLevel(imageParameter.Threshold);
                }

                // The whole bitmap comes back as a single string, which goes into the entry's
                // "source" unchanged.
                string oneLine = image.ToBitImage();

                return (oneLine, outputWidth, outputHeight);
            }
            catch (Exception)
            {
                // The same empty tuple as the width check, so callers cannot tell a bad width from
                // a failed conversion.
                return ("", 0, 0);
            }
        }

        #endregion Action
    }
}
