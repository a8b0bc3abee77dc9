/*
 * Property-only location record holding its own id and its parent's id each in two forms, one for
 * queries, plus child ids and a farm value.
 */
using System;

namespace ObbeTix.Tools.WAObjects
{
    public sealed class WAOLocation
    {
        public string Id { get; set; }

        public string IdForWAQuery { get; set; }

        public string Name { get; set; }

        public string Type { get; set; }

        public string Parent { get; set; }

        public string ParentIdForWAQuery { get; set; }

        public string[] Children { get; set; }

        public string Farm { get; set; }
    }
}
