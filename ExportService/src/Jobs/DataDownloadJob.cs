/*
 * Runs one export as a Quartz job. Execute loads the configuration named by CfgId, skips disabled
 * configurations unless forced, and validates the output provider. It then opens an authenticated
 * WAClient and runs the virtual MainExecution, followed by PostProcessing when that returns OK,
 * and records the outcome in the configuration's status fields. Subclasses override these steps
 * and read the protected Context, CurrentConfig, CurrentProvider and WAClient, which Execute sets
 * before calling them. WAClient is disposed when Execute leaves its using block.
 * GetSelectedKeyvalues matches configured locations against the server's and fetches keyvalues per
 * category in batches of fifty. The finally block saves status and refreshes clients on every exit
 * path.
 */
using Quartz;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ExportService.Contract;
using ExportService.Services;
using ExportService.Infrastructure;
using ExportService.Core;
using ObbeTix.Tools;
using ExportService.Model;
using ExportService.Data;
using ObbeTix.Tools.QueryFilters;
using ObbeTix.Tools.WAObjects;
using ExportService.Extensions;
using ObbeTix.Tools2;

namespace ExportService.Jobs
{
    /// <summary>
    /// Quartz will not run two instances of the same job key at the same time, so the instance
    /// properties below are not shared between overlapping runs.
    /// </summary>
    [DisallowConcurrentExecution]
    public class DataDownloadJob : IJob
    {

        public string CfgId { get; set; }
        /// <summary>
        /// Any value other than None lets a disabled configuration run and leaves NextRun
        /// untouched.
        /// </summary>
        public ForcedTriggerOption Forced { get; set; }

        protected LoggerService Log { get { return LoggerService.Instance; } }
        protected ConfigRepository Configs { get { return ExportServer.Instance.Configs; } }

        protected IJobExecutionContext Context { get; set; }

        protected Configuration CurrentConfig { get; set; }
        protected ISourceProvider CurrentProvider { get; set; }
        /// <summary>
        /// Only valid during Execute's using block; it is disposed once MainExecution and
        /// PostProcessing return.
        /// </summary>
        protected WAClient WAClient { get; private set; }

        protected Data.WebAccess CurrentWASystem { set; get; }

