/*
 * Downloads locations, applications, batches, keyinfos and keyvalues from the remote client and
 * stores them through the current provider in a fixed order. All five downloads start at once.
 * Locations, applications and batches are awaited first and written on background tasks, and the
 * job blocks until those writes finish, because keyinfo expansion needs the farm list and keyvalue
 * grouping needs the filtered locations they produce. Keyinfos are then stored directly, or later
 * with units filled from the keyvalues. A null download or a failed store ends the run with a
 * specific status, and PostProcessing reuses the farm list to run one cache report per farm.
 */
using ExportService.Data;
using ExportService.Extensions;
using ObbeTix.Tools;
using ObbeTix.Tools.QueryFilters;
using ObbeTix.Tools.WAObjects;
using log4net;
using Quartz;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Model = ExportService.Model;

namespace ExportService.Jobs
{
    /// <summary>
    /// Quartz will not start this job while another execution of the same job definition is still
    /// running.
    /// </summary>
    [DisallowConcurrentExecution]
    public sealed class DBOutputDLJob : DataDownloadJob
    {
        /// <summary>
        /// Set on a background task from the batch download; it holds a deferred Select, so the
        /// batch results are converted again each time it is enumerated.
        /// </summary>
        IEnumerable<BatchData> batchData;

        /// <summary>
        /// Starts as the raw location download and is then replaced by the config-filtered set;
        /// keyvalue grouping later keeps only keyvalues whose location is in this set.
        /// </summary>
        IEnumerable<WAOLocation> waLocationData;

        /// <summary>
        /// Ids of filtered locations whose type is farm. It is filled while locations are stored
        /// and read by keyinfo expansion and by PostProcessing, so both depend on that step having
        /// run.
        /// </summary>
        List<string> availableFarms;

        /// <summary>
        /// The last second of the day before a given local time: a local time of 08:30 gives
        /// 23:59:59 on the previous day. It is recomputed from the fire time at the start of each
        /// run.
        /// </summary>
        DateTime oneSecondBeforeMidnight;

        public DBOutputDLJob() : base() {
            oneSecondBeforeMidnight = DateTime.Now.Date.AddSeconds(-1);
        }

