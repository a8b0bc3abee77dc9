/*
 * Property-only batch record whose related location is also kept in a query form, with times kept
 * as strings, a state and a day number; Version defaults to 2.
 */
using System;

namespace ObbeTix.Tools.WAObjects
{
    public sealed class WAOBatch
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Relatedto { get; set; }

        public string RelatedtoIdForWAQuery { get; set; }

        /// <summary>
        /// Read-only alias of Relatedto.
        /// </summary>
        public string Location => Relatedto;

        public string GenTime { get; set; }

        public string StartTime { get; set; }

        public string EndTime { get; set; }

        public string AnimalArrival { get; set; }

        public string State { get; set; }

        public int DayNo { get; set; }

        public int Version { get; set; } = 2;
    }
}
