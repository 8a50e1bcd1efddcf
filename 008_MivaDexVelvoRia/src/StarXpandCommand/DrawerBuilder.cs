/*
 * Builds a drawer command dictionary with "category" set to "Drawer" and a "contents" list that
 * gains one entry for each action call. Each call returns the same builder, so calls can be
 * chained.
 */
using System;
using System.Collections.Generic;

using MivaDex.VelvoRia.Internal.Util;

namespace MivaDex.VelvoRia.StarXpandCommand
{
    public class DrawerBuilder
    {
        internal readonly OrderedDictionary<String, Object> Command = new OrderedDictionary<String, Object>();

        public DrawerBuilder()
        {
            Command.Add("category", "Drawer");
            Command.Add("contents", new List<OrderedDictionary<String, Object>>());
        }

        public DrawerBuilder ActionOpen(Drawer.OpenParameter parameter)
        {
            // Command stores the list as Object, so dynamic lets Add bind to the list at run time
            // without a cast.
            dynamic contents = Command["contents"];

            contents.Add(new OrderedDictionary<String, Object>() {{"method",    "Action.Open"},
                                                                  {"parameter", new OrderedDictionary<String, Object>() {{"channel", ArgumentFormatter.FormatChannel(parameter.Channel)},
                                                                                                                         {"on_time", parameter.OnTime}}}});

            return this;
        }
    }
}
