using System;

namespace PrinterPaperUtility.Enum
{
    public enum StarPrinterModel
    {
        /// <summary>
        /// GetValues sorts by unsigned value, so Unknown (-1) comes last.
        /// </summary>
        Unknown = -1,

        TSP100IV = 0, // 100IV
        mPOP = 1,     // mPOP

        mCPrint2 = 2, // mC-Print2
        mCPrint3 = 3, // mC-Print3
        mCLabel2 = 4, // mC-Label2
        mCLabel3 = 5, // mC-Label3

        BSC10II = 6  // BSC10 II
    }
}
