namespace SYNOLIO.Mobile.Entity
{
    /// <summary>
    /// Geofence description captured at the time of an event; the Id is a string while GUID,
    /// OwnerGUID and ParentGUID are optional.
    /// </summary>
    public class GeofenceEventMetadata
    {
        public string Id { get; set; }

        public Guid? GUID { get; set; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public double Radius { get; set; }

        public string Name { get; set; }

        public SiteKind SiteKind { get; set; }

        public GeofenceEventType GeofenceEventType { get; set; }

        public EntityOwnerType OwnerType { get; set; }

        public int? OwnerId { get; set; }

        public Guid? OwnerGUID { get; set; }

        public int? ParentId { get; set; }

        public Guid? ParentGUID { get; set; }

        /// <summary>
        /// The route ID of the route that the geofence event is related to.
        /// </summary>
        public int RouteId { get; set; }

        /// <summary>
        /// The GUID of the route that the geofence event is related to.
        /// </summary>
        public Guid? RouteGUID { get; set; }

        /// <summary>
        /// The ID of the job that the geofence event is related to.
        /// </summary>
        public int? JobId { get; set; }

        /// <summary>
        /// The GUID of the job that the geofence event is related to.
        /// </summary>
        public Guid? JobGUID { get; set; }

        /// <summary>
        /// Free text with no structure enforced here.
        /// </summary>
        public string AdditionalInformation { get; set; }

        /// <summary>
        /// Null until the matching enter or dwell event has occurred.
        /// </summary>
        public DateTime? EnterTimestamp { get; set; }

        public DateTime? DwellTimestamp { get; set; }
    }
}
