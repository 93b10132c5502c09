/*
 * Stores and recovers the vehicle tied to a session in three ways: a per-user vehicle id saved by
 * broadcast message, a fixed-mount vehicle kept in grouped configuration, and an auto-logon file
 * whose summary the auto-logon service parses. Lookups fetch all vehicle entities by broadcast and
 * pick a match. They return null when nothing is stored, the list is empty or no entity matches.
 */
using SYNOLIO.Mobile.GarvoTra.Client.RouteJob;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.GarvoTra.Entity.LocalPersistence;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Client.Broadcast.IO;
using SYNOLIO.Mobile.Client.Configuration;
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Services
{
    public class VehicleService : IVehicleService
    {
        /// <summary>
        /// Saves under a key made of the logged-in username plus _VehicleId, so each user keeps a
        /// separate entry. The save is awaited before the application manager is updated.
        /// </summary>
        public async Task SetLoggedInVehicle(IAsyncBroadcaster asyncBroadcaster, IApplicationManager applicationManager, VehicleEntity vehicle)
        {
            // vehicle Id is needed to Auto log on. That's why is saved first to disk.
            await asyncBroadcaster.BroadcastAsync(new SaveDataMessage($"{applicationManager.LoggedInUsername}_VehicleId", $"{vehicle.VehicleId}"));
            applicationManager.SetLoggedInVehicle(vehicle);
        }

        public void SetFixedMountVehicle(IMobileConfiguration mobileConfiguration, IApplicationManager applicationManager,
            IConfigurationHelper configurationHelper, VehicleEntity vehicle)
        {
            // The stored field follows the configured identifier: the registration number when it
            // is RegistrationNo, otherwise the vehicle code. A null vehicle stores a null value.
            var fixedMountVehicle = new GroupedConfigurationSetting
            {
                Key = nameof(mobileConfiguration.FixedMountVehicle),
                Value = applicationManager.VehicleIdentifier.Equals(VehicleIdentifier.RegistrationNo)
                    ? vehicle?.RegistrationNo : vehicle?.VehicleCode
            };

            configurationHelper.Load();
            configurationHelper.Update(fixedMountVehicle);
        }

        public async Task<VehicleEntity> LoadFixedMountVehicle(IAsyncBroadcaster asyncBroadcaster, IApplicationManager applicationManager,
            IMobileConfiguration mobileConfiguration)
        {
            var vehicles = await asyncBroadcaster.BroadcastAsync(new GetAllEntitiesMessage<VehicleEntity>());

            if (vehicles != null && vehicles.Any())
            {
                // Matching uses the same identifier choice as SetFixedMountVehicle, with an exact,
                // case-sensitive string comparison. Vehicles lacking that field never match.
                return applicationManager.VehicleIdentifier.Equals(VehicleIdentifier.RegistrationNo)
                    ? vehicles.FirstOrDefault(v => v.RegistrationNo?.Equals(mobileConfiguration.FixedMountVehicle) == true)
                    : vehicles.FirstOrDefault(v => v.VehicleCode?.Equals(mobileConfiguration.FixedMountVehicle) == true);
            }

            return null;
        }

        /// <summary>
        /// Saves the vehicleId in case not saved yet.
        /// </summary>
        public async Task SaveAutoLoggedInVehicle(IAsyncBroadcaster asyncBroadcaster, IAutoLogonService autoLogonService, VehicleEntity vehicle, string fileName, bool IsNewVehicle = false)
        {
            var localContent = await asyncBroadcaster.BroadcastAsync(new LoadDataMessage(fileName));
            var logonSummary = autoLogonService.GetAutoLogon(localContent);

            // A missing summary skips the save. An existing summary is rewritten only when it has
            // no vehicle id or when IsNewVehicle forces a replacement.
            if (logonSummary != null && (logonSummary.VehicleId == default || IsNewVehicle))
            {
                var autoLogonContent = autoLogonService.CreateAutoLogon(logonSummary, vehicle);
                await asyncBroadcaster.BroadcastAsync(new SaveDataMessage(fileName, autoLogonContent));
            }
        }

        public async Task<VehicleEntity> LoadAutoLoggedInVehicle(IAsyncBroadcaster asyncBroadcaster, IApplicationManager applicationManager,
            IMobileConfiguration mobileConfiguration, IAutoLogonService autoLogonService, string fileName)
        {
            var localContent = await asyncBroadcaster.BroadcastAsync(new LoadDataMessage(fileName));
            var logonSummary = autoLogonService.GetAutoLogon(localContent);

            if (logonSummary != null && logonSummary.VehicleId != default)
            {
                // Auto-logon expires after the configured number of hours. For example, with 8
                // hours the limit is 28800 seconds, so a summary created 9 hours (32400 seconds)
                // ago fails the check and null is returned.
                var secondsSinceLogon = (DateTime.UtcNow - logonSummary.CreationTimestamp).TotalSeconds;

                if (secondsSinceLogon < mobileConfiguration.AutoLogonExpiryPeriodInHours * 3600)
                {
                    var vehicles = await asyncBroadcaster.BroadcastAsync(new GetAllEntitiesMessage<VehicleEntity>());

                    if (vehicles != null && vehicles.Any())
                    {
                        // Matches by vehicle id and returns null when the stored id belongs to no
                        // current vehicle.
                        return vehicles.FirstOrDefault(v => v.VehicleId == logonSummary?.VehicleId);
                    }
                }
            }

            return null;
        }
    }
}
