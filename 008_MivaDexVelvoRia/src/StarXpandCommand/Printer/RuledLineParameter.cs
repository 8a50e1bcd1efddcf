namespace MivaDex.VelvoRia.StarXpandCommand.Printer
{
    /// <summary>
    /// RuledLine parameter class.
    /// </summary>
    public class RuledLineParameter
    {
        /// <summary>
        /// Drawing line length [mm]
        /// </summary>
        public double Width { get; private set; }

        /// <summary>
        /// X coordinate of drawing start position [mm]
        /// </summary>
        public double X { get; private set; }

        /// <summary>
        /// Line thickness [mm]
        /// </summary>
        public double Thickness { get; private set; } = 0.25;

        /// <summary>
        /// Line style specification
        /// </summary>
        public LineStyle LineStyle { get; private set; }

        /// <summary>
        /// Set RuledLine.
        /// </summary>
        /// <param name="width">Drawing line length [mm]</param>
        public RuledLineParameter(double width)
        {
            // Width is the line's length. X starts at 0 until SetX is called.
            this.Width = width;
        }

        /// <summary>
        /// Set X coordinate
        /// </summary>
        /// <param name="x">X coordinate of drawing start position [mm]</param>
        public RuledLineParameter SetX(double x)
        {
            // The line ends at X plus Width, so X 5 with width 40 ends at 45 mm.
            this.X = x;
            return this;
        }

        /// <summary>
        /// Set thickness
        /// </summary>
        /// <param name="thickness">Line thickness [mm](Default: 0.25)</param>
        public RuledLineParameter SetThickness(double thickness)
        {
            this.Thickness = thickness;
            return this;
        }

        /// <summary>
        /// Set line style
        /// </summary>
        /// <param name="lineStyle">Line style specification</param>
        public RuledLineParameter SetLineStyle(LineStyle lineStyle)
        {
            this.LineStyle = lineStyle;
            return this;
        }
    }
}
