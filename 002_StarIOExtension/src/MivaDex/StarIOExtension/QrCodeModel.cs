/*
 * QR code models for AppendQrCode: No1 is 0 and No2 is 1.
 */
namespace MivaDex.StarIOExtension
{
    public enum QrCodeModel
    {
        No1,
        No2,
    }
}
