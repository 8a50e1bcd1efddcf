/*
 * Finds printers on IPv4 networks. A run takes each adapter's address and mask from
 * GetAdapterAddresses. For each adapter it builds a target list of an optional preset LocalAddress
 * plus the subnet broadcast address, then calls DiscoverOnAddressAsync for all adapters
 * concurrently. The run ends when all of those tasks finish or cancellation is seen. The static
 * Discover sets up a SubnetDiscovery from the caller's identifiers, waits for its Started handler,
 * and returns the printer whose MAC or IP matched, or throws if none did.
 */
namespace MivaDex.VelvoRia.Internal.StarDeviceDiscoveryManager
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using MivaDex.VelvoRia.Internal.Command;
    using MivaDex.VelvoRia.Internal.Log;
    using MivaDex.VelvoRia.Internal.SystemManager;
    using MivaDex.VelvoRia.Internal.Util;

    internal abstract partial class NetworkDiscovery : DeviceDiscoveryManagerBase
    {
        protected abstract IEnumerable<Tuple<string, string>> GetAdapterAddresses();

        public override void StopAll()
        {
            // Thrown with ErrorCode 2001 when no IPv4 address is present; otherwise nothing
            // happens.
            if (!Ipv4NetworkHelper.HasIPv4Address)
            {
                var e = new VelvoRiaIllegalDeviceStateException(
                    ErrorMessages.GetMessage(VelvoRiaErrorMessage.NetworkUnavailable))
                {
                    ErrorCode = 2001
                };
                LogHelper.Create(typeof(NetworkDiscovery), 109).Log(() => LogHelper.Error(e));

                throw e;
            }
        }

        protected async override Task RunDiscoveryAsync(CancellationToken cancellationToken)
        {
            var taskDiscover = Task.Run(async () =>
            {
                var tasks = new List<Task>();

                // Each tuple is (local address, subnet mask), and both must pass the IPv4 check or
                // ComputeBroadcastAddress throws.
                var interfaces = GetAdapterAddresses();

                foreach (var interfaceInfo in interfaces)
                {
                    var socketInterface = interfaceInfo.Item1;
                    var subnetMask = interfaceInfo.Item2;

                    var ipAddressList = new List<string>();
                    // A preset address is listed ahead of the broadcast address for every adapter.
                    if (LocalAddress != null)
                    {
                        ipAddressList.Add(LocalAddress);
                    }
                    ipAddressList.Add(ComputeBroadcastAddress(socketInterface, subnetMask));

                    var task = DiscoverOnAddressAsync(
                        socketInterface,
                        ipAddressList,
                        cancellationToken);

                    tasks.Add(task);
                }

                await Task.WhenAll(tasks.ToArray())
                    .ConfigureAwait(false);
            });
            // Polls the token every 10 ms so the run can end on cancellation even while adapter
            // tasks are still pending.
            var taskWait = Task.Run(async () =>
            {
                while (!cancellationToken.IsCancellationRequested)
                {
                    await Task.Delay(10).
                        ConfigureAwait(false);
                }
            });

            // Completes on whichever finishes first; after cancellation, the adapter tasks are no
            // longer awaited here.
            await Task.WhenAny(taskDiscover, taskWait)
                .ConfigureAwait(false);
        }

        public static Task<StarPrinter> DiscoverAsync(List<string> identifierList, int timeout)
        {
            return Task.Run(() => Discover(identifierList, timeout));
        }

        public static StarPrinter Discover(List<string> identifierList, int timeout)
        {
            var stopwatch = new Stopwatch();
            stopwatch.Start();

            StarPrinter retval = null;

            bool flag = false;

            var macList = new List<string>();
            var nw = new SubnetDiscovery();
            foreach (string identifier in identifierList)
            {
                macList.Add(StringHelpers.NormalizeAddress(identifier));
                // An IPv4 identifier also becomes the preset target address; with several, the
                // last one wins.
                if (BluetoothPatterns.IsIPv4Address(identifier))
                {
                    nw.LocalAddress = identifier;
                }
            }

            void finishDetectPrinter(object sender, PrinterFoundEventArgs e)
            {
                // Matches on the sentinel identifier, the NIC MAC address or its IP address, and
                // the non-short-circuit | evaluates all three.
                if ((macList.Contains("FirstFoundDevice__DefinedByStar"))
                    | (macList.Contains(e.Printer.Information.NicInformation.MacAddress))
                    | (macList.Contains(e.Printer.Information.NicInformation.IPAddress)))
                {
                    retval = e.Printer;
                    nw.StopDiscovery();
                }

            }
            void finishDetect(object sender, EventArgs e)
            {
                flag = true;
            }

            nw.PrinterFound2 += finishDetectPrinter;
            nw.Started += finishDetect;

            int timeoutDiscovery = timeout - (int)stopwatch.ElapsedMilliseconds;
            // Whatever budget remains after setup, clamped at zero, bounds the discovery.
            nw.DiscoveryTime = timeoutDiscovery < 0 ? 0 : timeoutDiscovery;

            nw.StartDiscovery();

            // Busy-waits in 10 ms steps until the Started handler sets flag.
            while (flag == false)
            {
                Extensions.TaskExtensions.WaitSync(Task.Delay(10));
            }

            if (retval == null)
            {
                var e = new VelvoRiaNotFoundException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.DeviceNotFound));
                LogHelper.Create(typeof(NetworkDiscovery), 94).Log(() => LogHelper.Error(e));
                throw e;
            }

            return retval;
        }

        static string ComputeBroadcastAddress(string ipAddress, string subnetMask)
        {
            if (!(BluetoothPatterns.IsIPv4Address(ipAddress) && BluetoothPatterns.IsIPv4Address(subnetMask)))
            {
                var e = new VelvoRiaUnknownException(UnexpectedState.Describe(typeof(NetworkDiscovery), 263));
                LogHelper.Create(typeof(NetworkDiscovery), 264).Log(() => LogHelper.Error(e));
                throw e;
            }

            var broadcastAddress = new byte[4];

            var ipByteString = ipAddress.Split('.');
            var subnetMaskByteString = subnetMask.Split('.');

            for (int i = 0; i < 4; ++i)
            {
                broadcastAddress[i] = (byte)(
                    byte.Parse(ipByteString[i]) | (~byte.Parse(subnetMaskByteString[i])));
            }

            return new System.Net.IPAddress(broadcastAddress).ToString();
        }

        static readonly int DiscoveryPort = 22222;
        static readonly int DiscoveryTimeoutMs = 5000;

        string localAddress;

        string LocalAddress
        {
            get
            {
                return localAddress;
            }
            set
            {
                localAddress = value;
            }
        }

        /// <summary>
        /// Removes the response prefix, splits on dots and drops any piece that is not an integer,
        /// so "1.2.x.4" with no prefix present yields [1, 2, 4].
        /// </summary>
        static internal int[] ParseVersionParts(string version)
        {
            return version.Replace(SpoolCommands.ResponsePrefix, "").
                    Split('.').
                        Where(x => int.TryParse(x, out var _)).
                        Select(int.Parse).
                        ToArray();
        }

        /// <summary>
        /// Compares part by part and returns at the first difference. If all shared parts are equal
        /// the result is true, so a check of "1.2" against a minimum of "1.2.5" is true. A check of
        /// "1.9" against a minimum of "1.10" is false because 9 &lt; 10. A null or empty check is
        /// false, while minimum must be non-null.
        /// </summary>
        bool IsVersionAtLeast(string minimum, string check)
        {
            if (string.IsNullOrEmpty(check))
                return false;

            var parts_minimum = ParseVersionParts(minimum);
            var parts_check = ParseVersionParts(check);

            for (int i = 0; i < Math.Min(parts_minimum.Length, parts_check.Length); i++)
            {
                if (parts_check[i] > parts_minimum[i])
                    return true;
                else if (parts_check[i] < parts_minimum[i])
                    return false;
            }

            return true;
        }
    }

    internal class SubnetDiscovery : NetworkDiscovery
    {
        /// <summary>
        /// Feeds Ipv4NetworkHelper's address list to the scan, and RunDiscoveryAsync reads Item1 as
        /// the address and Item2 as the mask.
        /// </summary>
        protected override IEnumerable<Tuple<string, string>> GetAdapterAddresses()
        {
            return Ipv4NetworkHelper.GetIPv4Addresses();
        }
    }
}
