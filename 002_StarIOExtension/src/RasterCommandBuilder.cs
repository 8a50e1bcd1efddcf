/*
 * A command builder that turns each CommandBuilderBase request into bytes in the inherited
 * commandBuffer by calling one chosen variant of the static writers. This class fixes which byte
 * dialect is used, while the writers hold the encoding. Its only own state is isInPageMode:
 * BeginPageMode sets it; BeginDocument, AppendInitialization and EndPageMode clear it; and only
 * bitmap appends read it. Page-mode positioning and rotation calls do not check the flag, so their
 * order relative to BeginPageMode is left to the caller.
 */
using System.Drawing;
using MivaDex.StarIOExtension;

internal class RasterCommandBuilder : CommandBuilderBase
{
	/// <summary>
	/// This flag is true from BeginPageMode until the next EndPageMode, BeginDocument or
	/// AppendInitialization, and it is passed to the raster encoder with every bitmap.
	/// </summary>
	bool isInPageMode = false;

	public override void BeginDocument()
	{
		// The document start is only ESC '@', and the flag is reset afterwards so a reused builder
		// starts outside page mode.
		DocumentCommands.WriteDocumentStart(this.commandBuffer);

		isInPageMode = false;
	}

	public override void EndDocument()
	{
		// WriteNoOpEnd writes no bytes, so ending a document adds nothing to the buffer.
		DocumentEndCommands.WriteNoOpEnd(this.commandBuffer);
	}

	public override void AppendInitialization(InitializationType param)
	{
		// Minimal initialization writes only ESC '@', and like BeginDocument it turns page mode
		// off.
		InitializationCommands.WriteInitializeMinimal(this.commandBuffer, param);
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
		// WriteFontStyleEmpty writes nothing, so font style requests leave the buffer unchanged in
		// this builder.
		FontStyleCommands.WriteFontStyleEmpty(this.commandBuffer, param);
	}

	public override void AppendCodePage(CodePageType param)
	{
		CodePageCommands.AppendCodePageTable(this.commandBuffer, param);
	}

	public override void AppendInternational(InternationalType param)
	{
		InternationalCommand.AppendInternationalTypeLegacy(this.commandBuffer, param);
	}

	public override void AppendLineFeed()
	{
		LineFeedCommands.WriteLineFeedCarriage(this.commandBuffer);
	}

	public override void AppendLineFeed(int param)
	{
		// The value is clamped to 0-255 and emitted as ESC 'd' n, even when it is 0.
		LineFeedCommands.WriteLineFeedDots(this.commandBuffer, param);
	}

	public override void AppendUnitFeed(int param)
	{
		UnitFeedCommands.AppendUnitFeedRaster(this.commandBuffer, param);
	}

	public override void AppendCharacterSpace(int param)
	{
		SpacingCommands.AppendCharacterSpacingFs(this.commandBuffer, param);
	}

	public override void AppendLineSpace(int param)
	{
		// Line spacing is clamped to 0-127 and sent as ESC '3' n.
		LineSpaceCommands.WriteLineSpaceFine(this.commandBuffer, param);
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
		// Width and height share one packed byte; see WriteMultipleMatrix for the 1-8 clamp and
		// the nibble layout.
		MultipleCommands.WriteMultipleMatrix(this.commandBuffer, widthExpansion, heightExpansion);
	}

	public override void AppendUnderLine(bool param)
	{
		UnderLineCommands.AppendUnderLineRaster(this.commandBuffer, param);
	}

	public override void AppendLogo(LogoSize size, int code)
	{
		// This emits ESC 'f' with the clamped code made zero-based, followed by a line feed; code
		// 10 sends 9.
		LogoCommands.WriteLogoRepeat(this.commandBuffer, size, code);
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
		HorizontalTabCommand.AppendHorizontalTabsSpare(this.commandBuffer, positions);
	}

	public override void AppendCutPaper(CutPaperAction param, bool isAutoCut)
	{
		// This uses the ESC 'z' / ESC 'y' form, in which the feed actions are expressed as three
		// extra line feeds rather than as a parameter byte.
		CutPaperCommands.WriteCutPaperEscZ(this.commandBuffer, param, isAutoCut);
	}

