/*
 * Common base for printer channels that holds the port and two capability flags fixed at
 * construction. It runs a timed write as wait-before, port write, then wait-after, and derived
 * classes supply both waits. The whole sequence shares one timeout, so each step receives whatever
 * time the earlier steps left. The spooling, status, configuration and query methods here only
 * check a capability flag and then throw; they give a result only where a derived class overrides
 * them.
 */
namespace MivaDex.VelvoRia.Internal.PrinterControl
{
    using MivaDex.VelvoRia.Internal.Command;
    using MivaDex.VelvoRia.Internal.Log;
    using MivaDex.VelvoRia.Internal.PrinterPort;
    using MivaDex.VelvoRia.Internal.Spooler;
    using MivaDex.VelvoRia.Spooler;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Threading.Tasks;

    internal abstract class PrinterCommandBase : PrinterControlChannel
    {
        private readonly PrinterPortConnection port;
        private readonly bool supportsModel;
        private readonly bool supportsExtended;

        /// <summary>
        /// WriteDataAsync calls this with the remaining time before the port write, and the derived
        /// class decides what, if anything, to wait for.
        /// </summary>
        public abstract Task WaitBeforeSend(int timeout);

        public abstract Task WaitAfterSend(int timeout);

        public PrinterPortConnection Port
        {
            get { return port; }
        }

        public bool SupportsModel
        {
            get { return supportsModel; }
        }

        public bool SupportsExtended
        {
            get { return supportsExtended; }
        }

        public PrinterCommandBase(PrinterPortConnection port, bool supportsModel, bool supportsExtended)
        {
            this.port = port;
            this.supportsModel = supportsModel;
            this.supportsExtended = supportsExtended;
        }

        /// <summary>
        /// Elapsed time is measured from the start so all three steps draw from one budget. With a
        /// 5000 ms timeout and a 1200 ms pre-send wait, the port write gets 3800 ms, and the
        /// post-send wait gets whatever the write leaves.
        /// </summary>
        public virtual async Task WriteDataAsync(IEnumerable<byte> aData, int timeout)
        {
            var sw = new Stopwatch();
            sw.Start();

            await WaitBeforeSend(timeout - (int)sw.ElapsedMilliseconds).ConfigureAwait(false);

            try
            {
                await Port.WriteAsync(aData, timeout - (int)sw.ElapsedMilliseconds).ConfigureAwait(false);
            }
            catch (VelvoRiaException)
            {
                // A VelvoRiaException is turned into the timed-out unprintable error only when the
                // elapsed time has passed the timeout; otherwise it is rethrown as is. Exceptions
                // of other types are not caught here and pass through unchanged.
                if (timeout < sw.ElapsedMilliseconds)
                {
                    var e = new VelvoRiaUnprintableException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.PrintTimedOut)) { ErrorCode = (int)VelvoRiaErrorCode.PrintTimedOut };
                    LogHelper.Create(typeof(PrinterCommandBase), 55).Log(() => LogHelper.Error(e));
                    throw e;
                }
                else
                {
                    throw;
                }
            }

            // This runs only when the write succeeded, so a failed write skips the post-send wait.
            await WaitAfterSend(timeout - (int)sw.ElapsedMilliseconds).ConfigureAwait(false);
        }

        /// <summary>
        /// Throws the unsupported-model error when SupportsModel is false. When it is true, the
        /// base still throws an unknown-state error, so only an override can return a result; the
        /// two status methods below follow the same pattern.
        /// </summary>
        public virtual Task<int> SpoolAsync(IEnumerable<byte> aData, StarSpoolJobSettings settings, StarSpoolJobSettingsAdditionalInfo additionalInfo, int timeout)
        {
            EnsureModelSupported();
            var exception = new VelvoRiaUnknownException(UnexpectedState.Describe(typeof(PrinterCommandBase), 71));
            LogHelper.Create(this, 72).Log(() => LogHelper.Error(exception));
            throw exception;
        }

        public virtual Task<StarSpoolJobStatus> GetSpoolJobStatus(int jobID, int timeout)
        {
            EnsureModelSupported();
            var exception = new VelvoRiaUnknownException(UnexpectedState.Describe(typeof(PrinterCommandBase), 82));
            LogHelper.Create(this, 83).Log(() => LogHelper.Error(exception));
            throw exception;
        }

        public virtual Task<List<StarSpoolJobStatus>> GetSpoolJobStatuses(int jobMax, int timeout)
        {
            EnsureModelSupported();
            var exception = new VelvoRiaUnknownException(UnexpectedState.Describe(typeof(PrinterCommandBase), 93));
            LogHelper.Create(this, 94).Log(() => LogHelper.Error(exception));
            throw exception;
        }

        /// <summary>
        /// Guarded by SupportsExtended rather than SupportsModel, as ExecuteCommand is. Like the
        /// spool methods, the base version never completes normally.
        /// </summary>
        public virtual Task<StarConfigurationSetResult> SetConfiguration(string settingFileName, int timeout)
        {
            EnsureFeatureSupported();
            var exception = new VelvoRiaUnknownException(UnexpectedState.Describe(typeof(PrinterCommandBase), 104));
            LogHelper.Create(this, 105).Log(() => LogHelper.Error(exception));
            throw exception;
        }

        public virtual Task<string> ExecuteCommand(QueryCommand command, string settingFileName, int timeout)
        {
            EnsureFeatureSupported();
            var exception = new VelvoRiaUnknownException(UnexpectedState.Describe(typeof(PrinterCommandBase), 115));
            LogHelper.Create(this, 116).Log(() =>  LogHelper.Error(exception));
            throw exception;
        }

        protected void EnsureModelSupported()
        {
            if(!this.SupportsModel)
            {
                var exception = new VelvoRiaUnsupportedModelException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.NotSupportedModel));
                LogHelper.Create(typeof(PrinterCommandBase), 125).Log(() => LogHelper.Error(exception));
                throw exception;
            }
        }

        /// <summary>
        /// Throws the same exception type and message as EnsureModelSupported; only the flag
        /// checked differs.
        /// </summary>
        protected void EnsureFeatureSupported()
        {
            if (!SupportsExtended)
            {
                var exception = new VelvoRiaUnsupportedModelException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.NotSupportedModel));
                LogHelper.Create(typeof(PrinterCommandBase), 135).Log(() => LogHelper.Error(exception));
                throw exception;
            }
        }
    }
}
