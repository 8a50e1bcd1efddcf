using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using MivaDex.StarIOExtension;

/// <summary>
/// Base of the raster barcode writers. A writer's pattern becomes one line of dots, shifted right by
/// the position, which BarcodeCommandWriter repeats for every row; the human readable characters
/// are drawn into TextLineCount rows of the same width.
/// Patterns are either module strings ('1' bar, '0' space, one module each) or Code 39 letter
/// strings (capitals are bars, lower case spaces, N/W narrow or wide).
/// </summary>
internal abstract class BarcodeImage
{
	/// <summary>
	/// Rows of the text image under the bars.
	/// </summary>
	public static readonly int TextLineCount = 24;

	private int position;
	private List<bool> dots;
	private int[] textValues;
	private int lineByteCount;

	public BarcodeImage(int position)
	{
		this.position = Math.Max(0, position);
	}

	/// <summary>
	/// Only UPC-E, UPC-A, Code 39 and Code 93 have raster writers; any other symbology throws.
	/// </summary>
	internal static BarcodeImage Create(BarcodeSymbology symbology, int position)
	{
		switch (symbology)
		{
			case BarcodeSymbology.UPCE: return new UpceBarcodeWriter(position);
			case BarcodeSymbology.UPCA: return new UpcaBarcodeWriter(position);
			case BarcodeSymbology.Code39: return new Code39Writer(position);
			case BarcodeSymbology.Code93: return new Code93Writer(position);
			default: throw new System.ArgumentException(String.Format("{0} is not supported as a raster barcode.", symbology), "symbology");
		}
	}

	internal virtual void WriteBarcode(byte[] data, BarcodeWidth width)
	{
		AppendBarcodeData(data, width);
	}

	internal virtual void AppendBarcodeData(byte[] data, BarcodeWidth width)
	{
	}

	protected virtual string BuildPatternString(byte[] data) { return null; }

	protected virtual string BuildBitPattern(byte[] data) { return null; }

	protected virtual byte[] BuildEncodedData(byte[] data) { return data; }

	protected virtual byte[] ApplyCheckDigit(byte[] data) { return data; }

	protected virtual byte[] NormalizeCode(byte[] data) { return data; }

	protected virtual int GetWideBarLength(BarcodeWidth width) { return 1; }

	protected virtual int GetNarrowBarLength(BarcodeWidth width) { return 1; }

	/// <summary>
	/// Module width for module-string patterns built by BuildPatternString.
	/// </summary>
	protected virtual int GetBarcodeHeight(BarcodeWidth width) { return 1; }

	/// <summary>
	/// Module width for BuildBitPattern patterns.
	/// </summary>
	protected virtual int GetModuleWidth(BarcodeWidth width) { return 1; }

	protected virtual int[] ToBarcodeValues(byte[] data) { return p(data, data.Length); }

	protected virtual int[] GetElementWidths(byte[] data) { return GetDigitWidths(data, data.Length); }

	/// <summary>
	/// The first length bytes as the characters of the text line.
	/// </summary>
	internal static int[] p(byte[] data, int length)
	{
		int[] values = new int[Math.Min(length, data.Length)];
		for (int i = 0; i < values.Length; i++)
		{
			values[i] = data[i];
		}
		return values;
	}

	internal static int[] GetDigitWidths(byte[] data, int length)
	{
		return p(data, length);
	}

	protected int d(BarcodeWidth width, Dictionary<BarcodeWidth, int> lengths)
	{
		return LookupWidth(width, lengths);
	}

	protected int LookupWidth(BarcodeWidth width, Dictionary<BarcodeWidth, int> lengths)
	{
		return lengths.ContainsKey(width) ? lengths[width] : 1;
	}

	/// <summary>
	/// Code 39: BuildPatternString over BuildEncodedData, text from ToBarcodeValues.
	/// </summary>
	protected void c(byte[] data, BarcodeWidth width, bool checkDigit)
	{
		WritePattern(data, width, checkDigit, false);
	}

	/// <summary>
	/// Code 93: the same steps as c.
	/// </summary>
	protected void b(byte[] data, BarcodeWidth width, bool checkDigit)
	{
		WritePattern(data, width, checkDigit, false);
	}

	/// <summary>
	/// UPC: BuildBitPattern with GetModuleWidth, text from GetElementWidths.
	/// </summary>
	protected void AppendBarcodePattern(byte[] data, BarcodeWidth width, bool checkDigit)
	{
		WritePattern(data, width, checkDigit, true);
	}

