/*
 * Discovers network printers through a single local address. It broadcasts two spooler query
 * packets over UDP to each broadcast address, then listens for replies until the discovery timeout
 * passes or cancellation is requested. Each reply that parses, names a device model, meets the
 * model's version requirement and (for supported models) carries an extended name becomes a
 * StarPrinter passed to OnPrinterDiscovered. Send-and-listen rounds repeat until cancellation, and
 * any exception closes the port and ends discovery on this address.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using MivaDex.VelvoRia.Information;

namespace MivaDex.VelvoRia.Internal.StarDeviceDiscoveryManager {
    internal abstract partial class NetworkDiscovery : DeviceDiscoveryManagerBase {
        private async Task DiscoverOnAddressAsync(string localAddress, List<string> broadcastAddressList, CancellationToken cancellationToken) {
            // One parser serves every reply, and NicInformation is read right after each
            // successful Parse.
            CommandParser.NicInfoParser parser = new CommandParser.NicInfoParser();
            // The two broadcasts use different spooler versions, and both go to every broadcast
            // address in each round.
            byte[] rtqCommand = Command.SpoolCommands.BuildBroadcast(Command.SpoolCommands.SpoolerVersion.VersionFourZero);
            byte[] queryCommand = Command.SpoolCommands.BuildBroadcast(Command.SpoolCommands.SpoolerVersion.VersionOneZero);

            // The port binds to the given local address on any free local port and talks to
            // DiscoveryPort.
            RawPort.UdpPort rawPort = new RawPort.UdpPort(localAddress, RawPort.UdpPort.AnyLocalPort, "", DiscoveryPort);

            while (true) {
                try {
                    // The port is opened only if it is not already open, so later rounds reuse the
                    // port opened in the first round.
                    if (!rawPort.IsOpen) {
                        await rawPort.OpenTimedAsync(RawPort.UdpPort.OpenTimeout).ConfigureAwait(false);
                    }

                    foreach (var address in broadcastAddressList) {
                        await rawPort.SendAsync(rtqCommand, address, DiscoveryPort).ConfigureAwait(false);
                        await Task.Delay(10).ConfigureAwait(false);
                        await rawPort.SendAsync(queryCommand, address, DiscoveryPort).ConfigureAwait(false);
                        await Task.Delay(10).ConfigureAwait(false);
                    }

                    // The listen window starts after all broadcasts are sent.
                    Stopwatch stopwatch = new Stopwatch();
                    stopwatch.Start();
                    while (true) {
                        var data = await rawPort.ReadAsync(1024).ConfigureAwait(false);
                        // The whole buffer returned by the read is passed to the parser.
                        var responseStatus = parser.Parse(data, data.Length).ReturnCode;

                        if (responseStatus == CommandParser.ParseResult.Success) {
                            var nicInformation = parser.NicInformation;
                            if (nicInformation.DeviceModel == null)
                                continue;
                            var modelDetectionInformation = PrinterSpec.PrinterModelProfile.DetectModelByDeviceModel(nicInformation);
                            // Replies whose response version is below what the detected model's
                            // command name requires are ignored.
                            if (!IsVersionAtLeast(Extensions.PrinterSpecExtensions.GetCommandName(modelDetectionInformation.Model), nicInformation.ResponseVersion))
                                continue;
                            // Supported models are detected again from the extended model name,
                            // which is more specific, so their replies must include NameDetail.
                            if (Extensions.PrinterSpecExtensions.IsSupported(modelDetectionInformation.Model)) {
                                if (nicInformation.NameDetail == null)
                                    continue;
                                modelDetectionInformation = PrinterSpec.PrinterModelProfile.DetectModelByExModelName(nicInformation);
                            }

                            var printerInformation = new StarPrinterInformation {
                                ModelDetectionInformation = modelDetectionInformation,
                                Model = modelDetectionInformation.Model,
                                Emulation = Extensions.PrinterSpecExtensions.GetEmulation(modelDetectionInformation.Model),
                                NicInformation = nicInformation
                            };

                            printerInformation.ConnectionIdentifier.MacAddress = nicInformation.MacAddress;
                            // The printer is identified on the LAN by the MAC address from its
                            // reply.
                            var connectionSettings = new StarConnectionSettings(InterfaceType.Lan, nicInformation.MacAddress, true);

                            OnPrinterDiscovered(new StarPrinter(printerInformation, connectionSettings), cancellationToken);
                        }

                        // The timeout and cancellation are checked only after a read has returned
                        // and its reply has been handled.
                        if (DiscoveryTimeoutMs < stopwatch.ElapsedMilliseconds || cancellationToken.IsCancellationRequested)
                            break;

                        // Non-empty data leads to another read right away, and only an empty read
                        // waits 10 ms before polling again.
                        if (!Extensions.ArrayExtensions.IsEmpty<byte>(data))
                            continue;

                        await Task.Delay(10).ConfigureAwait(false);
                    }
                    stopwatch = null;
                }
                catch (Exception) {
                    rawPort.Close2();
                    break;
                }

                // After the listen window ends, a new broadcast round starts 10 ms later unless
                // cancellation has been requested.
                if (cancellationToken.IsCancellationRequested)
                    break;

                await Task.Delay(10).ConfigureAwait(false);
            }
            rawPort.Close2();
        }
    }
}
