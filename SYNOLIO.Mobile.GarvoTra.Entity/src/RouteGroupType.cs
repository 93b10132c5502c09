namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    /// <summary>
    /// Indicates the parent source of a <code>RouteGroupEntity</code>.
    /// </summary>
    public enum RouteGroupType : int
    {
        /// <summary>
        /// The group is for a route.
        /// </summary>
        Route = 0,
        /// <summary>
        /// The group is for a schedule.
        /// </summary>
        Schedule = 1,
        Cycle = 2,
        Distance = 3,
        Load = 4,
        RunGroup = 5,
        Standard = 6,
        Timebased = 7,
        Trip = 8,
        RouteGroup = Route,
        Yard = 9,
        Callout = 10,
        Smart = Trip,
        RouteSignOff = 11
    }
}
