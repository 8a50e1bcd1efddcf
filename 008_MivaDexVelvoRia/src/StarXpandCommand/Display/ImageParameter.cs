/*
 * Bundles a bitmap with its conversion options: a threshold that defaults to 127 and a diffusion
 * flag that defaults to false. Each option changes only through a setter that returns the same
 * instance for chaining.
 */
using System.Drawing;

namespace MivaDex.VelvoRia.StarXpandCommand.Display
{
    public class ImageParameter
    {
        private int threshold = 127;
        private bool effectDiffusion = false;
        private Bitmap image;

        /// <summary>
        /// The bitmap reference is stored as given, with no null check, so the caller's later
        /// changes to that object show through Image.
        /// </summary>
        public ImageParameter(Bitmap image)
        {
            Image = image;
        }

        public bool EffectDiffusion
        {
            get
            {
                return effectDiffusion;
            }

            private set
            {
                this.effectDiffusion = value;
            }
        }

        public int Threshold
        {
            get
            {
                return threshold;
            }

            private set
            {
                this.threshold = value;
            }
        }

        public ImageParameter SetEffectDiffusion(bool effectDiffusion)
        {
            this.EffectDiffusion = effectDiffusion;
            return this;
        }

        /// <summary>
        /// The threshold is kept as passed, with no range check.
        /// </summary>
        public ImageParameter SetThreshold(int threshold)
        {
            this.Threshold = threshold;
            return this;
        }

        public Bitmap Image
        {
            get
            {
                return image;
            }

            private set
            {
                this.image = value;
            }
        }
    }
}
