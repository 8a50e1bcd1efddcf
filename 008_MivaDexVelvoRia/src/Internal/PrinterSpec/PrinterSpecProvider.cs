/*
 * Picks the detector class that matches the runtime type of a port, so each transport is detected
 * in its own way.
 */
namespace MivaDex.VelvoRia.Internal.PrinterSpec
{
    using MivaDex.VelvoRia.Internal.Log;
    using MivaDex.VelvoRia.Internal.RawPort;

    internal class PrinterSpecProvider
    {
        public static PrinterSpecification CreateConnection(RawPort2 a)
        {
            PrinterSpecification printerSpec;
            // The first matching type check wins, so if one port class derives from another, the
            // more derived check has to come first.
            if (a is TcpPort)
            {
                printerSpec = new PortConnector((TcpPort)a);
            }
            else if (a is BluetoothRawPort)
            {
                printerSpec = new PrinterEmulationDetector((BluetoothRawPort)a);
            }
            else if (a is BleRawPort)
            {
                printerSpec = new ModelDetectingConnector((BleRawPort)a);
            }
            else if (a is UsbPort2)
            {
                printerSpec = new DiscoveryPrinterDetector((UsbPort2)a);
            }
            else if (a is UsbPort)
            {
                printerSpec = new DiscoveredPrinterConnection((UsbPort)a);
            }
            else
            {
                // An unlisted port type is logged and raised as an unknown-state error; null is
                // never returned.
                var exception = new VelvoRiaUnknownException(UnexpectedState.Describe(typeof(PrinterSpecProvider), 37));
                LogHelper.Create(typeof(PrinterSpecProvider), 38).Log(() => LogHelper.Error(exception));
                throw exception;
            }

            return printerSpec;
        }
    }
}
