/*
 * Holds the name string and the off/on choice for this setting, with display text; any value
 * outside the two shows as "Disable".
 */
namespace LabelSetup.RegistoryInfo
{
    public static class VerticalMount
    {
        public const string Key = "VerticalMount";

        public enum Property
        {
            Disable,
            Enable
        }

        public static string GetPropertyString(Property property)
        {
            switch (property)
            {
                case Property.Disable:
                    return "Disable";
                case Property.Enable:
                    return "Enable";
                default:
                    return "Disable";
            }
        }
    }
}
