/*
 * Logo sizes for AppendLogo, running from Normal at 0 to DoubleWidthDoubleHeight at 3.
 */
namespace MivaDex.StarIOExtension
{
    public enum LogoSize
    {
        Normal,
        DoubleWidth,
        DoubleHeight,
        DoubleWidthDoubleHeight,
    }
}
