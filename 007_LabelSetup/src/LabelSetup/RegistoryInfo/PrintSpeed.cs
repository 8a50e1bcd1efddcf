/*
 * Holds the name string and four speed choices for this setting, with display text for each; any
 * value outside them shows as "Follow Printer Settings".
 */
using static System.Net.Mime.MediaTypeNames;

namespace LabelSetup.RegistoryInfo
{
    public static class PrintSpeed
    {
        public const string Key = "PrintSpeed";

        /// <summary>
        /// Values are 0 for FollowPrinterSettings, then 1 High, 2 Middle, 3 Low.
        /// </summary>
        public enum Property
        {
            FollowPrinterSettings,
            High,
            Middle,
            Low
        }

        public static string GetPropertyString(Property property)
        {
            switch (property)
            {
                case Property.FollowPrinterSettings:
                    return "Follow Printer Settings";
                case Property.High:
                    return "High";
                case Property.Middle:
                    return "Middle";
                case Property.Low:
                    return "Low";
                default:
                    return "Follow Printer Settings";
            }
        }
    }
}
