/*
 * Builds the parameters for pulling collection schedules and returns them as an XML string
 * produced by the compact serialiser.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Client.Settings;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Client.Sync.Handler.Wcf;
using SYNOLIO.Mobile.Client.Sync.Offline;
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Sync
{
    public static class CollectionScheduleEntityHandlerParamHelper
    {
        /// <summary>
        /// vehicleId may be null and is copied as is into the request, and nothing here checks it
        /// against the by-vehicle flag.
        /// </summary>
        public static string PrepareInboundParams(int? vehicleId, bool collectionScheduleByVehicle)
        {
            CollectionScheduleByVehicleParams request = new CollectionScheduleByVehicleParams()
            {
                VehicleId = vehicleId,
                IsByVehicleEnabled = collectionScheduleByVehicle
            };

            // The serialiser is built for CollectionScheduleByVehicleParams, the same type as the
            // request it serialises.
            CompactSerialiser serialiser = new CompactSerialiser(typeof(CollectionScheduleByVehicleParams));
            string requestXml = serialiser.SerialiseToXmlString(request);

            return requestXml;
        }
    }
}
