using System;
using System.Collections.Generic;
using System.Linq;

using MivaDex.VelvoRia.Internal.Util;
using MivaDex.VelvoRia.Internal.Validator;
using MivaDex.VelvoRia.StarXpandCommand.Printer;

namespace MivaDex.VelvoRia.StarXpandCommand
{
    /// <summary>
    /// A PrinterBuilder is a class that generates printer commands using the builder pattern.
    /// </summary>
    public class PrinterBuilder
    {
        internal readonly PrinterParameter Parameter;

        internal readonly OrderedDictionary<string, object> Data = new OrderedDictionary<string, object>();

        /// <summary>Constructor</summary>
        /// <param name="parameter">Parameter required for communication</param>
        public PrinterBuilder(PrinterParameter parameter)
        {
            Parameter = parameter;
            Init();
        }

        /// <summary>Constructor</summary>
        public PrinterBuilder()
        {
            Init();
        }

        private void Init()
        {
            Data.Add("category", "Printer");
            Data.Add("parameters", new List<OrderedDictionary<string, object>>());
            Data.Add("contents", new List<OrderedDictionary<string, object>>());
        }
        
        /// <summary>
        /// Explanation of horizontal alignment for method execution.
        /// This setting is only effective in EscPos mode. It is ignored in all other printer emulations.
        /// </summary>
        /// <param name="position">Horizontal alignment parameter object.</param>
        /// <returns>The PrinterBuilder instance, enabling method chaining.</returns>
        public PrinterBuilder StyleAlignment(Alignment position)
        {
            CommandWriter.AddAlignment(Data, position);
            return this;
        }

        /// <summary>Explanation of the character font to be used for method execution.</summary>
        /// <param name="type">Character font type.</param>
        /// <returns>The PrinterBuilder instance, enabling method chaining.</returns>
        public PrinterBuilder StyleFont(FontType type)
        {
            CommandWriter.AddFont(Data, type);
            return this;
        }

        /// <summary>Explanation of emphasis use for method execution.</summary>
        /// <param name="enable">If set to true, the character will be printed in bold. If set to false, the character will be printed in normal.</param>
        /// <returns>The PrinterBuilder instance, enabling method chaining.</returns>
        public PrinterBuilder StyleBold(bool enable)
        {
            CommandWriter.AddBold(Data, enable);
            return this;
        }

        /// <summary>Explanation of white and black inversion during method execution.</summary>
        /// <param name="enable">If set to true, it will invert. If set to false, it will behave normally.</param>
        /// <returns>The PrinterBuilder instance, enabling method chaining.</returns>
        public PrinterBuilder StyleInvert(bool enable)
        {
            CommandWriter.AddInvert(Data, enable);
            return this;
        }

        /// <summary>Explanation of underline use for method execution.</summary>
        /// <param name="enable">If set to true, it will be underlined. If set to false, it will not be underlined.</param>
        /// <returns>The PrinterBuilder instance, enabling method chaining.</returns>
        public PrinterBuilder StyleUnderLine(bool enable)
        {
            CommandWriter.AddUnderLine(Data, enable);
            return this;
        }

        /// <summary>Explanation of character magnification during method execution.</summary>
        /// <param name="parameter">Character magnification parameter object.</param>
        /// <returns>The PrinterBuilder instance, enabling method chaining.</returns>
        public PrinterBuilder StyleMagnification(MagnificationParameter parameter)
        {
            CommandWriter.AddMagnification(Data, parameter);
            return this;
        }

        /// <summary>Explanation of the default character magnification during method execution.</summary>
        /// <param name="parameter">Default character magnification parameter object.</param>
        /// <returns>The PrinterBuilder instance, enabling method chaining.</returns>
        public PrinterBuilder StyleBaseMagnification(BaseMagnificationParameter parameter)
        {
            CommandWriter.AddBaseMagnification(Data, parameter);
            return this;
        }

        /// <summary>Explanation of additional character spacing for method execution.</summary>
        /// <param name="width">This setting represents the additional width between characters. If set to 0, it retains the normal width. If set to a negative value, characters will overlap each other.</param>
        /// <returns>The PrinterBuilder instance, enabling method chaining.</returns>
        public PrinterBuilder StyleCharacterSpace(double width)
        {
            CommandWriter.AddCharacterSpace(Data, width);
            return this;
        }

        /// <summary>Explanation of additional line spacing for method execution.</summary>
        /// <param name="height">This setting represents the additional height between lines. If set to 0, it retains the normal height. If set to a negative value, lines will overlap each other.</param>
        /// <returns>The PrinterBuilder instance, enabling method chaining.</returns>
        public PrinterBuilder StyleLineSpace(double height)
        {
            CommandWriter.AddLineSpace(Data, height);
            return this;
        }
        
