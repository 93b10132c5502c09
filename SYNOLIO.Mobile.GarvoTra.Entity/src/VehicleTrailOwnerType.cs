namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    /// <summary>
    /// Identifies the type of vehicle trail.
    /// </summary>
    public enum VehicleTrailOwnerType
    {
        /// <summary>
        /// Unspecified.
        /// </summary>
        Unspecified = 0,
        /// <summary>
        /// Route.
        /// </summary>
        Route = 1,
        /// <summary>
        /// Schedule.
        /// </summary>
        Schedule = 2,
        Resource = 3,
        Undefined = Unspecified
    }
}
