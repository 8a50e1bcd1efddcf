/*
 * Holds blink settings for one LED type. The type is fixed at construction. On and off times start
 * at 100 and change only through setters that return the same instance.
 */
namespace MivaDex.VelvoRia.StarXpandCommand.Bezel
{
    public class LedAutomaticBlinkParameter
    {
        private readonly LedType type;
        private int onTime = 100;
        private int offTime = 100;

        public LedAutomaticBlinkParameter(LedType type)
        {
            this.type = type;
        }

        public LedType Type
        {
            get
            {
                return type;
            }
        }

        public int OnTime
        {
            get
            {
                return onTime;
            }

            private set
            {
                this.onTime = value;
            }
        }

        public int OffTime
        {
            get
            {
                return offTime;
            }

            private set
            {
                this.offTime = value;
            }
        }

        /// <summary>
        /// The value is stored unchecked and this is returned so calls chain, e.g. new
        /// LedAutomaticBlinkParameter(t).SetOnTime(200).SetOffTime(50) leaves OnTime 200, OffTime
        /// 50.
        /// </summary>
        public LedAutomaticBlinkParameter SetOnTime(int onTime)
        {
            OnTime = onTime;
            return this;
        }

        public LedAutomaticBlinkParameter SetOffTime(int offTime)
        {
            OffTime = offTime;
            return this;
        }
    }
}
