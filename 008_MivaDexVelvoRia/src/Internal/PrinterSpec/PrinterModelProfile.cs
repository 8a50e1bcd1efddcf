/*
 * Turns one identifying string from a discovered printer into a StarPrinterModel by matching it
 * against a fixed table of per-model profiles. The string can be a network device model, a name
 * detail, a USB product name or product ID, a firmware name, a Bluetooth name or a peripheral
 * name. Each lookup walks ProfilesByModel twice. The first pass tries every profile's primary
 * pattern (Item1 of the relevant tuple) and returns on the first hit. Only when nothing hits does
 * a second pass try the secondary patterns (Item2) and mark the result IsFallbackModel, so table
 * order decides between overlapping patterns, and a miss in both passes yields
 * StarPrinterModel.Unknown.
 */
using MivaDex.VelvoRia.Internal.Command;
using MivaDex.VelvoRia.Internal.NoEncryption;
using MivaDex.VelvoRia.Internal.Util;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace MivaDex.VelvoRia.Internal.PrinterSpec
{
    /// <summary>
    /// One instance per model, holding its emulation, the regex pairs that recognise it on each
    /// transport, and feature flags; within this file instances are created only in the
    /// ProfilesByModel initializer.
    /// </summary>
    internal class PrinterModelProfile
    {
        /// <summary>
        /// Defaults to Unknown, but every entry in ProfilesByModel sets it explicitly.
        /// </summary>
        public StarPrinterEmulation Emulation { get; set; } = StarPrinterEmulation.Unknown;

        /// <summary>
        /// A label that need not equal the enum key (TSP100IIU_Plus is named "TSP100IIU+", mCPrint2
        /// is "mC_Print2"); no method here reads it.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Primary and fallback regexes matched against a firmware name; a null element skips that
        /// pass for this profile, and a null tuple skips the profile in both passes.
        /// </summary>
        public (string, string)? FirmwareNamePattern { get; set; }

        /// <summary>
        /// Matched against StarNicInformation.DeviceModel; every pattern in the table ends in an
        /// anchored literal suffix such as \(STR-001\), \(STR_T-001\) or \(ESP-001\), so "TSP143IV
        /// (STR-001)" and "TSP143IV (STR_T-001)" reach different entries.
        /// </summary>
        public (string, string)? DeviceModelPattern { get; set; }

        /// <summary>
        /// Matched against StarNicInformation.NameDetail; only the two TSP100IV entries set it.
        /// </summary>
        public (string, string)? ExModelNamePattern { get; set; }

        /// <summary>
        /// Set true only on the two TSP100IV entries; nothing in this file reads it.
        /// </summary>
        public bool UsesLegacyProtocol { get; set; }

        /// <summary>
        /// Defaults to the version held by SpoolCommands.SpoolerVersion.VersionOneZero; the
        /// TSP100IV entries override it with "4.0.0" and mCConnectDrawer with "4.0.1".
        /// </summary>
        public string FirmwareVersion { get; set; } = SpoolCommands.SpoolerVersion.VersionOneZero.Version;

        /// <summary>
        /// Matched against a Bluetooth device name by DetectModelWithBluetoothDeviceName.
        /// </summary>
        public (string, string)? BluetoothDeviceNamePattern { get; set; }

        /// <summary>
        /// Matched against a peripheral name; only mCLabel2 and mCConnectDrawer set it, both with a
        /// null fallback.
        /// </summary>
        public (string, string)? PeripheralNamePattern { get; set; }

        /// <summary>
        /// USB product IDs compared with UsbPrinterInformation.ProductId; left null on most
        /// entries, and only consulted when the profile's primary product-name pattern is null or
        /// AllowsProductIdMatch is true.
        /// </summary>
        public List<int> ProductIds { get; set; }

        /// <summary>
        /// Lets the product-ID check run even when a primary product-name pattern exists; the two
        /// entries that set it (mCConnectDrawer and CD5) also have no ProductNamePattern, which on
        /// its own already routes them to the ID check.
        /// </summary>
        public bool AllowsProductIdMatch { get; set; }

        /// <summary>
        /// Matched against the USB product name, with a null name treated as an empty string.
        /// </summary>
        public (string, string)? ProductNamePattern { get; set; }

        public bool IsUsbSupported { get; set; }

        public bool SupportsCashDrawer { get; set; }

        public bool SupportsBlackMark { get; set; }

        /// <summary>
        /// Defaults to 0; the only entry that sets it is mCLabel2, with 2000.
        /// </summary>
        public int PollingIntervalMs { get; set; }

        public bool SupportsPaperCut { get; set; }

        public bool SupportsBitmapPrinting { get; set; }

        public bool SupportsDrawerStatus { get; set; }

        /// <summary>
        /// Defaults to true and only FVP10 turns it off; none of the detection methods here read
        /// it, so FVP10 can still be returned by a match.
        /// </summary>
        public bool IsEnabled { get; set; } = true;

        public bool SupportsNetworkStatus { get; set; }

        public bool SupportsMultiplePages { get; set; }

        /// <summary>
        /// Entries that do not set it (TSP650II, TSP100LAN, the SM and SK series, CD5 and others)
        /// keep the property's default, so readers must allow for that.
        /// </summary>
        public PrinterCapabilities Capabilities { get; set; }

        public PrinterModelProfile()
        {
        }

        /// <summary>
        /// Requires nicInformation and its DeviceModel to be non-null, since Regex.IsMatch throws
        /// ArgumentNullException on a null input. Trace: "TSP143IV (STR-001)" misses the SK primary
        /// (no "SK") and hits the TSP100IV primary, while "TSP143 (STR-001)" misses every primary
        /// and lands on the TSP100IV_SK fallback, whose pattern does not require "SK".
        /// </summary>
        public static ModelDetectionInformation DetectModelByDeviceModel(StarNicInformation nicInformation)
        {
            // Serves both as the object filled in on a match and as the Unknown result when
            // nothing matches.
            ModelDetectionInformation information = new ModelDetectionInformation(StarPrinterModel.Unknown, false, false);

            foreach (KeyValuePair<StarPrinterModel, PrinterModelProfile> pair in ProfilesByModel)
            {
                // Item1 is the primary pattern; the null-conditional chain yields null for
                // profiles without a device-model pair.
                string pattern = pair.Value?.DeviceModelPattern?.Item1;

                // Empty patterns are skipped along with null ones.
                if (!string.IsNullOrEmpty(pattern) && Regex.IsMatch(nicInformation.DeviceModel, pattern))
                {
                    // IsFallbackModel stays false because this is a primary match.
                    information.Model = pair.Key;
                    return information;
                }
            }

            // Reached only after every primary missed; in the table only TSP100IV_SK and BSC10II
            // carry a fallback device-model pattern.
            foreach (KeyValuePair<StarPrinterModel, PrinterModelProfile> pair in ProfilesByModel)
            {
                string pattern = pair.Value?.DeviceModelPattern?.Item2;

                if (!string.IsNullOrEmpty(pattern) && Regex.IsMatch(nicInformation.DeviceModel, pattern))
                {
                    information.Model = pair.Key;
                    // Tells the caller the model came from a looser pattern.
                    information.IsFallbackModel = true;
                    return information;
                }
            }

            // No pattern matched, so the model is still Unknown and both flags are still false.
            return information;
        }

        /// <summary>
        /// Same two-pass scheme as DetectModelByDeviceModel, applied to NameDetail, which must be
        /// non-null. Trace: "TSP143IV SK" hits the TSP100IV_SK primary first because that entry
        /// precedes TSP100IV. "TSP143IV" hits the TSP100IV primary. "TSP143" misses both primaries,
        /// skips the SK fallback (no "SK") and becomes TSP100IV with IsFallbackModel set.
        /// </summary>
        public static ModelDetectionInformation DetectModelByExModelName(StarNicInformation nicInformation)
        {
            ModelDetectionInformation information = new ModelDetectionInformation(StarPrinterModel.Unknown, false, false);

            foreach (KeyValuePair<StarPrinterModel, PrinterModelProfile> pair in ProfilesByModel)
            {
                string pattern = pair.Value?.ExModelNamePattern?.Item1;

                // Only null patterns are skipped here; the patterns in this pair are all
                // non-empty.
                if (pattern != null && Regex.IsMatch(nicInformation.NameDetail, pattern))
                {
                    information.Model = pair.Key;
                    return information;
                }
            }

            foreach (KeyValuePair<StarPrinterModel, PrinterModelProfile> pair in ProfilesByModel)
            {
                // Item2 is the fallback; both entries with an ExModelNamePattern define one.
                string pattern = pair.Value?.ExModelNamePattern?.Item2;

                if (pattern != null && Regex.IsMatch(nicInformation.NameDetail, pattern))
                {
                    information.Model = pair.Key;
                    // A fallback hit is flagged so callers can tell it from the exact-model case
                    // above.
                    information.IsFallbackModel = true;
                    return information;
                }
            }

            return information;
        }

        /// <summary>
        /// Checks the exclusion list first. The first pass then visits each profile in order,
        /// testing its product IDs (when eligible) before its primary name pattern. The second pass
        /// tries fallback name patterns only. Trace: a device with no product name and ProductId
        /// 4115 passes every name test, then matches CD5's ID list in the first pass, giving CD5
        /// without the fallback flag.
        /// </summary>
        public static ModelDetectionInformation DetectModel(UsbPrinterInformation usbInformation)
        {
            ModelDetectionInformation information = new ModelDetectionInformation(StarPrinterModel.Unknown, false, false);

            // Normalising null to an empty string gives both the exclusion lookup and
            // Regex.IsMatch a non-null input, and a nameless device can still be found by product
            // ID.
            string productName = usbInformation.ProductName ?? "";

            // Exact, case-sensitive whole-name comparison that returns Unknown before any ID or
            // pattern test. Trace: "Star TSP143" misses every primary but would otherwise hit the
            // TSP100IV fallback ^Star TSP1[0-9]{2}.* in the second pass.
            if (ExcludedProductNames.Contains(productName))
            {
                return information;
            }

            foreach (KeyValuePair<StarPrinterModel, PrinterModelProfile> pair in ProfilesByModel)
            {
                string pattern = pair.Value?.ProductNamePattern?.Item1;
                // A missing flag counts as false.
                bool allowsProductIdMatch = pair.Value?.AllowsProductIdMatch ?? false;

                // The ID test runs for profiles with no primary name pattern, or for those that
                // opt in despite having one.
                if (pattern == null || allowsProductIdMatch)
                {
                    // ProductIds is null on most profiles, and the explicit null check keeps
                    // Contains from being called on it.
                    if (pair.Value?.ProductIds != null && pair.Value.ProductIds.Contains(usbInformation.ProductId))
                    {
                        information.Model = pair.Key;
                        return information;
                    }
                }

                // Within one profile the ID test comes first, but an earlier profile's name match
                // still beats a later profile's ID. Trace: name "mC-Print3…" with ProductId 4104
                // returns mCPrint3, because it precedes mCConnectDrawer in the table.
                if (pattern != null && Regex.IsMatch(productName, pattern))
                {
                    information.Model = pair.Key;
                    return information;
                }
            }

            // Only name patterns are retried here, so a product-ID match is never reported as a
            // fallback; TSP100IV_SK, TSP100IV and BSC10II are the entries with a fallback
            // product-name pattern.
            foreach (KeyValuePair<StarPrinterModel, PrinterModelProfile> pair in ProfilesByModel)
            {
                string pattern = pair.Value?.ProductNamePattern?.Item2;

                if (pattern != null && Regex.IsMatch(productName, pattern))
                {
                    information.Model = pair.Key;
                    // The fallback flag is set only on this second-pass path.
                    information.IsFallbackModel = true;
                    return information;
                }
            }

            return information;
        }

        /// <summary>
        /// Requires a non-null firmwareName. Trace: "BSC10Ver1.0" misses the BSC10II primary
        /// ^BSC[0-9]{2}IIVer.* but hits the BSC10 primary, so BSC10 wins even though BSC10II's
        /// fallback ^BSC[0-9]{2}.* comes earlier, because all primaries run before any fallback.
        /// "BSC15Ver1.0" misses both primaries and becomes BSC10II with IsFallbackModel set.
        /// </summary>
        public static ModelDetectionInformation DetectModelWithFirmwareName(string firmwareName)
        {
            ModelDetectionInformation information = new ModelDetectionInformation(StarPrinterModel.Unknown, false, false);

            foreach (KeyValuePair<StarPrinterModel, PrinterModelProfile> pair in ProfilesByModel)
            {
                string pattern = pair.Value?.FirmwareNamePattern?.Item1;

                // Empty patterns are skipped as well as null ones, so TSP100LAN, whose primary
                // firmware pattern is empty, is never chosen in this pass.
                if (!string.IsNullOrEmpty(pattern) && Regex.IsMatch(firmwareName, pattern))
                {
                    information.Model = pair.Key;
                    return information;
                }
            }

            foreach (KeyValuePair<StarPrinterModel, PrinterModelProfile> pair in ProfilesByModel)
            {
                string pattern = pair.Value?.FirmwareNamePattern?.Item2;

                // The second pass checks only for null; TSP100LAN's fallback element is null, so
                // it is not picked here either.
                if (pattern != null && Regex.IsMatch(firmwareName, pattern))
                {
                    information.Model = pair.Key;
                    information.IsFallbackModel = true;
                    return information;
                }
            }

            return information;
        }

        /// <summary>
        /// Same two-pass scheme for Bluetooth names, which must be non-null. Trace: "TSP100-1234"
        /// misses both TSP100IV primaries (no "IV") and hits the TSP100IIIBI primary ^TSP100-.*. A
        /// name like "TSP143XY" reaches the TSP100IV fallback, whose [^-]+ demands at least one
        /// non-hyphen character right after the three digits.
        /// </summary>
        public static ModelDetectionInformation DetectModelWithBluetoothDeviceName(string deviceName)
        {
            // IsModelEstimated is set before any matching, so every result from this method
            // carries it, including an Unknown one.
            ModelDetectionInformation information = new ModelDetectionInformation(StarPrinterModel.Unknown, false, false) { IsModelEstimated = true };

            foreach (KeyValuePair<StarPrinterModel, PrinterModelProfile> pair in ProfilesByModel)
            {
                string pattern = pair.Value?.BluetoothDeviceNamePattern?.Item1;

                // Of the Bluetooth patterns, mPOP's has no leading anchor, so "mPOP" may appear
                // anywhere before a hyphen.
                if (pattern != null && Regex.IsMatch(deviceName, pattern))
                {
                    information.Model = pair.Key;
                    return information;
                }
            }

            // In the table, TSP100IV_SK and TSP100IV are the only entries with a fallback
            // Bluetooth pattern.
            foreach (KeyValuePair<StarPrinterModel, PrinterModelProfile> pair in ProfilesByModel)
            {
                string pattern = pair.Value?.BluetoothDeviceNamePattern?.Item2;

                if (pattern != null && Regex.IsMatch(deviceName, pattern))
                {
                    information.Model = pair.Key;
                    // Flags a fallback hit while IsModelEstimated stays set from the initializer.
                    information.IsFallbackModel = true;
                    return information;
                }
            }

            return information;
        }

        /// <summary>
        /// Same two-pass scheme for peripheral names, which must be non-null.
        /// </summary>
        public static ModelDetectionInformation DetectModelWithPeripheralName(string peripheralName)
        {
            ModelDetectionInformation information = new ModelDetectionInformation(StarPrinterModel.Unknown, false, false);

            foreach (KeyValuePair<StarPrinterModel, PrinterModelProfile> pair in ProfilesByModel)
            {
                string pattern = pair.Value?.PeripheralNamePattern?.Item1;

                // Only mCLabel2 (^mC-Label2.*) and mCConnectDrawer (^MCD[0-9]{2}.*) can match
                // here.
                if (pattern != null && Regex.IsMatch(peripheralName, pattern))
                {
                    information.Model = pair.Key;
                    return information;
                }
            }

            foreach (KeyValuePair<StarPrinterModel, PrinterModelProfile> pair in ProfilesByModel)
            {
                // Every PeripheralNamePattern in the table has a null second element, so this pass
                // finds no match and the result is never flagged as a fallback.
                string pattern = pair.Value?.PeripheralNamePattern?.Item2;

                if (pattern != null && Regex.IsMatch(peripheralName, pattern))
                {
                    information.Model = pair.Key;
                    information.IsFallbackModel = true;
                    return information;
                }
            }

            // Unknown, with both flags still false.
            return information;
        }

        /// <summary>
        /// Each detection method enumerates this table front to back and stops at the first hit, so
        /// entry order settles overlaps. The TSP100IV_SK entry sits before TSP100IV, whose broader
        /// primary patterns would also match names containing "SK". BSC10II sits before BSC10, so a
        /// name matching both falls to BSC10II only in the fallback pass. Each pattern tuple is
        /// (primary, fallback), with null meaning no pattern for that pass.
        /// </summary>
        public static readonly OrderedDictionary<StarPrinterModel, PrinterModelProfile> ProfilesByModel
            = new OrderedDictionary<StarPrinterModel, PrinterModelProfile>
        {
            { StarPrinterModel.TSP100IV_SK, new PrinterModelProfile
                {
                    Emulation = StarPrinterEmulation.StarPRNT,
                    Name = "TSP100IV_SK",
                    FirmwareNamePattern = (@"^TSP1[0-9]{2}IV.*SK.*", @"^TSP1[0-9]{2}.*SK.*"),
                    DeviceModelPattern = (@"^TSP1[0-9]{2}IV.*SK.*\(STR-001\)$", @"^TSP1[0-9]{2}.*\(STR-001\)$"),
                    ExModelNamePattern = (@"^TSP1[0-9]{2}IV.*SK.*", @"^TSP1[0-9]{2}.*SK.*"),
                    UsesLegacyProtocol = true,
                    FirmwareVersion = "4.0.0",
                    BluetoothDeviceNamePattern = (@"^TSP1[0-9]{2}IV.*SK.*", @"^TSP1[0-9]{2}.*SK.*"),
                    ProductNamePattern = (@"^Star TSP1[0-9]{2}IV.*SK.*", @"^Star TSP1[0-9]{2}.*SK.*"),
                    SupportsPaperCut = true,
                    SupportsBitmapPrinting = true,
                    SupportsDrawerStatus = true,
                    Capabilities = new PrinterCapabilities(true, true, false)
                }
            },
            { StarPrinterModel.TSP100IV, new PrinterModelProfile
                {
                    Emulation = StarPrinterEmulation.StarPRNT,
                    Name = "TSP100IV",
                    FirmwareNamePattern = (@"^TSP1[0-9]{2}IV.*", @"^TSP1[0-9]{2}.*"),
                    DeviceModelPattern = (@"^TSP1[0-9]{2}IV \(STR-001\)$", null),
                    ExModelNamePattern = (@"^TSP1[0-9]{2}IV.*", @"^TSP1[0-9]{2}.*"),
                    UsesLegacyProtocol = true,
                    FirmwareVersion = "4.0.0",
                    BluetoothDeviceNamePattern = (@"^TSP1[0-9]{2}IV.*", @"^TSP1[0-9]{2}[^-]+.*"),
                    ProductNamePattern = (@"^Star TSP1[0-9]{2}IV.*", @"^Star TSP1[0-9]{2}.*"),
                    SupportsPaperCut = true,
                    SupportsBitmapPrinting = true,
                    SupportsDrawerStatus = true,
                    Capabilities = new PrinterCapabilities(true, true, false)
                }
            },
            { StarPrinterModel.TSP650II, new PrinterModelProfile
                {
                    Emulation = StarPrinterEmulation.StarLine,
                    Name = "TSP650II",
                    FirmwareNamePattern = (@"^TSP650II.*", null),
                    DeviceModelPattern = (@"^TSP65[0-9] \(STR_T-001\)$", null),
                    ProductNamePattern = (@"^TSP65[0-9] \(STR.*\).*", null),
                    IsUsbSupported = true
                }
            },
            { StarPrinterModel.TSP700II, new PrinterModelProfile
                {
                    Emulation = StarPrinterEmulation.StarLine,
                    Name = "TSP700II",
                    FirmwareNamePattern = (@"^TSP700II.*", null),
                    DeviceModelPattern = (@"^TSP7[0-9]{2}II \(STR_T-001\)$", null),
                    ProductNamePattern = (@"^TSP7[0-9]{2}II \(STR.*\).*", null),
                    IsUsbSupported = true
                }
            },
            { StarPrinterModel.TSP800II, new PrinterModelProfile
                {
                    Emulation = StarPrinterEmulation.StarLine,
                    Name = "TSP800II",
                    FirmwareNamePattern = (@"^TSP800II.*", null),
                    DeviceModelPattern = (@"^TSP8[0-9]{2}II \(STR_T-001\)$", null),
                    ProductNamePattern = (@"^TSP8[0-9]{2}II \(STR.*\).*", null),
                    IsUsbSupported = true
                }
            },
            { StarPrinterModel.FVP10, new PrinterModelProfile
                {
                    Emulation = StarPrinterEmulation.StarLine,
                    Name = "FVP10",
                    FirmwareNamePattern = (@"^FVP10.*", null),
                    DeviceModelPattern = (@"^FVP10 \(STR_T-001\)$", null),
                    ProductNamePattern = (@"^Star FVP10", null),
                    IsUsbSupported = true,
                    IsEnabled = false
                }
            },
            { StarPrinterModel.TSP100IIU_Plus, new PrinterModelProfile
                {
                    Emulation = StarPrinterEmulation.StarGraphic,
                    Name = "TSP100IIU+",
                    FirmwareNamePattern = (@"^TSP100IIU\+.*", null),
                    ProductNamePattern = (@"^Star TSP1[0-9]{2}IIU\+$", null),
                    IsUsbSupported = true,
                    Capabilities = new PrinterCapabilities(true, false, false)
                }
            },
            { StarPrinterModel.TSP100LAN, new PrinterModelProfile
                {
                    Emulation = StarPrinterEmulation.StarGraphic,
                    Name = "TSP100LAN",
                    FirmwareNamePattern = (@"", null),
                    DeviceModelPattern = (@"^TSP1[0-9]{2} \(STR_T-001\)$", null),
                    IsUsbSupported = true
                }
            },
            { StarPrinterModel.TSP100IIIW, new PrinterModelProfile
                {
                    Emulation = StarPrinterEmulation.StarGraphic,
                    Name = "TSP100IIIW",
                    FirmwareNamePattern = (@"^TSP100IIIW.*", null),
                    DeviceModelPattern = (@"^TSP1[0-9]{2}IIIW \(STR_T-001\)$", null),
                    Capabilities = new PrinterCapabilities(true, false, false)
                }
            },
            { StarPrinterModel.TSP100IIILAN, new PrinterModelProfile
                {
                    Emulation = StarPrinterEmulation.StarGraphic,
                    Name = "TSP100IIILAN",
                    FirmwareNamePattern = (@"^TSP100IIILAN.*", null),
                    DeviceModelPattern = (@"^TSP1[0-9]{2}IIILAN \(STR_T-001\)$", null),
                    Capabilities = new PrinterCapabilities(true, false, false)
                }
            },
            { StarPrinterModel.TSP100IIIBI, new PrinterModelProfile
                {
                    Emulation = StarPrinterEmulation.StarGraphic,
                    Name = "TSP100IIIBI",
                    FirmwareNamePattern = (@"^TSP100IIIB.*", null),
                    BluetoothDeviceNamePattern = (@"^TSP100-.*", null),
                    Capabilities = new PrinterCapabilities(true, false, false)
                }
            },
            { StarPrinterModel.TSP100IIIU, new PrinterModelProfile
                {
                    Emulation = StarPrinterEmulation.StarGraphic,
                    Name = "TSP100IIIU",
                    FirmwareNamePattern = (@"^TSP100IIIU.*", null),
                    ProductNamePattern = (@"^Star TSP1[0-9]{2}IIIU", null),
                    SupportsDrawerStatus = true,
                    Capabilities = new PrinterCapabilities(true, false, false)
                }
            },
            { StarPrinterModel.mPOP, new PrinterModelProfile
                {
                    Emulation = StarPrinterEmulation.StarPRNT,
                    Name = "mPOP",
                    FirmwareNamePattern = (@"^POP[0-9]{2}.*", null),
                    BluetoothDeviceNamePattern = (@".*mPOP.*-.*", null),
                    ProductNamePattern = (@"^mPOP.*", null),
                    SupportsBitmapPrinting = true,
                    SupportsDrawerStatus = true,
                    Capabilities = new PrinterCapabilities(true, true, false)
                }
            },
            { StarPrinterModel.mCPrint2, new PrinterModelProfile
                {
                    Emulation = StarPrinterEmulation.StarPRNT,
                    Name = "mC_Print2",
                    FirmwareNamePattern = (@"^mC-Print2.*", null),
                    DeviceModelPattern = (@"^MCP2[0-9].*\(STR-001\)$", null),
                    BluetoothDeviceNamePattern = (@"^mC-Print2.*-.*", null),
                    ProductNamePattern = (@"^mC-Print2.*", null),
                    SupportsPaperCut = true,
                    SupportsBitmapPrinting = true,
                    SupportsDrawerStatus = true,
                    Capabilities = new PrinterCapabilities(true, true, false)
                }
            },
            { StarPrinterModel.mCPrint3, new PrinterModelProfile
                {
                    Emulation = StarPrinterEmulation.StarPRNT,
                    Name = "mC_Print3",
                    FirmwareNamePattern = (@"^mC-Print3.*", null),
                    DeviceModelPattern = (@"^MCP3[0-9].*\(STR-001\)$", null),
                    BluetoothDeviceNamePattern = (@"^mC-Print3.*-.*", null),
                    ProductNamePattern = (@"^mC-Print3.*", null),
                    SupportsPaperCut = true,
                    SupportsBitmapPrinting = true,
                    SupportsDrawerStatus = true,
                    Capabilities = new PrinterCapabilities(true, true, false)
                }
            },
            { StarPrinterModel.mCLabel2, new PrinterModelProfile
                {
                    Emulation = StarPrinterEmulation.StarPRNT,
                    Name = "mC_Label2",
                    FirmwareNamePattern = (@"^mC-Label2.*", null),
                    DeviceModelPattern = (@"^MCL2[0-9].*\(STR-001\)$", null),
                    BluetoothDeviceNamePattern = (@"^mC-Label2.*-.*", null),
                    PeripheralNamePattern = (@"^mC-Label2.*", null),
                    ProductNamePattern = (@"^mC-Label2.*", null),
                    SupportsBlackMark = true,
                    PollingIntervalMs = 2000,
                    SupportsPaperCut = true,
                    SupportsBitmapPrinting = true,
                    SupportsDrawerStatus = true,
                    SupportsMultiplePages = true,
                    Capabilities = new PrinterCapabilities(true, true, false)
                }
            },
            { StarPrinterModel.mCLabel3, new PrinterModelProfile
                {
                    Emulation = StarPrinterEmulation.StarPRNT,
                    Name = "mC_Label3",
                    FirmwareNamePattern = (@"^mC-Label3.*", null),
                    DeviceModelPattern = (@"^MCL3[0-9].*\(STR-001\)$", null),
                    BluetoothDeviceNamePattern = (@"^mC-Label3.*-.*", null),
                    ProductNamePattern = (@"^mC-Label3.*", null),
                    SupportsCashDrawer = true,
                    SupportsPaperCut = true,
                    SupportsBitmapPrinting = true,
                    SupportsDrawerStatus = true,
                    SupportsNetworkStatus = true,
                    SupportsMultiplePages = true,
                    Capabilities = new PrinterCapabilities(true, true, true)
                }
            },
            { StarPrinterModel.SMS210i, new PrinterModelProfile
                {
                    Emulation = StarPrinterEmulation.StarPRNT,
                    Name = "SM_S210i",
                    FirmwareNamePattern = (@"^SM-S21[0-9]I.*", null)
                }
            },
            { StarPrinterModel.SMS230i, new PrinterModelProfile
                {
                    Emulation = StarPrinterEmulation.StarPRNT,
                    Name = "SM_S230i",
                    FirmwareNamePattern = (@"^SM-S23[0-9]I.*", null),
                    ProductNamePattern = (@"^Star SM-S23[0-9]i.*", null)
                }
            },
            { StarPrinterModel.SMT300, new PrinterModelProfile
                {
                    Emulation = StarPrinterEmulation.StarPRNT,
                    Name = "SM_T300",
                    FirmwareNamePattern = (@"^SM-T30[0-9]Ver.*", null)
                }
            },
            { StarPrinterModel.SMT300i, new PrinterModelProfile
                {
                    Emulation = StarPrinterEmulation.StarPRNT,
                    Name = "SM_T300i",
                    FirmwareNamePattern = (@"^SM-T30[0-9]I.*", null)
                }
            },
            { StarPrinterModel.SMT400i, new PrinterModelProfile
                {
                    Emulation = StarPrinterEmulation.StarPRNT,
                    Name = "SM_T400i",
                    FirmwareNamePattern = (@"^SM-T40[0-9]I.*", null)
                }
            },
            { StarPrinterModel.SML200, new PrinterModelProfile
                {
                    Emulation = StarPrinterEmulation.StarPRNT,
                    Name = "SM_L200",
                    FirmwareNamePattern = (@"^SM-L20[0-9].*", null),
                    BluetoothDeviceNamePattern = (@"^STAR L20[0-9]-.*", null)
                }
            },
            { StarPrinterModel.SML300, new PrinterModelProfile
                {
                    Emulation = StarPrinterEmulation.StarPRNT,
                    Name = "SM_L300",
                    FirmwareNamePattern = (@"^SM-L30[0-9].*", null),
                    BluetoothDeviceNamePattern = (@"^STAR L30[0-9]-.*", null)
                }
            },
            { StarPrinterModel.BSC10II, new PrinterModelProfile
                {
                    Emulation = StarPrinterEmulation.StarPRNT,
                    Name = "BSC10II",
                    FirmwareNamePattern = (@"^BSC[0-9]{2}IIVer.*", @"^BSC[0-9]{2}.*"),
                    DeviceModelPattern = (@"^BSC[0-9]{2}II \(STR-001\)$", @"^BSC[0-9]{2}.*\(STR-001\)$"),
                    ProductNamePattern = (@"^BSC[0-9]{2}II$", @"^BSC[0-9]{2}.*"),
                    SupportsPaperCut = true,
                    Capabilities = new PrinterCapabilities(true, true, false)
                }
            },
            { StarPrinterModel.BSC10, new PrinterModelProfile
                {
                    Emulation = StarPrinterEmulation.EscPos,
                    Name = "BSC10",
                    FirmwareNamePattern = (@"^BSC10(BR| LAN| LAN BR)?(B1N|B4N)?Ver.*", null),
                    DeviceModelPattern = (@"^BSC[0-9]{2}.*\(ESP-001\)$", null),
                    ProductNamePattern = (@"^Star BSC[0-9]{2}.*", null)
                }
            },
            { StarPrinterModel.TSP043, new PrinterModelProfile
                {
                    Emulation = StarPrinterEmulation.EscPos,
                    Name = "TSP043",
                    FirmwareNamePattern = (@"^TSP043.*", null),
                    DeviceModelPattern = (@"^TSP043 \(ESP-001\)$", null),
                    ProductNamePattern = (@"^Star TSP043.*", null)
                }
            },
            { StarPrinterModel.SP700, new PrinterModelProfile
                {
                    Emulation = StarPrinterEmulation.StarDot,
                    Name = "SP700",
                    FirmwareNamePattern = (@"^S7.*", null),
                    DeviceModelPattern = (@"^SP7[0-9]{2} \(STR-001\)$", null),
                    ProductNamePattern = (@"^SP7[0-9]{2}.*", null),
                    IsUsbSupported = true
                }
            },
            { StarPrinterModel.TUP500, new PrinterModelProfile
                {
                    Emulation = StarPrinterEmulation.StarLine,
                    Name = "TUP500",
                    FirmwareNamePattern = (@"^TB5.*", null),
                    DeviceModelPattern = (@"^TUP5[0-9]{2} \(STR_T-001\)$", null),
                    ProductNamePattern = (@"^TUP5[0-9]{2} \(STR_T-001\)$", null),
                    IsUsbSupported = true
                }
            },
            { StarPrinterModel.SK12xx, new PrinterModelProfile
                {
                    Emulation = StarPrinterEmulation.StarPRNT,
                    Name = "SK1_2XX",
                    FirmwareNamePattern = (@"^SK1-2[0-9]{2}.*", null),
                    ProductNamePattern = (@"^SK1-2[0-9]{2}.*", null)
                }
            },
            { StarPrinterModel.SK13xx, new PrinterModelProfile
                {
                    Emulation = StarPrinterEmulation.StarPRNT,
                    Name = "SK1_3XX",
                    FirmwareNamePattern = (@"^SK1-3[0-9]{2}.*", null),
                    ProductNamePattern = (@"^SK1-3[0-9]{2}.*", null)
                }
            },
            { StarPrinterModel.mCConnectDrawer, new PrinterModelProfile
                {
                    Emulation = StarPrinterEmulation.StarPRNT,
                    Name = "mC_Connect_Drawer",
                    FirmwareNamePattern = (@"^mC-ConnectDrawer.*", null),
                    PeripheralNamePattern = (@"^MCD[0-9]{2}.*", null),
                    DeviceModelPattern = (@"^MCD[0-9]{2}.*\(STR-001\)$", null),
                    FirmwareVersion = "4.0.1",
                    ProductIds = new List<int> { 4104 },
                    AllowsProductIdMatch = true,
                    SupportsCashDrawer = true,
                    SupportsPaperCut = true,
                    SupportsMultiplePages = true,
                    Capabilities = new PrinterCapabilities(true, true, false)
                }
            },
            { StarPrinterModel.CD5, new PrinterModelProfile
                {
                    Emulation = StarPrinterEmulation.StarCD5,
                    Name = "CD5",
                    ProductIds = new List<int> { 4113, 4114, 4115, 4116, 4117, 4118, 4119, 4120 },
                    AllowsProductIdMatch = true
                }
            },
        };

        /// <summary>
        /// Whole USB product names for which DetectModel returns Unknown at once; longer names such
        /// as "Star TSP143IIIU" are not on the list and still match by pattern.
        /// </summary>
        private static readonly List<string> ExcludedProductNames = new List<string>
        {
            "Star TSP143",
            "Star TSP113",
            "Star TSP143GT",
            "Star TSP113GT",
            "Star TSP143ECO"
        };
    }
}
