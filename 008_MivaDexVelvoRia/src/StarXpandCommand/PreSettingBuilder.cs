/*
 * Collects presenter and bezel settings from other builders into one "PreSetting" command, each
 * stored as an entry in the "contents" list. GetFlattenedSettings then walks that nesting and
 * returns only the leaf dictionaries, dropping every level that itself has a "contents" key,
 * including the top-level "category".
 */
using System;
using System.Collections.Generic;

using MivaDex.VelvoRia.Internal.Util;

namespace MivaDex.VelvoRia.StarXpandCommand
{
    public class PreSettingBuilder
    {
        internal readonly OrderedDictionary<String, Object> Command = new OrderedDictionary<String, Object>();

        public PreSettingBuilder()
        {
            Command.Add("category", "PreSetting");
            Command.Add("contents", new List<OrderedDictionary<String, Object>>());
        }

        public PreSettingBuilder AddPresenterSetting(PresenterSettingBuilder builder)
        {
            dynamic contents = Command["contents"];

            contents.Add(new OrderedDictionary<String, Object>(builder.Data));

            return this;
        }

        public PreSettingBuilder AddBezelSetting(BezelSettingBuilder builder)
        {
            dynamic contents = Command["contents"];

            contents.Add(new OrderedDictionary<String, Object>(builder.settings));

            return this;
        }

        internal List<OrderedDictionary<String, Object>> GetFlattenedSettings()
        {
            return Flatten(Command);
        }

        /// <summary>
        /// Recurses into any dictionary whose "contents" value is a list of dictionaries and
        /// returns the leaves, the dictionaries with no "contents" key, in list order. For contents
        /// [A, B] where B holds [C, D], the result is [A, C, D]. A "contents" value of any other
        /// type yields nothing.
        /// </summary>
        private List<OrderedDictionary<String, Object>> Flatten(OrderedDictionary<String, Object> settings)
        {
            var result = new List<OrderedDictionary<String, Object>>();

            if(settings.TryGetValue("contents", out var val))
            {
                if(val is List<OrderedDictionary<String, Object>>)
                {
                    foreach(dynamic item in (dynamic)val)
                    {
                        var entry = (OrderedDictionary<String, Object>)item;

                        result.AddRange(Flatten(entry));
                    }
                }
            }
            else
            {
                result.Add(settings);
            }

            return result;
        }
    }
}
