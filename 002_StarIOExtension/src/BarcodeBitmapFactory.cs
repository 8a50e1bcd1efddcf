using System.Collections.Generic;
using System.Drawing;
using System.Text;
using MivaDex.StarIOExtension;
using ZXing;
using ZXing.Common;
using ZXing.PDF417;
using ZXing.PDF417.Internal;
using ZXing.QrCode;

/// <summary>
/// Draws QR codes and PDF417 symbols as black-on-white bitmaps for the raster paths, with the
/// symbol encoders of the ZXing.Net package. The data bytes are taken one character a byte
/// (ISO-8859-1). Returns null when the data cannot be encoded.
/// </summary>
internal static class BarcodeBitmapFactory
{
	/// <summary>
	/// ZXing draws each PDF417 row this many pixels high for a one-pixel module.
	/// </summary>
	private static readonly int Pdf417RowPixels = 4;

	/// <summary>
	/// Each module becomes a cell x cell square. ZXing draws model 2 symbols only, so model 1 is
	/// drawn as model 2.
	/// </summary>
	public static Bitmap CreateQrCode(byte[] data, QrCodeModel model, QrCodeLevel level, int cell)
	{
		Dictionary<QrCodeLevel, ZXing.QrCode.Internal.ErrorCorrectionLevel> levels = new Dictionary<QrCodeLevel, ZXing.QrCode.Internal.ErrorCorrectionLevel>() {
			{ QrCodeLevel.L, ZXing.QrCode.Internal.ErrorCorrectionLevel.L },
			{ QrCodeLevel.M, ZXing.QrCode.Internal.ErrorCorrectionLevel.M },
			{ QrCodeLevel.Q, ZXing.QrCode.Internal.ErrorCorrectionLevel.Q },
			{ QrCodeLevel.H, ZXing.QrCode.Internal.ErrorCorrectionLevel.H },
		};
		QrCodeEncodingOptions options = new QrCodeEncodingOptions { ErrorCorrection = levels[level], CharacterSet = "ISO-8859-1", Margin = 0 };
		BitMatrix matrix = Encode(BarcodeFormat.QR_CODE, options, data);
		return matrix == null ? null : Draw(matrix, cell, cell, 1);
	}

	/// <summary>
	/// rows or columns 0 lets the encoder choose them. Each module is module dots wide and each row
	/// module x aspect dots high.
	/// </summary>
	public static Bitmap CreatePdf417(byte[] data, int rows, int columns, Pdf417Level level, int module, int aspect)
	{
		PDF417EncodingOptions options = new PDF417EncodingOptions { ErrorCorrection = (PDF417ErrorCorrectionLevel)(int)level, CharacterSet = "ISO-8859-1", Margin = 0 };
		options.Dimensions = new Dimensions(columns == 0 ? 1 : columns, columns == 0 ? 30 : columns, rows == 0 ? 3 : rows, rows == 0 ? 90 : rows);
		BitMatrix matrix = Encode(BarcodeFormat.PDF_417, options, data);
		return matrix == null ? null : Draw(matrix, module, module * aspect, Pdf417RowPixels);
	}

	private static BitMatrix Encode(BarcodeFormat format, EncodingOptions options, byte[] data)
	{
		BarcodeWriterGeneric writer = new BarcodeWriterGeneric { Format = format, Options = options };
		try
		{
			return writer.Encode(Encoding.GetEncoding("ISO-8859-1").GetString(data));
		}
		catch (WriterException)
		{
			return null;
		}
	}

	/// <summary>
	/// Each matrix column becomes moduleWidth dots; each run of rowPixels matrix rows becomes
	/// rowHeight dots.
	/// </summary>
	private static Bitmap Draw(BitMatrix matrix, int moduleWidth, int rowHeight, int rowPixels)
	{
		int width = matrix.Width * moduleWidth;
		int height = matrix.Height / rowPixels * rowHeight;
		Bitmap bitmap = new Bitmap(width, height);
		using (Graphics graphics = Graphics.FromImage(bitmap))
		{
			graphics.Clear(Color.White);
		}
		for (int y = 0; y < height; y++)
		{
			int sourceY = y / rowHeight * rowPixels;
			for (int x = 0; x < width; x++)
			{
				if (matrix[x / moduleWidth, sourceY])
				{
					bitmap.SetPixel(x, y, Color.Black);
				}
			}
		}
		return bitmap;
	}
}
