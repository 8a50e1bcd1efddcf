/*
 * Polls a printer for a status flag and an incoming payload at once, and reports both through an
 * InputDeviceDelegate. The request bytes are the StatusBParser command followed by the
 * PayloadParser command, and every reply passed to Process(byte[]) is fed to both parsers. A
 * successful status parse compares HasWarning with the value from the last successful parse and
 * raises OnConnected or OnDisconnected on a change. A successful payload parse hands any non-empty
 * payload to OnDataReceived. StarPrinterStatus objects are accepted unexamined, and ReportError
 * forwards to OnCommunicationError.
 */
using System.Collections.Generic;
using System.Linq;
using MivaDex.VelvoRia.Delegate;
using MivaDex.VelvoRia.Internal.CommandParser;

namespace MivaDex.VelvoRia.Internal.Monitor
{
    internal class InputDeviceMonitor : MonitorBase
    {
        private readonly InputDeviceDelegate callback;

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

        private StatusBParser statusParser = new StatusBParser();
        private PayloadParser payloadParser = new PayloadParser();
        /// <summary>
        /// Null until the first successful status parse, so that parse always raises a connection
        /// callback.
        /// </summary>
        private bool? lastState;

        internal InputDeviceMonitor(InputDeviceDelegate callback, StarPrinter printer)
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
                // Status command first, then payload command; a new array is built on each read.
                List<byte> result = new List<byte>();
                result.AddRange(this.statusParser.CommandBytes);
                result.AddRange(this.payloadParser.CommandBytes);
                return result.ToArray();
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
            return this.HandleData(data);
        }

        internal bool HandleData(byte[] data)
        {
            // Both parsers always see the whole reply. The results are held in locals before they
            // are combined, so a failed status parse does not stop the payload from being
            // dispatched. The call succeeds only when both parses do.
            bool statusParsed = this.ParseStatus(data);
            bool payloadParsed = this.ParsePayload(data);
            return statusParsed && payloadParsed;
        }

        private bool ParseStatus(byte[] data)
        {
            ParseResult2 result = this.statusParser.ParseStatusB(data, data.Length);
            if (result.ReturnCode == ParseResult.Success)
            {
                // Example: lastState is null and HasWarning is true, so null != true, OnConnected
                // fires and lastState becomes true.
                this.NotifyConnectionChange(this.lastState, this.statusParser.HasWarning);
                this.lastState = this.statusParser.HasWarning;
            }

            return result.ReturnCode == ParseResult.Success;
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

        private bool ParsePayload(byte[] data)
        {
            ParseResult2 result = this.payloadParser.ParsePayload(data, data.Length);
            if (result.ReturnCode == ParseResult.Success)
            {
                // The payload is copied into a new array before dispatch.
                this.DispatchData(this.payloadParser.Payload.ToArray());
            }

            return result.ReturnCode == ParseResult.Success;
        }

        private void DispatchData(byte[] data)
        {
            // A null or empty payload raises nothing, so a successful parse with no data stays
            // silent.
            if (data is null || data.Length == 0)
            {
                return;
            }
            
            this.RaiseDataReceived(data);
        }

        internal void RaiseConnected()
        {
            this.callback.OnConnected(this.printer);
        }

        internal void RaiseDisconnected()
        {
            this.callback.OnDisconnected(this.printer);
        }

        internal void RaiseDataReceived(byte[] data)
        {
            this.callback.OnDataReceived(this.printer, data);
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
