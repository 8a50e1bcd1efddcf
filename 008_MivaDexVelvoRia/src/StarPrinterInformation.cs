/*
 * Gathers what is known about one printer: its model, its emulation and internal connection
 * records that this assembly fills in after construction, since the constructor and every setter
 * are internal. Public callers see the records only through two computed views. Detail copies
 * selected LAN and Bluetooth fields into a new StarPrinterInformationDetail, and Reserved flattens
 * the records' public properties into a name-to-value dictionary by reflection. Both views are
 * rebuilt on each access.
 */
using System.Collections.Generic;
using NoEncryption = MivaDex.VelvoRia.Internal.NoEncryption;

namespace MivaDex.VelvoRia;

public class StarPrinterInformation
{
    private StarPrinterModel _model = StarPrinterModel.Unknown;

    public StarPrinterModel Model
    {
        get => this._model;
        internal set { this._model = value; }
    }

    private StarPrinterEmulation _emulation = StarPrinterEmulation.Unknown;

    public StarPrinterEmulation Emulation
    {
        get => this._emulation;
        internal set { this._emulation = value; }
    }

    /// <summary>
    /// Edits to the returned object never flow back here. LAN fields stay null without
    /// NicInformation. The Bluetooth address is copied unconditionally because ConnectionIdentifier
    /// starts non-null, while the device name needs BluetoothDeviceInformation. Usb is left as
    /// constructed.
    /// </summary>
    public StarPrinterInformationDetail Detail
    {
        get
        {
            StarPrinterInformationDetail result = new();

            if (this.NicInformation is not null)
            {
                result.Lan.MacAddress = this.NicInformation.MacAddress;
                result.Lan.IPAddress = this.NicInformation.IPAddress;
            }

            result.Bluetooth.Address = this.ConnectionIdentifier.BluetoothAddress;

            if (this.BluetoothDeviceInformation is not null)
            {
                result.Bluetooth.DeviceName = this.BluetoothDeviceInformation.Name;
            }

            return result;
        }
    }

    /// <summary>
    /// Reads the identifier first, then the NIC, USB, Bluetooth device and model detection records,
    /// skipping null ones. Keys are bare property names, so if two records both had a property X,
    /// the value from the later record would remain. BluetoothLEInformation is not read here.
    /// </summary>
    public IReadOnlyDictionary<string, object?> Reserved
    {
        get
        {
            Dictionary<string, object?> result = [];

            foreach (var property in this.ConnectionIdentifier
                                         .GetType()
                                         .GetProperties())
            {
                result[property.Name] = property.GetValue(this.ConnectionIdentifier);
            }

            if (this.NicInformation is not null)
            {
                foreach (var property in this.NicInformation
                                             .GetType()
                                             .GetProperties())
                {
                    result[property.Name] = property.GetValue(this.NicInformation);
                }
            }

            if (this.UsbPrinterInformation is not null)
            {
                foreach (var property in this.UsbPrinterInformation
                                             .GetType()
                                             .GetProperties())
                {
                    result[property.Name] = property.GetValue(this.UsbPrinterInformation);
                }
            }

            if (this.BluetoothDeviceInformation is not null)
            {
                foreach (var property in this.BluetoothDeviceInformation
                                             .GetType()
                                             .GetProperties())
                {
                    result[property.Name] = property.GetValue(this.BluetoothDeviceInformation);
                }
            }

            if (this.ModelDetectionInformation is not null)
            {
                foreach (var property in this.ModelDetectionInformation
                                             .GetType()
                                             .GetProperties())
                {
                    result[property.Name] = property.GetValue(this.ModelDetectionInformation);
                }
            }

            return result;
        }
    }

    /// <summary>
    /// Starts as a new identifier so both views can read it without a null check.
    /// </summary>
    internal NoEncryption.StarConnectionIdentifier ConnectionIdentifier
    {
        get;
        set;
    } = new();

    /// <summary>
    /// Optional records; a null one adds nothing to Detail or Reserved.
    /// </summary>
    internal NoEncryption.StarNicInformation? NicInformation
    {
        get;
        set;
    }

    internal NoEncryption.UsbPrinterInformation? UsbPrinterInformation
    {
        get;
        set;
    }

    internal NoEncryption.BluetoothDeviceInformation? BluetoothDeviceInformation
    {
        get;
        set;
    }

    internal NoEncryption.ModelDetectionInformation? ModelDetectionInformation
    {
        get;
        set;
    }

    internal NoEncryption.BluetoothLEInformation? BluetoothLEInformation
    {
        get;
        set;
    }

    // Constructor
    internal StarPrinterInformation()
    {
    }

    public override string ToString() => ObjectDump.Utils.ObjectDump.Dump(this);
}
