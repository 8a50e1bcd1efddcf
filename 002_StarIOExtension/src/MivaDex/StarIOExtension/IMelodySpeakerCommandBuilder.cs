/*
 * Builds melody speaker command bytes from a SoundSetting, with or without separate sound data.
 */
namespace MivaDex.StarIOExtension
{
    public interface IMelodySpeakerCommandBuilder
    {
        byte[] Commands { get; }

        void AppendSound(SoundSetting setting);
        void AppendSoundData(byte[] data, SoundSetting setting);
    }
}
