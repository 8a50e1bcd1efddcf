// Namespaces that only `using` lines name (StarPrinter.cs, StarXpandCommandBuilder.cs,
// PrinterBuilder.cs, BluetoothDeviceLocator.cs); no type of the tree is traced to them.
namespace MivaDex.VelvoRia.Internal.AutoSwitchInterface { }

namespace MivaDex.VelvoRia.Internal.Validator { }

namespace MivaDex.VelvoRia.SystemManager { }
