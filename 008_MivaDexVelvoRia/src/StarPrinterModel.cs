/*
 * Lists the printer models that StarPrinterInformation can report after a printer is opened.
 */
namespace MivaDex.VelvoRia
{
    /// <summary>
    /// Printer model detected at open (StarPrinterInformation.Model).
    /// </summary>
    public enum StarPrinterModel
    {
        /// <summary>
        /// As the first member, Unknown has the value 0, so it is what default(StarPrinterModel)
        /// and any uninitialised field of this type hold.
        /// </summary>
        Unknown,
        mCPrint2,
        mCPrint3,
        mCLabel2,
        mCLabel3,
        mCConnectDrawer,
        mPOP,
        TSP043,
        TSP100IIIW,
        TSP100IIILAN,
        TSP100IIIBI,
        TSP100IIIU,
        TSP100IIU_Plus,
        TSP100IV,
        TSP100IV_SK,
        TSP100LAN,
        TSP650II,
        TSP700II,
        TSP800II,
        TUP500,
        SP700,
        SMS210i,
        SMS230i,
        SMT300,
        SMT300i,
        SMT400i,
        SML200,
        SML300,
        SK12xx,
        SK13xx,
        BSC10,
        BSC10II,
        FVP10,
        CD5
    }
}
