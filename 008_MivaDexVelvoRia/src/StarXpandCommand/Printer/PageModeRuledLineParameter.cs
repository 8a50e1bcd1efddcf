namespace MivaDex.VelvoRia.StarXpandCommand.Printer
{
    /// <summary>
    /// PageModeRuledLine parameter class.
    /// </summary>
    public class PageModeRuledLineParameter
    {
        /// <summary>
        /// Drawing start point X coordinate [mm]
        /// </summary>
        public double XStart { get; private set; }

        /// <summary>
        /// Y coordinate of drawing start point [mm]
        /// </summary>
        public double YStart { get; private set; }

        /// <summary>
        /// Drawing end point X coordinate [mm]
        /// </summary>
        public double XEnd { get; private set; }

        /// <summary>
        /// Y coordinate of drawing end point [mm]
        /// </summary>
        public double YEnd { get; private set; }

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
        /// <param name="xStart">Drawing start point X coordinate [mm]</param>
        /// <param name="yStart">Y coordinate of drawing start point [mm]</param>
        /// <param name="xEnd">Drawing end point X coordinate [mm]</param>
        /// <param name="yEnd">Y coordinate of drawing end point [mm]</param>
        public PageModeRuledLineParameter(double xStart, double yStart, double xEnd, double yEnd)
        {
            // Both end points are stored as given. The start need not come before the end, and
            // equal points are not rejected here.
            this.XStart = xStart;
            this.YStart = yStart;
            this.XEnd = xEnd;
            this.YEnd = yEnd;
        }

        /// <summary>
        /// Set thickness
        /// </summary>
        /// <param name="thickness">Line thickness [mm](Default: 0.25)</param>
        public PageModeRuledLineParameter SetThickness(double thickness)
        {
            // Thickness is independent of the end points and starts at 0.25 mm.
            this.Thickness = thickness;
            return this;
        }

        /// <summary>
        /// Set line style
        /// </summary>
        /// <param name="lineStyle">Line style specification</param>
        public PageModeRuledLineParameter SetLineStyle(LineStyle lineStyle)
        {
            // LineStyle holds the enum's zero value until this is called.
            this.LineStyle = lineStyle;
            return this;
        }
    }
}
