using System;
using System.Collections.Generic;
using MivaDex.VelvoRia.Internal.Util;
using MivaDex.VelvoRia.StarXpandCommand.Display;

namespace MivaDex.VelvoRia.StarXpandCommand
{
    /// <summary>
    /// Customer display builder class.
    /// </summary>
    /// <remarks>
    /// Used to create customer display instructions.
    /// </remarks>
    /// <note type="important">
    /// This class is only available for SM-S210I and SM-S230I.
    /// </note>
    public class DisplayBuilder
    {
        /// <summary>
        /// Every action below appends one entry to the "contents" list, so the order of calls is
        /// the order of the commands. Each entry holds "method" and "parameter" keys in that order.
        /// </summary>
        internal readonly OrderedDictionary<string, Object> Block = new OrderedDictionary<string, Object>();

        /// <summary>
        /// Initializes a new instance of the <c>DisplayBuilder</c> class.
        /// </summary>
        /// <remarks>
        /// <list type="bullet">
        /// <item><description>This class is only available for SM-S210I and SM-S230I.</description></item>
        /// </list>
        /// </remarks>
        public DisplayBuilder()
        {
            // The methods cast Block["contents"] to List<OrderedDictionary<string, Object>>, so
            // "contents" must keep that exact type or every action throws InvalidCastException.
            Block.Add("category", "Display");
            Block.Add("contents", new List<OrderedDictionary<string, Object>>());
        }

        /// <summary>
        /// Set the style of international character type.
        /// </summary>
        /// <param name="type">International character type.</param>
        /// <returns>Instance of DisplayBuilder with updated settings.</returns>
        /// <remarks>
        /// <list type="bullet">
        /// <item><description>This class is only available for SM-S210I and SM-S230I.</description></item>
        /// </list>
        /// </remarks>
        public DisplayBuilder StyleInternationalCharacter(InternationalCharacterType type)
        {
            ((List<OrderedDictionary<string, Object>>)Block["contents"]).Add(new OrderedDictionary<string, Object>
            {
                {"method", "Style.InternationalCharacter"},
                {"parameter", new OrderedDictionary<string, Object>
                {
                    {"type", ArgumentFormatter.FormatInternationalCharacter(type)},
                }}
            });

            // Returns the same instance so calls can be chained. The entry has already been
            // appended at this point.
            return this;
        }

        /// <summary>
        /// Set the style of character encoding type.
        /// </summary>
        /// <param name="type">Character encoding type.</param>
        /// <returns>Instance of DisplayBuilder with updated settings.</returns>
        /// <remarks>
        /// <list type="bullet">
        /// <item><description>This class is only available for SM-S210I and SM-S230I.</description></item>
        /// </list>
        /// </remarks>
        public DisplayBuilder StyleCharacterEncoding(CharacterEncodingType type)
        {
            ((List<OrderedDictionary<string, Object>>)Block["contents"]).Add(new OrderedDictionary<string, Object>
            {
                {"method", "Style.CharacterEncoding"},
                {"parameter", new OrderedDictionary<string, Object>
                {
                    {"type", ArgumentFormatter.FormatCharacterEncoding(type)},
                }}
            });

            return this;
        }

        /// <summary>
        /// Set the position (line and column) to which move the position of a cursor.
        /// </summary>
        /// <param name="parameter">Cursor position parameter.</param>
        /// <returns>Instance of DisplayBuilder with updated settings.</returns>
        /// <remarks>
        /// <list type="bullet">
        /// <item><description>This class is only available for SM-S210I and SM-S230I.</description></item>
        /// </list>
        /// </remarks>
        public DisplayBuilder StyleCursorPositionTo(PositionParameter parameter)
        {
            ((List<OrderedDictionary<string, Object>>)Block["contents"]).Add(new OrderedDictionary<string, Object>
            {
                {"method", "Style.CursorPositionTo"},
                {"parameter", new OrderedDictionary<string, Object>
                {
                    {"x", parameter.X},
                    {"y", parameter.Y},
                }}
            });

            // X and Y are written as given. No range check is made here.
            return this;
        }

        /// <summary>
        /// Erases the character strings that display on the same line as cursor position.
        /// </summary>
        /// <returns>Instance of DisplayBuilder with updated.settings</returns>
        /// <remarks>
        /// <list type="bullet">
        /// <item><description>This class is only available for SM-S210I and SM-S230I.</description></item>
        /// </list>
        /// </remarks>
        public DisplayBuilder ActionClearLine()
        {
            ((List<OrderedDictionary<string, Object>>)Block["contents"]).Add(new OrderedDictionary<string, Object>
            {
                {"method", "Action.Clear.Line"},
                {"parameter", new OrderedDictionary<string, Object>
                {
                }}
            });

            // The parameter is an empty dictionary, not left out, so every entry has the same two
            // keys.
            return this;
        }


        /// <summary>
        /// Delete all character strings that display on the screen in the one or two lines.
        /// </summary>
        /// <returns>Instance of DisplayBuilder with updated settings.</returns>
        /// <remarks>
        /// <list type="bullet">
        /// <item><description>This class is only available for SM-S210I and SM-S230I.</description></item>
        /// </list>
        /// </remarks>
        public DisplayBuilder ActionClearAll()
        {
            ((List<OrderedDictionary<string, Object>>)Block["contents"]).Add(new OrderedDictionary<string, Object>
            {
                {"method", "Action.Clear.All"},
                {"parameter", new OrderedDictionary<string, Object>
                {
                }}
            });

            return this;
        }

