namespace MivaDex.VelvoRia
{
    /// <summary>
    /// Drawer and external device part of a printer status (StarPrinterStatus.Detail,
    /// DrawerDelegate.OnStatusChanged). Null means the printer did not report the value.
    /// </summary>
    public interface IStarPrinterStatusDetail
    {
        bool? DrawerOpenError { get; }

        DrawerOpenedMethod? Drawer1OpenedMethod { get; }
        DrawerOpenedMethod? Drawer2OpenedMethod { get; }
        DrawerOpenedMethod? Drawer3OpenedMethod { get; }
        DrawerOpenedMethod? Drawer4OpenedMethod { get; }

        bool? Drawer1OpenCloseSignal { get; }
        bool? Drawer2OpenCloseSignal { get; }
        bool? Drawer3OpenCloseSignal { get; }
        bool? Drawer4OpenCloseSignal { get; }

        bool? ExternalDevice1Connected { get; }
        bool? ExternalDevice2Connected { get; }
        bool? ExternalDevice3Connected { get; }
        bool? ExternalDevice4Connected { get; }
    }
}
