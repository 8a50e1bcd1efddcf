// Stand-in for the maker's firmware update server client (FirmwareService), which
// 008_MivaDexVelvoRia's StarPrinterSettingFirmware calls and the tree lacks. It serves from a
// folder instead of the internet: the environment variable MIVADEX_FIRMWARE_DIR names it, and it
// holds one folder per firmware model name (ModelNameExtensions.ToModelName) with version.txt
// (the latest main version) and firmware.bin (its data). Compiled into 008 (see its csproj),
// because the calls take 008's internal PrinterModelId.
using System;
using System.Collections.Generic;
using System.IO;
using MivaDex.VelvoRia.Internal.Enum;

namespace MivaDex.VelvoRia.Internal.Setting.Firmware
{
    internal enum FirstUpdateCheckErrorCode
    {
        FIRST_UPDATE_CHECK_ERROR_CODE_NORMAL,
        FIRST_UPDATE_CHECK_ERROR_CODE_CONNECT_ERROR,
        FIRST_UPDATE_CHECK_ERROR_CODE_INVALID_URL,
        FIRST_UPDATE_CHECK_ERROR_CODE_INVALID_ARGUMENT,
        FIRST_UPDATE_CHECK_ERROR_CODE_BAD_REQUEST
    }

    /// <summary>One firmware the server offers for a model.</summary>
    internal class FirmwareInfo
    {
        public string mainVersion;
    }

    internal static class FirmwareService
    {
        public const string FolderVariable = "MIVADEX_FIRMWARE_DIR";

        private const string VersionFile = "version.txt";
        private const string DataFile = "firmware.bin";
        private const string LogFile = "log.txt";

        /// <summary>
        /// The firmware offered for the model. No folder set or found answers CONNECT_ERROR (the
        /// server can't be reached); a model the folder doesn't hold answers INVALID_ARGUMENT.
        /// </summary>
        public static (FirstUpdateCheckErrorCode, List<FirmwareInfo>) GetFirmwareInfos(PrinterModelId model)
        {
            var (code, folder) = ModelFolder(model, VersionFile);

            if (code != FirstUpdateCheckErrorCode.FIRST_UPDATE_CHECK_ERROR_CODE_NORMAL)
            {
                return (code, null);
            }

            var info = new FirmwareInfo
            {
                mainVersion = File.ReadAllText(Path.Combine(folder, VersionFile)).Trim()
            };

            return (code, new List<FirmwareInfo> { info });
        }

        /// <summary>The data of the firmware GetFirmwareInfos offers, with the same error codes.</summary>
        public static (FirstUpdateCheckErrorCode, byte[]) GetFirmwareData(PrinterModelId model)
        {
            var (code, folder) = ModelFolder(model, DataFile);

            if (code != FirstUpdateCheckErrorCode.FIRST_UPDATE_CHECK_ERROR_CODE_NORMAL)
            {
                return (code, null);
            }

            return (code, File.ReadAllBytes(Path.Combine(folder, DataFile)));
        }

        /// <summary>Appends the report as one line to log.txt in the folder; nothing without a folder.</summary>
        public static void SendLog(FirmwareLogReport report)
        {
            string root = Environment.GetEnvironmentVariable(FolderVariable);

            if (string.IsNullOrEmpty(root) || !Directory.Exists(root) || report == null)
            {
                return;
            }

            File.AppendAllText(Path.Combine(root, LogFile), report.ToLine() + Environment.NewLine);
        }

        private static (FirstUpdateCheckErrorCode, string) ModelFolder(PrinterModelId model, string file)
        {
            string root = Environment.GetEnvironmentVariable(FolderVariable);

            if (string.IsNullOrEmpty(root) || !Directory.Exists(root))
            {
                return (FirstUpdateCheckErrorCode.FIRST_UPDATE_CHECK_ERROR_CODE_CONNECT_ERROR, null);
            }

            string folder = Path.Combine(root, model.ToModelName());

            if (!File.Exists(Path.Combine(folder, file)))
            {
                return (FirstUpdateCheckErrorCode.FIRST_UPDATE_CHECK_ERROR_CODE_INVALID_ARGUMENT, null);
            }

            return (FirstUpdateCheckErrorCode.FIRST_UPDATE_CHECK_ERROR_CODE_NORMAL, folder);
        }
    }
}
