/*
 * Presents a route group as a work item. WorkItemId comes from RouteGroupId, the type is fixed to
 * RouteGroup, and both WorkItemName and CustomerInfo return Name. It holds counts of pending,
 * completed and rejected items and callouts, signature data, and flags for whether another device
 * completed or rejected the group.
 */
namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    using System;

    public class RouteGroupEntity : IWorkItemEntity
    {
        public int RouteGroupId { get; set; }
        public Guid MarkerGuid { get; set; }
        public string Name { get; set; }
        public bool IsStarted { get; set; }
        public string Description { get; set; }
        public int Position { get; set; }
        /// <summary>
        /// Starts at Double.MaxValue rather than null, so until a distance is assigned it compares
        /// as larger than any real distance.
        /// </summary>
        public double? ProximityMeters { get; set; } = Double.MaxValue;
        public int PendingItems { get; set; }
        public int CompletedItems { get; set; }
        public int RejectedItems { get; set; }
        public int PendingCalloutItems { get; set; }
        public int AcceptedCalloutItems { get; set; }
        public int RejectedCalloutItems { get; set; }
        public int? RejectReasonId { get; set; }
        public bool CanDrillDown { get; set; }
        public bool IsSignatureRequired { get; set; }
        public byte[] Signature { get; set; }
        public bool WasCompletedByAnotherDevice { get; set; }
        public bool WasRejectedByAnotherDevice { get; set; }

        /// <summary>
        /// A null array and a zero-length array both count as not captured.
        /// </summary>
        public bool IsSignatureCaptured
        {
            get
            {
                return Signature != null && Signature.Length > 0;
            }
        }

        public int WorkItemId
        {
            get { return RouteGroupId; }
        }

        public WorkItemType WorkItemType
        {
            get { return WorkItemType.RouteGroup; }
        }

        public string WorkItemName
        {
            get { return Name; }
        }
        public string CustomerInfo
        {
            get { return Name; }
        }
        public bool IsComplete { get; set; }
        public RouteGroupType RouteGroupType { get; set; }

        public Guid GUID { get; set; }
    }
}