        /// <summary>
        /// Set the back light to displayed or not.
        /// </summary>
        /// <param name="on">Light on or off.</param>
        /// <returns>Instance of DisplayBuilder with updated settings.</returns>
        /// <remarks>
        /// <list type="bullet">
        /// <item><description>This class is only available for SM-S210I and SM-S230I.</description></item>
        /// </list>
        /// </remarks>
        public DisplayBuilder ActionSetBackLightState(bool on)
        {
            ((List<OrderedDictionary<string, Object>>)Block["contents"]).Add(new OrderedDictionary<string, Object>
            {
                {"method", "Action.Set.BackLightState"},
                {"parameter", new OrderedDictionary<string, Object>
                {
                    {"on", on},
                }}
            });

            return this;
        }

        /// <summary>
        /// Display/Hide the underline on the specified position.
        /// </summary>
        /// <param name="state">State.</param>
        /// <returns>Instance of DisplayBuilder with updated settings.</returns>
        /// <remarks>
        /// <list type="bullet">
        /// <item><description>This class is only available for SM-S210I and SM-S230I.</description></item>
        /// </list>
        /// </remarks>
        public DisplayBuilder ActionSetCursorState(CursorState state)
        {
            ((List<OrderedDictionary<string, Object>>)Block["contents"]).Add(new OrderedDictionary<string, Object>
            {
                {"method", "Action.Set.CursorState"},
                {"parameter", new OrderedDictionary<string, Object>
                {
                    {"value", ArgumentFormatter.FormatCursorState(state)},
                }}
            });

            return this;
        }

        /// <summary>
        ///  Set the contrast of display.
        /// </summary>
        /// <param name="value">Contrast value.</param>
        /// <returns>Instance of DisplayBuilder with updated settings.</returns>
        /// <remarks>
        /// <list type="bullet">
        /// <item><description>This class is only available for SM-S210I and SM-S230I.</description></item>
        /// </list>
        /// </remarks>
        public DisplayBuilder ActionSetContrast(Contrast value)
        {
            ((List<OrderedDictionary<string, Object>>)Block["contents"]).Add(new OrderedDictionary<string, Object>
            {
                {"method", "Action.Set.Contrast"},
                {"parameter", new OrderedDictionary<string, Object>
                {
                    {"value", ArgumentFormatter.FormatContrast(value)},
                }}
            });

            return this;
        }

        /// <summary>
        /// Customer display shows character string.
        /// </summary>
        /// <param name="content">Contents to render.</param>
        /// <returns>Instance of DisplayBuilder with updated settings.</returns>
        /// <remarks>
        /// <list type="bullet">
        /// <item><description>This class is only available for SM-S210I and SM-S230I.</description></item>
        /// </list>
        /// </remarks>
        public DisplayBuilder ActionShowText(string content)
        {
            ((List<OrderedDictionary<string, Object>>)Block["contents"]).Add(new OrderedDictionary<string, Object>
            {
                {"method", "Action.Show.Text"},
                {"parameter", new OrderedDictionary<string, Object>
                {
                    {"content", ArgumentFormatter.FormatText(content)},
                }}
            });

            return this;
        }

        /// <summary>
        /// Display an image on the Customer Display.
        /// </summary>
        /// <param name="parameter">Image parameter.</param>
        /// <returns>Instance of DisplayBuilder with updated settings.</returns>
        /// <remarks>
        /// <list type="bullet">
        /// <item><description>This class is only available for SM-S210I and SM-S230I.</description></item>
        /// </list>
        /// </remarks>
        public DisplayBuilder ActionShowImage(ImageParameter parameter)
        {
            // Any exception during conversion is caught below. A null parameter or image therefore
            // adds no entry instead of throwing, and the builder still returns normally.
            try
            {
                ImageRasterizer imageData = new ImageRasterizer(parameter.Image);
                // Threshold(160, 40) runs on every image, before the choice between dithering and
                // a plain threshold.
                imageData.Threshold(160, 40);

                // When EffectDiffusion is true, parameter.Threshold is ignored. Only one of the
                // two conversions is applied.
                if (parameter.EffectDiffusion)
                {
                    imageData.Dither();
                }
                else
                {
                    imageData.ApplyThreshold(parameter.Threshold);
                }

                // The data is exported before the width is rounded below. The rounding changes
                // only the "width" value sent, not the exported data.
                string imageDataBase64 = imageData.ExportBase64();
                // Image width of SM-S210I/SM-S230I needs to be adjusted in 8x
                int imageWidth = imageData.Width % 8 == 0 ? imageData.Width : imageData.Width + (8 - imageData.Width % 8);
                // The height is passed through unrounded. Only the width is padded to a multiple
                // of 8.
                int imageHeight = imageData.Height;

                ((List<OrderedDictionary<string, Object>>)Block["contents"]).Add(new OrderedDictionary<string, Object>
                {
                    {"method", "Action.Show.Image"},
                    {"parameter", new OrderedDictionary<string, Object>
                    {
                        {"source", imageDataBase64},
                        {"width", imageWidth},
                        {"height", imageHeight},
                    }}
                });
            }
            catch (Exception)
            {
                // skip
            }


            // Reached whether or not the image entry was added, so the caller cannot tell from the
            // return value that it was skipped.
            return this;
        }
    }
}
