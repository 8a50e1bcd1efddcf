/*
 * Turns the memory-switch fields of a Configuration into 16-bit masks per bank and sends them to
 * the printer behind one queue. SetMemorySwitch drives the work. ConvertData looks each set field
 * up in a fixed table and appends a bank-and-mask entry to the shared memorySwitchInfos list.
 * SendMswData then folds that list into a set and a reset command for every bank, followed by one
 * non-permanent store command, and writes them all in a single buffer. SendMswData relies on
 * ConvertData having filled the list first.
 */
using System;
using System.Collections.Generic;
using MivaDex.Helpers.CommandBuilders;

namespace MigrationAssistant
{
    /// <summary>
    /// One instance is bound to one queue name; the wrapper is created once in the constructor and
    /// is opened and closed inside each send.
    /// </summary>
    class MemorySwitchControl
    {
        private string PrinterQueueName { get; set; }

        private StarPrinterWrapper PrinterWrapper { get; }

        /// <summary>
        /// Null until SetMemorySwitch first runs, then replaced by a new empty list on every call,
        /// so entries from an earlier configuration are not sent again.
        /// </summary>
        private List<MemorySwitchInfo> memorySwitchInfos;

        public MemorySwitchControl(string printerQueueName)
        {
            PrinterQueueName = printerQueueName;
            PrinterWrapper = new StarPrinterWrapper(PrinterQueueName);
        }

        public void SetMemorySwitch(Configuration configuration)
        {
            memorySwitchInfos = new List<MemorySwitchInfo>();

            ConvertData(configuration);

            SendMswData();
        }

        private void SendMswData()
        {
            List<byte[]> mswCommands = new List<byte[]>();

            // With no settings nothing is sent and the port is never opened; without this return
            // the loop below would send set 0x0000 and reset 0xFFFF to every bank, clearing all
            // switch bits.
            if (memorySwitchInfos.Count == 0)
            {
                return;
            }

            try
            {
                PrinterWrapper.OpenPort(10000);
                PrinterWrapper.GetPrinterStatus();
                // Walks every BANK value, not just the banks that have entries, so each of the six
                // banks gets both commands.
                foreach (MemorySwitchInfo.BANK bank in Enum.GetValues(typeof(MemorySwitchInfo.BANK)))
                {
                    ushort resetBit = 0xffff;
                    ushort setBit   = 0x0000;
                    // Entries sharing a bank are ORed together: BANK_3 with line spacing 3mm
                    // (0x0001) and code page 437 (0x0100) gives setBit 0x0101.
                    foreach (MemorySwitchInfo mem in memorySwitchInfos)
                    {
                        if (!bank.Equals((MemorySwitchInfo.BANK)mem.Bank))
                        {
                            continue;
                        }
                        setBit   |= mem.Bits;
                        
                    }
                    // Every bit that was not requested is reset, so a table value of 0x0000 still
                    // takes effect; continuing the example, resetBit is 0xFEFE and clears all
                    // other BANK_3 bits, while a bank with no entries gets setBit 0x0000 and
                    // resetBit 0xFFFF.
                    resetBit = (ushort)(~setBit);
                   // For each bank the set command is queued before the reset command; the two
                   // masks never overlap because one is the complement of the other.
                   mswCommands.Add(StarCommandBuilder.BuildMswBitSetCommand((byte)bank, setBit));
                    mswCommands.Add(StarCommandBuilder.BuildMswBitResetCommand((byte)bank, resetBit));

                }
                // One store command of type NonPermanentStore ends the sequence after all banks.
                mswCommands.Add(StarCommandBuilder.BuildMswStoreCommand(StarCommandBuilder.MswCmdType.NonPermanentStore));
                // All queued commands go out in one Write; a returned byte count that differs from
                // the buffer length is treated as a failure.
                byte[] data = StarCommandBuilder.Projection(mswCommands);
                if (PrinterWrapper.Write(data) != (ulong)data.Length)
                {
                    throw new Exception();
                }
            }
            catch (Exception)
            {
                // Any failure in open, status, build or write, including the short write above,
                // leaves this method as a plain Exception with no message and no inner exception.
                throw new Exception();
            }
            finally
            {
                // Runs on success and on failure alike, so the port opened above is released
                // either way.
                PrinterWrapper.Close();
            }
        }

