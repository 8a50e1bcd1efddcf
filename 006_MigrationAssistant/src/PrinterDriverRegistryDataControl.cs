/*
 * Turns migrated printer settings, given as text labels, into integer and binary registry values
 * and writes them under one print queue's keys in HKEY_LOCAL_MACHINE. A caller builds one instance
 * per queue name, then calls SetPrinterDriver. That method fills the private properties through
 * ConvertPrinterDriverData and then writes three batches under PrinterDriverData: DWORD settings,
 * the binary FeatureKeyword block, and its size. SetAutoRetrySetting works the same way on its
 * own, mapping one label to 0 or 1 and writing it to two values. Conversion runs before any
 * registry access, so an unknown label throws and nothing is written for that call.
 */
using System.Collections;
using System.Collections.Generic;
using Registry = Microsoft.Win32.Registry;
using RegistryValueKind = Microsoft.Win32.RegistryValueKind;
using PlumberRegistry = MivaDex.Helpers.Registry;

namespace MigrationAssistant
{
    internal class PrinterDriverRegistryDataControl
    {
        /// <summary>
        /// Inserted verbatim between backslashes in every key path this class writes, so a name
        /// that contains a backslash adds extra levels to the path.
        /// </summary>
        private string PrinterQueueName { get; set; }
        private int PrintSpeed { get; set; }
        private int PrintDensity { get; set; }
        private int VerticalMount { get; set; }
        private int SoftLogoDocTop { get; set; }
        private int SoftLogoDocBottom { get; set; }
        private int SoftLogoPageTop { get; set; }
        private int SoftLogoPageBottom { get; set; }
        private int PaperCutterPageType { get; set; }
        /// <summary>
        /// The initializers matter because the conversion never assigns some of these properties.
        /// DataTreatmentRecover stays 1 and CashDrawer2PulseWidth stays 200. PaperCutterDocType
        /// starts at 1, matching its null fallback in ConvertPrinterDriverData.
        /// </summary>
        private int PaperCutterDocType { get; set; } = 1;
        private int PeripheralUnit1Type { get; set; }
        private int PeripheralUnit2Type { get; set; }
        private int PeripheralUnit1Timing { get; set; }
        private int DataTreatmentRecover { get; set; } = 1;
        private int CashDrawer1PulseWidth { get; set; }
        private int CashDrawer2PulseWidth { get; set; } = 200;
        private int Buzzer1OnTime { get; set; }
        private int Buzzer1OffTime { get; set; }
        private int Buzzer1Repeat { get; set; }
        private int PeripheralUnit2Timing { get; set; }
        private int Buzzer2OnTime { get; set; }
        private int Buzzer2OffTime { get; set; }
        private int Buzzer2Repeat { get; set; }
        private int AutoRetry { get; set; }
        /// <summary>
        /// Binary block written as the FeatureKeyword value; its byte length is kept beside it and
        /// written as a separate DWORD.
        /// </summary>
        private byte[] FutureKeyWord { get; set; }
        private int FutureKeyWordSize { get; set; }

        public PrinterDriverRegistryDataControl(string printerQueueName)
        {
            PrinterQueueName = printerQueueName;
        }

