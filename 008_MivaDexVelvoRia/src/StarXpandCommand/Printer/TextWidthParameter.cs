namespace MivaDex.VelvoRia.StarXpandCommand.Printer
{
    /// <summary>
    /// TextWidth parameter class.
    /// </summary>
    public class TextWidthParameter
    {
        /// <summary>
        /// Width specification of text
        /// </summary>
        public TextWidthType WidthType { get; private set; }

        /// <summary>
        /// Text alignment specification
        /// </summary>
        public TextAlignment Alignment { get; private set; }

        /// <summary>
        /// Methods that make equal width fonts
        /// </summary>
        public TextEllipsizeType EllipsizeType { get; private set; }

        /// <summary>
        /// Text print mode specification
        /// </summary>
        public TextPrintType PrintType { get; private set; }

        /// <summary>
        /// Set TextWidthParameter parameter.
        /// </summary>
        public TextWidthParameter()
        {
        }

        /// <summary>
        /// Set width type of text.
        /// </summary>
        /// <param name="widthType">Width specification of text</param>
        public TextWidthParameter SetWidthType(TextWidthType widthType)
        {
            // All four settings start at their enum zero values and are stored independently, so
            // setting one never changes another.
            this.WidthType = widthType;
            return this;
        }
        /// <summary>
        /// Set text alignment
        /// </summary>
        /// <param name="alignment">Text alignment specification</param>
        public TextWidthParameter SetAlignment(TextAlignment alignment)
        {
            this.Alignment = alignment;
            return this;
        }
        /// <summary>
        /// Set equal width fonts type
        /// </summary>
        /// <param name="ellipsizeType">Methods that make equal width fonts</param>
        public TextWidthParameter SetEllipsizeType(TextEllipsizeType ellipsizeType)
        {
            this.EllipsizeType = ellipsizeType;
            return this;
        }
        /// <summary>
        /// Set text print type
        /// </summary>
        /// <param name="printType">Text print mode specification</param>
        public TextWidthParameter SetPrintType(TextPrintType printType)
        {
            this.PrintType = printType;
            return this;
        }
    }
}
