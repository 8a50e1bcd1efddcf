/*
 * Carries a communication failure to event handlers; only this assembly can create it or replace
 * the exception, and ToString dumps every property.
 */
using System;

namespace MivaDex.VelvoRia;

public class CommunicationErrorEventArgs : EventArgs
{
    public VelvoRiaException Exception
    {
        get;
        internal set { field = value; }
    }

    internal CommunicationErrorEventArgs(VelvoRiaException exception)
    {
        this.Exception = exception;
    }

    public override string ToString() => ObjectDump.Utils.ObjectDump.Dump(this);
}
