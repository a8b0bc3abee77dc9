/*
 * Data record for one key: its name and category, display texts for the tree, description, unit
 * and value type, plus the Advanced and NotAvailable flags.
 */
using System;

namespace Export.Model
{
    public sealed class KeyInfo
    {
        public KeyInfo()
        {

        }

        /// <summary>
        /// NotAvailable is not a parameter and stays false unless set afterwards.
        /// </summary>
        public KeyInfo(bool advanced, string name, string category, string dname, string dcategory, string dgroup, string desc, string unit, string valt)
        {
            Advanced = advanced;
            Name = name;
            Category = category;
            DisplayName = dname;
            DisplayCategory = dcategory;
            DisplayGroup = dgroup;
            Description = desc;
            Unit = unit;
            ValueType = valt;
        }

        public bool Advanced { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Category joined with DisplayCategory, DisplayGroup or DisplayName forms the lookup keys
        /// that KeyValueTreeNodesHelper uses to merge entries into shared nodes.
        /// </summary>
        public string Category { get; set; }
        public string DisplayName { get; set; }
        public string DisplayCategory { get; set; }
        public string DisplayGroup { get; set; }
        public string Description { get; set; }
        public string Unit { get; set; }
        public string ValueType { get; set; }
        public bool NotAvailable { get; set; }
    }
}
