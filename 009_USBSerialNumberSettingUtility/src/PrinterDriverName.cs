/*
 * Holds the driver names that the form compares with queue drivers to choose a settings path and
 * that the configuration writer uses to pick a device name. Both compare them upper-cased, so the
 * case of a value does not matter, but any other change to the text stops that model from
 * matching.
 */
namespace USBSerialNumberSettingUtility
{
    public static class PrinterDriverName
    {
        public static readonly string TSP100IV = "Star TSP100";
        public static readonly string MCP2 = "Star MCP21/20";
        public static readonly string MCP30 = "Star MCP30";
        public static readonly string MCP31 = "Star MCP31";
        public static readonly string POP10 = "Star POP10";
        public static readonly string MCL21 = "Star MCL21";
        public static readonly string MCL32 = "Star MCL32";
        public static readonly string BSC10II = "Star BSC10II";
        public static readonly string SK1_211_221 = "Sanei SK1-211/221";
        public static readonly string SK1_211_221_Presenter = "Sanei SK1-211/221 Presenter";
        public static readonly string SK1_311_321 = "Sanei SK1-311/321";
        public static readonly string SK1_311_321_Presenter = "Sanei SK1-311 Presenter";
        public static readonly string SK1_41 = "Sanei SK1-41";
        public static readonly string SK1_41_Presenter = "Sanei SK1-41 Presenter";
        public static readonly string SK5_31_Presenter = "Sanei SK5-31 Presenter";
        public static readonly string mC_Connect_Drawer = "mC-Connect Drawer";
    }
}
