/*
 * Carries database server connection details as a WCF data contract, read through
 * GetServerSettings and written through SaveServerSettings.
 */
using System.Runtime.Serialization;

namespace ExportService.Contract
{
    [DataContract]
    public class DBSetting
    {
        [DataMember]
        public string Hostname { get; set; }
        [DataMember]
        public string Port { get; set; }
        [DataMember]
        public string Username { get; set; }
        [DataMember]
        public string Password { get; set; }
        [DataMember]
        public DBServerType DatabaseType { get; set; }
    }
}
