/*
 * A command builder for a second printer dialect that sends each CommandBuilderBase request to a
 * writer variant. The variants differ from the raster builder for document start, initialization,
 * font style, line spacing, logo, cut and bitmap encoding, among others. Output accumulates in the
 * inherited commandBuffer in call order. The isInPageMode flag is set by BeginPageMode and cleared
 * by BeginDocument, AppendInitialization and EndPageMode, and it decides which of two raster
 * encoders handles a bitmap.
 */
using System.Drawing;
using MivaDex.StarIOExtension;

internal class ReceiptCommandBuilder : CommandBuilderBase
{
	/// <summary>
	/// Only AppendBitmap reads this flag, and it is false outside a BeginPageMode/EndPageMode pair.
	/// </summary>
	bool isInPageMode = false;

	public override void BeginDocument()
	{
		// This writes ESC '@', then GS 'P' 180 180, then FS 'C' '1', and clears page mode so a
		// reused builder starts outside it.
		DocumentCommands.WriteResetAndConfigure(this.commandBuffer);

		isInPageMode = false;
	}

	public override void EndDocument()
	{
		DocumentEndCommands.WriteNoOpEnd(this.commandBuffer);
	}

	public override void AppendInitialization(InitializationType param)
	{
		// Extended initialization writes ESC '@' FS 'C' '1' and leaves out the GS 'P' sequence
		// that BeginDocument sends.
		InitializationCommands.WriteInitializeExtended(this.commandBuffer, param);

		isInPageMode = false;
	}

	public override void Append(byte param)
	{
		ByteWriter.AppendByte(this.commandBuffer, param);
	}

	public override void Append(byte[] param)
	{
		ByteWriter.AppendBytes(this.commandBuffer, param);
	}

	public override void AppendFontStyle(FontStyleType param)
	{
		// Font A sends ESC 'M' 0 and font B sends ESC 'M' 1; any other FontStyleType value throws
		// KeyNotFoundException.
		FontStyleCommands.WriteFontStyleMode(this.commandBuffer, param);
	}

	public override void AppendCodePage(CodePageType param)
	{
		CodePageCommands.AppendCodePageSelect(this.commandBuffer, param);
	}

	public override void AppendInternational(InternationalType param)
	{
		InternationalCommand.AppendInternationalTypeCompact(this.commandBuffer, param);
	}

	public override void AppendLineFeed()
	{
		LineFeedCommands.WriteLineFeedCarriage(this.commandBuffer);
	}

	public override void AppendLineFeed(int param)
	{
		// The value is clamped to 0-255 and emitted as ESC 'd' n.
		LineFeedCommands.WriteLineFeedDots(this.commandBuffer, param);
	}

	public override void AppendUnitFeed(int param)
	{
		UnitFeedCommands.AppendUnitFeedStandard(this.commandBuffer, param);
	}

	public override void AppendCharacterSpace(int param)
	{
		SpacingCommands.AppendCharacterSpacingFs(this.commandBuffer, param);
	}

	public override void AppendLineSpace(int param)
	{
		// Line spacing is clamped to 0-127 and sent as ESC '3' n, so -4 gives ESC '3' 0.
		LineSpaceCommands.WriteLineSpaceDots(this.commandBuffer, param);
	}

	public override void AppendEmphasis(bool param)
	{
		EmphasisCommands.WriteEmphasisToggle(this.commandBuffer, param);
	}

	public override void AppendInvert(bool param)
	{
		InvertCommands.WriteInvertBit(this.commandBuffer, param);
	}

	public override void AppendMultiple(int widthExpansion, int heightExpansion)
	{
		// See WriteMultipleMatrix: width 3 and height 1 pack to 0x20.
		MultipleCommands.WriteMultipleMatrix(this.commandBuffer, widthExpansion, heightExpansion);
	}

	public override void AppendUnderLine(bool param)
	{
		UnderLineCommands.AppendUnderLineStandard(this.commandBuffer, param);
	}

	public override void AppendLogo(LogoSize size, int code)
	{
		// This sends FS 'p' with the clamped code and the size as '0'-'3'. For example, code 5
		// with DoubleHeight gives FS 'p' 5 '2'.
		LogoCommands.WriteLogoSelect(this.commandBuffer, size, code);
	}

	public override void AppendAbsolutePosition(int dots)
	{
		PositionCommands.AppendHorizontalPosition(this.commandBuffer, dots);
	}

	public override void AppendAlignment(AlignmentPosition param)
	{
		AlignmentCommands.AppendAlignmentSimple(this.commandBuffer, param);
	}

	public override void AppendHorizontalTabPosition(int[] positions)
	{
		HorizontalTabCommand.AppendHorizontalTabsWide(this.commandBuffer, positions);
	}

	public override void AppendCutPaper(CutPaperAction param, bool isAutoCut)
	{
		// In the GS 'V' form, after an optional LF the action becomes '0', '1', 'A' or 'B'
		// followed by 0. TearOff and PartialCutWithFeed both send 'B'.
		CutPaperCommands.WriteCutPaperEscV(this.commandBuffer, param, isAutoCut);
	}

	public override void AppendPeripheral(PeripheralChannel channel, int time)
	{
		PeripheralCommands.AppendPeripheralPulseWidth(this.commandBuffer, channel, time);
	}

