/*
 * Talks to a printer through one shared StarIOWrapper, either by sending prebuilt command bytes or
 * by letting a command parser drive a write-then-read exchange. Each query builds a parser, runs
 * it through RetrieveInformationAsync with a 10000 ms timeout and returns one flag from it. The
 * write methods send one command and treat a short write as failure, while CreateApplyCommands
 * only assembles bytes for the caller to send. WaitHardwareRest uses QuickResponseCheck as a probe
 * to follow a printer through a reset: first until it stops answering, then until it answers
 * again.
 */
using MivaDex.StarCommandManager.Command;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MivaDex.StarCommandManager.CommandParser;
using MivaDex.StarIO;
using System.Diagnostics;

namespace RemoteConfigSetting
{
    internal class Communication
    {
        public StarIOWrapper StarIOWrapper { get; }

        public Communication(StarIOWrapper starIOWrapper)
        {
            StarIOWrapper = starIOWrapper;
        }

        /// <summary>
        /// The parser decides what to send and how to read the reply; this method only supplies
        /// port access through two callbacks. The write timeout and read size the parser passes in
        /// are not forwarded to the port, and both port calls run synchronously inside the
        /// callbacks.
        /// </summary>
        public async Task RetrieveInformationAsync(MivaDex.StarCommandManager.CommandParser.CommandParser parser, int timeout)
        {
            await parser.RetrieveInformationAsync(
                async (commands, writetimeout) =>
                {
                    uint numberOfBytesRead = 0;

                    StarIOWrapper.WritePort(commands.ToArray(), ref numberOfBytesRead);
                },
                async (size) =>
                {
                    return StarIOWrapper.ReadPort();
                },
                timeout
            );

        }

        /// <summary>
        /// Like the three queries below, the flag is read from the parser only after the exchange
        /// has completed.
        /// </summary>
        public async Task<bool> IsLoggedInToPrinterAsync()
        {
            CloudPrntLoginStateParser parser = new CloudPrntLoginStateParser();
            await RetrieveInformationAsync(parser,10000);
            return parser.IsLoggedIn;
        }

        public async Task<bool> IsChanedLogInPasswordAsync()
        {
            CloudPrntLoginPasswordChangedStateParser parser = new CloudPrntLoginPasswordChangedStateParser();
            await RetrieveInformationAsync(parser, 10000);
            return parser.IsChanged;
        }

        public async Task<bool> IsSMCSEnablAsync()
        {
            SMCSParser parser = new SMCSParser();
            await RetrieveInformationAsync(parser, 10000);
            return parser.IsEnableSMCS;
        }

        public async Task<bool> IsRemoteConfigEnablAsync()
        {
            RemoteConfigParser parser = new RemoteConfigParser();
            await RetrieveInformationAsync(parser,10000);
            return parser.IsEnableRemoteConfig;
        }

        /// <summary>
        /// A written byte count that differs from the command length raises a plain Exception with
        /// no message; SetNewLogInPassword and SaveNetworkParameter use the same check.
        /// </summary>
        public void LongInToPrinter(string password)
        {
            var commands = CloudPrntCommand.CreateLogin(password);

            uint numberOfBytesWritten = 0;
            StarIOWrapper.WritePort(commands, ref numberOfBytesWritten);

            if (numberOfBytesWritten != commands.Length)
            {
                throw new Exception();
            }
        }

        public void SetNewLogInPassword(string newLoginPassword)
        {
            var commands = CloudPrntCommand.CreateSetLoginPassword(newLoginPassword);

            uint numberOfBytesWritten = 0;
            StarIOWrapper.WritePort(commands, ref numberOfBytesWritten);

            if (numberOfBytesWritten != commands.Length)
            {
                throw new Exception();
            }
        }

        public void SaveNetworkParameter()
        {
            var commands = CloudPrntCommand.CreateSaveNetworkParameter();

            uint numberOfBytesWritten = 0;
            StarIOWrapper.WritePort(commands, ref numberOfBytesWritten);

            if (numberOfBytesWritten != commands.Length)
            {
                throw new Exception();
            }
        }

        /// <summary>
        /// Builds, without sending, the on/off command followed by the save-network-parameter
        /// command, in that order. isUseOldSMCSCommand picks RemoteConfigCommand's encoding instead
        /// of SMCSCommand's; for example (true, false) yields the RemoteConfigCommand disable bytes
        /// followed by the save bytes.
        /// </summary>
        public byte[] CreateApplyCommands(bool isUseOldSMCSCommand, bool isEnableSMCS)
        {
            List<byte> commands = new List<byte>();

            byte[] SMCSCommands;

            if (isUseOldSMCSCommand)
            {
                SMCSCommands = RemoteConfigCommand.CreateSetRemoteConfigIsEnabled(isEnableSMCS);
                commands.AddRange(SMCSCommands);
            }
            else
            {
                SMCSCommands = SMCSCommand.CreateSetSMCSIsEnabled(isEnableSMCS);
                commands.AddRange(SMCSCommands);
            }

            SMCSCommands = CloudPrntCommand.CreateSaveNetworkParameter();
            commands.AddRange(SMCSCommands);
            return commands.ToArray();
        }

