/*
 * Keeps the current mobile settings in memory, taken from a JSON file in persistent app storage
 * and, when the device is online, from the server. Refresh reads the local file first and then
 * lets server settings replace it while keeping the locally held HERE maps flag. It writes the
 * merged result back to disk. SaveSettings persists whatever is in memory, and IsFeatureEnabled
 * reads it. Failures in either I/O method are broadcast as notification messages, not thrown.
 */
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Persistance;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Mobile.Entity.Mapping;
using Microsoft.Maui.Storage;
using System.Text.Json;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Entity.Util;
using System.IO;

namespace SYNOLIO.Mobile.GarvoTra.Client.Services
{
    public class SettingsService : ISettingsService
    {
        private readonly IAppStorageAccess appStorageAccess;
        private readonly IConnectivityService connectivityService;
        private readonly IBroadcastController broadcastController;
        private const string settingsFilename = "mobilesettings.json";
        private const string appSettingsFilename = "appSettings.json";

        public MobileSettings MobileSettings { get; private set; }

        public SettingsService(IAppStorageAccess appStorageAccess, IConnectivityService connectivityService, IBroadcastController broadcastController)
        {
            this.appStorageAccess = appStorageAccess;
            this.connectivityService = connectivityService;
            this.broadcastController = broadcastController;
            // Starting value before any Refresh, selecting HERE for turn-by-turn maps.
            MobileSettings = new MobileSettings() { TurnByTurnMapProvider = TurnByTurnMapProvider.HERE };
        }

        public async Task Refresh()
        {
            var settingsPath = Path.Combine(appStorageAccess.PersistentStoragePath, settingsFilename);

            try
            {
                if (File.Exists(settingsPath))
                {
                    var json = await File.ReadAllTextAsync(settingsPath);
                    MobileSettings = JsonSerialization.FromJson<MobileSettings>(json);
                }

                if (connectivityService.IsConnected())
                {
                    using var mobileEntityService = new MobileEntityService(ApplicationManager.Instance.GetConfiguration().ServerAddress);

                    var serverSettings = mobileEntityService.GetMobileSettings();
                    // The local read has to come first, because the server copy supplies every
                    // value except this flag, which is carried over from the settings already in
                    // memory.
                    serverSettings.IsHereMapsActivated = MobileSettings.IsHereMapsActivated;

                    MobileSettings = serverSettings;

                    await File.WriteAllTextAsync(settingsPath, JsonSerialization.ToJsonString(serverSettings));
                }
            }
            catch (Exception e)
            {
                // Any failure in reading, fetching or writing ends the refresh here, and whatever
                // settings were loaded before the failure stay in place.
                broadcastController.BroadcastMessage(new NotificationMessage(e));
            }

            // Guards against deserialization yielding null by falling back to the same defaults
            // the constructor uses.
            MobileSettings ??= new MobileSettings() { TurnByTurnMapProvider = TurnByTurnMapProvider.HERE };
        }

        public bool IsFeatureEnabled(string feature)
        {
            var featureMetadata = MobileSettings.Features?.FirstOrDefault(x => x.Feature == feature);
            // A null feature list or no matching name gives false, and when names are duplicated
            // only the first entry counts.
            return featureMetadata?.IsEnabled ?? false;
        }

        public async Task<bool> SaveSettings()
        {
            try
            {
                await File.WriteAllTextAsync(Path.Combine(appStorageAccess.PersistentStoragePath, settingsFilename), JsonSerialization.ToJsonString(MobileSettings));
                return true;
            }
            catch (Exception e)
            {
                broadcastController.BroadcastMessage(new NotificationMessage(e));
                return false;
            }
        }
    }
}
