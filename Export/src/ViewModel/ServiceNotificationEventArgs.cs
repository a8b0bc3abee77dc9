/*
 * Event data holding one text message, assigned only by the constructor.
 */
using System;

namespace Export.ViewModel
{
    public class ServiceNotificationEventArgs : EventArgs
    {
        public ServiceNotificationEventArgs(string msg)
        {
            Message = msg;
        }
        /// <summary>
        /// The private setter stops handlers from replacing the message.
        /// </summary>
        public string Message { get;private set; }
    }
}
