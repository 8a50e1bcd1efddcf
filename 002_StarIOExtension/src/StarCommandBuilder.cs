/*
 * Turns high-level printing calls into Star command bytes by passing each one to a static writer
 * that appends to the inherited commandBuffer. The only state kept here is isPageMode.
 * BeginPageMode sets it, and BeginDocument, AppendInitialization and EndPageMode clear it.
 * AppendBitmap reads the flag to choose between compressed raster output and row-block output. The
 * WithAbsolutePosition variants write a position command before the symbol into the same buffer,
 * so the order of the bytes follows the order of the calls.
 */
using MivaDex.StarIOExtension;
using System.Drawing;
internal class StarCommandBuilder : CommandBuilderBase {
    /// <summary>
    /// True from BeginPageMode until EndPageMode, BeginDocument or AppendInitialization. Its only
    /// reader is AppendBitmap.
    /// </summary>
    private bool isPageMode;

    /// <summary>
    /// Clearing the flag after the reset means a bitmap appended next uses the compressed raster
    /// path.
    /// </summary>
    public override void BeginDocument() {
        DocumentCommands.WriteReset(this.commandBuffer);
        this.isPageMode = false;
    }

    public override void EndDocument() {
        // Ends the document by appending this writer's bytes. It does not change isPageMode.
        DocumentEndCommands.WriteNoOpStart(this.commandBuffer);
    }

    public override void AppendInitialization(InitializationType type) {
        // The flag is cleared after the initialization bytes, so AppendBitmap's choice follows the
        // most recent initialization.
        InitializationCommands.WriteInitializeBasic(this.commandBuffer, type);
        this.isPageMode = false;
    }

    public override void Append(byte data) {
        // Raw bytes pass straight into the buffer. They do not update isPageMode, even if they
        // hold page-mode commands.
        ByteWriter.AppendByte(this.commandBuffer, data);
    }

    public override void Append(byte[] data) {
        ByteWriter.AppendBytes(this.commandBuffer, data);
    }

    public override void AppendFontStyle(FontStyleType type) {
        FontStyleCommands.WriteFontStyleSelect(this.commandBuffer, type);
    }

    public override void AppendCodePage(CodePageType type) {
        CodePageCommands.AppendCodePage(this.commandBuffer, type);
    }

    public override void AppendInternational(InternationalType type) {
        InternationalCommand.AppendInternationalType(this.commandBuffer, type);
    }

    public override void AppendLineFeed() {
        LineFeedCommands.WriteLineFeedSimple(this.commandBuffer);
    }

    public override void AppendLineFeed(int line) {
        LineFeedCommands.WriteLineFeedUnits(this.commandBuffer, line);
    }

    public override void AppendUnitFeed(int height) {
        UnitFeedCommands.AppendUnitFeed(this.commandBuffer, height);
    }

    public override void AppendCharacterSpace(int space) {
        SpacingCommands.AppendCharacterSpacing(this.commandBuffer, space);
    }

    public override void AppendLineSpace(int lineSpace) {
        LineSpaceCommands.WriteLineSpaceStandard(this.commandBuffer, lineSpace);
    }

    public override void AppendEmphasis(bool emphasis) {
        EmphasisCommands.WriteEmphasisLetter(this.commandBuffer, emphasis);
    }

    public override void AppendInvert(bool invert) {
        InvertCommands.WriteInvertFlag(this.commandBuffer, invert);
    }

    public override void AppendMultiple(int width, int height) {
        MultipleCommands.WriteMultipleSimple(this.commandBuffer, width, height);
    }

    public override void AppendUnderLine(bool underLine) {
        UnderLineCommands.AppendUnderLine(this.commandBuffer, underLine);
    }

    public override void AppendLogo(LogoSize size, int number) {
        LogoCommands.WriteLogoDefine(this.commandBuffer, size, number);
    }

    public override void AppendAbsolutePosition(int position) {
        // The three WithAbsolutePosition methods call this method, so any override of it also
        // changes how they place their symbols.
        PositionCommands.AppendPrintWidth(this.commandBuffer, position);
    }

    public override void AppendAlignment(AlignmentPosition position) {
        AlignmentCommands.AppendAlignment(this.commandBuffer, position);
    }

    public override void AppendHorizontalTabPosition(int[] positions) {
        HorizontalTabCommand.AppendHorizontalTabs(this.commandBuffer, positions);
    }

    public override void AppendCutPaper(CutPaperAction action, bool feed) {
        CutPaperCommands.WriteCutPaperEscD(this.commandBuffer, action, feed);
    }

    public override void AppendPeripheral(PeripheralChannel channel, int time) {
        PeripheralCommands.AppendPeripheralPulse(this.commandBuffer, channel, time);
    }

    public override void AppendSound(SoundChannel channel, int repeat, int driveTime, int delayTime) {
        SoundCommands.AppendSoundPattern(this.commandBuffer, channel, repeat, driveTime, delayTime);
    }