        public async Task Execute(IJobExecutionContext context)
        {
            Context = context;

            var firingId = context.FireInstanceId;
            var key = context.JobDetail.Key;
            try
            {
                Log.Debug($"[{context.FireTimeUtc.LocalDateTime}] Running job: {key}, firing id={firingId}");

                CurrentConfig = ExportServer.Instance.Configs.GetConfig(CfgId);
                
                Log.Info($"Job: {CurrentConfig.Name} is triggerred at {context.FireTimeUtc.LocalDateTime}, by {key}");


                // Scheduled firings stop here for disabled configurations; forced firings carry
                // on.
                if (Forced == ForcedTriggerOption.None && !CurrentConfig.Enabled)
                {
                    Log.Info($"Job: {CurrentConfig.Name} is not enabled for scheduled run!");

                    return; 
                }

                NotifyUI($"Job: {CurrentConfig.Name} is started at {context.FireTimeUtc.LocalDateTime}");

                // LastRun is stamped before validation, so even runs that abort early record it
                // when the finally block saves status.
                CurrentConfig.LastRun = context.FireTimeUtc;
                if (Forced == ForcedTriggerOption.None)
                {
                    // NextRun is updated only for scheduled firings; with no next fire time, the
                    // default value is stored.
                    CurrentConfig.NextRun = context.NextFireTimeUtc ?? default;
                    Log.Debug($"   Next firing time = { context.NextFireTimeUtc?.LocalDateTime}");
                }

                //Get Source provider
                CurrentProvider = ExportServer.Instance.GetOutputProvider(CurrentConfig);
                    
                //Check output source
                var result = CurrentProvider.Validate();
                // Any non-OK result ends the run without throwing. Codes not listed in the switch
                // leave StatusOfLastRun and context.Result unchanged.
                if (result != ErrorCode.OK)
                {
                    switch (result)
                    {
                        case ErrorCode.ConnectionFailed:
                            CurrentConfig.StatusOfLastRun = ExecuteStatus.DBConnectionError;
                            context.Result = "Connection to database failed";
                            Log.Error($"Job: {CurrentConfig.Name}m cannot connect to database!");

                            break;
                        
                        case ErrorCode.InvalidSetting:
                            CurrentConfig.StatusOfLastRun = ExecuteStatus.DBConfig_Error;
                            context.Result = "Output setting is invalid";
                            Log.Error($"Job: {CurrentConfig.Name} has incorrect output setting!");

                            break;

                        case ErrorCode.HostnameNull:
                        case ErrorCode.UsernameNull:
                        case ErrorCode.PasswordNull:
                            CurrentConfig.StatusOfLastRun = ExecuteStatus.DBConfig_Error;
                            context.Result = "DB setting is not complete";
                            Log.Error($"Job: {CurrentConfig.Name} has incorrect output setting!");


                            break;

                        case ErrorCode.InvalidDestinationPath:
                            CurrentConfig.StatusOfLastRun = ExecuteStatus.CSVError;
                            context.Result = "CSV output path is invalid";
                            Log.Error($"Job: {CurrentConfig.Name} has invalid destination path!");

                            break;

                        case ErrorCode.Others:
                            CurrentConfig.StatusOfLastRun = ExecuteStatus.GeneralFailureError;
                            context.Result = "Generic error occurred";
                            Log.Error($"Job: {CurrentConfig.Name} has encountered an error!");
                            break;

                        default:
                            break;

                    }

                    return;
                }

                //Get Account details set
                var retrievedWA = Configs.ConfigSettings.WebAccessList.FindByUrlAndUsername(CurrentConfig.WAUrl, CurrentConfig.Username);

                CurrentWASystem = retrievedWA;

                using (WAClient = new WAClient())
                {

                    WAClient.SetBaseAddress(retrievedWA.Url);
                    // The stored password is decrypted just before use and passed to the client as
                    // a SecureString.
                    WAClient.SetAuth(retrievedWA.Username, ExportAppEncryption.Decrypt(retrievedWA.Password).ToSecureString());

                    //Has connection?
                    var connected = await WAClient.QueryInfoAsync();

                    // Without a reachable server, the run stops before MainExecution, and Stop is
                    // called before the using block disposes the client.
                    if (!connected)
                    {
                        CurrentConfig.StatusOfLastRun = ExecuteStatus.WebAccessConnectionError;
                        context.Result = "No connection to webaccess";
                        WAClient.Stop();
                        return;
                    }

                    WAJobStatus output = WAJobStatus.OK;

                    try
                    {
                        Log.Debug($"Job: {CurrentConfig.Name}, starting output");
                        Log.Info($"Job download start time: {DateTime.Now}");

                        // OutputFarmLocations is rebuilt from CsvFarmLocation on every run, before
                        // MainExecution reads it through GetSelectedKeyvalues.
                        SetOutputFarmLocations(WAClient.WAVersion == 2); //For cases wherein the user is changed, previous locations are not valid anymore
                        output = await MainExecution();

                        // PostProcessing runs only when MainExecution succeeded; otherwise its
                        // status is the one recorded.
                        if (output == WAJobStatus.OK)
                        {
                            output = await PostProcessing();                           
                        }

                        Log.Info($"Job: {CurrentConfig.Name}, download end time: {DateTime.Now}");

                    }
                    catch (Exception ex) when (!(ex is OperationCanceledException))
                    {
                        // Non-cancellation exceptions from the export steps become a recorded
                        // failure status instead of propagating. Cancellation skips this handler
                        // and reaches the outer catch.
                        output = WAJobStatus.GenericOutputError;
                        Log.Error($"Job: {CurrentConfig.Name}, Unhandled exception downloading and processing data", ex);

                    }

                    if (output == WAJobStatus.OK)
                    {
                        // LastSuccessRun changes only on OK, so it can lag behind LastRun.
                        CurrentConfig.LastSuccessRun = context.FireTimeUtc;
                        CurrentConfig.StatusOfLastRun = ExecuteStatus.OK;

                        Log.Info($"Job: {CurrentConfig.Name}, success");
                        NotifyUI($"Job: {CurrentConfig.Name}, success");
                    }
                    else
                    {
                        CurrentConfig.StatusOfLastRun = ToExecuteStatus(output);
                        Log.Warn($"Job: {CurrentConfig.Name}, An error occurred, ");
                        NotifyUIError($"Job: {CurrentConfig.Name}, An error occurred, ");
                    }





                } //end of using WAClient

            }
            catch (OperationCanceledException ex)
            {
                // Cancellation is rethrown wrapped in JobExecutionException. CurrentConfig may
                // still be null if the config lookup had not finished, hence the null-conditional.
                Log.Info($"Job: {context?.JobDetail.Key} cancelled");

                NotifyUI($"Job: {CurrentConfig?.Name}, is cancelled");

                throw new JobExecutionException(ex);

            }
            catch (Exception ex)
            {
                Log.Error($"Job: {context?.JobDetail.Key} ERROR", ex);

                NotifyUIError($"Job: {CurrentConfig?.Name}, failed with unknown error");

                throw new JobExecutionException(ex);
            }
            finally
            {
                // Runs after early returns as well as exceptions, so status set anywhere above is
                // persisted.
                Configs.SaveConfigStatus();

                NotifyRefresh();


                // Duration is measured from the fire time, not from when this method started.
                var totalDuration = DateTimeOffset.UtcNow - context.FireTimeUtc;
                Log.Debug($"Job: {CurrentConfig?.Name} took {totalDuration.ToString("c")} to complete");
            }
        }

