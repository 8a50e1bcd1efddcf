/*
 * Builds a page-mode command tree in insertion order, made of a category, a parameters list and a
 * contents list. Style and action methods hand this builder's settings to the shared CommandWriter
 * helper and return the builder for chaining. Add and AddPageMode nest another builder by putting
 * an ordered dictionary built from its settings into this builder's contents. AddPageMode first
 * writes the area into the nested builder, and also a template extension if that builder was
 * constructed with a PageModeParameter.
 */
using System.Collections.Generic;
using System.Linq;
using MivaDex.VelvoRia.Internal.Util;
using MivaDex.VelvoRia.StarXpandCommand.Printer;


namespace MivaDex.VelvoRia.StarXpandCommand
{
    public class PageModeBuilder
    {
        /// <summary>
        /// Top-level tree for this page. Add and AddPageMode on another builder read this field
        /// directly when nesting it.
        /// </summary>
        internal readonly OrderedDictionary<string, dynamic> settings = new OrderedDictionary<string, dynamic>();

        /// <summary>
        /// Null when the parameterless constructor is used. AddPageMode checks it to decide whether
        /// to write a template extension.
        /// </summary>
        internal readonly PageModeParameter pageModeParameter;

        public PageModeBuilder(PageModeParameter parameter)
        {
            pageModeParameter = parameter;
            Initialize();
        }

        public PageModeBuilder()
        {
            Initialize();
        }

        /// <summary>
        /// Both constructors call this, so every instance has the category, parameters and contents
        /// keys before any other method runs. Add and AddPageMode index contents directly and rely
        /// on it existing.
        /// </summary>
        private void Initialize()
        {
            settings.Add("category", "PageMode");
            settings.Add("parameters", new List<OrderedDictionary<string, dynamic>>());
            settings.Add("contents", new List<OrderedDictionary<string, dynamic>>());
        }

        public PageModeBuilder StylePrintDirection(PageModePrintDirection direction)
        {
            CommandWriter.AddPageModePrintDirection(settings, direction);

            return this;
        }

        public PageModeBuilder StyleFont(FontType type)
        {
            CommandWriter.AddFont(settings, type);

            return this;
        }

        public PageModeBuilder StyleBold(bool enable)
        {
            CommandWriter.AddBold(settings, enable);

            return this;
        }

        public PageModeBuilder StyleInvert(bool enable)
        {
            CommandWriter.AddInvert(settings, enable);

            return this;
        }

        public PageModeBuilder StyleUnderLine(bool enable)
        {
            CommandWriter.AddUnderLine(settings, enable);

            return this;
        }

        public PageModeBuilder StyleBaseMagnification(BaseMagnificationParameter parameter)
        {
            CommandWriter.AddBaseMagnification(settings, parameter);

            return this;
        }

        public PageModeBuilder StyleMagnification(MagnificationParameter parameter)
        {
            CommandWriter.AddMagnification(settings, parameter);

            return this;
        }

        public PageModeBuilder StyleCharacterSpace(double width)
        {
            CommandWriter.AddCharacterSpace(settings, width);

            return this;
        }

        public PageModeBuilder StyleLineSpace(double height)
        {
            CommandWriter.AddLineSpace(settings, height);

            return this;
        }

        public PageModeBuilder StyleVerticalPositionTo(
            double position)
        {
            CommandWriter.AddVerticalPositionTo(settings, position);

            return this;
        }

        public PageModeBuilder StyleVerticalPositionBy(
            double position)
        {
            CommandWriter.AddVerticalPositionBy(settings, position);

            return this;
        }

        public PageModeBuilder StyleHorizontalPositionTo(
            double position)
        {
            CommandWriter.AddHorizontalPositionTo(settings, position);

            return this;
        }

        public PageModeBuilder StyleHorizontalPositionBy(
            double position)
        {
            CommandWriter.AddHorizontalPositionBy(settings, position);

            return this;
        }

