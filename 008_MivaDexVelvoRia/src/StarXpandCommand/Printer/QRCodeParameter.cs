namespace MivaDex.VelvoRia.StarXpandCommand.Printer
{
    /// <summary>
    /// QRCode parameter class.
    /// </summary>
    public class QRCodeParameter
    {
        /// <summary>
        /// Content string data
        /// 40 alphanumeric characters (50 with model 1) can be specified.
        /// 154 binary data (79 for model 1) can be specified.
        /// </summary>
        public string Content { get; private set; }
        /// <summary>
        /// QR code model specifications
        /// </summary>
        public QRCodeModel Model { get; private set; } = QRCodeModel.Model2;
        /// <summary>
        /// Error detection capability
        /// Level low -> high
        /// L (approximately 7%)
        /// M (approximately 15%)
        /// Q (approximately 25%)
        /// H (about 30%)
        /// ref: http://www.qrcode.com/en/about/error_correction.html
        /// </summary>
        public QRCodeLevel Level { get; private set; }
        /// <summary>
        /// QR code size specification [number of cells]
        /// </summary>
        public int CellSize { get; private set; } = 3;

        /// <summary>
        /// Set qrcode parameter.
        /// </summary>
        public QRCodeParameter(string content)
        {
            // Only Content is required. Model starts at Model2, CellSize at 3 and Level at the
            // enum's zero value. The length limits above are not checked here.
            this.Content = content;
        }
        /// <summary>
        /// Set QR code model
        /// </summary>
        /// <param name="model">QR Code Model Specification</param>
        public QRCodeParameter SetModel(QRCodeModel model)
        {
            // The content limits above differ between models, so changing the model changes how
            // much content fits.
            this.Model = model;
            return this;
        }
        /// <summary>
        /// Set qr code error detection capability
        /// </summary>
        /// <param name="level">"Error detection capability<br/>
        /// level low -> high<br/>
        /// L (approximately 7 %)<br/>
        /// M (approximately 15 %)<br/>
        /// Q (approximately 25 %)<br/>
        /// H (approximately 30 %)<br/>
        /// ref: http://www.qrcode.com/en/about/error_correction.html</param>
        public QRCodeParameter SetLevel(QRCodeLevel level)
        {
            this.Level = level;
            return this;
        }
        /// <summary>
        /// Set qr code size
        /// </summary>
        /// <param name="cellSize">QR Code Size Specification</param>
        public QRCodeParameter SetCellSize(int cellSize)
        {
            // This is stored without a range check, and the default of 3 holds until it is called.
            this.CellSize = cellSize;
            return this;
        }
    }
}
