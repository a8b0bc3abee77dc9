/*
 * Provider that stores nothing. Every add, validation and config call succeeds without any side
 * effect, while Begin and Final report false.
 */
using Contract = ExportService.Contract;
using Data = ExportService.Data;
using Model = ExportService.Model;
using System;
using System.Collections.Generic;

namespace ExportService.Model
{
    public sealed class NullSourceProvider : Model.ISourceProvider
    {
        public bool Begin()
        {
            // Returns false; neither job shown checks Begin's result.
            return false;
        }
        
        public Model.ErrorCode AddOrUpdateApplication(IEnumerable<Data.ApplicationData> applications)
        {
            return Model.ErrorCode.OK;
        }

        public Model.ErrorCode AddOrUpdateBatch(IEnumerable<Data.BatchData> batches)
        {
            return Model.ErrorCode.OK;
        }

        public Model.ErrorCode AddOrUpdateKeyinfo(IEnumerable<Data.KeyInfoData> keyinfos)
        {
            return Model.ErrorCode.OK;
        }

        public Model.ErrorCode AddOrUpdateKeyvalue(IEnumerable<Data.KeyValueData> keyvalues)
        {
            return Model.ErrorCode.OK;
        }

        public Model.ErrorCode AddOrUpdateLocation(IEnumerable<Data.LocationData> locations)
        {
            return Model.ErrorCode.OK;
        }
        
        public Model.ErrorCode Validate()
        {
            return Model.ErrorCode.OK;
        }
        
        public Contract.Configuration GetConfig()
        {
            // Returns a new empty Configuration on each call, so changes made to a returned
            // instance are not kept.
            return new Contract.Configuration();
        }

        /// <summary>
        /// Starts as an empty list and can be replaced by callers.
        /// </summary>
        public List<Data.LocationData> AllLocations { get; set; } = new List<Data.LocationData>();

        /// <summary>
        /// Returning false makes the CSV job treat its export as failed with GenericOutputError.
        /// The database job ignores this result.
        /// </summary>
        public bool Final(bool isHistorical = false, DateTimeOffset fromdate = default(DateTimeOffset), DateTimeOffset todate = default(DateTimeOffset))
        {
            return false;
        }
    }
}