        /// <summary>
        /// Each block maps one configuration value to a mask through a local table and appends it
        /// with its bank. A null string or a zero int adds nothing. Any other value must match a
        /// key exactly, case included, or the indexer throws KeyNotFoundException, which escapes
        /// SetMemorySwitch before any port is opened.
        /// </summary>
        private void ConvertData(Configuration configuration)
        {
        	Dictionary<string, ushort> characterSetEncoding = new Dictionary<string, ushort>()
            {
                {"single byte", 0x0000 },
                {"double byte", 0x0010},
            };

            if (configuration.character_set_encoding != null)
            {
                ushort encoding = characterSetEncoding[configuration.character_set_encoding];
                memorySwitchInfos.Add(new MemorySwitchInfo(MemorySwitchInfo.BANK.BANK_0, encoding));
            }

            Dictionary<string, ushort> doubleByteCharacterSet = new Dictionary<string, ushort>()
            {
                {"Chinese", 0x0000 },
                {"Japanese", 0x0100 },
                {"Taiwanese", 0x0200}
            };

            // A value containing Korean adds no entry; any other value outside Chinese, Japanese
            // and Taiwanese throws at the lookup.
            if (
                configuration.double_byte_character_set != null &&
                !configuration.double_byte_character_set.Contains("Korean")
                )
            {
                ushort dbcs = doubleByteCharacterSet[configuration.double_byte_character_set];
                // Shares BANK_0 with the encoding entry, so double byte together with Japanese ORs
                // to 0x0110.
                memorySwitchInfos.Add(new MemorySwitchInfo(MemorySwitchInfo.BANK.BANK_0, dbcs));
            }

            Dictionary<string, ushort> zeroStyle = new Dictionary<string, ushort>()
                {
                    {"normal", 0x0000},
                    {"slashed", 0x0010}
                };

            if (configuration.zero_style != null)

            {
                ushort zeroSty = zeroStyle[configuration.zero_style];
                memorySwitchInfos.Add(new MemorySwitchInfo(MemorySwitchInfo.BANK.BANK_1, zeroSty));
            }

            Dictionary<string, ushort> internationalCharacterSet = new Dictionary<string, ushort>()
                {
                    {"USA", 0x0000},
                    {"France", 0x0001},
                    {"Germany", 0x0002},
                    {"UK", 0x0003},
                    {"Denmark #1", 0x0004},
                    {"Sweden", 0x0005},
                    {"Italy", 0x0006},
                    {"Spain #1", 0x0007},
                    {"Japan", 0x0008},
                    {"Norway", 0x0009},
                    {"Denmark #2", 0x000a},
                    {"Spain #2", 0x000b},
                    {"Latin America", 0x000c},
                    {"Korea", 0x000d},
                    {"Ireland", 0x000e},
                    {"Legal", 0x000f},
                };
            if (configuration.international_character_set != null)
            {
                ushort intCharSet = internationalCharacterSet[configuration.international_character_set];
                // Shares BANK_1 with zero style: the character set uses the low four bits and
                // slashed zero uses 0x0010, so slashed together with UK gives 0x0013.
                memorySwitchInfos.Add(new MemorySwitchInfo(MemorySwitchInfo.BANK.BANK_1, intCharSet));
            }

            Dictionary<string, ushort> printSpeedSetting = new Dictionary<string, ushort>()
                {
                    {"high", 0x0000 },
                    {"middle", 0x0010 },
                    {"low", 0x0020 }
                };

            if (configuration.print_speed != null)
            {
                ushort printSpeed = printSpeedSetting[configuration.print_speed];
                memorySwitchInfos.Add(new MemorySwitchInfo(MemorySwitchInfo.BANK.BANK_2, printSpeed));
            }

            Dictionary<string, ushort> printDensitySetting = new Dictionary<string, ushort>()
                {
                    {"100%", 0x0000 },
                    {"110%", 0x0001 },
                    {"120%", 0x0002 },
                    {"130%", 0x0003 },
                    {"90%",  0x0005 },
                    {"80%",  0x0006 },
                    {"70%",  0x0007 },
                };

            // Density uses the low three bits of BANK_2 and speed uses 0x0030, so middle speed
            // with 120% gives 0x0012.
            if (configuration.print_density != null)
            {
                ushort printDensity = printDensitySetting[configuration.print_density];
                memorySwitchInfos.Add(new MemorySwitchInfo(MemorySwitchInfo.BANK.BANK_2, printDensity));
            }

            Dictionary<string, ushort> lineSpacingSetting = new Dictionary<string, ushort>()
                {
                    {"4mm", 0x0000 },
                    {"3mm", 0x0001 },
                };

            if (configuration.line_spacing != null)
            {
                ushort lineSpacing = lineSpacingSetting[configuration.line_spacing];
                memorySwitchInfos.Add(new MemorySwitchInfo(MemorySwitchInfo.BANK.BANK_3, lineSpacing));
            }

            Dictionary<string, ushort> codePageSetting = new Dictionary<string, ushort>()
                {
                    {"Normal", 0x0000 },
                    {"437", 0x0100 },
                    {"Katakana", 0x0200 },
                    {"858" , 0x0400},
                    {"852", 0x0500},
                    {"860", 0x0600},
                    {"861", 0x0700},
                    {"863", 0x0800},
                    {"865", 0x0900},
                    {"866", 0x0A00},
                    {"855", 0x0B00},
                    {"857", 0x0C00},
                    {"862", 0x0D00},
                    {"864", 0x0E00},
                    {"737", 0x0F00},
                    {"851", 0x1000},
                    {"869", 0x1100},
                    {"928", 0x1200},
                    {"772", 0x1300},
                    {"774", 0x1400},
                    {"874", 0x1500},
                    {"1252", 0x2000},
                    {"1250", 0x2100},
                    {"1251", 0x2200},
                    {"3840", 0x4000},
                    {"3841", 0x4100},
                    {"3843", 0x4200},
                    {"3844", 0x4300},
                    {"3845", 0x4400},
                    {"3846", 0x4500},
                    {"3847", 0x4600},
                    {"3848", 0x4700},
                    {"1001", 0x4800},
                    {"2001", 0x4900},
                    {"3001", 0x4A00},
                    {"3002", 0x4B00},
                    {"3011", 0x4C00},
                    {"3012", 0x4D00},
                    {"3021", 0x4E00},
                    {"3041", 0x4F00},
                    {"thai_42", 0x6000},
                    {"thai_11", 0x6100},
                    {"thai_13", 0x6200},
                    {"thai_14", 0x6300},
                    {"thai_16", 0x6400},
                    {"thai_17", 0x6500},
                    {"thai_18", 0x6600},
                    {"Blank", 0xFF00}
                };

            // The code page uses the upper byte of BANK_3 and line spacing the lowest bit, so both
            // can be set at once.
            if (configuration.code_page != null)
            {
                ushort codePage = codePageSetting[configuration.code_page];
                memorySwitchInfos.Add(new MemorySwitchInfo(MemorySwitchInfo.BANK.BANK_3, codePage));
            }

            Dictionary<string, ushort> printableWidthSetting = new Dictionary<string, ushort>()
                {
                    {"72mm", 0x0000 },
                    {"51mm", 0x0001 }
                };


            if (configuration.printable_width != null)
            {
                ushort printableWidth = printableWidthSetting[configuration.printable_width];
                memorySwitchInfos.Add(new MemorySwitchInfo(MemorySwitchInfo.BANK.BANK_4, printableWidth));
            }

            Dictionary<int, ushort> compressibilityh = new Dictionary<int, ushort>()
                {
                    {100, 0x0000 },
                    {67, 0x1000 }
                };

            // These int fields treat 0 as unset; the horizontal table accepts only 100 or 67 and
            // the vertical table only 100, 75 or 50, and both land in BANK_8, so 67 with 50 gives
            // 0x1100.
            if (configuration.compressibility_h != 0)
            {
                ushort compressibility_h = compressibilityh[configuration.compressibility_h];
                memorySwitchInfos.Add(new MemorySwitchInfo(MemorySwitchInfo.BANK.BANK_8, compressibility_h));
            }

            Dictionary<int, ushort> compressibilityv = new Dictionary<int, ushort>()
                {
                    {100, 0x0000 },
                    {75, 0x0200 },
                    {50, 0x0100 }
                };

            if (configuration.compressibility_v != 0)
            {
                ushort compressibility_v = compressibilityv[configuration.compressibility_v];
                memorySwitchInfos.Add(new MemorySwitchInfo(MemorySwitchInfo.BANK.BANK_8, compressibility_v));
            }
        }
    }
}
