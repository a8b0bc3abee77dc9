/*
 * Holds one application record: its name, type, comma-joined location ids and creation time.
 */
using System;

namespace ExportService.Data
{
    public class ApplicationData
    {
        public string Name { get; set; }
        public string Type { get; set; }
        public string LocationId { get; set; }
        public DateTime CreatedDate { get; set; }
    }
}
