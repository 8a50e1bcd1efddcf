/*
 * Declares the asynchronous operations that a printer control offers to its callers: writing raw
 * data, spooling a job, reading one or several spool job statuses, setting a configuration
 * document and running a query command. Every operation takes a timeout and returns a task.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using MivaDex.VelvoRia.Internal.Command;
using MivaDex.VelvoRia.Spooler;

namespace MivaDex.VelvoRia.Internal.PrinterControl
{
    /// <summary>
    /// What StarPrinter and the settings call on a printer control; PrinterCommandBase implements it.
    /// </summary>
    internal interface PrinterControlChannel
    {
        Task WriteDataAsync(IEnumerable<byte> data, int timeout);

        Task<int> SpoolAsync(IEnumerable<byte> data, StarSpoolJobSettings settings, Spooler.StarSpoolJobSettingsAdditionalInfo additionalInfo, int timeout);

        Task<StarSpoolJobStatus> GetSpoolJobStatus(int jobId, int timeout);

        Task<List<StarSpoolJobStatus>> GetSpoolJobStatuses(int jobMax, int timeout);

        Task<StarConfigurationSetResult> SetConfiguration(string configuration, int timeout);

        Task<string> ExecuteCommand(QueryCommand command, string value, int timeout);
    }
}
