/*
 * Cursor modes for AppendCursorMode: Off is 0, Blink 1 and On 2.
 */
namespace MivaDex.StarIOExtension
{
    public enum DisplayCursorMode
    {
        Off,
        Blink,
        On,
    }
}
