/*
 * Publishes location and speed through the two delegate events declared below.
 * StartLocationManager ties it to a controller and the application manager, with speed calculation
 * switchable, and Kill is the matching stop call.
 */
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Client.Request;
using SYNOLIO.Mobile.Client.Request.Location;
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.Client
{
    public delegate void LocationEventHandler(Request.Location.Location location);

    /// <summary>
    /// Speed is nullable, so handlers must accept null.
    /// </summary>
    public delegate void SpeedEventHandler(double? speed);

    public interface ILocationManager
    {
        event LocationEventHandler LocationUpdated;

        event SpeedEventHandler SpeedUpdated;

        void Kill();

        void StartLocationManager(IController controller, IApplicationManager applicationManager, bool isSpeedCalculationEnabled);

        /// <summary>
        /// HasValidLocation is a bool check separate from GetCurrentLocation, so callers can test
        /// it before reading a location.
        /// </summary>
        bool HasValidLocation();

        DeviceLocation GetCurrentLocation();
    }
}
