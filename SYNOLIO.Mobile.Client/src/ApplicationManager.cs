/*
 * Keeps one static instance that wraps an IApplicationBootstrapper, hands out its managers, and
 * holds the login session (token, user, vehicle) and the latest hardware status itself. Hook
 * registers the framework's broadcast message handlers and subscribes to the current sync and
 * hardware managers; Unhook undoes both. Each reload of the bootstrapper (Reinitialise,
 * ChangeWorkingDirectory, ForceSyncForNewGuid) runs between an Unhook and a Hook, so the handlers
 * follow the new managers. A login runs AllowUserLogin, then PerformPostLogin, which initialises
 * storage, starts sync and asks for the main controller; Logout clears the session. Demos are
 * copies of the working directory and persisted data kept under AppDemos.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO.Abstractions;
using System.Linq;
using System.Threading.Tasks;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Broadcast.UiEventLog;
using SYNOLIO.Mobile.Client.Broadcast.Bluetooth;
using SYNOLIO.Mobile.Client.Broadcast.Connectivity;
using SYNOLIO.Mobile.Client.Broadcast.Controller;
using SYNOLIO.Mobile.Client.Broadcast.Dialog;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Client.Broadcast.Image;
using SYNOLIO.Mobile.Client.Broadcast.IO;
using SYNOLIO.Mobile.Client.Broadcast.Location;
using SYNOLIO.Mobile.Client.Broadcast.Map;
using SYNOLIO.Mobile.Client.Broadcast.Notification;
using SYNOLIO.Mobile.Client.Broadcast.Request;
using SYNOLIO.Mobile.Client.Broadcast.Update;
using SYNOLIO.Mobile.Client.Configuration;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Client.DeviceInformation;
using SYNOLIO.Mobile.Client.HardwareIntegration;
using SYNOLIO.Mobile.Client.Images;
using SYNOLIO.Mobile.Client.IO;
using SYNOLIO.Mobile.Client.Persistance;
using SYNOLIO.Mobile.Client.Request;
using SYNOLIO.Mobile.Client.Resources;
using SYNOLIO.Mobile.Client.RTSP;
using SYNOLIO.Mobile.Client.Sync;
using SYNOLIO.Mobile.Client.Sync.Handler;
using SYNOLIO.Mobile.Client.Sync.Offline;
using SYNOLIO.Mobile.Client.Update;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Security;

namespace SYNOLIO.Mobile.Client
{
    // The application's single session object over the platform bootstrapper: login, logout,
    // sync, hardware services and the framework's message handlers on the broadcast bus.
    public class ApplicationManager : IApplicationManager
    {
        /// <summary>
        /// File names inside the working directory: the device's friendly name, the device GUID
        /// written by ForceSyncForNewGuid, and the name of the demo a directory belongs to.
        /// </summary>
        private const string FriendlyNameFileName = "Device.FriendlyName";
        private const string GuidFileName = "Device.Guid";
        private const string DemoNameFileName = "Demo.Name";

        /// <summary>
        /// Assigned only after the new object's Initialise has run, so code triggered during that
        /// first Hook still sees the previous Instance, which is null on the first start.
        /// </summary>
        private static ApplicationManager instance;

        private IApplicationBootstrapper bootstrapper;
        private IFileSystem fileSystem;
        private bool isInitialised;
        private string deviceFriendlyName;
        private string loginToken;
        private CultureInfo culture;
        /// <summary>
        /// The sync and hardware managers that were subscribed to are kept, so Unhook detaches from
        /// those objects even after the bootstrapper has replaced them.
        /// </summary>
        private ISyncManager hookedSyncManager;
        private IHardwareIntegrationManager hookedHardwareIntegrationManager;
        /// <summary>
        /// Holds exactly the handlers the last Hook registered, so Unhook can unregister them one
        /// by one.
        /// </summary>
        private readonly List<IBroadcastMessageHandler> messageHandlers = new List<IBroadcastMessageHandler>();

        public static IApplicationManager Instance => instance;

        public static bool IsInitialised => instance != null && instance.isInitialised;

        /// <summary>
        /// Static twins of AppDataRefreshed and AppDataNewOutboundError, raised together with them,
        /// for listeners that subscribe without an instance at hand.
        /// </summary>
        public static event EventHandler Any_AppDataRefreshed;
        public static event EventHandler<EntityEventArgs> Any_AppDataNewOutboundError;

        public static void Initialise(IApplicationBootstrapper bootstrapper)
        {
            var applicationManager = new ApplicationManager();
            ((IApplicationManager)applicationManager).Initialise(bootstrapper, new FileSystem());
            // Published only after Initialise returns; if it throws, any previous instance stays
            // in place.
            instance = applicationManager;
        }

        /// <summary>
        /// Requires Initialise to have run, since it acts on the current instance.
        /// </summary>
        public static void Reinitialise()
        {
            ((IApplicationManager)instance).Reinitialise();
        }

        // Threads started by the application take the culture the application was started with.
        public static void InitThread()
        {
            // Does nothing before the first Initialise, when there is no instance or captured
            // culture.
            if (instance?.culture != null)
            {
                CultureInfo.CurrentCulture = instance.culture;
                CultureInfo.CurrentUICulture = instance.culture;
            }
        }

        // Null returns to the working directory the bootstrapper was built with, which ends a
        // demo. A demo being started works in the new directory on a copy of the working files
        // saved with it.
        public static void ChangeWorkingDirectory(string newWorkingDirectory)
        {
            // Handlers and subscriptions are taken off the current managers before the copy and
            // reload, and Hook then attaches them to whatever the reload built.
            instance.Unhook();
            // A null directory ends a demo, and this line can keep the flag true but never turn it
            // true, so to start a demo the caller sets IsDemo and DemoName before calling.
            // Example: IsDemo true with a path keeps the demo; IsDemo false with a path stays
            // false.
            instance.IsDemo = instance.IsDemo && newWorkingDirectory != null;
            if (instance.IsDemo)
            {
                // Copies the saved demo from <root>/AppDemos/<name> into the new directory,
                // leaving out its Persist folder.
                instance.CopyDirectory(System.IO.Path.Combine(GetDemoRootDirectory(), "AppDemos", instance.DemoName), newWorkingDirectory, "Persist");
                // Writing the name into the new directory lets a restart there read DemoName back
                // in Initialise.
                instance.fileSystem.File.WriteAllText(System.IO.Path.Combine(newWorkingDirectory, DemoNameFileName), instance.DemoName);
            }
            instance.bootstrapper.Reload(newWorkingDirectory);
            instance.Hook();
        }

        public static string GetDemoRootDirectory()
        {
            // The bootstrapper's base WorkingDirectory, not GetWorkingDirectory, so demos are
            // stored in the same place while a demo runs.
            return instance.bootstrapper.WorkingDirectory;
        }

        public static string GetPrivateAppDataFolderPath()
        {
            // LocalApplicationData of the current user, independent of the working directory.
            return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        }

        public IBroadcastController BroadcastController => bootstrapper.BroadcastController;

        public AuthenticationToken AuthToken { get; private set; }
        public string ApplicationName => bootstrapper.ApplicationName;
        public string ApplicationVersion => bootstrapper.ApplicationVersion;
        public int? ReloadRouteId { get; set; }
        public bool ConfigurationInitialised => bootstrapper.ConfigurationInitialised;
        public string DemoName { get; set; }
        public string DeviceName => bootstrapper.DeviceName;

        public string DeviceFriendlyName
        {
            // A name that has been set overrides the bootstrapper's until it is set back to null.
            get => deviceFriendlyName ?? bootstrapper.DeviceFriendlyName;
            set => deviceFriendlyName = value;
        }

        public string DeviceFriendlyNameFilePath => System.IO.Path.Combine(GetWorkingDirectory(), FriendlyNameFileName);
        /// <summary>
        /// Null when the bootstrapper has no backup provider.
        /// </summary>
        public IAppStorageAccess AppStorageAccess => bootstrapper.BackupProvider?.InternalAppStorage;
        public HardwareServicesConnectionStatus HWServicesConnectionStatus { get; private set; }
        public HardwareStatusEventEntity HWServicesHardwareStatus { get; private set; }
        public HardwareTriggeredEventEntity HWServicesHardwareTriggeredEvent { get; private set; }
        public IRtspManager RtspManager => bootstrapper.RtspManager;
        public IImageService ImageService => bootstrapper.ImageService;
        public IFileManager FileManager => bootstrapper.FileManager;
        public IRequestManager RequestManager => bootstrapper.RequestManager;
        public IMobileEntityManager EntityManager => bootstrapper.EntityManager;
        public IHardwareIntegrationManager HardwareIntegrationManager => bootstrapper.HardwareIntegrationManager;
        /// <summary>
        /// DVR counts as enabled whenever the bootstrapper has an RTSP manager.
        /// </summary>
        public bool IsDvrEnabled => RtspManager != null;
        public IDeviceService DeviceService => bootstrapper.DeviceService;
        public IConnectivityService ConnectivityService => bootstrapper.ConnectivityService;

        public event EventHandler<EntityEventArgs> AppDataNewOutboundError;
        /// <summary>
        /// A settable delegate rather than an event, so assigning it replaces any earlier handler.
        /// </summary>
        public EventHandler<GeofenceEventMetadata> GeofenceEvent { get; set; }
        public event EventHandler AppDataRefreshed;
        public event EventHandler Unauthorised;
        public event EventHandler<HardwareServicesConnectionStatus> HWServicesConnectionStatusUpdated;
        public event EventHandler<HardwareStatusEventEntity> HWServicesHardwareStatusUpdated;
        public event EventHandler<HardwareTriggeredEventEntity> HWServicesHardwareTriggeredEventReceived;
        public event EventHandler<StopListTriggeredEvent> HWServicesStopListTriggeredEventReceived;
        public event EventHandler ServerSynchronisationStopped;

        public bool IsDemo { get; set; }
        public bool IsHardwareServicesConfigured => bootstrapper.IsHardwareServicesConfigured;
        public bool IsLoginNetworkError { get; private set; }
        public bool IsAutoLoginAttempt { get; set; }
        public bool IsFullSyncAttempt { get; set; }
        public string LoggedInUsername { get; private set; }
        public IClientUpdateManager ClientUpdateManager => bootstrapper.ClientUpdateManager;
        public BaseVehicleEntity LoggedInVehicle { get; private set; }
        public int LoggedInUserId { get; private set; }
        public string ERPIdentifier { get; private set; }
        public VehicleIdentifier VehicleIdentifier { get; private set; }
        public int? StopListPollingPeriod { get; set; }

        /// <summary>
        /// Read from the bootstrapper on each use, so after a reload it is the new sync manager.
        /// </summary>
        private ISyncManager SyncManager => bootstrapper.SyncManager;

        public void Broadcast(IBroadcastMessage message)
        {
            BroadcastController.BroadcastMessage(message);
        }

        /// <summary>
        /// Hooks onto the bootstrapper already stored; the two-argument Initialise ends by calling
        /// this.
        /// </summary>
        void IApplicationManager.Initialise()
        {
            Hook();
            isInitialised = true;
        }

        void IApplicationManager.Initialise(IApplicationBootstrapper bootstrapper, IFileSystem fileSystemImplementation)
        {
            this.bootstrapper = bootstrapper;
            this.fileSystem = fileSystemImplementation;
            // A restart inside a demo starts in the demo's directory (the bootstrapper's first load), which keeps its name.
            IsDemo = bootstrapper.GetWorkingDirectory() != bootstrapper.WorkingDirectory;
            // When the directories differ, the Demo.Name file must exist there; otherwise
            // ReadAllText throws and initialisation stops.
            DemoName = IsDemo ? fileSystem.File.ReadAllText(System.IO.Path.Combine(bootstrapper.GetWorkingDirectory(), DemoNameFileName)) : null;
            // Captured for InitThread to copy onto threads started later.
            this.culture = CultureInfo.CurrentCulture;
            ((IApplicationManager)this).Initialise();
        }

        void IApplicationManager.Reinitialise(bool isManualReinitialize)
        {
            Broadcast(new NotificationMessage(isManualReinitialize ? "Reinitialising application (requested)" : "Reinitialising application"));
            // Unhook runs before Reload because it unregisters through
            // bootstrapper.BroadcastController and detaches from the managers it subscribed to,
            // which the reload may replace.
            Unhook();
            bootstrapper.Reload();
            Hook();
        }

        public void Uninitialise()
        {
            Unhook();
            // The static instance stays in place; only IsInitialised turns false.
            isInitialised = false;
        }

        // A network failure is reported through IsLoginNetworkError and refused: the credentials
        // could not be checked.
        public Tuple<bool, LoginErrorType> AllowUserLogin(string username, string password)
        {
            try
            {
                // Item1 says whether login is allowed, Item2 carries the login token and Item3 an
                // error code cast to LoginErrorType.
                var result = bootstrapper.AllowUserLogin(username, password);
                IsLoginNetworkError = false;
                // The token is kept only on success; PerformPostLogin passes it on to storage
                // initialisation.
                loginToken = result.Item1 ? result.Item2 : null;
                return new Tuple<bool, LoginErrorType>(result.Item1, (LoginErrorType)result.Item3);
            }
            catch (LoginNetworkErrorException ex)
            {
                // PerformPostLogin passes this flag to storage initialisation and
                // SetIsWorkingOffline, so a caller that goes on to PerformPostLogin after a
                // network failure starts sync working offline.
                IsLoginNetworkError = true;
                loginToken = null;
                Broadcast(new NotificationMessage(ex.Message, true));
                return new Tuple<bool, LoginErrorType>(false, LoginErrorType.UnSpecified);
            }
        }

        /// <summary>
        /// errorMessage is written only on failure; on success it keeps what the caller passed in.
        /// </summary>
        public LoginStatus LoginWithPin(string username, string password, string pin, ref string errorMessage)
        {
            // The pin is checked only after the credentials pass, against the AppTypeData records
            // of GetDataAccess, so a running demo checks against its own data.
            var result = AllowUserLogin(username, password);
            if (!result.Item1)
            {
                // The message is strings.LoginFailed formatted with the LoginErrorType, which is
                // UnSpecified after a network failure.
                errorMessage = string.Format(strings.LoginFailed, result.Item2);
                return LoginStatus.Failed;
            }

            // Only the stored pin is trimmed, and records with no pin are skipped: a stored ' 1234
            // ' matches input '1234' but not ' 1234'. With no AppTypeData records the login fails.
            if (!GetDataAccess().GetAppTypeData(AppData.AppTypeData).Any(d => d.DevicePin != null && d.DevicePin.Trim() == pin))
            {
                errorMessage = strings.InvalidDevicePin;
                return LoginStatus.Failed;
            }

            return LoginStatus.Success;
        }

        // The data of the running demo, or of the device when no demo runs.
        public IDataAccess GetDataAccess()
        {
            // The demo's data is read from <root>/AppDemos/<name>/.persist; otherwise from the
            // persistent storage folder of the current application version.
            var persistPath = IsDemo
                ? System.IO.Path.Combine(GetDemoRootDirectory(), "AppDemos", DemoName, ".persist")
                : System.IO.Path.Combine(bootstrapper.PersistentStoragePath, ApplicationVersion);
            // A new DataAccess is built on each call, over the path worked out above.
            return new DataAccess(new LocalDataManager(BroadcastController, persistPath));
        }

        public async Task PerformPostLogin(IController loginController, string username, string encryptedPassword, bool isAutoLoginAttempt)
        {
            // The auto-login flag, the user name and an AuthenticationToken built from the
            // encrypted password are set first, so they are in place while the awaited setup runs.
            IsAutoLoginAttempt = isAutoLoginAttempt;
            LoggedInUsername = username;
            AuthToken = new AuthenticationToken(username, encryptedPassword, new StringEncryptor());

            // Storage initialisation is awaited before entity handlers are registered and sync
            // starts. The network flag from the last AllowUserLogin decides whether sync starts
            // offline.
            await bootstrapper.InitializeSqlDataAndTokenStorage(username, encryptedPassword, loginToken, IsLoginNetworkError);
            bootstrapper.RegisterEntityHandlers(username, encryptedPassword);

            SyncManager.SetIsWorkingOffline(IsLoginNetworkError);
            SyncManager.Start();

            var args = new Dictionary<string, object>
            {
                { "IsLoggingInOffline", IsLoginNetworkError },
                { "IsAutoLoginAttempt", isAutoLoginAttempt },
                { "IsFullSyncAttempt", IsFullSyncAttempt }
            };
            // The main controller receives the offline, auto-login and full-sync flags as
            // arguments.
            Broadcast(new ShowControllerMessage(loginController, bootstrapper.MainControllerType, args, false, null, null));
        }

        public void ShowHelperLogin(IController loginController)
        {
            Broadcast(new ShowControllerMessage(loginController, bootstrapper.HelperLoginControllerType, null, false, null, null));
        }

        // The final sync screen closes the open screens once the last sync cycle has run; without
        // a running sync it closes them at once.
        public void Logout(IController callingController = null)
        {
            // Stop list sync is stopped before anything else, even when no regular sync is
            // running.
            StopStopListSync();

            // Read before Stop, so ImmediateClose reflects whether sync was running when Logout
            // was called: with no running sync it is true.
            var isSyncStarted = SyncManager != null && SyncManager.IsStarted;

            if (callingController != null)
            {
                // The final sync screen is shown only when a calling controller is given; without
                // one, sync is still stopped and the session cleared.
                Broadcast(new ShowControllerMessage(callingController, bootstrapper.FinalSyncController, new Dictionary<string, object> { { "ImmediateClose", !isSyncStarted } }, false, null, null));
            }

            if (isSyncStarted)
            {
                SyncManager.Stop(true);
            }

            // Only the session fields are cleared; IsLoginNetworkError, IsFullSyncAttempt,
            // ERPIdentifier and VehicleIdentifier keep their values.
            AuthToken = null;
            loginToken = null;
            LoggedInUsername = null;
            LoggedInUserId = 0;
            LoggedInVehicle = null;
            IsAutoLoginAttempt = false;
        }

        public void OnUnauthorised()
        {
            Unauthorised?.Invoke(this, EventArgs.Empty);
        }

        public void ForceSync()
        {
            SyncManager.ForceSync();
        }

        public void PauseSync()
        {
            SyncManager.PauseSync();
        }

        public void ResumeSync()
        {
            SyncManager.ResumeSync();
        }

        public void StopSync()
        {
            SyncManager.StopSync();
        }

        public void WorkOffline()
        {
            // Working offline or online only flips the flag on the sync manager; it does not start
            // or stop it.
            SyncManager.SetIsWorkingOffline(true);
        }

        public void WorkOnline()
        {
            SyncManager.SetIsWorkingOffline(false);
        }

        // The new identity is written where the bootstrapper reads it, so the reload picks it up.
        public void ForceSyncForNewGuid(string guid)
        {
            fileSystem.File.WriteAllText(System.IO.Path.Combine(GetWorkingDirectory(), GuidFileName), guid);
            ((IApplicationManager)this).Reinitialise();
            // Runs after the reload, so the forced sync goes to the newly built sync manager.
            ForceSync();
        }

        public IConfigurationCollection GetConfiguration()
        {
            return bootstrapper.GetConfiguration();
        }

        public string GetConfigurationTemplate()
        {
            return bootstrapper.GetConfigurationTemplate();
        }

        public string GetFileDataDirectory()
        {
            // Same directory as GetWorkingDirectory.
            return bootstrapper.GetWorkingDirectory();
        }

        public string GetWorkingDirectory()
        {
            return bootstrapper.GetWorkingDirectory();
        }

        // The settings password is the SettingsPassword configuration setting; with none set, no
        // input unlocks the settings.
        public bool IsSettingsPasswordValid(string input)
        {
            var settingsPassword = GetConfiguration().SettingsPassword;
            // The comparison is exact and case-sensitive: with abc set, ABC is refused.
            return !string.IsNullOrEmpty(settingsPassword) && input == settingsPassword;
        }

        public void SaveDemo(string demoName, Action onComplete)
        {
            // Never overwrites an existing demo of the same name.
            SaveDemo(demoName, false, onComplete);
        }

        // Stores the working directory and the persisted data under AppDemos/<demoName>, in the
        // layout the demo picker loads from.
        public void SaveDemo(string demoName, bool overwriteExisting, Action onComplete)
        {
            // The target is <root>/AppDemos/<demoName>, where root is the base working directory
            // from GetDemoRootDirectory.
            var demoDirectory = fileSystem.Path.Combine(GetDemoRootDirectory(), "AppDemos", demoName);
            if (fileSystem.Directory.Exists(demoDirectory))
            {
                if (!overwriteExisting)
                {
                    Broadcast(new NotificationMessage($"Demo '{demoName}' already exists and was not overwritten.", true));
                    // In this case onComplete is not called.
                    return;
                }

                // Overwriting removes the old demo folder, with everything in it, before copying.
                fileSystem.Directory.Delete(demoDirectory, true);
            }

            // AppDemos is left out because, outside a demo, the working directory is the demo
            // root. AppDemos then sits inside it and would otherwise be copied into itself.
            CopyDirectory(GetWorkingDirectory(), demoDirectory, "AppDemos");
            var demoPersistDirectory = fileSystem.Path.Combine(demoDirectory, "Persist", ApplicationVersion);
            // Only the persisted data of the running application version is saved, under
            // Persist/<version> in the demo.
            CopyDirectory(fileSystem.Path.Combine(bootstrapper.PersistentStoragePath, ApplicationVersion), demoPersistDirectory, null);

            // The demo picker signs in with the demo's first sign-in record: the user logged in now.
            var demoData = new LocalDataManager(BroadcastController, demoPersistDirectory);
            if (!string.IsNullOrEmpty(LoggedInUsername) && demoData.GetList<AppTypeData>(AppData.AppTypeData.ToString()).Count == 0)
            {
                // Example: with driver1 logged in and no copied records, the demo gets one record
                // with LoginDetails driver1 and DevicePin set to the device name.
                demoData.RefreshList(AppData.AppTypeData.ToString(), new List<AppTypeData> { new AppTypeData { LoginDetails = LoggedInUsername, DevicePin = DeviceName } });
            }

            // Called synchronously once copying is done.
            onComplete?.Invoke();
        }

        public void StartHardwareEntityHandlers()
        {
            // The old hardware manager is unsubscribed before new handlers are registered; then
            // the current one is subscribed and started. Start is skipped when there is none.
            UnhookHardwareIntegrationManager();
            bootstrapper.RegisterHardwareEntityHandlers();
            HookHardwareIntegrationManager();
            HardwareIntegrationManager?.Start();
        }

        public void StopHardwareIntegrationManager()
        {
            // Events are detached before the bootstrapper stops the manager.
            UnhookHardwareIntegrationManager();
            bootstrapper.StopHardwareIntegrationManager();
        }

        public void StartRtspManager(int? photoCaptureDelay)
        {
            bootstrapper.StartRtspManager(photoCaptureDelay);
        }

        public void StopRtspManager()
        {
            bootstrapper.StopRtspManager();
        }

        public void SendHwServicesStoplistSettings(bool? hardwareNoTagStopEnabled = null, bool? hardwareStoplistEnabled = null)
        {
            // Without a hardware integration manager these calls do nothing, and UpdateStopList
            // returns null.
            HardwareIntegrationManager?.SendHwServicesStoplistSettings(hardwareNoTagStopEnabled, hardwareStoplistEnabled);
        }

        public string UpdateStopList(string fileData, string deviceGuid)
        {
            return HardwareIntegrationManager?.UpdateStopList(fileData, deviceGuid);
        }

        public void SendHwServicesTriggeredEventsSettings(int? zeroWeightAlertLimit, int? noRFIDAlertLimit)
        {
            HardwareIntegrationManager?.SendHwServicesTriggeredEventsSettings(zeroWeightAlertLimit, noRFIDAlertLimit);
        }

        public void SetLoggedInVehicle(BaseVehicleEntity vehicle)
        {
            LoggedInVehicle = vehicle;
        }

        public void SetLoggedInUserId(int userId)
        {
            LoggedInUserId = userId;
        }

        public void SetERPIdentifier(string erpIdentifier)
        {
            ERPIdentifier = erpIdentifier;
        }

        public void SetVehicleIdentifier(VehicleIdentifier vehicleIdentifier)
        {
            VehicleIdentifier = vehicleIdentifier;
        }

        public void RegisterStopListHandler(int routeId)
        {
            bootstrapper.RegisterStopListHandler(routeId);
        }

        public void UnRegisterStopListHandler()
        {
            bootstrapper.UnRegisterStopListHandler();
        }

        public void StartStopListSync()
        {
            SyncManager.StartStopListSync();
        }

        public void StopStopListSync()
        {
            // Null-safe because Logout calls this even when no sync manager exists.
            SyncManager?.StopStopListSync();
        }

        // Builds the framework's message handlers over the bootstrapper's current managers; a
        // reload makes new managers, so this runs again after each one.
        private void Hook()
        {
            // The managers are read once, so every handler built in this pass shares the same set.
            var requestManager = bootstrapper.RequestManager;
            var controllerManager = bootstrapper.ControllerManager;
            var entityManager = bootstrapper.EntityManager;
            var fileManager = bootstrapper.FileManager;

            // Logging handlers come first, then the controller, request, entity, file and update
            // handlers, each built over the manager it serves.
            messageHandlers.Add(new NotificationMessageHandler(bootstrapper.LogManager));
            messageHandlers.Add(new UiEventLogMessageHandler(bootstrapper.UiEventLogManager));

            messageHandlers.Add(new GetControllerInstanceForViewTypeMessageHandler(controllerManager));
            messageHandlers.Add(new GetControllerViewTypeMessageHandler(controllerManager));

            messageHandlers.Add(new ShowControllerMessageHandler(requestManager));
            messageHandlers.Add(new GetRequestMessageHandler(requestManager));
            messageHandlers.Add(new ShowMessageDialogMessageHandler(requestManager));
            messageHandlers.Add(new ShowChoiceDialogMessageHandler(requestManager));
            messageHandlers.Add(new DeviceNotificationMessageHandler(requestManager));
            messageHandlers.Add(new WifiConnectedMessageHandler(requestManager));
            messageHandlers.Add(new WifiEnabledMessageHandler(requestManager));
            messageHandlers.Add(new MobileDataConnectedMessageHandler(requestManager));
            messageHandlers.Add(new VPNConnectedMessageHandler(requestManager));
            messageHandlers.Add(new TakePhotoMessageHandler(requestManager));
            messageHandlers.Add(new GetPhotoFromGalleryMessageHandler(requestManager));
            // The DVR photo handler is the only one in the request group built without the request
            // manager.
            messageHandlers.Add(new TakeDvrPhotoMessageHandler());
            messageHandlers.Add(new RunInstallerMessageHandler(requestManager));
            messageHandlers.Add(new GetPairedDevicesMessageHandler(requestManager));
            messageHandlers.Add(new EnableBluetoothMessageHandler(requestManager));
            messageHandlers.Add(new BluetoothEnabledMessageHandler(requestManager));
            messageHandlers.Add(new BluetoothConnectMessageHandler(requestManager));
            messageHandlers.Add(new BluetoothConnectedMessageHandler(requestManager));
            messageHandlers.Add(new BluetoothWriteMessageHandler(requestManager));
            messageHandlers.Add(new BluetoothDisconnectMessageHandler(requestManager));
            messageHandlers.Add(new TurnByTurnNavigationMessageHandler(requestManager));
            messageHandlers.Add(new LocationViewMessageHandler(requestManager));
            messageHandlers.Add(new GetCurrentLocationMessageHandler(requestManager));
            messageHandlers.Add(new GetCurrentSpeedMessageHandler(requestManager));
            messageHandlers.Add(new LocationAvailableMessageHandler(requestManager));
            messageHandlers.Add(new IsLocationServiceRunningMessageHandler(requestManager));
            messageHandlers.Add(new StartLocationServiceMessageHandler(requestManager));
            messageHandlers.Add(new StopLocationServiceMessageHandler(requestManager));
            messageHandlers.Add(new AttachLocationListenerMessageHandler(requestManager));
            messageHandlers.Add(new DetachLocationListenerMessageHandler(requestManager));
            messageHandlers.Add(new InitialiseTcpHardwareServiceClientMessageHandler(requestManager));
            messageHandlers.Add(new ConnectTcpHardwareServiceClientMessageHandler(requestManager));
            messageHandlers.Add(new DisconnectTcpHardwareServiceClientMessageHandler(requestManager));

            messageHandlers.Add(new SaveEntityMessageHandler(entityManager));
            messageHandlers.Add(new PostEntityMessageHandler(entityManager));
            messageHandlers.Add(new PostCopyEntityMessageHandler(entityManager));
            messageHandlers.Add(new CompleteEntityMessageHandler(entityManager));
            messageHandlers.Add(new RejectEntityMessageHandler(entityManager));
            messageHandlers.Add(new DeleteEntityMessageHandler(entityManager));
            messageHandlers.Add(new GetAllEntitiesMessageHandler(entityManager));
            messageHandlers.Add(new GetEntityByIdMessageHandler(entityManager));
            messageHandlers.Add(new GetEntitiesByParentTemplateMessageHandler(entityManager));
            messageHandlers.Add(new GetMailboxEntriesMessageHandler(entityManager));
            messageHandlers.Add(new RetrySendingEntityMessageHandler(entityManager));
            messageHandlers.Add(new SetInboundRequestParametersMessageHandler(entityManager));
            messageHandlers.Add(new SendImmediateInboundRequestMessageHandler(entityManager));
            messageHandlers.Add(new SendImmediateOutboundRequestMessageHandler(entityManager));

            // File handlers are added only when there is a file manager, and the installer handler
            // only when there is a client update manager.
            if (fileManager != null)
            {
                messageHandlers.Add(new SaveFileMessageHandler(fileManager));
                messageHandlers.Add(new LoadFileMessageHandler(fileManager));
                messageHandlers.Add(new LoadCompatibleFileMessageHandler(fileManager));
                messageHandlers.Add(new DeleteFileMessageHandler(fileManager));
                messageHandlers.Add(new GetFileSystemPathMessageHandler(fileManager));
                messageHandlers.Add(new SaveDataMessageHandler(fileManager));
                messageHandlers.Add(new LoadDataMessageHandler(fileManager));
                messageHandlers.Add(new DeleteDataMessageHandler(fileManager));
            }

            if (bootstrapper.ClientUpdateManager != null)
            {
                messageHandlers.Add(new GetDownloadedClientInstallerMessageHandler(bootstrapper.ClientUpdateManager));
            }

            // Registration happens after the list is complete, so Unhook later removes exactly
            // what was registered.
            foreach (var handler in messageHandlers)
            {
                BroadcastController.RegisterHandler(handler);
            }

            // Unlike the hardware manager, the sync manager is used without a null check, so the
            // bootstrapper has to provide one by now.
            hookedSyncManager = bootstrapper.SyncManager;
            hookedSyncManager.CycleComplete += OnSyncCycleComplete;
            hookedSyncManager.SynchroniserStopped += OnSynchroniserStopped;
            hookedSyncManager.NewOutboundError += OnNewOutboundError;
            hookedSyncManager.SynchronisationException += OnSynchronisationException;

            // The hardware manager is hooked last, and only if the bootstrapper has one.
            HookHardwareIntegrationManager();
        }

        private void Unhook()
        {
            foreach (var handler in messageHandlers)
            {
                BroadcastController.UnregisterHandler(handler);
            }
            // Clearing stops the next Hook, which appends to this list, from registering the old
            // handlers a second time.
            messageHandlers.Clear();

            if (hookedSyncManager != null)
            {
                hookedSyncManager.CycleComplete -= OnSyncCycleComplete;
                hookedSyncManager.SynchroniserStopped -= OnSynchroniserStopped;
                hookedSyncManager.NewOutboundError -= OnNewOutboundError;
                hookedSyncManager.SynchronisationException -= OnSynchronisationException;
                // Set to null so a second Unhook in a row does nothing.
                hookedSyncManager = null;
            }

            UnhookHardwareIntegrationManager();
        }

        private void HookHardwareIntegrationManager()
        {
            // May be null when no hardware services exist; the handlers are then left
            // unsubscribed.
            hookedHardwareIntegrationManager = bootstrapper.HardwareIntegrationManager;
            if (hookedHardwareIntegrationManager != null)
            {
                hookedHardwareIntegrationManager.HWServicesConnectionStatusUpdated += OnHWServicesConnectionStatusUpdated;
                hookedHardwareIntegrationManager.HWServicesHardwareStatusUpdated += OnHWServicesHardwareStatusUpdated;
                hookedHardwareIntegrationManager.HWServicesHardwareTriggeredEventReceived += OnHWServicesHardwareTriggeredEventReceived;
                hookedHardwareIntegrationManager.StopListStatusUpdated += OnStopListStatusUpdated;
            }
        }

        private void UnhookHardwareIntegrationManager()
        {
            if (hookedHardwareIntegrationManager != null)
            {
                hookedHardwareIntegrationManager.HWServicesConnectionStatusUpdated -= OnHWServicesConnectionStatusUpdated;
                hookedHardwareIntegrationManager.HWServicesHardwareStatusUpdated -= OnHWServicesHardwareStatusUpdated;
                hookedHardwareIntegrationManager.HWServicesHardwareTriggeredEventReceived -= OnHWServicesHardwareTriggeredEventReceived;
                hookedHardwareIntegrationManager.StopListStatusUpdated -= OnStopListStatusUpdated;
                hookedHardwareIntegrationManager = null;
            }
        }

        private void OnSyncCycleComplete(object sender, EventArgs e)
        {
            // Instance and static subscribers are both raised, the instance ones first.
            AppDataRefreshed?.Invoke(this, e);
            Any_AppDataRefreshed?.Invoke(this, e);
        }

        private void OnSynchroniserStopped(object sender, EventArgs e)
        {
            ServerSynchronisationStopped?.Invoke(this, e);
        }

        private void OnNewOutboundError(object sender, EntityEventArgs e)
        {
            AppDataNewOutboundError?.Invoke(this, e);
            Any_AppDataNewOutboundError?.Invoke(this, e);
        }

        private void OnSynchronisationException(object sender, ExceptionThownEventArgs e)
        {
            // Sync exceptions become notification messages tagged Synchronisation.
            Broadcast(new NotificationMessage(e.Exception, "Synchronisation"));
        }

        private void OnHWServicesConnectionStatusUpdated(object sender, HardwareServicesConnectionStatus status)
        {
            // The latest status is kept so screens opened later can read it from
            // HWServicesConnectionStatus without waiting for the next event.
            HWServicesConnectionStatus = status;
            HWServicesConnectionStatusUpdated?.Invoke(sender, status);
        }

        private void OnHWServicesHardwareStatusUpdated(object sender, HardwareStatusEventEntity status)
        {
            HWServicesHardwareStatus = status;
            HWServicesHardwareStatusUpdated?.Invoke(sender, status);
        }

        private void OnHWServicesHardwareTriggeredEventReceived(object sender, HardwareTriggeredEventEntity triggeredEvent)
        {
            HWServicesHardwareTriggeredEvent = triggeredEvent;
            HWServicesHardwareTriggeredEventReceived?.Invoke(sender, triggeredEvent);
        }

        private void OnStopListStatusUpdated(object sender, StopListTriggeredEvent e)
        {
            // Stop list events are only forwarded, not stored.
            HWServicesStopListTriggeredEventReceived?.Invoke(sender, e);
        }

        /// <summary>
        /// Copies files and subfolders recursively, overwriting files that exist; a missing source
        /// copies nothing. The exclusion is an exact, case-sensitive name match applied to direct
        /// subfolders only: with AppDemos excluded, work/AppDemos is skipped but work/x/AppDemos is
        /// copied.
        /// </summary>
        private void CopyDirectory(string sourceDirectory, string targetDirectory, string excludedDirectoryName)
        {
            if (!fileSystem.Directory.Exists(sourceDirectory))
            {
                return;
            }

            // The target is created even when the source has no files, so an empty folder is
            // copied as an empty folder.
            fileSystem.Directory.CreateDirectory(targetDirectory);

            foreach (var file in fileSystem.Directory.GetFiles(sourceDirectory))
            {
                fileSystem.File.Copy(file, fileSystem.Path.Combine(targetDirectory, fileSystem.Path.GetFileName(file)), true);
            }

            foreach (var directory in fileSystem.Directory.GetDirectories(sourceDirectory))
            {
                var name = fileSystem.Path.GetFileName(directory);
                if (name != excludedDirectoryName)
                {
                    CopyDirectory(directory, fileSystem.Path.Combine(targetDirectory, name), null);
                }
            }
        }
    }
}
