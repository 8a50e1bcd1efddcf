/*
 * Printable area types for AppendPrintableArea, with Standard at 0 and Type1 through Type4 at 1 to
 * 4.
 */
namespace MivaDex.StarIOExtension
{
    public enum PrintableAreaType
    {
        Standard,
        Type1,
        Type2,
        Type3,
        Type4,
    }
}