        #region Main Jobs
        protected async override Task<WAJobStatus> MainExecution()
        {
            
            CurrentProvider.Begin();
            
            var localFireDT = Context.FireTimeUtc.LocalDateTime;
            // Derived from the trigger's fire time converted to local time rather than from the
            // clock; the same localFireDT is passed to every ToData conversion below.
            oneSecondBeforeMidnight = localFireDT.Date.AddSeconds(-1);

            NotifyUI($"Job: {CurrentConfig.Name}, downloading data from {CurrentConfig.WAUrl}");

            #region Download and Process data and send to DB
            // Collects the store tasks for locations, applications and batches so they run in
            // parallel and can be waited on together before keyinfos are handled.
            List<Task<Model.ErrorCode>> runningDBTask = new List<Task<Model.ErrorCode>>();


            Log.Debug($"Job-main: {CurrentConfig.Name}, getting locations");
            // All five requests start before any is awaited, so the downloads overlap; each one is
            // awaited later, in the order its results are needed.
            var locationQuery = WAClient.GetLocationsAsync();
            Log.Debug($"Job-main: {CurrentConfig.Name}, getting application");
            var appQuery = WAClient.GetApplicationsAsync();
            Log.Debug($"Job-main: {CurrentConfig.Name}, getting batches");
            var batchQuery = WAClient.GetBatchesAsync(null);
            Log.Debug($"Job-main: {CurrentConfig.Name}, getting keyinfos");
            var keyinfoQuery = WAClient.GetKeyinfosAsync();
            Log.Debug($"Job-main: {CurrentConfig.Name}, getting keyvalues");
            var keyvalueQuery = WAClient.GetKeyvaluesAsync(null);
            
            // Cancellation is checked between stages, so a cancelled run stops before the next
            // download result is processed.
            Context.CancellationToken.ThrowIfCancellationRequested();

            await locationQuery; // MUST WAIT FOR LOCATION!!! In case of contract change, it must be fetch first!
            Context.CancellationToken.ThrowIfCancellationRequested();
            if (locationQuery.IsCompleted) //Check completion instead.
            {
                // A null result counts as a failed download. The client's last status code and
                // server message are logged, and the run ends before any store work is queued.
                if (locationQuery.Result == null)
                {
                    Log.Warn($"Job-main: {CurrentConfig.Name}, downloading locations failed! - [{WAClient.LastStatusCode}] {WAClient.LastServerMessage}");
                    return WAJobStatus.LocationError;
                }
                //Convert then add to database.
                runningDBTask.Add(Task.Run(() =>
                {
                    Log.Debug($"Job-main: {CurrentConfig.Name}, locations downloaded!");
                    this.waLocationData = locationQuery.Result;
                    if (this.waLocationData == null)
                    {
                        Log.Error($"Job-main: {CurrentConfig.Name}, locations is NULL!");
                        return Model.ErrorCode.ConnectionFailed;
                    }

                    // Receives the unfiltered location list, before the config filter narrows
                    // waLocationData.
                    UpdateAllLocationsList(this.waLocationData);

                    this.waLocationData = DBJobHelper.FilterLocation(CurrentConfig, this.waLocationData);
                    var dbLocations = this.waLocationData.Select(x => x.ToData(localFireDT));
                    // Matching is case-insensitive, so "Farm" or "FARM" also count. ToList
                    // materializes the ids, so later readers do not re-run the conversion.
                    availableFarms = dbLocations.Where(x => x.Type.ToLowerInvariant() == "farm").Select(x => x.LocationId).ToList();
                    Log.Debug($"Job-main: {CurrentConfig.Name}, adding locations to database");
                    return CurrentProvider.AddOrUpdateLocation(dbLocations);
                }));

            }
            await appQuery;
            Context.CancellationToken.ThrowIfCancellationRequested();
            if (appQuery.IsCompleted)
            {
                if (appQuery.Result == null)
                {
                    Log.Warn($"Job-main: {CurrentConfig.Name}, downloading application failed! - [{WAClient.LastStatusCode}] {WAClient.LastServerMessage}");
                    return WAJobStatus.ApplicationError;
                }
                else
                {
                    Log.Debug($"Job-main: {CurrentConfig.Name}, application data downloaded!");
                    runningDBTask.Add(Task.Run(() => {
                        // The conversion is deferred until the provider enumerates appData.
                        var appData = appQuery.Result.Select(x => x.ToData(localFireDT));

                        Log.Debug($"Job-main: {CurrentConfig.Name}, adding application data database");
                        return CurrentProvider.AddOrUpdateApplication(appData);
                    }));
                }
            }
            await batchQuery;
            Context.CancellationToken.ThrowIfCancellationRequested();
            if (batchQuery.IsCompleted)
            {
                if (batchQuery.Result == null)
                {
                    Log.Warn($"Job-main: {CurrentConfig.Name}, downloading batch failed! - [{WAClient.LastStatusCode}] {WAClient.LastServerMessage}");
                    return WAJobStatus.BatchesError;
                }
                else
                {
                    Log.Debug($"Job-main: {CurrentConfig.Name}, batch downloaded!");
                    runningDBTask.Add(Task.Run(() => {
                        batchData = batchQuery.Result.Select(x => x.ToData());

                        Log.Debug($"Job-main: {CurrentConfig.Name}, adding batch data to database");
                        return CurrentProvider.AddOrUpdateBatch(batchData);
                    }));
                }
            }

            // The blocking wait ensures availableFarms and waLocationData are assigned before
            // keyinfos and keyvalues are processed; after it, each task's Result can be read
            // without waiting.
            var currentDatabaseTasks = runningDBTask.ToArray();
            Task.WaitAll(currentDatabaseTasks); // wait for ecach db task to finish, before proceeding to query keyinfo ang keyvalue.
            // If any one of these stores returns a code that IsStored rejects, the whole run fails
            // and keyinfos and keyvalues are not written.
            if (currentDatabaseTasks.Any(t => !DBJobHelper.IsStored(t.Result)))
            {
                Log.Warn($"Job-main: {CurrentConfig.Name}, storing locations, applications or batches failed!");
                return WAJobStatus.GenericOutputError;
            }

            Context.CancellationToken.ThrowIfCancellationRequested();


            var addUnits = false;
            var keyinfosStored = true;
            IEnumerable<KeyInfoData> keyinfos = null;
            await keyinfoQuery;
            Context.CancellationToken.ThrowIfCancellationRequested();
            if (keyinfoQuery.IsCompleted)
            {
                if (keyinfoQuery.Result == null)
                {
                    Log.Warn($"Job-main: {CurrentConfig.Name}, downloading keyinfo failed! - [{WAClient.LastStatusCode}] {WAClient.LastServerMessage}");
                    return WAJobStatus.KeyinfoError;
                }
                Log.Debug($"Job-main: {CurrentConfig.Name}, keyinfos downloaded!");


                // Each downloaded keyinfo is converted once per farm, so 10 keyinfos and 3 farms
                // give 30 entries. Concat keeps this lazy, and each lambda captures its own farm
                // because foreach variables are per iteration.
                keyinfos = new List<KeyInfoData>();
                foreach (var farm in availableFarms)
                {
                    var kilist = keyinfoQuery.Result.Select(x => x.ToData(farm, localFireDT));
                    keyinfos = keyinfos.Concat(kilist);
                }
                // If even one converted keyinfo has empty units, none are stored here; the whole
                // set is stored later with units taken from the keyvalues.
                if (keyinfos.Any(x => string.IsNullOrEmpty(x.Units))) addUnits = true;

                if (!addUnits)
                {
                    Log.Debug($"Job-main: {CurrentConfig.Name}, adding keyinfos to database");
                    keyinfosStored = DBJobHelper.IsStored(CurrentProvider.AddOrUpdateKeyinfo(keyinfos));
                }
            }



            await keyvalueQuery;
            Context.CancellationToken.ThrowIfCancellationRequested();
            Task<Model.ErrorCode> addKVTask = null;
            if (keyvalueQuery.IsCompleted)
            {
                if (keyvalueQuery.Result == null)
                {
                    Log.Warn($"Job-main: {CurrentConfig.Name}, downloading keyvalues failed! - [{WAClient.LastStatusCode}] {WAClient.LastServerMessage}");
                    return WAJobStatus.KeyvalueError;
                }

                Log.Debug($"Job-main: {CurrentConfig.Name}, formatting keyvalues and add to CurrentProvider");
                addKVTask = Task.Run(() =>
                {
                    // Filtering uses both the job config and the global filtered-keyvalue setting.
                    var filteredKV = DBJobHelper.FilterKeyvalue(CurrentConfig, keyvalueQuery.Result, Configs.ConfigSettings.FilteredKeyvalue);

                    #region Grouping keyvalue by location for optimization purposes
                    // Builds one Where per filtered location and unions them, so only keyvalues at
                    // a filtered location remain, and Union also drops duplicates. With locations
                    // A and B, the keyvalues at A come first, followed by those at B.
                    IEnumerable<WAOKeyvalue> groupedKVlist = null;
                    using (var waLocEnumerator = waLocationData.GetEnumerator())
                    {
                        while (waLocEnumerator.MoveNext())
                        {
                            var loc = waLocEnumerator.Current;
                            if (groupedKVlist == null)
                            {
                                groupedKVlist = filteredKV.Where(kv => kv.Location.Equals(loc.Id));
                            }
                            else
                            {
                                groupedKVlist = groupedKVlist.Union(filteredKV.Where(kv => kv.Location.Equals(loc.Id)));
                            }
                        }
                    }
                    #endregion

                    // With no filtered locations, groupedKVlist stays null and an empty sequence
                    // is stored instead.
                    var formattedKV = (groupedKVlist ?? Enumerable.Empty<WAOKeyvalue>()).Select(x => x.ToData());

                    Log.Debug($"Job-main: {CurrentConfig.Name}, adding keyvalues to database");
                    return CurrentProvider.AddOrUpdateKeyvalue(formattedKV);
                });
            }

            // This units update runs while the keyvalue store task is still in progress; it needs
            // both the keyinfos and the raw keyvalue download.
            if (!keyinfoQuery.IsFaulted && !keyvalueQuery.IsFaulted && addUnits)
            {
                keyinfosStored = DBJobHelper.IsStored(await DBJobHelper.UpdateUnitsPropertyInKeyInfo(localFireDT, keyinfos, keyvalueQuery.Result, CurrentProvider));
            }

            // The keyvalue store is awaited only now, after the units update, so the two writes
            // overlap. A failure in either returns GenericOutputError.
            if (!DBJobHelper.IsStored(await addKVTask) || !keyinfosStored)
            {
                Log.Warn($"Job-main: {CurrentConfig.Name}, storing keyinfos or keyvalues failed!");
                return WAJobStatus.GenericOutputError;
            }


            // Final's return value is not checked here, unlike in the CSV job.
            CurrentProvider.Final();

            // Only runs that were not forced ask the server for a delayed missed-schedule trigger,
            // passing this run's fire time.
            if (Forced == ForcedTriggerOption.None)
            {
                Log.Debug($"Job-main: {CurrentConfig.Name}, Create a trigger for missed schedule");
                ExportService.Core.ExportServer.Instance.TriggerMissedScheduleJobDelayed(CurrentConfig.Id, Context.FireTimeUtc);
            }

            return WAJobStatus.OK;
            #endregion
        }

        protected override async Task<WAJobStatus> PostProcessing()
        {
            Log.Debug($"Job: {CurrentConfig.Name}, processing cache report...");
            NotifyUI($"Job: {CurrentConfig.Name}, performing post processing ...");

            // Uses availableFarms from MainExecution. The cache reports run one farm at a time,
            // with a cancellation check before each.
            foreach (var farm in availableFarms)
            {
                Context.CancellationToken.ThrowIfCancellationRequested();
                var crs = new CacheReport.CacheReportService(CurrentProvider, farm);
                crs.ExecuteCacheReport();
            }

            Log.Debug($"Job: {CurrentConfig.Name}, processing cache report completed");

            NotifyUI($"Job: {CurrentConfig.Name}, post processing completed");

            // Task.FromResult completes immediately; the reports above have already run
            // synchronously.
            return await Task.FromResult(WAJobStatus.OK);
        }
        #endregion
    }
}
