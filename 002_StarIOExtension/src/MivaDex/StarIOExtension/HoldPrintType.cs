/*
 * Hold-print settings for AppendHoldPrint; Invalid is 0 and therefore the type's default.
 */
namespace MivaDex.StarIOExtension
{
    public enum HoldPrintType
    {
        Invalid,
        Valid,
        Default,
    }
}
