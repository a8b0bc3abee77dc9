/*
 * Holds one value of a named key in a category at a location, as text with its timestamp and
 * colour. The comparer treats two values as equal when location, category and name match and both
 * timestamps fall on the same date, whatever the time of day.
 */
using System;
using System.Collections.Generic;

namespace ExportService.Data
{
    public class KeyValueData
    {
        public string LocationId { get; set; } = String.Empty;
        public string Name { get; set; } = String.Empty;
        public string Category { get; set; } = String.Empty;
        public string Value { get; set; } = String.Empty;
        public DateTimeOffset TimeStamp { get; set; } = DateTimeOffset.MinValue;
        public string Color { get; set; } = String.Empty;
    }

    public sealed class KeyValueDataDateComparer : IEqualityComparer<KeyValueData>
    {
        public bool Equals(KeyValueData x, KeyValueData y)
        {
            if(x.LocationId == y.LocationId && x.Category == y.Category && x.Name == y.Name)
            {
                 return x.TimeStamp.Date == y.TimeStamp.Date;  
            }

            return false;
        }

        /// <summary>
        /// Hashes the same four parts that Equals compares, so equal values share a hash.
        /// LocationId, Category and Name must be non-null here.
        /// </summary>
        public int GetHashCode(KeyValueData obj) => obj.LocationId.GetHashCode() ^ obj.Category.GetHashCode() ^ obj.Name.GetHashCode() ^ obj.TimeStamp.Date.GetHashCode(); 
    }
}
