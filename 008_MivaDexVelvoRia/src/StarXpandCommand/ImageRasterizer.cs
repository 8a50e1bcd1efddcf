using System.Drawing;
using System.Drawing.Drawing2D;
using MivaDex.VelvoRia.Internal.Util;

namespace MivaDex.VelvoRia.StarXpandCommand
{
    /// <summary>
    /// Turns a Bitmap into the monochrome bit image of a StarXpandCommand image action
    /// (CommandWriter.PrepareImage): scale, then threshold or dither, then packed rows in base64.
    /// </summary>
    internal class ImageRasterizer : RasterImageBase
    {
        private readonly Bitmap source;

        public ImageRasterizer(Bitmap image)
        {
            this.source = image;
            this.Pixels = ReadPixels(image);
        }

        /// <summary>Size of the source image in pixels.</summary>
        public int ImageWidth => source.Width;

        public int ImageHeight => source.Height;

        /// <summary>
        /// Scales the source image to width × height dots.
        /// </summary>
        public void SetWidthHeight(int width, int height)
        {
            using (var scaled = new Bitmap(width, height))
            {
                using (var graphics = Graphics.FromImage(scaled))
                {
                    graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    graphics.DrawImage(source, 0, 0, width, height);
                }

                this.Pixels = ReadPixels(scaled);
            }
        }

        /// <summary>The base's two-number step: scaling to a × b dots.</summary>
        public override void Threshold(int a, int b)
        {
            SetWidthHeight(a, b);
        }

        public void SetDiffusion()
        {
            Dither();
        }

        public void SetLevel(int threshold)
        {
            ApplyThreshold(threshold);
        }

        public string ToBitImage()
        {
            return ExportBase64();
        }

        private static ArgbColor[][] ReadPixels(Bitmap image)
        {
            var pixels = new ArgbColor[image.Height][];

            for (int y = 0; y < image.Height; y++)
            {
                pixels[y] = new ArgbColor[image.Width];

                for (int x = 0; x < image.Width; x++)
                {
                    Color color = image.GetPixel(x, y);
                    pixels[y][x] = new ArgbColor(color.A, color.R, color.G, color.B);
                }
            }

            return pixels;
        }
    }
}
