/*
 * Turns high-level print calls into printer command bytes by handing each one, together with the
 * inherited commandBuffer, to a static writer, so bytes accumulate in call order. Its only state
 * of its own is isPageMode: BeginPageMode sets it, and BeginDocument, AppendInitialization and
 * EndPageMode clear it. AppendBitmap reads it to choose how raster data is encoded. The
 * WithAbsolutePosition variants write the position command first and then the symbol.
 */
using MivaDex.StarIOExtension;
using System.Drawing;

internal class PrinterCommandBuilder : CommandBuilderBase
{
	/// <summary>
	/// True between BeginPageMode and the next EndPageMode, BeginDocument or AppendInitialization;
	/// EndDocument leaves it unchanged.
	/// </summary>
	private bool isPageMode;

	/// <summary>
	/// Writes a reset and clears page mode, so a builder reused for a new document starts with
	/// AppendBitmap on its normal raster path.
	/// </summary>
	public override void BeginDocument()
	{
		DocumentCommands.WriteReset(commandBuffer);
		isPageMode = false;
	}

	public override void EndDocument()
	{
		DocumentEndCommands.WriteNoOpStart(commandBuffer);
	}

	/// <summary>
	/// Clears page mode along with the initialization bytes, matching the reset in BeginDocument.
	/// </summary>
	public override void AppendInitialization(InitializationType type)
	{
		InitializationCommands.WriteInitializeBasic(commandBuffer, type);
		isPageMode = false;
	}

	/// <summary>
	/// Raw bytes pass through unchanged and never touch isPageMode, even if they contain commands
	/// that change the printer's mode.
	/// </summary>
	public override void Append(byte data)
	{
		ByteWriter.AppendByte(commandBuffer, data);
	}

	public override void Append(byte[] data)
	{
		ByteWriter.AppendBytes(commandBuffer, data);
	}

	public override void AppendFontStyle(FontStyleType type)
	{
		FontStyleCommands.WriteFontStyleSelect(commandBuffer, type);
	}

	public override void AppendCodePage(CodePageType type)
	{
		CodePageCommands.AppendCodePage(commandBuffer, type);
	}

	public override void AppendInternational(InternationalType type)
	{
		InternationalCommand.AppendInternationalType(commandBuffer, type);
	}

	public override void AppendLineFeed()
	{
		LineFeedCommands.WriteLineFeedSimple(commandBuffer);
	}

	/// <summary>
	/// Unlike the parameterless overload, which uses the simple line feed writer, this one passes
	/// the line count to a separate units writer.
	/// </summary>
	public override void AppendLineFeed(int line)
	{
		LineFeedCommands.WriteLineFeedUnits(commandBuffer, line);
	}

	public override void AppendUnitFeed(int unit)
	{
		UnitFeedCommands.AppendUnitFeed(commandBuffer, unit);
	}

	public override void AppendCharacterSpace(int space)
	{
		SpacingCommands.AppendCharacterSpacing(commandBuffer, space);
	}

	public override void AppendLineSpace(int space)
	{
		LineSpaceCommands.WriteLineSpaceStandard(commandBuffer, space);
	}

	public override void AppendEmphasis(bool enabled)
	{
		EmphasisCommands.WriteEmphasisLetter(commandBuffer, enabled);
	}

	public override void AppendInvert(bool enabled)
	{
		InvertCommands.WriteInvertFlag(commandBuffer, enabled);
	}

	public override void AppendMultiple(int width, int height)
	{
		MultipleCommands.WriteMultipleSimple(commandBuffer, width, height);
	}

	public override void AppendUnderLine(bool enabled)
	{
		UnderLineCommands.AppendUnderLine(commandBuffer, enabled);
	}

	public override void AppendLogo(LogoSize size, int number)
	{
		LogoCommands.WriteLogoDefine(commandBuffer, size, number);
	}

	public override void AppendAbsolutePosition(int position)
	{
		PositionCommands.AppendPrintWidth(commandBuffer, position);
	}

	public override void AppendAlignment(AlignmentPosition position)
	{
		AlignmentCommands.AppendAlignment(commandBuffer, position);
	}

	public override void AppendHorizontalTabPosition(int[] positions)
	{
		HorizontalTabCommand.AppendHorizontalTabs(commandBuffer, positions);
	}

	public override void AppendCutPaper(CutPaperAction action, bool feed)
	{
		CutPaperCommands.WriteCutPaperEscD(commandBuffer, action, feed);
	}

	public override void AppendPeripheral(PeripheralChannel channel, int time)
	{
		PeripheralCommands.AppendPeripheralPulse(commandBuffer, channel, time);
	}

	public override void AppendSound(SoundChannel channel, int repeat, int driveTime, int delayTime)
	{
		SoundCommands.AppendSoundPattern(commandBuffer, channel, repeat, driveTime, delayTime);
	}

