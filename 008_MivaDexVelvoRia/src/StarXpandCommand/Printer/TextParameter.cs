namespace MivaDex.VelvoRia.StarXpandCommand.Printer
{
    /// <summary>
    /// TextParameter parameter class.
    /// </summary>
    public class TextParameter
    {
        /// <summary>
        /// Width specification of text [dots]
        /// </summary>
        public int? Width { get; private set; }

        /// <summary>
        /// Width specification of text [dots]
        /// </summary>
        public TextWidthParameter WidthParameter { get; private set; }

        /// <summary>
        /// Set width of text.
        /// </summary>
        /// <param name="width">Width specification of text [dots]</param>
        /// <param name="widthParameter">parameter</param>
        public TextParameter SetWidth(int width,TextWidthParameter widthParameter = null)
        {
            // Width stays null until this runs, so an unset width can be told apart from 0.
            // Omitting widthParameter resets any earlier one to null.
            this.Width = width;
            this.WidthParameter = widthParameter;
            return this;
        }
    }
}
