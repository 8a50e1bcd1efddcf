/*
 * Two sound storage areas: Area1 has the value 0 and Area2 the value 1.
 */
namespace MivaDex.StarIOExtension
{
    public enum MelodySpeakerSoundStorageArea
    {
        Area1,
        Area2,
    }
}