        /// <summary>
        /// Maps each text label to the integer the driver registry expects, using one lookup table
        /// per setting. A null label takes a fixed default; any other label must match a table key
        /// exactly, including case. Otherwise the indexer throws KeyNotFoundException. In that
        /// case, properties assigned earlier in the method keep their new values and later ones
        /// keep their old ones.
        /// </summary>
        private void ConvertPrinterDriverData(PrinterDriverSettings printer_driver_settings, LogoSettings logo_settings, Configuration configuration)
        {
            Dictionary<string, int> speedDictionary = new Dictionary<string, int>{
                {"high", 0},
                {"middle", 1},
                {"low", 2}
            };
            // Null means the same as "high" (0); for example "middle" gives 1.
            PrintSpeed = (configuration.print_speed == null) ? 0 : speedDictionary[configuration.print_speed];

            Dictionary<string, int> densityDictionary = new Dictionary<string, int>{
                {"130%", 6},
                {"120%", 5},
                {"110%", 4},
                {"100%", 3},
                {"90%", 2},
                {"80%", 1},
                {"70%", 0}
            };
            // Density labels run from "70%" at 0 to "130%" at 6 in 10% steps, so "110%" gives 4;
            // null gives 3, the same as "100%".
            PrintDensity = (configuration.print_density == null) ? 3 : densityDictionary[configuration.print_density];

            Dictionary<string, int> mountDictionary = new Dictionary<string, int>{
                {"false", 0},
                {"true", 1}
            };
            // reverse_printing is matched as text, so only lowercase "true" and "false" are
            // accepted; "True" throws.
            VerticalMount = (configuration.reverse_printing == null) ? 0 : mountDictionary[configuration.reverse_printing];

            Dictionary<string, int> printModeDictionary = new Dictionary<string, int>{
                {"all", 1},
                {"cycle", 3}
            };
            // Only the document top and bottom logo modes come from the settings. A null mode
            // gives 0, a value no label maps to, while "all" gives 1 and "cycle" gives 3.
            SoftLogoDocTop = (logo_settings.print_mode_top == null) ? 0 : printModeDictionary[logo_settings.print_mode_top];
            SoftLogoDocBottom = (logo_settings.print_mode_bottom == null) ? 0 : printModeDictionary[logo_settings.print_mode_bottom];

            Dictionary<string, int> cutterTypeDictionary = new Dictionary<string, int>{
                {"NoCut", 0},
                {"PartialCut", 1},
                {"NoFeedPartialCut", 7}
            };
            PaperCutterPageType = (printer_driver_settings.page_cut_type == null) ? 0 : cutterTypeDictionary[printer_driver_settings.page_cut_type];
            // A missing document cut defaults to 1 (PartialCut) and a missing page cut to 0
            // (NoCut); "NoFeedPartialCut" gives 7.
            PaperCutterDocType = (printer_driver_settings.doc_cut_type == null) ? 1 : cutterTypeDictionary[printer_driver_settings.doc_cut_type];

            Dictionary<string, int> unitTypeDictionary = new Dictionary<string, int>{
                {"CashDrawer", 0},
                {"Buzzer", 1}
            };
            // Both units take their type from the single peripheral_unit_type setting, so the two
            // written types are always equal.
            PeripheralUnit1Type = (printer_driver_settings.peripheral_unit_type == null) ? 0 : unitTypeDictionary[printer_driver_settings.peripheral_unit_type];
            PeripheralUnit2Type = (printer_driver_settings.peripheral_unit_type == null) ? 0 : unitTypeDictionary[printer_driver_settings.peripheral_unit_type];

            Dictionary<string, int> pulseDictionary = new Dictionary<string, int>{
                {"10millis", 10},
                {"100millis", 100},
                {"200millis", 200},
                {"300millis", 300},
                {"400millis", 400},
                {"500millis", 500},
                {"600millis", 600},
                {"700millis", 700},
                {"800millis", 800},
                {"900millis", 900},
                {"1000millis", 1000},
                {"1100millis", 1100},
                {"1200millis", 1200}
            };
            // Only drawer 1's pulse width is converted; a label such as "300millis" gives 300, and
            // null gives 200.
            CashDrawer1PulseWidth = (printer_driver_settings.cash_drawer1_pulse_width == null) ? 200 : pulseDictionary[printer_driver_settings.cash_drawer1_pulse_width];

            Dictionary<string, int> timingDictionary = new Dictionary<string, int>{
                {"NoUse", 0},
                {"DocumentTop", 1},
                {"PageTop", 2},
                {"PageBottom", 3},
                {"DocumentBottom", 4}
            };
            // Timing labels give 0 to 4 in the table's order; null gives 0, the same as "NoUse".
            PeripheralUnit1Timing = (printer_driver_settings.peripheral_unit1_print == null) ? 0 : timingDictionary[printer_driver_settings.peripheral_unit1_print];
            PeripheralUnit2Timing = (printer_driver_settings.peripheral_unit2_print == null) ? 0 : timingDictionary[printer_driver_settings.peripheral_unit2_print];

            Dictionary<string, int> buzzerOnTimeDictionary = new Dictionary<string, int>{
                {"20millis", 20},
                {"40millis", 40},
                {"100millis", 100},
                {"200millis", 200},
                {"500millis", 500},
                {"1000millis", 1000},
                {"2000millis", 2000},
                {"5000millis", 5000}
            };
            Buzzer1OnTime = (printer_driver_settings.buzzer1_on_time == null) ? 20 : buzzerOnTimeDictionary[printer_driver_settings.buzzer1_on_time];
            Buzzer2OnTime = (printer_driver_settings.buzzer2_on_time == null) ? 20 : buzzerOnTimeDictionary[printer_driver_settings.buzzer2_on_time];

            // Off times are looked up in the on-time table, so they accept the same eight labels;
            // both default to 20 when null.
            Buzzer1OffTime = (printer_driver_settings.buzzer1_off_time == null) ? 20 : buzzerOnTimeDictionary[printer_driver_settings.buzzer1_off_time];
            Buzzer2OffTime = (printer_driver_settings.buzzer2_off_time == null) ? 20 : buzzerOnTimeDictionary[printer_driver_settings.buzzer2_off_time];

            Dictionary<string, int> buzzerRepeatDictionary = new Dictionary<string, int>{
                {"1times", 1},
                {"2times", 2},
                {"3times", 3},
                {"5times", 5},
                {"10times", 10},
                {"15times", 15},
                {"20times", 20}
            };
            // Repeat labels map to their count, e.g. "5times" gives 5; null gives 1.
            Buzzer1Repeat = (printer_driver_settings.buzzer1_repeat_print == null) ? 1 : buzzerRepeatDictionary[printer_driver_settings.buzzer1_repeat_print];
            Buzzer2Repeat = (printer_driver_settings.buzzer2_repeat_print == null) ? 1 : buzzerRepeatDictionary[printer_driver_settings.buzzer2_repeat_print];

            // Two fixed byte blocks that share their first 28 bytes and differ after that; the
            // receipt block is 39 bytes long and the ticket block 38.
            byte[] recordPrintModeRasterReceiptType = {
                0x50, 0x72, 0x69, 0x6e, 0x74, 0x4d, 0x6f, 0x64, 0x65, 0x00,
                0x52, 0x61, 0x73, 0x74, 0x65, 0x72, 0x00, 0x0a,
                0x50, 0x61, 0x70, 0x65, 0x72, 0x54, 0x79, 0x70, 0x65, 0x00,
                0x52, 0x65, 0x63, 0x65, 0x69, 0x70, 0x74, 0x00, 0x0a, 0x00, 0x00
            };
            byte[] recordPrintModeRasterTicketType = {
                0x50, 0x72, 0x69, 0x6e, 0x74, 0x4d, 0x6f, 0x64, 0x65, 0x00,
                0x52, 0x61, 0x73, 0x74, 0x65, 0x72, 0x00, 0x0a,
                0x50, 0x61, 0x70, 0x65, 0x72, 0x54, 0x79, 0x70, 0x65, 0x00,
                0x54, 0x69, 0x63, 0x6b, 0x65, 0x74, 0x00, 0x0a, 0x00, 0x00
            };
            Dictionary<string, byte[]> paperTypeDictionary = new Dictionary<string, byte[]>{
                {"Receipt", recordPrintModeRasterReceiptType},
                {"Ticket", recordPrintModeRasterTicketType}
            };
            // A null paper type falls back to the receipt block; "Receipt" and "Ticket" are the
            // only labels accepted.
            FutureKeyWord = (printer_driver_settings.papar_type == null) ? recordPrintModeRasterReceiptType : paperTypeDictionary[printer_driver_settings.papar_type];

            // The size follows whichever block was chosen: 39 for receipt, 38 for ticket.
            FutureKeyWordSize = FutureKeyWord.Length;
        }

