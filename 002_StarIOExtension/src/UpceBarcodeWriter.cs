/*
 * Builds the module pattern of a UPC-E barcode by compressing an 11 or 12 digit UPC-A code into
 * six digits plus a check digit. NormalizeCode requires a leading '0' and one of two runs of
 * zeros, then hands off to a compression method that returns null when the code does not fit.
 * BuildBitPattern uses the check digit only to choose odd or even patterns for the six data
 * digits, so the check digit itself is never drawn as bars.
 */
using MivaDex.StarIOExtension;
using System.Collections.Generic;
using System.Text;

internal class UpceBarcodeWriter : BarcodeImage
{
	private static Dictionary<byte, string> OddParityPatterns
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

	private static Dictionary<byte, string> EvenParityPatterns
	{
		get
		{
			Dictionary<byte, string> dictionary = new Dictionary<byte, string>();
			dictionary.Add(48, "0100111");
			dictionary.Add(49, "0110011");
			dictionary.Add(50, "0011011");
			dictionary.Add(51, "0100001");
			dictionary.Add(52, "0011101");
			dictionary.Add(53, "0111001");
			dictionary.Add(54, "0000101");
			dictionary.Add(55, "0010001");
			dictionary.Add(56, "0001001");
			dictionary.Add(57, "0010111");
			return dictionary;
		}
	}

	/// <summary>
	/// Each value gives the parity choice for a check digit from '0' to '9'. BuildBitPattern reads
	/// bit 0x20 first and then shifts left, so 56, binary 111000, puts the first three digits in
	/// even patterns and the last three in odd.
	/// </summary>
	private static Dictionary<byte, int> ParityPatterns
	{
		get
		{
			Dictionary<byte, int> dictionary = new Dictionary<byte, int>();
			dictionary.Add(48, 56);
			dictionary.Add(49, 52);
			dictionary.Add(50, 50);
			dictionary.Add(51, 49);
			dictionary.Add(52, 44);
			dictionary.Add(53, 38);
			dictionary.Add(54, 35);
			dictionary.Add(55, 42);
			dictionary.Add(56, 41);
			dictionary.Add(57, 37);
			return dictionary;
		}
	}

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

	public UpceBarcodeWriter(int height)
		: base(height)
	{
	}

	internal override void AppendBarcodeData(byte[] data, BarcodeWidth width)
	{
		AppendBarcodePattern(data, width, true);
	}

	protected override byte[] NormalizeCode(byte[] code)
	{
		if (code.Length != 11 && code.Length != 12)
		{
			return null;
		}
		// Digits are ASCII bytes, with 48 being '0'. When both runs of zeros are present, the
		// manufacturer form wins. A code whose first digit is not '0' returns null.
		bool manufacturerZeros = code[0] == 48 && code[4] == 48 && code[5] == 48 && code[6] == 48 && code[7] == 48;
		bool productZeros = code[0] == 48 && code[6] == 48 && code[7] == 48 && code[8] == 48 && code[9] == 48;
		byte[] result;
		if (manufacturerZeros)
		{
			result = CompressManufacturerCode(code);
		}
		else if (productZeros)
		{
			result = CompressProductCode(code);
		}
		else
		{
			result = null;
		}
		return result;
	}

	/// <summary>
	/// Example: 01200000345 has zeros at indexes 4 to 7 and code[3] = '0', so the result is 1 2 3 4
	/// 5 0 followed by the check digit. If code[3] is above '2', code[8] must be '0' and the sixth
	/// digit becomes '3'; otherwise the method returns null.
	/// </summary>
	private static byte[] CompressManufacturerCode(byte[] code)
	{
		byte checkDigit = BarcodeChecksums.ComputeEanCheckDigit(code, 11);
		byte[] array = new byte[7];
		if (48 <= code[3] && code[3] <= 50)
		{
			array[0] = code[1];
			array[1] = code[2];
			array[2] = code[8];
			array[3] = code[9];
			array[4] = code[10];
			array[5] = code[3];
			array[6] = checkDigit;
		}
		else if (code[8] == 48)
		{
			array[0] = code[1];
			array[1] = code[2];
			array[2] = code[3];
			array[3] = code[9];
			array[4] = code[10];
			array[5] = 51;
			array[6] = checkDigit;
		}
		else
		{
			array = null;
		}
		return array;
	}

	/// <summary>
	/// When code[5] = '0', the six digits are code[1..4], code[10] and '4'. Otherwise code[10] must
	/// be '5' to '9', and it follows code[1..5] as the sixth digit. Anything else returns null.
	/// </summary>
	private static byte[] CompressProductCode(byte[] code)
	{
		byte checkDigit = BarcodeChecksums.ComputeEanCheckDigit(code, 11);
		byte[] array = new byte[7];
		if (code[5] == 48)
		{
			array[0] = code[1];
			array[1] = code[2];
			array[2] = code[3];
			array[3] = code[4];
			array[4] = code[10];
			array[5] = 52;
			array[6] = checkDigit;
		}
		else if (53 <= code[10] && code[10] <= 57)
		{
			array[0] = code[1];
			array[1] = code[2];
			array[2] = code[3];
			array[3] = code[4];
			array[4] = code[5];
			array[5] = code[10];
			array[6] = checkDigit;
		}
		else
		{
			array = null;
		}
		return array;
	}

	protected override string BuildBitPattern(byte[] data)
	{
		StringBuilder stringBuilder = new StringBuilder();
		stringBuilder.Append("101");
		// data[6], the check digit placed there by compression, must be an ASCII digit, or the
		// pattern is null.
		if (!ParityPatterns.ContainsKey(data[6]))
		{
			return null;
		}
		int parity = ParityPatterns[data[6]];
		for (int i = 0; i < 6; i++)
		{
			Dictionary<byte, string> dictionary = (((parity & 0x20) != 0) ? EvenParityPatterns : OddParityPatterns);
			if (!dictionary.ContainsKey(data[i]))
			{
				return null;
			}
			string value = dictionary[data[i]];
			stringBuilder.Append(value);
			parity <<= 1;
		}
		// The result has 51 modules in all: a 3-module guard, 42 data modules and a 6-module end
		// guard, with no centre guard and no right half.
		stringBuilder.Append("010101");
		return stringBuilder.ToString();
	}

	/// <summary>
	/// Every BarcodeWidth member is in the table, so -1 comes back only for a value cast from
	/// outside the enum.
	/// </summary>
	protected override int GetModuleWidth(BarcodeWidth width)
	{
		if (!ModuleWidths.ContainsKey(width))
		{
			return -1;
		}
		return ModuleWidths[width];
	}

	protected override int[] GetElementWidths(byte[] data)
	{
		return BarcodeImage.GetDigitWidths(data, 6);
	}
}
