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
        Route = 1
    }
}
