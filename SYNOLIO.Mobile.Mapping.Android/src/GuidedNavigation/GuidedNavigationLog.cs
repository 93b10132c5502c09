using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Broadcast.Notification;
using System;

namespace SYNOLIO.Mobile.Mapping.Android.GuidedNavigation
{
    /// <summary>
    /// Represents a <see cref="WebPortalComponent.ILog"/> that broadcasts informational messages and warnings as notifications.
    /// </summary>
    public class GuidedNavigationLog : WebPortalComponent.ILog
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GuidedNavigationLog"/> class.
        /// </summary>
        public GuidedNavigationLog(IBroadcastController broadcastController)
        {
            BroadcastController = broadcastController;
        }

        public IBroadcastController BroadcastController { get; set; }

        /// <summary>
        /// Logs the specified debug message.
        /// </summary>
        /// <param name="tag">The message tag</param>
        /// <param name="format">The format string.</param>
        /// <param name="arguments">The message format arguments.</param>
        public void Debug(string tag, string format, params string[] arguments)
        {
        }

        /// <summary>
        /// Logs the specified informational message.
        /// </summary>
        /// <param name="tag">The message tag</param>
        /// <param name="format">The format string.</param>
        /// <param name="arguments">The message format arguments.</param>
        public void Info(string tag, string format, params string[] arguments)
        {
            // The message is broadcast as "tag - formatted message". A format string whose
            // placeholders exceed the arguments throws a FormatException.
            BroadcastController.BroadcastMessage(new NotificationMessage(string.Format("{0} - {1}", tag, string.Format(format, arguments))));
        }

        /// <summary>
        /// Logs the specified warning.
        /// </summary>
        /// <param name="tag">The message tag</param>
        /// <param name="exception">The warning exception.</param>
        /// <param name="format">The format string.</param>
        /// <param name="arguments">The message format arguments.</param>
        public void Warning(string tag, Exception exception, string format, params string[] arguments)
        {
            BroadcastController.BroadcastMessage(new NotificationMessage(string.Format("{0} - {1}", tag, string.Format(format, arguments))));
        }
    }
}
