/*
 * Wraps one Win32 spooler printer handle, opened for a print queue, to list, add, resize and
 * delete paper forms and to read or change the current user's default paper and orientation. The
 * constructor opens the handle, the handle-based methods reuse it, and the finalizer closes it.
 * Form methods pass sizes in thousandths of a millimetre through FORM_INFO_1. Default-paper
 * methods read the driver's ANSI DEVMODE with DocumentProperties, edit it, let the driver merge
 * the edit, and then store it as level-9 printer info. Paper names are also read through
 * System.Drawing PrinterSettings, which is keyed by the same printer name.
 */
#nullable disable
using System;
using System.Runtime.InteropServices;
using System.Printing;
using System.Drawing.Printing;
using System.Collections.Generic;
using System.Text;



namespace PrinterPaperUtility.Win32Spooler
{
    public class PrinterManager
    {
        /// <summary>
        /// Set only after OpenPrinter succeeds; it serves both as the spooler device name and as
        /// PrinterSettings.PrinterName.
        /// </summary>
        public readonly string printerName = "";
        public readonly string modelName = "";

        /// <summary>
        /// Spooler handle opened by the constructor and passed to every form, DEVMODE and
        /// printer-data call; the finalizer closes it.
        /// </summary>
        private readonly IntPtr hPrinter = IntPtr.Zero;

        [Flags]
        private enum SendMessageTimeoutFlags : uint
        {
            SMTO_NORMAL = 0x0,
            SMTO_BLOCK = 0x1,
            SMTO_ABORTIFHUNG = 0x2,
            SMTO_NOTIMEOUTIFNOTHUNG = 0x8
        }

        private const int WM_SETTINGCHANGE = 0x001A;
        private const int HWND_BROADCAST = 0xffff;

        /// <summary>
        /// Mirrors PRINTER_DEFAULTS; with a null datatype and DEVMODE, only DesiredAccess affects
        /// how the printer is opened.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct structPrinterDefaults
        {
            [MarshalAs(UnmanagedType.LPTStr)]
            public string pDatatype;
            public IntPtr pDevMode;
            [MarshalAs(UnmanagedType.I4)]
            public int DesiredAccess;
        }

        [DllImport("winspool.Drv", EntryPoint = "OpenPrinter",
            SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = false,
            CallingConvention = CallingConvention.StdCall)
        ]
        [System.Security.SuppressUnmanagedCodeSecurity]
        private static extern bool OpenPrinter([MarshalAs(UnmanagedType.LPTStr)]
            string printerName, out IntPtr phPrinter, ref structPrinterDefaults pd);

        [DllImport("winspool.Drv", EntryPoint = "ClosePrinter",
            SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = false,
            CallingConvention = CallingConvention.StdCall)
        ]
        [System.Security.SuppressUnmanagedCodeSecurity]
        private static extern bool ClosePrinter(IntPtr phPrinter);

