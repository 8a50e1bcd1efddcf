/*
 * Paper-present status settings for AppendPaperPresentStatus, with Invalid at 0 and Default at 2.
 */
namespace MivaDex.StarIOExtension
{
    public enum PaperPresentStatusType
    {
        Invalid,
        Valid,
        Default,
    }
}
