/*
 * Holds a bitmap as rows of ArgbColor pixels and reduces it to pure black and white, either by a
 * fixed threshold or by serpentine error-diffusion dithering. The result is packed eight pixels
 * per byte and exported as base64. Dither and ApplyThreshold overwrite Pixels in place, so they
 * need to run before ExportBase64 for their effect to reach the output.
 */
using System;
using System.Collections.Generic;
using MivaDex.VelvoRia.Internal.Extensions;

namespace MivaDex.VelvoRia.Internal.Util
{
	internal abstract class RasterImageBase
	{
		#region Private fields

		private ArgbColor[][] _pixels = Array.Empty<ArgbColor[]>();
		#endregion

		#region Public properties

		public ArgbColor[][] Pixels
		{
			get => _pixels;
			set => _pixels = value;
		}

		/// <summary>
		/// Width is taken from row 0, so all rows are expected to have that length; an image with
		/// no rows has width 0.
		/// </summary>
		public int Width => Pixels.Length == 0 ? 0 : Pixels[0].Length;

		public int Height => Pixels.Length;
		#endregion

		#region Private methods

		private static byte[] ToRasterBytes(ArgbColor[][] pixels)
		{
			var result = new List<byte>();
			var height = pixels.Length;

			if (height == 0)
			{
				return Array.Empty<byte>();
			}

			var width = pixels[0].Length;

			for (var x = 0; x < height; x++)
			{
				// Each row yields ceil(width/8) bytes. For example, width 10 gives two bytes, and
				// the second packs only pixels 8 and 9, leaving the bits for the missing pixels
				// clear.
				for (var y = 0; y < width; y += 8)
				{
					byte mask = 0x00;
					var index = 7;

					// index counts down from 7 as the BitPositions values are walked. The first
					// value in Enum.GetValues order pairs with pixel y+7, and later values pair
					// with lower pixels; a black pixel sets its value's flag.
					foreach (BitPositions value in System.Enum.GetValues(typeof(BitPositions)))
					{
						if (y + index <= width - 1 && pixels[x][y + index].IsBlack())
						{
							mask = ByteFlagExtensions.SetFlag(mask, value);
						}

						index--;
					}

					result.Add(mask);
				}
			}

			return result.ToArray();
		}

		private int[][] DiffuseRowForward(int[][] errorMatrix, int column)
		{
			for (var x = 0; x < Width; x++)
			{
				// The parameter column indexes the row. The pixel's darkness (255 minus its
				// brightness) is added to the error already pushed onto it; at 255 or more the
				// pixel turns black and 255 is taken off. Example: brightness 100 gives 155, so
				// the pixel turns white. Then 155/16 = 9 spreads as 63 to the next pixel, 45
				// below, 27 below-behind and 9 below-ahead, and integer division drops the
				// remaining 11.
				errorMatrix[column][x] += 255 - _pixels[column][x].Brightness;

				if (errorMatrix[column][x] >= 255)
				{
					_pixels[column][x] = ArgbColor.Black;
					errorMatrix[column][x] -= 255;
				}
				else
				{
					_pixels[column][x] = ArgbColor.White;
				}

				var diffusion = errorMatrix[column][x] / 16;

				if (x < Width - 1)
				{
					errorMatrix[column][x + 1] += diffusion * 7;
				}

				if (column < Height - 1)
				{
					errorMatrix[column + 1][x] += diffusion * 5;

					if (x > 0)
					{
						errorMatrix[column + 1][x - 1] += diffusion * 3;
					}

					if (x < Width - 1)
					{
						errorMatrix[column + 1][x + 1] += diffusion;
					}
				}
			}

			return errorMatrix;
		}

		private int[][] DiffuseRowBackward(int[][] errorMatrix, int column)
		{
			// Mirrors DiffuseRowForward: the 7/16 share goes to the pixel on the left, which comes
			// next in this right-to-left pass, and the 3/16 and 1/16 shares below swap sides.
			for (var x = Width - 1; x >= 0; x--)
			{
				errorMatrix[column][x] += 255 - _pixels[column][x].Brightness;

				if (errorMatrix[column][x] >= 255)
				{
					_pixels[column][x] = ArgbColor.Black;
					errorMatrix[column][x] -= 255;
				}
				else
				{
					_pixels[column][x] = ArgbColor.White;
				}

				var diffusion = errorMatrix[column][x] / 16;

				if (x > 0)
				{
					errorMatrix[column][x - 1] += diffusion * 7;
				}

				if (column < Height - 1)
				{
					errorMatrix[column + 1][x] += diffusion * 5;

					if (x < Width - 1)
					{
						errorMatrix[column + 1][x + 1] += diffusion * 3;
					}

					if (x > 0)
					{
						errorMatrix[column + 1][x - 1] += diffusion;
					}
				}
			}

			return errorMatrix;
		}
		#endregion

		#region Public methods

		public string ExportBase64()
		{
			return Convert.ToBase64String(ToRasterBytes(_pixels));
		}

		public void Dither()
		{
			// One error cell per pixel, each starting at zero.
			var errorMatrix = new int[Height][];

			for (var i = 0; i < errorMatrix.Length; i++)
			{
				errorMatrix[i] = new int[Width];
			}

			for (var i = 0; i < Height; i++)
			{
				// Rows alternate direction over a single shared error matrix, so error pushed
				// below from one row is picked up when the next row is scanned.
				if ((i & 1) == 0)
				{
					errorMatrix = DiffuseRowForward(errorMatrix, i);
				}
				else
				{
					errorMatrix = DiffuseRowBackward(errorMatrix, i);
				}
			}
		}

		public void ApplyThreshold(int level)
		{
			for (var x = 0; x < Height; x++)
			{
				for (var y = 0; y < Width; y++)
				{
					// Pixels for which IsBelowLevel(level) holds become white and all others
					// become black, so every pixel ends up pure black or white.
					if (_pixels[x][y].IsBelowLevel(level))
					{
						_pixels[x][y] = ArgbColor.White;
					}
					else
					{
						_pixels[x][y] = ArgbColor.Black;
					}
				}
			}
		}

		public abstract void Threshold(int a, int b);
		#endregion
	}
}
