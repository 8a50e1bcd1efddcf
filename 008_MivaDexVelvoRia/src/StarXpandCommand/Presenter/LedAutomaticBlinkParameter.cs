using System;

namespace MivaDex.VelvoRia.StarXpandCommand.Presenter
{
    /// <summary>
    /// LED automatic blink parameter class.
    /// </summary>
    public class LedAutomaticBlinkParameter
    {
        /// <summary>
        /// LED Type
        /// </summary>
        public LedType Type { get; }

        /// <summary>
        /// LED lighting time [ms]
        /// </summary>
        public int OnTime { get; private set; } = 100;

        /// <summary>
        /// LED light-out hours[ms]
        /// </summary>
        public int OffTime { get; private set; } = 100;

        /// <summary>
        /// Set the LED Type.
        /// </summary>
        /// <param name="type">LED Type</param>
        public LedAutomaticBlinkParameter(LedType type)
        {
            // Type has no setter and is fixed here.
            this.Type = type;
        }

        /// <summary>
        /// Set LED lighting time
        /// </summary>
        /// <param name="onTime">LED lighting time [ms](100-500ms)(Default: 100ms)</param>
        public LedAutomaticBlinkParameter SetOnTime(int onTime)
        {
            // This is stored without checking the 100–500 ms range.
            this.OnTime = onTime;
            return this;
        }

        /// <summary>
        /// Set LED light-out hours
        /// </summary>
        /// <param name="offTime">LED light-out hours[ms](100-6000ms)(Default: 100ms)</param>
        public LedAutomaticBlinkParameter SetOffTime(int offTime)
        {
            // With both defaults, one cycle takes 100 + 100 = 200 ms, which is about five blinks
            // per second.
            this.OffTime = offTime;
            return this;
        }
    }
}
