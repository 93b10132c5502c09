using SYNOLIO.GPSMatching;
using SYNOLIO.Mobile.Entity;
using System;
using System.Collections.Generic;

namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    /// <summary>
    /// Planned and actual work on a single container within a job.
    /// </summary>
    [Serializable]
    public class ContainerWorkEntity
    {
        /// <summary>
        /// Used by back office to replace the Container Type Description with a forecasted value.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// The container id associated with this work 
        /// </summary>
        public int ContainerWorkId { get; set; }

        /// <summary>
        /// The tag of the container associated with this work 
        /// </summary>
        public string Tag { get; set; }

        /// <summary>
        /// Indicates if the tag is formatted for back office or legacy.
        /// True if formatted for back office format; otherwise legacy format "Current (New)".
        /// Do not send to back office layer and should only be used by the mobile product UI and to properly handle mapping the correct tag value with backoffice during sync.
        /// </summary>
        public bool IsTagFormattedForBackoffice { get; set; }

        /// <summary>
        /// The serial number of the container associated with this work 
        /// </summary>
        public string SerialNumber { get; set; }

        /// <summary>
        /// Notes for this container work 
        /// </summary>
        public string Notes { get; set; }

        /// <summary>
        /// If this is populated there is a data mismatch with expected tag and actual tag for the container
        /// the discrepancy needs to be validated and accepted by the driver before proceeding
        /// </summary>
        public string ExpectedTag { get; set; }

        /// <summary>
        /// If this is populated there is a data mismatch with expected serial number and actual serial number for the container
        /// the discrepancy needs to be validated and accepted by the driver before proceeding
        /// </summary>
        public string ExpectedSerialNumber { get; set; }

        /// <summary>
        /// The id of the container type of this container associated with this work 
        /// </summary>
        public int ContainerTypeId { get; set; }

        /// <summary>
        /// Whether this container is still under warranty using data from GetWarranties
        /// </summary>
        public bool? IsInWarranty { get; set; }

        /// <summary>
        /// Unspecified is 0, the value the work type takes when none is set.
        /// </summary>
        public enum ContainerWorkType
        {
            Unspecified = 0,
            Collection,
            Delivery,
            Removal,
            Repair,
            Exchange = 5,
            Inbound = 6,
            Return = 7,
            Tip = 8,
            Collect = Collection,
            Deliver = Delivery,
            DeliveryContainerWork = Delivery,
            RemovalContainerWork = Removal,
            RemovedContainer = Removal,
            RepairedContainer = Repair,
            Service = 9,
            Swap = 10,
            Empty = 11,
            Drop = Delivery,
            Dropped = Delivery,
            Removed = Removal,
            REPAIR = Repair,
            Dump = Tip,
            OnBoardContainer = Collection,
            IncomingContainer = Delivery,
            OutgoingContainer = Removal,
            Primary = 12,
            BlockoutContainer = 13,
            Disposal = Tip,
            Bulk = 14,
            Destination = 15,
            Source = 16
        }

        /// <summary>
        /// The type of job carried out by the driver on the container
        /// </summary>
        public ContainerWorkType WorkType { get; set; }

        /// <summary>
        /// The planned location of the container
        /// </summary>
        public Location PlannedLocation { get; set; }

        /// <summary>
        /// The actual location of the container
        /// </summary>
        public Location ActualLocation { get; set; }

        /// <summary>
        /// Whether the container has been completed
        /// </summary>
        public bool IsComplete { get; set; }

        /// <summary>
        /// The time stamp at which the container was completed
        /// </summary>
        public DateTime? CompletedTimestamp { get; set; }

        /// <summary>
        /// The id of the site activity rejection if the container was rejected
        /// </summary>
        public int? RejectReasonId { get; set; }

        /// <summary>
        /// The reject notes if the container was rejected
        /// </summary>
        public string RejectNotes { get; set; }

        /// <summary>
        /// The id of the selected action if an action was performed on the container
        /// </summary>
        public int? ActionId { get; set; }

        /// <summary>
        /// The description of the selected action if an action was performed on the container e.g. Dropped off Empty
        /// </summary>
        public string ActionDescription { get; set; }

        /// <summary>
        /// The position of the container in the work item.
        /// This is a driver convenience field with no backoffice persistance
        /// </summary>
        public int Position { get; set; }

        /// <summary>
        /// The site area the container is located at within a site
        /// </summary>
        public string SiteArea { get; set; }

        /// <summary>
        /// Indicates whether or not the container disposal is required
        /// </summary>
        public RequirementLevelEnum DisposalRequirement { get; set; }

        /// <summary>
        /// Indicates whether or not the container tag and serial validation on a back office level should be skipped.
        /// </summary>
        public bool IsTagAndSerialValidationDisabled { get; set; }

        /// <summary>
        /// The back office reference number
        /// </summary>
        public string ReferenceNumber { get; set; }

        /// <summary>
        /// Planned Material for the Container.
        /// </summary>
        public int? MaterialId { get; set; }

        /// <summary>
        /// Description of the Planned Material for the Container.
        /// </summary>
        public string MaterialDescription { get; set; }

        /// <summary>
        /// Name of the pool this job belongs to.
        /// Null if it isn't assigned to a pool.
        /// </summary>
        public string GroupName { get; set; }

        /// <summary>
        /// Indicates if this is an exchange.
        /// </summary>
        public bool IsExchange { get; set; }

        /// <summary>
        /// Optional, List of disposals for this Container.
        /// Materials that were or will be disposed of as part of the Container Work step.
        /// </summary>
        public List<Disposal> Disposals { get; set; }

        /// <summary>
        /// This is the scheduled delivery date.
        /// Can be used for sorting in the UI.
        /// </summary>
        public DateTime? DeliveryDate { get; set; }

        /// <summary>
        /// False when there is no planned location or its coordinates fail validation. Check this
        /// before distance or map use.
        /// </summary>
        public bool HasValidCoordinates => PlannedLocation != null && CoordinateHelper.ValidateCoordinate(PlannedLocation.Latitude, PlannedLocation.Longitude);
    }
}
