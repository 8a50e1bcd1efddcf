/*
 * Holds the name string and the four cutter choices for this setting, with display text for each;
 * an unknown value shows as "Partial Cut", unlike PaperCutterPageType, whose fallback is "No Cut".
 */
using static System.Net.Mime.MediaTypeNames;

namespace LabelSetup.RegistoryInfo
{
    public static class PaperCutterDocType
    {
        public const string Key = "PaperCutterDocType";

        /// <summary>
        /// Values run from 0 for NoCut to 3 for TearOff in declared order.
        /// </summary>
        public enum Property
        {
            NoCut,
            PartialCut,
            FullCut,
            TearOff
        }

        public static string GetPropertyString(Property property)
        {
            switch (property)
            {
                case Property.NoCut:
                    return "No Cut";
                case Property.PartialCut:
                    return "Partial Cut";
                case Property.FullCut:
                    return "Full Cut";
                case Property.TearOff:
                    return "Tear Off";
                default:
                    return "Partial Cut";
            }
        }
    }
}
