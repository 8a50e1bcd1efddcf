namespace MivaDex.VelvoRia.StarXpandCommand.Printer
{
    /// <summary>
    /// PageMode parameter class.
    /// </summary>
    public class PageModeParameter
    {
        /// <summary>
        /// Template extension function enabled
        /// </summary>
        public TemplateExtensionParameter TemplateExtension { get; private set; }

        /// <summary>
        /// Set the template extension parameters.
        /// </summary>
        /// <param name="templateExtension">Template extension parameters</param>
        public PageModeParameter SetTemplateExtension(TemplateExtensionParameter templateExtension)
        {
            // TemplateExtension is null until this is called, and passing null clears it again.
            this.TemplateExtension = templateExtension;
            return this;
        }
    }
}
