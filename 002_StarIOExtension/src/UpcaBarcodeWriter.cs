/*
 * Builds the module pattern of a UPC-A barcode from ASCII digit bytes for the BarcodeImage base.
 * ApplyCheckDigit turns 11 or 12 digits into 12 by recomputing the last one. BuildBitPattern then
 * maps the first six digits through the left table and the last six through the right table,
 * placing them between guard patterns. ModuleWidths translates a BarcodeWidth choice into a module
 * width. Any byte outside '0' to '9' makes the pattern null.
 */
using MivaDex.StarIOExtension;
using System;
using System.Collections.Generic;
using System.Text;

internal class UpcaBarcodeWriter : BarcodeImage
{
	/// <summary>
	/// Keys 48 to 57 are the ASCII digits '0' to '9', and each value is that digit's seven-module
	/// left-half code. Every read of the property builds a new dictionary.
	/// </summary>
	private static Dictionary<byte, string> LeftPatterns
	{
		get
		{
			Dictionary<byte, string> dictionary = new Dictionary<byte, string>();
			dictionary.Add(48, "0001101");
			dictionary.Add(49, "0011001");
			dictionary.Add(50, "0010011");
			dictionary.Add(51, "0111101");
			dictionary.Add(52, "0100011");
			dictionary.Add(53, "0110001");
			dictionary.Add(54, "0101111");
			dictionary.Add(55, "0111011");
			dictionary.Add(56, "0110111");
			dictionary.Add(57, "0001011");
			return dictionary;
		}
	}

	/// <summary>
	/// Each right-half code is the bitwise complement of the matching left-half code, e.g. '0' is
	/// 0001101 on the left and 1110010 on the right.
	/// </summary>
	private static Dictionary<byte, string> RightPatterns
	{
		get
		{
			Dictionary<byte, string> dictionary = new Dictionary<byte, string>();
			dictionary.Add(48, "1110010");
			dictionary.Add(49, "1100110");
			dictionary.Add(50, "1101100");
			dictionary.Add(51, "1000010");
			dictionary.Add(52, "1011100");
			dictionary.Add(53, "1001110");
			dictionary.Add(54, "1010000");
			dictionary.Add(55, "1000100");
			dictionary.Add(56, "1001000");
			dictionary.Add(57, "1110100");
			return dictionary;
		}
	}

	/// <summary>
	/// Mode1 to Mode5 and ExtMode1 to ExtMode5 map to widths 2 to 6, and every other mode maps to
	/// 1.
	/// </summary>
	private static Dictionary<BarcodeWidth, int> ModuleWidths
	{
		get
		{
			Dictionary<BarcodeWidth, int> dictionary = new Dictionary<BarcodeWidth, int>();
			dictionary.Add(BarcodeWidth.Mode1, 2);
			dictionary.Add(BarcodeWidth.Mode2, 3);
			dictionary.Add(BarcodeWidth.Mode3, 4);
			dictionary.Add(BarcodeWidth.Mode4, 5);
			dictionary.Add(BarcodeWidth.Mode5, 6);
			dictionary.Add(BarcodeWidth.Mode6, 1);
			dictionary.Add(BarcodeWidth.Mode7, 1);
			dictionary.Add(BarcodeWidth.Mode8, 1);
			dictionary.Add(BarcodeWidth.Mode9, 1);
			dictionary.Add(BarcodeWidth.Mode10, 1);
			dictionary.Add(BarcodeWidth.Mode11, 1);
			dictionary.Add(BarcodeWidth.Mode12, 1);
			dictionary.Add(BarcodeWidth.Mode13, 1);
			dictionary.Add(BarcodeWidth.Mode14, 1);
			dictionary.Add(BarcodeWidth.Mode15, 1);
			dictionary.Add(BarcodeWidth.ExtMode1, 2);
			dictionary.Add(BarcodeWidth.ExtMode2, 3);
			dictionary.Add(BarcodeWidth.ExtMode3, 4);
			dictionary.Add(BarcodeWidth.ExtMode4, 5);
			dictionary.Add(BarcodeWidth.ExtMode5, 6);
			dictionary.Add(BarcodeWidth.ExtMode6, 1);
			dictionary.Add(BarcodeWidth.ExtMode7, 1);
			dictionary.Add(BarcodeWidth.ExtMode8, 1);
			dictionary.Add(BarcodeWidth.ExtMode9, 1);
			return dictionary;
		}
	}

	public UpcaBarcodeWriter(int height)
		: base(height)
	{
	}

	internal override void AppendBarcodeData(byte[] data, BarcodeWidth width)
	{
		AppendBarcodePattern(data, width, true);
	}

	protected override byte[] ApplyCheckDigit(byte[] data)
	{
		// A supplied 12th digit is discarded and recomputed from the first 11, so a wrong check
		// digit is replaced rather than rejected. Any other length returns null.
		if (data.Length != codeLength - 1 && data.Length != codeLength)
		{
			return null;
		}
		byte[] array = new byte[codeLength];
		Array.Copy(data, 0, array, 0, codeLength - 1);
		array[codeLength - 1] = BarcodeChecksums.ComputeEanCheckDigit(data, codeLength - 1);
		return array;
	}

	/// <summary>
	/// Expects 12 digits and yields 95 modules: a 3-module guard, 42 left, 5 centre, 42 right and a
	/// 3-module guard.
	/// </summary>
	protected override string BuildBitPattern(byte[] data)
	{
		StringBuilder stringBuilder = new StringBuilder();
		stringBuilder.Append("101");
		string str = EncodeLeftHalf(data);
		if (str == null)
		{
			return null;
		}
		stringBuilder.Append(str);
		stringBuilder.Append("01010");
		string str2 = EncodeRightHalf(data);
		if (str2 == null)
		{
			return null;
		}
		stringBuilder.Append(str2);
		stringBuilder.Append("101");
		return stringBuilder.ToString();
	}

	protected override int[] GetElementWidths(byte[] data)
	{
		return BarcodeImage.GetDigitWidths(data, codeLength - 1);
	}

	protected override int GetModuleWidth(BarcodeWidth width)
	{
		return LookupWidth(width, ModuleWidths);
	}

	private static string EncodeLeftHalf(byte[] data)
	{
		StringBuilder stringBuilder = new StringBuilder();
		for (int i = 0; i < 6; i++)
		{
			if (!LeftPatterns.ContainsKey(data[i]))
			{
				return null;
			}
			string value = LeftPatterns[data[i]];
			stringBuilder.Append(value);
		}
		return stringBuilder.ToString();
	}

	private static string EncodeRightHalf(byte[] data)
	{
		StringBuilder stringBuilder = new StringBuilder();
		for (int i = 6; i < 12; i++)
		{
			if (!RightPatterns.ContainsKey(data[i]))
			{
				return null;
			}
			string value = RightPatterns[data[i]];
			stringBuilder.Append(value);
		}
		return stringBuilder.ToString();
	}

	/// <summary>
	/// Although it is declared last, this static field is initialized by a constant, so it holds 12
	/// before any instance method reads it.
	/// </summary>
	private static int codeLength = 12;
}
