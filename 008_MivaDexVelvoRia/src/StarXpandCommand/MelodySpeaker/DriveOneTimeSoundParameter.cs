using System.Collections.Generic;
using System.Linq;

namespace MivaDex.VelvoRia.StarXpandCommand.MelodySpeaker
{
    /// <summary>
    /// DriveOneTimeSound parameter class.
    /// </summary>
    public class DriveOneTimeSoundParameter
    {
        /// <summary>
        /// Sound source
        /// </summary>
        public IReadOnlyList<byte> Source { get; private set; }
        /// <summary>
        /// Melody speaker volume
        /// </summary>
        public int Volume { get; private set; } = -1;

        /// <summary>
        /// Set a sound source.
        /// </summary>
        /// <param name="source">A sound source</param>
        public DriveOneTimeSoundParameter(IEnumerable<byte> source)
        {
            // ToList copies the bytes now, so later changes to the caller's sequence do not reach
            // Source. A null source throws ArgumentNullException, and an empty one gives an empty
            // list.
            this.Source = source.ToList();
        }

        /// <summary>
        /// Set the melody speaker volume.
        /// </summary>
        /// <param name="volume">Melody speaker volume</param>
        public DriveOneTimeSoundParameter SetVolume(int volume)
        {
            this.Volume = volume;
            return this;
        }
    }
}
