/*
 * Delivers bytes read from an input device to event handlers; the data starts as an empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MivaDex.VelvoRia;

public class InputDeviceDataReceivedEventArgs : EventArgs
{
    private IReadOnlyList<byte> _data = Array.Empty<byte>().ToList();

    public IReadOnlyList<byte> Data
    {
        // Each read returns a new array copy, so changes to the returned array never reach the
        // stored list.
        get => this._data.ToArray();
        internal set { this._data = value; }
    }

    public override string ToString() => ObjectDump.Utils.ObjectDump.Dump(this);
}
