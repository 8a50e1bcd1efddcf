/*
 * Holds the registry root and the value names that SetPrinterDriver in
 * PrinterDriverRegistryDataControl writes under a print queue's PrinterDriverData key. The class
 * has no state or methods. Each name constant's text equals its identifier, so renaming a constant
 * alone leaves the name stored in the registry unchanged.
 */
using Registry = Microsoft.Win32.Registry;
using RegistryValueKind = Microsoft.Win32.RegistryValueKind;
using PlumberRegistry = MivaDex.Helpers.Registry;

namespace MigrationAssistant
{
    internal class PrinterDriverValues
    {
        /// <summary>
        /// The full path joins this root, the queue name and REGKEY_PRINTER_DRIVER_DATA with
        /// backslashes. For example, queue "Front" gives
        /// SYSTEM\ControlSet001\Control\Print\Printers\Front\PrinterDriverData. The root names
        /// ControlSet001 directly rather than CurrentControlSet.
        /// </summary>
        public const string REGKEY_PRINTERS = @"SYSTEM\ControlSet001\Control\Print\Printers";
        public const string REGKEY_PRINTER_DRIVER_DATA = "PrinterDriverData";

        public const string Buzzer1OffTime = "Buzzer1OffTime";
        public const string Buzzer1OnTime = "Buzzer1OnTime";
        public const string Buzzer1Repeat = "Buzzer1Repeat";
        public const string Buzzer2OffTime = "Buzzer2OffTime";
        public const string Buzzer2OnTime = "Buzzer2OnTime";
        public const string Buzzer2Repeat = "Buzzer2Repeat";
        public const string CashDrawer1PulseWidth = "CashDrawer1PulseWidth";
        public const string CashDrawer2PulseWidth = "CashDrawer2PulseWidth";
        public const string DataTreatmentRecover = "DataTreatmentRecover";
        /// <summary>
        /// SetPrinterDriver writes the melody speaker and NV logo names with fixed numbers, not
        /// values taken from any setting.
        /// </summary>
        public const string MelodySpeakerRepeat = "MelodySpeakerRepeat";
        public const string MelodySpeakerSoundArea = "MelodySpeakerSoundArea";
        public const string MelodySpeakerSoundNumber = "MelodySpeakerSoundNumber";
        public const string MelodySpeakerSoundVolume = "MelodySpeakerSoundVolume";
        public const string NvLogoDocBottomNumber = "NvLogoDocBottomNumber";
        public const string NvLogoDocBottomPosition = "NvLogoDocBottomPosition";
        public const string NvLogoDocTopNumber = "NvLogoDocTopNumber";
        public const string NvLogoDocTopPosition = "NvLogoDocTopPosition";
        public const string NvLogoPageBottomNumber = "NvLogoPageBottomNumber";
        public const string NvLogoPageBottomPosition = "NvLogoPageBottomPosition";
        public const string NvLogoPageTopNumber = "NvLogoPageTopNumber";
        public const string NvLogoPageTopPosition = "NvLogoPageTopPosition";
        public const string PaperCutterDocType = "PaperCutterDocType";
        public const string PaperCutterPageType = "PaperCutterPageType";
        public const string PeripheralUnit1Timing = "PeripheralUnit1Timing";
        public const string PeripheralUnit1Type = "PeripheralUnit1Type";
        public const string PeripheralUnit2Timing = "PeripheralUnit2Timing";
        public const string PeripheralUnit2Type = "PeripheralUnit2Type";
        public const string PrintDensity = "PrintDensity";
        public const string PrintSpeed = "PrintSpeed";
        public const string ScalingFactor = "ScalingFactor";
        public const string ScalingWidth = "ScalingWidth";
        public const string SoftLogoDocBottom = "SoftLogoDocBottom";
        public const string SoftLogoDocTop = "SoftLogoDocTop";
        public const string SoftLogoGenerate = "SoftLogoGenerate";
        public const string SoftLogoPageBottom = "SoftLogoPageBottom";
        public const string SoftLogoPageTop = "SoftLogoPageTop";
        public const string VerticalMount = "VerticalMount";
        /// <summary>
        /// FeatureKeyword is the only name written with Binary kind; FeatureKeywordSize holds that
        /// block's byte length as a DWORD.
        /// </summary>
        public const string FeatureKeyword = "FeatureKeyword";
        public const string FeatureKeywordSize = "FeatureKeywordSize";
    }
}
