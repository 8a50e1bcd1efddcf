// User settings of LabelSetup (Settings.settings): the chosen units, and whether the settings of an
// earlier install still have to be upgraded (MainWindowViewModel.InitializeProperties).
namespace LabelSetup.Properties
{
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool IsUnitsMm
        {
            get { return ((bool)(this["IsUnitsMm"])); }
            set { this["IsUnitsMm"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool NeedUpgrade
        {
            get { return ((bool)(this["NeedUpgrade"])); }
            set { this["NeedUpgrade"] = value; }
        }
    }
}
