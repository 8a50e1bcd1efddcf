namespace USBSerialNumberSettingUtility.Properties
{
    /// <summary>The strings of Resources.resx.</summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;

        internal static global::System.Resources.ResourceManager ResourceManager =>
            resourceMan ?? (resourceMan = new global::System.Resources.ResourceManager("USBSerialNumberSettingUtility.Properties.Resources", typeof(Resources).Assembly));

        internal static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string String_Apply_Setting_Message => ResourceManager.GetString("String_Apply_Setting_Message", resourceCulture);

        internal static string String_Communication_Error => ResourceManager.GetString("String_Communication_Error", resourceCulture);

        internal static string String_Confirm => ResourceManager.GetString("String_Confirm", resourceCulture);

        internal static string String_Error => ResourceManager.GetString("String_Error", resourceCulture);

        internal static string String_Printer_Offline => ResourceManager.GetString("String_Printer_Offline", resourceCulture);

        internal static string String_ProgressBarTitle_Loading => ResourceManager.GetString("String_ProgressBarTitle_Loading", resourceCulture);

        internal static string String_ProgressBarTitle_Storing => ResourceManager.GetString("String_ProgressBarTitle_Storing", resourceCulture);

        internal static string String_Success => ResourceManager.GetString("String_Success", resourceCulture);

        internal static string String_Success_Description_New => ResourceManager.GetString("String_Success_Description_New", resourceCulture);
    }
}
