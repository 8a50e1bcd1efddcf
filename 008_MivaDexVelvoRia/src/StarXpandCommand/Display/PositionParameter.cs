namespace MivaDex.VelvoRia.StarXpandCommand.Display
{
    /// <summary>
    /// Setting display position parameter class.
    /// </summary>
    public class PositionParameter
    {
        /// <summary>
        /// X-coordinate of the message (start position: upper left of the text)
        /// </summary>
        public int X { get; }

        /// <summary>
        /// Y coordinate of the message (start position: upper left of the text)
        /// </summary>
        public int Y { get; }

        /// <summary>
        /// Set display position parameter.
        /// </summary>
        /// <param name="x">X-coordinate of the message (start position: upper left of the text)</param>
        /// <param name="y">Y coordinate of the message (start position: upper left of the text)</param>
        public PositionParameter(int x, int y)
        {
            // Both coordinates are get-only and fixed here, so moving the message needs a new
            // instance.
            this.X = x;
            this.Y = y;
        }
    }
}