        /// <summary>
        /// Converts first, so a bad label throws before any key is created or written. It then
        /// creates the queue's PrinterDriverData key and writes to it in three calls, because each
        /// WriteKeyValues call applies one value kind to its whole table.
        /// </summary>
        internal void SetPrinterDriver(PrinterDriverSettings printer_driver_settings, LogoSettings logo_settings, Configuration configuration)
        {
            ConvertPrinterDriverData(printer_driver_settings, logo_settings, configuration);

            PlumberRegistry.IRegistryPlumber my_client = PlumberRegistry.Factory.I.New_RegistryPlumber();
            my_client.CreateKey(Registry.LocalMachine, PrinterDriverValues.REGKEY_PRINTERS + "\\" + PrinterQueueName + "\\" + PrinterDriverValues.REGKEY_PRINTER_DRIVER_DATA);

            // DWORD batch: the converted properties plus fixed numbers for the melody speaker, NV
            // logo slots, scaling and soft-logo generation, which no setting changes.
            var samplesDict = new Hashtable();
            samplesDict[PrinterDriverValues.Buzzer1OffTime] = Buzzer1OffTime;
            samplesDict[PrinterDriverValues.Buzzer1OnTime] = Buzzer1OnTime;
            samplesDict[PrinterDriverValues.Buzzer1Repeat] = Buzzer1Repeat;
            samplesDict[PrinterDriverValues.Buzzer2OffTime] = Buzzer2OffTime;
            samplesDict[PrinterDriverValues.Buzzer2OnTime] = Buzzer2OnTime;
            samplesDict[PrinterDriverValues.Buzzer2Repeat] = Buzzer2Repeat;
            samplesDict[PrinterDriverValues.CashDrawer1PulseWidth] = CashDrawer1PulseWidth;
            samplesDict[PrinterDriverValues.CashDrawer2PulseWidth] = CashDrawer2PulseWidth;
            samplesDict[PrinterDriverValues.DataTreatmentRecover] = DataTreatmentRecover;
            samplesDict[PrinterDriverValues.MelodySpeakerRepeat] = 1;
            samplesDict[PrinterDriverValues.MelodySpeakerSoundArea] = 1;
            samplesDict[PrinterDriverValues.MelodySpeakerSoundNumber] = 0;
            samplesDict[PrinterDriverValues.MelodySpeakerSoundVolume] = 6;
            samplesDict[PrinterDriverValues.NvLogoDocBottomNumber] = 1;
            samplesDict[PrinterDriverValues.NvLogoDocBottomPosition] = 0;
            samplesDict[PrinterDriverValues.NvLogoDocTopNumber] = 1;
            samplesDict[PrinterDriverValues.NvLogoDocTopPosition] = 0;
            samplesDict[PrinterDriverValues.NvLogoPageBottomNumber] = 1;
            samplesDict[PrinterDriverValues.NvLogoPageBottomPosition] = 0;
            samplesDict[PrinterDriverValues.NvLogoPageTopNumber] = 1;
            samplesDict[PrinterDriverValues.NvLogoPageTopPosition] = 0;
            samplesDict[PrinterDriverValues.PaperCutterDocType] = PaperCutterDocType;
            samplesDict[PrinterDriverValues.PaperCutterPageType] = PaperCutterPageType;
            samplesDict[PrinterDriverValues.PeripheralUnit1Timing] = PeripheralUnit1Timing;
            samplesDict[PrinterDriverValues.PeripheralUnit1Type] = PeripheralUnit1Type;
            samplesDict[PrinterDriverValues.PeripheralUnit2Timing] = PeripheralUnit2Timing;
            samplesDict[PrinterDriverValues.PeripheralUnit2Type] = PeripheralUnit2Type;
            samplesDict[PrinterDriverValues.PrintDensity] = PrintDensity;
            samplesDict[PrinterDriverValues.PrintSpeed] = PrintSpeed;
            samplesDict[PrinterDriverValues.ScalingFactor] = 100;
            samplesDict[PrinterDriverValues.ScalingWidth] = 0;
            samplesDict[PrinterDriverValues.SoftLogoDocBottom] = SoftLogoDocBottom;
            samplesDict[PrinterDriverValues.SoftLogoDocTop] = SoftLogoDocTop;
            samplesDict[PrinterDriverValues.SoftLogoGenerate] = 0;
            // Page-level soft logo values are written as literal 0 here rather than taken from
            // SoftLogoPageTop and SoftLogoPageBottom.
            samplesDict[PrinterDriverValues.SoftLogoPageBottom] = 0;
            samplesDict[PrinterDriverValues.SoftLogoPageTop] = 0;
            samplesDict[PrinterDriverValues.VerticalMount] = VerticalMount;
            my_client.WriteKeyValues(Registry.LocalMachine, PrinterDriverValues.REGKEY_PRINTERS + "\\" + PrinterQueueName + "\\" + PrinterDriverValues.REGKEY_PRINTER_DRIVER_DATA, samplesDict, RegistryValueKind.DWord);

            var dicDataBinary = new Hashtable();
            dicDataBinary[PrinterDriverValues.FeatureKeyword] = FutureKeyWord;
            // The binary block needs its own call with Binary kind, and its length follows in a
            // separate DWORD call.
            my_client.WriteKeyValues(Registry.LocalMachine, PrinterDriverValues.REGKEY_PRINTERS + "\\" + PrinterQueueName + "\\" + PrinterDriverValues.REGKEY_PRINTER_DRIVER_DATA, dicDataBinary, RegistryValueKind.Binary);

            var sizeDic = new Hashtable();
            sizeDic[PrinterDriverValues.FeatureKeywordSize] = FutureKeyWordSize;
            my_client.WriteKeyValues(Registry.LocalMachine, PrinterDriverValues.REGKEY_PRINTERS + "\\" + PrinterQueueName + "\\" + PrinterDriverValues.REGKEY_PRINTER_DRIVER_DATA, sizeDic, RegistryValueKind.DWord);

        }

