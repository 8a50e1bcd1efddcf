/*
 * Announces a discovered printer to handlers; the printer is fixed by the constructor and exposed
 * read-only.
 */
using System;

namespace MivaDex.VelvoRia;

public class StarPrinterFoundEventArgs : EventArgs
{
    private readonly StarPrinter _printer;

    public StarPrinter Printer
    {
        get => this._printer;
    }

    public StarPrinterFoundEventArgs(StarPrinter printer)
    {
        this._printer = printer;
    }

    public override string ToString() => ObjectDump.Utils.ObjectDump.Dump(this);
}
