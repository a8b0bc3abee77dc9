/*
 * Property-only keyinfo record that holds the WA1 and WA2 keyinfo fields in one flat shape.
 * LineDraw, LineType and LineColor hold the nested line settings as separate strings, and Advanced
 * is a bool.
 */
using System;

namespace ObbeTix.Tools.WAObjects
{
    public sealed class WAOKeyinfo
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Category { get; set; }

        public string DisplayName { get; set; }

        public string DisplayCategory { get; set; }

        public string DisplayGroup { get; set; }

        public string Description { get; set; }

        public string Type { get; set; }

        public string ValueType { get; set; }

        public string Units { get; set; }

        public int Precision { get; set; }

        public bool Advanced { get; set; }

        public string LineDraw { get; set; }

        public string LineType { get; set; }

        public string LineColor { get; set; }
    }
}
