using System.Drawing;

namespace MivaDex.VelvoRia.StarXpandCommand.Printer
{
    /// <summary>
    /// PageModeImage parameter class.
    /// </summary>
    public class PageModeImageParameter
    {
        /// <summary>
        /// Image raster image
        /// </summary>
        public Bitmap Image { get; private set; }
        /// <summary>
        /// X coordinate of drawing start position [mm]
        /// </summary>
        public double X { get; private set; }
        /// <summary>
        /// Y coordinate of drawing start position [mm]
        /// </summary>
        public double Y { get; private set; }
        /// <summary>
        /// Image print width(dots)
        /// </summary>
        public int Width { get; private set; }
        /// <summary>
        /// Diffusion process enabled
        /// </summary>
        public bool EffectDiffusion { get; private set; } = false;
        /// <summary>
        /// Threshold value for monochrome
        /// </summary>
        public int Threshold { get; private set; } = 127;

        /// <summary>
        /// Set image parameter.
        /// </summary>
        /// <param name="image">Image raster image</param>
        /// <param name="x">X coordinate of drawing start position [mm]</param>
        /// <param name="y">Y coordinate of drawing start position [mm]</param>
        /// <param name="width">Image print width(dots)</param>
        public PageModeImageParameter(Bitmap image, double x, double y, int width)
        {
            // Only the Bitmap reference is kept, not a copy, so later changes to it or its
            // disposal are seen by whatever reads Image.
            this.Image = image;
            this.X = x;
            this.Y = y;
            // X and Y are in millimetres but Width is in dots, so the two cannot be mixed without
            // a conversion.
            this.Width = width;
        }
        /// <summary>
        /// Set whether to perform diffusion process
        /// </summary>
        /// <param name="effectDiffusion">Whether to perform diffusion process(Default: OFF)</param>
        public PageModeImageParameter SetEffectDiffusion(bool effectDiffusion)
        {
            this.EffectDiffusion = effectDiffusion;
            return this;
        }
        /// <summary>
        /// Set the threshold value for monochrome
        /// </summary>
        /// <param name="threshold">The threshold value for black and white</param>
        public PageModeImageParameter SetThreshold(int threshold)
        {
            // This is independent of EffectDiffusion. The threshold starts at 127 and is kept
            // whichever mode is set.
            this.Threshold = threshold;
            return this;
        }
    }
}
