/*
 * Two font styles, A and B, passed to ICommandBuilder.AppendFontStyle.
 */
namespace MivaDex.StarIOExtension
{
    public enum FontStyleType
    {
        A,
        B,
    }
}
