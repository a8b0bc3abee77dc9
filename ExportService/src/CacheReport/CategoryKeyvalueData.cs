/*
 * Plain data holder for one key value row of a location: name, category, value text, color, units
 * and two timestamps.
 */
using System;

namespace ExportService.CacheReport
{
    public class CategoryKeyvalueData
    {
        public string LocationId { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public string Category { get; set; } = string.Empty;
        public string Value { get; set; } = string.Empty;
        public DateTime TimeStamp { get; set; } = DateTime.MinValue;
        public string Color { get; set; } = string.Empty;
        /// <summary>
        /// Unlike the properties above, these have no initializer, so the strings start null and
        /// KvTimeStamp starts at default(DateTime).
        /// </summary>
        public string FarmLocationId { get; set; }
        public string Units { get; set; }
        public DateTime KvTimeStamp { get; set; }
    }
}
