// Stand-in for the maker's native logger StarLogger.Windows.dll, which 008_MivaDexVelvoRia's
// VelvoRiaLogger loads from an embedded resource that the tree lacks. Managed, compiled into 008
// (see its csproj); NativeLibrary hands out its methods for the DLL's functions SetLogSetting,
// OutputMemoryLog and Info. It writes the lines to <folder>/VelvoRia.log: the folder is the one
// SetLogSetting gets (<LocalApplicationData>/MivaDex/VelvoRia/logs), or the one the environment
// variable MIVADEX_VELVORIA_LOG_DIR names (read at each write).
using System;
using System.IO;

namespace MivaDex.VelvoRia.NativeLibraries
{
    internal static class StarLogger
    {
        public const string FolderVariable = "MIVADEX_VELVORIA_LOG_DIR";
        public const string FileName = "VelvoRia.log";

        private static readonly object sync = new object();
        private static string folder;
        private static string memoryLog = string.Empty;

        /// <summary>The file the next line goes to.</summary>
        public static string LogFilePath
        {
            get
            {
                var dir = Environment.GetEnvironmentVariable(FolderVariable);
                return Path.Combine(string.IsNullOrEmpty(dir) ? folder ?? Path.GetTempPath() : dir, FileName);
            }
        }

        public static void SetLogSetting(string outputPath)
        {
            lock (sync)
            {
                folder = outputPath;
            }
        }

        /// <summary>Keeps the text (the log header and the lines after it) in memory; it heads each new log file.</summary>
        public static void OutputMemoryLog(string text)
        {
            lock (sync)
            {
                memoryLog = text;
            }
        }

        public static void Info(string text)
        {
            lock (sync)
            {
                var path = LogFilePath;
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                var head = File.Exists(path) ? string.Empty : memoryLog.TrimEnd() + Environment.NewLine;
                File.AppendAllText(path, $"{head}{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} {text}{Environment.NewLine}");
            }
        }
    }
}
