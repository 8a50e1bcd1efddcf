/*
 * Holds the name string and eight density levels for this setting, with display text for each; an
 * unknown value shows as "Follow Printer Settings".
 */
namespace LabelSetup.RegistoryInfo
{
    public static class PrintDensity
    {
        public const string Key = "PrintDensity";

        /// <summary>
        /// Declared order gives FollowPrinterSettings 0, Minus3 1 through Standard 4 and up to
        /// Plus3 7, so stored integers are offset from the labelled level.
        /// </summary>
        public enum Property
        {
            FollowPrinterSettings,
            Minus3,
            Minus2,
            Minus1,
            Standard,
            Plus1,
            Plus2,
            Plus3
        }

        public static string GetPropertyString(Property property)
        {
            switch (property)
            {
                case Property.FollowPrinterSettings:
                    return "Follow Printer Settings";
                case Property.Minus3:
                    return "-3";
                case Property.Minus2:
                    return "-2";
                case Property.Minus1:
                    return "-1";
                case Property.Standard:
                    return "Standard";
                case Property.Plus1:
                    return "+1";
                case Property.Plus2:
                    return "+2";
                case Property.Plus3:
                    return "+3";
                default:
                    return "Follow Printer Settings";
            }
        }
    }
}
