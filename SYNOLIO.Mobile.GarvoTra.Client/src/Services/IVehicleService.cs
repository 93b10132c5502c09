/*
 * Sets, saves and loads the vehicle for a session in three forms: the logged-in vehicle, a
 * fixed-mount vehicle handled together with the mobile configuration, and an auto-logged-in
 * vehicle stored under a file name. Each call receives as parameters the broadcaster, application
 * manager, configuration helper or auto logon service it works with.
 */
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast;
using SYNOLIO.Mobile.Client.Configuration;
using System.Threading.Tasks;

namespace SYNOLIO.Mobile.GarvoTra.Client.Services
{
    public interface IVehicleService
    {
        Task SetLoggedInVehicle(IAsyncBroadcaster asyncBroadcaster, IApplicationManager applicationManager, VehicleEntity vehicle);
        void SetFixedMountVehicle(IMobileConfiguration mobileConfiguration, IApplicationManager applicationManager, IConfigurationHelper configurationHelper, VehicleEntity vehicle);

        Task<VehicleEntity> LoadFixedMountVehicle(IAsyncBroadcaster asyncBroadcaster, IApplicationManager applicationManager, IMobileConfiguration mobileConfiguration);

        /// <summary>
        /// IsNewVehicle defaults to false when the caller omits it.
        /// </summary>
        Task SaveAutoLoggedInVehicle(IAsyncBroadcaster asyncBroadcaster, IAutoLogonService autoLogonService, VehicleEntity vehicle, string fileName, bool IsNewVehicle = false);

        Task<VehicleEntity> LoadAutoLoggedInVehicle(IAsyncBroadcaster asyncBroadcaster, IApplicationManager applicationManager, IMobileConfiguration mobileConfiguration, IAutoLogonService autoLogonService, string fileName);
    }
}
