namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    /// <summary>
    /// Indicates the type of route specification.
    /// </summary>
    public enum RouteSpecification : int
    {
        /// <summary>
        /// Indicates that the specification refers to a schedule.
        /// </summary>
        Schedule = 0,
        /// <summary>
        /// Indicates that the specification refers to a regular / custom route.
        /// </summary>
        Route = 1,
        ClosedLoop = 2,
        Lift = 3,
        Metrix = 4,
        Multiple = 5,
        NonRoundTrip = 6,
        PickupDelivery = 7,
        RefuseCollection = 8,
        RouteAndResourceRoute = 9,
        Single = 10,
        Tank = 11,
        Wash = 12,
        AllInOneFlow = 13,
        Datapoints = 14,
        Collection = RefuseCollection
    }
}
