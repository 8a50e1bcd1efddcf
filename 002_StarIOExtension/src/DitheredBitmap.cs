using System;
using System.Drawing.Imaging;
using System.Linq;
using System.Drawing;

using MivaDex.StarIOExtension;

/// <summary>
/// Holds a copy of the source image after rotation and resizing, with an optional dither pass that
/// rewrites every pixel in range to pure black or white.
/// </summary>
internal class DitheredBitmap
{
    public Color[,] Pixels { get; private set; }
    public int Height { get; private set; }
    public int Width { get; private set; }

    public DitheredBitmap(Bitmap b, bool dithering, int bitmapWidth, bool pageMode, BitmapConverterRotation rotation)
    {
        // Copying first lets RotateFlip and Resize work on a private bitmap, so the caller's image
        // is never rotated in place.
        Bitmap mBitmap = new Bitmap(b);
        // Rotation comes before the width is read, so after a 90 degree turn the requested width
        // applies to the rotated image's width, which is the source height.
        mBitmap.RotateFlip(getRotateFlipType(rotation));

        // When bitmapWidth is 0 or less, use the actual bitmap width.
        if (bitmapWidth <= 0) {
            bitmapWidth = mBitmap.Width;
        }

        var resizeHeight = mBitmap.Height;

        // If pageMode is true, resize the height to keep the bitmap at the correct aspect ratio.
        if (pageMode)
        {
            // Example: a 200x100 image with bitmapWidth 400 gives scale 2.0 and height 200. When
            // pageMode is off the height stays at 100 and the image is only stretched sideways.
            var scale = (double)bitmapWidth / mBitmap.Width;
            // The cast truncates, so a small scale can give 0 here, and new Bitmap then throws for
            // a zero height.
            resizeHeight = (int)(resizeHeight * scale);
        }

        // Resize the bitmap using the bitmapWidth and resizeHeight calculated above.
        mBitmap = Resize(mBitmap, bitmapWidth, resizeHeight);

        // Set the Pixels, Height & Width properties.
        Pixels = toColorArray(mBitmap);
        // Height and Width must be set before Split, because the dither loops take their bounds
        // from these properties.
        Height = resizeHeight;
        Width = bitmapWidth;

        // If dithering is enabled, translate the Pixels' R/G/Bs using dithering.
        if (dithering)
        {
            // Dithering replaces each pixel with Color.Black or Color.White, so IsBlack afterwards
            // just reads the dither result.
            Split();
        }
    }

    private RotateFlipType getRotateFlipType(BitmapConverterRotation rotation)
    {
        RotateFlipType mRotateFlipType;

        switch (rotation)
        {
            case BitmapConverterRotation.Normal:
                mRotateFlipType = RotateFlipType.RotateNoneFlipNone;
                break;

            case BitmapConverterRotation.Right90:
                mRotateFlipType = RotateFlipType.Rotate90FlipNone;
                break;

            case BitmapConverterRotation.Left90:
                mRotateFlipType = RotateFlipType.Rotate270FlipNone;
                break;

            case BitmapConverterRotation.Rotate180:
                mRotateFlipType = RotateFlipType.Rotate180FlipNone;
                break;

            default:
                mRotateFlipType = RotateFlipType.RotateNoneFlipNone;
                break;
        }

        return mRotateFlipType;
    }

    // Resize the bitmap using the specified width and height.
    public static Bitmap Resize(Bitmap b, int Width, int Height)
    {
        // Both sizes must be positive, or the Bitmap constructor throws.
        var resizedBitmap = new Bitmap(Width, Height);
        var graphicsHandle = Graphics.FromImage(resizedBitmap);

        // NearestNeighbor avoids blended edge colours, so black lines stay solid when scaled.
        graphicsHandle.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
        // The source is stretched to fill the target, so its aspect ratio is kept only if the
        // caller's height matches the width change.
        graphicsHandle.DrawImage(b, 0, 0, resizedBitmap.Width, resizedBitmap.Height);

        return resizedBitmap;
    }

    // Convert the bitmap to a 2-dimensional array of colors.
    private Color[,] toColorArray(Bitmap Bitmap)
    {
        // The array is 7 columns and 7 rows larger than the image. Those extra cells stay
        // default(Color), which has alpha 0, so IsBlack reports them as white.
        Color[,] mColor = new Color[Bitmap.Width + 7, Bitmap.Height + 7];
        for (int y = 0; y < Bitmap.Height; y++)
        {
            for (int x = 0; x < Bitmap.Width; x++)
            {
                mColor[x, y] = Bitmap.GetPixel(x, y);
            }
        }

        return mColor;
    }

