/*
 * Property-only application record with id, name, type and origin, and its locations held both as
 * given and in a separate query form.
 */
using System;

namespace ObbeTix.Tools.WAObjects
{
    public sealed class WAOApplication
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Type { get; set; }

        public string[] Locations { get; set; }

        public string[] LocationsForWAQuery { get; set; }

        public string Origin { get; set; }
    }
}