        protected void NotifyRefresh()
        {
            ExportServer.Instance.RefreshClient();

        }
        protected void NotifyUI(string msg)
        {
            ExportServer.Instance.SendMessage(msg);
        }
        protected void NotifyUIError(string msg)
        {
            ExportServer.Instance.SendError(msg);
        }


        /// <summary>
        /// The base implementations of these three steps do no work and return OK, so a subclass
        /// overrides only the steps it needs.
        /// </summary>
        protected virtual async Task<WAJobStatus> MainExecution()
        {
            return await Task.FromResult(WAJobStatus.OK);
        }

        protected virtual async Task<WAJobStatus> MissedScheduleExecution()
        {
            return await Task.FromResult(WAJobStatus.OK);
        }

        protected virtual async Task<WAJobStatus> PostProcessing()
        {
            return await Task.FromResult(WAJobStatus.OK);
        }


        /// <summary>
        /// Returns null when the server's location list cannot be fetched. Otherwise it refreshes
        /// the provider's location list and keeps only server locations whose Id appears in
        /// OutputFarmLocations.
        /// </summary>
        protected async Task<IEnumerable<WAOKeyvalue>> GetSelectedKeyvalues(bool onlyIncludeCurrentlyAvailableKeyvalues = true)
        {
            var currentConfig = CurrentConfig;

            var selectedKeyinfos = currentConfig.CsvKeyValues;

            Log.Debug($"{currentConfig.Name}, starting output");

            //1. Get locations
            Log.Debug($"{currentConfig.Name}, getting locations");
            NotifyUI($"Job: {CurrentConfig.Name}, getting locations");

            var preferredLocations = currentConfig.OutputFarmLocations.Distinct();
            

            var availableLocations = await WAClient.GetLocationsAsync();
            

            if (availableLocations == null)
            {
                Log.Error($"{currentConfig.Name}, cannot get locations from {currentConfig.WAUrl}");
                return null;
            }

            Context.CancellationToken.ThrowIfCancellationRequested();

            UpdateAllLocationsList(availableLocations);

            Log.Debug($"{currentConfig.Name}, finding available locations");

            
            var preferredAvailableLocations = availableLocations.Where(x => preferredLocations.Any(y => y.Id == x.Id));

            var selectedKeyvalues = await GetSelectedKeyvalues(preferredAvailableLocations.ToList(), selectedKeyinfos, onlyIncludeCurrentlyAvailableKeyvalues);

            Context.CancellationToken.ThrowIfCancellationRequested();

            return selectedKeyvalues;
        }

        
        /// <summary>
        /// Key infos are grouped by category, and one query per category and batch is sent, reusing
        /// a single filter object whose locations stay fixed while Category and Name are reset each
        /// time.
        /// </summary>
        protected async Task<IEnumerable<WAOKeyvalue>> GetSelectedKeyvalues(List<WAOLocation> availableLocations, 
            List<KeyInfo> selectedKeyinfos, bool onlyIncludeCurrentlyAvailableKeyvalues = true)
        {

            var currentConfig = CurrentConfig;

            

            NotifyUI($"Job: {CurrentConfig.Name}, getting keyvalues");

            //Get keyvalues based on selected locations
            Log.Debug($"{currentConfig.Name}, getting keyvalues based on locations");

            var keyinfoPerCategoryDict = new Dictionary<string, List<KeyInfo>>();

            selectedKeyinfos.ForEach(k =>
            {
                List<KeyInfo> keyinfos;
                if (!keyinfoPerCategoryDict.TryGetValue(k.Category, out keyinfos))
                {
                    keyinfos = new List<KeyInfo>();
                    keyinfoPerCategoryDict[k.Category] = keyinfos;
                }
                keyinfos.Add(k);
            });

            // WA version above 1 selects the WA2 filter variant; version 1 or less uses the WA1
            // variant.
            var query = WAClient.WAVersion > 1 ? KeyvalueQueryFilter.ForWA2() : KeyvalueQueryFilter.ForWA1();
            query.HasValue = onlyIncludeCurrentlyAvailableKeyvalues;

             foreach (var loc in availableLocations)
             {
                query.Locations.Add(loc.IdForWAQuery);
             }

            var selectedKeyvalues = new List<WAOKeyvalue>();

            foreach(var kv in keyinfoPerCategoryDict)
            {
                query.Category.Clear();
                query.Category.Add(kv.Key);

               int processedKeyinfoCount = 0;
               // Batching example: 120 key infos in a category give batches of 50, 50 and 20, and
               // the short last batch ends the loop. With exactly 100, a third, empty batch is
               // taken, which sends no request and ends the loop.
               var batchSize = 50;
               var gotAllKeyvalues = false;
               do
                {

                    var batchKeyvalues = kv.Value.Skip(processedKeyinfoCount).Take(batchSize).ToList();
                    processedKeyinfoCount += batchKeyvalues.Count;
                    gotAllKeyvalues = batchKeyvalues.Count == batchSize ? false : true;

                    if (batchKeyvalues.Count > 0)
                    {

                        query.Name.Clear();
                        batchKeyvalues.ForEach(ki =>
                        {
                            query.Name.Add(ki.Name);
                        });


                        var keyvalues = await WAClient.GetKeyvaluesAsync(query);

                        if (keyvalues.Count > 0)
                        {
                            selectedKeyvalues.AddRange(keyvalues);
                        }
                    }
                } while (!gotAllKeyvalues);

               
            }

            return selectedKeyvalues;
        }

