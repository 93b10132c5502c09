using System;

namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    /// <summary>
    /// Represents a work item, which can come from one of many sources - usually a route visit, which can come from either a route or a schedule, or a route group.
    /// </summary>
    public interface IWorkItemEntity
    {
        /// <summary>
        /// Gets the id of the work item.
        /// </summary>
        int WorkItemId { get; }

        /// <summary>
        /// Gets or sets the marker guid - used for keeping track of markers between this entity and the UI item that creates it.
        /// </summary>
        Guid MarkerGuid { get; set; }

        /// <summary>
        /// Gets or sets the position of the work item on the driver's routing map (in relation to other items of similar type).
        /// </summary>
        int Position { get; set; }

        /// <summary>
        /// Gets or sets the proximity in meters (if available).
        /// </summary>
        /// <value>The proximity meters.</value>
        double? ProximityMeters { get; set; }

        /// <summary>
        /// Gets the name of the work item - used for display purposes, and generated from (in no particular order) the WorkItemId and WorkItemType (e.g., #1234 Collection Job).
        /// </summary>
        string WorkItemName { get; }

        /// <summary>
        /// Gets the type of work item this instance represents.
        /// </summary>
        WorkItemType WorkItemType { get; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is complete.
        /// </summary>
        bool IsComplete { get; set; }

        /// <summary>
        /// Gets or sets the reject reason id.
        /// </summary>
        int? RejectReasonId { get; set; }

        /// <summary>
        /// These flags record an outcome reported by another device, so it should not be completed
        /// or rejected here as well.
        /// </summary>
        bool WasCompletedByAnotherDevice { get; set; }

        bool WasRejectedByAnotherDevice { get; set; }

        /// <summary>
        /// Read-only summary of the customer, used for display.
        /// </summary>
        string CustomerInfo { get; }
    }
}
