/*
 * Plain property classes that describe the response shapes of two API generations. The WA1 classes
 * use PascalCase names and nested objects. The WA2 classes use lowercase names and wrap lists in
 * an items collection with count, total, page and pagecount fields. The only logic is
 * WA2KeyinfoResponse.count; everything else is set and read through plain properties. The two
 * location shapes differ: WA1 nests child locations as objects, while WA2 refers to parent and
 * children by id strings.
 */
using System;
using System.Collections.Generic;

namespace ObbeTix.Tools.DTO
{
    // WA1/keyinfos

    public sealed class WA1AllKeyinfoResponse : List<WA1KeyinfoResponse>
    {}

    /// <summary>
    /// Advanced is a string here but a bool in WA2Keyinfo, and Precision is a non-nullable int, so
    /// an unset value reads as 0.
    /// </summary>
    public class WA1KeyinfoResponse
    {
        public string Name { get; set; }

        public string Category { get; set; }

        public string DisplayName { get; set; }

        public string DisplayCategory { get; set; }

        public string DisplayGroup { get; set; }

        public string Description { get; set; }

        public string Unit { get; set; }

        /// <summary>
        /// Draw, Type and Color are all plain strings, with no check on their content.
        /// </summary>
        public WA1KviLine Line { get; set; }

        public string ValueType { get; set; }

        public string Advanced { get; set; }

        public int Precision { get; set; }
    }

    public class WA1KviLine
    {
        public string Draw { get; set; }

        public string Type { get; set; }

        public string Color { get; set; }
    }

    // WA2 root-api

    public class WA2InfoResponse
    {
        public string id { get; set; }

        public string name { get; set; }

        public string[] apis { get; set; }

        public string version { get; set; }

        public string mainunit_version { get; set; }
    }

    // WA1/locations

    public sealed class WA1LocationResponse
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Type { get; set; }

        /// <summary>
        /// Children holds whole location objects, so a WA1 location list forms a tree that is
        /// walked by recursion.
        /// </summary>
        public List<WA1LocationResponse> Children { get; set; }
    }

    public sealed class WA1AllLocationsResponse : List<WA1LocationResponse>
    {}

    // WA2 keyinfo

    public class WA2KeyinfoResponse
    {
        public List<WA2Keyinfo> items { get; set; }

        /// <summary>
        /// Computed from items on every read, not stored, so it has no setter and throws
        /// NullReferenceException while items is null.
        /// </summary>
        public int count { get { return items.Count; } }

        public int? total { get; set; }

        public int? page { get; set; }

        public int? pagecount { get; set; }
    }

    public class WA2Keyinfo
    {
        public string id { get; set; }

        public string category { get; set; }

        public string group { get; set; }

        public string name { get; set; }

        public WA2KeyinfoDisplayMember display { get; set; }

        public string keyicon { get; set; }

        public string groupicon { get; set; }

        public string categoryicon { get; set; }

        public string valuetype { get; set; }

        public string keyvaluetype { get; set; }

        /// <summary>
        /// readonly is a C# keyword and cannot name a property, so the property is isreadonly and
        /// the attribute gives "readonly" as the member name to serializers that honour DataMember
        /// attributes.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(Name = "readonly")]
        public bool isreadonly { get; set; }

        /// <summary>
        /// steppoint and defaultvalue are typed object, so readers must test the runtime type
        /// before converting.
        /// </summary>
        public object steppoint { get; set; }

        public bool advanced { get; set; }

        public object defaultvalue { get; set; }

        public bool? required { get; set; }

        public bool? multiline { get; set; }

        public long? order { get; set; }

        public WA2LineGraphDefinition line { get; set; }

        public string parent { get; set; }
    }

    public class WA2LineGraphDefinition
    {
        public string type { get; set; }

        public string style { get; set; }

        public string color { get; set; }
    }

    public class WA2KeyinfoDisplayMember
    {
        public string category { get; set; }

        public string group { get; set; }

        public string name { get; set; }

        public string description { get; set; }
    }

    // WA2 keyvalues

    public class WA2AllKeyvalueResponse
    {
        public List<WA2KeyvalueResponse> items { get; set; }

        /// <summary>
        /// Unlike WA2KeyinfoResponse.count, this count is stored and settable, so it need not equal
        /// items.Count.
        /// </summary>
        public int count { get; set; }

        public int? total { get; set; }

        public int? page { get; set; }

        public int? pagecount { get; set; }

        public string next { get; set; }
    }

    public class WA2KeyvalueResponse
    {
        public string id { get; set; }

        public string origin { get; set; }

        public string relatedto { get; set; }

        public string keyinfo { get; set; }

        public WA2KeyvalueActual actual { get; set; }

        public object min { get; set; }

        public object max { get; set; }

        public DateTimeOffset? timestamp { get; set; }

        public string color { get; set; }

        public string icon { get; set; }

        public string description { get; set; }

        public string history { get; set; }

        public string registrations { get; set; }

        public WA2KeyvalueNodeType nodetype { get; set; }
    }

    public class WA2KeyvalueActual
    {
        public string display { get; set; }

        /// <summary>
        /// value is typed object while display holds text. precision and isreadonly are nullable
        /// and stay null unless set.
        /// </summary>
        public object value { get; set; }

        public string unit { get; set; }

        public string typedescriptor { get; set; }

        public int? precision { get; set; }

        public bool? isreadonly { get; set; }
    }

    public class WA2KeyvalueNodeType
    {
        public string type { get; set; }

        public string parent { get; set; }
    }

    // WA2 locations

    public sealed class WA2ProductionObject
    {
        public string productiontype { get; set; }

        /// <summary>
        /// uint? rules out negative counts and stays null when unset.
        /// </summary>
        public uint? animalcount { get; set; }
    }

    public sealed class WA2LocationResponse
    {
        public string id { get; set; }

        public string name { get; set; }

        public string type { get; set; }

        public string parent { get; set; }

        /// <summary>
        /// children and parent hold id strings, so walking WA2 locations means resolving ids rather
        /// than following nested objects as WA1LocationResponse.Children does.
        /// </summary>
        public string[] children { get; set; }

        public string origin { get; set; }

        public uint? maxanimalscount { get; set; }

        public WA2ProductionObject[] production { get; set; }
    }

    public sealed class WA2AllLocationsResponse
    {
        public List<WA2LocationResponse> items { get; set; }

        public int count { get; set; }

        public int? total { get; set; }

        public int? page { get; set; }

        public int? pagecount { get; set; }
    }
}
