/*
 * Carries a typed message that the service pushes to registered clients through
 * IStatusMessageCallback.Notify.
 */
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

        public Notification(NotificationType type, string message)
        {
            this.Type = type;
            this.Message = message;
        }

        /// <summary>
        /// Is one shared static instance whose Message is null rather than the empty string
        /// default.
        /// </summary>
        public static readonly Notification RefreshOnly = new Notification(NotificationType.Refresh, null);
    }
}