	public override void AppendSound(SoundChannel channel, int count, int on, int off)
	{
		SoundCommands.AppendSoundPatternLegacy(this.commandBuffer, channel, count, on, off);
	}

	public override void AppendBarcode(byte[] data, BarcodeSymbology symbology, BarcodeWidth width, int height, bool hri)
	{
		BarcodeCommandWriter.AppendEscPosBarcode(this.commandBuffer, data, symbology, width, height, hri);
	}

	public override void AppendBarcodeWithAbsolutePosition(byte[] data, BarcodeSymbology symbology, BarcodeWidth width, int height, bool hri, int position)
	{
		// The absolute position is written before the barcode so the barcode bytes follow it. The
		// calls are virtual, so overrides of either method apply here.
		this.AppendAbsolutePosition(position);
		this.AppendBarcode(data, symbology, width, height, hri);
	}

	public override void AppendPdf417(byte[] data,
		int columnCount,
		int rowCount,
		Pdf417Level level,
		int moduleWidth,
		int aspectRatio)
	{
		Pdf417Commands.AppendPdf417Command(this.commandBuffer, data, columnCount, rowCount, level, moduleWidth, aspectRatio);
	}

	public override void AppendPdf417WithAbsolutePosition(byte[] data,
		int columnCount,
		int rowCount,
		Pdf417Level level,
		int moduleWidth,
		int aspectRatio,
		int position)
	{
		// The position goes first, then the PDF417 bytes, in the same order as the barcode
		// variant.
		this.AppendAbsolutePosition(position);
		this.AppendPdf417(data, columnCount, rowCount, level, moduleWidth, aspectRatio);
	}

	public override void AppendQrCode(byte[] data, QrCodeModel model, QrCodeLevel level, int cell)
	{
		QrCodeCommands.AppendQrCodeCommand(this.commandBuffer, data, model, level, cell);
	}

	public override void AppendQrCodeWithAbsolutePosition(byte[] data, QrCodeModel model, QrCodeLevel level, int cell, int position)
	{
		// The position bytes precede the QR code bytes.
		this.AppendAbsolutePosition(position);
		this.AppendQrCode(data, model, level, cell);
	}

	internal override void AppendBitmap(DitheredBitmap param, int pos, bool mode, bool isMScoreUsePageMode)
	{
		// Outside page mode, bitmaps go to WriteRasterRle; inside page mode, WriteTripleRaster is
		// used instead. Both get the same arguments, so only the flag selects the encoding.
		if (!isInPageMode)
		{
			RasterEncoder.WriteRasterRle(this.commandBuffer, param, pos, mode, isMScoreUsePageMode);
		}
		else
		{
			RasterEncoder.WriteTripleRaster(this.commandBuffer, param, pos, mode, isMScoreUsePageMode);
		}
	}

	public override void AppendBlackMark(BlackMarkType param)
	{
		BlackMarkCommands.AppendBlackMarkModeCompact(this.commandBuffer, param);
	}


	public override void BeginPageMode(Rectangle pageArea, BitmapConverterRotation directon)
	{
		// The page area bytes are written first, and then the flag is set so later bitmaps take
		// the page-mode branch of AppendBitmap.
		RasterImageCommands.AppendPageArea(this.commandBuffer, pageArea, directon);

		isInPageMode = true;
	}

	public override void EndPageMode()
	{
		// This closes page mode with the line feed from PrintModeCommands and sends later bitmaps
		// back to the WriteRasterRle path.
		PrintModeCommands.AppendLineFeed(this.commandBuffer);

		isInPageMode = false;
	}

	public override void AppendPageModeVerticalAbsolutePosition(int param)
	{
		// This does not check isInPageMode, so the bytes are appended whether or not page mode is
		// open.
		UnitCommands.AppendSetWidth(this.commandBuffer, param);
	}

	public override void AppendPageModeRotation(BitmapConverterRotation param)
	{
		RotationCommands.AppendRotationSet(this.commandBuffer, param);
	}


	public override void AppendTopMargin(int margin)
	{
		TopMarginCommands.AppendTopMargin(this.commandBuffer, margin);
	}

	public override void AppendPrintableArea(PrintableAreaType param)
	{
		PrintableAreaCommand.AppendPrintableAreaAlternate(this.commandBuffer, param);
	}

	public override void AppendCjkUnifiedIdeographFont(params CjkUnifiedIdeographFont[] param)
	{
		CjkFontCommand.AppendCjkFontSelect(this.commandBuffer, param);
	}

	public override void AppendHoldPrint(HoldPrintType param)
	{
		HoldPrintCommand.AppendHoldPrintSpare(this.commandBuffer, param);
	}

	public override void AppendPaperPresentStatus(PaperPresentStatusType param)
	{
		PaperPresentStatusCommand.AppendPaperPresentStatusSpare(this.commandBuffer, param);
	}

	public override void AppendLabel(LabelType param)
	{
		LabelCommand.AppendLabelSpare3(this.commandBuffer, param);
	}

	public override void AppendTextBaseMagnification(BaseMagnificationType param)
	{
		MagnificationCommand.AppendBaseMagnificationReserved(this.commandBuffer, param);
	}
}
