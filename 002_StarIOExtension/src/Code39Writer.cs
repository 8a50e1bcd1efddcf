/// <summary>
/// Turns bytes into a bar pattern string made of N, n, W and w symbols and gives the BarcodeImage
/// base a wide and a narrow bar length for each width setting. BuildPatternString wraps the
/// per-byte patterns in the same ten-symbol pattern at both ends. It returns null as soon as it
/// meets a byte that is not in CharacterPatterns. EncodeFullAscii is a separate static step. It
/// expands bytes 0–31, 37 and 127 into two-byte pairs that start with 37 and passes every other
/// byte through.
/// </summary>
internal class Code39Writer : BarcodeImage
{
	/// <summary>
	/// Maps each accepted byte (32, 36, 37, 43, 45–57, 65–90) to ten symbols. The getter builds a
	/// new dictionary on every access, so each lookup below constructs one.
	/// </summary>
	private static System.Collections.Generic.Dictionary<byte, string> CharacterPatterns
	{
		get
		{
			return new System.Collections.Generic.Dictionary<byte, string>()
			{
				{ 32, "NwWnNnWnNn" },
				{ 36, "NwNwNwNnNn" },
				{ 37, "NnNwNwNwNn" },
				{ 43, "NwNnNwNwNn" },
				{ 45, "NwNnNnWnWn" },
				{ 46, "WwNnNnWnNn" },
				{ 47, "NwNwNnNwNn" },
				{ 48, "NnNwWnWnNn" },
				{ 49, "WnNwNnNnWn" },
				{ 50, "NnWwNnNnWn" },
				{ 51, "WnWwNnNnNn" },
				{ 52, "NnNwWnNnWn" },
				{ 53, "WnNwWnNnNn" },
				{ 54, "NnWwWnNnNn" },
				{ 55, "NnNwNnWnWn" },
				{ 56, "WnNwNnWnNn" },
				{ 57, "NnWwNnWnNn" },
				{ 65, "WnNnNwNnWn" },
				{ 66, "NnWnNwNnWn" },
				{ 67, "WnWnNwNnNn" },
				{ 68, "NnNnWwNnWn" },
				{ 69, "WnNnWwNnNn" },
				{ 70, "NnWnWwNnNn" },
				{ 71, "NnNnNwWnWn" },
				{ 72, "WnNnNwWnNn" },
				{ 73, "NnWnNwWnNn" },
				{ 74, "NnNnWwWnNn" },
				{ 75, "WnNnNnNwWn" },
				{ 76, "NnWnNnNwWn" },
				{ 77, "WnWnNnNwNn" },
				{ 78, "NnNnWnNwWn" },
				{ 79, "WnNnWnNwNn" },
				{ 80, "NnWnWnNwNn" },
				{ 81, "NnNnNnWwWn" },
				{ 82, "WnNnNnWwNn" },
				{ 83, "NnWnNnWwNn" },
				{ 84, "NnNnWnWwNn" },
				{ 85, "WwNnNnNnWn" },
				{ 86, "NwWnNnNnWn" },
				{ 87, "WwWnNnNnNn" },
				{ 88, "NwNnWnNnWn" },
				{ 89, "WwNnWnNnNn" },
				{ 90, "NwWnWnNnNn" }
			};
		}
	}
	/// <summary>
	/// Read with NarrowBarLengths, the wide-to-narrow ratio is 3:1 for Mode1–3 and 2:1 for Mode7–9.
	/// Mode4–6 give 5:2, 8:3 and 10:4. Mode10–15 use 1 for both, and each ExtMode repeats the value
	/// of the matching Mode.
	/// </summary>
	private static System.Collections.Generic.Dictionary<MivaDex.StarIOExtension.BarcodeWidth, int> WideBarLengths
	{
		get
		{
			return new System.Collections.Generic.Dictionary<MivaDex.StarIOExtension.BarcodeWidth, int>()
			{
				{ MivaDex.StarIOExtension.BarcodeWidth.Mode1, 6 },
				{ MivaDex.StarIOExtension.BarcodeWidth.Mode2, 9 },
				{ MivaDex.StarIOExtension.BarcodeWidth.Mode3, 12 },
				{ MivaDex.StarIOExtension.BarcodeWidth.Mode4, 5 },
				{ MivaDex.StarIOExtension.BarcodeWidth.Mode5, 8 },
				{ MivaDex.StarIOExtension.BarcodeWidth.Mode6, 10 },
				{ MivaDex.StarIOExtension.BarcodeWidth.Mode7, 4 },
				{ MivaDex.StarIOExtension.BarcodeWidth.Mode8, 6 },
				{ MivaDex.StarIOExtension.BarcodeWidth.Mode9, 8 },
				{ MivaDex.StarIOExtension.BarcodeWidth.Mode10, 1 },
				{ MivaDex.StarIOExtension.BarcodeWidth.Mode11, 1 },
				{ MivaDex.StarIOExtension.BarcodeWidth.Mode12, 1 },
				{ MivaDex.StarIOExtension.BarcodeWidth.Mode13, 1 },
				{ MivaDex.StarIOExtension.BarcodeWidth.Mode14, 1 },
				{ MivaDex.StarIOExtension.BarcodeWidth.Mode15, 1 },
				{ MivaDex.StarIOExtension.BarcodeWidth.ExtMode1, 6 },
				{ MivaDex.StarIOExtension.BarcodeWidth.ExtMode2, 9 },
				{ MivaDex.StarIOExtension.BarcodeWidth.ExtMode3, 12 },
				{ MivaDex.StarIOExtension.BarcodeWidth.ExtMode4, 5 },
				{ MivaDex.StarIOExtension.BarcodeWidth.ExtMode5, 8 },
				{ MivaDex.StarIOExtension.BarcodeWidth.ExtMode6, 10 },
				{ MivaDex.StarIOExtension.BarcodeWidth.ExtMode7, 4 },
				{ MivaDex.StarIOExtension.BarcodeWidth.ExtMode8, 6 },
				{ MivaDex.StarIOExtension.BarcodeWidth.ExtMode9, 8 }
			};
		}
	}
	/// <summary>
	/// Narrow lengths cycle through 2, 3 and 4 across Mode1–9 and ExtMode1–9, and are 1 for
	/// Mode10–15.
	/// </summary>
	private static System.Collections.Generic.Dictionary<MivaDex.StarIOExtension.BarcodeWidth, int> NarrowBarLengths
	{
		get
		{
			return new System.Collections.Generic.Dictionary<MivaDex.StarIOExtension.BarcodeWidth, int>()
			{
				{ MivaDex.StarIOExtension.BarcodeWidth.Mode1, 2 },
				{ MivaDex.StarIOExtension.BarcodeWidth.Mode2, 3 },
				{ MivaDex.StarIOExtension.BarcodeWidth.Mode3, 4 },
				{ MivaDex.StarIOExtension.BarcodeWidth.Mode4, 2 },
				{ MivaDex.StarIOExtension.BarcodeWidth.Mode5, 3 },
				{ MivaDex.StarIOExtension.BarcodeWidth.Mode6, 4 },
				{ MivaDex.StarIOExtension.BarcodeWidth.Mode7, 2 },
				{ MivaDex.StarIOExtension.BarcodeWidth.Mode8, 3 },
				{ MivaDex.StarIOExtension.BarcodeWidth.Mode9, 4 },
				{ MivaDex.StarIOExtension.BarcodeWidth.Mode10, 1 },
				{ MivaDex.StarIOExtension.BarcodeWidth.Mode11, 1 },
				{ MivaDex.StarIOExtension.BarcodeWidth.Mode12, 1 },
				{ MivaDex.StarIOExtension.BarcodeWidth.Mode13, 1 },
				{ MivaDex.StarIOExtension.BarcodeWidth.Mode14, 1 },
				{ MivaDex.StarIOExtension.BarcodeWidth.Mode15, 1 },
				{ MivaDex.StarIOExtension.BarcodeWidth.ExtMode1, 2 },
				{ MivaDex.StarIOExtension.BarcodeWidth.ExtMode2, 3 },
				{ MivaDex.StarIOExtension.BarcodeWidth.ExtMode3, 4 },
				{ MivaDex.StarIOExtension.BarcodeWidth.ExtMode4, 2 },
				{ MivaDex.StarIOExtension.BarcodeWidth.ExtMode5, 3 },
				{ MivaDex.StarIOExtension.BarcodeWidth.ExtMode6, 4 },
				{ MivaDex.StarIOExtension.BarcodeWidth.ExtMode7, 2 },
				{ MivaDex.StarIOExtension.BarcodeWidth.ExtMode8, 3 },
				{ MivaDex.StarIOExtension.BarcodeWidth.ExtMode9, 4 }
			};
		}
	}
	public Code39Writer(int value) : base(value)
	{
	}
	internal override void WriteBarcode(byte[] data, MivaDex.StarIOExtension.BarcodeWidth width)
	{
		this.c(data, width, false);
	}
	/// <summary>
	/// The result has 10 symbols per byte plus 10 at each end, so three bytes give 50 symbols and
	/// an empty input gives 20. A single unknown byte discards everything built so far and returns
	/// null.
	/// </summary>
	protected override string BuildPatternString(byte[] data)
	{
		System.Text.StringBuilder builder = new System.Text.StringBuilder();
		builder.Append("NwNnWnWnNn");
		foreach (byte character in data)
		{
			if (!CharacterPatterns.ContainsKey(character))
			{
				return null;
			}
			string pattern = CharacterPatterns[character];
			builder.Append(pattern);
		}
		builder.Append("NwNnWnWnNn");
		return builder.ToString();
	}
	protected override int GetWideBarLength(MivaDex.StarIOExtension.BarcodeWidth width)
	{
		return this.d(width, WideBarLengths);
	}
	protected override int GetNarrowBarLength(MivaDex.StarIOExtension.BarcodeWidth width)
	{
		return this.d(width, NarrowBarLengths);
	}
	protected override int[] ToBarcodeValues(byte[] data)
	{
		return BarcodeImage.p(data, data.Length);
	}
	/// <summary>
	/// Expansions are joined in input order, so the output is one byte longer than the input for
	/// each byte that is 37, 127 or in 0–31. An empty input gives an empty array.
	/// </summary>
	internal static byte[] EncodeFullAscii(byte[] data)
	{
		System.Collections.Generic.List<byte> result = new System.Collections.Generic.List<byte>();
		foreach (byte character in data)
		{
			byte[] encoded = EncodeFullAsciiCharacter(character);
			result.AddRange(encoded);
		}
		return result.ToArray();
	}
	/// <summary>
	/// Returns one or two bytes. For example, 10 becomes {37, 74} through character + 64, which
	/// stays within 64–95 for inputs 0–31. 37 becomes {37, 48} and 127 becomes {37, 53}. Any other
	/// byte, including 128–255, is copied unchanged. Without the first branch, 37 would fall to the
	/// else case and be copied bare.
	/// </summary>
	private static byte[] EncodeFullAsciiCharacter(byte character)
	{
		System.Collections.Generic.List<byte> result = new System.Collections.Generic.List<byte>();
		if (character == 37)
		{
			result.Add(37);
			result.Add(48);
		}
		else if (character == 127)
		{
			result.Add(37);
			result.Add(53);
		}
		else if (0 <= character && character <= 31)
		{
			result.Add(37);
			result.Add((byte)(character + 64));
		}
		else
		{
			result.Add(character);
		}
		return result.ToArray();
	}
}