        /// <summary>
        /// Maps a job result to the stored run status; any WAJobStatus not listed falls to the
        /// default and maps to OK.
        /// </summary>
        private static ExecuteStatus ToExecuteStatus(WAJobStatus jobStatus)
        {
            switch (jobStatus)
            {
                case WAJobStatus.OK:
                    return ExecuteStatus.OK;

                case WAJobStatus.Hist_NoBatchData:
                case WAJobStatus.BatchesError:
                    return ExecuteStatus.NoKeyvalue;

                case WAJobStatus.Hist_InvalidDateRange:
                    return ExecuteStatus.GeneralFailureError;

                case WAJobStatus.Hist_DownloadFailed:
                    return ExecuteStatus.GeneralFailureError;

                case WAJobStatus.ConnectionError:
                    return ExecuteStatus.WebAccessConnectionError;

                case WAJobStatus.KeyvalueError:
                case WAJobStatus.KeyinfoError:
                    return ExecuteStatus.KeyvaluesError;

                case WAJobStatus.LocationError:

                    return ExecuteStatus.LocationsError;

                    
                case WAJobStatus.ApplicationError:
                case WAJobStatus.GenericOutputError:
                    return ExecuteStatus.GeneralFailureError;

                default:
                    return ExecuteStatus.OK;
            }
        }

        /// <summary>
        /// Replaces the provider's AllLocations with the server's locations converted to data
        /// objects. Nothing changes when either the input or the provider's list is null.
        /// </summary>
        protected void UpdateAllLocationsList(IEnumerable<WAOLocation> waLocationData)
        {
            if (waLocationData != null)
            {
                if (CurrentProvider?.AllLocations != null)
                {
                    var locations = waLocationData.Select(x => x.ToData());

                    CurrentProvider.AllLocations.Clear();
                    CurrentProvider.AllLocations.AddRange(locations);
                }

            }


        }

        /// <summary>
        /// Clears the existing list in place, so other holders of that list see it empty, then
        /// assigns a fresh list copied from CsvFarmLocation.
        /// </summary>
        private void SetOutputFarmLocations(bool isWA2)
        {
            
            var currentConfig = CurrentConfig;

            if(currentConfig.OutputFarmLocations != null)
            {
                currentConfig.OutputFarmLocations.Clear();
            }

            currentConfig.OutputFarmLocations = new List<WALocation>(
                currentConfig.CsvFarmLocation.Select(x => new WALocation
                {
                    Id = x.Id,
                    Name = x.Name,
                    Type = x.Type
                }));
        }

    }
}
