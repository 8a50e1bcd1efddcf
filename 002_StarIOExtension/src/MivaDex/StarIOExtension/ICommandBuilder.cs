/*
 * Declares a builder that gathers printer commands and exposes them as the byte array in Commands.
 * Most members set one option from an enum in this namespace, or place data such as a barcode,
 * PDF417, QR code or bitmap. Those placed items come in three forms: a plain call, one with an int
 * absolute position, and one with an AlignmentPosition. The System.Drawing import supplies the
 * Bitmap and Rectangle parameter types.
 */
using System.Drawing;

namespace MivaDex.StarIOExtension
{
    /// <summary>
    /// Several settings come in pairs: one overload takes only the setting, and the other also
    /// takes a byte[] data argument, as in AppendEmphasis, AppendInvert and AppendUnderLine.
    /// </summary>
    public interface ICommandBuilder
    {
        byte[] Commands { get; }

        void Clear();
        void BeginDocument();
        void EndDocument();
        void AppendInitialization(InitializationType type);
        /// <summary>
        /// Append and AppendRaw each overload on a single byte and on a byte array, so a lone byte
        /// value binds to the byte form without wrapping it in an array.
        /// </summary>
        void Append(byte data);
        void Append(byte[] data);
        void AppendRaw(byte data);
        void AppendRaw(byte[] data);
        void AppendFontStyle(FontStyleType type);
        void AppendCodePage(CodePageType type);
        void AppendInternational(InternationalType type);
        void AppendLineFeed();
        /// <summary>
        /// Line feed overloads combine an optional byte[] data argument with an optional int line
        /// count, which gives four call shapes.
        /// </summary>
        void AppendLineFeed(byte[] data);
        void AppendLineFeed(int line);
        void AppendLineFeed(byte[] data, int line);
        void AppendUnitFeed(int unit);
        void AppendUnitFeed(byte[] data, int unit);
        void AppendCharacterSpace(int space);
        void AppendLineSpace(int lineSpace);
        void AppendEmphasis(bool emphasis);
        void AppendEmphasis(byte[] data);
        void AppendInvert(bool invert);
        void AppendInvert(byte[] data);
        /// <summary>
        /// AppendMultiple takes width and height together, while AppendMultipleHeight and
        /// AppendMultipleWidth each take only one of them, with or without data.
        /// </summary>
        void AppendMultiple(int width, int height);
        void AppendMultiple(byte[] data, int width, int height);
        void AppendMultipleHeight(int height);
        void AppendMultipleHeight(byte[] data, int height);
        void AppendMultipleWidth(int width);
        void AppendMultipleWidth(byte[] data, int width);
        void AppendUnderLine(bool underLine);
        void AppendUnderLine(byte[] data);
        void AppendLogo(LogoSize size, int number);
        void AppendAbsolutePosition(int position);
        void AppendAbsolutePosition(byte[] data, int position);
        void AppendAlignment(AlignmentPosition position);
        void AppendAlignment(byte[] data, AlignmentPosition position);
        /// <summary>
        /// The positions come as an array, so one call passes several tab stops.
        /// </summary>
        void AppendHorizontalTabPosition(int[] positions);
        void AppendCutPaper(CutPaperAction action);
        /// <summary>
        /// The withLineFeed flag exists only in this overload; the single-argument form takes just
        /// the CutPaperAction.
        /// </summary>
        void AppendCutPaper(CutPaperAction action, bool withLineFeed);
        void AppendPeripheral(PeripheralChannel channel);
        void AppendPeripheral(PeripheralChannel channel, int time);
        void AppendSound(SoundChannel channel);
        void AppendSound(SoundChannel channel, int repeat);
        /// <summary>
        /// Repeat can be given alone, and driverTime and delayTime appear only together in this
        /// four-argument form.
        /// </summary>
        void AppendSound(SoundChannel channel, int repeat, int driverTime, int delayTime);
        void AppendBarcode(byte[] data, BarcodeSymbology symbology, BarcodeWidth width, int height, bool hri);
        void AppendBarcodeWithAbsolutePosition(byte[] data, BarcodeSymbology symbology, BarcodeWidth width, int height, bool hri, int position);
        void AppendBarcodeWithAlignment(byte[] data, BarcodeSymbology symbology, BarcodeWidth width, int height, bool hri, AlignmentPosition position);
        void AppendPdf417(byte[] data, int line, int column, Pdf417Level level, int module, int aspect);
        void AppendPdf417WithAbsolutePosition(byte[] data, int line, int column, Pdf417Level level, int module, int aspect, int position);
        void AppendPdf417WithAlignment(byte[] data, int line, int column, Pdf417Level level, int module, int aspect, AlignmentPosition position);
        void AppendQrCode(byte[] data, QrCodeModel model, QrCodeLevel level, int cell);
        void AppendQrCodeWithAbsolutePosition(byte[] data, QrCodeModel model, QrCodeLevel level, int cell, int position);
        void AppendQrCodeWithAlignment(byte[] data, QrCodeModel model, QrCodeLevel level, int cell, AlignmentPosition position);
        /// <summary>
        /// The twelve bitmap members cover four shapes for each placement: width and bothScale
        /// always come as a pair, and rotation is optional on its own.
        /// </summary>
        void AppendBitmap(Bitmap bitmap, bool diffusion, int width, bool bothScale, BitmapConverterRotation rotation);
        void AppendBitmap(Bitmap bitmap, bool diffusion, BitmapConverterRotation rotation);
        void AppendBitmap(Bitmap bitmap, bool diffusion, int width, bool bothScale);
        void AppendBitmap(Bitmap bitmap, bool diffusion);
        void AppendBitmapWithAbsolutePosition(Bitmap bitmap, bool diffusion, int width, bool bothScale, BitmapConverterRotation rotation, int position);
        void AppendBitmapWithAbsolutePosition(Bitmap bitmap, bool diffusion, BitmapConverterRotation rotation, int position);
        void AppendBitmapWithAbsolutePosition(Bitmap bitmap, bool diffusion, int width, bool bothScale, int position);
        void AppendBitmapWithAbsolutePosition(Bitmap bitmap, bool diffusion, int position);
        void AppendBitmapWithAlignment(Bitmap bitmap, bool diffusion, int width, bool bothScale, BitmapConverterRotation rotation, AlignmentPosition position);
        void AppendBitmapWithAlignment(Bitmap bitmap, bool diffusion, BitmapConverterRotation rotation, AlignmentPosition position);
        void AppendBitmapWithAlignment(Bitmap bitmap, bool diffusion, int width, bool bothScale, AlignmentPosition position);
        void AppendBitmapWithAlignment(Bitmap bitmap, bool diffusion, AlignmentPosition position);
        void AppendBlackMark(BlackMarkType type);
        /// <summary>
        /// Takes the area as a System.Drawing Rectangle plus a rotation, while EndPageMode takes no
        /// arguments.
        /// </summary>
        void BeginPageMode(Rectangle rectangle, BitmapConverterRotation rotation);
        void EndPageMode();
        void AppendPageModeVerticalAbsolutePosition(int position);
        void AppendPageModeRotation(BitmapConverterRotation rotation);
        void AppendTopMargin(int margin);
        void AppendPrintableArea(PrintableAreaType type);
        /// <summary>
        /// Because this is a params array, callers may list fonts inline; a call with none passes
        /// an empty array.
        /// </summary>
        void AppendCjkUnifiedIdeographFont(params CjkUnifiedIdeographFont[] fonts);
        void AppendHoldPrint(HoldPrintType type);
        void AppendPaperPresentStatus(PaperPresentStatusType type);
        void AppendLabel(LabelType type);
        void AppendTextBaseMagnification(BaseMagnificationType type);
    }
}
