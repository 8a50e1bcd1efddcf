/*
 * Builds a melody speaker command. The constructor seeds "category" and an empty "contents" list,
 * and each action method appends one entry holding a method name and its parameter dictionary,
 * then returns the builder for chaining. Entries pile up in call order in the internal Command,
 * which other code reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using MivaDex.VelvoRia.Internal.Util;

namespace MivaDex.VelvoRia.StarXpandCommand
{
    public class MelodySpeakerBuilder
    {
        internal readonly OrderedDictionary<String, Object> Command = new OrderedDictionary<String, Object>();

        public MelodySpeakerBuilder()
        {
            Command.Add("category", "MelodySpeaker");
            Command.Add("contents", new List<OrderedDictionary<String, Object>>());
        }

        public MelodySpeakerBuilder ActionDriveRegisteredSound(MelodySpeaker.DriveRegisteredSoundParameter parameter)
        {
            // The list is held as Object in Command, so dynamic is used to call Add without
            // casting.
            dynamic contents = Command["contents"];

            contents.Add(new OrderedDictionary<String, Object>() {{"method",    "Action.Drive.RegisteredSound"},
                                                                  {"parameter", new OrderedDictionary<String, Object>() {{"area",   ArgumentFormatter.FormatSoundStorageArea(parameter.Area)},
                                                                                                                         {"number", parameter.Number},
                                                                                                                         {"volume", parameter.Volume}}}});

            return this;
        }

        public MelodySpeakerBuilder ActionDriveOneTimeSound(MelodySpeaker.DriveOneTimeSoundParameter parameter)
        {
            dynamic contents = Command["contents"];

            // The source bytes are copied into an array and Base64-encoded so binary sound data is
            // carried as text; for example, bytes 0, 1, 2 become "AAEC".
            contents.Add(new OrderedDictionary<String, Object>() {{"method",    "Action.Drive.OneTimeSound"},
                                                                  {"parameter", new OrderedDictionary<String, Object>() {{"source", Convert.ToBase64String(parameter.Source.ToArray())},
                                                                                                                         {"volume", parameter.Volume}}}});

            return this;
        }
    }
}
