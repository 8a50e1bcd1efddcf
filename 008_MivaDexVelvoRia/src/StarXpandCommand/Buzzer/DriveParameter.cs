/*
 * Holds the settings for driving a buzzer: channel, repeat count, on time and off time. Each
 * setter stores its value and returns this same object, so calls can be chained.
 */
namespace MivaDex.VelvoRia.StarXpandCommand.Buzzer
{
    public class DriveParameter
    {
        public Channel Channel { get; private set; }
        public int Repeat { get; private set; } = 1;
        public int OnTime { get; private set; } = 200;
        public int OffTime { get; private set; } = 200;

        public DriveParameter SetChannel(Channel channel)
        {
            Channel = channel;
            return this;
        }

        /// <summary>
        /// No range check is made, so a zero or negative count is stored as given. Until this is
        /// called, Repeat keeps its default of 1.
        /// </summary>
        public DriveParameter SetRepeat(int repeat)
        {
            Repeat = repeat;
            return this;
        }

        public DriveParameter SetOnTime(int onTime)
        {
            OnTime = onTime;
            return this;
        }

        public DriveParameter SetOffTime(int offTime)
        {
            OffTime = offTime;
            return this;
        }
    }
}
