/*
 * Updates firmware by uploading the file to the device and then sending a JSON configuration that
 * tells the device to apply it. SendAsync first reads the current configuration to get the device
 * name and version. It builds a new configuration naming the uploaded path, calls WriteFileAsync
 * to transfer the bytes, and only then sets the configuration. WriteFileAsync wraps the data
 * through a parser and sends a query frame. It then sends each chunk and polls for a reply until
 * the parser accepts or rejects it.
 */
using MivaDex.VelvoRia.Internal.Command;
using MivaDex.VelvoRia.Internal.CommandParser;
using MivaDex.VelvoRia.Internal.Json;
using MivaDex.VelvoRia.Internal.Log;
using MivaDex.VelvoRia.Internal.PrinterControl;
using MivaDex.VelvoRia.Internal.PrinterPort;
using MivaDex.VelvoRia.Internal.StarConfiguration;
using MivaDex.VelvoRia.Internal.Util;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

namespace MivaDex.VelvoRia.Internal.Setting.Firmware.FirmwareUpdater
{
    internal class ModernFirmwareUpdater : PortUpdater
    {
        public ModernFirmwareUpdater(PrinterPortConnection port, PrinterControlChannel control) : base(port, control)
        {
        }

        /// <summary>
        /// Each chunk must be acknowledged before the next is sent. The response buffer collects
        /// reads across polls and is emptied only on success, so a reply split over several reads
        /// is parsed as a whole.
        /// </summary>
        private async Task WriteFileAsync(string path, IEnumerable<byte> data)
        {
            int num = 15000;
            int responseTimeout = 15000;
            DrawerStateParser parser = new DrawerStateParser(path, data);
            byte[] array = parser.Payload.ToArray();
            IEnumerable<byte[]> enumerable = ObjectFormatter.ChunkBytes(array, 131072);
            List<byte> list = new List<byte>();
            // Sent once, before any chunk, with the same 15000 ms write timeout.
            await Port.WriteAsync(FrameQueryCommands.QueryFrame.BuildQuery(), num).ConfigureAwait(false);
            Stopwatch stopwatch = Stopwatch.StartNew();
            using (IEnumerator<byte[]> enumerator = enumerable.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    byte[] current = enumerator.Current;
                    await Port.WriteAsync(current, num).ConfigureAwait(false);
                    // The response timeout counts from the end of each chunk's write, not from the
                    // start of the transfer.
                    stopwatch.Restart();
                    while (true)
                    {
                        await Task.Delay(10).ConfigureAwait(false);
                        List<byte> list2 = list;
                        byte[] item = await Port.ReadAsync(1024).ConfigureAwait(false);
                        list2.AddRange(item);
                        // The parser gets the whole accumulated buffer each time, not just the
                        // latest read.
                        ParseResult2 result = parser.ParseResponse(list, list.Count);
                        if (result.ReturnCode == ParseResult.Success)
                        {
                            list.Clear();
                            break;
                        }
                        if (result.ReturnCode == ParseResult.Failure)
                        {
                            VelvoRiaBadResponseException velvoRiaBadResponseException = new VelvoRiaBadResponseException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.BadResponseFromDevice));
                            LogHelper.Create(typeof(CommandDispatcher), 148).Log(() => LogHelper.Error(velvoRiaBadResponseException));
                            throw velvoRiaBadResponseException;
                        }
                        // Times out only while the result is still neither success nor failure.
                        // With 10 ms between polls, 15000 ms allows at most about 1500 polls per
                        // chunk, and fewer when reads take time.
                        if (result.ReturnCode == default(ParseResult) && responseTimeout <= stopwatch.ElapsedMilliseconds)
                        {
                            VelvoRiaCommunicationException velvoRiaCommunicationException = new VelvoRiaCommunicationException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.WriteFailed));
                            LogHelper.Create(typeof(CommandDispatcher), 158).Log(() => LogHelper.Error(velvoRiaCommunicationException));
                            throw velvoRiaCommunicationException;
                        }
                    }
                }
            }
        }

        /// <summary>
        ///     arguments : data -> firmware file byte array
        /// </summary>
        public override async Task SendAsync(IEnumerable<byte> data)
        {
            // Reads the device's current configuration as JSON, waiting up to 30000 ms.
            string text = await Control.ExecuteCommand(QueryCommand.GetStarConfiguration, null, 30000).ConfigureAwait(false);
            StarConfigurationRoot starConfigurationRoot;
            try
            {
                starConfigurationRoot = JsonDeserializer.Deserialize<StarConfigurationRoot>(text);
            }
            catch (Exception)
            {
                // Any deserialization failure is reported as an unknown-state error rather than
                // passed on.
                VelvoRiaUnknownException velvoRiaUnknownException = new VelvoRiaUnknownException(UnexpectedState.Describe(this, 38));
                LogHelper.Create(this, 39).Log(() => LogHelper.Error(velvoRiaUnknownException));
                throw velvoRiaUnknownException;
            }
            string text2 = "";
            // The device name comes from the first configuration entry only. A null or empty list
            // leaves it empty, which the next check rejects.
            if (starConfigurationRoot.Configurations != null && starConfigurationRoot.Configurations.Count > 0)
            {
                text2 = starConfigurationRoot.Configurations[0].DeviceName;
            }
            if (string.IsNullOrEmpty(text2))
            {
                VelvoRiaUnknownException velvoRiaUnknownException2 = new VelvoRiaUnknownException(UnexpectedState.Describe(this, 51));
                LogHelper.Create(this, 52).Log(() => LogHelper.Error(velvoRiaUnknownException2));
                throw velvoRiaUnknownException2;
            }
            // Firmware entry with action "force" pointing at the internal file "firmware.bin", the
            // same path passed to WriteFileAsync below.
            global::MivaDex.VelvoRia.Internal.StarConfiguration.Firmware firmware = new global::MivaDex.VelvoRia.Internal.StarConfiguration.Firmware
            {
                Action = "force",
                DeviceName = text2,
                PathType = "internal_file",
                Path = "firmware.bin",
                PrintType = "ascii",
                PrintBeforeWriting = "Firmware Update Start.",
                SelftestAfterWriting = "none"
            };
            Configuration configuration = new Configuration
            {
                DeviceName = text2,
                SelftestAfterWriting = "version"
            };
            // Keeps the version reported by the device and carries exactly one firmware entry and
            // one configuration entry.
            StarConfigurationRoot starConfigurationRoot2 = new StarConfigurationRoot
            {
                Title = "star_configuration",
                Version = starConfigurationRoot.Version,
                Firmwares = new List<global::MivaDex.VelvoRia.Internal.StarConfiguration.Firmware>
                {
                    firmware
                },
                Configurations = new List<Configuration>
                {
                    configuration
                }
            };
            string a2 = starConfigurationRoot2.ToJson();
            // The file is uploaded before the configuration that names it is sent;
            // SetConfiguration then waits up to 90000 ms.
            await WriteFileAsync("firmware.bin", data).ConfigureAwait(false);
            await Control.SetConfiguration(a2, 90000).ConfigureAwait(false);
        }
    }
}
