using System;

namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    /// <summary>
    /// Containing information about either a Route Job or Container Work Item
    /// </summary>
    public class WorkItemHistoryRecordEntity
    {
        /// <summary>
        /// Related Work Item ID
        /// </summary>
        public int WorkItemId { get; set; }
        /// <summary>
        /// Work Item Number for display
        /// </summary>
        public string WorkItemNumber { get; set; }
        /// <summary>
        /// Number of Work Items actioned within the history
        /// Will always be 1 for route jobs
        /// </summary>
        public int ActionedItems { get; set; }
        /// <summary>
        /// Customer Name
        /// </summary>
        public string CustomerName { get; set; }
        /// <summary>
        /// Customer Site Name
        /// </summary>
        public string CustomerSiteName { get; set; }
        /// <summary>
        /// Address of the item
        /// </summary>
        public string Address { get; set; }
        /// <summary>
        /// Timestamp for when the record is up to
        /// </summary>
        public DateTime? Timestamp { get; set; }
        /// <summary>
        /// Missed Reason for the Route Job or Missed Work Item
        /// </summary>
        public int? MissedReasonId { get; set; }
        /// <summary>
        /// Describes the number of linked photographs
        /// </summary>
        public int LinkedPhotos { get; set; }
        /// <summary>
        /// Route Job Details
        /// </summary>
        public RouteJobEntity RouteJob { get; set; }
        /// <summary>
        /// Route Visit details
        /// </summary>
        public RouteVisitEntity RouteVisit { get; set; }

        /// <summary>
        /// Disposal Trip details
        /// </summary>
        public DisposalTripEntity DisposalTripEntity { get; set; }
    }
}
