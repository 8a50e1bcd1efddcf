/*
 * Keeps small lists of records as JSON files in a per-user folder under the local application data
 * directory. EnviromentAssistant supplies that folder, and JsonListStore reads and writes one file
 * as a whole list through FileStoreBase's LoadFile and SaveFile. ConnectionIdentifierStore asks a
 * printer for its identifiers on each interface and stores one record per printer.
 * BluetoothInfoManager stores Bluetooth LE records keyed by address. Each of these two stores does
 * its read, change and write under its own static lock, so two calls in this process cannot
 * interleave and lose a record.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Threading.Tasks;
using MivaDex.VelvoRia.Internal.CommandParser;
using MivaDex.VelvoRia.Internal.Enum;
using MivaDex.VelvoRia.Internal.NoEncryption;
using MivaDex.VelvoRia.Internal.PrinterPort;
using MivaDex.VelvoRia.Internal.Util;

namespace MivaDex.VelvoRia.Internal.Util
{
    /// <summary>Where the library keeps its files (logs, stored identifiers).</summary>
    internal class EnviromentAssistant
    {
        public string GetBaseDirectory()
        {
            // Directory.CreateDirectory leaves an existing folder as it is, so every call can run
            // it and still get the path back.
            var directory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "MivaDex", "VelvoRia");
            Directory.CreateDirectory(directory);
            return directory;
        }
    }

    /// <summary>
    /// A list of records kept as one JSON file under the library's base directory.
    /// </summary>
    internal class JsonListStore<T> : FileStoreBase
    {
        private readonly string fileName;

        public JsonListStore(string fileName)
        {
            this.fileName = fileName;
        }

        public override string GetRootPath()
        {
            return new EnviromentAssistant().GetBaseDirectory();
        }

        public List<T> ReadAll()
        {
            try
            {
                // The whole file is read and deserialized at once. Any exception, whether from
                // LoadFile or from malformed JSON, is caught below.
                using (var stream = new MemoryStream(LoadFile(fileName)))
                {
                    return (List<T>)new DataContractJsonSerializer(typeof(List<T>)).ReadObject(stream);
                }
            }
            catch (Exception)
            {
                // A missing or unreadable file holds no records.
                return new List<T>();
            }
        }

        public void WriteAll(List<T> records)
        {
            using (var stream = new MemoryStream())
            {
                new DataContractJsonSerializer(typeof(List<T>)).WriteObject(stream, records);
                // FileMode.Create replaces the whole file, so the list passed in must be the
                // complete set of records.
                SaveFile(stream.ToArray(), fileName, FileMode.Create);
            }
        }
    }

    /// <summary>
    /// Keeps the identifiers of every interface of the printers opened with auto switch, so a later
    /// open can reach the same printer through another interface.
    /// </summary>
    internal static class ConnectionIdentifierStore
    {
        private static readonly object SyncRoot = new object();

        private static readonly JsonListStore<StarConnectionIdentifier> Store = new JsonListStore<StarConnectionIdentifier>("ConnectionIdentifiers.json");

        /// <summary>Asks the printer for its identifiers on every interface.</summary>
        public static async Task<StarConnectionIdentifier> GetAsync(PrinterPortConnection port, int timeout)
        {
            var parser = new DeviceInfoParser();
            await CommandDispatcher.SendPrinterPortCommandAsync(port, parser, timeout, true).ConfigureAwait(false);

            // A field the reply lacks becomes UnavailableFormat rather than null.
            var identifier = new StarConnectionIdentifier
            {
                MacAddress = parser.GetField(DeviceInfoField.LanMacAddress) ?? StarConnectionIdentifier.UnavailableFormat,
                WlanMacAddress = parser.GetField(DeviceInfoField.WlanMacAddress) ?? StarConnectionIdentifier.UnavailableFormat,
                BluetoothAddress = parser.GetField(DeviceInfoField.BluetoothAddress) ?? StarConnectionIdentifier.UnavailableFormat,
                BluetoothLeAddress = parser.GetField(DeviceInfoField.BleAddress) ?? StarConnectionIdentifier.UnavailableFormat,
                UsbSerialNumber = parser.GetField(DeviceInfoField.UsbSerialNumber) ?? StarConnectionIdentifier.UnavailableFormat,
            };
            identifier.UnifyFormat();
            return identifier;
        }

        /// <summary>Stores the record, replacing any record of the same printer.</summary>
        public static void Save(StarConnectionIdentifier identifier)
        {
            // Reading, changing and writing happen under one lock so that a concurrent Save or
            // Load in this process cannot see or write a half-updated list. Because an unreadable
            // file reads as empty, saving after such a read leaves only the new record.
            lock (SyncRoot)
            {
                var records = Store.ReadAll();
                // Every record that shares any one identifier is dropped. For example, an old
                // record with the same USB serial number but a different MAC address is replaced
                // too.
                records.RemoveAll(record => SamePrinter(record, identifier));
                records.Add(identifier);
                Store.WriteAll(records);
            }
        }

        /// <summary>The stored record that shares an identifier with the given one, or null.</summary>
        public static StarConnectionIdentifier Load(StarConnectionIdentifier identifier)
        {
            if (identifier == null)
            {
                return null;
            }

            lock (SyncRoot)
            {
                // When several records match, the first one in file order wins.
                return Store.ReadAll().FirstOrDefault(record => SamePrinter(record, identifier));
            }
        }

        private static bool SamePrinter(StarConnectionIdentifier a, StarConnectionIdentifier b)
        {
            // A null or empty identifier never matches. Two records that both lack a Bluetooth
            // address are not the same printer for that reason alone, while MacAddress "X" on both
            // sides is a match.
            bool Same(string x, string y) => !string.IsNullOrEmpty(x) && x == y;
            return Same(a.MacAddress, b.MacAddress) || Same(a.WlanMacAddress, b.WlanMacAddress) || Same(a.BluetoothAddress, b.BluetoothAddress)
                || Same(a.BluetoothLeAddress, b.BluetoothLeAddress) || Same(a.UsbSerialNumber, b.UsbSerialNumber)
                || Same(a.SpecifiedIdentifier, b.SpecifiedIdentifier);
        }
    }

    /// <summary>
    /// Keeps the Bluetooth LE printers found by address, so a later open can skip the scan.
    /// </summary>
    internal static class BluetoothInfoManager
    {
        private static readonly object SyncRoot = new object();

        private static readonly JsonListStore<BluetoothLEInformation> Store = new JsonListStore<BluetoothLEInformation>("BluetoothLEDevices.json");

        public static BluetoothLEInformation Load(string address)
        {
            lock (SyncRoot)
            {
                // The address is compared as an exact, case-sensitive string, so callers must pass
                // it in the same form it was saved in.
                return Store.ReadAll().FirstOrDefault(information => information.Address == address);
            }
        }

        public static void Save(BluetoothLEInformation information)
        {
            lock (SyncRoot)
            {
                var records = Store.ReadAll();
                // Each address keeps at most one record, and the newest record is moved to the end
                // of the file.
                records.RemoveAll(record => record.Address == information.Address);
                records.Add(information);
                Store.WriteAll(records);
            }
        }
    }
}