        /// <summary>
        /// Maps "AutoRetry" to 1 and "ETBEnabled" to 0. The dictionary indexer throws
        /// KeyNotFoundException for any other label and ArgumentNullException for null.
        /// </summary>
        private void ConvertAutoRetrySetting(string autoRetrySetting)
        {
            Dictionary<string, int> autoRetryDictionary = new Dictionary<string, int>{
                {"AutoRetry", 1},
                {"ETBEnabled", 0}
            };
                AutoRetry = autoRetryDictionary[autoRetrySetting];
        }

        /// <summary>
        /// Writes under SOFTWARE\...\Print\Printers, a different root from the SYSTEM\ControlSet001
        /// path that SetPrinterDriver uses. The two methods share no property between them, so they
        /// can be called in either order.
        /// </summary>
        internal void SetAutoRetrySetting(string autoRetrySetting)
        {
            ConvertAutoRetrySetting(autoRetrySetting);

            PlumberRegistry.IRegistryPlumber my_client = PlumberRegistry.Factory.I.New_RegistryPlumber();
            my_client.CreateKey(Registry.LocalMachine, @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\Print\Printers\" + PrinterQueueName);

            var samplesDict = new Hashtable();
            // Both values receive the same flag, so "AutoRetry" sets both to 1 and "ETBEnabled"
            // sets both to 0.
            samplesDict["AutoRestartFailedJobs"] = AutoRetry;
            samplesDict["DoCheckedBlockPrinting"] = AutoRetry;
            my_client.WriteKeyValues(Registry.LocalMachine, @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\Print\Printers\" + PrinterQueueName, samplesDict, RegistryValueKind.DWord);
        }
    }
}