        public PageModeBuilder StyleHorizontalTabPositions(int[] positions)
        {
            CommandWriter.AddHorizontalTabPositions(settings, positions);

            return this;
        }

        public PageModeBuilder StyleInternationalCharacter(InternationalCharacterType type)
        {
            CommandWriter.AddInternationalCharacter(settings, type);

            return this;
        }

        public PageModeBuilder StyleSecondPriorityCharacterEncoding(CharacterEncodingType type)
        {
            CommandWriter.AddSecondPriorityCharacterEncoding(settings, type);

            return this;
        }

        /// <summary>
        /// The sequence is turned into an array before the writer receives it, so a lazy sequence
        /// is enumerated exactly once, here.
        /// </summary>
        public PageModeBuilder StyleCjkCharacterPriority(IEnumerable<CjkCharacterType> types)
        {
            CommandWriter.AddCjkCharacterPriority(settings, types.ToArray());

            return this;
        }

        public PageModeBuilder StyleAmbiguousCharacterWidthType(
            AmbiguousCharacterWidthType type)
        {
            CommandWriter.AddAmbiguousCharacterWidth(settings, type);

            return this;
        }

        /// <summary>
        /// The parameter defaults to null, and the writer then receives the text with a null
        /// parameter.
        /// </summary>
        public PageModeBuilder ActionPrintText(string content, TextParameter parameter = null)
        {
            CommandWriter.AddText(
                settings,
                content,
                parameter);

            return this;
        }

        public PageModeBuilder ActionPrintBarcode(BarcodeParameter parameter)
        {
            CommandWriter.AddBarcode(
                settings,
                parameter);

            return this;
        }

        public PageModeBuilder ActionPrintPdf417(Pdf417Parameter parameter)
        {
            CommandWriter.AddPdf417(
                settings,
                parameter);

            return this;
        }

        public PageModeBuilder ActionPrintQRCode(QRCodeParameter parameter)
        {
            CommandWriter.AddQrCode(
                settings,
                parameter);

            return this;
        }

        public PageModeBuilder ActionPrintImage(PageModeImageParameter parameter)
        {
            CommandWriter.AddPageModeImage(
                settings,
                parameter);

            return this;
        }

        public PageModeBuilder ActionPrintRuledLine(PageModeRuledLineParameter parameter)
        {
            CommandWriter.AddPageModeRuledLine(
                settings,
                parameter);

            return this;
        }

        public PageModeBuilder ActionPrintRectangle(PageModeRectangleParameter parameter)
        {
            CommandWriter.AddPageModeRectangle(
                settings,
                parameter);

            return this;
        }

        /// <summary>
        /// Nests the other builder by appending an ordered dictionary constructed from its
        /// settings. Unlike AddPageMode, no area or template extension is written.
        /// </summary>
        public PageModeBuilder Add(PageModeBuilder builder)
        {
            List<OrderedDictionary<string, dynamic>> contents = settings["contents"];
            contents.Add(
                new OrderedDictionary<string, dynamic>(builder.settings)
            );

            return this;
        }

        public PageModeBuilder AddPageMode(PageModeAreaParameter parameter, PageModeBuilder builder)
        {
            // The area is written into the nested builder's own settings, not just into the nested
            // entry, so the change remains on that builder after this call returns.
            CommandWriter.AddPageModeArea(builder.settings, parameter);
            // Only builders created through the PageModeParameter constructor get a template
            // extension.
            if (builder.pageModeParameter != null)
            {
                CommandWriter.AddPageModeTemplateExtension(builder.settings, builder.pageModeParameter);
            }

            // The area and any extension are written before the entry is built, so the nested
            // entry is constructed from settings that already include them.
            List<OrderedDictionary<string, dynamic>> contents = settings["contents"];
            contents.Add(
                new OrderedDictionary<string, dynamic>(builder.settings)
            );

            return this;
        }
    }
}
