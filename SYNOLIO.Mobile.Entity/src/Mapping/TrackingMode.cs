/*
 * Lists the tracking modes, numbered implicitly from Vehicle at 0 to None at 3, with later names
 * aliasing these four.
 */
namespace SYNOLIO.Mobile.Entity.Mapping
{
    public enum TrackingMode
    {
        /// <summary>
        /// Vehicle is 0 and is the default.
        /// </summary>
        Vehicle,
        Customer,
        VehicleAndCustomer,
        None,
        /// <summary>
        /// For example, FixedGPS equals None (3) and FollowWithHeading equals VehicleAndCustomer
        /// (2).
        /// </summary>
        FixedGPS = None,
        Follow = Vehicle,
        VehicleOnly = Vehicle,
        AlwaysTrack = Vehicle,
        VehicleTransport = Vehicle,
        FollowWithHeading = VehicleAndCustomer,
        VehicleAndSite = VehicleAndCustomer,
        AllMarkers = VehicleAndCustomer
    }
}
