/*
 * Reports the drawer open/close signal to handlers; the flag starts false and only this assembly
 * sets it.
 */
using System;

namespace MivaDex.VelvoRia;

public class DrawerOpenCloseSignalSwitchedEventArgs : EventArgs
{
    public bool OpenCloseSignal
    {
        get;
        internal set { field = value; }
    }

    public override string ToString() => ObjectDump.Utils.ObjectDump.Dump(this);
}