        /// <summary>
        /// Specifies the horizontal position of the printable start position for method execution.
        /// This setting is only effective in EscPos mode. It is ignored in all other printer emulations.
        /// </summary>
        /// <param name="position">Horizontal position.</param>
        /// <returns>The PrinterBuilder instance, enabling method chaining.</returns>
        public PrinterBuilder StyleHorizontalPositionTo(double position)
        {
            CommandWriter.AddHorizontalPositionTo(Data, position);
            return this;
        }

        /// <summary>
        /// Specifies the horizontal position of the printable start position for method execution.
        /// This setting is only effective in EscPos mode. It is ignored in all other printer emulations.
        /// </summary>
        /// <param name="position">Horizontal position (relative position from the current position).</param>
        /// <returns>The PrinterBuilder instance, enabling method chaining.</returns>
        public PrinterBuilder StyleHorizontalPositionBy(double position)
        {
            CommandWriter.AddHorizontalPositionBy(Data, position);
            return this;
        }

        /// <summary>
        /// Horizontal tab (HT) positioning for method execution.
        /// This setting is only effective in EscPos mode. It is ignored in all other printer emulations.
        /// </summary>
        /// <param name="positions">Array of horizontal tab positions in inches.</param>
        /// <returns>The PrinterBuilder instance, enabling method chaining.</returns>
        public PrinterBuilder StyleHorizontalTabPositions(IEnumerable<int> positions)
        {
            CommandWriter.AddHorizontalTabPositions(Data, positions.ToArray());
            return this;
        }

        /// <summary>
        /// Explanation of the international character to be used for method execution.
        /// This setting is only effective in EscPos mode. It is ignored in all other printer emulations.
        /// </summary>
        /// <param name="type">International character type.</param>
        /// <returns>The PrinterBuilder instance, enabling method chaining.</returns>
        public PrinterBuilder StyleInternationalCharacter(InternationalCharacterType type)
        {
            CommandWriter.AddInternationalCharacter(Data, type);
            return this;
        }

        /// <summary>
        /// Explanation of the second priority character encoding to be used for method execution.
        /// This setting is only effective in EscPos mode. It is ignored in all other printer emulations.
        /// </summary>
        /// <param name="type">Character encoding method.</param>
        /// <returns>The PrinterBuilder instance, enabling method chaining.</returns>
        public PrinterBuilder StyleSecondPriorityCharacterEncoding(CharacterEncodingType type)
        {
            CommandWriter.AddSecondPriorityCharacterEncoding(Data, type);
            return this;
        }

        /// <summary>
        /// Explanation of the CJK character to be used for method execution.
        /// This setting is only effective in EscPos mode. It is ignored in all other printer emulations.
        /// </summary>
        /// <param name="types">CJK character type.</param>
        /// <returns>The PrinterBuilder instance, enabling method chaining.</returns>
        public PrinterBuilder StyleCjkCharacterPriority(IEnumerable<CjkCharacterType> types)
        {
            CommandWriter.AddCjkCharacterPriority(Data, types.ToArray());
            return this;
        }
        
        /// <summary>
        /// The width of the character should be treated as half-width or full-width.
        /// This setting is only effective in EscPos mode. It is ignored in all other printer emulations.
        /// </summary>
        /// <param name="type">Ambiguous character width type.</param>
        /// <returns>The PrinterBuilder instance, enabling method chaining.</returns>
        public PrinterBuilder StyleAmbiguousCharacterWidthType(AmbiguousCharacterWidthType type)
        {
            CommandWriter.AddAmbiguousCharacterWidth(Data, type);
            return this;
        }
        
        /// <summary>Explanation of the layout for cutting during method execution.</summary>
        /// <param name="type">Cut position type.</param>
        /// <returns>The PrinterBuilder instance, enabling method chaining.</returns>
        public PrinterBuilder ActionCut(CutType type)
        {
            CommandWriter.AddCut(Data, type);
            return this;
        }

        /// <summary>Explanation of paper feeding for method execution.</summary>
        /// <param name="height">Amount of paper feed in inches.</param>
        /// <returns>The PrinterBuilder instance, enabling method chaining.</returns>
        public PrinterBuilder ActionFeed(double height)
        {
            CommandWriter.AddFeedUnit(Data, height);
            return this;
        }

        /// <summary>
        /// Explanation of command execution for paper feeding by the specified number of dots.
        /// This setting is only effective in EscPos mode and EscPosMobile mode.It is ignored in all other printer emulations.
        /// </summary>
        /// <param name="lines">Amount of paper feed in lines.</param>
        /// <returns>The PrinterBuilder instance, enabling method chaining.</returns>
        public PrinterBuilder ActionFeedLine(int lines)
        {
            CommandWriter.AddFeedLine(Data, lines);
            return this;
        }

