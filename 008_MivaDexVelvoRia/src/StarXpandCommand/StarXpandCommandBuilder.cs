using System;
using System.Collections.Generic;

using MivaDex.VelvoRia.Internal.Extensions;
using MivaDex.VelvoRia.Internal.Json;
using MivaDex.VelvoRia.Internal.Util;
using MivaDex.VelvoRia.Internal.Validator;

namespace MivaDex.VelvoRia.StarXpandCommand
{
    /// <summary>
    /// A StarXpandCommandBuilder is a class that generates commands using the builder pattern.
    /// </summary>
    public class StarXpandCommandBuilder
    {
        /// <summary>Represents various pre-settings for document generation in StarXpandCommand.</summary>
        public PreSettingBuilder PreSetting { get; set; }

        internal static readonly string Version = "1.0.0";
        internal readonly OrderedDictionary<string, object> Data = new OrderedDictionary<string, object>();

        /// <summary>Constructs an instance of StarXpandCommandBuilder.</summary>
        public StarXpandCommandBuilder()
        {
            Data.Add("title", "StarXpandCommand");
            Data.Add("version", Version);
            Data.Add("contents", new List<OrderedDictionary<string, object>>());
        }

        /// <summary>
        /// Adds a specific document to the StarCommandBuilder.
        /// </summary>
        /// <param name="builder">The DocumentBuilder object to be added.</param>
        /// <returns>The StarCommandBuilder instance, allowing for method chaining.</returns>
        public StarXpandCommandBuilder AddDocument(DocumentBuilder builder)
        {
            ((List<OrderedDictionary<string, object>>)Data["contents"]).Add(new OrderedDictionary<string, object>(builder.Root));
            return this;
        }

        /// <summary>
        /// Generates a command string based on the given parameters.
        /// </summary>
        /// <returns>The command string.</returns>
        public string GetCommand()
        {
            var contents = (List<OrderedDictionary<string, object>>)Data["contents"];
            if (PreSetting != null) contents.Insert(0, PreSetting.Command);
            var serializer = new JsonWriter("\n", "\t");
            var value = serializer.SerializeDictionary(Data);
            if (PreSetting != null) contents.RemoveAt(0);
            return value;
        }
    }
}
