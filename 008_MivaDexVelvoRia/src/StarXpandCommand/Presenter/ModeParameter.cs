namespace MivaDex.VelvoRia.StarXpandCommand.Presenter
{
    /// <summary>
    /// Mode parameter class.
    /// </summary>
    public class ModeParameter
    {
        /// <summary>
        /// Loop operation Enable / Disable setting
        /// </summary>
        public bool Loop { get; private set; } = false;

        /// <summary>
        /// Hold operation Enable / Disable setting
        /// </summary>
        public bool Hold { get; private set; } = false;

        /// <summary>
        /// Retract operation Enable / Disable setting
        /// </summary>
        public bool Retract { get; private set; } = false;

        /// <summary>
        /// Hold wait time setting
        /// </summary>
        public int HoldTime { get; private set; }

        /// <summary>
        /// Set Loop operation enable / disable setting
        /// </summary>
        /// <param name="loop">Loop operation Enable / Disable setting</param>
        public ModeParameter SetLoop(bool loop)
        {
            // Loop, Hold and Retract all start false, and HoldTime starts at 0.
            this.Loop = loop;
            return this;
        }

        /// <summary>
        /// Set Hold operation enable / disable setting
        /// </summary>
        /// <param name="hold">Hold operation Enable / Disable setting</param>
        public ModeParameter SetHold(bool hold)
        {
            this.Hold = hold;
            return this;
        }

        /// <summary>
        /// Set Retract operation enable / disable setting
        /// </summary>
        /// <param name="retract">Retract operation Enable / Disable setting</param>
        public ModeParameter SetRetract(bool retract)
        {
            this.Retract = retract;
            return this;
        }

        /// <summary>
        /// Setting the hold time
        /// </summary>
        /// <param name="holdTime">Hold wait time setting</param>
        public ModeParameter SetHoldTime(int holdTime)
        {
            // HoldTime is stored separately from Hold, so setting a time does not turn Hold on.
            this.HoldTime = holdTime;
            return this;
        }
    }
}
