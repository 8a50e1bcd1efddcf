namespace MigrationAssistant.Properties
{
    /// <summary>The strings of Resource.resx.</summary>
    internal class Resource
    {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;

        internal static global::System.Resources.ResourceManager ResourceManager =>
            resourceMan ?? (resourceMan = new global::System.Resources.ResourceManager("MigrationAssistant.Properties.Resource", typeof(Resource).Assembly));

        internal static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string String_Complete_Title => ResourceManager.GetString("String_Complete_Title", resourceCulture);

        internal static string String_Confirm_Title => ResourceManager.GetString("String_Confirm_Title", resourceCulture);

        internal static string String_Do_Not_Turn_Off_Printer => ResourceManager.GetString("String_Do_Not_Turn_Off_Printer", resourceCulture);

        internal static string String_Failure_Title => ResourceManager.GetString("String_Failure_Title", resourceCulture);

        internal static string String_Imported_successfully => ResourceManager.GetString("String_Imported_successfully", resourceCulture);

        internal static string String_Migration_Failure_Message => ResourceManager.GetString("String_Migration_Failure_Message", resourceCulture);

        internal static string String_Not_Installed_StarWindowsSoftware => ResourceManager.GetString("String_Not_Installed_StarWindowsSoftware", resourceCulture);

        internal static string String_Remove_Printer_Queue_Message => ResourceManager.GetString("String_Remove_Printer_Queue_Message", resourceCulture);

        internal static string String_Sending_data_message => ResourceManager.GetString("String_Sending_data_message", resourceCulture);

        internal static string String_Turn_On_Printer => ResourceManager.GetString("String_Turn_On_Printer", resourceCulture);
    }
}
