namespace MivaDex.VelvoRia.StarXpandCommand.Printer
{
    /// <summary>
    /// Printer parameter class.
    /// </summary>
    public class PrinterParameter
    {
        /// <summary>
        /// Template extension function enabled
        /// </summary>
        public TemplateExtensionParameter TemplateExtension { get; private set; }

        /// <summary>
        /// Set the template extension parameters.
        /// </summary>
        /// <param name="templateExtension">Template extension parameters</param>
        public PrinterParameter SetTemplateExtension(TemplateExtensionParameter templateExtension)
        {
            // TemplateExtension is null until this is called, and passing null clears it again.
            this.TemplateExtension = templateExtension;
            return this;
        }
    }
}
