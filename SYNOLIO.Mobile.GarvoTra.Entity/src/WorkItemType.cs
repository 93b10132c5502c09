namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    /// <summary>
    /// Indicates the type of a work item.
    /// </summary>
    public enum WorkItemType : int
    {
        /// <summary>
        /// The route item is unspecified.
        /// </summary>
        Unspecified = 0,

        /// <summary>
        /// The work item is a route visit.
        /// </summary>
        RouteVisit = 1,

        /// <summary>
        /// The work item is a route group.
        /// </summary>
        RouteGroup = 2,

        /// <summary>
        /// The work item is a route job.
        /// </summary>
        RouteJob = 3,
        Route = 4,
        Trip = 5,
        Haul = 6,
        Suggestion = 7,
        Container = 8,
        Visit = RouteVisit,
        Job = RouteJob,
        CollectionRouteVisit = RouteVisit,
        CollectionVisit = RouteVisit,
        CollectionJob = RouteJob,
        Toilet = 9,
        TripBegin = 10,
        TripEnd = 11,
        Undefined = Unspecified,
        Collection = RouteVisit,
        Group = RouteGroup,
        Task = 12
    }
}
