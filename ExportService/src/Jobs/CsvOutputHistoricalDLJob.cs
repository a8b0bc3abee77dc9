/*
 * Produces a historical CSV export for the configured range, first converting the range to the
 * configuration's time zone. It downloads history for each selected keyvalue that supports it,
 * then queues a one-day follow-up query for every day on which a keyvalue's location has no
 * sample. Both download phases run their requests concurrently and merge results into one shared
 * list under locks. The merged list then goes to the output provider, whose Final call decides
 * between OK and GenericOutputError. It relies on Execute in the base job having set
 * CurrentConfig, CurrentProvider, WAClient and Context first.
 */
using Quartz;
using ExportService.Services;
using ExportService.Contract;
using System;
using System.Threading.Tasks;
using ObbeTix.Tools;
using ObbeTix.Tools.QueryFilters;
using ObbeTix.Tools.WAObjects;
using System.Linq;
using ExportService.Extensions;
using System.Collections.Generic;

namespace ExportService.Jobs
{
    public sealed class CsvOutputHistoricalDLJob : DataDownloadHistoricalJob
    {
        protected override async Task<WAJobStatus> MainExecution()
        {
            var currentConfig = CurrentConfig;

            //Make sure to convert rangestart and rangeend to config's timezone
            RangeEnd = RangeEnd.ConvertDateTimeOffsetToSpecificTZ(CurrentConfig.TimeZoneId);
            // Both ends are converted before the sample cap and the day loop use them, so the day
            // boundaries below fall in the configuration's zone.
            RangeStart = RangeStart.ConvertDateTimeOffsetToSpecificTZ(CurrentConfig.TimeZoneId);

            CurrentProvider.Begin();

            // Passing false clears the keyvalue query's HasValue flag rather than setting it.
            var selectedKeyvalues = await GetSelectedKeyvalues(false);

            //Prepare keyvalue history query
            int maxSamples = ((int)(RangeEnd - RangeStart).TotalDays) * 10;
            DateTimeOffset startDate = RangeStart;
            DateTimeOffset endDate = RangeEnd;

            var kvHistoryData = new List<Data.KeyValueData>();
            var histLock = new object();
            var missingHistQueryLock = new object();
            var missingHistQuery = new HashSet<IKeyvalueHistoryQueryFilter>();

            NotifyUI($"Job: {CurrentConfig.Name}, calculating number of data to download...");

            await Task.WhenAll(selectedKeyvalues.Select(async kv =>
            {
                if (kv.SupportsHistorical)
                {
                    //set query parameters
                    var queryFilter = kv.GetHistoricalQuery(false);
                    queryFilter.MaxSamples = maxSamples;
                    queryFilter.Start = startDate;
                    queryFilter.End = endDate;

                    Log.Debug($"Downloading keyvalue = {kv.Name}");

                    var histData = await WAClient.GetKeyvaluesHistoryAsync(queryFilter);

                    if (histData != null)
                    { 
                        //convert result to  KeyValueData then add to list
                        IEnumerable<Data.KeyValueData> histValue = null;

                        // List is not safe for concurrent writes, and the per-keyvalue lambdas run
                        // concurrently, so both the conversion and the append happen under the
                        // lock.
                        lock (histLock)
                        {
                            histValue = histData.ConvertToList();
                            kvHistoryData.AddRange(histValue);
                        }

                        //check any date that didn't have data
                        DateTimeOffset datefrom = startDate;

                        // Steps one day at a time, keeping the start's time of day. For example,
                        // start 1st 10:00 and end 3rd 09:00 checks the 1st and the 2nd, but not
                        // the 3rd, because 3rd 10:00 is past the end.
                        while (datefrom <= endDate)
                        {
                            // Only this keyvalue's own query result is searched, matching on its
                            // location and the calendar date of each timestamp.
                            var result = histValue.Where(x => x.LocationId == kv.Location && x.TimeStamp.Date == datefrom.Date)
                                .OrderByDescending(y => y.TimeStamp).FirstOrDefault();

                            if (result == null)
                            {
                                var missingHistQueryFilter = kv.GetHistoricalQuery(false);
                                missingHistQueryFilter.MaxSamples = 2; //temporarily set to 2
                                missingHistQueryFilter.Start = new DateTimeOffset(datefrom.Date, datefrom.Offset);
                                // The window runs from midnight to 23:59:59 of that day, in the
                                // day's own offset.
                                missingHistQueryFilter.End = new DateTimeOffset(datefrom.Date, datefrom.Offset) + new TimeSpan(23, 59, 59);

                                lock (missingHistQueryLock)
                                {
                                    missingHistQuery.Add(missingHistQueryFilter);
                                }
                                Log.Debug($"Missing History: date start={missingHistQueryFilter.Start.ToString()}, date end={missingHistQueryFilter.End.ToString()} path={missingHistQueryFilter.Path} kv Name={kv.Name} location={kv.Location} ");
                            }
                            else
                            {
                                Log.Debug($"Available History: kv Name={result.Name}, Location={result.LocationId}");
                            }

                            datefrom = datefrom.AddDays(1);
                        }
                    }
                }
            }));

            // Cancellation is checked only after every first-phase request has finished.
            Context.CancellationToken.ThrowIfCancellationRequested();

            var totalCount = missingHistQuery.Count();
            NotifyUI($"Job: {CurrentConfig.Name}, calculation completed. Total data to input = {totalCount}");

            var cnt = 0;
            var histMissLock = new object();

            await Task.WhenAll(missingHistQuery.Select(async q =>
            {
                // Interlocked gives each concurrent task a distinct index from 1 to totalCount for
                // the progress messages.
                var currentIdx = System.Threading.Interlocked.Increment(ref cnt);

                NotifyUI($"Job: {CurrentConfig.Name}, downloading {currentIdx}/{totalCount} data...");
                var histMissingData = await WAClient.GetKeyvaluesHistoryAsync(q);

                // A cancellation here faults this task, and WhenAll rethrows it to Execute's
                // cancellation handler.
                Context.CancellationToken.ThrowIfCancellationRequested();

                if (histMissingData != null)
                {
                    var missingValues = histMissingData.ConvertToList();

                    lock (histMissLock)
                    {
                        kvHistoryData.AddRange(missingValues);
                    }

                    NotifyUI($"Job: {CurrentConfig.Name}, downloaded {currentIdx}/{totalCount}.");

                }
            }));


            NotifyUI($"Job: {CurrentConfig.Name}, finished getting all data");
            // The provider gets the entries from both phases in one call, in whatever order the
            // requests completed.
            CurrentProvider.AddOrUpdateKeyvalue(kvHistoryData);
            
            Log.Debug($"{currentConfig.Name}, keyvalues added");

            // Final receives the converted range; a false result becomes GenericOutputError, which
            // Execute records as a failed run.
            if (!CurrentProvider.Final(true, RangeStart, RangeEnd))
            {
                Log.Error($"Job: {CurrentConfig.Name}, saving to CSV encountered an error");
                NotifyUIError($"Job: {CurrentConfig.Name}, error writing to CSV output file");

                return WAJobStatus.GenericOutputError;

            }
            
            return WAJobStatus.OK;
        }
    }
}
