/*
 * Base for printer command builders, where a subclass supplies every abstract emitter and all
 * output goes into the protected commandBuffer. The concrete methods here write bytes themselves
 * only through AppendRaw. Otherwise they combine the abstract emitters into bracketed sequences
 * (set a mode, append data, reset it) and fill in default arguments. Commands returns a copy of
 * the buffer and Clear empties it, so one builder can produce several jobs.
 */
using System.Linq;
using System.Collections.Generic;
using System.Drawing;
using MivaDex.StarIOExtension;

/// <summary>
/// The overloads below only order calls to the abstract members, so the bytes they produce depend
/// on the subclass.
/// </summary>
internal abstract class CommandBuilderBase : ICommandBuilder
{
    /// <summary>
    /// Created in the constructor; subclasses append to it directly and Clear empties it in place.
    /// </summary>
    protected List<byte> commandBuffer = null;

    public CommandBuilderBase()
    {
        this.commandBuffer = new List<byte>();
    }

    public abstract void BeginDocument();

    public abstract void EndDocument();

    public abstract void AppendInitialization(InitializationType type);

    public abstract void Append(byte data);

    public abstract void Append(byte[] data);

    public abstract void AppendFontStyle(FontStyleType type);

    public abstract void AppendCodePage(CodePageType type);

    public abstract void AppendInternational(InternationalType type);

    public abstract void AppendLineFeed();

    public abstract void AppendLineFeed(int line);

    public abstract void AppendUnitFeed(int unit);

    public abstract void AppendCharacterSpace(int space);

    public abstract void AppendLineSpace(int space);

    public abstract void AppendEmphasis(bool enabled);

    public abstract void AppendInvert(bool enabled);

    public abstract void AppendMultiple(int width, int height);

    public abstract void AppendUnderLine(bool enabled);

    public abstract void AppendLogo(LogoSize size, int number);

    public abstract void AppendAbsolutePosition(int position);

    public abstract void AppendAlignment(AlignmentPosition position);

    public abstract void AppendHorizontalTabPosition(int[] positions);

    public abstract void AppendCutPaper(CutPaperAction action, bool feed);

    public abstract void AppendPeripheral(PeripheralChannel channel, int time);

    public abstract void AppendSound(SoundChannel channel, int repeat, int driveTime, int delayTime);

    public abstract void AppendBarcode(byte[] data, BarcodeSymbology symbology, BarcodeWidth width, int height, bool hri);

    public abstract void AppendBarcodeWithAbsolutePosition(byte[] data, BarcodeSymbology symbology, BarcodeWidth width, int height, bool hri, int position);

    public abstract void AppendPdf417(byte[] data, int line, int column, Pdf417Level level, int module, int aspect);

    public abstract void AppendPdf417WithAbsolutePosition(byte[] data, int line, int column, Pdf417Level level, int module, int aspect, int position);

    public abstract void AppendQrCode(byte[] data, QrCodeModel model, QrCodeLevel level, int cell);

    public abstract void AppendQrCodeWithAbsolutePosition(byte[] data, QrCodeModel model, QrCodeLevel level, int cell, int position);

    /// <summary>
    /// Reached by the public bitmap overloads. standardMode is true for the plain and
    /// absolute-position overloads and false for the aligned ones.
    /// </summary>
    internal abstract void AppendBitmap(DitheredBitmap bitmap, int position, bool absolutePosition, bool standardMode);

    public abstract void AppendBlackMark(BlackMarkType type);

    public abstract void BeginPageMode(Rectangle rectangle, BitmapConverterRotation rotation);

    public abstract void EndPageMode();

    public abstract void AppendPageModeVerticalAbsolutePosition(int position);

    public abstract void AppendPageModeRotation(BitmapConverterRotation rotation);

    public abstract void AppendTopMargin(int margin);

    public abstract void AppendPrintableArea(PrintableAreaType type);

    public abstract void AppendCjkUnifiedIdeographFont(params CjkUnifiedIdeographFont[] fonts);

    public abstract void AppendHoldPrint(HoldPrintType type);

    public abstract void AppendPaperPresentStatus(PaperPresentStatusType type);

    public abstract void AppendLabel(LabelType type);

    public abstract void AppendTextBaseMagnification(BaseMagnificationType type);

    /// <summary>
    /// List.ToArray makes a copy, so later appends or Clear do not change an array already
    /// returned; each read allocates a new array.
    /// </summary>
    public byte[] Commands { get { return this.commandBuffer.ToArray(); } }

