/*
 * Seven contrast steps run from Minus3 at 0 to Plus3 at 6, with Default at 3.
 */
namespace MivaDex.StarIOExtension
{
    public enum DisplayContrastMode
    {
        Minus3,
        Minus2,
        Minus1,
        Default,
        Plus1,
        Plus2,
        Plus3,
    }
}
