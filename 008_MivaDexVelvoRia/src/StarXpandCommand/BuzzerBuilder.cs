/*
 * Accumulates buzzer commands in the same ordered category/contents shape. Each ActionDrive call
 * adds one Action.Drive entry and returns the builder for chaining.
 */
using System.Collections.Generic;
using MivaDex.VelvoRia.Internal.Util;

namespace MivaDex.VelvoRia.StarXpandCommand
{
    public class BuzzerBuilder
    {
        internal readonly OrderedDictionary<string, dynamic> settings = new OrderedDictionary<string, dynamic>();

        public BuzzerBuilder()
        {
            settings.Add("category", "Buzzer");
            settings.Add("contents", new List<OrderedDictionary<string, dynamic>>());
        }

        public BuzzerBuilder ActionDrive(Buzzer.DriveParameter parameter)
        {
            // Calling ActionDrive twice adds two entries in call order. The channel is written by
            // its enum name; repeat and the on/off times are written unchanged.
            List<OrderedDictionary<string, dynamic>> contents = settings["contents"];
            contents.Add(
                new OrderedDictionary<string, dynamic>
                {
                    {"method", "Action.Drive"},
                    {
                        "parameter", new OrderedDictionary<string, dynamic>
                        {
                            {"channel", EnumNameProvider.GetName(parameter.Channel)},
                            {"repeat", parameter.Repeat},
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
