namespace SYNOLIO.Mobile.Entity
{
    public enum EntityOwnerType
    {
        /// <summary>
        /// The numbers start at 1, so 0 is not a valid owner type.
        /// </summary>
        Route = 1,
        Schedule = 2,
        RouteGroup = 3,
        RouteVisit = 4,
        VehicleCheck = 5,
        Vehicle = 6,
        RouteJob = 7,
        ScheduleGroup = 8
    };
}
