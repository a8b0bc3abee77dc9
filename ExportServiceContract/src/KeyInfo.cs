/*
 * Names one key value with its category, carried as a WCF data contract.
 */
using System.Runtime.Serialization;

namespace ExportService.Contract
{
    [DataContract]
    public class KeyInfo
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Category { get; set; }
    }
}
