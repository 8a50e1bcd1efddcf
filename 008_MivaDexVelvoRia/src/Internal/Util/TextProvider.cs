/*
 * Abstract source of a string, supplied by subclasses through GetText.
 */
namespace MivaDex.VelvoRia.Internal.Util
{
    internal abstract class TextProvider
    {
        public abstract string GetText();
    }
}