	/// <summary>
	/// With checkDigit the code goes through NormalizeCode and ApplyCheckDigit first. Any step that
	/// gives null leaves no bar line, so nothing is written.
	/// </summary>
	private void WritePattern(byte[] data, BarcodeWidth width, bool checkDigit, bool bitPattern)
	{
		dots = null;
		textValues = null;
		byte[] code = data;
		if (checkDigit && code != null)
		{
			code = NormalizeCode(code);
			if (code != null)
			{
				code = ApplyCheckDigit(code);
			}
		}
		if (code == null)
		{
			return;
		}
		string pattern;
		int module;
		if (bitPattern)
		{
			pattern = BuildBitPattern(code);
			module = GetModuleWidth(width);
			textValues = GetElementWidths(code);
		}
		else
		{
			byte[] encoded = BuildEncodedData(code);
			pattern = encoded == null ? null : BuildPatternString(encoded);
			module = GetBarcodeHeight(width);
			textValues = ToBarcodeValues(code);
		}
		dots = ToDots(pattern, module, GetNarrowBarLength(width), GetWideBarLength(width));
	}

	private static List<bool> ToDots(string pattern, int module, int narrow, int wide)
	{
		if (pattern == null)
		{
			return null;
		}
		List<bool> result = new List<bool>();
		foreach (char element in pattern)
		{
			int length;
			if (element == '1' || element == '0')
			{
				length = module;
			}
			else if (element == 'N' || element == 'n')
			{
				length = narrow;
			}
			else if (element == 'W' || element == 'w')
			{
				length = wide;
			}
			else
			{
				return null;
			}
			if (length <= 0)
			{
				return null;
			}
			bool bar = element == '1' || Char.IsUpper(element);
			for (int i = 0; i < length; i++)
			{
				result.Add(bar);
			}
		}
		return result;
	}

	/// <summary>
	/// The bar line packed eight dots a byte, most significant bit first, after position blank
	/// dots; null when the last pattern failed.
	/// </summary>
	public byte[] GetBarLine()
	{
		if (dots == null)
		{
			return null;
		}
		byte[] line = new byte[(position + dots.Count + 7) / 8];
		for (int i = 0; i < dots.Count; i++)
		{
			if (dots[i])
			{
				int x = position + i;
				line[x / 8] |= (byte)(0x80 >> (x % 8));
			}
		}
		return line;
	}

	/// <summary>
	/// Fixes the line width that the bar rows and the text rows share.
	/// </summary>
	public void Layout()
	{
		lineByteCount = dots == null ? 0 : (position + dots.Count + 7) / 8;
	}

	public int GetLineByteCount()
	{
		return lineByteCount;
	}

	/// <summary>
	/// TextLineCount rows of lineByteCount bytes with the characters centred under the bars. Values
	/// outside printable ASCII (such as Code 93's 128 end marks) are left out.
	/// </summary>
	public byte[] GetTextImage()
	{
		if (textValues == null || lineByteCount == 0)
		{
			return null;
		}
		StringBuilder text = new StringBuilder();
		foreach (int value in textValues)
		{
			if (32 <= value && value < 127)
			{
				text.Append((char)value);
			}
		}
		int widthDots = lineByteCount * 8;
		byte[] image = new byte[lineByteCount * TextLineCount];
		using (Bitmap bitmap = new Bitmap(widthDots, TextLineCount))
		using (Graphics graphics = Graphics.FromImage(bitmap))
		using (Font font = new Font(FontFamily.GenericMonospace, TextLineCount * 3 / 4, GraphicsUnit.Pixel))
		using (StringFormat format = new StringFormat { Alignment = StringAlignment.Center })
		{
			graphics.Clear(Color.White);
			RectangleF area = new RectangleF(position, 0, widthDots - position, TextLineCount);
			graphics.DrawString(text.ToString(), font, Brushes.Black, area, format);
			for (int y = 0; y < TextLineCount; y++)
			{
				for (int x = 0; x < widthDots; x++)
				{
					if (bitmap.GetPixel(x, y).GetBrightness() < 0.5f)
					{
						image[y * lineByteCount + x / 8] |= (byte)(0x80 >> (x % 8));
					}
				}
			}
		}
		return image;
	}
}
