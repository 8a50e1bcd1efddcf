using System.Drawing;

namespace MivaDex.VelvoRia.StarXpandCommand.Printer
{
    /// <summary>
    /// Image parameter class.
    /// </summary>
    public class ImageParameter
    {
        /// <summary>
        /// Image raster image
        /// </summary>
        public Bitmap Image { get; private set; }
        /// <summary>
        /// Image print width(dots)
        /// </summary>
        public int Width { get; private set; }
        /// <summary>
        /// Diffusion process enabled
        /// </summary>
        public bool EffectDiffusion { get; private set; }
        /// <summary>
        /// Threshold value for monochrome
        /// </summary>
        public int Threshold { get; private set; } = 127;

        /// <summary>
        /// Set image parameter.
        /// </summary>
        /// <param name="image">Image raster image</param>
        /// <param name="width">Image print width(dots)</param>
        public ImageParameter(Bitmap image, int width)
        {
            // Only the Bitmap reference is kept, not a copy, so later changes to that bitmap or
            // its disposal are seen by whatever reads Image. Width is in dots.
            this.Image = image;
            this.Width = width;
        }
        /// <summary>
        /// Set whether to perform diffusion process
        /// </summary>
        /// <param name="effectDiffusion">Whether to perform diffusion process(Default: OFF)</param>
        public ImageParameter SetEffectDiffusion(bool effectDiffusion)
        {
            this.EffectDiffusion = effectDiffusion;
            return this;
        }
        /// <summary>
        /// Set the threshold value for monochrome
        /// </summary>
        /// <param name="threshold">The threshold value for black and white</param>
        public ImageParameter SetThreshold(int threshold)
        {
            // Threshold is stored even when diffusion is on. The two settings do not reset each
            // other, and Threshold starts at 127.
            this.Threshold = threshold;
            return this;
        }
    }
}
