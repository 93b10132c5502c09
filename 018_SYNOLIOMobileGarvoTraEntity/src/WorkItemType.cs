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
    }
}
