/*
 * Exports the selected keyvalues through the current provider, which the error messages describe
 * as a CSV output file. It opens the provider, gets the keyvalues from the base job, converts each
 * to its data form, hands them over in one call, and reports an output error if finalizing fails.
 */
using ExportService.Data;
using ExportService.Extensions;
using ObbeTix.Tools;
using ObbeTix.Tools.QueryFilters;
using ObbeTix.Tools.WAObjects;
using Quartz;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace ExportService.Jobs
{
    public sealed class CsvOutputDLJob : DataDownloadJob
    {
        protected async override Task<WAJobStatus> MainExecution()
        {
            var currentConfig = CurrentConfig;
            CurrentProvider.Begin();

            var keyvalues = await GetSelectedKeyvalues(true);


            Log.Debug($"{currentConfig.Name}, formatting keyvalues and add to provider");
            var csvOutput = keyvalues.Select(kv => kv.ToData());


            CurrentProvider.AddOrUpdateKeyvalue(csvOutput);

            Log.Debug($"{currentConfig.Name}, keyvalues added");

            // Only Final's result is checked here; the results of Begin and AddOrUpdateKeyvalue
            // are not inspected.
            if (!CurrentProvider.Final())
            {
                Log.Error($"Job: {CurrentConfig.Name}, saving to CSV encountered an error");
                NotifyUIError($"Job: {CurrentConfig.Name}, error writing to CSV output file");
                return WAJobStatus.GenericOutputError;
            }
            return WAJobStatus.OK;
        }
    }
}
