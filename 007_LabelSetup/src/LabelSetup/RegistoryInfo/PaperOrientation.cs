/*
 * Orientation values start at 1, so 0 is not a defined value.
 */
namespace LabelSetup.RegistoryInfo
{
    public static class PaperOrientation
    {
        public enum Property
        {
            Portrate = 1,
            Landscape = 2
        }
    }
}
