/*
 * Swaps in a Japanese resource dictionary at startup when the UI culture is ja-JP; other cultures
 * keep whatever dictionary is already loaded.
 */
using System.Windows;
using System.Globalization;

namespace LabelSetup
{
    public class AppSettings
    {
        public static void RestoreSettings()
        {
            SetCulture();
        }

        private static void SetCulture()
        {
            // The exact name match means a culture such as "ja" on its own is not switched.
            if (CultureInfo.CurrentUICulture.Name.Equals("ja-JP") == false)
                return;

            ResourceDictionary resourceDict = new();
            resourceDict.Source = new System.Uri(@"/Resources/ResourceDictionary." + CultureInfo.CurrentUICulture.Name + ".xaml",
                System.UriKind.Relative);
            // Replaces the entry at index 0 rather than adding a new one, so MergedDictionaries
            // must already hold at least one dictionary or this indexer throws.
            Application.Current.Resources.MergedDictionaries[0] = resourceDict;
        }
    }
}
