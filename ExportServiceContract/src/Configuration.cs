/*
 * Holds one export job's definition and run state as a WCF data contract that IExportV3Services
 * passes in and out through its add, update, get, copy and list operations. Each member marked
 * DataMember travels over the wire, while OutputFarmLocations does not. The property initializers
 * only apply to instances built with new, because DataContractSerializer creates objects without
 * running constructors or initializers.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ExportService.Contract
{
    [DataContract]
    public class Configuration
    {
        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public JobType TypeOfJob { get; set; }

        [DataMember]
        public string WAUrl { get; set; }

        [DataMember]
        public string Username { get; set; }

        [DataMember]
        public DateTimeOffset ModifiedDate { get; set; }

        [DataMember]
        public string TimeZoneId { get; set; }

        [DataMember]
        public ScheduleType SchedulerType { get; set; }

        [DataMember]
        public TimeSpan SchedulerStartTime { get; set; }

        [DataMember]
        public TimeSpan IntervalTime { get; set; }

        [DataMember]
        public string DatabaseName { get; set; }

        [DataMember]
        public CsvOutputOption CsvFileOutputOption { get; set; }

        [DataMember]
        public string CsvDestinationPath { get; set; }

        /// <summary>
        /// Defaults to true, so a configuration built in code is enabled unless a caller switches
        /// it off, for example through SetConfigEnabled.
        /// </summary>
        [DataMember]
        public bool Enabled { get; set; } = true;

        [DataMember]
        public DestinationType RecordType { get; set; } = DestinationType.CSV;

        [DataMember]
        public List<WALocation> CsvFarmLocation { get; set; } = new List<WALocation>();

        [DataMember]
        public List<KeyInfo> CsvKeyValues { get; set; } = new List<KeyInfo>();
        
        [DataMember]
        public DateTimeOffset LastSuccessRun { get; set; }

        [DataMember]
        public DateTimeOffset LastRun { get; set; }

        [DataMember]
        public DateTimeOffset NextRun { get; set; }

        /// <summary>
        /// Starts as NotRunYet (998) and stays there until a run writes a result.
        /// </summary>
        [DataMember]
        public ExecuteStatus StatusOfLastRun { get; set; } = ExecuteStatus.NotRunYet;

        /// <summary>
        /// Has no DataMember attribute, so this list is never serialized, and a received copy does
        /// not carry what the sender put here.
        /// </summary>
        public List<WALocation> OutputFarmLocations { get; set; } = new List<WALocation>();
    }
}
