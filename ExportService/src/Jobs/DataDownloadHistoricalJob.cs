/*
 * Scheduled data download over a date range. Both range bounds default to DateTimeOffset.MinValue
 * until they are set, and GetKey derives this job's key from a base id.
 */
using System;
using ExportService.Data;
using WAO = ObbeTix.Tools.WAObjects;
using Quartz;

namespace ExportService.Jobs
{
    [DisallowConcurrentExecution]
    public class DataDownloadHistoricalJob : DataDownloadJob
    {
        public DateTimeOffset RangeStart { get; set; } = DateTimeOffset.MinValue;
        public DateTimeOffset RangeEnd { get; set; } = DateTimeOffset.MinValue;

        const string HISTORICALID = "-historical";
        /// <summary>
        /// Appends the suffix: the id "job1" gives "job1-historical".
        /// </summary>
        public static string GetKey(string id)
        {
            return id + HISTORICALID;
        }
    }
}
