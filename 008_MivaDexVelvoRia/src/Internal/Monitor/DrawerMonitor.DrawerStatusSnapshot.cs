/*
 * Holds a copy of the drawer-related fields of a status detail, so DrawerMonitor can compare one
 * status with the next.
 */
using MivaDex.VelvoRia.Delegate;

namespace MivaDex.VelvoRia.Internal.Monitor
{
    internal partial class DrawerMonitor
    {
        /// <summary>
        /// Captures the drawer error flag, plus the opened method and open/close signal for drawers
        /// 1 to 4 and the connection flag for external devices 1 to 4. Every one is a nullable
        /// value type, so the snapshot keeps copies that later changes to the detail object cannot
        /// alter.
        /// </summary>
        private class DrawerStatusSnapshot
        {
            public DrawerStatusSnapshot(IStarPrinterStatusDetail detail)
            {
                DrawerOpenError = detail.DrawerOpenError;
                Drawer1OpenedMethod = detail.Drawer1OpenedMethod;
                Drawer2OpenedMethod = detail.Drawer2OpenedMethod;
                Drawer3OpenedMethod = detail.Drawer3OpenedMethod;
                Drawer4OpenedMethod = detail.Drawer4OpenedMethod;

                Drawer1OpenCloseSignal = detail.Drawer1OpenCloseSignal;
                Drawer2OpenCloseSignal = detail.Drawer2OpenCloseSignal;
                Drawer3OpenCloseSignal = detail.Drawer3OpenCloseSignal;
                Drawer4OpenCloseSignal = detail.Drawer4OpenCloseSignal;

                ExternalDevice1Connected = detail.ExternalDevice1Connected;
                ExternalDevice2Connected = detail.ExternalDevice2Connected;
                ExternalDevice3Connected = detail.ExternalDevice3Connected;
                ExternalDevice4Connected = detail.ExternalDevice4Connected;
            }

            /// <summary>
            /// The setters are public, but in the code shown only the constructor writes them.
            /// </summary>
            public bool? DrawerOpenError { get; set; }
            public DrawerOpenedMethod? Drawer1OpenedMethod { get; set; }
            public DrawerOpenedMethod? Drawer2OpenedMethod { get; set; }
            public DrawerOpenedMethod? Drawer3OpenedMethod { get; set; }
            public DrawerOpenedMethod? Drawer4OpenedMethod { get; set; }

            public bool? Drawer1OpenCloseSignal { get; set; }
            public bool? Drawer2OpenCloseSignal { get; set; }
            public bool? Drawer3OpenCloseSignal { get; set; }
            public bool? Drawer4OpenCloseSignal { get; set; }

            public bool? ExternalDevice1Connected { get; set; }
            public bool? ExternalDevice2Connected { get; set; }
            public bool? ExternalDevice3Connected { get; set; }
            public bool? ExternalDevice4Connected { get; set; }
        }
    }
}
