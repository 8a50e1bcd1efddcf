/*
 * Two paper kinds: continuous roll or die-cut labels.
 */
using System;

namespace PrinterPaperUtility.Enum
{
    internal enum PaperType
    {
        Continuous, //連続
        Diecut //ダイカット
    }
}
