namespace MivaDex.VelvoRia.StarXpandCommand.Printer
{
    /// <summary>
    /// PageModeArea parameter class.
    /// </summary>
    public class PageModeAreaParameter
    {
        /// <summary>
        /// Print area X coordinate [mm]
        /// </summary>
        public double X { get; private set; }

        /// <summary>
        /// Print area Y coordinate [mm]
        /// </summary>
        public double Y { get; private set; }

        /// <summary>
        /// Print area width [mm]
        /// </summary>
        public double Width { get; private set; }

        /// <summary>
        /// Print area height [mm]
        /// </summary>
        public double Height { get; private set; }

        /// <summary>
        /// Set PageMode.
        /// </summary>
        /// <param name="width">Print area width</param>
        /// <param name="height">Print area height</param>
        public PageModeAreaParameter(double width, double height)
        {
            // Only the size is required. X and Y stay 0 until SetX or SetY is called.
            this.Width = width;
            this.Height = height;
        }

        /// <summary>
        /// Set X coordinate
        /// </summary>
        /// <param name="x">Print area X coordinate [mm]</param>
        public PageModeAreaParameter SetX(double x)
        {
            // This moves only the area's origin. Width is unchanged, so the far edge moves with
            // it: X 10 with width 50 ends at 60 mm.
            this.X = x;
            return this;
        }

        /// <summary>
        /// Set Y coordinate
        /// </summary>
        /// <param name="y">Print area Y coordinate [mm]</param>
        public PageModeAreaParameter SetY(double y)
        {
            this.Y = y;
            return this;
        }
    }
}
