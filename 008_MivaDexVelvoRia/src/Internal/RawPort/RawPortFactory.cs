/*
 * Chooses the concrete raw port for a connection setting. In Standard mode the interface type
 * selects a TCP, Bluetooth, BLE or USB port; for USB, a printer lookup by identifier picks between
 * two USB port classes by device class. Strict mode accepts only BluetoothLE and returns a
 * different BLE port class. A FactoryContext holds the identifier and an unsupported-interface
 * error built in advance. The rejecting branches log and throw that one object, except the USB
 * not-found branch, which replaces it first.
 */
using MivaDex.VelvoRia.Internal.Enum;
using MivaDex.VelvoRia.Internal.Log;
using MivaDex.VelvoRia.Internal.NoEncryption;
using MivaDex.VelvoRia.Internal.SystemManager;
using System.Threading.Tasks;

namespace MivaDex.VelvoRia.Internal.RawPort
{
    /// <summary>
    /// Rawポートを用意するファクトリクラス
    /// </summary>
    internal class RawPortFactory
    {
        /// <summary>
        /// ポート番号
        /// </summary>
        private static readonly int PortNumber = 9100;

        /// <summary>
        /// 生ポートを取得する
        /// </summary>
        /// <param name="settings">
        /// ポート情報
        /// </param>
        /// <returns>
        /// 生ポート情報
        /// </returns>
        public static RawPort2 CreatePort(StarConnectionSettings settings, RawPortFactory.PortMode mode = RawPortFactory.PortMode.Standard, System.Collections.Generic.List<string> portNames = null)
        {
            // The error is created before any branch runs. Unsupported branches throw it as is,
            // and the USB branch overwrites it with a not-found error.
            var context = new FactoryContext
            {
                Identifier = settings.Identifier,
                Error = new VelvoRiaArgumentException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.NotSupportedInterface)),
            };

            switch (mode)
            {
                case PortMode.Standard:
                    switch (settings.InterfaceType)
                    {
                        case InterfaceType.Lan:
                            // LAN always uses the fixed port number in PortNumber. portNames is
                            // passed on only here; every other branch ignores it.
                            return new TcpPort(context.Identifier, PortNumber, portNames);
                        case InterfaceType.Bluetooth:
                            return new BluetoothRawPort(context.Identifier);
                        case InterfaceType.BluetoothLE:
                            // Only this Standard BluetoothLE branch uses PassKeyForBluetoothLE.
                            return new StarBleRawPort(context.Identifier, settings.PassKeyForBluetoothLE);
                        case InterfaceType.Usb:
                            // The lookup runs on a pool thread and is waited on synchronously, so
                            // CreatePort blocks until GetUsbPrinter returns. GetResult rethrows
                            // any exception the lookup raises.
                            var awaiter = Task.Run(() => context.GetUsbPrinter()).GetAwaiter();

                            // A null lookup result makes the switch value null and falls through
                            // to default, as does any device class other than Win, Osx or Win7.
                            // Both cases throw not-found.
                            switch (awaiter.GetResult()?.DeviceClass)
                            {
                                case PrinterConnectionType.Win:
                                case PrinterConnectionType.Osx:
                                    return new UsbPort2(context.Identifier);
                                case PrinterConnectionType.Win7:
                                    return new UsbPort(context.Identifier);
                                default:
                                    context.Error = new VelvoRiaNotFoundException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.DeviceNotFound));
                                    LogHelper.Create(typeof(RawPortFactory), 69).Log(context.GetNotFoundMessage);
                                    throw context.Error;
                            }
                        default:
                            LogHelper.Create(typeof(RawPortFactory), 72).Log(context.GetUnsupportedMessage);
                            throw context.Error;
                    }
                // Strict mode ignores portNames and the BLE pass key.
                case PortMode.Strict:
                    if (settings.InterfaceType == InterfaceType.BluetoothLE)
                    {
                        return new LegacyBleRawPort(context.Identifier);
                    }
                    else
                    {
                        LogHelper.Create(typeof(RawPortFactory), 40).Log(context.GetLogMessage);
                        throw context.Error;
                    }
                // Reached only for a PortMode value outside the declared members, such as an
                // integer cast to the enum.
                default:
                    LogHelper.Create(typeof(RawPortFactory), 76).Log(context.GetDefaultMessage);
                    throw context.Error;
            }
        }

        /// <summary>
        /// Its four message methods all format the same Error field and differ only in name.
        /// </summary>
        private sealed class FactoryContext
        {
            public VelvoRiaException Error;

            public string Identifier;

            internal string GetLogMessage()
            {
                return LogHelper.Error(Error);
            }

            /// <summary>
            /// Looks up the USB printer by the identifier copied from the settings.
            /// </summary>
            internal UsbPrinterInformation GetUsbPrinter()
            {
                return PrinterEnumerator.GetPrinter(Identifier);
            }

            internal string GetNotFoundMessage()
            {
                return LogHelper.Error(Error);
            }

            internal string GetUnsupportedMessage()
            {
                return LogHelper.Error(Error);
            }

            internal string GetDefaultMessage()
            {
                return LogHelper.Error(Error);
            }
        }

        /// <summary>
        /// StarRawPortFactoryで使用するパス分岐を指定するモード
        /// </summary>
        public enum PortMode
        {
            /// <summary>
            /// (デフォルト)プリンタ通信用パスへの分岐
            /// </summary>
            Standard = 0,

            /// <summary>
            /// Selects LegacyBleRawPort for BluetoothLE; every other interface is rejected in this
            /// mode.
            /// </summary>
            Strict = 1,
        }
    }
}
