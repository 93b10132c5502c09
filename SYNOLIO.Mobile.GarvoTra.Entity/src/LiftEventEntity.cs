/*
 * Data shapes for lift events and location tracking: LiftEventEntity adds plan-match and rejection
 * details to the hardware lift event, and LiftEventSummary pairs four counters with the oldest,
 * latest and last-matched records. Location holds optional coordinates, and LocationRecord holds a
 * fixed fix with precision, UTC time and distance.
 */
using System;
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    public class LiftEventEntity : HardwareLiftEventEntity
    {
        public bool IsMatchPlannedQuanityLift { get; set; }
        public int? RejectedReasonId { get; set; }
        public string RejectedReasonDescription { get; set; }
    }

    public class LiftEventSummary
    {
        public int Active { get; set; }
        public int Accepted { get; set; }
        public int Matched { get; set; }
        public int UnMatched { get; set; }
        public LiftEventEntity OldestLiftEvent { get; set; }
        public LiftEventEntity LastLiftEvent { get; set; }
        public RouteVisitEntity LastMatchedRouteVisit { get; set; }
        public JobEntity LastMatchedJob { get; set; }
    }

    [Serializable()]
    public class Location
    {
        /// <summary>
        /// Both values are nullable, so a Location can show missing coordinates, which
        /// LocationRecord cannot.
        /// </summary>
        public double? Latitude { get; set; }
        public double? Longitude { get; set; }
    }

    public class LocationRecord
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double Precision { get; set; }
        public DateTime TimeStampUTC { get; set; }
        public decimal DistanceInMetres { get; set; }
    }
}
