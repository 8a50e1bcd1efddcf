/*
 * QR error-correction levels L, M, Q and H for AppendQrCode, valued 0 to 3.
 */
namespace MivaDex.StarIOExtension
{
    public enum QrCodeLevel
    {
        L,
        M,
        Q,
        H,
    }
}
