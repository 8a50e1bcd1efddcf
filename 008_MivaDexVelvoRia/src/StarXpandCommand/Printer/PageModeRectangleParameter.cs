namespace MivaDex.VelvoRia.StarXpandCommand.Printer
{
    /// <summary>
    /// PageModeRectangle parameter class.
    /// </summary>
    public class PageModeRectangleParameter
    {
        /// <summary>
        /// Start position X coordinate of rectangle [mm]
        /// </summary>
        public double X { get; private set; }

        /// <summary>
        /// Rectangle start position Y coordinate [mm]
        /// </summary>
        public double Y { get; private set; }

        /// <summary>
        /// Rectangle width [mm]
        /// </summary>
        public double Width { get; private set; }
        /// <summary>
        /// Rectangle height [mm]
        /// </summary>
        public double Height { get; private set; }
        /// <summary>
        /// Line thickness [mm]
        /// </summary>
        public double Thickness { get; private set; } = 0.25;

        /// <summary>
        /// Flag to perform border roundness processing
        /// </summary>
        public bool RoundCorner { get; private set; }

        /// <summary>
        /// Radius of rounded corners [mm]
        /// </summary>
        public double CornerRadius { get; private set; }

        /// <summary>
        /// Line style specification
        /// </summary>
        public LineStyle LineStyle { get; private set; }
        
        /// <summary>
        /// Set PageMode.
        /// </summary>
        /// <param name="x">Start position X coordinate of rectangle [mm]</param>
        /// <param name="y">Rectangle start position Y coordinate [mm]</param>
        /// <param name="width">Rectangle width [mm]</param>
        /// <param name="height">Rectangle height [mm]</param>
        public PageModeRectangleParameter(double x, double y, double width, double height)
        {
            // Width and height extend from (x, y). For example, x 10, y 5, width 40 and height 20
            // span 10 to 50 mm in X and 5 to 25 mm in Y.
            this.X = x;
            this.Y = y;
            this.Width = width;
            this.Height = height;
        }

        /// <summary>
        /// Set thickness
        /// </summary>
        /// <param name="thickness">Line thickness [mm](Default: 0.25)</param>
        public PageModeRectangleParameter SetThickness(double thickness)
        {
            this.Thickness = thickness;
            return this;
        }

        /// <summary>
        /// Set whether to round the border
        /// </summary>
        /// <param name="roundCorner">Flag to perform border roundness</param>
        public PageModeRectangleParameter SetRoundCorner(bool roundCorner)
        {
            // Turning rounding on does not set a radius. CornerRadius stays 0 until
            // SetCornerRadius is called.
            this.RoundCorner = roundCorner;
            return this;
        }

        /// <summary>
        /// Set radius of rounded corners
        /// </summary>
        /// <param name="cornerRadius">Radius of rounded corners [mm]</param>
        public PageModeRectangleParameter SetCornerRadius(double cornerRadius)
        {
            // Setting a radius does not turn RoundCorner on, because the two are stored
            // separately.
            this.CornerRadius = cornerRadius;
            return this;
        }
        /// <summary>
        /// Set line style
        /// </summary>
        /// <param name="lineStyle">Line style specification</param>
        public PageModeRectangleParameter SetLineStyle(LineStyle lineStyle)
        {
            // LineStyle holds the enum's zero value until this is called.
            this.LineStyle = lineStyle;
            return this;
        }
    }
}
