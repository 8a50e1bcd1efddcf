using MivaDex.VelvoRia.Internal.Util;
using MivaDex.VelvoRia.StarXpandCommand.Presenter;

namespace MivaDex.VelvoRia.StarXpandCommand
{
    /// <summary>
    /// A PresenterSettingBuilder is a class that generates presenter setting commands using the builder pattern.
    /// </summary>
    public class PresenterSettingBuilder
    {
        internal readonly OrderedDictionary<string, object> Data = new OrderedDictionary<string, object>();

        /// <summary>Constructs an instance of PresenterSettingBuilder.</summary>
        public PresenterSettingBuilder()
        {
            Data.Add("category", "Presenter");
            Data.Add("contents", new System.Collections.Generic.List<OrderedDictionary<string, object>>());
        }

        /// <summary>
        /// Represents the Mode method of the Presenter setting builder.
        /// </summary>
        /// <param name="parameter">The Mode parameter object.</param>
        /// <returns>The PresenterSettingBuilder instance, enabling method chaining.</returns>
        public PresenterSettingBuilder SettingMode(ModeParameter parameter)
        {
            ((System.Collections.Generic.List<OrderedDictionary<string, object>>)Data["contents"]).Add(new OrderedDictionary<string, object>
            {
                {"method", "Mode"},
                {
                    "parameter",
                    new OrderedDictionary<string, object>
                    {
                        {"loop", parameter.Loop},
                        {"hold", parameter.Hold},
                        {"retract", parameter.Retract},
                        {"hold_time", parameter.HoldTime}
                    }
                }
            });
            return this;
        }

        /// <summary>
        /// Sets the automatic LED blinking functionality using the provided parameter.
        /// </summary>
        /// <param name="parameter">The LedAutomaticBlinkParameter object.</param>
        /// <returns>The PresenterSettingBuilder instance, enabling method chaining.</returns>
        public PresenterSettingBuilder SettingLedAutomaticBlink(LedAutomaticBlinkParameter parameter)
        {
            ((System.Collections.Generic.List<OrderedDictionary<string, object>>)Data["contents"]).Add(new OrderedDictionary<string, object>
            {
                {"method", "Led.AutomaticBlink"},
                {
                    "parameter",
                    new OrderedDictionary<string, object>
                    {
                        {"type", EnumNameProvider.GetName(parameter.Type)},
                        {"on_time", parameter.OnTime},
                        {"off_time", parameter.OffTime}
                    }
                }
            });
            return this;
        }
    }
}
