/*
 * Declares the option sets that callers pass to the command builder and barcode writers, such as
 * alignment, barcode symbology and width, page mode rotation and black mark handling. Members take
 * implicit values counting up from 0 in declared order, so reordering a list changes its members'
 * integer values.
 */
namespace MivaDex.StarIOExtension
{
	public enum AlignmentPosition
	{
		Left,
		Center,
		Right
	}

	public enum BarcodeSymbology
	{
		UPCE,
		UPCA,
		JAN8,
		JAN13,
		Code39,
		ITF,
		Code128,
		Code93,
		NW7
	}

	public enum BarcodeWidth
	{
		Mode1,
		Mode2,
		Mode3,
		Mode4,
		Mode5,
		Mode6,
		Mode7,
		Mode8,
		Mode9,
		Mode10,
		Mode11,
		Mode12,
		Mode13,
		Mode14,
		Mode15,
		ExtMode1,
		ExtMode2,
		ExtMode3,
		ExtMode4,
		ExtMode5,
		ExtMode6,
		ExtMode7,
		ExtMode8,
		ExtMode9
	}

	public enum BaseMagnificationType
	{
		Standard,
		X1_5
	}

	public enum BcrModel
	{
		None,
		POP1,
		DS9208
	}

	public enum BitmapConverterRotation
	{
		Normal,
		Right90,
		Left90,
		Rotate180
	}

	public enum BlackMarkType
	{
		Invalid,
		Valid,
		ValidWithDetection
	}

	public enum CharacterCode
	{
		None,
		Standard,
		Japanese,
		SimplifiedChinese,
		TraditionalChinese
	}

	public enum CjkUnifiedIdeographFont
	{
		Japanese,
		SimplifiedChinese,
		TraditionalChinese,
		Hangul
	}
}
