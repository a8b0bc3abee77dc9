/*
 * Contract for a store that takes batches, locations, applications, key values and key infos
 * through AddOrUpdate methods returning ErrorCode, alongside Begin, Validate and Final. Final's
 * optional historical flag and date range default to false and default(DateTimeOffset).
 */
using System.Collections.Generic;
using ExportService.Data;
using System;

namespace ExportService.Model
{
    public interface ISourceProvider
    {
        List<LocationData> AllLocations { get; set; }

        bool Begin();
        ErrorCode AddOrUpdateBatch(IEnumerable<BatchData> batches);
        ErrorCode AddOrUpdateLocation(IEnumerable<LocationData> locations);
        ErrorCode AddOrUpdateApplication(IEnumerable<ApplicationData> applications);
        ErrorCode AddOrUpdateKeyvalue(IEnumerable<KeyValueData> keyvalues);
        ErrorCode AddOrUpdateKeyinfo(IEnumerable<KeyInfoData> keyinfos);
        ErrorCode Validate();
        bool Final(bool isHistorical = false, DateTimeOffset fromdate = new DateTimeOffset(), DateTimeOffset todate = new DateTimeOffset());
    }
}
