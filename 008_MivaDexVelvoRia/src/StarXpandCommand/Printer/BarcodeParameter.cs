namespace MivaDex.VelvoRia.StarXpandCommand.Printer
{
    /// <summary>
    /// Barcode parameter class.
    /// </summary>
    public class BarcodeParameter
    {
        /// <summary>
        /// Text column of barcode
        /// </summary>
        public string Content { get; private set; }
        /// <summary>
        /// barcode type
        /// </summary>
        public BarcodeSymbology Symbology { get; private set; }
        /// <summary>
        /// Whether to print characters(HRI) below the barcode
        /// </summary>
        public bool PrintHri { get; private set; }
        /// <summary>
        /// Narrow bar width of barcode[mm]
        /// </summary>
        public int BarDots { get; private set; } = 2;
        /// <summary>
        /// Barcode wide bar ratio-level
        /// </summary>
        public BarcodeBarRatioLevel BarRatioLevel { get; private set; } = BarcodeBarRatioLevel.Level0;
        /// <summary>
        /// Barcode height[mm]
        /// </summary>
        public double Height { get; private set; } = 10;

        /// <summary>
        /// Set barcode parameter.
        /// </summary>
        public BarcodeParameter(string content, BarcodeSymbology symbology)
        {
            // Content is stored as given, and null or empty text is not rejected here. PrintHri
            // starts false, and the other settings start at their initializers.
            this.Content = content;
            this.Symbology = symbology;
        }
        /// <summary>
        /// Set whether to print characters(HRI) below the barcode
        /// </summary>
        /// <param name="printHri">Whether to print characters(HRI) below the barcode</param>
        public BarcodeParameter SetPrintHri(bool printHri)
        {
            this.PrintHri = printHri;
            return this;
        }
        /// <summary>
        /// Set narrow bar width of barcode
        /// </summary>
        /// <param name="barDots">Narrow bar width of barcode[mm]</param>
        public BarcodeParameter SetBarDots(int barDots)
        {
            // Only whole values are accepted, starting at 2.
            this.BarDots = barDots;
            return this;
        }
        /// <summary>
        /// Set barcode wide bar ratio-level
        /// </summary>
        /// <param name="barRatioLevel">Barcode wide bar ratio-level</param>
        public BarcodeParameter SetBarRatioLevel(BarcodeBarRatioLevel barRatioLevel)
        {
            // The ratio is kept separately from BarDots, so changing one leaves the other as it
            // was.
            this.BarRatioLevel = barRatioLevel;
            return this;
        }
        /// <summary>
        /// Set barcode height
        /// </summary>
        /// <param name="height">Barcode height[mm]</param>
        public BarcodeParameter SetHeight(double height)
        {
            // Height is a double, so fractional millimetres such as 12.5 are kept as given. It
            // starts at 10.
            this.Height = height;
            return this;
        }
    }
}
