/*
 * Holds a single initialization choice, Command, valued 0, for AppendInitialization.
 */
namespace MivaDex.StarIOExtension
{
    public enum InitializationType
    {
        Command,
    }
}
