/*
 * Wraps a StarIO port that is opened by name, settings and timeout. GetPort must succeed before
 * the status, write, read and firmware calls, each of which throws PortException while Port is
 * null. Close releases the port through the factory and clears it, so GetPort can open it again.
 */
using System;
using System.Collections.Generic;
using MivaDex.StarIO;

namespace RemoteConfigSetting
{
    class StarIOWrapper
    {
        private string portName = "";
        private string portSettings = "";
        private int timeout = 10000;
        public StarIOWrapper(string portName, string portSettings, int timeout)
        {
            this.portName = portName;
            this.portSettings = portSettings;
            this.timeout = timeout;
        }
        public IPort Port { get; set; }

        public bool GetPort()
        {
            // Stores whatever the factory returns, so a null return leaves Port null and the
            // method reports false.
            Port = MivaDex.StarIO.Factory.I.GetPort(portName, portSettings, timeout);

            if (Port == null)
            {
                return false;
            }

            return true;
        }

        public StarPrinterStatus GetPrinterStatus()
        {
            if (Port == null)
            {
                throw new PortException(string.Empty);
            }

            StarPrinterStatus status = Port.GetParsedStatus();

            return status;
        }
        public void WritePort(byte[] data, ref uint totalSizeCommunicated)
        {
            if (Port == null)
            {
                throw new PortException(string.Empty);
            }

            totalSizeCommunicated = 0;

            // Loops until every byte is written, passing the current offset and the remaining
            // count each time; for a 10-byte buffer, writes of 6 and then 4 bytes end with the
            // counter at 10. A zero-byte write throws, which stops the loop from spinning forever.
            while (totalSizeCommunicated < Convert.ToUInt32(data.Length))
            {
                uint commSize = Port.WritePort(data, totalSizeCommunicated, Convert.ToUInt32(data.Length) - totalSizeCommunicated);
                if (commSize == 0)
                {
                    throw new PortException(string.Empty);
                }
                totalSizeCommunicated += commSize;
            }
        }
        public byte[] ReadPort()
        {
            if (Port == null)
            {
                throw new PortException("port is null.");
            }
            // Reads at most 512 bytes in one call and trims the buffer to the count returned, so
            // an empty read gives a zero-length array.
            byte[] readData = new byte[512];
            uint length = Port.ReadPort(ref readData, 0, (uint)readData.Length);
            Array.Resize(ref readData, (int)length);

            return readData;
        }

        public Dictionary<string, string> GetFirmwareVersion()
        {
            if (Port == null)
            {
                throw new PortException(string.Empty);
            }
            Dictionary<string, string> firmwareInformation = new Dictionary<string, string>();
            firmwareInformation = Port.GetFirmwareInformation();
            return firmwareInformation;
        }

        public void Close()
        {
            if (Port != null)
            {
                MivaDex.StarIO.Factory.I.ReleasePort(Port);
                Port = null;
            }
        }
    }
}
