/*
 * Gives each owner kind a fixed number from 1 to 20, and maps the upper-case and other alternate
 * names onto those same numbers.
 */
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
        ScheduleGroup = 8,
        CollectionRoute = 9,
        LiftRoute = 10,
        VehicleRoute = 11,
        RouteCollection = 12,
        RouteMaintenance = 13,
        WashRoute = 14,
        Tank = 15,
        Resource = 16,
        EntityGroup = 17,
        Asset = 18,
        StartedStartTrip = 19,
        Job = 20,
        /// <summary>
        /// Aliases add no new values: ROUTE is 1, and VEHICLE and CurrentVehicle are both 6.
        /// </summary>
        ROUTE = Route,
        VEHICLE = Vehicle,
        RouteJobEntity = RouteJob,
        CurrentVehicle = Vehicle
    };
}
