/*
 * Serializable location record that counts as equal only when Id, Name and Type all match, but
 * hashes only Id. Equal objects therefore always share a hash code, and a null Id hashes like an
 * empty string.
 */
using System.Runtime.Serialization;

namespace ExportService.Contract
{
    [DataContract]
    public class WALocation
    {
        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public LocationType Type { get; set; }

        public override bool Equals(object obj) =>
            obj is WALocation other && Id == other.Id && Name == other.Name && Type == other.Type;

        public override int GetHashCode() => (Id ?? string.Empty).GetHashCode();
    }
}
