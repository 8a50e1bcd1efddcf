/*
 * Holds the name string and choices for this setting and converts them to and from a stored
 * integer that is not the enum's own value. The 11 mm and 10 mm choices share stored value 1, so
 * reading it back needs the resolution flag to pick between them. Display text is also provided.
 */
namespace LabelSetup.RegistoryInfo
{
    public static class TopSearch
    {
        public const string Key = "TopSearch";

        public enum Property
        {
            FollowPrinterSettings,
            Mm11,
            Mm10,
            Mm3
        }

        /// <summary>
        /// Mm11 and Mm10 both give 1, so the stored value alone cannot tell them apart; unknown
        /// properties give 0.
        /// </summary>
        public static int GetRegistryValue(Property property)
        {
            switch (property)
            {
                case Property.FollowPrinterSettings:
                    return 0;
                case Property.Mm11:
                    return 1;
                case Property.Mm10:
                    return 1;
                case Property.Mm3:
                    return 2;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Example: 1 with is300Dpi true gives Mm10, and with false gives Mm11; a Mm10 saved as 1
        /// round-trips only when the flag matches. Values other than 1 and 2 give
        /// FollowPrinterSettings.
        /// </summary>
        public static Property GetProperty(int value, bool is300Dpi = false)
        {
            switch (value)
            {
                case 0:
                    return Property.FollowPrinterSettings;
                case 1:
                    return is300Dpi ? Property.Mm10 : Property.Mm11;
                case 2:
                    return Property.Mm3;
                default:
                    return Property.FollowPrinterSettings;
            }
        }

        public static string GetPropertyString(Property property)
        {
            switch (property)
            {
                case Property.FollowPrinterSettings:
                    return "Follow Printer Settings";
                case Property.Mm11:
                    return "11 mm";
                case Property.Mm10:
                    return "10 mm";
                case Property.Mm3:
                    return "3 mm";
                default:
                    return "Follow Printer Settings";
            }
        }
    }
}
