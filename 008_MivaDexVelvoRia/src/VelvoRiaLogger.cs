using System;
using System.IO;
using MivaDex.VelvoRia.Internal.Util;

namespace MivaDex.VelvoRia
{
    /// <summary>
    /// Provides log output function of VelvoRia.
    /// </summary>
    public class VelvoRiaLogger
    {
        private static readonly object _mutex = new object();
        private static volatile VelvoRiaLogger _instance;

        /// <summary>
        /// The instance of <see cref="VelvoRiaLogger" />.
        /// </summary>
        public static VelvoRiaLogger Instance
        {
            get
            {
                if (null == _instance)
                {
                    lock (_mutex)
                    {
                        if (null == _instance)
                        {
                            _instance = new VelvoRiaLogger();
                        }
                    }
                }

                return _instance;
            }
        }

        /// <summary>
        /// Log control flag.
        /// </summary>
        internal bool IsRunning{ get; set; } = false;

        private string _buffer = string.Empty;
        private string Buffer { get => _buffer; set => _buffer = value; }

        private readonly NativeLibrary _loader;
        
        private VelvoRiaLogger()
        {
            string libPath;
            string namespaces = typeof(NativeLibrary).Namespace;
            string topNamespace = "MivaDex.VelvoRia";
            int index = namespaces.IndexOf(topNamespace);
            namespaces = index >= 0 ? namespaces.Substring(0, index + topNamespace.Length) : namespaces;
            if (ObjectFormatter.Is64Bit())
            {
                libPath = namespaces + ".NativeLibraries.x64.StarLogger.Windows.dll";
            }
            else
            {
                libPath = namespaces + ".NativeLibraries.x86.StarLogger.Windows.dll";
            }

            this._loader = new NativeLibrary(libPath);

            this.performInitialize();
        }

        /// <summary>
        /// Begin logging.
        /// </summary>
        public void Start()
        {
            IsRunning = true;
        }

        /// <summary>
        /// Stop logging.
        /// </summary>
        public void Stop()
        {
            IsRunning = false;
        }

        /// <summary>
        /// Output to the log given the log character string.
        /// </summary>
        /// <param name="text">Log character string.</param>
        internal void WriteNativeLog(string text)
        {
            WriteDelegate starInfoLog;
            try
            {
                starInfoLog = this._loader.GetDelegate<WriteDelegate>("Info");
            }
            catch (Exception)
            {
                throw new VelvoRiaUnknownException(UnexpectedState.Describe(this, 111));
            }
            starInfoLog(text);
        }

        /// <summary>
        /// Output to the log given the log character string.
        /// </summary>
        /// <param name="text">Log character string.</param>
        internal void AppendLine(string text)
        {
            Buffer += text + Environment.NewLine;

            this.outputMemoryLog(Buffer);
        }

        /// <summary>
        /// Output log character string in memory.
        /// </summary>
        /// <param name="text">Log character string.</param>
        private void outputMemoryLog(string text)
        {
            LogDelegate starOutputMemoryLog;
            try
            {
                starOutputMemoryLog = this._loader.GetDelegate<LogDelegate>("OutputMemoryLog");
            }
            catch (Exception)
            {
                throw new VelvoRiaUnknownException(UnexpectedState.Describe(this, 136));
            }

            starOutputMemoryLog(text);
        }

        /// <summary>
        /// Common processing at first logging.
        /// </summary>
        private void performInitialize()
        {
            var filePath = Path.Combine(new EnviromentAssistant().GetBaseDirectory(), "logs");

            InitializeDelegate starSetLogSetting;
            try
            {
                starSetLogSetting = this._loader.GetDelegate<InitializeDelegate>("SetLogSetting");
            }
            catch (Exception)
            {
                throw new VelvoRiaUnknownException(UnexpectedState.Describe(this, 158));
            }

            starSetLogSetting(filePath);

            var logHeader = new CreateLogHeader();
            Buffer = logHeader.PerformMakeLogHeader();
            this.outputMemoryLog(Buffer);
        }

        /// <summary>
        /// Output to the log given the log character string.
        /// </summary>
        /// <param name="log">Log character string.</param>
        private delegate void WriteDelegate(string log);

        /// <summary>
        /// Output log character string in memory.
        /// </summary>
        /// <param name="log">Log character string.</param>
        private delegate void LogDelegate(string log);

        /// <summary>
        /// Output destination and output file configuration.
        /// </summary>
        /// <param name="output_path">Output destination path.</param>
        private delegate void InitializeDelegate(string output_path);
    }
}
