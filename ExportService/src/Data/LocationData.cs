/*
 * One location record with id, name, type, parent id and creation time; all strings except
 * LocationId start empty.
 */
using System;

namespace ExportService.Data
{
    public class LocationData
    {
        public string LocationId { get; set; }
        public string Name { get; set; } = String.Empty;
        public string Type { get; set; } = String.Empty;
        public string ParentId { get; set; } = String.Empty;
        public DateTime CreatedDate { get; set; }
    }
}
