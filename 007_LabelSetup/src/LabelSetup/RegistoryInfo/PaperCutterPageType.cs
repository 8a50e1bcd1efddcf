/*
 * Holds the name string and the three cutter choices for this setting, with their display text;
 * TearOff is absent here, and an unknown value shows as "No Cut".
 */
namespace LabelSetup.RegistoryInfo
{
    public static class PaperCutterPageType
    {
        public const string Key = "PaperCutterPageType";

        public enum Property
        {
            NoCut,
            PartialCut,
            FullCut,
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
                default:
                    return "No Cut";
            }
        }
    }
}