    /*
     * Determine if the pixel is printed black.
     */
    public bool IsBlack(int x, int y)
    {
        Color p = Pixels[x, y];
        // A fully transparent pixel prints as white, whatever its colour channels hold.
        if (p.A == 0)
        {
            return false;
        }
        else
        {
            // Checking with an average of R, G and B values.
            return ((p.R + p.G + p.B) / 3) < 127;
        }
    }

    /*
     * Convert the bitmap's pixels' R/G/Bs using error diffusion.
     */
    private void Split()
    {
        // The error buffer is sized exactly Width by Height. Error is only pushed one row down, so
        // the buffer is fully consumed by the end of the scan.
        int[,] buffers = new int[Width, Height];

        // Alternately process each row's pixels from the left and from the right.
        for (int y = 0; y < Height; y++)
        {
            // Left-to-right => Right-to-left => Left-to-Right => ...
            if ((y & 1) == 0)
            {
                // Even rows run left to right and odd rows run right to left. This alternating
                // scan keeps the diffused error from building up along one side of the image.
                buffers = WithoutInvertHorizontal(buffers, y);
            }
            else
            {
                buffers = WithInvertHorizontal(buffers, y);
            }
        }
    }

    /*
     * Dithering
     *  - Left to right
     */
    private int[,] WithoutInvertHorizontal(int[,] buffers, int y)
    {
        for (int x = 0; x < Width; x++)
        {
            // Translate the Pixel to a grayscale-converted one.
            buffers[x, y] += (255 - GetGraySetting(x, y));

            // If the accumulated darkness reaches full black.
            if (buffers[x, y] >= 255)
            {
                // Print it with black.
                Pixels[x, y] = Color.Black;
                // The leftover after printing black carries forward as error. For example, 300
                // becomes 45.
                buffers[x, y] -= 255;
            }
            else
            {
                // Print it with white.
                Pixels[x, y] = Color.White;
            }

            // Calculate the diffusion error.
            int error = buffers[x, y] / 16;

            // Diffuse the error around
            if (x < Width - 1)
            {
                buffers[x + 1, y] += error * 7;
            }

            if (y < Height - 1)
            {
                buffers[x, y + 1] += error * 5;
                if (x > 0)
                {
                    buffers[x - 1, y + 1] += error * 3;
                }

                if (x < Width - 1)
                {
                    buffers[x + 1, y + 1] += error * 1;
                }
            }
        }

        return buffers;
    }

    /*
     * Dithering
     *  - Right to left
     */
    private int[,] WithInvertHorizontal(int[,] buffers, int y)
    {
        for (int x = Width - 1; x >= 0; x--)
        {
            // Translate the Pixel to a grayscale-converted one.
            buffers[x, y] += (255 - GetGraySetting(x, y));

            // If the accumulated darkness reaches full black.
            if (buffers[x, y] >= 255)
            {
                // Print it with black.
                Pixels[x, y] = Color.Black;
                buffers[x, y] -= 255;
            }
            else
            {
                // Print it with white.
                Pixels[x, y] = Color.White;
            }

            // Calculate the diffusion error.
            int error = buffers[x, y] / 16;

            // Diffuse the error around
            if (x > 0)
            {
                buffers[x - 1, y] += error * 7;
            }

            if (y < Height - 1)
            {
                buffers[x, y + 1] += error * 5;
                if (x < Width - 1)
                {
                    buffers[x + 1, y + 1] += error * 3;
                }

                if (x > 0)
                {
                    buffers[x - 1, y + 1] += error * 1;
                }
            }
        }

        return buffers;
    }

    /*
     * Calculate an R/G/B grayscale from Pixels.
     */
    private int GetGraySetting(int x, int y)
    {
        Color p = Pixels[x, y];
        // The 1.5 factor brightens the image before it is clamped to 255, so any pixel with an
        // average of 170 or more adds no darkness.
        float power = 1.5f;
        if (p.A == 0)
        {
            // A transparent pixel counts as white and adds no darkness.
            return 255;
        }
        else
        {
            // For example, an average of 100 gives 150, which adds 105 darkness.
            int gray = (int)((float)((p.R + p.G + p.B) / 3d) * power);
            if (gray > 255) gray = 255;
            return gray;
        }
    }

}
