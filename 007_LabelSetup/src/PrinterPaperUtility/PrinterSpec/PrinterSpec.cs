/*
 * Holds a fixed table of label-printer capabilities keyed by StarPrinterModel, built once in the
 * static constructor and exposed through SpecDictionary. The detection methods compare a driver or
 * model name against each spec's PrinterDriverModel array to choose the model key, and return
 * Unknown when nothing matches. DetectModelByPrinterQueueName first scans the local print server,
 * uses IsSupportedPrinterQueue to filter the queues, and reads the model name through
 * PrinterManager. Instance fields hold defaults that a table entry keeps wherever its initializer
 * does not set a value.
 */
using PrinterPaperUtility.Enum;
using PrinterPaperUtility.Win32Spooler;
using System.Collections.Generic;
using System.Linq;
using System.Printing;
using RegistoryInfo = LabelSetup.RegistoryInfo;

namespace PrinterPaperUtility.PrinterSpec
{
    class PrinterSpec
    {
        /// <summary>
        /// Driver names compared exactly against PrintQueue.QueueDriver.Name and stored in the spec
        /// entries' PrinterDriverModel arrays.
        /// </summary>
        private const string POP10 = "Star POP10";
        private const string MCP20 = "Star MCP21/20";
        private const string MCP30 = "Star MCP30";
        private const string MCP31 = "Star MCP31";

        private const string MCL21 = "Star MCL21";
        private const string MCL32 = "Star MCL32";

        private const string TSP100IV = "Star TSP100";
        private const string BSC10II = "Star BSC10II";

        /// <summary>
        /// LINQ Contains uses the default string equality, so the match is ordinal and
        /// case-sensitive. A queue whose driver name differs by any character, such as "Star MCL21
        /// " with a trailing space, is not supported.
        /// </summary>
        private static string[] SupportedPrinterQueueNames = new string[]
        {
            MCL21, MCL32
        };

        public static bool IsSupportedPrinterQueue(PrintQueue printerQueue)
        {
            // printerQueue and its QueueDriver are dereferenced without a check, so the caller
            // must pass a queue whose driver can be read.
            return SupportedPrinterQueueNames.Contains(printerQueue.QueueDriver.Name);
        }

        public static StarPrinterModel DetectModelByPrintQueue(PrintQueue printQueue)
        {
            var model = StarPrinterModel.Unknown;
            // Every entry is visited with no break, so if two specs listed the same driver name,
            // the last one enumerated would win. The two entries here use distinct names, so at
            // most one matches. Example: the driver "Star MCL21" matches only the mCLabel2 entry.
            foreach (var pair in SpecDictionary)
            {
                // The null-conditional chain guards a null spec or a null name array, and "==
                // true" turns the resulting null into false.
                if (pair.Value?.PrinterDriverModel?.Contains(printQueue.QueueDriver.Name) == true)
                {
                    model = pair.Key;
                }
            }
            return model;
        }

        /// <summary>
        /// Works in two phases. It first resolves the queue name to a model name through
        /// PrinterManager, then looks that model name up in SpecDictionary the same way
        /// DetectModelByPrintQueue does.
        /// </summary>
        public static StarPrinterModel DetectModelByPrinterQueueName(string printQueueName)
        {
            var model = StarPrinterModel.Unknown;
            // If no queue matches, this stays empty and the second loop searches the spec arrays
            // for the empty string. Both entries set explicit names, so the result is then
            // Unknown.
            string modelName = "";
            // A new PrintServer with no arguments refers to the local print server, and
            // GetPrintQueues enumerates its queues.
            var printServer = new PrintServer();
            var queues = printServer.GetPrintQueues();
            foreach (var queue in queues)
            {
                PrinterManager printerManager;
                // Filtering here means a PrinterManager is built only for queues whose driver name
                // is in SupportedPrinterQueueNames.
                if (IsSupportedPrinterQueue(queue))
                {
                    printerManager = new PrinterManager(queue);
                    // string.Equals is ordinal and case-sensitive. The first queue whose
                    // printerName matches ends the scan through the break.
                    if (printerManager.printerName.Equals(printQueueName))
                    {
                        modelName = printerManager.modelName;
                        break;
                    }
                }
            }

            // Matches the model name reported by PrinterManager, not the queue's driver name,
            // against each spec's name array.
            foreach (var pair in SpecDictionary)
            {
                if (pair.Value?.PrinterDriverModel?.Contains(modelName) == true)
                {
                    model = pair.Key;
                }
            }
            return model;
        }

        /// <summary>
        /// The default single empty entry is replaced by both table entries.
        /// </summary>
        public string[] PrinterDriverModel = { "" };
        /// <summary>
        /// Assigned only at the end of the static constructor.
        /// </summary>
        public static readonly Dictionary<StarPrinterModel, PrinterSpec> SpecDictionary;

