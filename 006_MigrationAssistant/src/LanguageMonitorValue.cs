/*
 * Holds registry path and value-name constants for printer queue settings; the class has no state
 * or methods.
 */
using System;
using System.Windows.Forms;

namespace MigrationAssistant
{
    //***********************************************************
    // レジストリのクラスを宣言する。 
    //***********************************************************

    class LanguageMonitorValue
    {
        /// <summary>
        /// The path names no hive.
        /// </summary>
        public const String REGKEY_PRINTERS = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\Print\Printers"; // プリンタキューのレジストリ
        public const String AutoRestartFailedJobs = @"AutoRestartFailedJobs"; // Printer Auto Recovery
        public const String DoCheckedBlockPrinting = @"DoCheckedBlockPrinting"; // Printer Auto Recovery
    }
}
