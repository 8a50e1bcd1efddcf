using System.Reflection;

namespace Bluetooth_Utility_WPF
{
    public static class Util
    {
        /// <summary>The host program's title (its AssemblyTitle), else this window's own name.</summary>
        public static string GetApplicationTitle()
        {
            string title = Assembly.GetEntryAssembly()?.GetCustomAttribute<AssemblyTitleAttribute>()?.Title;
            return string.IsNullOrEmpty(title) ? "Bluetooth Utility" : title;
        }
    }
}
