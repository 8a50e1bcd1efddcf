/*
 * Two sound channels for AppendSound: No1 is 0 and No2 is 1.
 */
namespace MivaDex.StarIOExtension
{
    public enum SoundChannel
    {
        No1,
        No2,
    }
}
