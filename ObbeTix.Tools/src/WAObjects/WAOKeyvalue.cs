/*
 * Holds one keyvalue's current reading and metadata, and turns them into a history query that
 * matches its API version. GetHistoricalQuery reads Version, History, Origin, Category and Name,
 * so those must be set before it is called.
 */
using System;
using ObbeTix.Tools.QueryFilters;

namespace ObbeTix.Tools.WAObjects
{
    public sealed class WAOKeyvalue
    {
        public string Id { get; set; }

        public string Origin { get; set; }

        public string Relatedto { get; set; }

        public string RelatedtoIdForWAQuery { get; set; }

        /// <summary>
        /// Read-only alias of Relatedto.
        /// </summary>
        public string Location => Relatedto;

        public string Keyinfo { get; set; }

        public string Name { get; set; }

        public string Category { get; set; }

        public string ActualDisplay { get; set; }

        public object ActualValue { get; set; }

        public string ActualUnit { get; set; }

        public string ActualTypeDescriptor { get; set; }

        public int? ActualPrecision { get; set; }

        public bool? ActualReadonly { get; set; }

        public object Min { get; set; }

        public object Max { get; set; }

        public DateTimeOffset? Timestamp { get; set; }

        public string Color { get; set; }

        public string Description { get; set; }

        public string History { get; set; }

        public bool SupportsHistorical
        {
            get
            {
                // True when History has visible text; a null, empty or whitespace History means
                // there is no history.
                if (!string.IsNullOrWhiteSpace(History))
                    return true;

                return false;
            }
        }

        /// <summary>
        /// Returns null when there is no history. Version 1 builds a WA1 filter whose location is
        /// Origin, not Relatedto. Any other Version uses History as the WA2 path. hasValue defaults
        /// to false, overriding the filter's own default of true.
        /// </summary>
        public IKeyvalueHistoryQueryFilter GetHistoricalQuery(bool hasValue = false)
        {
            IKeyvalueHistoryQueryFilter query = null;

            if (!SupportsHistorical)
            {
                return query;
            }

            if (Version == 1)
            {
                query = IKeyvalueHistoryQueryFilter.ForWA1();
                (query as KeyvalueHistoryQueryWA1Filter).Location = Origin;
                (query as KeyvalueHistoryQueryWA1Filter).Category = Category;
                (query as KeyvalueHistoryQueryWA1Filter).Name = Name;
            }
            else
            {
                query = IKeyvalueHistoryQueryFilter.ForWA2(History);
            }

            query.HasValue = hasValue;

            return query;
        }

        /// <summary>
        /// Defaults to 2, so a keyvalue whose Version is never set builds WA2 queries.
        /// </summary>
        public int Version { get; set; } = 2;
    }
}
