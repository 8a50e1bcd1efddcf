namespace MivaDex.VelvoRia.StarXpandCommand.Printer
{
    /// <summary>
    /// BaseMagnification parameter class.
    /// </summary>
    public class BaseMagnificationParameter
    {
        /// <summary>
        /// TextWidthNormal magnification ratio
        /// </summary>
        public BaseMagnification Text;

        /// <summary>
        /// Set standard magnification.
        /// </summary>
        public BaseMagnificationParameter()
        {
            // Set explicitly because the field would otherwise hold the enum's zero value, which
            // need not be Standard.
            this.Text = BaseMagnification.Standard;
        }

        /// <summary>
        /// Set the TextWidthNormal magnification ratio.
        /// </summary>
        /// <param name="text">Specify the TextWidthNormal magnification ratio.</param>
        public BaseMagnificationParameter SetText(BaseMagnification text)
        {
            // Text is also a public field, so it can be assigned without this setter.
            this.Text = text;
            return this;
        }
    }
}
