/*
 * Android-specific startup wiring on top of the shared bootstrapper. The constructor stores the
 * device, user and crash-report services, installs an Android update manager, calls Reload() and
 * then builds the image service. Overrides read the configuration template from the app's assets,
 * add a telemetry logger when an endpoint is configured, register compressed HTTP requests, and
 * move stored data from an old encryption key to the current one. ReEncryptData works through the
 * login token storage held by the base class, reading and clearing the old key before any table is
 * rewritten.
 */
using Android.App;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Services;
using SYNOLIO.Mobile.GarvoTra.Client.Log;
using SYNOLIO.Mobile.GarvoTra.Client.Logs;
using SYNOLIO.Mobile.GarvoTra.Client.Services;
using SYNOLIO.Mobile.GarvoTra.Client.Settings;
using SYNOLIO.Mobile.GarvoTra.Client.Sync;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Android;
using SYNOLIO.Mobile.Client.Android.Update;
using SYNOLIO.Mobile.Client.DeviceInformation;
using SYNOLIO.Mobile.Client.Images;
using SYNOLIO.Mobile.Client.Persistance;
using SYNOLIO.Mobile.Client.Persistance.Backup;
using SYNOLIO.Mobile.Client.Persistance.Encryption;
using SYNOLIO.Mobile.Client.Update;
using SYNOLIO.Mobile.Log;
using SYNOLIO.Mobile.Security.Encryption;
using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android
{
    public class GarvoTraAndroidBootstrapper : GarvoTraBootstrapper
    {
        /// <summary>
        /// deviceInfo and userService feed the attribute builder in SetupOpenTelementry; deviceInfo
        /// is also passed to the base constructor.
        /// </summary>
        private readonly IDeviceService deviceInfo;
        private readonly IUserService userService;
        /// <summary>
        /// Handed to the telemetry logger created in SetupOpenTelementry.
        /// </summary>
        private readonly ICrashReportService crashReportService;
        private readonly ICameraIntentProviderFactory cameraProviderFactory;

        public override ClientPlatform Platform => ClientPlatform.Android;

        #region Constructors

        public GarvoTraAndroidBootstrapper(IBroadcastController broadcastController, IBackupProvider backupProvider,
            string persistentStoragePath, string workingDirectory, Assembly platformFrameworkAsm,
            Assembly applicationViewsAsm, SYNOLIO.Mobile.Client.IConnectivityService connectivityService, IDeviceService deviceInfo, ISystemConfigurationProvider systemConfigurationProvider,
            SYNOLIO.Mobile.GarvoTra.Client.Storage.ISecureStorage secureStorage, IUserService userService, ICrashReportService crashReportService,
            IRemoteCommandProcessor remoteCommandProcessor, ICameraIntentProviderFactory cameraProviderFactory)
            : base(broadcastController, backupProvider, persistentStoragePath, workingDirectory, platformFrameworkAsm, applicationViewsAsm,
                connectivityService, deviceInfo, systemConfigurationProvider, secureStorage, remoteCommandProcessor)
        {
            this.deviceInfo = deviceInfo;
            this.userService = userService;
            this.crashReportService = crashReportService;
            this.cameraProviderFactory = cameraProviderFactory;

            this.ClientUpdateManager = new DroidWebApiClientUpdateManager(broadcastController);
            
            Reload();
            
            // ImageService is created only after Reload(), so it receives whatever FileManager
            // holds once the reload has finished.
            ImageService = new Services.ImageService(FileManager, broadcastController, cameraProviderFactory);
        }

        #endregion Constructors

        #region Public Methods and Operators

        public override string GetConfigurationTemplate()
        {
            // Reads the bundled asset application.config in full as text; the stream and the
            // reader are both disposed whether the read returns or throws.
            using (Stream stream = Application.Context.Assets.Open("application.config"))
            {
                using (var reader = new StreamReader(stream))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        protected override void SetupOpenTelementry()
        {
            base.SetupOpenTelementry();
            // The base setup always runs first; a null or empty endpoint stops here, so no
            // telemetry logger is created and no crash logs are sent.
            if (string.IsNullOrEmpty(GetConfiguration().OpenTelemetryEndpoint))
                return;
            var logger = new OpenTelemetryLogger(new Logs.AttributesBuilder(this, deviceInfo, userService), this, crashReportService);
            // Crash logs are sent right away, whether or not registration follows; if LogManager
            // does not implement IMultiLoggerLogManager, the conditional call does nothing and the
            // logger stays unregistered.
            logger.SendCrashLogs();

            (LogManager as IMultiLoggerLogManager)?.RegisterLogger(logger);
        }

        protected override void ConfigureCompressedHttpRequests()
        {
            CompressionEnabledHttpRequestCreator.RegisterWithDefaultPrefixes();
        }

        protected override async Task ReEncryptData(ISQLiteLocalDataManager dataManager)
        {
            var oldKey = await loginTokenStorage.RestoreLoginData();
            // A null or empty old key means there is nothing to migrate, and the database is left
            // untouched.
            if (!String.IsNullOrEmpty(oldKey))
            {
                try
                {
                    // The old key is cleared before any table is rewritten; from then on the only
                    // recovery on failure is the database reset in the catch below.
                    loginTokenStorage.ClearOldKey();
                    // Decryptor built from the old key with AES. Each ReEncrypt call below handles
                    // one entity type with it, one after another, so a new entity type is migrated
                    // only if it is added to this list.
                    var oldStringEncryptor = new PassThroughWhenNoKeyEncryptor(new SensitiveDataStringEncryptor(oldKey, new AESEncryptionProvider()));
                    dataManager.ReEncrypt<CollectionJobEntity>(oldStringEncryptor);
                    dataManager.ReEncrypt<CompletedRouteItem>(oldStringEncryptor);
                    dataManager.ReEncrypt<ContactEntity>(oldStringEncryptor);
                    dataManager.ReEncrypt<ContainerJobEntity>(oldStringEncryptor);
                    dataManager.ReEncrypt<CustomerSiteAuditEntity>(oldStringEncryptor);
                    dataManager.ReEncrypt<DisposalSupplierSiteEntity>(oldStringEncryptor);
                    dataManager.ReEncrypt<UiDisposalSupplierSiteEntity>(oldStringEncryptor);
                    dataManager.ReEncrypt<JobAccessTimeEntity>(oldStringEncryptor);
                    dataManager.ReEncrypt<JobEntity>(oldStringEncryptor);
                    dataManager.ReEncrypt<PointOfInterestEntity>(oldStringEncryptor);
                    dataManager.ReEncrypt<RefuelSupplierSiteEntity>(oldStringEncryptor);
                    dataManager.ReEncrypt<RouteEntity>(oldStringEncryptor);
                    dataManager.ReEncrypt<CollectionRouteEntity>(oldStringEncryptor);
                    dataManager.ReEncrypt<RouteJobEntity>(oldStringEncryptor);
                    dataManager.ReEncrypt<RouteVisitEntity>(oldStringEncryptor);
                    dataManager.ReEncrypt<SiteOrderEntity>(oldStringEncryptor);
                    dataManager.ReEncrypt<SupplierSiteEntity>(oldStringEncryptor);
                    dataManager.ReEncrypt<MapEntity.CustomerSiteLocationMapMarker>(oldStringEncryptor);
                    dataManager.ReEncrypt<MapEntity.CustomerSiteSearchResultMapMarker>(oldStringEncryptor);
                    dataManager.ReEncrypt<MapEntity.DisposalSupplierSiteMapMarker>(oldStringEncryptor);
                    dataManager.ReEncrypt<MapEntity.JobDestinationEntityMapMarker>(oldStringEncryptor);
                    dataManager.ReEncrypt<MapEntity.JobEntityMapMarker>(oldStringEncryptor);
                    dataManager.ReEncrypt<MapEntity.PointOfInterestMapMarker>(oldStringEncryptor);
                }
                catch (Exception ex)
                {
                    // An exception from any table skips the remaining ones; a notification
                    // carrying the exception and the user name is broadcast, and the database is
                    // dropped and re-created for that user.
                    Broadcast(new global::SYNOLIO.Mobile.Broadcast.Notification.NotificationMessage($"Unable to ReEncryptData, need to cleanup the storage. User: {loginTokenStorage.UserName}", ex));
                    dataManager.DropAndInitDatabase(loginTokenStorage.UserName);
                }
            }
        }

        #endregion Public Methods and Operators
    }
}
