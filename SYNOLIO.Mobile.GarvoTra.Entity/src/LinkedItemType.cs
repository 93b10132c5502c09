namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    /// <summary>
    /// The kinds of items that can be linked.
    /// </summary>
    public enum LinkedItemType : int
    {
        /// <summary>
        /// The item is unspecified.
        /// </summary>
        Unspecified = 0,

        /// <summary>
        /// The item is collection job (<code>ScheduleItemEntity</code>)
        /// </summary>
        CollectionJob = 1,

        /// <summary>
        /// The item is a route job (<code>RouteJobEntity</code>)
        /// </summary>
        RouteJob = 2,

        /// <summary>
        /// The item is Container work: delivery, collection, combination
        /// </summary>
        ContainerWork = 3,
        ContainerWorkItem = ContainerWork,
        Route = RouteJob, Work = ContainerWork
    }
}
