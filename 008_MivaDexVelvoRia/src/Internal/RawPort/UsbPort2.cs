/*
 * Implements a raw USB printer port that talks to the device through a Win32 file handle. Opening
 * happens in two stages: OpenTransportAsync looks up the printer record, then ConfirmOpenAsync
 * takes a machine-wide named mutex for that port and opens the device path for exclusive
 * read/write. Reads first pull whatever the device has into a shared bounded byte cache and then
 * take bytes out of that cache. Writes loop until every byte has been accepted or the timeout
 * passes, with a leading zero byte added for CUPS-class devices. CloseTransport releases the
 * handle, the mutex and the cache.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using MivaDex.VelvoRia.Internal.Const;
using MivaDex.VelvoRia.Internal.Enum;
using MivaDex.VelvoRia.Internal.Log;
using MivaDex.VelvoRia.Internal.NoEncryption;
using MivaDex.VelvoRia.Internal.PrinterSpec;
using MivaDex.VelvoRia.Internal.Util;
using MivaDex.VelvoRia.Internal.SystemManager;

namespace MivaDex.VelvoRia.Internal.RawPort
{
    internal partial class UsbPort2 : RawPortBase
    {
        public override bool IsOpen
        {
            get { return _handle != Win32Api.INVALID_HANDLE_VALUE; }
        }

        public override InterfaceType Interface
        {
            get { return _interfaceType; }
        }

        public override IEnumerable<string> PortNames
        {
            get
            {
                // The port's own identifier always comes first. For a printer-class device, port
                // number 7 adds the USB interface prefix plus "007", followed by the serial number
                // when one is known. For a CUPS device, the printer name is added instead.
                var availablePortNames = new List<string>() { base.Identifier };
                if(Printer != null)
                {
                    if (Printer.DeviceClass == PrinterConnectionType.Printer)
                    {
                        availablePortNames.Add(ConnectionConstants.UsbInterface + Printer.PortNumber.ToString("000"));
                        if(Printer.UsbSerialNumber != null)
                        {
                            availablePortNames.Add(Printer.UsbSerialNumber);
                        }
                    }
                    else if (Printer.DeviceClass == PrinterConnectionType.Cups)
                    {
                        availablePortNames.Add(Printer.Name);
                    }
                }

                return availablePortNames;
            }
        }

        private IntPtr _handle
        {
            get { return _Handle; }
            set { _Handle = value; }
        }

        public UsbPort2(string portName) : base(portName)
        {
            this._interfaceType = InterfaceType.Usb;

            this._handle = Win32Api.INVALID_HANDLE_VALUE;
            // Received bytes build up here between reads, with a capacity of 8388608 bytes (8
            // MiB).
            this._cache = new BoundedCollection<byte>(8388608);
        }

        protected override Task OpenTransportAsync(int timeout)
        {
            // The printer record is looked up only if none was set earlier. GetPrinter throws a
            // not-found exception instead of returning null, so a successful call leaves Printer
            // set for _doOpen.
            if (Printer == null)
            {
                Printer = this.GetPrinter(base.Identifier);
            }

            return Task.CompletedTask;
        }


        protected override Task ConfirmOpenAsync(int timeout)
        {
            // Runs on the thread pool because _doOpen blocks on mutex waits and sleeps.
            return Task.Run(() => this._doOpen(timeout));
        }

        protected override void PrepareOpen()
        {
        }

        private void _doOpen(int timeout)
        {
            var stopwatch = new Stopwatch();
            stopwatch.Start();

            // _doOpen depends on Printer having been set by OpenTransportAsync or by other code
            // beforehand.
            if (Printer == null)
            {
                var ex = new VelvoRiaUnknownException(UnexpectedState.Describe(this, 98));
                LogHelper.Create(this, 99).Log(() => LogHelper.Error(ex));
                throw ex;
            }
            else
            {
                var detectionInformation = PrinterModelProfile.DetectModel(Printer);

                string mutexName;
                // The mutex name is what stops two openers from using the same device at once. Its
                // prefix depends on the detected model for printer-class devices, with BSC10 and
                // TSP043 using a different prefix. Port number 5 ends the name with the USB
                // interface prefix plus "005". CUPS devices use the printer name instead. The
                // Global\ namespace makes the name visible across Windows sessions.
                if (Printer.DeviceClass == PrinterConnectionType.Printer)
                {
                    if (
                        detectionInformation.Model == StarPrinterModel.BSC10 ||
                        detectionInformation.Model == StarPrinterModel.TSP043
                    )
                    {
                        mutexName = @"Global\MivaDex.IOPortConnection.dll." + ConnectionConstants.UsbInterface + Printer.PortNumber.ToString("000");
                    }
                    else
                    {
                        mutexName = @"Global\MivaDex.StarIOPort.dll." + ConnectionConstants.UsbInterface + Printer.PortNumber.ToString("000");
                    }
                }
                else
                    mutexName = @"Global\MivaDex.StarIOPort.dll." + Printer.Name;

                this.mutex = new Mutex(false, mutexName);
                if (this.mutex == null)
                {
                    var ex = new Win32Exception(Marshal.GetLastWin32Error());
                    throw new VelvoRiaCommunicationException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.OpenFailed), ex);
                }
                else if (this.mutex.WaitOne(timeout, false) == false)
                {
                    this.mutex?.Close();
                    var ex = new Win32Exception(Marshal.GetLastWin32Error());
                    throw new VelvoRiaCommunicationException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.OpenFailed), ex);
                }

                // Closes and recreates the same-named mutex every 100 ms until the last Win32
                // error is no longer 183. It throws once the elapsed time exceeds the open
                // timeout.
                while (true)
                {
                    this.mutex?.Close();
                    this.mutex = new Mutex(false, mutexName);
                    if (this.mutex != null && Marshal.GetLastWin32Error() != 183)
                        break;

                    if (timeout < stopwatch.ElapsedMilliseconds)
                        throw new VelvoRiaCommunicationException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.OpenFailed));

                    Thread.Sleep(100);
                }

                // The newly created mutex object must be acquired again, with only 100 ms allowed.
                if (this.mutex.WaitOne(100, false) == false)
                {
                    this.mutex?.Close();
                    var ex = new Win32Exception(Marshal.GetLastWin32Error());
                    throw new VelvoRiaCommunicationException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.OpenFailed), ex);
                }

                try
                {
                    this._handle = this.InternalOpen(Printer.DevicePath);
                }
                catch (Exception)
                {
                    // Lets other openers proceed when the device itself cannot be opened, then
                    // passes the original exception on.
                    this.mutex?.ReleaseMutex();
                    throw;
                }
            }
        }

        protected override void CloseTransport()
        {
            // Resetting to the invalid value makes IsOpen report false.
            Win32Api.CloseHandle(this._handle);
            this._handle = Win32Api.INVALID_HANDLE_VALUE;

            this.mutex?.Close();
            this.mutex = null;

            // Clearing the cache stops bytes left from this session from being returned after a
            // reopen.
            this._cache.Clear();
        }

        protected override Task<byte[]> ReadBytes(int length)
        {
            return Task.Run(() => this.InternalRead(this._handle, length));
        }

        protected override Task<byte[]> ReadBytes(int length, int timeout)
        {
            return Task.Run(() => this.InternalRead(this._handle, length, timeout));
        }

        protected override Task<byte[]> ReadFrameAsync(int timeout)
        {
            return Task.Run(() => this.InternalReadAll(this._handle, timeout));
        }

        protected override Task WriteBytes(IEnumerable<byte> bytes, int timeout)
        {
            return Task.Run(() => InternalWrite(this._handle, bytes, timeout));
        }

        /// <summary>
        /// The argument is passed to DeviceIoControl as the control code, not used as a buffer
        /// length.
        /// </summary>
        public Task<byte[]> ReadDeviceControlAsync(uint length)
        {
            return Task.Run(() => this.InternalBulkTransferControlMemory(this._handle, length));
        }

        private IntPtr InternalOpen(string devicePath)
        {
            // Share mode NONE gives exclusive access, so a second open of the same device path
            // fails while this handle is held. OPEN_EXISTING means nothing is created when the
            // path is absent.
            var handle = Win32Api.CreateFile(
                devicePath,
                Win32Api.DesiredAccess.GENERIC_READ | Win32Api.DesiredAccess.GENERIC_WRITE,
                Win32Api.ShareMode.NONE,
                0,
                Win32Api.CreationDisposition.OPEN_EXISTING,
                Win32Api.FlagsAndAttributes.FILE_ATTRIBUTE_NORMAL,
                IntPtr.Zero);
            if (handle == Win32Api.INVALID_HANDLE_VALUE)
            {
                var ex = new Win32Exception(Marshal.GetLastWin32Error());
                throw new VelvoRiaCommunicationException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.OpenFailed), ex);
            }

            return handle;
        }

        private byte[] InternalRead(IntPtr handle, int length)
        {
            // Every read pulls at most one chunk from the device into the cache first. The Pop
            // below then reads from the cache, not directly from the device.
            this.Flush(handle);

            return this._cache.Pop(length).ToArray();
        }

        private byte[] InternalRead(IntPtr handle, int length, int timeout)
        {
            this.Flush(handle);

            return this._cache.Pop(length, timeout).ToArray();
        }

        private byte[] InternalReadAll(IntPtr handle, int timeout)
        {
            this.Flush(handle);

            return this._cache.PopAll(timeout).ToArray();
        }

        private void Flush(IntPtr handle)
        {
            // One ReadFile call of up to 8096 bytes. A failed call or an empty result pushes
            // nothing and throws nothing.
            var bufferSize = 8096;
            byte[] bytes = new byte[bufferSize];
            if (this.ReadFile(handle, bytes, (uint)bufferSize, out uint numberOfBytesReceived, 0) && 0 < numberOfBytesReceived)
            {
                // Trims the buffer to the bytes actually received so unused zeros never reach the
                // cache.
                bytes = bytes.Take((int)numberOfBytesReceived).ToArray();

                this._cache.Push(bytes);

                LogHelper.Create(this, 279).Log(() => LogHelper.Received(bytes));
            }
        }

        private bool ReadFile(IntPtr hFile, [Out] byte[] lpBuffer, uint nNumberOfBytesToRead, out uint lpNumberOfBytesRead, int lpOverlapped)
        {
            return Win32Api.ReadFile(hFile, lpBuffer, nNumberOfBytesToRead, out lpNumberOfBytesRead, lpOverlapped);
        }

        private void InternalWrite(IntPtr handle, IEnumerable<byte> bytes, int timeout)
        {
            var stopwatch = new Stopwatch();
            stopwatch.Start();

            // Counts the bytes accepted so far. Each pass resends only the remainder: with 100
            // bytes, if the first write takes 64, the next pass skips 64 and sends 36, and the
            // loop ends at 100.
            var currentCopyCounter = 0;
            while (true)
            {
                var copyBytes = bytes.Skip(currentCopyCounter).ToArray();
                var numberOfBytesWritten = WriteImpl(handle, copyBytes);
                currentCopyCounter += numberOfBytesWritten;

                // An empty input ends here on the first pass, because WriteImpl returns 0 without
                // calling WriteFile.
                if (bytes.Count() <= currentCopyCounter)
                    break;

                // The timeout is checked only after a partial write, so one blocking WriteFile
                // call can run past it.
                if (timeout < stopwatch.ElapsedMilliseconds)
                    throw new VelvoRiaCommunicationException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.WriteFailed));

                Thread.Sleep(10);
            }
        }

        private int WriteImpl(IntPtr handle, byte[] bytes)
        {
            // Skipping empty arrays keeps a CUPS device from being sent the lone zero prefix byte.
            if (bytes.Length == 0) return 0;

            if (Printer?.DeviceClass == PrinterConnectionType.Cups)
            {
                // CUPS-class devices get a zero byte in front of the payload, so 10 data bytes go
                // out as 11.
                var pBytes = new byte[bytes.Length + 1];
                pBytes[0] = 0;
                Array.Copy(bytes, 0, pBytes, 1, bytes.Length);
                bytes = pBytes;
            }

            if (!this.WriteFile(handle, bytes, (uint)bytes.Length, out uint numberOfBytesWritten, 0))
            {
                var ex = new Win32Exception(Marshal.GetLastWin32Error());
                var exception = new VelvoRiaCommunicationException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.WriteFailed), ex);
                // A failed WriteFile is logged and then thrown, which ends the InternalWrite loop.
                LogHelper.Create(this, 339).Log(() => LogHelper.Error(exception));
                throw exception;
            }
            LogHelper.Create(this, 343).Log(() => LogHelper.WriteData(bytes.Take((int)numberOfBytesWritten).ToArray()));

            if (Printer?.DeviceClass == PrinterConnectionType.Cups)
            {
                // Takes the prefix byte off the count so InternalWrite only counts payload bytes.
                // Eleven bytes written for a 10-byte payload returns 10.
                numberOfBytesWritten = numberOfBytesWritten - 1;
            }

            return (int)numberOfBytesWritten;
        }

        private bool WriteFile(IntPtr hFile, [In] byte[] lpBuffer, uint nNumberOfBytesToWrite, out uint lpNumberOfBytesWritten, int lpOverlapped)
        {
            return Win32Api.WriteFile(hFile, lpBuffer, nNumberOfBytesToWrite, out lpNumberOfBytesWritten, lpOverlapped);
        }

        private byte[] InternalBulkTransferControlMemory(IntPtr handle, uint length)
        {
            // The output buffer holds 8096 bytes and is trimmed to the size the driver reports. A
            // failed call throws with the Win32 error attached.
            var bytes = new byte[8096];
            if (this.DeviceIoControl(handle, length, IntPtr.Zero, 0, bytes, (uint)bytes.Length, out uint bytesReturned, IntPtr.Zero))
            {
                bytes = bytes.Take((int)bytesReturned).ToArray();
                return bytes;
            }
            else
            {
                var exception = new Win32Exception(Marshal.GetLastWin32Error());
                throw new VelvoRiaCommunicationException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.DeviceIoControlFailed), exception);
            }
        }

        private bool DeviceIoControl(IntPtr hDevice, uint dwIoControlCode, IntPtr lpInBuffer, uint nInBufferSize, [MarshalAs(UnmanagedType.LPArray)] byte[] lpOutBuffer, uint nOutBufferSize, out uint lpBytesReturned, IntPtr lpOverlapped)
        {
            return Win32Api.DeviceIoControl(hDevice, dwIoControlCode, lpInBuffer, nInBufferSize, lpOutBuffer, nOutBufferSize, out lpBytesReturned, lpOverlapped);
        }

        private UsbPrinterInformation GetPrinter(string portName)
        {
            // Searches the enumerated printers by this port's identifier. A missing printer
            // becomes a not-found exception.
            var printerUsb = PrinterEnumerator.GetPrinter(portName);
            if (printerUsb == null)
                throw new VelvoRiaNotFoundException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.DeviceNotFound));

            return printerUsb;
        }
    }
}
