using System;

namespace SYNOLIO.Mobile.Entity
{
    /// <summary>
    /// Additional information used by mobile events.
    /// </summary>
    public class EventAdditionalInfo
    {
        /// <summary>
        /// Gets or sets the schedule group GUID.
        /// </summary>
        public Guid? ScheduleGroupGUID { get; set; }

        /// <summary>
        /// Gets or sets the site kind.
        /// </summary>
        public string SiteKind { get; set; }

        /// <summary>
        /// Gets or sets the site GUID.
        /// </summary>
        public Guid? SiteGUID { get; set; }

        /// <summary>
        /// Gets or sets the event source.
        /// </summary>
        public string EventSource { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to ignore this line.
        /// </summary>
        public bool? IgnoreLine { get; set; }

        /// <summary>
        /// Gets or sets the stop list name.
        /// </summary>
        public string StopListName { get; set; }

        /// <summary>
        /// Gets or sets the stop list send status.
        /// </summary>
        public string StopListSendStatus { get; set; }

        /// <summary>
        /// Gets or sets the stop list update status.
        /// </summary>
        public string StopListUpdateStatus { get; set; }

        /// <summary>
        /// Gets or sets the route ID.
        /// </summary>
        public int RouteId { get; set; }
    }
}
