using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Sync
{
    /// <summary>
    /// Builds the serialised search parameters that CollectionRouteHandler sends when requesting
    /// routes for a vehicle.
    /// </summary>
    public static class CollectionRouteHandlerParamHelper
    {
        /// <summary>
        /// Returns a string representing XML object. This can be used as a parameter for CollectionRouteHandler<>.
        /// </summary>
        public static string PrepareVehicleInboundParams(int vehicleId, int? routeId = null)
        {
            CollectionRouteHeaderSearchParams searchParams = new CollectionRouteHeaderSearchParams
            {
                VehicleId = vehicleId,
                RouteId = routeId
            };
            var defaultSerializer = new CompactSerialiser(typeof(CollectionRouteHeaderSearchParams));
            return defaultSerializer.SerialiseToXmlString(searchParams);
        }
    }
}