    public override void AppendBarcode(byte[] data, BarcodeSymbology symbology, BarcodeWidth width, int height, bool hri) {
        BarcodeCommandWriter.AppendStarBarcode(this.commandBuffer, data, symbology, width, height, hri);
    }

    public override void AppendBarcodeWithAbsolutePosition(byte[] data, BarcodeSymbology symbology, BarcodeWidth width, int height, bool hri, int position) {
        // The position bytes go into the buffer before the barcode bytes. Swapping these calls
        // would put the position command after the symbol.
        this.AppendAbsolutePosition(position);
        this.AppendBarcode(data, symbology, width, height, hri);
    }

    public override void AppendPdf417(byte[] data, int line, int column, Pdf417Level level, int module, int aspect) {
        Pdf417Commands.AppendPdf417Data(this.commandBuffer, data, line, column, level, module, aspect);
    }

    public override void AppendPdf417WithAbsolutePosition(byte[] data, int line, int column, Pdf417Level level, int module, int aspect, int position) {
        // Same order as the barcode variant: the position is written first, then the PDF417 data.
        this.AppendAbsolutePosition(position);
        this.AppendPdf417(data, line, column, level, module, aspect);
    }

    public override void AppendQrCode(byte[] data, QrCodeModel model, QrCodeLevel level, int cell) {
        QrCodeCommands.AppendQrCodeData(this.commandBuffer, data, model, level, cell);
    }

    public override void AppendQrCodeWithAbsolutePosition(byte[] data, QrCodeModel model, QrCodeLevel level, int cell, int position) {
        // Same order again: the position first, then the QR code.
        this.AppendAbsolutePosition(position);
        this.AppendQrCode(data, model, level, cell);
    }

    internal override void AppendBitmap(DitheredBitmap bitmap, int width, bool bothScale, bool rotate) {
        // Outside page mode the bitmap is written as compressed raster data. Inside page mode it
        // is written as row blocks. Both encoders get the same width, bothScale and rotate
        // arguments.
        if (!this.isPageMode) {
            RasterEncoder.WriteRasterCompressed(this.commandBuffer, bitmap, width, bothScale, rotate);
            return;
        }
        RasterEncoder.WriteRowBlocks(this.commandBuffer, bitmap, width, bothScale, rotate);
    }

    public override void AppendBlackMark(BlackMarkType type) {
        BlackMarkCommands.AppendBlackMarkSetting(this.commandBuffer, type);
    }

    public override void BeginPageMode(Rectangle rectangle, BitmapConverterRotation rotation) {
        // The page-area setup is written from the rectangle and rotation before the flag is set.
        // From then on, bitmaps use row blocks until the flag is cleared.
        RasterImageCommands.AppendRasterBitmap(this.commandBuffer, rectangle, rotation);
        this.isPageMode = true;
    }

    public override void EndPageMode() {
        // Clearing the flag sends later bitmaps back to the compressed raster encoder.
        PrintModeCommands.AppendPrintModeSeven(this.commandBuffer);
        this.isPageMode = false;
    }

    public override void AppendPageModeVerticalAbsolutePosition(int position) {
        // The flag is not checked here, so this command is appended whether or not page mode is
        // active.
        UnitCommands.AppendSetHeight(this.commandBuffer, position);
    }

    public override void AppendPageModeRotation(BitmapConverterRotation rotation) {
        // This also ignores isPageMode and writes the rotation command as given.
        RotationCommands.AppendRotationPrint(this.commandBuffer, rotation);
    }

    public override void AppendTopMargin(int topMargin) {
        TopMarginCommands.AppendTopMargin(this.commandBuffer, topMargin);
    }

    public override void AppendPrintableArea(PrintableAreaType type) {
        PrintableAreaCommand.AppendPrintableArea(this.commandBuffer, type);
    }

    public override void AppendCjkUnifiedIdeographFont(params CjkUnifiedIdeographFont[] fonts) {
        // Because of params, the fonts can be passed as separate arguments or as an array. They go
        // to the writer unchanged.
        CjkFontCommand.AppendCjkFont(this.commandBuffer, fonts);
    }

    public override void AppendHoldPrint(HoldPrintType type) {
        HoldPrintCommand.AppendHoldPrint(this.commandBuffer, type);
    }

    public override void AppendPaperPresentStatus(PaperPresentStatusType type) {
        PaperPresentStatusCommand.AppendPaperPresentStatus(this.commandBuffer, type);
    }

    public override void AppendLabel(LabelType type) {
        LabelCommand.AppendLabelType(this.commandBuffer, type);
    }

    public override void AppendTextBaseMagnification(BaseMagnificationType type) {
        // Passes the magnification type to the writer without checking it here.
        MagnificationCommand.AppendBaseMagnificationReserved(this.commandBuffer, type);
    }

}
