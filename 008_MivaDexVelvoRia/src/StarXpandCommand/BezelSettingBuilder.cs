/*
 * Accumulates bezel settings as an ordered key/value tree: a fixed category plus a contents list
 * of entries, each holding a method name and a parameter map. Each Setting call appends one entry
 * and returns the builder for chaining, so repeated calls add repeated entries in call order.
 */
using System.Collections.Generic;
using MivaDex.VelvoRia.Internal.Util;

namespace MivaDex.VelvoRia.StarXpandCommand
{
    public class BezelSettingBuilder
    {
        /// <summary>
        /// Key order is preserved. The constructor adds category and contents before any Setting
        /// method reads contents back out.
        /// </summary>
        internal readonly OrderedDictionary<string, dynamic> settings = new OrderedDictionary<string, dynamic>();

        public BezelSettingBuilder()
        {
            settings.Add("category", "Bezel");
            settings.Add("contents", new List<OrderedDictionary<string, dynamic>>());
        }

        public BezelSettingBuilder SettingAutomaticPageLength(bool enable)
        {
            // The dynamic value is assigned back to its concrete list type. Appending to it
            // changes the list held inside settings.
            List<OrderedDictionary<string, dynamic>> contents = settings["contents"];
            contents.Add(
                new OrderedDictionary<string, dynamic>
                {
                    {"method", "AutomaticPageLength"},
                    {
                        "parameter", new OrderedDictionary<string, dynamic>
                        {
                            {"enable", enable}
                        }
                    }
                }
            );

            return this;
        }

        public BezelSettingBuilder SettingLedAutomaticBlink(
            Bezel.LedAutomaticBlinkParameter parameter)
        {
            List<OrderedDictionary<string, dynamic>> contents = settings["contents"];
            contents.Add(
                new OrderedDictionary<string, dynamic>
                {
                    {"method", "Led.AutomaticBlink"},
                    {
                        "parameter", new OrderedDictionary<string, dynamic>
                        {
                            {"type", EnumNameProvider.GetName(parameter.Type)},
                            {"on_time", parameter.OnTime},
                            {"off_time", parameter.OffTime}
                        }
                    }
                }
            );

            return this;
        }
    }
}
