/// <summary>
/// Converts input bytes into small code values, then into a string of 1s and 0s, and maps the width
/// setting to a module size for the BarcodeImage base. BuildEncodedData maps each byte 0–127 to one
/// or two values through CharacterValues. It places 47 before them, appends the BarcodeChecksums
/// values, and then adds a closing 47. BuildPatternString turns each value into nine bits from
/// ValuePatterns. ToBarcodeValues separately puts 128 on both sides of the raw bytes.
/// </summary>
internal class Code93Writer : BarcodeImage
{
	/// <summary>
	/// Gives a nine-bit pattern for each value 0–47. Every value that CharacterValues can yield is
	/// a key here, and so is the framing value 47.
	/// </summary>
	private static System.Collections.Generic.Dictionary<int, string> ValuePatterns
	{
		get
		{
			return new System.Collections.Generic.Dictionary<int, string>()
			{
				{ 0, "100010100" },
				{ 1, "101001000" },
				{ 2, "101000100" },
				{ 3, "101000010" },
				{ 4, "100101000" },
				{ 5, "100100100" },
				{ 6, "100100010" },
				{ 7, "101010000" },
				{ 8, "100010010" },
				{ 9, "100001010" },
				{ 10, "110101000" },
				{ 11, "110100100" },
				{ 12, "110100010" },
				{ 13, "110010100" },
				{ 14, "110010010" },
				{ 15, "110001010" },
				{ 16, "101101000" },
				{ 17, "101100100" },
				{ 18, "101100010" },
				{ 19, "100110100" },
				{ 20, "100011010" },
				{ 21, "101011000" },
				{ 22, "101001100" },
				{ 23, "101000110" },
				{ 24, "100101100" },
				{ 25, "100010110" },
				{ 26, "110110100" },
				{ 27, "110110010" },
				{ 28, "110101100" },
				{ 29, "110100110" },
				{ 30, "110010110" },
				{ 31, "110011010" },
				{ 32, "101101100" },
				{ 33, "101100110" },
				{ 34, "100110110" },
				{ 35, "100111010" },
				{ 36, "100101110" },
				{ 37, "111010100" },
				{ 38, "111010010" },
				{ 39, "111001010" },
				{ 40, "101101110" },
				{ 41, "101110110" },
				{ 42, "110101110" },
				{ 43, "100100110" },
				{ 44, "111011010" },
				{ 45, "111010110" },
				{ 46, "100110010" },
				{ 47, "101011110" }
			};
		}
	}
	/// <summary>
	/// Mode1–5 and ExtMode1–5 give 2 through 6, and every other width gives 1.
	/// </summary>
	private static System.Collections.Generic.Dictionary<MivaDex.StarIOExtension.BarcodeWidth, int> ModuleWidths
	{
		get
		{
			return new System.Collections.Generic.Dictionary<MivaDex.StarIOExtension.BarcodeWidth, int>()
			{
				{ MivaDex.StarIOExtension.BarcodeWidth.Mode1, 2 },
				{ MivaDex.StarIOExtension.BarcodeWidth.Mode2, 3 },
				{ MivaDex.StarIOExtension.BarcodeWidth.Mode3, 4 },
				{ MivaDex.StarIOExtension.BarcodeWidth.Mode4, 5 },
				{ MivaDex.StarIOExtension.BarcodeWidth.Mode5, 6 },
				{ MivaDex.StarIOExtension.BarcodeWidth.Mode6, 1 },
				{ MivaDex.StarIOExtension.BarcodeWidth.Mode7, 1 },
				{ MivaDex.StarIOExtension.BarcodeWidth.Mode8, 1 },
				{ MivaDex.StarIOExtension.BarcodeWidth.Mode9, 1 },
				{ MivaDex.StarIOExtension.BarcodeWidth.Mode10, 1 },
				{ MivaDex.StarIOExtension.BarcodeWidth.Mode11, 1 },
				{ MivaDex.StarIOExtension.BarcodeWidth.Mode12, 1 },
				{ MivaDex.StarIOExtension.BarcodeWidth.Mode13, 1 },
				{ MivaDex.StarIOExtension.BarcodeWidth.Mode14, 1 },
				{ MivaDex.StarIOExtension.BarcodeWidth.Mode15, 1 },
				{ MivaDex.StarIOExtension.BarcodeWidth.ExtMode1, 2 },
				{ MivaDex.StarIOExtension.BarcodeWidth.ExtMode2, 3 },
				{ MivaDex.StarIOExtension.BarcodeWidth.ExtMode3, 4 },
				{ MivaDex.StarIOExtension.BarcodeWidth.ExtMode4, 5 },
				{ MivaDex.StarIOExtension.BarcodeWidth.ExtMode5, 6 },
				{ MivaDex.StarIOExtension.BarcodeWidth.ExtMode6, 1 },
				{ MivaDex.StarIOExtension.BarcodeWidth.ExtMode7, 1 },
				{ MivaDex.StarIOExtension.BarcodeWidth.ExtMode8, 1 },
				{ MivaDex.StarIOExtension.BarcodeWidth.ExtMode9, 1 }
			};
		}
	}
	/// <summary>
	/// Maps each byte 0–127 to a combined number. Below 100 the number is one code value. At 100 or
	/// above, the hundreds part and the last two digits become two separate values. For example, 65
	/// → 10 → {10}, 0 → 4430 → {44, 30} and 97 → 4610 → {46, 10}. Bytes 128–255 have no entry, and
	/// each access builds a new dictionary.
	/// </summary>
	private static System.Collections.Generic.Dictionary<byte, int> CharacterValues
	{
		get
		{
			return new System.Collections.Generic.Dictionary<byte, int>()
			{
				{ 0, 4430 },
				{ 1, 4310 },
				{ 2, 4311 },
				{ 3, 4312 },
				{ 4, 4313 },
				{ 5, 4314 },
				{ 6, 4315 },
				{ 7, 4316 },
				{ 8, 4317 },
				{ 9, 4318 },
				{ 10, 4319 },
				{ 11, 4320 },
				{ 12, 4321 },
				{ 13, 4322 },
				{ 14, 4323 },
				{ 15, 4324 },
				{ 16, 4325 },
				{ 17, 4326 },
				{ 18, 4327 },
				{ 19, 4328 },
				{ 20, 4329 },
				{ 21, 4330 },
				{ 22, 4331 },
				{ 23, 4332 },
				{ 24, 4333 },
				{ 25, 4334 },
				{ 26, 4335 },
				{ 27, 4410 },
				{ 28, 4411 },
				{ 29, 4412 },
				{ 30, 4413 },
				{ 31, 4414 },
				{ 32, 38 },
				{ 33, 4510 },
				{ 34, 4511 },
				{ 35, 4512 },
				{ 36, 39 },
				{ 37, 42 },
				{ 38, 4515 },
				{ 39, 4516 },
				{ 40, 4517 },
				{ 41, 4518 },
				{ 42, 4519 },
				{ 43, 41 },
				{ 44, 4521 },
				{ 45, 36 },
				{ 46, 37 },
				{ 47, 40 },
				{ 48, 0 },
				{ 49, 1 },
				{ 50, 2 },
				{ 51, 3 },
				{ 52, 4 },
				{ 53, 5 },
				{ 54, 6 },
				{ 55, 7 },
				{ 56, 8 },
				{ 57, 9 },
				{ 58, 4535 },
				{ 59, 4415 },
				{ 60, 4416 },
				{ 61, 4417 },
				{ 62, 4418 },
				{ 63, 4419 },
				{ 64, 4431 },
				{ 65, 10 },
				{ 66, 11 },
				{ 67, 12 },
				{ 68, 13 },
				{ 69, 14 },
				{ 70, 15 },
				{ 71, 16 },
				{ 72, 17 },
				{ 73, 18 },
				{ 74, 19 },
				{ 75, 20 },
				{ 76, 21 },
				{ 77, 22 },
				{ 78, 23 },
				{ 79, 24 },
				{ 80, 25 },
				{ 81, 26 },
				{ 82, 27 },
				{ 83, 28 },
				{ 84, 29 },
				{ 85, 30 },
				{ 86, 31 },
				{ 87, 32 },
				{ 88, 33 },
				{ 89, 34 },
				{ 90, 35 },
				{ 91, 4420 },
				{ 92, 4421 },
				{ 93, 4422 },
				{ 94, 4423 },
				{ 95, 4424 },
				{ 96, 4432 },
				{ 97, 4610 },
				{ 98, 4611 },
				{ 99, 4612 },
				{ 100, 4613 },
				{ 101, 4614 },
				{ 102, 4615 },
				{ 103, 4616 },
				{ 104, 4617 },
				{ 105, 4618 },
				{ 106, 4619 },
				{ 107, 4620 },
				{ 108, 4621 },
				{ 109, 4622 },
				{ 110, 4623 },
				{ 111, 4624 },
				{ 112, 4625 },
				{ 113, 4626 },
				{ 114, 4627 },
				{ 115, 4628 },
				{ 116, 4629 },
				{ 117, 4630 },
				{ 118, 4631 },
				{ 119, 4632 },
				{ 120, 4633 },
				{ 121, 4634 },
				{ 122, 4635 },
				{ 123, 4425 },
				{ 124, 4426 },
				{ 125, 4427 },
				{ 126, 4428 },
				{ 127, 4429 }
			};
		}
	}
	public Code93Writer(int value) : base(value)
	{
	}
	internal override void WriteBarcode(byte[] data, MivaDex.StarIOExtension.BarcodeWidth width)
	{
		this.b(data, width, false);
	}
	/// <summary>
	/// For input {65} the result is {47, 10}, then the checksum values, then 47.
	/// </summary>
	protected override byte[] BuildEncodedData(byte[] data)
	{
		if (data == null)
		{
			return null;
		}
		System.Collections.Generic.List<byte> result = new System.Collections.Generic.List<byte>();
		result.Add(47);
		foreach (byte character in data)
		{
			byte[] values = Code93Writer.ToCharacterValues(character);
			// An empty result means the byte has no CharacterValues entry. The whole encoding then
			// returns null instead of skipping that byte.
			if (values.Length == 0)
			{
				return null;
			}
			result.AddRange(values);
		}
		// The leading 47 is already in the list when the checksums are computed, so it is part of
		// their input. The trailing 47 is added afterwards and is not.
		result.AddRange(BarcodeChecksums.ComputeCode93Checksums(result));
		result.Add(47);
		return result.ToArray();
	}
	/// <summary>
	/// Produces nine bits per value plus one trailing 1, so n values give 9n + 1 bits and an empty
	/// input gives "1". Any value above 47 returns null.
	/// </summary>
	protected override string BuildPatternString(byte[] data)
	{
		System.Text.StringBuilder builder = new System.Text.StringBuilder();
		foreach (byte value in data)
		{
			if (!ValuePatterns.ContainsKey(value))
			{
				return null;
			}
			string pattern = ValuePatterns[value];
			builder.Append(pattern);
		}
		builder.Append("1");
		return builder.ToString();
	}
	protected override int[] ToBarcodeValues(byte[] data)
	{
		// Copies the data between two 128 markers, so {10, 20} becomes {128, 10, 20, 128} and an
		// empty input gives {128, 128}.
		int[] values = new int[data.Length + 2];
		values[0] = 128;
		for (int index = 0; index < data.Length; index++)
		{
			values[index + 1] = data[index];
		}
		values[values.Length - 1] = 128;
		return values;
	}
	protected override int GetBarcodeHeight(MivaDex.StarIOExtension.BarcodeWidth width)
	{
		return this.d(width, ModuleWidths);
	}
	/// <summary>
	/// Returns an empty array for a byte with no entry. The hundreds part is emitted only when the
	/// number is at least 100, so smaller numbers, including 0 for byte 48, give a single byte.
	/// </summary>
	private static byte[] ToCharacterValues(byte character)
	{
		System.Collections.Generic.List<byte> result = new System.Collections.Generic.List<byte>();
		if (!CharacterValues.ContainsKey(character))
		{
			return result.ToArray();
		}
		int combined = CharacterValues[character];
		if (100 <= combined)
		{
			result.Add((byte)(combined / 100));
		}
		result.Add((byte)(combined % 100));
		return result.ToArray();
	}
}