    public void Clear()
    {
        this.commandBuffer.Clear();
    }

    /// <summary>
    /// Writes through ByteWriter instead of Append, so the subclass's Append overrides are
    /// bypassed.
    /// </summary>
    public void AppendRaw(byte data)
    {
        ByteWriter.AppendByte(this.commandBuffer, data);
    }

    public void AppendRaw(byte[] data)
    {
        ByteWriter.AppendBytes(this.commandBuffer, data);
    }

    /// <summary>
    /// Data comes first and the feed second, so the text ends up on the line being ended.
    /// </summary>
    public void AppendLineFeed(byte[] data)
    {
        Append(data);

        AppendLineFeed();
    }

    public void AppendLineFeed(byte[] data, int line)
    {
        Append(data);

        AppendLineFeed(line);
    }

    public void AppendUnitFeed(byte[] data, int unit)
    {
        Append(data);

        AppendUnitFeed(unit);
    }

    /// <summary>
    /// Emphasis is switched off afterwards, not restored, so emphasis that was on before the call
    /// ends up off; invert and underline behave the same way.
    /// </summary>
    public void AppendEmphasis(byte[] data)
    {
        AppendEmphasis(true);

        Append(data);

        AppendEmphasis(false);
    }

    public void AppendInvert(byte[] data)
    {
        AppendInvert(true);

        Append(data);

        AppendInvert(false);
    }

    /// <summary>
    /// Resets to 1 by 1, not to the previous size. After AppendMultiple(2, 2) and then
    /// AppendMultiple(data, 3, 3), the following text prints at 1 by 1.
    /// </summary>
    public void AppendMultiple(byte[] data, int width, int height)
    {
        AppendMultiple(width, height);

        Append(data);

        AppendMultiple(1, 1);
    }

    public void AppendMultipleHeight(int height)
    {
        AppendMultiple(1, height);
    }

    /// <summary>
    /// The reset AppendMultipleHeight(1) becomes AppendMultiple(1, 1), so a width set earlier also
    /// returns to 1.
    /// </summary>
    public void AppendMultipleHeight(byte[] data, int height)
    {
        AppendMultipleHeight(height);

        Append(data);

        AppendMultipleHeight(1);
    }

    public void AppendMultipleWidth(int width)
    {
        AppendMultiple(width, 1);
    }

    /// <summary>
    /// The reset AppendMultipleWidth(1) likewise sets the height back to 1.
    /// </summary>
    public void AppendMultipleWidth(byte[] data, int width)
    {
        AppendMultipleWidth(width);

        Append(data);

        AppendMultipleWidth(1);
    }

    public void AppendUnderLine(byte[] data)
    {
        AppendUnderLine(true);

        Append(data);

        AppendUnderLine(false);
    }

    /// <summary>
    /// Unlike the other data overloads, no reset step follows the data.
    /// </summary>
    public void AppendAbsolutePosition(byte[] data, int position)
    {
        AppendAbsolutePosition(position);

        Append(data);
    }

    /// <summary>
    /// Alignment returns to Left afterwards, whatever it was before the call.
    /// </summary>
    public void AppendAlignment(byte[] data, AlignmentPosition position)
    {
        AppendAlignment(position);

        Append(data);

        AppendAlignment(AlignmentPosition.Left);
    }

    /// <summary>
    /// The feed flag defaults to true.
    /// </summary>
    public void AppendCutPaper(CutPaperAction action)
    {
        AppendCutPaper(action, true);
    }

    public void AppendPeripheral(PeripheralChannel channel)
    {
        AppendPeripheral(channel, 200);
    }

    /// <summary>
    /// Fills in 200 for both driveTime and delayTime; the one-argument overload below also sets
    /// repeat to 1.
    /// </summary>
    public void AppendSound(SoundChannel channel, int repeat)
    {
        AppendSound(channel, repeat, 200, 200);
    }

    public void AppendSound(SoundChannel channel)
    {
        AppendSound(channel, 1);
    }

    /// <summary>
    /// The alignment is sent before the barcode and then reset to Left. The PDF417 and QR overloads
    /// below follow the same set, emit, reset order.
    /// </summary>
    public void AppendBarcodeWithAlignment(byte[] data, BarcodeSymbology symbology, BarcodeWidth width, int height, bool hri, AlignmentPosition position)
    {
        AppendAlignment(position);

        AppendBarcode(data, symbology, width, height, hri);

        AppendAlignment(AlignmentPosition.Left);
    }