        /// <summary>Explanation of paper feeding for method execution.</summary>
        /// <returns>The PrinterBuilder instance, enabling method chaining.</returns>
        public PrinterBuilder ActionSeparatorFeed()
        {
            CommandWriter.AddFeedSeparator(Data);
            return this;
        }

        /// <summary>Explanation of printing text for method execution.</summary>
        /// <param name="content">Text to be printed.</param>
        /// <param name="parameter">Parameters for printing (can be null).</param> 
        public PrinterBuilder ActionPrintText(string content, TextParameter parameter = null)
        {
            CommandWriter.AddText(Data, content, parameter);
            return this;
        }

        /// <summary>
        /// Explanation of printing a logo using a logo file for method execution.
        /// This setting is only effective in EscPos mode. It is ignored in all other printer emulations.
        /// </summary>
        /// <param name="parameter">Logo file parameter object.</param>
        /// <returns>The PrinterBuilder instance, enabling method chaining.</returns>
        public PrinterBuilder ActionPrintLogo(LogoParameter parameter)
        {
            CommandWriter.AddLogo(Data, parameter);
            return this;
        }

        /// <summary>Explanation of printing using a barcode for method execution.</summary>
        /// <param name="parameter">Barcode parameter object.</param>
        /// <returns>The PrinterBuilder instance, enabling method chaining.</returns>
        public PrinterBuilder ActionPrintBarcode(BarcodeParameter parameter)
        {
            CommandWriter.AddBarcode(Data, parameter);
            return this;
        }
        
        /// <summary>
        /// Explanation of printing using a PDF417 barcode for method execution.
        /// This setting is only effective in EscPos mode and EscPosMobile mode.It is ignored in all other printer emulations.
        /// </summary>
        /// <param name="parameter">PDF417 parameter object.</param>
        /// <returns>The PrinterBuilder instance, enabling method chaining.</returns>
        public PrinterBuilder ActionPrintPdf417(Pdf417Parameter parameter)
        {
            CommandWriter.AddPdf417(Data, parameter);
            return this;
        }

        /// <summary>
        /// Explanation of printing using a QR code for method execution.
        /// This setting is only effective in EscPos mode and EscPosMobile mode.It is ignored in all other printer emulations.
        /// </summary>
        /// <param name="parameter">QR code parameter object.</param>
        /// <returns>The PrinterBuilder instance, enabling method chaining.</returns>
        public PrinterBuilder ActionPrintQRCode(QRCodeParameter parameter)
        {
            CommandWriter.AddQrCode(Data, parameter);
            return this;
        }

        /// <summary>
        /// Explanation of printing using an image or PDF file for method execution.
        /// </summary>
        /// <param name="parameter">Image file parameter object.</param>
        /// <returns>The PrinterBuilder instance, enabling method chaining.</returns>
        public PrinterBuilder ActionPrintImage(ImageParameter parameter)
        {
            CommandWriter.AddImage(Data, parameter);
            return this;
        }

        /// <summary>
        /// Explanation of printing a ruled line for method execution.
        /// This setting is only effective in EscPosMobile mode. It is ignored in all other printer emulations.
        /// </summary>
        /// <param name="parameter">Ruled line parameter object.</param>
        /// <returns>The PrinterBuilder instance, enabling method chaining.</returns>
        public PrinterBuilder ActionPrintRuledLine(RuledLineParameter parameter)
        {
            CommandWriter.AddRuledLine(Data, parameter);
            return this;
        }

        /// <summary>
        /// Merge the build results of the specified PrinterBuilder.
        /// </summary>
        /// <param name="builder">The PrinterBuilder to be added.</param>
        /// <returns>The PrinterBuilder instance, enabling method chaining.</returns>
        public PrinterBuilder Add(PrinterBuilder builder)
        {
            if (builder.Parameter != null)
            {
                CommandWriter.AddPrinterTemplateExtension(builder.Data, builder.Parameter);
            }

            ((List<OrderedDictionary<string, object>>)Data["contents"]).Add(new OrderedDictionary<string, object>(builder.Data));
            return this;
        }

        /// <summary>
        /// Merge the build results of the specified PageModeBuilder.
        /// </summary>
        /// <param name="parameter">Specify the page mode area.</param>
        /// <param name="builder">The PageModeBuilder to be added.</param>
        /// <returns>The PrinterBuilder instance, enabling method chaining.</returns>
        public PrinterBuilder AddPageMode(PageModeAreaParameter parameter, PageModeBuilder builder)
        {
            CommandWriter.AddPageModeArea(builder.settings, parameter);
            ((List<OrderedDictionary<string, object>>)Data["contents"]).Add(new OrderedDictionary<string, object>(builder.settings));
            return this;
        }
    }
}
