namespace MivaDex.VelvoRia.StarXpandCommand
{
    /// <summary>
    /// Magnification parameter.
    /// </summary>
    public class MagnificationParameter
    {
        /// <summary>
        /// Both values are fixed at construction and exposed read-only.
        /// </summary>
        private readonly int mWidth;
        private readonly int mHeight;

        /// <summary>
        /// Magnification of width.
        /// </summary>
        public int Width
        {
            get { return mWidth; }
        }

        /// <summary>
        /// Magnification of height.
        /// </summary>
        public int Height
        {
            get { return mHeight; }
        }

        /// <summary>
        /// Initializes a new instance of the <c>MagnificationParameter</c> class.
        /// </summary>
        /// <param name="width">Magnification of width.</param>
        /// <param name="height">Magnification of height.</param>
        public MagnificationParameter(int width, int height)
        {
            // Width and height are stored as given. No range check is made here.
            mWidth = width;
            mHeight = height;
        }
    }
}
