using System.Collections.Generic;

/// <summary>
/// Prepares Code 128 data for the printer barcode commands.
/// </summary>
internal static class Code128Encoder
{
	private static readonly byte Brace = (byte)'{';

	/// <summary>
	/// Star barcode command: the printer picks the code sets itself, but a control byte (among them
	/// the Rs that ends the command) cannot travel as it is. Control bytes 0 to 31 become '%' plus
	/// the byte shifted by 64, DEL becomes "%5" and '%' becomes "%0": the full ASCII escapes that the
	/// Code 93 path uses; every other byte passes through.
	/// </summary>
	internal static byte[] Encode(byte[] data)
	{
		return Code39Writer.EncodeFullAscii(data);
	}

	/// <summary>
	/// ESC/POS barcode command (Gs 'k' 73): the data names its code sets with "{A", "{B" and "{C",
	/// and a literal '{' is sent as "{{". Runs of four or more digits (or data of digits only, even
	/// in count) go in code set C as one byte a digit pair; control bytes need code set A, lower
	/// case needs B, and anything else stays in the current set (B at the start). Returns null for
	/// empty data or a byte above 127, which Code 128 cannot hold.
	/// </summary>
	internal static byte[] EncodeForMobile(byte[] data)
	{
		if (data == null || data.Length == 0)
		{
			return null;
		}
		List<byte> result = new List<byte>();
		byte codeSet = 0;
		int index = 0;
		while (index < data.Length)
		{
			byte character = data[index];
			if (127 < character)
			{
				return null;
			}
			int digits = CountDigits(data, index);
			if (4 <= digits || (digits == data.Length && digits % 2 == 0))
			{
				SelectCodeSet(result, ref codeSet, (byte)'C');
				for (int end = index + digits - digits % 2; index < end; index += 2)
				{
					result.Add((byte)((data[index] - 48) * 10 + data[index + 1] - 48));
				}
				continue;
			}
			if (character < 32)
			{
				SelectCodeSet(result, ref codeSet, (byte)'A');
			}
			else if (96 <= character || codeSet != (byte)'A')
			{
				SelectCodeSet(result, ref codeSet, (byte)'B');
			}
			if (character == Brace)
			{
				result.Add(Brace);
			}
			result.Add(character);
			index++;
		}
		return result.ToArray();
	}

	private static int CountDigits(byte[] data, int index)
	{
		int count = 0;
		while (index + count < data.Length && 48 <= data[index + count] && data[index + count] <= 57)
		{
			count++;
		}
		return count;
	}

	private static void SelectCodeSet(List<byte> result, ref byte codeSet, byte wanted)
	{
		if (codeSet != wanted)
		{
			result.AddRange(new byte[] { Brace, wanted });
			codeSet = wanted;
		}
	}
}
