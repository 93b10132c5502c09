/*
 * Builds the inbound request parameter string for route items. It puts a vehicle Id and an
 * optional route Id into RouteItemSearchParams and serialises that to an XML string with
 * CompactSerialiser.
 */
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client.Sync.Handler.Wcf;
using SYNOLIO.Mobile.Client.Sync.Offline;
using SYNOLIO.Security;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Broadcast;

namespace SYNOLIO.Mobile.GarvoTra.Client.Sync
{
    public static class RouteItemEntityHandlerParamHelper
    {
        public static string PrepareInboundParams(int vehicleId, int? routeId)
        {
            var searchParams = new RouteItemSearchParams
            {
                VehicleId = vehicleId,
                RouteId = routeId
            };

            var serialiser = new CompactSerialiser(typeof(RouteItemSearchParams));
            return serialiser.SerialiseToXmlString(searchParams);
        }
    }
}