    public void AppendPdf417WithAlignment(byte[] data, int line, int column, Pdf417Level level, int module, int aspect, AlignmentPosition position)
    {
        AppendAlignment(position);

        AppendPdf417(data, line, column, level, module, aspect);

        AppendAlignment(AlignmentPosition.Left);
    }

    public void AppendQrCodeWithAlignment(byte[] data, QrCodeModel model, QrCodeLevel level, int cell, AlignmentPosition position)
    {
        AppendAlignment(position);

        AppendQrCode(data, model, level, cell);

        AppendAlignment(AlignmentPosition.Left);
    }

    /// <summary>
    /// The image is converted into a DitheredBitmap here, then passed with position 0,
    /// absolutePosition false and standardMode true.
    /// </summary>
    public void AppendBitmap(Bitmap image, bool diffusion, int width, bool bothScale, BitmapConverterRotation rotation)
    {
        DitheredBitmap bitmap = new DitheredBitmap(image, diffusion, width, bothScale, rotation);

        AppendBitmap(bitmap, 0, false, true);
    }

    /// <summary>
    /// These shorter overloads fill in width -1, bothScale true and Normal rotation where the
    /// caller gives none.
    /// </summary>
    public void AppendBitmap(Bitmap image, bool diffusion, BitmapConverterRotation rotation)
    {
        AppendBitmap(image, diffusion, -1, true, rotation);
    }

    public void AppendBitmap(Bitmap image, bool diffusion, int width, bool bothScale)
    {
        AppendBitmap(image, diffusion, width, bothScale, BitmapConverterRotation.Normal);
    }

    public void AppendBitmap(Bitmap image, bool diffusion)
    {
        AppendBitmap(image, diffusion, -1, true, BitmapConverterRotation.Normal);
    }

    /// <summary>
    /// Same conversion, but absolutePosition is true and the caller's position is passed through.
    /// </summary>
    public void AppendBitmapWithAbsolutePosition(Bitmap image, bool diffusion, int width, bool bothScale, BitmapConverterRotation rotation, int position)
    {
        DitheredBitmap bitmap = new DitheredBitmap(image, diffusion, width, bothScale, rotation);

        AppendBitmap(bitmap, position, true, true);
    }

    public void AppendBitmapWithAbsolutePosition(Bitmap image, bool diffusion, BitmapConverterRotation rotation, int position)
    {
        AppendBitmapWithAbsolutePosition(image, diffusion, -1, true, rotation, position);
    }

    public void AppendBitmapWithAbsolutePosition(Bitmap image, bool diffusion, int width, bool bothScale, int position)
    {
        AppendBitmapWithAbsolutePosition(image, diffusion, width, bothScale, BitmapConverterRotation.Normal, position);
    }

    public void AppendBitmapWithAbsolutePosition(Bitmap image, bool diffusion, int position)
    {
        AppendBitmapWithAbsolutePosition(image, diffusion, -1, true, BitmapConverterRotation.Normal, position);
    }

    /// <summary>
    /// The bitmap is converted before the alignment command, so if the DitheredBitmap constructor
    /// throws, no alignment byte has been added. It is then sent with standardMode false and
    /// followed by a reset to Left.
    /// </summary>
    public void AppendBitmapWithAlignment(Bitmap image, bool diffusion, int width, bool bothScale, BitmapConverterRotation rotation, AlignmentPosition position)
    {
        DitheredBitmap bitmap = new DitheredBitmap(image, diffusion, width, bothScale, rotation);

        AppendAlignment(position);

        AppendBitmap(bitmap, 0, false, false);

        AppendAlignment(AlignmentPosition.Left);
    }

    public void AppendBitmapWithAlignment(Bitmap image, bool diffusion, BitmapConverterRotation rotation, AlignmentPosition position)
    {
        AppendBitmapWithAlignment(image, diffusion, -1, true, rotation, position);
    }

    public void AppendBitmapWithAlignment(Bitmap image, bool diffusion, int width, bool bothScale, AlignmentPosition position)
    {
        AppendBitmapWithAlignment(image, diffusion, width, bothScale, BitmapConverterRotation.Normal, position);
    }

    public void AppendBitmapWithAlignment(Bitmap image, bool diffusion, AlignmentPosition position)
    {
        AppendBitmapWithAlignment(image, diffusion, -1, true, BitmapConverterRotation.Normal, position);
    }
}
