/*
 * Watches printer replies for one status flag and reports its changes to a DisplayDelegate. The
 * request bytes come from a StatusAParser command. Each reply given to Process(byte[]) is parsed
 * by that same parser, and the parser's HasError flag is compared with the value kept from the
 * last successful parse. A change raises OnConnected when the flag is now true and OnDisconnected
 * when it is false. ReportError forwards straight to OnCommunicationError, and StarPrinterStatus
 * objects are accepted without being examined.
 */
using System.Linq;
using MivaDex.VelvoRia.Delegate;

namespace MivaDex.VelvoRia.Internal.Monitor
{
    internal class DisplayMonitor : MonitorBase
    {
        private readonly DisplayDelegate callback;

        private StarPrinter printer;
        StarPrinter MonitorBase.Printer2
        {
            get
            {
                return printer;
            }
            set
            {
                printer = value;
            }
        }

        private MivaDex.VelvoRia.Internal.CommandParser.StatusAParser parser = new MivaDex.VelvoRia.Internal.CommandParser.StatusAParser();
        /// <summary>
        /// Null until the first successful parse, so that parse always raises one callback.
        /// </summary>
        private bool? lastState;

        internal DisplayMonitor(DisplayDelegate callback, StarPrinter printer)
        {
            this.callback = callback;
            this.printer = printer;
        }

        bool MonitorBase.IsExclusive
        {
            get
            {
                return false;
            }
        }

        byte[] MonitorBase.Buffer
        {
            get
            {
                return RequestBytes;
            }
        }

        private byte[] RequestBytes
        {
            get
            {
                // LINQ ToArray builds a new array on each read.
                return parser.CommandBytes.ToArray();
            }
        }

        bool MonitorBase.Process(StarPrinterStatus status)
        {
            return this.HandleStatus(status);
        }
        internal bool HandleStatus(StarPrinterStatus status)
        {
            return true;
        }

        bool MonitorBase.Process(byte[] data)
        {
            return HandleData(data);
        }

        internal bool HandleData(byte[] data)
        {
            return this.ParseStatus(data);
        }

        private bool ParseStatus(byte[] data)
        {
            MivaDex.VelvoRia.Internal.CommandParser.ParseResult2 result = this.parser.ParseStatusA(data, data.Length);
            if (result.ReturnCode == MivaDex.VelvoRia.Internal.CommandParser.ParseResult.Success)
            {
                // Notify before storing, because the comparison needs the old value. Example:
                // lastState is null and HasError is false, so null != false, OnDisconnected fires
                // and lastState becomes false; a later parse that also gives false raises nothing.
                NotifyConnectionChange(this.lastState, this.parser.HasError);
                this.lastState = this.parser.HasError;
            }

            // A failed parse leaves lastState untouched and reports false.
            return result.ReturnCode == MivaDex.VelvoRia.Internal.CommandParser.ParseResult.Success;
        }

        private void NotifyConnectionChange(bool? previous, bool current)
        {
            if (previous != current)
            {
                if (current)
                {
                    this.RaiseConnected();
                }
                else
                {
                    this.RaiseDisconnected();
                }
            }
        }

        internal void RaiseConnected()
        {
            this.callback.OnConnected(this.printer);
        }

        internal void RaiseDisconnected()
        {
            this.callback.OnDisconnected(this.printer);
        }

        void MonitorBase.ReportError(VelvoRiaException exception)
        {
            this.RaiseError(exception);
        }
        internal void RaiseError(VelvoRiaException exception)
        {
            this.callback.OnCommunicationError(this.printer, exception);
        }
    }
}