	public override void AppendPeripheral(PeripheralChannel channel, int time)
	{
		PeripheralCommands.ClearPeripheralPulse(this.commandBuffer, channel, time);
	}

	public override void AppendSound(SoundChannel channel, int count, int on, int off)
	{
		SoundCommands.ClearSoundPatternLegacy(this.commandBuffer, channel, count, on, off);
	}

	public override void AppendBarcode(byte[] data, BarcodeSymbology symbology, BarcodeWidth width, int height, bool hri)
	{
		BarcodeCommandWriter.AppendEscPosMobileBarcode(this.commandBuffer, data, symbology, width, height, hri);
	}

	public override void AppendBarcodeWithAbsolutePosition(byte[] data, BarcodeSymbology symbology, BarcodeWidth width, int height, bool hri, int position)
	{
		// The position is written first so that the barcode bytes follow it in the buffer. Both
		// calls are virtual, so any override of either method in a subclass is the one used here.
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
		Pdf417Commands.AppendPdf417Legacy(this.commandBuffer, data, columnCount, rowCount, level, moduleWidth, aspectRatio);
	}

	public override void AppendPdf417WithAbsolutePosition(byte[] data,
		int columnCount,
		int rowCount,
		Pdf417Level level,
		int moduleWidth,
		int aspectRatio,
		int position)
	{
		// The order is the same as in the barcode variant: absolute position first, then the
		// PDF417 bytes.
		this.AppendAbsolutePosition(position);
		this.AppendPdf417(data, columnCount, rowCount, level, moduleWidth, aspectRatio);
	}

	public override void AppendQrCode(byte[] data, QrCodeModel model, QrCodeLevel level, int cell)
	{
		QrCodeCommands.AppendQrCodeLegacy(this.commandBuffer, data, model, level, cell);
	}

	public override void AppendQrCodeWithAbsolutePosition(byte[] data, QrCodeModel model, QrCodeLevel level, int cell, int position)
	{
		// The position bytes go before the QR code bytes, as in the other positioned appends.
		this.AppendAbsolutePosition(position);
		this.AppendQrCode(data, model, level, cell);
	}

	internal override void AppendBitmap(DitheredBitmap param, int pos, bool mode, bool isMScoreUsePageMode)
	{
		// Unlike the receipt builder, this passes the page-mode flag into a single encoder call
		// instead of choosing between two encoders.
		RasterEncoder.WriteRasterWithHeader(this.commandBuffer, param, pos, mode, isMScoreUsePageMode, isInPageMode);
	}

	public override void AppendBlackMark(BlackMarkType param)
	{
		BlackMarkCommands.AppendBlackMarkPlaceholderAlt(this.commandBuffer, param);
	}


	public override void BeginPageMode(Rectangle pageArea, BitmapConverterRotation directon)
	{
		// The page area bytes are written before the flag is set, and any bitmap appended
		// afterwards is encoded with isInPageMode true.
		RasterImageCommands.AppendPageArea(this.commandBuffer, pageArea, directon);

		isInPageMode = true;
	}

	public override void EndPageMode()
	{
		// Leaving page mode writes the line feed from PrintModeCommands and then clears the flag
		// for later bitmaps.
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
		PrintableAreaCommand.AppendPrintableAreaReserved(this.commandBuffer, param);
	}

	public override void AppendCjkUnifiedIdeographFont(params CjkUnifiedIdeographFont[] param)
	{
		CjkFontCommand.AppendCjkFontSelect(this.commandBuffer, param);
	}

	public override void AppendHoldPrint(HoldPrintType param)
	{
		HoldPrintCommand.AppendHoldPrintSpare2(this.commandBuffer, param);
	}


	public override void AppendPaperPresentStatus(PaperPresentStatusType param)
	{
		PaperPresentStatusCommand.AppendPaperPresentStatusSpare2(this.commandBuffer, param);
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