        public double DefaultPrintableWidth;                                // 標準印刷幅
        /// <summary>
        /// Both entries keep the default width between the minimum and maximum. For mCLabel3 that
        /// is 72 mm within 15 to 104.1 mm, and for mCLabel2 it is 48.7 mm within 15 to 72 mm.
        /// </summary>
        public double MaximumPrintableWidth;               // 最大印刷可能幅 mm 
        public double MinimumPribtaleWidth;                // 最小印刷可能幅 mm
        /// <summary>
        /// Both entries set the same height range, 15 to 3003 mm.
        /// </summary>
        public double MaximumPrintableHeigjht;              // 最大印刷可能高さ mm
        public double MinimumPrintableHeight;                       // 最小印刷可能高さ mm
        public string DefaultPaperName;                              // 標準用紙名
        /// <summary>
        /// The defaults on this and the following list fields apply only when an entry's
        /// initializer omits that field. Both entries here set all of them.
        /// </summary>
        public PaperType[] SupportPaperTypes = { PaperType.Diecut};                 // 対応用紙形
        /// <summary>
        /// Each list gives the registry option values offered for a setting. The defaults are a
        /// single conservative choice.
        /// </summary>
        public List<RegistoryInfo.PaperCutterPageType.Property> PaperCutterPageTypeProperties = new List<RegistoryInfo.PaperCutterPageType.Property>()
        {
            RegistoryInfo.PaperCutterPageType.Property.PartialCut,
        };
        public List<RegistoryInfo.PaperCutterDocType.Property> PaperCutterPageDocProperties = new List<RegistoryInfo.PaperCutterDocType.Property>()
        {
            RegistoryInfo.PaperCutterDocType.Property.PartialCut,
        };
        /// <summary>
        /// In the entries, the top-search choices differ by model: mCLabel3 offers Mm11 and
        /// mCLabel2 offers Mm10, and both offer Mm3.
        /// </summary>
        public List<RegistoryInfo.TopSearch.Property> TopSearchProperties = new List<RegistoryInfo.TopSearch.Property>()
        {
            RegistoryInfo.TopSearch.Property.FollowPrinterSettings,
        };
        public List<RegistoryInfo.PrintDensity.Property> PrintDensityProperties = new List<RegistoryInfo.PrintDensity.Property>()
        {
            RegistoryInfo.PrintDensity.Property.Standard,
        };
        public List<RegistoryInfo.PrintSpeed.Property> PrintSpeedProperties = new List<RegistoryInfo.PrintSpeed.Property>()
        {
            RegistoryInfo.PrintSpeed.Property.FollowPrinterSettings,
        };
        public List<LabelSetup.Enum.PaperRotation.Property> PaperRotationProperties = new List<LabelSetup.Enum.PaperRotation.Property>()
        {
            LabelSetup.Enum.PaperRotation.Property.Degree0,
        };
        /// <summary>
        /// Defaults to false. Only the mCLabel2 entry sets it to true.
        /// </summary>
        public bool Is300Dpi;
        /// <summary>
        /// The runtime runs the static constructor once, before SpecDictionary or any static method
        /// is first used. The table is filled in a local dictionary and published in a single
        /// assignment. Dictionary.Add throws on a duplicate key, so adding a second entry for the
        /// same model would fail type initialization.
        /// </summary>
        static PrinterSpec()
        {
            var tempSpecDictionary = new Dictionary<StarPrinterModel, PrinterSpec>();
            // mCLabel3 (driver MCL32) offers continuous and die-cut paper, three page-cut and four
            // document-cut modes, eight density levels and four speed choices. It also supports
            // all four rotations.
            tempSpecDictionary.Add(
                StarPrinterModel.mCLabel3,
                new PrinterSpec()
                {
                    PrinterDriverModel = new string[] { MCL32 },
                    DefaultPrintableWidth = 72,
                    MaximumPrintableWidth = 104.1,
                    MinimumPribtaleWidth = 15,
                    MaximumPrintableHeigjht = 3003,
                    MinimumPrintableHeight = 15,
                    DefaultPaperName = "72mm x Variable Length",
                    SupportPaperTypes = new PaperType[]{ PaperType.Continuous, PaperType.Diecut },
                    PaperCutterPageTypeProperties = new List<RegistoryInfo.PaperCutterPageType.Property>()
                    {
                        RegistoryInfo.PaperCutterPageType.Property.NoCut,
                        RegistoryInfo.PaperCutterPageType.Property.PartialCut,
                        RegistoryInfo.PaperCutterPageType.Property.FullCut,
                    },
                    PaperCutterPageDocProperties = new List<RegistoryInfo.PaperCutterDocType.Property>()
                    {
                        RegistoryInfo.PaperCutterDocType.Property.NoCut,
                        RegistoryInfo.PaperCutterDocType.Property.PartialCut,
                        RegistoryInfo.PaperCutterDocType.Property.FullCut,
                        RegistoryInfo.PaperCutterDocType.Property.TearOff,
                    },
                    PrintDensityProperties = new List<RegistoryInfo.PrintDensity.Property>()
                    {
                        RegistoryInfo.PrintDensity.Property.FollowPrinterSettings,
                        RegistoryInfo.PrintDensity.Property.Minus3,
                        RegistoryInfo.PrintDensity.Property.Minus2,
                        RegistoryInfo.PrintDensity.Property.Minus1,
                        RegistoryInfo.PrintDensity.Property.Standard,
                        RegistoryInfo.PrintDensity.Property.Plus1,
                        RegistoryInfo.PrintDensity.Property.Plus2,
                        RegistoryInfo.PrintDensity.Property.Plus3,
                    },
                    PrintSpeedProperties = new List<RegistoryInfo.PrintSpeed.Property>()
                    {
                        RegistoryInfo.PrintSpeed.Property.FollowPrinterSettings,
                        RegistoryInfo.PrintSpeed.Property.High,
                        RegistoryInfo.PrintSpeed.Property.Middle,
                        RegistoryInfo.PrintSpeed.Property.Low
                    },
                    TopSearchProperties = new List<RegistoryInfo.TopSearch.Property>()
                    {
                        RegistoryInfo.TopSearch.Property.FollowPrinterSettings,
                        RegistoryInfo.TopSearch.Property.Mm11,
                        RegistoryInfo.TopSearch.Property.Mm3
                    },
                    PaperRotationProperties = new List<LabelSetup.Enum.PaperRotation.Property>()
                    {
                        LabelSetup.Enum.PaperRotation.Property.Degree0,
                        LabelSetup.Enum.PaperRotation.Property.Degree90,
                        LabelSetup.Enum.PaperRotation.Property.Degree180,
                        LabelSetup.Enum.PaperRotation.Property.Degree270,
                    },
                    Is300Dpi = false,
                }
            );
            // mCLabel2 (driver MCL21) uses the same option lists as mCLabel3 except for the
            // narrower widths, the Mm10 top-search choice and 300 dpi.
            tempSpecDictionary.Add(
                StarPrinterModel.mCLabel2,
                new PrinterSpec()
                {
                    PrinterDriverModel = new string[] { MCL21 },
                    DefaultPrintableWidth = 48.7,
                    MaximumPrintableWidth = 72,
                    MinimumPribtaleWidth = 15,
                    MaximumPrintableHeigjht = 3003,
                    MinimumPrintableHeight = 15,
                    DefaultPaperName = "48.7mm x Variable Length",
                    SupportPaperTypes = new PaperType[] { PaperType.Continuous, PaperType.Diecut },
                    PaperCutterPageTypeProperties = new List<RegistoryInfo.PaperCutterPageType.Property>()
                    {
                        RegistoryInfo.PaperCutterPageType.Property.NoCut,
                        RegistoryInfo.PaperCutterPageType.Property.PartialCut,
                        RegistoryInfo.PaperCutterPageType.Property.FullCut,
                    },
                    PaperCutterPageDocProperties = new List<RegistoryInfo.PaperCutterDocType.Property>()
                    {
                        RegistoryInfo.PaperCutterDocType.Property.NoCut,
                        RegistoryInfo.PaperCutterDocType.Property.PartialCut,
                        RegistoryInfo.PaperCutterDocType.Property.FullCut,
                        RegistoryInfo.PaperCutterDocType.Property.TearOff,
                    },
                    PrintDensityProperties = new List<RegistoryInfo.PrintDensity.Property>()
                    {
                        RegistoryInfo.PrintDensity.Property.FollowPrinterSettings,
                        RegistoryInfo.PrintDensity.Property.Minus3,
                        RegistoryInfo.PrintDensity.Property.Minus2,
                        RegistoryInfo.PrintDensity.Property.Minus1,
                        RegistoryInfo.PrintDensity.Property.Standard,
                        RegistoryInfo.PrintDensity.Property.Plus1,
                        RegistoryInfo.PrintDensity.Property.Plus2,
                        RegistoryInfo.PrintDensity.Property.Plus3,
                    },
                    PrintSpeedProperties = new List<RegistoryInfo.PrintSpeed.Property>()
                    {
                        RegistoryInfo.PrintSpeed.Property.FollowPrinterSettings,
                        RegistoryInfo.PrintSpeed.Property.High,
                        RegistoryInfo.PrintSpeed.Property.Middle,
                        RegistoryInfo.PrintSpeed.Property.Low
                    },
                    TopSearchProperties = new List<RegistoryInfo.TopSearch.Property>()
                    {
                        RegistoryInfo.TopSearch.Property.FollowPrinterSettings,
                        RegistoryInfo.TopSearch.Property.Mm10,
                        RegistoryInfo.TopSearch.Property.Mm3
                    },
                    PaperRotationProperties = new List<LabelSetup.Enum.PaperRotation.Property>()
                    {
                        LabelSetup.Enum.PaperRotation.Property.Degree0,
                        LabelSetup.Enum.PaperRotation.Property.Degree90,
                        LabelSetup.Enum.PaperRotation.Property.Degree180,
                        LabelSetup.Enum.PaperRotation.Property.Degree270,
                    },
                    Is300Dpi = true
                }
            );

            // Published only after both entries have been added.
            SpecDictionary = tempSpecDictionary;
        }
    }
}
