/*
 * Describes one key's metadata at a location: names, display category and group, description,
 * value type, units, line drawing attributes and creation time. Every string except LocationId
 * defaults to String.Empty, so LocationId alone starts null. Advanced holds 1 or 0, converted from
 * a bool by ToData.
 */
using System;

namespace ExportService.Data
{
    public class KeyInfoData
    {
        public string Name { get; set; } = String.Empty;
        public string Category { get; set; } = String.Empty;
        public string LocationId { get; set; }
        public string DisplayName { get; set; } = String.Empty;
        public string DisplayCategory { get; set; } = String.Empty;
        public string DisplayGroup { get; set; } = String.Empty;
        public string Description { get; set; } = String.Empty;
        public int Advanced { get; set; }
        public string ValueType { get; set; } = String.Empty;
        public string Units { get; set; } = String.Empty;
        public DateTime CreatedDate { get; set; }

        public string LineDraw { get; set; } = String.Empty;

        public string LineType { get; set; } = String.Empty;

        public string LineColor { get; set; } = String.Empty;
    }
}
