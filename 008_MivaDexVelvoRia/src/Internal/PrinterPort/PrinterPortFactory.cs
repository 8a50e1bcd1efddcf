/*
 * Picks the concrete connection class for a raw port by testing its runtime type in the order TCP,
 * Bluetooth, BLE, UsbPort2, UsbPort, then choosing by emulation within that branch. Combinations
 * with no matching case, including Unknown emulation, are logged and thrown as
 * VelvoRiaUnknownException, as is a raw port of none of these types. The chosen port is then given
 * the emulation before being returned.
 */
using System;
using MivaDex.VelvoRia.Internal.Extensions;
using MivaDex.VelvoRia.Internal.RawPort;
using MivaDex.VelvoRia.Internal.Log;

namespace MivaDex.VelvoRia.Internal.PrinterPort
{
	internal class PrinterPortFactory
	{
		public static PrinterPortConnection CreatePort(RawPort2 rawPort, StarPrinterEmulation emulation, StarPrinterModel model)
		{
			PrinterPortConnection port;
			// Type tests run in sequence and the first match wins; a null rawPort fails every cast
			// and ends in the unsupported-port error.
			TcpPort tcpPort = rawPort as TcpPort;
			if (tcpPort != null)
			{
				switch (emulation)
				{
					case StarPrinterEmulation.StarLine:
					case StarPrinterEmulation.StarDot:
					case StarPrinterEmulation.StarGraphic:
					case StarPrinterEmulation.StarPRNT:
					{
						// The four Star emulations share one raster port on TCP; whether partial
						// cuts are supported comes from the model.
						port = new RasterPrinterPort(tcpPort, PrinterSpecExtensions.SupportsPartialCut(model));
						break;
					}
					case StarPrinterEmulation.EscPos:
					{
						port = new EscPosPrinterPort(tcpPort);
						break;
					}
					default:
					{
						port = null;
						break;
					}
				}
				// Reached only through the default case, that is an emulation outside the listed
				// ones, such as Unknown.
				if (port == null)
				{
					VelvoRiaException streamPortError = new VelvoRiaUnknownException(UnexpectedState.Describe(typeof(PrinterPortFactory), 30));
					LogHelper.Create(typeof(PrinterPortFactory), 31).Log(new Func<string>(() => LogHelper.Error(streamPortError)));
					throw streamPortError;
				}
			}
			else
			{
				BluetoothRawPort bluetoothPort = rawPort as BluetoothRawPort;
				if (bluetoothPort != null)
				{
					switch (emulation)
					{
						case StarPrinterEmulation.StarLine:
						case StarPrinterEmulation.StarDot:
						case StarPrinterEmulation.StarGraphic:
						case StarPrinterEmulation.StarPRNT:
						{
							port = new BluetoothPrinterPort(bluetoothPort);
							break;
						}
						case StarPrinterEmulation.EscPos:
						{
							// Bluetooth is the only transport here that accepts EscPosMobile.
							port = new CommandStatusPort(bluetoothPort);
							break;
						}
						case StarPrinterEmulation.EscPosMobile:
						{
							port = new EscPosMobilePrinterPort(bluetoothPort);
							break;
						}
						default:
						{
							port = null;
							break;
						}
					}
					if (port == null)
					{
						VelvoRiaException rawPortError = new VelvoRiaUnknownException(UnexpectedState.Describe(typeof(PrinterPortFactory), 50));
						LogHelper.Create(typeof(PrinterPortFactory), 51).Log(new Func<string>(() => LogHelper.Error(rawPortError)));
						throw rawPortError;
					}
				}
				else
				{
					BleRawPort blePort = rawPort as BleRawPort;
					if (blePort != null)
					{
						// BLE accepts StarPRNT only; any other emulation yields null and the error
						// below.
						StreamPrinterPort streamPort = (emulation == StarPrinterEmulation.StarPRNT ? new StreamPrinterPort(blePort) : null);
						port = streamPort;
						if (port == null)
						{
							VelvoRiaException byteStreamError = new VelvoRiaUnknownException(UnexpectedState.Describe(typeof(PrinterPortFactory), 65));
							LogHelper.Create(typeof(PrinterPortFactory), 66).Log(new Func<string>(() => LogHelper.Error(byteStreamError)));
							throw byteStreamError;
						}
					}
					else
					{
						UsbPort2 usbPort2 = rawPort as UsbPort2;
						if (usbPort2 != null)
						{
							switch (emulation)
							{
								case StarPrinterEmulation.StarLine:
								case StarPrinterEmulation.StarDot:
								case StarPrinterEmulation.StarGraphic:
								case StarPrinterEmulation.StarPRNT:
								{
									// The model decides the Star port class: UsbPort2 with
									// StarLine and a model that has a display gives
									// PollingStatusPort, while the same emulation on a model
									// without one gives StatusPrinterPort.
									if (PrinterSpecExtensions.HasDisplay(model))
									{
										port = new PollingStatusPort(usbPort2);
									}
									else
									{
										port = new StatusPrinterPort(usbPort2);
									}
									break;
								}
								case StarPrinterEmulation.StarCD5:
								{
									// StarCD5 is accepted only on UsbPort2.
									port = new StatusPort(usbPort2);
									break;
								}
								case StarPrinterEmulation.EscPos:
								{
									port = new EscPosSerialPrinterPort(usbPort2);
									break;
								}
								default:
								{
									port = null;
									break;
								}
							}
							if (port == null)
							{
								VelvoRiaException linePortError = new VelvoRiaUnknownException(UnexpectedState.Describe(typeof(PrinterPortFactory), 85));
								LogHelper.Create(typeof(PrinterPortFactory), 86).Log(new Func<string>(() => LogHelper.Error(linePortError)));
								throw linePortError;
							}
						}
						else
						{
							UsbPort usbPort = rawPort as UsbPort;
							if (usbPort == null)
							{
								VelvoRiaException unsupportedPortError = new VelvoRiaUnknownException(UnexpectedState.Describe(typeof(PrinterPortFactory), 107));
								LogHelper.Create(typeof(PrinterPortFactory), 108).Log(new Func<string>(() => LogHelper.Error(unsupportedPortError)));
								throw unsupportedPortError;
							}
							else
							{
								// UsbPort, like BLE, accepts StarPRNT only.
								BufferedPrinterPort bufferedPort = (emulation == StarPrinterEmulation.StarPRNT ? new BufferedPrinterPort(usbPort) : null);
								port = bufferedPort;
								if (port == null)
								{
									VelvoRiaException transportError = new VelvoRiaUnknownException(UnexpectedState.Describe(typeof(PrinterPortFactory), 100));
									LogHelper.Create(typeof(PrinterPortFactory), 101).Log(new Func<string>(() => LogHelper.Error(transportError)));
									throw transportError;
								}
							}
						}
					}
				}
			}
			// Every path that reaches here holds a non-null port; for ports built on
			// PrinterPortBase this replaces the Unknown set in its constructor.
			port.Emulation = emulation;
			return port;
		}
	}
}
