// Stand-in for the maker's MivaDex.UACHelper (not in the tree): starts a program with the request for
// administrator rights ("runas"). A system without that prompt cannot grant the rights, so the request is
// refused as when the user declines the prompt (ERROR_CANCELLED); relaunching without them would only repeat.
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;

namespace MivaDex.UACHelper
{
    public class UACHelper
    {
        public static readonly UACHelper I = new UACHelper();

        private const int ERROR_CANCELLED = 1223;

        public void StartProcess(string fileName, string workingDirectory, string arguments)
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
                throw new Win32Exception(ERROR_CANCELLED);
            ProcessStartInfo info = new ProcessStartInfo(Path.Combine(workingDirectory, fileName), arguments)
            {
                WorkingDirectory = workingDirectory,
                UseShellExecute = true,
                Verb = "runas",
            };
            Process.Start(info);
        }
    }
}
