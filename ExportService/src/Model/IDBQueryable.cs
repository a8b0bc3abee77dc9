/*
 * Query contract keyed by location id. Each method fills a caller-owned list passed by ref and
 * reports the outcome as an ErrorCode. The key value and key info queries also take a category and
 * a name.
 */
using System;
using System.Collections.Generic;
using ExportService.Data;

namespace ExportService.Model
{
    public interface IDBQueryable
    {
        ErrorCode GetBatches(string locationId, ref List<BatchData> batches);
        ErrorCode GetLocations(string locationId, ref List<LocationData> locations);
        ErrorCode GetApplications(string locationId, ref List<ApplicationData> applications);
        ErrorCode GetKeyvalues(string locationId, string category, string name, ref List<KeyValueData> keyvalues);
        ErrorCode GetKeyinfos(string locationId, String category, string name, ref List<KeyInfoData> keyinfos);
    }
}
