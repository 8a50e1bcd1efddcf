/*
 * Melody speaker models, where None is 0 and therefore the type's default value.
 */
namespace MivaDex.StarIOExtension
{
    public enum MelodySpeakerModel
    {
        None,
        MCS10,
        FVP10,
    }
}
