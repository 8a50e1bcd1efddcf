namespace MivaDex.VelvoRia.StarXpandCommand.MelodySpeaker
{
    /// <summary>
    /// DriveRegisteredSound parameter class.
    /// </summary>
    public class DriveRegisteredSoundParameter
    {
        /// <summary>
        /// Sound area
        /// </summary>
        public SoundStorageArea Area { get; private set; }
        /// <summary>
        /// Sound number
        /// </summary>
        public int Number { get; private set; }
        /// <summary>
        /// Melody speaker volume
        /// </summary>
        public int Volume { get; private set; } = -1;

        /// <summary>
        /// Set a sound source.
        /// </summary>
        /// <param name="area">Sound storage Area</param>
        /// <param name="number">Number of registered voice</param>
        public DriveRegisteredSoundParameter(SoundStorageArea area, int number)
        {
            // Area and Number are fixed here; only Volume can change afterwards.
            this.Area = area;
            this.Number = number;
        }
        /// <summary>
        /// Set the melody speaker volume.
        /// </summary>
        /// <param name="volume">Melody speaker volume</param>
        public DriveRegisteredSoundParameter SetVolume(int volume)
        {
            // Replaces the initial -1. The value is stored as given, so SetVolume(-1) returns the
            // object to its initial state.
            this.Volume = volume;
            return this;
        }
    }
}
