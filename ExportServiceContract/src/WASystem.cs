/*
 * Serializable record of one system's Id, Name, Url, Username and Password, where every property
 * is a DataMember.
 */
using System.Runtime.Serialization;

namespace ExportService.Contract
{
    [DataContract]
    public class WASystem
    {
        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Url { get; set; }

        [DataMember]
        public string Username { get; set; }

        [DataMember]
        public string Password { get; set; }
    }
}
