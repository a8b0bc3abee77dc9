/*
 * Holds a keyvalue's history as timestamp and value lists, with its identity, unit, precision and
 * Version, which defaults to 2.
 */
using System;
using System.Collections.Generic;

namespace ObbeTix.Tools.WAObjects
{
    public sealed class WAOKeyvalueHistory
    {
        public string Id { get; set; }

        public string Origin { get; set; }

        public string Relatedto { get; set; }

        public string RelatedtoIdForWAQuery { get; set; }

        public string Location => Relatedto;

        public string Keyinfo { get; set; }

        public string Name { get; set; }

        public string Category { get; set; }

        public string Unit { get; set; }

        public int Precision { get; set; }

        /// <summary>
        /// Timestamps and Values start as empty lists, but Colors starts null and must be checked
        /// before use.
        /// </summary>
        public List<DateTimeOffset> Timestamps { get; set; } = new List<DateTimeOffset>();

        public List<double> Values { get; set; } = new List<double>();

        public List<string> Colors { get; set; }

        public int Version { get; set; } = 2;
    }
}