        [DllImport("winspool.drv", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        [System.Security.SuppressUnmanagedCodeSecurity]
        private static extern int GetPrinterData(IntPtr hPrinter, string pValueName, out uint pType, IntPtr pData, uint nSize, out uint pcbNeeded);

        [DllImport("winspool.drv", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        [System.Security.SuppressUnmanagedCodeSecurity]
        private static extern uint SetPrinterData(IntPtr hPrinter, string pValueName, uint Type, IntPtr pData, uint cbData);

        /// <summary>
        /// Level 1 means the form argument is a FORM_INFO_1, laid out by FormInfo1.
        /// </summary>
        [DllImport("winspool.Drv", EntryPoint = "AddFormW", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true,
           CallingConvention = CallingConvention.StdCall)]
        [System.Security.SuppressUnmanagedCodeSecurity]
        private static extern bool AddForm(IntPtr phPrinter, [MarshalAs(UnmanagedType.I4)] int level, ref FormInfo1 form);

        /// <summary>
        /// With ExactSpelling false and a Unicode charset, the runtime binds the W-suffixed export,
        /// so this call matches the Unicode FormInfo1 layout.
        /// </summary>
        [DllImport("winspool.Drv", EntryPoint = "SetForm", SetLastError = true, CharSet = CharSet.Unicode,
           CallingConvention = CallingConvention.StdCall)]
        [System.Security.SuppressUnmanagedCodeSecurity]
        private static extern bool SetForm(IntPtr phPrinter,
           string paperName, [MarshalAs(UnmanagedType.I4)] int level, ref FormInfo1 form);

        /// <summary>
        /// Called once with a null buffer and size 0 to learn the needed size, then again with a
        /// buffer of that size.
        /// </summary>
        [DllImport("winspool.Drv", EntryPoint = "GetForm", SetLastError = true, CharSet = CharSet.Unicode,
           CallingConvention = CallingConvention.StdCall)]
        [System.Security.SuppressUnmanagedCodeSecurity]
        private static extern bool GetForm(IntPtr phPrinter,
           string paperName, [MarshalAs(UnmanagedType.I4)] int level, IntPtr form, int dwBuf, out int dwNeeded);

        [DllImport("winspool.Drv", EntryPoint = "DeleteForm", SetLastError = true, CharSet = CharSet.Unicode,
           CallingConvention = CallingConvention.StdCall)]
        [System.Security.SuppressUnmanagedCodeSecurity]
        private static extern bool DeleteForm(IntPtr phPrinter, [MarshalAs(UnmanagedType.LPTStr)] string pName);

        [DllImport("kernel32.dll", EntryPoint = "GetLastError", SetLastError = false, ExactSpelling = true,
           CallingConvention = CallingConvention.StdCall)]
        [System.Security.SuppressUnmanagedCodeSecurity]
        private static extern Int32 GetLastError();

        /// <summary>
        /// Mirrors FORM_INFO_1: Flags 0 marks a user-defined form, and Size and ImageableArea are
        /// in thousandths of a millimetre.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct FormInfo1
        {
            public uint Flags;
            public string pName;
            public structSize Size;
            public structRect ImageableArea;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct structSize
        {
            public int width;
            public int height;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct structRect
        {
            public int left;
            public int top;
            public int right;
            public int bottom;
        }

        [DllImport("GDI32.dll", EntryPoint = "CreateDC", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = false,
           CallingConvention = CallingConvention.StdCall)]
        [System.Security.SuppressUnmanagedCodeSecurity]
        private static extern IntPtr CreateDC([MarshalAs(UnmanagedType.LPTStr)] string pDrive,
              [MarshalAs(UnmanagedType.LPTStr)] string pName,
              [MarshalAs(UnmanagedType.LPTStr)] string pOutput,
              ref structDevMode pDevMode);

        [DllImport("GDI32.dll", EntryPoint = "ResetDC", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = false,
           CallingConvention = CallingConvention.StdCall)]
        [System.Security.SuppressUnmanagedCodeSecurity]
        private static extern IntPtr ResetDC(IntPtr hDC, ref structDevMode pDevMode);

        [DllImport("GDI32.dll", EntryPoint = "DeleteDC", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = false,
           CallingConvention = CallingConvention.StdCall)]
        [System.Security.SuppressUnmanagedCodeSecurity]
        private static extern bool DeleteDC(IntPtr hDC);
        /// <summary>
        /// Leading public part of DEVMODEA. A C# struct without StructLayout marshals sequentially
        /// with ANSI strings, so each 32-character ByValTStr takes 32 bytes, as the ANSI
        /// DocumentProperties call expects.
        /// </summary>
        private struct structDevMode
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string dmDeviceName;
            [MarshalAs(UnmanagedType.U2)]
            public Int16 dmSpecVersion;
            [MarshalAs(UnmanagedType.U2)]
            public Int16 dmDriverVersion;
            [MarshalAs(UnmanagedType.U2)]
            public Int16 dmSize;
            [MarshalAs(UnmanagedType.U2)]
            public Int16 dmDriverExtra;
            [MarshalAs(UnmanagedType.U4)]
            public Int32 dmFields;
            [MarshalAs(UnmanagedType.I2)]
            public Int16 dmOrientation;
            [MarshalAs(UnmanagedType.I2)]
            public Int16 dmPaperSize;
            [MarshalAs(UnmanagedType.I2)]
            public Int16 dmPaperLength;
            [MarshalAs(UnmanagedType.I2)]
            public Int16 dmPaperWidth;
            [MarshalAs(UnmanagedType.I2)]
            public Int16 dmScale;
            [MarshalAs(UnmanagedType.I2)]
            public Int16 dmCopies;
            [MarshalAs(UnmanagedType.I2)]
            public Int16 dmDefaultSource;
            [MarshalAs(UnmanagedType.I2)]
            public Int16 dmPrintQuality;
            [MarshalAs(UnmanagedType.I2)]
            public Int16 dmColor;
            [MarshalAs(UnmanagedType.I2)]
            public Int16 dmDuplex;
            [MarshalAs(UnmanagedType.I2)]
            public Int16 dmYResolution;
            [MarshalAs(UnmanagedType.I2)]
            public Int16 dmTTOption;
            [MarshalAs(UnmanagedType.I2)]
            public Int16 dmCollate;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string dmFormName;
            [MarshalAs(UnmanagedType.U2)]
            public Int16 dmLogPixels;
            [MarshalAs(UnmanagedType.U4)]
            public Int32 dmBitsPerPel;
            [MarshalAs(UnmanagedType.U4)]
            public Int32 dmPelsWidth;
            [MarshalAs(UnmanagedType.U4)]
            public Int32 dmPelsHeight;
            [MarshalAs(UnmanagedType.U4)]
            public Int32 dmNup;
            [MarshalAs(UnmanagedType.U4)]
            public Int32 dmDisplayFrequency;
            [MarshalAs(UnmanagedType.U4)]
            public Int32 dmICMMethod;
            [MarshalAs(UnmanagedType.U4)]
            public Int32 dmICMIntent;
            [MarshalAs(UnmanagedType.U4)]
            public Int32 dmMediaType;
            [MarshalAs(UnmanagedType.U4)]
            public Int32 dmDitherType;
            [MarshalAs(UnmanagedType.U4)]
            public Int32 dmReserved1;
            [MarshalAs(UnmanagedType.U4)]
            public Int32 dmReserved2;
        };

        /// <summary>
        /// The ANSI entry points here and below handle the ANSI DEVMODE that structDevMode
        /// describes.
        /// </summary>
        [DllImport("winspool.Drv", EntryPoint = "SetPrinterA", SetLastError = true, CharSet = CharSet.Auto, ExactSpelling = true,
           CallingConvention = CallingConvention.StdCall)]
        [System.Security.SuppressUnmanagedCodeSecurity]
        private static extern bool SetPrinter(IntPtr hPrinter, [MarshalAs(UnmanagedType.I4)] int level, IntPtr pPrinter, [MarshalAs(UnmanagedType.I4)] int command);



        [DllImport("winspool.Drv", EntryPoint = "DocumentPropertiesA", SetLastError = true, ExactSpelling = true,
           CallingConvention = CallingConvention.StdCall)]
        private static extern int DocumentProperties(IntPtr hwnd, IntPtr hPrinter,
           [MarshalAs(UnmanagedType.LPStr)] string pDeviceName, IntPtr pDevModeOutput, IntPtr pDevModeInput, int fMode);

        [DllImport("winspool.Drv", EntryPoint = "GetPrinterA", SetLastError = true, ExactSpelling = true,
           CallingConvention = CallingConvention.StdCall)]
        private static extern bool GetPrinter(IntPtr hPrinter, int dwLevel, IntPtr pPrinter, int dwBuf, out int dwNeeded);

        /// <summary>
        /// Level-9 printer info holds just the current user's default DEVMODE pointer, so reading
        /// and writing it changes that user's defaults rather than the printer-wide ones.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct PRINTER_INFO_9
        {
            public IntPtr pDevMode;
        }

        [DllImport("user32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessageTimeout(IntPtr windowHandle, uint Msg, IntPtr wParam, IntPtr lParam,
            SendMessageTimeoutFlags flags, uint timeout, out IntPtr result);




        /// <summary>
        /// Opens the spooler handle for the queue's name. On failure it throws with the system
        /// error number, so any constructed instance holds an opened handle.
        /// </summary>
        public PrinterManager(PrintQueue printQueue)
        {
            structPrinterDefaults printerDefaults;

            printerDefaults = new structPrinterDefaults();
            printerDefaults.pDatatype = null;
            printerDefaults.pDevMode = IntPtr.Zero;
            printerDefaults.DesiredAccess = 0x04 + 0x08; // 0x04 ... Administrator role / 0x08 ... User role

            string printerName = printQueue.Name;
            if( OpenPrinter(printerName, out hPrinter, ref printerDefaults)  == true )
            {
                this.printerName = printerName;
                this.modelName = printQueue.QueueDriver.Name;
            }
            else
            {
                StringBuilder strTemp = new StringBuilder();
                strTemp.AppendFormat("Failed to open the {0} printer, System error number: {1}", printerName, GetLastError());
                throw new Exception(strTemp.ToString());
            }
        }

        /// <summary>
        /// The handle stays open until the garbage collector finalizes the object.
        /// </summary>
        ~PrinterManager()
        {
            ClosePrinter(hPrinter);
        }



        /// <summary>
        /// A new PrinterSettings is built on each call, so the list reflects the forms the driver
        /// reports at that moment.
        /// </summary>
        public PrinterSettings.PaperSizeCollection GetPaperSizeCollection()
        {
            return new PrinterSettings { PrinterName = this.printerName }.PaperSizes;
        }

        /// <summary>
        /// Resolves each paper name that PrinterSettings reports to its spooler FORM_INFO_1 record.
        /// If any single name cannot be read as a form, an exception is thrown and no partial list
        /// is returned.
        /// </summary>
        public List<FormInfo1> GetFormInfoList()
        {
            List<FormInfo1> listFormInfo = new List<FormInfo1>();
            PrinterSettings.PaperSizeCollection paperSizes = new PrinterSettings { PrinterName = this.printerName }.PaperSizes;

            foreach(PaperSize paperSize in paperSizes)
            {
                FormInfo1 formInfo = new FormInfo1();
                // The size query returns false by design; only the reported byte count is used
                // from it.
                GetForm(this.hPrinter, paperSize.PaperName, 1, IntPtr.Zero, 0, out int cByteNeeded);
                // A zero size means the spooler has no readable form under this name.
                if(cByteNeeded == 0)
                {
                    throw new ApplicationException("GetForm failed.");
                }

                // The allocation adds 100 bytes beyond the reported need as slack.
                IntPtr pAddr = Marshal.AllocCoTaskMem(cByteNeeded + 100);
                if (GetForm(this.hPrinter, paperSize.PaperName, 1, pAddr, cByteNeeded, out int cByteUsed) == false) 
                {
                    throw new ApplicationException("GetForm failed.");
                }

                // PtrToStructure copies the fixed fields and marshals pName from the buffer into a
                // managed string.
                formInfo = (FormInfo1)Marshal.PtrToStructure(pAddr, formInfo.GetType());
                listFormInfo.Add(formInfo);
            }

            return listFormInfo;
        }

        /// <summary>
        /// Compares names exactly and case-sensitively, and writes each entry it checks to the
        /// console until a match is found.
        /// </summary>
        public bool PaperExists(string paperName)
        {
            bool ret = false;
            PrinterSettings.PaperSizeCollection paperSizeCollection = new PrinterSettings { PrinterName = this.printerName }.PaperSizes;

            foreach(PaperSize paperSize in paperSizeCollection)
            {
                Console.WriteLine("{0}, {1}, {2}, {3}", paperSize.Kind, paperSize.PaperName, paperSize.Width, paperSize.Height);
                if(paperSize.PaperName == paperName)
                {
                    ret = true;
                    break;
                }
            }

            return ret;
        }

        public bool DeleteUserDefinedPaper(string paperName)
        {
            return DeleteForm(this.hPrinter, paperName);
        }

        /// <summary>
        /// Registers a new user form with no margins. For example, 62.5 × 100 mm becomes 62500 ×
        /// 100000 and the imageable area spans 0..62500 by 0..100000; the int cast drops any
        /// fraction below a thousandth of a millimetre. Returns AddForm's success flag.
        /// </summary>
        public bool AddUserDefinedPaper(string paperName, double widthMm, double heightMm)
        {
            FormInfo1 formInfo1 = new FormInfo1();

            // Flag 0 is FORM_USER, the value IsUserDefinedPaper tests for.
            formInfo1.Flags = 0x00;
            formInfo1.pName = paperName;
            formInfo1.Size.width = (int)(widthMm * 1000.0);
            formInfo1.Size.height = (int)(heightMm * 1000.0);

            // Set no margins
            formInfo1.ImageableArea.left = 0;
            formInfo1.ImageableArea.right = formInfo1.Size.width;
            formInfo1.ImageableArea.top = 0;
            formInfo1.ImageableArea.bottom = formInfo1.Size.height;

            return AddForm(this.hPrinter, 1, ref formInfo1);
        }

        /// <summary>
        /// formInfo is a struct passed by value, so the caller's copy is unchanged. Flags and pName
        /// are kept, and SetForm rewrites the existing form named by pName with the new size and
        /// full-page imageable area.
        /// </summary>
        public bool SetUserDefinedPaper(FormInfo1 formInfo, double widthMm, double heightMm)
        {
            formInfo.Size.width = (int)(widthMm * 1000.0);
            formInfo.Size.height = (int)(heightMm * 1000.0);

            // Set no margins
            formInfo.ImageableArea.left = 0;
            formInfo.ImageableArea.right = formInfo.Size.width;
            formInfo.ImageableArea.top = 0;
            formInfo.ImageableArea.bottom = formInfo.Size.height;

            return SetForm(this.hPrinter, formInfo.pName, 1, ref formInfo);
        }

        /// <summary>
        /// Combines two sources for the default paper name. If the DEVMODE form name is empty, the
        /// PrinterSettings name is used. Otherwise the PrinterSettings name wins unless it is
        /// "custom", in which case the DEVMODE name is returned. For example, DEVMODE "Label 62"
        /// with PrinterSettings "custom" yields "Label 62", while DEVMODE "Label 62" with
        /// PrinterSettings "A4" yields "A4".
        /// </summary>
        public string GetDefaultPaperName()
        {
            string paperName_1 = GetDefaultPaper();
            string paperName_2 = new PrinterSettings { PrinterName = this.printerName }.DefaultPageSettings.PaperSize.PaperName;

            if(paperName_1 == "")
            {
                return paperName_2;
            }
            else
            {
                if(paperName_2 == "custom")
                {
                    return paperName_1;
                }
                else
                {
                    return paperName_2;
                }
            }
        }

        /// <summary>
        /// Returns the form name in the driver's current DEVMODE, or an empty string when either
        /// DocumentProperties call fails.
        /// </summary>
        private string GetDefaultPaper()
        {
            string paperName = "";
            structDevMode devMode = new structDevMode();
            PRINTER_INFO_9 pi;
            pi.pDevMode = IntPtr.Zero;

            // Mode 0 with no buffers returns the full DEVMODE size, including driver-private data;
            // a negative result means failure.
            int iNeeded = DocumentProperties(IntPtr.Zero, this.hPrinter, this.printerName, IntPtr.Zero, IntPtr.Zero, 0);
            if (iNeeded < 0)
            {
                return paperName;
            }

            IntPtr pAddr = Marshal.AllocCoTaskMem(iNeeded + 100);
            // DM_OUT_BUFFER makes the driver fill pAddr with its current DEVMODE.
            int iRet = DocumentProperties(IntPtr.Zero, this.hPrinter, this.printerName, pAddr, IntPtr.Zero, 0x02);   // 0x02 ... DM_OUT_BUFFER
            if (iRet < 0)
            {
                return paperName;
            }

            devMode = (structDevMode)Marshal.PtrToStructure(pAddr, devMode.GetType());
            devMode.dmFields = 0x00010000;    // DM_FORMNAME (0x00010000L)
            paperName = devMode.dmFormName;

            return paperName;
        }

        /// <summary>
        /// Sets the current user's default form and orientation in four steps: it reads the driver
        /// DEVMODE, edits the form name and orientation, has the driver merge the edit, and stores
        /// the merged DEVMODE through SetPrinter level 9. It returns false at the first failing
        /// step, and true once SetPrinter succeeds.
        /// </summary>
        public bool SetDefaultPaperAndOrientation(string paperName, short orientation)
        {
            structDevMode devMode = new structDevMode();
            IntPtr hGlobal;
            PRINTER_INFO_9 pi;
            pi.pDevMode = IntPtr.Zero;

            // First call with no buffers only asks how large the DEVMODE is.
            int il = DocumentProperties(IntPtr.Zero, this.hPrinter, this.printerName, IntPtr.Zero, IntPtr.Zero, 0);
            if (il < 0)
            {
                return false;
            }

            IntPtr pAddr = Marshal.AllocCoTaskMem(il + 100);
            int iRet = DocumentProperties(IntPtr.Zero, this.hPrinter, this.printerName, pAddr, IntPtr.Zero, 0x02);
            if (iRet < 0)
            {
                return false;
            }

            devMode = (structDevMode)Marshal.PtrToStructure(pAddr, devMode.GetType());
            // dmFields tells the driver which members to take from the input during the merge.
            // dmOrientation 1 is portrait and 2 is landscape.
            devMode.dmFields = 0x00010001;  // 0x00010000(DM_FORMNAME) + 0x00000001(DM_ORIENTATION)
            devMode.dmFormName = paperName;
            devMode.dmOrientation = orientation;
            // StructureToPtr writes only the bytes that structDevMode covers, so the
            // driver-private data further into pAddr stays as the driver returned it.
            Marshal.StructureToPtr(devMode, pAddr, true);

            // The driver merges the edited DEVMODE in pAddr and writes the result back over it.
            iRet = DocumentProperties(IntPtr.Zero, this.hPrinter, this.printerName, pAddr, pAddr, 0x02 | 0x08);
            if (iRet < 0)
            {
                return false;
            }

            // Size query for the level-9 info; a zero size leaves nothing to read, so the method
            // reports failure.
            GetPrinter(this.hPrinter, 9, IntPtr.Zero, 0, out int iNeeded);
            if(iNeeded == 0)
            {
                return false;
            }

            hGlobal = Marshal.AllocCoTaskMem(iNeeded + 100);
            bool fOut = GetPrinter(this.hPrinter, 9, hGlobal, iNeeded, out il);
            if (fOut == false)
            {
                return false;
            }

            // The existing level-9 record is read and then only its DEVMODE pointer is replaced.
            // pAddr must therefore still hold the merged DEVMODE when SetPrinter runs.
            pi = (PRINTER_INFO_9)Marshal.PtrToStructure(hGlobal, pi.GetType());
            pi.pDevMode = pAddr;
            Marshal.StructureToPtr(pi, hGlobal, true);

            // Command 0 applies the info structure without issuing a printer control command.
            if (SetPrinter(this.hPrinter, 9, hGlobal, 0x00) == false)
            {
                return false;
            }
            
            return true;
        }

        /// <summary>
        /// Runs the same read, edit, merge and store steps as SetDefaultPaperAndOrientation, with
        /// the same false-on-first-failure result; here il is reused to hold the level-9 size.
        /// </summary>
        public bool SetDefaultPaper(string paperName, short orientation)
        {
            structDevMode devMode = new structDevMode();
            IntPtr hGlobal;
            PRINTER_INFO_9 pi;
            pi.pDevMode = IntPtr.Zero;

            int il = DocumentProperties(IntPtr.Zero, this.hPrinter, this.printerName, IntPtr.Zero, IntPtr.Zero, 0);
            if (il < 0)
            {
                return false;
            }

            IntPtr pAddr = Marshal.AllocCoTaskMem(il + 100);
            int iRet = DocumentProperties(IntPtr.Zero, this.hPrinter, this.printerName, pAddr, IntPtr.Zero, 0x02);
            if (iRet < 0)
            {
                return false;
            }

            devMode = (structDevMode)Marshal.PtrToStructure(pAddr, devMode.GetType());
            devMode.dmFields = 0x00010001;  // 0x00010000(DM_FORMNAME) + 0x00000001(DM_ORIENTATION)
            devMode.dmFormName = paperName;
            devMode.dmOrientation = orientation;
            Marshal.StructureToPtr(devMode, pAddr, true);

            iRet = DocumentProperties(IntPtr.Zero, this.hPrinter, this.printerName, pAddr, pAddr, 0x02 | 0x08);
            if (iRet < 0)
            {
                return false;
            }

            GetPrinter(this.hPrinter, 9, IntPtr.Zero, 0, out il);
            if (il == 0)
            {
                return false;
            }

            hGlobal = Marshal.AllocCoTaskMem(il + 100);
            bool fOut = GetPrinter(this.hPrinter, 9, hGlobal, il, out il);
            if (fOut == false)
            {
                return false;
            }

            pi = (PRINTER_INFO_9)Marshal.PtrToStructure(hGlobal, pi.GetType());
            pi.pDevMode = pAddr;
            Marshal.StructureToPtr(pi, hGlobal, true);

            if (SetPrinter(this.hPrinter, 9, hGlobal, 0x00) == false)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Flags 0 is FORM_USER; built-in forms (1) and printer forms (2) return false.
        /// </summary>
        public bool IsUserDefinedPaper(FormInfo1 formInfo)
        {
            const int USER_DEFINED_PAPER = 0x00;

            return (formInfo.Flags == USER_DEFINED_PAPER) ? true : false ;
        }

        /// <summary>
        /// Reads a four-byte printer data value through the open handle. It returns -1 when the
        /// read fails, when the stored size is not exactly four bytes, or when an exception is
        /// thrown, which is caught here.
        /// </summary>
        public int GetPrinterData(string valueName)
        {
            uint dword = (uint)Marshal.SizeOf(typeof(Int32));
            uint dwType;
            uint dwSize;
            int nRetValue = -1;

            try
            {
                // This first call only sizes the buffer; its return code is not checked.
                GetPrinterData(this.hPrinter, valueName, out dwType, IntPtr.Zero, 0, out dwSize);
                IntPtr ptrData = Marshal.AllocHGlobal((int)dwSize);

                // 0 is ERROR_SUCCESS. The size check rejects values of any other length; for
                // example, an 8-byte value yields -1.
                if (GetPrinterData(this.hPrinter, valueName, out dwType, ptrData, dwSize, out dwSize) == 0 && dwSize == dword)
                {
                    nRetValue = Marshal.ReadInt32(ptrData);
                }
                if(ptrData != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(ptrData);
                }
            }
            catch(Exception)
            {

            }

            return nRetValue;
        }

        /// <summary>
        /// Stores a four-byte integer as printer data. The type argument is the size of Int32, 4,
        /// which equals REG_DWORD's type code. SetPrinterData's result is discarded and exceptions
        /// are caught, so the caller gets no signal that the write failed.
        /// </summary>
        public void SetPrinterData(string valueName, int data)
        {
            uint dword = (uint)Marshal.SizeOf(typeof(Int32));
            
            try
            {
                uint dwSize = (uint)Marshal.SizeOf(data);
                IntPtr ptrData = Marshal.AllocHGlobal((int)dwSize);
                Marshal.WriteInt32(ptrData, data);

                SetPrinterData(this.hPrinter, valueName, dword, ptrData, dwSize);
                Marshal.FreeHGlobal(ptrData);
            }
            catch(Exception)
            {

            }
        }

        /// <summary>
        /// Returns the driver DEVMODE's dmOrientation, 1 for portrait and 2 for landscape, or -1
        /// when either DocumentProperties call fails.
        /// </summary>
        public int GetPrintOrientation()
        {
            structDevMode devMode = new structDevMode();

            int iNeeded = DocumentProperties(IntPtr.Zero, this.hPrinter, this.printerName, IntPtr.Zero, IntPtr.Zero, 0);
            if (iNeeded < 0)
            {
                return -1;
            }

            IntPtr pAddr = Marshal.AllocCoTaskMem(iNeeded + 100);
            int iRet = DocumentProperties(IntPtr.Zero, this.hPrinter, this.printerName, pAddr, IntPtr.Zero, 0x02);   // 0x02 ... DM_OUT_BUFFER
            if (iRet < 0)
            {
                return -1;
            }

            devMode = (structDevMode)Marshal.PtrToStructure(pAddr, devMode.GetType());
            devMode.dmFields = 0x00000001;    // 0x00000001 ... DM_ORIENTATION

            return devMode.dmOrientation;
        }
    }
}
