/*
 * Narrows exported data to the configured scope and fills in unit labels before storage.
 * FilterLocation keeps farm locations and configured location ids, together with each one's
 * parent. FilterKeyvalue merges per-key selections with configured key-values and yields only the
 * matching category/name pairs. UpdateUnitsPropertyInKeyInfo derives units from each key-value's
 * display text in parallel, then hands the updated list to an optional output provider, whose
 * result IsStored can interpret.
 */
using ExportService.Contract;
using ExportService.Data;
using ExportService.Model;
using ExportService.Services;
using ObbeTix.Tools.WAObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ExportService.Jobs
{
    static class DBJobHelper
    {
        public static IEnumerable<WAOLocation> FilterLocation(Configuration cfg, IEnumerable<WAOLocation> locations)
        {
            // With no configured farm locations, the whole input passes through unchanged.
            if (cfg.CsvFarmLocation?.Count > 0)
            {
                var result = new List<WAOLocation>();
                foreach (var item in locations)
                {
                    // Farm type is matched case-insensitively, so "Farm" and "FARM" both qualify.
                    if (cfg.CsvFarmLocation.Any(s => s.Id == item.Id) ||
                        item.Type.ToLowerInvariant() == "farm")
                    {
                        result.Add(item);
                        // The parent is first sought as a location listing this id among its
                        // Children, then by the item's own Parent id; the Contains check keeps a
                        // shared parent from being added twice.
                        var parent = locations.Where(x => x.Children != null && x.Children.Contains(item.Id)).FirstOrDefault();
                        if (parent == null && item.Parent != null)
                        {
                            parent = locations.Where(x => x.Id == item.Parent).FirstOrDefault();
                        }
                        if (parent != null && !result.Contains(parent))
                        {
                            result.Add(parent);
                        }
                    }
                }
                return result;
            }

            return locations;
        }

        public static IEnumerable<WAOKeyvalue> FilterKeyvalue(
            Configuration cfg,
            IEnumerable<WAOKeyvalue> keyvalues,
            Dictionary<string, List<KeyInfo>> filteredKeyvalue)
        {
            // Entries from all dictionary lists are flattened and de-duplicated, then configured
            // key-values are appended.
            IEnumerable<KeyInfo> filteredKeyValues = filteredKeyvalue.Values.SelectMany(x => x).Distinct();
            if (cfg.CsvKeyValues?.Count > 0)
            {
                filteredKeyValues = filteredKeyValues ?? new List<KeyInfo>();
                filteredKeyValues = filteredKeyValues.Concat(cfg.CsvKeyValues).Distinct();
            }
            return FilterKeyvalue(keyvalues, filteredKeyValues);
        }

        /// <summary>
        /// Runs lazily via yield, so matching happens only when the caller enumerates; a key-value
        /// is kept only if both Category and Name match some KeyInfo.
        /// </summary>
        public static IEnumerable<WAOKeyvalue> FilterKeyvalue(IEnumerable<WAOKeyvalue> keyvalues, IEnumerable<KeyInfo> filteredKeyvalue)
        {
            foreach (var kv in keyvalues)
            {
                if (filteredKeyvalue.Any(x => x.Category == kv.Category && x.Name == kv.Name))
                {
                    yield return kv;
                }
            }
        }

        /// <summary>
        /// Whether an output provider's result means the data was stored.
        /// </summary>
        public static bool IsStored(ErrorCode code) => code == ErrorCode.OK || code == ErrorCode.Inserted;

        public static async Task<ErrorCode> UpdateUnitsPropertyInKeyInfo(DateTime localFireTime, IEnumerable<KeyInfoData> ki, IEnumerable<WAOKeyvalue> kv, ISourceProvider outputProvider = null)
        {
            // Materialized once so the objects updated in parallel are the same ones passed to the
            // provider.
            var kiList = ki.ToList();
            await Task.Run(() => Parallel.ForEach(kiList, (kvi) =>
            {
                try
                {
                    var cat = kvi.Category;
                    var name = kvi.Name;
                    var keyvalue = kv.Where(x => x.Category == cat && x.Name == name).FirstOrDefault();
                    if (keyvalue != null)
                    {
                        // Units are the second space-separated token: "12.5 kWh" gives "kWh",
                        // while "12.5" or a null display gives an empty string.
                        var dispArr = keyvalue.ActualDisplay?.Split(new[] { ' ' });
                        kvi.Units = dispArr?.Length > 1 ? dispArr[1] : string.Empty;
                    }
                }
                catch (Exception ex)
                {

                    // A failure on one item is logged, and the remaining items still run.
                    LoggerService.Instance.Error(ex.ToString(), 99, nameof(UpdateUnitsPropertyInKeyInfo));
                }
            }));
            // Without a provider the result is OK.
            return outputProvider?.AddOrUpdateKeyinfo(kiList) ?? ErrorCode.OK;
        }
    }
}