        /// <summary>
        /// Returns true only if the firmware-information exchange completes within timeout; any
        /// exception, including the PortException thrown for a slow reply, yields false, so callers
        /// never see an error. With timeout 1000, a reply finishing at 1200 ms gives false.
        /// </summary>
        public async Task<bool> QuickResponseCheck(int timeout)
        {
            bool ret = false;
            var stopwatch = new Stopwatch();
            stopwatch.Start();

            StarFirmwareInformationParser parser = new StarFirmwareInformationParser();
            try
            {
                await RetrieveInformationAsync(parser, timeout);

                if (timeout < stopwatch.ElapsedMilliseconds)
                {
                    throw new PortException(Properties.Resources.String_PortException);
                }

                ret = true;
            }
            catch (Exception ex)
            {
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Runs in three phases on one stopwatch, so waitResetTimeout bounds the whole call rather
        /// than each phase.
        /// </summary>
        public async Task WaitHardwareRest(int waitResetTimeout)
        {
            bool IsFirmwareRead = true;

            var stopwatch = new Stopwatch();
            stopwatch.Start();
            
            // If the printer was rebooted, report it if it responds

            // In order to avoid immediately, Mandatory wait
            try
            {
                // After a fixed 1000 ms delay, this loop polls while the printer still answers and
                // ends at the first failed probe. Reaching the timeout here throws into the empty
                // catch, so this phase ends quietly either way.
                await Task.Delay(1000);
                do
                {
                    IsFirmwareRead = await QuickResponseCheck(1000);
                    if (waitResetTimeout < stopwatch.ElapsedMilliseconds)
                    {
                        throw new PortException(Properties.Resources.String_PortException);
                    }

                } while (IsFirmwareRead);
            }
            catch (Exception ex)
            { // Eliminate the response about the error received from the printer

            }

            // Close errors are ignored, so the reconnect phase is always reached.
            try
            {
                StarIOWrapper.Close();
            }
            catch (Exception ex)
            {

            }

            // Each reconnect pass tries GetPort when no port is open, then probes; the outer loop
            // exits only after a probe has succeeded.
            IsFirmwareRead = false;
            do
            {
                // Still waiting for reset
                // Wait until you can connect

                if (StarIOWrapper.Port == null)
                {
                    try
                    {
                        StarIOWrapper.GetPort();
                    }
                    catch (Exception ex)
                    {

                    }
                }

                try
                {
                    // Leaves on a missing port or a successful probe; a failed probe repeats with
                    // no delay. The timeout PortException here is caught below, closing the port
                    // before the next pass.
                    while (true)
                    {
                        if (StarIOWrapper.Port == null)
                        {
                            break;
                        }

                        // If it can be obtained,
                        IsFirmwareRead = await QuickResponseCheck(1000);
                        if (IsFirmwareRead)
                        {

                            break;
                        }

                        if (waitResetTimeout < stopwatch.ElapsedMilliseconds)
                        {
                            throw new PortException(Properties.Resources.String_PortException);
                        }
                    }
                }
                catch (Exception ex)
                {
                    try
                    {
                        StarIOWrapper.Close();

                    }
                    catch (Exception cex)
                    {

                    }
                }

                // This deadline check sits outside any try, so running out of time here makes the
                // method throw PortException to its caller; it also runs after a successful probe,
                // before the loop condition is tested.
                await Task.Delay(500);
                if (waitResetTimeout < stopwatch.ElapsedMilliseconds)
                {
                    throw new PortException(Properties.Resources.String_PortException);
                }
            } while (!IsFirmwareRead);

            // If the printer was rebooted and was able to connect, report it if it responds.
            try
            {
                // Final confirmation: probes until another success, swallowing a timeout; finally
                // closes the port on every path through this block.
                while (true)
                {
                    IsFirmwareRead = await QuickResponseCheck(1000);
                    if (IsFirmwareRead)
                    {
                        break;
                    }

                    if (waitResetTimeout < stopwatch.ElapsedMilliseconds)
                    {
                        throw new PortException(Properties.Resources.String_PortException);
                    }
                }
            }
            catch (Exception ex)
            {

            }
            finally
            {
                StarIOWrapper.Close();
            }
        }
    }
}
