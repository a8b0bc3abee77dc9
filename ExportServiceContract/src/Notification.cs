using System;
using System.Runtime.Serialization;

namespace ExportService.Contract
{
    [DataContract]
    public sealed class Notification
    {
        [DataMember]
        public NotificationType Type { get; set; } = NotificationType.Status;

        [DataMember]
        public String Message { get; set; } = String.Empty;

        public Notification()
        { }

        public Notification(NotificationType t, string msg)
        {
            this.Type = t;
            this.Message = msg;
        }

        public static readonly Notification RefreshOnly = new Notification(NotificationType.Refresh, null);
    }
}