	public override void AppendBarcode(byte[] data, BarcodeSymbology symbology, BarcodeWidth width, int height, bool hri)
	{
		BarcodeCommandWriter.AppendStarBarcode(commandBuffer, data, symbology, width, height, hri);
	}

	/// <summary>
	/// Appends the position first and then the barcode, so this is the same as calling
	/// AppendAbsolutePosition and then AppendBarcode yourself in that order.
	/// </summary>
	public override void AppendBarcodeWithAbsolutePosition(byte[] data, BarcodeSymbology symbology, BarcodeWidth width, int height, bool hri, int position)
	{
		AppendAbsolutePosition(position);
		AppendBarcode(data, symbology, width, height, hri);
	}

	public override void AppendPdf417(byte[] data, int line, int column, Pdf417Level level, int module, int aspect)
	{
		Pdf417Commands.AppendPdf417Data(commandBuffer, data, line, column, level, module, aspect);
	}

	/// <summary>
	/// Follows the same two-step pattern as the barcode variant, passing the PDF417 arguments
	/// through unchanged.
	/// </summary>
	public override void AppendPdf417WithAbsolutePosition(byte[] data, int line, int column, Pdf417Level level, int module, int aspect, int position)
	{
		AppendAbsolutePosition(position);
		AppendPdf417(data, line, column, level, module, aspect);
	}

	public override void AppendQrCode(byte[] data, QrCodeModel model, QrCodeLevel level, int cell)
	{
		QrCodeCommands.AppendQrCodeData(commandBuffer, data, model, level, cell);
	}

	/// <summary>
	/// Follows the same two-step pattern for QR codes; model, level and cell are passed to the
	/// writer as given.
	/// </summary>
	public override void AppendQrCodeWithAbsolutePosition(byte[] data, QrCodeModel model, QrCodeLevel level, int cell, int position)
	{
		AppendAbsolutePosition(position);
		AppendQrCode(data, model, level, cell);
	}

	/// <summary>
	/// Outside page mode the bitmap goes to WriteRaster; between BeginPageMode and EndPageMode it
	/// goes to WriteRowBlocks. The same bitmap and arguments therefore produce different bytes
	/// depending on earlier calls.
	/// </summary>
	internal override void AppendBitmap(DitheredBitmap bitmap, int width, bool bothScale, bool rotate)
	{
		if (!isPageMode)
		{
			RasterEncoder.WriteRaster(commandBuffer, bitmap, width, bothScale, rotate);
		}
		else
		{
			RasterEncoder.WriteRowBlocks(commandBuffer, bitmap, width, bothScale, rotate);
		}
	}

	public override void AppendBlackMark(BlackMarkType type)
	{
		BlackMarkCommands.AppendBlackMarkSetting(commandBuffer, type);
	}

	/// <summary>
	/// The region and rotation are written before isPageMode is set. Bitmaps appended after this
	/// call take the page mode path until EndPageMode.
	/// </summary>
	public override void BeginPageMode(Rectangle printRegion, BitmapConverterRotation rotation)
	{
		RasterImageCommands.AppendRasterBitmap(commandBuffer, printRegion, rotation);
		isPageMode = true;
	}

	/// <summary>
	/// Calling this without a preceding BeginPageMode still writes its bytes and leaves isPageMode
	/// false.
	/// </summary>
	public override void EndPageMode()
	{
		PrintModeCommands.AppendPrintModeSeven(commandBuffer);
		isPageMode = false;
	}

	public override void AppendPageModeVerticalAbsolutePosition(int position)
	{
		UnitCommands.AppendSetHeight(commandBuffer, position);
	}

	public override void AppendPageModeRotation(BitmapConverterRotation rotation)
	{
		RotationCommands.AppendRotationPrint(commandBuffer, rotation);
	}

	public override void AppendTopMargin(int margin)
	{
		TopMarginCommands.AppendTopMargin(commandBuffer, margin);
	}

	public override void AppendPrintableArea(PrintableAreaType type)
	{
		PrintableAreaCommand.AppendPrintableArea(commandBuffer, type);
	}

	/// <summary>
	/// Takes fonts as params, so callers may list several fonts or none; the array is passed to the
	/// writer as it is.
	/// </summary>
	public override void AppendCjkUnifiedIdeographFont(params CjkUnifiedIdeographFont[] fonts)
	{
		CjkFontCommand.AppendCjkFont(commandBuffer, fonts);
	}

	public override void AppendHoldPrint(HoldPrintType type)
	{
		HoldPrintCommand.AppendHoldPrint(commandBuffer, type);
	}

	public override void AppendPaperPresentStatus(PaperPresentStatusType type)
	{
		PaperPresentStatusCommand.AppendPaperPresentStatus(commandBuffer, type);
	}

	public override void AppendLabel(LabelType type)
	{
		LabelCommand.AppendLabelType(commandBuffer, type);
	}

	public override void AppendTextBaseMagnification(BaseMagnificationType type)
	{
		MagnificationCommand.AppendBaseMagnification(commandBuffer, type);
	}
}
