/*
 * Sets up the services of a mobile client and takes them down again. It is an abstract, partial
 * base class that platforms subclass. Reload builds the process-wide pieces in a fixed order:
 * working directory, log manager, post-update step, configuration, device identity, and then the
 * sync, entity, request and controller managers. After a user signs in,
 * InitializeSqlDataAndTokenStorage opens that user's SQLite store with a key from secure token
 * storage, and RegisterEntityHandlers then builds the sync handlers. All of these handlers share
 * the server address, device name, authentication token and string encryptor held in fields.
 * Hardware lift events, the RTSP manager and the stop-list handler are started and stopped
 * separately on demand, and progress and errors are reported as broadcast notification messages.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Client.Controller;
using SYNOLIO.Mobile.GarvoTra.Client.HardwareIntegration.Handlers;
using SYNOLIO.Mobile.GarvoTra.Client.Resources;
using SYNOLIO.Mobile.GarvoTra.Client.Services;
using SYNOLIO.Mobile.GarvoTra.Client.Settings;
using SYNOLIO.Mobile.GarvoTra.Client.Storage;
using SYNOLIO.Mobile.GarvoTra.Client.Sync;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.Notification;
using SYNOLIO.Mobile.Client.Configuration;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Client.DeviceInformation;
using SYNOLIO.Mobile.Client.HardwareIntegration;
using SYNOLIO.Mobile.Client.Images;
using SYNOLIO.Mobile.Client.IO;
using SYNOLIO.Mobile.Client.Persistance;
using SYNOLIO.Mobile.Client.Persistance.Backup;
using SYNOLIO.Mobile.Client.Persistance.Encryption;
using SYNOLIO.Mobile.Client.Request;
using SYNOLIO.Mobile.Client.RTSP;
using SYNOLIO.Mobile.Client.Sync;
using SYNOLIO.Mobile.Client.Sync.Handler;
using SYNOLIO.Mobile.Client.Sync.Handler.Wcf;
using SYNOLIO.Mobile.Client.Sync.Offline;
using SYNOLIO.Mobile.Client.Sync.WebService;
using SYNOLIO.Mobile.Client.Update;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Mobile.Log;
using SYNOLIO.Mobile.Security.Encryption;
using SYNOLIO.Security;
using System;
using System.Collections.Generic;
using System.IO;
using File = System.IO.File;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;

namespace SYNOLIO.Mobile.GarvoTra.Client
{
    /// <summary>
    /// Abstract base class providing the foundation for bootstrapping an SYNOLIO Mobile-based application. This 
    /// includes service management, synchronisation, entity handling, configuration, controllers and much more
    /// </summary>
    public abstract partial class GarvoTraBootstrapper : Broadcaster, IApplicationBootstrapper
    {
        #region Constants

        /// <summary>
        /// UpdateProgress puts this value in every ProgressNotificationMessage as the total, and
        /// _entityHandlersLoadedCount as the current count. For example, the fourth UpdateProgress
        /// call in RegisterEntityHandlers, at the reason handler, reports 4 against 52. Optional
        /// handler groups are switched on by configuration flags, so the number of UpdateProgress
        /// calls in one pass depends on those flags.
        /// </summary>
        private const int entityHandlersTotalCount = 52; // Number of entity handlers must be updated when one of below is amended

        private const string ClientLogFileName = "clientlog.txt";
        private const string UiEventLogFileName = "uieventlog.txt";
        /// <summary>
        /// These name the files in the active working directory that keep the device GUID and
        /// friendly name between runs. Reload reads them and creates them when they are absent, so
        /// deleting the GUID file gives the device a new identity on the next Reload.
        /// </summary>
        private const string GuidFileName = "Device.Guid";
        private const string FriendlyNameFileName = "Device.FriendlyName";

        private const int MaxLogFileKB = 5120;
        private const int TruncateLogFileKB = 1024;

        private const int FlushMessageBufferSeconds = 5;
        private const int PerformMessageCleanupMinutes = 30;

        #endregion

        #region Member Variables

        /// <summary>
        /// Stays true until the end of the first Reload. While it is true, InitialiseConfiguration
        /// may move in a migrated config file or write a fresh template when application.config is
        /// missing, and Reload may switch to the current demo directory. Later reloads skip those
        /// first-run steps.
        /// </summary>
        private bool _isFirstLoad = true;
        private string _serverAddress;
        /// <summary>
        /// Holds the directory passed in at construction; it is readonly and is what the
        /// WorkingDirectory property returns. _activeWorkingDirectory, in contrast, can be
        /// redirected by Reload(string) or by the demo switch, and Reload(null) falls back to this
        /// value.
        /// </summary>
        private readonly string _workingDirectory;
        /// <summary>
        /// GetWorkingDirectory returns this directory. Reload uses it for application.config,
        /// version.lastrun, the GUID and friendly-name files and the log setup. It starts equal to
        /// _workingDirectory.
        /// </summary>
        private string _activeWorkingDirectory;
        /// <summary>
        /// Assigned in Reload and handed to the login token and to every entity handler, so
        /// AllowUserLogin and RegisterEntityHandlers depend on Reload having run first.
        /// </summary>
        private IStringEncryptor _encryptor;
        /// <summary>
        /// Counts UpdateProgress calls. RegisterEntityHandlers resets it to zero at its start, so
        /// each registration pass numbers its progress from 1.
        /// </summary>
        private int _entityHandlersLoadedCount;

        private readonly Assembly _platformFrameworkAsm;
        private readonly Assembly _applicationViewsAsm;
        private readonly IConnectivityService _connectivityService;
        private readonly List<IEntityHandler> outboundEventHandlers = new List<IEntityHandler>();
        /// <summary>
        /// Caches the stop-list handler. RegisterStopListHandler builds it on first use for the
        /// route id it is given and reuses that same instance on later calls, whatever route id
        /// those calls pass.
        /// </summary>
        private StopListEntityHandler stopListEntityHandler;
        /// <summary>
        /// Holds the hardware lift handler that RegisterHardwareEntityHandlers adds to
        /// EntityManager, so that StopHardwareIntegrationManager can remove that instance later.
        /// </summary>
        private IEntityHandler hardwareLiftEventHandler;
        /// <summary>
        /// RegisterEntityHandlers builds this token from the user's credentials, and
        /// InitializeStopListHandler reads it later. The stop-list handler therefore carries the
        /// credentials given to whichever RegisterEntityHandlers call came before it was built.
        /// </summary>
        private AuthenticationToken authToken;
        private ISecureStorage secureStorage;
        private readonly IRemoteCommandProcessor remoteCommandProcessor;
        private readonly ISystemConfigurationProvider systemConfigurationProvider;
        /// <summary>
        /// Per-user SQLite data manager created in InitializeSqlDataAndTokenStorage. Every handler
        /// built in RegisterEntityHandlers, and the stop-list handler, receives it, so that method
        /// must complete before registration starts.
        /// </summary>
        private ISQLiteLocalDataManager userDataManager;
        #endregion

        #region Abstractions 

        // Prompting that a platform must implement this...
        /// <summary>
        /// Abstraction that must be implemented by platforms to associated a platform type with this class
        /// </summary>
        public abstract ClientPlatform Platform { get; }

        /// <summary>
        /// Returns the specific configuration template to use with this implementation of theGarvoTraBootstrapper
        /// </summary>
        /// <returns>XML configuration template to use</returns>
        public abstract string GetConfigurationTemplate();

        #endregion

        #region Properties

        /// <summary>
        /// Indicates whether the hardware service configuration is setup
        /// </summary>
        public bool IsHardwareServicesConfigured => GarvoTraConfigurationCollection.Instance.IsHardwareIntegrationEnabled && GarvoTraConfigurationCollection.Instance.HardwareServicesLocation != HardwareServicesLocationEnum.NotSet;

        /// <summary>
        /// Gets the location that this client is running from
        /// </summary>
        public string WorkingDirectory => _workingDirectory;

        /// <summary>
        /// Indicates whether the configuration has been initialised
        /// </summary>
        public bool ConfigurationInitialised { get; set; }

        /// <summary>
        /// Name of this application
        /// </summary>
        public string ApplicationName { get; private set; }

        /// <summary>
        /// The name of the device - usually a guid created from the device install first run
        /// </summary>
        public string DeviceName { get; private set; }

        /// <summary>
        /// Non-unique name of this device - first run defaults this to the same as the device name
        /// </summary>
        public string DeviceFriendlyName { get; private set; }

        /// <summary>
        /// Gets or sets the display version number associated with this application
        /// </summary>
        public string ApplicationVersion { get; private set; }

        /// <summary>
        /// Location that files are persistently stored for this user on this device and installation
        /// </summary>
        public string PersistentStoragePath { get; private set; }

        /// <summary>
        /// Abstraction to the native backup functions of the OS
        /// </summary>
        public IBackupProvider BackupProvider { get; set; }

        /// <summary>
        /// Root SYNOLIO Controller from which all execution commences
        /// </summary>
        public Type MainControllerType => typeof(GarvoTraSyncController);

        /// <summary>
        /// Controller type for helper login, exposed next to MainControllerType.
        /// </summary>
        public Type HelperLoginControllerType => typeof(HelperLoginController);

        /// <summary>
        /// Gets the log manager implementation to use with this mobile client
        /// </summary>
        public ILogManager LogManager { get; private set; }

        /// <summary>
        /// Gets the UI Event Log manager implementation to use with this mobile client
        /// </summary>
        public ILogManager UiEventLogManager { get; private set; }

        /// <summary>
        /// Gets the implementation of IFileManager
        /// </summary>
        public IFileManager FileManager { get; private set; }

        /// <summary>
        /// Gets the instance of a sync manager
        /// </summary>
        public ISyncManager SyncManager { get; private set; }

        /// <summary>
        /// Gets the mobile entity manager
        /// </summary>
        public IMobileEntityManager EntityManager { get; private set; }

        /// <summary>
        /// Get the request manager
        /// </summary>
        public IRequestManager RequestManager { get; private set; }

        /// <summary>
        /// Gets the SYNOLIO controller manager
        /// </summary>
        public IControllerManager ControllerManager { get; private set; }

        /// <summary>
        /// Gets a hardware integration service for dog-bin lift events via TCP/IP
        /// </summary>
        public IHardwareIntegrationManager HardwareIntegrationManager { get; private set; }

        /// <summary>
        /// StartRtspManager sets it and StopRtspManager sets it back to null.
        /// </summary>
        public IRtspManager RtspManager { get; private set; }

        /// <summary>
        /// Gets a service for manipulating image capture, resizing and consumption.
        /// </summary>
        public IImageService ImageService { get; protected set; }

        /// <summary>
        ///Versioning files
        /// </summary>
        public IVersioningHandler VersioningHandler { get; protected set; }

        /// <summary>
        /// Gets the client update manager
        /// </summary>
        public IClientUpdateManager ClientUpdateManager { get; protected set; }

        /// <summary>
        /// Gets the secure token storage
        /// </summary>
        public ISecureTokenStorage TokenStorage => loginTokenStorage;

        /// <summary>
        /// Device service supplied at construction; Reload hands it the device GUID through
        /// SetDeviceId.
        /// </summary>
        public IDeviceService DeviceService { get; set; }

        /// <summary>
        /// Controller type for the final sync step, exposed next to MainControllerType.
        /// </summary>
        public Type FinalSyncController => typeof(FinalSyncController);

        /// <summary>
        /// Connectivity service supplied at construction; StartRtspManager also hands it to each
        /// new RtspManager.
        /// </summary>
        public IConnectivityService ConnectivityService => _connectivityService;
        /// <summary>
        /// InitializeSqlDataAndTokenStorage creates this for each user, and TokenStorage exposes
        /// it. It supplies the encryption key for the SQLite string encryptor.
        /// </summary>
        protected SecureTokenStorage loginTokenStorage;

        #endregion

        #region Constructors


        /// <summary>
        /// Basic constructor that requires broadcast framework
        /// </summary>
        /// <param name="broadcastController">Broadcast controller</param>
        /// <param name="backupProvider">Native backup provider abstraction</param>
        public GarvoTraBootstrapper(IBroadcastController broadcastController, IBackupProvider backupProvider, string persistentStoragePath, string workingDirectory, Assembly platformFrameworkAsm, Assembly applicationViewsAsm, IConnectivityService connectivityService, IDeviceService deviceInfo, ISystemConfigurationProvider systemConfigurationProvider, ISecureStorage secureStorage, IRemoteCommandProcessor remoteCommandProcessor) : base(broadcastController)
        {
            // The constructor only stores its collaborators and builds the versioning handler.
            // Configuration, log and file work is left to Reload, so the instance is not usable
            // for sync until Reload has run.
            PersistentStoragePath = persistentStoragePath;

            _workingDirectory = workingDirectory;
            _platformFrameworkAsm = platformFrameworkAsm;
            _applicationViewsAsm = applicationViewsAsm;
            _connectivityService = connectivityService;

            BackupProvider = backupProvider;

            // Created here so that the post-update step in Reload can use it on the very first
            // Reload.
            VersioningHandler = new GarvoTraVersioningHandler(broadcastController);

            // Starts the active directory at the constructor value, so GetWorkingDirectory returns
            // a usable path before Reload(string) or the demo switch redirects it.
            _activeWorkingDirectory = _workingDirectory;
            DeviceService = deviceInfo;
            this.secureStorage = secureStorage;
            this.remoteCommandProcessor = remoteCommandProcessor;
            this.systemConfigurationProvider = systemConfigurationProvider;
        }

        #endregion

        #region Public Methods
        /// <summary>
        /// Initializes the local SQLite database and sets up the user data manager.
        /// </summary>
        /// <param name="username">The username of the user for whom to initialize the SQL data manager.</param>
        /// <param name="validatedPassword">The validated password for the user.</param>
        /// <param name="loginToken">The login token used for authentication.</param>
        /// <param name="isOffline">Indicates whether the application is running in offline mode. Default is false.</param>
        /// <returns>A task representing the asynchronous operation.</returns>
        /// <remarks>
        /// This method performs the following tasks:
        /// 1. Ensures the secure storage directory exists.
        /// 2. Initializes the SecureTokenStorage for the user.
        /// 3. Creates and sets up the SQLiteLocalDataManager with the appropriate string encryptor.
        /// 4. Re-encrypts the data when the user's tables are encrypted.
        /// 5. Updates the user configuration record in the database.
        /// </remarks>
        public async Task InitializeSqlDataAndTokenStorage(string username, string validatedPassword, string loginToken, bool isOffline = false)
        {
            // Creates the backup provider's persistent storage folder if needed, because the
            // SQLite file is placed directly inside it. This folder comes from
            // BackupProvider.InternalAppStorage, not from the PersistentStoragePath property that
            // FileManager and CheckUpdateRequired use.
            if (!Directory.Exists(BackupProvider.InternalAppStorage.PersistentStoragePath))
            {
                Directory.CreateDirectory(BackupProvider.InternalAppStorage.PersistentStoragePath);
            }

            // Each call replaces loginTokenStorage with a new instance bound to this username and
            // password. The key it returns is the one given to the encryptor for the
            // tables-encrypted and tables-decrypted states below.
            loginTokenStorage = new SecureTokenStorage(secureStorage, username, validatedPassword);
            var localDataKey = await loginTokenStorage.GetEncryptionKey();
            // Now initialise the sql data manager
            ISQLiteStorage sqliteStorage = new SQLiteStorage(Path.Combine(BackupProvider.InternalAppStorage.PersistentStoragePath, "SYNOLIO.db"));
            // The data manager is built before its StringEncryptor is chosen, because its
            // CurrentUserTableEncryptionState decides which encryptor to attach. It is also given
            // ApplicationVersion, which Reload sets.
            userDataManager = new SQLiteLocalDataManager(broadcastController: BroadcastController, dbStorage: sqliteStorage, username: username, applicationVersion: ApplicationVersion);
            // Immediately work out the user state and take action against this....
            switch (userDataManager.CurrentUserTableEncryptionState)
            {
                // Tables already encrypted: an encryptor keyed with the user's key is attached
                // first, then ReEncryptData is awaited, so the override receives a data manager
                // that already has that encryptor.
                case TableEncryptionStateEnum.TablesEncrypted:
                    userDataManager.StringEncryptor = new PassThroughWhenNoKeyEncryptor(new SensitiveDataStringEncryptor(localDataKey, new AESEncryptionProvider()));
                    await ReEncryptData(userDataManager);
                    break;
                // Tables currently decrypted: the same keyed encryptor is attached, but no
                // re-encryption pass runs.
                case TableEncryptionStateEnum.TablesDecrypted:
                    userDataManager.StringEncryptor = new PassThroughWhenNoKeyEncryptor(new SensitiveDataStringEncryptor(localDataKey, new AESEncryptionProvider()));
                    break;
                // Schema out of date, or no user record yet: the encryptor is built with
                // string.Empty instead of the key from token storage.
                case TableEncryptionStateEnum.SchemaOutOfDate:
                case TableEncryptionStateEnum.UserNotFound:
                    userDataManager.StringEncryptor = new PassThroughWhenNoKeyEncryptor(new SensitiveDataStringEncryptor(string.Empty, new AESEncryptionProvider()));
                    break;
            }

            // Runs after the switch and after any awaited ReEncryptData, for the same username
            // that the data manager was created with.
            userDataManager.UpdateUserConfigurationRecord(username);
        }


        /// <summary>
        /// Hook that does nothing in this class and returns an already completed task. Subclasses
        /// override it to act on a user whose tables are found encrypted, and
        /// InitializeSqlDataAndTokenStorage awaits it before updating the user configuration
        /// record.
        /// </summary>
        protected virtual Task ReEncryptData(ISQLiteLocalDataManager dataManager) { return Task.FromResult(true) ; }


        #endregion

        #region Private Methods

        /// <summary>
        /// Checks the credentials against the server using a throw-away token, and makes that token
        /// the configuration's AuthenticationToken only when the check succeeds. Item1 is the
        /// success flag. On failure the returned tuple keeps Item3 from the server check and
        /// replaces Item2 with an empty string. Any exception is broadcast and rethrown as
        /// LoginNetworkErrorException, so callers handle a single exception type. It needs Reload
        /// first for _encryptor, _serverAddress, DeviceName and DeviceFriendlyName.
        /// </summary>
        public Tuple<bool, string, int> AllowUserLogin(string username, string password)
        {
            // Both the token construction and the server check sit inside the try, so a failure in
            // either ends in LoginNetworkErrorException.
            try
            {
                // create new authtoken
                var tempAuthToken = new AuthenticationToken(username, password, _encryptor);

                // The device GUID and friendly name set by Reload are sent with the login check.
                var loginResult = WcfUtils.CanLoginWithToken(tempAuthToken, _serverAddress, DeviceName, DeviceFriendlyName);

                //Set the configuration authentication token if login is succeded
                if (loginResult.Item1)
                {
                    // Only a successful check replaces the configuration's token, so a failed
                    // attempt leaves the previously stored token in place.
                    GarvoTraConfigurationCollection.Instance.AuthenticationToken = tempAuthToken;
                    return loginResult;
                }

                // Failure result. For example, a check that returns (false, "text", 3) comes back
                // to the caller as (false, "", 3).
                return new Tuple<bool, string, int>(false, string.Empty, loginResult.Item3);
            }
            catch (WebException webException)
            {
                // WebException is caught before the general handler so that network failures get a
                // message of their own. Both paths broadcast the original exception inside the
                // notification before throwing, and that broadcast is where its details are passed
                // on.
                Broadcast(new NotificationMessage(string.Format(strings.Exception_CouldntVerifyCredentials, webException.Message), webException));
                throw new LoginNetworkErrorException("Could not logon as network not there");
            }
            catch (Exception e)
            {
                Broadcast(new NotificationMessage(string.Format(strings.Exception_CouldntVerifyCredentials, e.Message), e));
                // Covers every other exception, including any raised inside the login check, and
                // copies its message into the text of the new exception.
                throw new LoginNetworkErrorException("Could not logon due to " + e.Message);
            }
        }

        /// <summary>
        /// Builds every entity handler for the signed-in user and registers it with SyncManager, in
        /// a fixed order, broadcasting a notification and a progress step before each one.
        /// Configuration flags read at the start decide which optional groups are included. It
        /// relies on Reload for SyncManager, _serverAddress, DeviceName, _encryptor and
        /// ApplicationVersion, and on InitializeSqlDataAndTokenStorage for userDataManager. Each
        /// call builds fresh handler instances and registers them on the current SyncManager.
        /// </summary>
        public void RegisterEntityHandlers(string username, string password, int? routeId = null)
        {
            // These flags are read once, so a configuration change made while registration runs
            // does not affect this pass; some later handlers read SendOutboundItemsIndividually
            // again directly.
            var sendSeparately = GarvoTraConfigurationCollection.Instance.SendOutboundItemsIndividually;
            var storeRouteSegmentsInSingleFile = GarvoTraConfigurationCollection.Instance.StoreRouteSegmentsInSingleFile;
            var storeRouteRouteSegmentsInSingleFile = GarvoTraConfigurationCollection.Instance.StoreRouteRouteSegmentsInSingleFile;
            var storeCustomerSiteLocationsInSingleFile = GarvoTraConfigurationCollection.Instance.StoreCustomerSiteLocationsInSingleFile;
            var storeRouteVisitsInSingleFile = GarvoTraConfigurationCollection.Instance.StoreRouteVisitsInSingleFile;
            var isNewJobEnabled = GarvoTraConfigurationCollection.Instance.NewOrderEnabled;
            var isStreetSweepingEnabled = GarvoTraConfigurationCollection.Instance.StreetSweeepingRouteSegmentsEnabled;
            var isAdditionalJobEnabled = GarvoTraConfigurationCollection.Instance.AdditionalJobEnabled;
            var isSchedulesEnabled = GarvoTraConfigurationCollection.Instance.IsSchedulesEnabled;
            // Stored in a field rather than a local so that InitializeStopListHandler can later
            // build the stop-list handler with the same credentials.
            authToken = new AuthenticationToken(username, password, _encryptor);
            // Start time for the "#Stats" load-duration notification, which is broadcast after the
            // last handler of the main sequence.
            DateTime startTime = DateTime.UtcNow;
            Broadcast(new NotificationMessage($"#Stats: Load Data Start: {startTime.ToString()}"));
            // Resets progress so this pass numbers its steps 1, 2, 3 and so on, even when the
            // method is called a second time.
            _entityHandlersLoadedCount = 0;

            // The first four handlers (points of interest, vehicles, system configuration,
            // reasons) are registered on every pass, whatever the flags say.
            Broadcast(new NotificationMessage(strings.InitialisingPointOfInterestHandler));
            UpdateProgress();
            SyncManager.RegisterHandler(new PointOfInterestEntityHandler(broadcastController: BroadcastController, dataManager: userDataManager, serverAddress: _serverAddress, deviceName: DeviceName, applicationVersion: ApplicationVersion, authToken: authToken, stringEncrypter: _encryptor),
                                        false);

            Broadcast(new NotificationMessage(strings.InitialisingVehicleHandler));
            UpdateProgress();
            SyncManager.RegisterHandler(new VehicleEntityHandler(broadcastController: BroadcastController, dataManager: userDataManager, serverAddress: _serverAddress, deviceName: DeviceName, applicationVersion: ApplicationVersion, authToken: authToken, stringEncrypter: _encryptor),
                                        false);

            Broadcast(new NotificationMessage(strings.InitialisingSysConfigHandler));
            UpdateProgress();
            SyncManager.RegisterHandler(new InboundWcfEntityHandler<SystemConfigurationEntity>(broadcastController: BroadcastController, dataManager: userDataManager, serverAddress: _serverAddress, deviceName: DeviceName, applicationVersion: ApplicationVersion, authToken: authToken, stringEncrypter: _encryptor, useFileCache: true),
                                        false);

            Broadcast(new NotificationMessage(strings.InitialisingReasonHandler));
            UpdateProgress();
            SyncManager.RegisterHandler(new InboundWcfEntityHandler<ReasonEntity>(broadcastController: BroadcastController, dataManager: userDataManager, serverAddress: _serverAddress, deviceName: DeviceName, applicationVersion: ApplicationVersion, authToken: authToken, stringEncrypter: _encryptor, useFileCache: true),
                                        false);

            // The supplier-site handler is registered only when the configured Bluetooth printer
            // type is Zebra. Other printer types skip this step and its progress increment.
            if (GarvoTraConfigurationCollection.Instance.BluetoothPrinterDeviceType == GarvoTraConfigurationCollection.BluetoothPrinterDeviceTypes.Zebra)
            {
                Broadcast(new NotificationMessage(strings.InitialisingSupplierSiteHandler));
                UpdateProgress();
                SyncManager.RegisterHandler(new MaintainedInboundWcfEntityHandler<SupplierSiteEntity>(broadcastController: BroadcastController, dataManager: userDataManager, serverAddress: _serverAddress, deviceName: DeviceName, applicationVersion: ApplicationVersion, authToken: authToken, stringEncrypter: _encryptor),
                                            false);
            }

            Broadcast(new NotificationMessage(strings.InitialisingDisposalSupplierSiteHandler));
            UpdateProgress();
            SyncManager.RegisterHandler(new MaintainedInboundWcfEntityHandler<DisposalSupplierSiteEntity>(broadcastController: BroadcastController, dataManager: userDataManager, serverAddress: _serverAddress, deviceName: DeviceName, applicationVersion: ApplicationVersion, authToken: authToken, stringEncrypter: _encryptor),
                                        false);

            Broadcast(new NotificationMessage(strings.InitialisingRefuelSupplierSiteHandler));
            UpdateProgress();
            SyncManager.RegisterHandler(new MaintainedInboundWcfEntityHandler<RefuelSupplierSiteEntity>(broadcastController: BroadcastController, dataManager: userDataManager, serverAddress: _serverAddress, deviceName: DeviceName, applicationVersion: ApplicationVersion, authToken: authToken, stringEncrypter: _encryptor),
                                        false);

            Broadcast(new NotificationMessage(strings.InitialisingPaymentTypeHandler));
            UpdateProgress();
            SyncManager.RegisterHandler(new MaintainedInboundWcfEntityHandler<PaymentTypeEntity>(broadcastController: BroadcastController, dataManager: userDataManager, serverAddress: _serverAddress, deviceName: DeviceName, applicationVersion: ApplicationVersion, authToken: authToken, stringEncrypter: _encryptor),
                                        false);

            Broadcast(new NotificationMessage(strings.InitialisingSupplierSiteHandler));
            UpdateProgress();
            SyncManager.RegisterHandler(new MaintainedInboundWcfEntityHandler<UnitOfMeasurement>(broadcastController: BroadcastController, dataManager: userDataManager, serverAddress: _serverAddress, deviceName: DeviceName, applicationVersion: ApplicationVersion, authToken: authToken, stringEncrypter: _encryptor),
                                         false);

            // This group of six inbound handlers (services, customer site locations, service
            // agreements and their customer, site and service links) is added only when
            // NewOrderEnabled is set. With the flag off, the pass takes six fewer progress steps.
            if (isNewJobEnabled)
            {
                Broadcast(new NotificationMessage(strings.InitialisingServiceHandler));
                UpdateProgress();
                SyncManager.RegisterHandler(new InboundWcfEntityHandler<ServiceEntity>(broadcastController: BroadcastController, dataManager: userDataManager, serverAddress: _serverAddress, deviceName: DeviceName, applicationVersion: ApplicationVersion, authToken: authToken, stringEncrypter: _encryptor, useFileCache: true),
                                            false);
                Broadcast(new NotificationMessage(strings.InitialisingCustomerSiteLocationHandler));
                UpdateProgress();
                SyncManager.RegisterHandler(new InboundWcfEntityHandler<CustomerSiteLocationEntity>(broadcastController: BroadcastController, dataManager: userDataManager, serverAddress: _serverAddress, deviceName: DeviceName, applicationVersion: ApplicationVersion, authToken: authToken, stringEncrypter: _encryptor, useFileCache: true),
                                            false);
                Broadcast(new NotificationMessage(strings.InitialisingServiceAgreementHandler));
                UpdateProgress();
                SyncManager.RegisterHandler(new InboundWcfEntityHandler<ServiceAgreementEntity>(broadcastController: BroadcastController, dataManager: userDataManager, serverAddress: _serverAddress, deviceName: DeviceName, applicationVersion: ApplicationVersion, authToken: authToken, stringEncrypter: _encryptor, useFileCache: true),
                                             false);

                Broadcast(new NotificationMessage(strings.InitialisingCustomerServiceAgreementHandler));
                UpdateProgress();
                SyncManager.RegisterHandler(new InboundWcfEntityHandler<CustomerServiceAgreementEntity>(broadcastController: BroadcastController, dataManager: userDataManager, serverAddress: _serverAddress, deviceName: DeviceName, applicationVersion: ApplicationVersion, authToken: authToken, stringEncrypter: _encryptor, useFileCache: true),
                                            false);

                Broadcast(new NotificationMessage(strings.InitialisingCustomerSiteServiceAgreementHandler));
                UpdateProgress();
                SyncManager.RegisterHandler(new InboundWcfEntityHandler<CustomerSiteCustomerServiceAgreementEntity>(broadcastController: BroadcastController, dataManager: userDataManager, serverAddress: _serverAddress, deviceName: DeviceName, applicationVersion: ApplicationVersion, authToken: authToken, stringEncrypter: _encryptor, useFileCache: true),
                                            false);

                Broadcast(new NotificationMessage(strings.InitialisingServiceAgreementServiceHandler));
                UpdateProgress();
                SyncManager.RegisterHandler(new InboundWcfEntityHandler<ServiceAgreementServiceEntity>(broadcastController: BroadcastController, dataManager: userDataManager, serverAddress: _serverAddress, deviceName: DeviceName, applicationVersion: ApplicationVersion, authToken: authToken, stringEncrypter: _encryptor, useFileCache: true),
                                            false);
            }

            Broadcast(new NotificationMessage(strings.InitialisingRouteHandler));
            UpdateProgress();
            // The route handler takes its route id from the configured HelperLogin_RouteId, not
            // from the routeId parameter. It is registered with true as the second argument, as
            // are the route messaging, route job, route visit, collection route and schedule
            // handlers.
            SyncManager.RegisterHandler(new RouteEntityHandler(broadcastController: BroadcastController, dataManager: userDataManager, serverAddress: _serverAddress, deviceName: DeviceName, applicationVersion: ApplicationVersion, authToken: authToken, sendSeparately: sendSeparately, stringEncrypter: this._encryptor, routeId: GarvoTraConfigurationCollection.Instance.HelperLogin_RouteId),
                                        true);

            // The two route segment handlers are added only when street sweeping route segments
            // are enabled.
            if (isStreetSweepingEnabled)
            {
                Broadcast(new NotificationMessage(strings.InitialisingRouteRouteSegmentHandler));
                UpdateProgress();
                SyncManager.RegisterHandler(new InboundWcfEntityHandler<RouteRouteSegmentEntity>(broadcastController: BroadcastController, dataManager: userDataManager, serverAddress: _serverAddress, deviceName: DeviceName, applicationVersion: ApplicationVersion, authToken: authToken, stringEncrypter: _encryptor, useFileCache: true),
                                            false);
                Broadcast(new NotificationMessage(strings.InitialisingRouteSegmentHandler));
                UpdateProgress();
                SyncManager.RegisterHandler(new InboundWcfEntityHandler<RouteSegmentEntity>(broadcastController: BroadcastController, dataManager: userDataManager, serverAddress: _serverAddress, deviceName: DeviceName, applicationVersion: ApplicationVersion, authToken: authToken, stringEncrypter: _encryptor, useFileCache: true),
                                            false);
            }

            // Register a message handler for route messaging
            Broadcast(new NotificationMessage(strings.InitialisingRouteMessagingHandler));
            UpdateProgress();
            SyncManager.RegisterHandler(new MessageEntityHandler<RouteMessageEntity>(broadcastController: BroadcastController, dataManager: userDataManager, serverAddress: _serverAddress, deviceName: DeviceName, applicationVersion: ApplicationVersion, authToken: authToken, sendSeparately: sendSeparately, stringEncrypter: this._encryptor),
                        true);

            // This step and the next each broadcast and count progress only, while their handlers
            // are just constructed; their registration happens further down.
            Broadcast(new NotificationMessage(string.Format(strings.InitialisingEntityHandler, typeof(RouteVisitEntity).Name)));
            UpdateProgress();

            // The lift event handler is created here, with autoSend set to false, but is
            // registered last, after the outbound trail handler. Before that it is handed to the
            // route visit handler, which therefore holds it before SyncManager does.
            var liftEventHandler = new LiftEventEntityHandler(broadcastController: BroadcastController, dataManager: userDataManager, serverAddress: _serverAddress, deviceName: DeviceName, applicationVersion: ApplicationVersion, authToken: authToken, sendSeparately: GarvoTraConfigurationCollection.Instance.SendOutboundItemsIndividually, stringEncrypter: _encryptor, autoSend: false);

            // Beyond the shared arguments, the route visit handler gets the username, the lift
            // event handler, the configuration singleton and the system configuration provider.
            var routeVisitHandler = new RouteVisitEntityHandler(broadcastController: BroadcastController, dataManager: userDataManager, serverAddress: _serverAddress, deviceName: DeviceName, applicationVersion: ApplicationVersion, authToken: authToken, stringEncrypter: this._encryptor, username: username, liftEventHandler: liftEventHandler, garvoTraConfigurationCollection: GarvoTraConfigurationCollection.Instance, systemConfigurationProvider: systemConfigurationProvider);

            Broadcast(new NotificationMessage(string.Format(strings.InitialisingEntityHandler, typeof(RouteJobEntity).Name)));
            UpdateProgress();
            // Built ahead of registration because the collection route handler below takes this
            // instance as its routeJobHandler.
            var routeJobHandler = new RouteJobEntityHandler(broadcastController: BroadcastController, dataManager: userDataManager, serverAddress: _serverAddress, deviceName: DeviceName, applicationVersion: ApplicationVersion, authToken: authToken, sendSeparately: GarvoTraConfigurationCollection.Instance.SendOutboundItemsIndividually, stringEncrypter: _encryptor, username: username);

            Broadcast(new NotificationMessage(string.Format(strings.InitialisingEntityHandler, typeof(RouteExclusionEntity).Name)));
            UpdateProgress();
            SyncManager.RegisterHandler(new RouteExclusionEntityHandler(broadcastController: BroadcastController, dataManager: userDataManager, serverAddress: _serverAddress, deviceName: DeviceName, applicationVersion: ApplicationVersion, authToken: authToken, stringEncrypter: _encryptor),
                            false);

            Broadcast(new NotificationMessage(string.Format(strings.InitialisingEntityHandler, typeof(CollectionRouteEntity).Name)));
            UpdateProgress();
            // The job and visit handlers are registered before the collection route handler that
            // references them, and all three are registered with true.
            SyncManager.RegisterHandler(routeJobHandler, true);
            SyncManager.RegisterHandler(routeVisitHandler, true);
            SyncManager.RegisterHandler(new CollectionRouteHandler<CollectionRouteEntity, RouteVisitEntity, RouteJobEntity>(broadcastController: BroadcastController, dataManager: userDataManager, serverAddress: _serverAddress, deviceName: DeviceName, applicationVersion: ApplicationVersion, authToken: authToken, sendSeparately: GarvoTraConfigurationCollection.Instance.SendOutboundItemsIndividually, stringEncrypter: this._encryptor, routeVisitHandler: routeVisitHandler, routeJobHandler: routeJobHandler, username: username),
                            true);

            Broadcast(new NotificationMessage(string.Format(strings.InitialisingEntityHandler, typeof(WorkItemActionBarButtonEntity).Name)));
            UpdateProgress();
            SyncManager.RegisterHandler(new MaintainedInboundWcfEntityHandler<WorkItemActionBarButtonEntity>(broadcastController: BroadcastController, dataManager: userDataManager, serverAddress: _serverAddress, deviceName: DeviceName, applicationVersion: ApplicationVersion, authToken: authToken, stringEncrypter: _encryptor),
                                        false);
            // Schedule group: the job handler is built first and passed as jobHandler to the
            // schedule handler, then both are registered, job handler first. The whole group,
            // including its two progress steps, is skipped when schedules are disabled.
            if (isSchedulesEnabled)
            {
                var collectionJobHandler = new CollectionJobEntityHandler(broadcastController: BroadcastController, dataManager: userDataManager, serverAddress: _serverAddress, deviceName: DeviceName, applicationVersion: ApplicationVersion, authToken: authToken, sendSeparately: GarvoTraConfigurationCollection.Instance.SendOutboundItemsIndividually, stringEncrypter: _encryptor);
                Broadcast(new NotificationMessage(strings.InitialisingJobHandler));
                UpdateProgress();

                var collectScheduleHandler = new ScheduleEntityHandler<CollectionScheduleEntity, CollectionJobEntity>(broadcastController: BroadcastController, dataManager: userDataManager, serverAddress: _serverAddress, deviceName: DeviceName, applicationVersion: ApplicationVersion, authToken: authToken, sendSeparately: GarvoTraConfigurationCollection.Instance.SendOutboundItemsIndividually, stringEncrypter: this._encryptor, jobHandler: collectionJobHandler);
                Broadcast(new NotificationMessage(strings.InitialisingCollectionScheduleHandler));
                UpdateProgress();

                SyncManager.RegisterHandler(collectionJobHandler, true);
                SyncManager.RegisterHandler(collectScheduleHandler, true);
            }

            Broadcast(new NotificationMessage(strings.InitialisingJobRepositionHandler));
            UpdateProgress();
            // Every outbound handler in this method passes useFileCache false, while most inbound
            // ones above pass true. sendSeparately is the flag read at the start of the method.
            SyncManager.RegisterHandler(new OutboundWcfEntityHandler<JobRepositionEntity>(broadcastController: BroadcastController, dataManager: userDataManager, serverAddress: _serverAddress, deviceName: DeviceName, applicationVersion: ApplicationVersion, authToken: authToken, sendSeparately: sendSeparately, stringEncrypter: this._encryptor, useFileCache: false),
                       false);

            Broadcast(new NotificationMessage(strings.InitialisingSysUserBreakHandler));
            UpdateProgress();
            SyncManager.RegisterHandler(new OutboundWcfEntityHandler<SysUserBreakEntity>(broadcastController: BroadcastController, dataManager: userDataManager, serverAddress: _serverAddress, deviceName: DeviceName, applicationVersion: ApplicationVersion, authToken: authToken, sendSeparately: sendSeparately, stringEncrypter: this._encryptor, useFileCache: false),
                        false);

            Broadcast(new NotificationMessage(strings.InitialisingScheduleMessagingHandler));
            UpdateProgress();
            SyncManager.RegisterHandler(new MessageEntityHandler<ScheduleMessageEntity>(broadcastController: BroadcastController, dataManager: userDataManager, serverAddress: _serverAddress, deviceName: DeviceName, applicationVersion: ApplicationVersion, authToken: authToken, sendSeparately: sendSeparately, stringEncrypter: this._encryptor),
                        false);

            Broadcast(new NotificationMessage(strings.InitialisingDisposalTripHandler));
            UpdateProgress();
            // Disposal trips are registered with autoSend false, like the lift event and vehicle
            // check handlers.
            SyncManager.RegisterHandler(new DisposalTripEntityHandler(broadcastController: BroadcastController, dataManager: userDataManager, serverAddress: _serverAddress, deviceName: DeviceName, applicationVersion: ApplicationVersion, authToken: authToken, sendSeparately: sendSeparately, stringEncrypter: this._encryptor, autoSend: false),
                        false);

            Broadcast(new NotificationMessage(strings.InitialisingMiscTimeSinkHandler));
            UpdateProgress();
            SyncManager.RegisterHandler(new OutboundWcfEntityHandler<MiscTimeSinkEntity>(broadcastController: BroadcastController, dataManager: userDataManager, serverAddress: _serverAddress, deviceName: DeviceName, applicationVersion: ApplicationVersion, authToken: authToken, sendSeparately: sendSeparately, stringEncrypter: this._encryptor, useFileCache: false),
                        false);

            Broadcast(new NotificationMessage(strings.InitialisingRefuelEventHandler));
            UpdateProgress();
            SyncManager.RegisterHandler(new OutboundWcfEntityHandler<RefuelEventEntity>(broadcastController: BroadcastController, dataManager: userDataManager, serverAddress: _serverAddress, deviceName: DeviceName, applicationVersion: ApplicationVersion, authToken: authToken, sendSeparately: sendSeparately, stringEncrypter: this._encryptor, useFileCache: false),
                        false);

            Broadcast(new NotificationMessage(strings.InitialisingRoadBlockageHandler));
            UpdateProgress();
            SyncManager.RegisterHandler(new OutboundWcfEntityHandler<RoadBlockageEntity>(broadcastController: BroadcastController, dataManager: userDataManager, serverAddress: _serverAddress, deviceName: DeviceName, applicationVersion: ApplicationVersion, authToken: authToken, sendSeparately: sendSeparately, stringEncrypter: this._encryptor, useFileCache: false),
                        false);

            Broadcast(new NotificationMessage(strings.InitialisingTravelTimeHandler));
            UpdateProgress();
            SyncManager.RegisterHandler(new OutboundWcfEntityHandler<TravelTimeEntity>(broadcastController: BroadcastController, dataManager: userDataManager, serverAddress: _serverAddress, deviceName: DeviceName, applicationVersion: ApplicationVersion, authToken: authToken, sendSeparately: sendSeparately, stringEncrypter: this._encryptor, useFileCache: false),
                        false);

            // The price handler is added only when additional jobs are enabled.
            if (isAdditionalJobEnabled)
            {
                Broadcast(new NotificationMessage(strings.InitialisingServiceAgreementPriceHandler));
                UpdateProgress();
                SyncManager.RegisterHandler(new InboundWcfEntityHandler<ServiceAgreementPriceEntity>(broadcastController: BroadcastController, dataManager: userDataManager, serverAddress: _serverAddress, deviceName: DeviceName, applicationVersion: ApplicationVersion, authToken: authToken, stringEncrypter: _encryptor, useFileCache: true),
                                            false);
            }

            Broadcast(new NotificationMessage(strings.InitialisingSiteOrderHandler));
            UpdateProgress();
            SyncManager.RegisterHandler(new OutboundWcfEntityHandler<SiteOrderEntity>(broadcastController: BroadcastController, dataManager: userDataManager, serverAddress: _serverAddress, deviceName: DeviceName, applicationVersion: ApplicationVersion, authToken: authToken, sendSeparately: sendSeparately, stringEncrypter: this._encryptor, useFileCache: false),
                        false);

            Broadcast(new NotificationMessage(strings.InitialisingServiceAgreementPricesForNewJobsHandler));
            UpdateProgress();
            SyncManager.RegisterHandler(new OutboundWcfEntityHandler<ServiceAgreementPricesForNewJobsEntity>(broadcastController: BroadcastController, dataManager: userDataManager, serverAddress: _serverAddress, deviceName: DeviceName, applicationVersion: ApplicationVersion, authToken: authToken, sendSeparately: sendSeparately, stringEncrypter: this._encryptor, useFileCache: false),
                        false);

            Broadcast(new NotificationMessage(strings.InitialisingCustomerSiteManifestMaterialProfileHandler));
            UpdateProgress();
            SyncManager.RegisterHandler(new InboundWcfEntityHandler<CustomerSiteManifestMaterialProfileEntity>(broadcastController: BroadcastController, dataManager: userDataManager, serverAddress: _serverAddress, deviceName: DeviceName, applicationVersion: ApplicationVersion, authToken: authToken, stringEncrypter: _encryptor, useFileCache: true),
                                        false);

            Broadcast(new NotificationMessage(strings.InitialisingManifestlabelHandler));
            UpdateProgress();
            // Manifest labels use a two-way handler that is given both the sendSeparately flag and
            // useFileCache true, unlike the outbound handlers around it.
            SyncManager.RegisterHandler(new TwoWayWcfEntityHandler<ManifestLabelEntity>(broadcastController: BroadcastController, dataManager: userDataManager, serverAddress: _serverAddress, deviceName: DeviceName, applicationVersion: ApplicationVersion, authToken: authToken, sendSeparately: sendSeparately, stringEncrypter: this._encryptor, useFileCache: true),
                        false);

            Broadcast(new NotificationMessage(strings.InitialisingContainerTypeHandler));
            UpdateProgress();
            SyncManager.RegisterHandler(new ContainerTypeEntityHandler(broadcastController: BroadcastController, dataManager: userDataManager, serverAddress: _serverAddress, deviceName: DeviceName, applicationVersion: ApplicationVersion, authToken: authToken, stringEncrypter: this._encryptor),
                                        false);

            Broadcast(new NotificationMessage(strings.InitialisingContainerJobDetailHandler));
            UpdateProgress();
            // The detail handler is built before the job handler because ContainerJobEntityHandler
            // takes it as containerJobDetailHandler. Both are then registered with false, job
            // handler first.
            var containerDetailHandler = new StatusAwareTwoWayWcfEntityHandler<ContainerJobDetailEntity>(broadcastController: BroadcastController, dataManager: userDataManager, serverAddress: _serverAddress, deviceName: DeviceName, applicationVersion: ApplicationVersion, authToken: authToken, sendSeparately: GarvoTraConfigurationCollection.Instance.SendOutboundItemsIndividually, stringEncrypter: this._encryptor);

            Broadcast(new NotificationMessage(strings.InitialisingContainerJobHandler));
            UpdateProgress();
            var containerJobHandler = new ContainerJobEntityHandler(broadcastController: BroadcastController, dataManager: userDataManager, serverAddress: _serverAddress, deviceName: DeviceName, applicationVersion: ApplicationVersion, authToken: authToken, sendSeparately: GarvoTraConfigurationCollection.Instance.SendOutboundItemsIndividually, stringEncrypter: _encryptor, containerJobDetailHandler: containerDetailHandler);

            SyncManager.RegisterHandler(containerJobHandler, false);
            SyncManager.RegisterHandler(containerDetailHandler, false);

            Broadcast(new NotificationMessage(string.Format(strings.InitialisingEntityHandler, typeof(VehicleCheckEntity).Name)));
            UpdateProgress();
            SyncManager.RegisterHandler(new VehicleCheckEntityHandler(broadcastController: BroadcastController, dataManager: userDataManager, serverAddress: _serverAddress, deviceName: DeviceName, applicationVersion: ApplicationVersion, authToken: authToken, sendSeparately: sendSeparately, stringEncrypter: this._encryptor, autoSend: false),
                        false);

            Broadcast(new NotificationMessage(strings.InitialisingPictureHandler));
            UpdateProgress();
            SyncManager.RegisterHandler(new OutboundWcfEntityHandler<PictureEntity>(broadcastController: BroadcastController, dataManager: userDataManager, serverAddress: _serverAddress, deviceName: DeviceName, applicationVersion: ApplicationVersion, authToken: authToken, sendSeparately: sendSeparately, stringEncrypter: this._encryptor, useFileCache: false),
                        false);

            Broadcast(new NotificationMessage(strings.InitialisingContainerScheduleHandler));
            UpdateProgress();
            // The container schedule handler reuses containerJobHandler as its jobHandler, so it
            // must come after that handler has been created.
            SyncManager.RegisterHandler(new ScheduleEntityHandler<ContainerScheduleEntity, ContainerJobEntity>(broadcastController: BroadcastController, dataManager: userDataManager, serverAddress: _serverAddress, deviceName: DeviceName, applicationVersion: ApplicationVersion, authToken: authToken, sendSeparately: GarvoTraConfigurationCollection.Instance.SendOutboundItemsIndividually, stringEncrypter: this._encryptor, jobHandler: containerJobHandler),
                        true);

            Broadcast(new NotificationMessage(strings.InitialisingContainerTypeAssociationHandler));
            UpdateProgress();
            SyncManager.RegisterHandler(new MaintainedInboundWcfEntityHandler<ContainerTypeAssociationEntity>(broadcastController: BroadcastController, dataManager: userDataManager, serverAddress: _serverAddress, deviceName: DeviceName, applicationVersion: ApplicationVersion, authToken: authToken, stringEncrypter: _encryptor),
                                        false);

            Broadcast(new NotificationMessage(strings.InitialisingTipLocationHandler));
            UpdateProgress();
            SyncManager.RegisterHandler(new MaintainedInboundWcfEntityHandler<TipLocationEntity>(broadcastController: BroadcastController, dataManager: userDataManager, serverAddress: _serverAddress, deviceName: DeviceName, applicationVersion: ApplicationVersion, authToken: authToken, stringEncrypter: _encryptor),
                                        false);

            Broadcast(new NotificationMessage(string.Format(strings.InitialisingEntityHandler, typeof(MaterialEntity).Name)));
            UpdateProgress();
            SyncManager.RegisterHandler(new MaintainedInboundWcfEntityHandler<MaterialEntity>(broadcastController: BroadcastController, dataManager: userDataManager, serverAddress: _serverAddress, deviceName: DeviceName, applicationVersion: ApplicationVersion, authToken: authToken, stringEncrypter: _encryptor),
                                        false);

            Broadcast(new NotificationMessage(string.Format(strings.InitialisingEntityHandler, typeof(ActionEntity).Name)));
            UpdateProgress();
            SyncManager.RegisterHandler(new MaintainedInboundWcfEntityHandler<ActionEntity>(broadcastController: BroadcastController, dataManager: userDataManager, serverAddress: _serverAddress, deviceName: DeviceName, applicationVersion: ApplicationVersion, authToken: authToken, stringEncrypter: _encryptor),
                                        false);

            Broadcast(new NotificationMessage(string.Format(strings.InitialisingEntityHandler, typeof(VehicleSafetyCheckEntity).Name)));
            UpdateProgress();
            SyncManager.RegisterHandler(new MaintainedInboundWcfEntityHandler<VehicleSafetyCheckEntity>(broadcastController: BroadcastController, dataManager: userDataManager, serverAddress: _serverAddress, deviceName: DeviceName, applicationVersion: ApplicationVersion, authToken: authToken, stringEncrypter: _encryptor),
                                        false);

            Broadcast(new NotificationMessage(string.Format(strings.InitialisingEntityHandler, typeof(SysUserEntity).Name)));
            UpdateProgress();
            SyncManager.RegisterHandler(new MaintainedInboundWcfEntityHandler<SysUserEntity>(broadcastController: BroadcastController, dataManager: userDataManager, serverAddress: _serverAddress, deviceName: DeviceName, applicationVersion: ApplicationVersion, authToken: authToken, stringEncrypter: _encryptor),
                                        false);

            Broadcast(new NotificationMessage(string.Format(strings.InitialisingEntityHandler, typeof(ManifestContainerTypeEntity).Name)));
            UpdateProgress();
            SyncManager.RegisterHandler(new MaintainedInboundWcfEntityHandler<ManifestContainerTypeEntity>(broadcastController: BroadcastController, dataManager: userDataManager, serverAddress: _serverAddress, deviceName: DeviceName, applicationVersion: ApplicationVersion, authToken: authToken, stringEncrypter: _encryptor),
                                        false);

            Broadcast(new NotificationMessage(string.Format(strings.InitialisingEntityHandler, typeof(DeviceWorkStatusEntity).Name)));
            UpdateProgress();
            SyncManager.RegisterHandler(new OutboundWcfEntityHandler<DeviceWorkStatusEntity>(broadcastController: BroadcastController, dataManager: userDataManager, serverAddress: _serverAddress, deviceName: DeviceName, applicationVersion: ApplicationVersion, authToken: authToken, sendSeparately: sendSeparately, stringEncrypter: this._encryptor, useFileCache: false),
                                        false);

            Broadcast(new NotificationMessage(string.Format(strings.InitialisingEntityHandler, typeof(WorkItemExtraEntity).Name)));
            UpdateProgress();
            SyncManager.RegisterHandler(new InboundWcfEntityHandler<WorkItemExtraEntity>(broadcastController: BroadcastController, dataManager: userDataManager, serverAddress: _serverAddress, deviceName: DeviceName, applicationVersion: ApplicationVersion, authToken: authToken, stringEncrypter: _encryptor, useFileCache: true),
                                        false);

            Broadcast(new NotificationMessage(string.Format(strings.InitialisingEntityHandler, typeof(WorkItemAppliedExtraEntity).Name)));
            UpdateProgress();
            SyncManager.RegisterHandler(new OutboundWcfEntityHandler<WorkItemAppliedExtraEntity>(broadcastController: BroadcastController, dataManager: userDataManager, serverAddress: _serverAddress, deviceName: DeviceName, applicationVersion: ApplicationVersion, authToken: authToken, sendSeparately: sendSeparately, stringEncrypter: this._encryptor, useFileCache: false),
                                        false);

            Broadcast(new NotificationMessage(string.Format(strings.InitialisingEntityHandler, typeof(CustomerSiteAuditEntity).Name)));
            UpdateProgress();
            SyncManager.RegisterHandler(new InboundWcfEntityHandler<CustomerSiteAuditEntity>(broadcastController: BroadcastController, dataManager: userDataManager, serverAddress: _serverAddress, deviceName: DeviceName, applicationVersion: ApplicationVersion, authToken: authToken, stringEncrypter: _encryptor, useFileCache: true),
                                        false);

            Broadcast(new NotificationMessage(string.Format(strings.InitialisingEntityHandler, typeof(TermsAndConditionsEntity).Name)));
            UpdateProgress();
            SyncManager.RegisterHandler(new InboundWcfEntityHandler<TermsAndConditionsEntity>(broadcastController: BroadcastController, dataManager: userDataManager, serverAddress: _serverAddress, deviceName: DeviceName, applicationVersion: ApplicationVersion, authToken: authToken, stringEncrypter: _encryptor, useFileCache: true),
                                        false);

            Broadcast(new NotificationMessage(string.Format(strings.InitialisingEntityHandler, typeof(ChargeEntity).Name)));
            UpdateProgress();
            SyncManager.RegisterHandler(new MaintainedInboundWcfEntityHandler<ChargeEntity>(broadcastController: BroadcastController, dataManager: userDataManager, serverAddress: _serverAddress, deviceName: DeviceName, applicationVersion: ApplicationVersion, authToken: authToken, stringEncrypter: _encryptor),
                                        false);

            Broadcast(new NotificationMessage(string.Format(strings.InitialisingEntityHandler, typeof(ConsumableEntity).Name)));
            UpdateProgress();
            SyncManager.RegisterHandler(new MaintainedInboundWcfEntityHandler<ConsumableEntity>(broadcastController: BroadcastController, dataManager: userDataManager, serverAddress: _serverAddress, deviceName: DeviceName, applicationVersion: ApplicationVersion, authToken: authToken, stringEncrypter: _encryptor),
                                        false);

            Broadcast(new NotificationMessage(string.Format(strings.InitialisingEntityHandler, typeof(ContainerPartEntity).Name)));
            UpdateProgress();
            SyncManager.RegisterHandler(new MaintainedInboundWcfEntityHandler<ContainerPartEntity>(broadcastController: BroadcastController, dataManager: userDataManager, serverAddress: _serverAddress, deviceName: DeviceName, applicationVersion: ApplicationVersion, authToken: authToken, stringEncrypter: _encryptor),
                                        false);

            Broadcast(new NotificationMessage(string.Format(strings.InitialisingEntityHandler, typeof(ContainerTypeMaterialCombinationEntity).Name)));
            UpdateProgress();
            SyncManager.RegisterHandler(new MaintainedInboundWcfEntityHandler<ContainerTypeMaterialCombinationEntity>(broadcastController: BroadcastController, dataManager: userDataManager, serverAddress: _serverAddress, deviceName: DeviceName, applicationVersion: ApplicationVersion, authToken: authToken, stringEncrypter: _encryptor),
                                        false);

            Broadcast(new NotificationMessage(string.Format(strings.InitialisingEntityHandler, typeof(CustomerMaterialEntity).Name)));
            UpdateProgress();
            SyncManager.RegisterHandler(new InboundWcfEntityHandler<CustomerMaterialEntity>(broadcastController: BroadcastController, dataManager: userDataManager, serverAddress: _serverAddress, deviceName: DeviceName, applicationVersion: ApplicationVersion, authToken: authToken, stringEncrypter: _encryptor, useFileCache: true),
                                        false);

            // This step reuses the generic event notification text for repeat job requests, and
            // the same text appears again for the event handler at the end.
            Broadcast(new NotificationMessage(strings.InitialisingEventHandler));
            UpdateProgress();
            SyncManager.RegisterHandler(new OutboundWcfEntityHandler<RepeatJobRequestEntity>(broadcastController: BroadcastController, dataManager: userDataManager, serverAddress: _serverAddress, deviceName: DeviceName, applicationVersion: ApplicationVersion, authToken: authToken, sendSeparately: sendSeparately, stringEncrypter: this._encryptor, useFileCache: false),
                                        false);

            Broadcast(new NotificationMessage(string.Format(strings.InitialisingEntityHandler, typeof(WasteTransferNoteDocumentEntity).Name)));
            UpdateProgress();
            SyncManager.RegisterHandler(new InboundWcfEntityHandler<WasteTransferNoteDocumentEntity>(broadcastController: BroadcastController, dataManager: userDataManager, serverAddress: _serverAddress, deviceName: DeviceName, applicationVersion: ApplicationVersion, authToken: authToken, stringEncrypter: _encryptor, useFileCache: false),
                                        false);

            Broadcast(new NotificationMessage(strings.InitialisingUserActivityLogHandler));
            UpdateProgress();
            SyncManager.RegisterHandler(new OutboundWcfEntityHandler<UserActivityLogEntity>(broadcastController: BroadcastController, dataManager: userDataManager, serverAddress: _serverAddress, deviceName: DeviceName, applicationVersion: ApplicationVersion, authToken: authToken, sendSeparately: sendSeparately, stringEncrypter: this._encryptor, useFileCache: false),
                                        false);

            Broadcast(new NotificationMessage(strings.InitialisingEventHandler));
            UpdateProgress();
            SyncManager.RegisterHandler(new OutboundWcfEntityHandler<EventEntity>(broadcastController: BroadcastController, dataManager: userDataManager, serverAddress: _serverAddress, deviceName: DeviceName, applicationVersion: ApplicationVersion, authToken: authToken, sendSeparately: sendSeparately, stringEncrypter: this._encryptor, useFileCache: false),
                                        false);

            // The measured duration covers handler construction and registration up to this point.
            // The trail handler and the lift event handler registered after it are not included.
            TimeSpan duration = DateTime.UtcNow - startTime;
            Broadcast(new NotificationMessage($"#Stats: Load Data End : Duration : {duration.ToString()}"));

            // Passes the token just stored in the field. RegisterOutboundEventHandlers rejects a
            // null token with a broadcast and then registers nothing.
            RegisterOutboundEventHandlers(authToken);

            // The lift event handler joins the sync manager only now, after every other handler of
            // this pass.
            SyncManager.RegisterHandler(liftEventHandler, false);
            // Runs once at the very end, so the sync manager's sent queues are cleared only after
            // all handlers of this pass are registered.
            SyncManager.ClearSentQueues();
        }


        /// <summary>
        /// Adds the stop-list handler through SyncManager's dedicated registration call and counts
        /// one progress step. On first use the handler is built with the given routeId and with the
        /// authToken and userDataManager current at that moment, so RegisterEntityHandlers and
        /// InitializeSqlDataAndTokenStorage must already have run. Later calls reuse the cached
        /// instance.
        /// </summary>
        public void RegisterStopListHandler(int routeId)
        {
            Broadcast(new NotificationMessage(strings.InitialisingStopListHandler));
            UpdateProgress();
            if (stopListEntityHandler == null)
            {
                InitializeStopListHandler(routeId);
            }
            SyncManager.RegisterStopListHandler(stopListEntityHandler);
        }

        /// <summary>
        /// Removes the cached handler from SyncManager if one was built, but keeps it cached, so a
        /// later RegisterStopListHandler registers the same instance again with its original route
        /// id.
        /// </summary>
        public void UnRegisterStopListHandler()
        {
            if (stopListEntityHandler != null)
            {
                SyncManager.UnregisterStopListHandler(stopListEntityHandler);
            }
        }

        /// <summary>
        /// Instantiates and registers handlers for a number of commonly-used outbound (from device) types. Custom outbound handlers can also be created/registered programatically with the framework, but
        /// these standard once are predefined as part of any standard SYNOLIO Mobile implementation
        /// </summary>
        /// <param name="authToken">The authentication token to include when communicating with the server-side remote endpoint</param>
        /// <remarks>If the authtoken is null, this method will fail with an assertion broadcast</remarks>
        private void RegisterOutboundEventHandlers(AuthenticationToken authToken)
        {
            // The null guard broadcasts a NotificationMessage that carries an exception, then
            // returns without registering anything; it does not throw.
            if (authToken == null)
            {
                Broadcast(new NotificationMessage(new Exception("Registering authentication handlers with Null AuthenticationToken is not allowed"), "RegisterOutboundEventHandlers"));

                return;
            }

            #region Trail event messages

            // Vehicle trail points are registered only when trailing is enabled in configuration.
            // Unlike the handlers in RegisterEntityHandlers, this one goes through the private
            // RegisterHandler. That method adds it to both EntityManager and SyncManager and skips
            // any manager that already holds a handler of the same type, so repeated calls do not
            // stack trail handlers.
            var isTrailingEnabled = GarvoTraConfigurationCollection.Instance.DeviceLocation_VehicleTrail_Enabled;
            if (isTrailingEnabled)
            {
                RegisterHandler(new OutboundWcfEntityHandler<VehicleTrailEntity>(broadcastController: BroadcastController, dataManager: userDataManager, serverAddress: _serverAddress, deviceName: DeviceName, applicationVersion: ApplicationVersion, authToken: authToken, sendSeparately: GarvoTraConfigurationCollection.Instance.SendOutboundItemsIndividually, stringEncrypter: _encryptor, useFileCache: true));
            }

            #endregion
        }

        /// <summary>
        /// Creates, configures, and registers the standard components required for managing and synchronizing hardware lift events within the mobile client.
        /// </summary>
        /// <remarks>
        /// This method performs the following operations:
        /// <list type="bullet">
        ///     <item>Stops any existing <see cref="HardwareIntegrationManager"/> instance.</item>
        ///     <item>Initializes a local data store using <see cref="LocalDataManager"/>.</item>
        ///     <item>Creates a <see cref="HardwareLiftEventHandler"/>, wraps it as an <see cref="IEntityHandler"/>, and registers it with the entity manager.</item>
        ///     <item>Instantiates a new <see cref="HardwareIntegrationManager"/> with server and identity details from app configuration.</item>
        /// </list>
        /// </remarks>
        public void RegisterHardwareEntityHandlers()
        {
            // Any running integration manager is stopped and dropped first, so calling this again
            // replaces the existing manager rather than adding a second one.
            if (HardwareIntegrationManager != null)
            {
                HardwareIntegrationManager.Stop();
                HardwareIntegrationManager = null;
            }

            // Lift events use a LocalDataManager rooted at PersistentStoragePath, not the per-user
            // SQLite manager, so this method does not need InitializeSqlDataAndTokenStorage to
            // have run.
            ILocalDataManager localDataManager = new LocalDataManager(broadcastController: BroadcastController, persistentStorageRoot: PersistentStoragePath);

            Broadcast(new NotificationMessage(string.Format(strings.InitialisingEntityHandler, typeof(HardwareLiftEventEntity).Name)));
            // The metrics service comes from the LiftProcessorHelper singleton instance.
            var seqHandler = new HardwareLiftEventHandler(BroadcastController, localDataManager, LiftProcessorHelper.Instance.LiftMetricsService);
            // Kept in the field so that StopHardwareIntegrationManager can remove this instance
            // later.
            hardwareLiftEventHandler = seqHandler;
            // RemoveHandler is called with the instance just created, immediately before
            // AddHandler adds that same instance.
            EntityManager.RemoveHandler(hardwareLiftEventHandler);
            EntityManager.AddHandler(hardwareLiftEventHandler);

            // The new handler is the manager's first argument. The identity is the device GUID
            // with the configured domain name appended directly, so DeviceName "d1" and domain
            // "srv" give "d1srv". The location, password and ERP service address come from
            // configuration.
            HardwareIntegrationManager = new HardwareIntegrationManager(seqHandler, BroadcastController, GarvoTraConfigurationCollection.Instance.HardwareServicesLocation, DeviceName + GarvoTraConfigurationCollection.Instance.HardwareIntegrationServerDomainName, GarvoTraConfigurationCollection.Instance.HardwareIntegrationServerUserPassword, GarvoTraConfigurationCollection.Instance.ERPServiceURL);
        }
        /// <summary>
        /// Unregisters the HardwareLiftEventHandler 
        /// </summary>
        public void StopHardwareIntegrationManager()
        {
            // Stops and drops the manager when one exists. The lift handler is removed from
            // EntityManager, and the field cleared, whether or not a manager was running.
            if (HardwareIntegrationManager != null)
            {
                Broadcast(new NotificationMessage("Stopping HardwareIntegrationManager"));
                HardwareIntegrationManager.Stop();
                HardwareIntegrationManager = null;
            }

            EntityManager.RemoveHandler(hardwareLiftEventHandler);
            Broadcast(new NotificationMessage("HardwareLiftEventHandler is removed..."));
            hardwareLiftEventHandler = null;
        }

        public void StartRtspManager(int? photoCaptureDelay)
        {
            Broadcast(new NotificationMessage("Start RegisterRtspManager"));
            // Each call creates a new RtspManager with the configured DVR RTSP address and the
            // given photo capture delay, and stores it in RtspManager.
            RtspManager = new RtspManager(_connectivityService, GarvoTraConfigurationCollection.Instance.DvrRtspAddress, photoCaptureDelay);
        }

        public void StopRtspManager()
        {
            Broadcast(new NotificationMessage("Start RegisterRtspManager"));
            // Setting the property to null is all this method does to the manager.
            RtspManager = null;
        }

        /// <summary>
        /// Gets the current configuration state for this application
        /// </summary>
        /// <returns>Current configuration implementation</returns>
        public IConfigurationCollection GetConfiguration()
        {
            // Returns the same singleton that every other method in the class reads its settings
            // from.
            return GarvoTraConfigurationCollection.Instance;
        }

        /// <summary>
        /// Allow the ability to relocate the working directory of the mobile client setup
        /// </summary>
        /// <param name="newWorkingDirectory">Location of new working directory, or null for default</param>
        public void Reload(string newWorkingDirectory)
        {
            // A null argument means the constructor's directory, so Reload(null) after
            // Reload("/x") goes back to the original directory. The full Reload that follows then
            // takes configuration, version and device files from the chosen directory.
            _activeWorkingDirectory = newWorkingDirectory ?? _workingDirectory;

            Reload();
        }

        /// <summary>
        /// Performs a full reload of all internal configuration
        /// </summary>
        public void Reload()
        {
            // Ensure working directory exists
            FileUtils.SafeCreateDirectory(_activeWorkingDirectory);

            // Create version tracking information
            ApplicationVersion = GetType().Assembly.GetName().Version.ToString();
            // Create or configure shared client
            if (GarvoTraConfigurationCollection.Instance.IsDataCompressionEnabled)
            {
                // Overridable hook that does nothing in this class and runs before the log manager
                // exists. It is gated on IsDataCompressionEnabled as the configuration stood
                // before this Reload, because configuration is reinitialised further down; on the
                // first Reload that is the singleton's unloaded state.
                ConfigureCompressedHttpRequests();
            }

            // Stack up the log first to a point where we can write runtime exceptions to the same file
            SetupLogManager();
            // First log line of the reload. From here on, ExecuteAndLogError can write failures to
            // the log manager.
            LogManager.LogMessage("GarvoTraBootstrapper: Reloading... LogManager initialised.");
            // The assembly version is parsed back into a Version so it can be compared with the
            // one read from version.lastrun.
            Version currentVersion = Version.Parse(ApplicationVersion);

            // Check if we have been updated and if so run the necessary post update scripts
            if (CheckUpdateRequired(_activeWorkingDirectory, out var lastRunVersion))
            {
                // Reached only when version.lastrun exists and names a version different from the
                // running assembly.
                LogManager.LogMessage($"{nameof(GarvoTraBootstrapper)}.{nameof(Reload)}: Current version '{currentVersion}' is not the same as last run version '{lastRunVersion}'. Running {nameof(VersioningHandler.UpdateWorkingDirectory)}.");
                ExecuteAndLogError(() =>
                {
                    // The versioning handler is asked to update the active working directory from
                    // the last run version to the current one. A failure is logged and rethrown by
                    // ExecuteAndLogError, so Reload stops at this point.
                    VersioningHandler.UpdateWorkingDirectory(_activeWorkingDirectory, lastRunVersion, currentVersion);
                }, "Reload: UpdateWorkingDirectory failed.");
            }

            // Load configuration document
            ExecuteAndLogError(() =>
            {
                // Passing true lets InitialiseConfiguration restore a migrated config or write the
                // template before loading.
                InitialiseConfiguration(true);
            }, "Error occurred during configuration initialisation!");

            // If we're a demo app, then we're running now from the main location as this is the design side (db in assets) - but if we've been copied elsewhere (can happen on
            // reload) we should use the data directory instead provided its the current demo
            if (_isFirstLoad && GarvoTraConfigurationCollection.Instance.IsDemoFeaturesActive)
            {
                // Demo mode on the first load only. For example, an active directory "/data/app"
                // gives "/data/app/AppDemos/__Current__". If that folder exists, it becomes the
                // active directory, and logging and configuration are set up again from it.
                var currentDemoDirectory = Path.Combine(Path.Combine(_activeWorkingDirectory, "AppDemos"), "__Current__");
                if (Directory.Exists(currentDemoDirectory))
                {
                    _activeWorkingDirectory = currentDemoDirectory;
                    // Log setup is run again so that logs follow the new active directory.
                    SetupLogManager();

                    ExecuteAndLogError(() =>
                    {
                        // Passing false skips the migration and template steps, so the demo
                        // folder's application.config is loaded as it stands.
                        InitialiseConfiguration(false);
                    }, "Error occurred during demo configuration initialisation!");
                }
            }

            // Read after configuration, and any demo configuration, has loaded, so these values
            // come from the final active directory.
            ApplicationName = GarvoTraConfigurationCollection.Instance.ApplicationName;
            _serverAddress = GarvoTraConfigurationCollection.Instance.ServerAddress;

            // Initialise opentelemetry
            SetupOpenTelementry();

            // Reload creates a new StringEncryptor each time. Handlers and tokens built before
            // this point keep the reference they were given.
            _encryptor = new StringEncryptor();

            // These framework and application assemblies are scanned by ControllerManager below,
            // together with the two assemblies given to the constructor.
            Assembly coreFrameworkAsm = typeof(ApplicationManager).Assembly;
            Assembly applicationControllerAsm = typeof(GarvoTraBootstrapper).Assembly;

            if (!string.IsNullOrEmpty(PersistentStoragePath))
            {
                var setupWorkingDirectory = Path.Combine(PersistentStoragePath, ApplicationVersion);
                FileManager = new FileManager(broadcastController: BroadcastController, persistentStoragePath: setupWorkingDirectory, workingDirectory: GetWorkingDirectory());

                LogManager.LogMessage($"{nameof(GarvoTraBootstrapper)}: {nameof(PersistentStoragePath)} set to '{setupWorkingDirectory}'. {nameof(FileManager)} initialised.");
            }
            else
            {
                // With no persistent storage path, FileManager is not replaced, and a warning is
                // logged instead.
                LogManager.LogMessage($"{nameof(GarvoTraBootstrapper)}: Warning: {nameof(PersistentStoragePath)} not set. {nameof(FileManager)} not initialised.");
            }

            /*
             * Initilize DeviceGuid
             */
            string deviceGuid = null;
            // Device identity is kept in the active working directory, so switching directory, the
            // demo switch included, can change DeviceName.
            var guidFileFullName = Path.Combine(GetWorkingDirectory(), GuidFileName);
            if (File.Exists(guidFileFullName))
            {
                deviceGuid = File.ReadAllText(guidFileFullName);
            }

            // deviceGuid is still null only when the file was absent, so a new GUID is generated
            // and written only in that case; existing file content is used exactly as read.
            if (deviceGuid == null)
            {
                deviceGuid = Guid.NewGuid().ToString();
                File.WriteAllText(guidFileFullName, deviceGuid);
            }

            WriteLog("Guid written");
            DeviceName = deviceGuid;
            // The device service receives the same identifier that login and every sync handler
            // use as the device name.
            DeviceService.SetDeviceId(DeviceName);

            /*
             * Friendly name
             */
            var friendlyNameFileName = Path.Combine(GetWorkingDirectory(), FriendlyNameFileName);
            // The friendly name starts empty and is read from its file. If it is still empty, the
            // device GUID is written back and used, so a blank or missing file is filled in on the
            // next Reload.
            DeviceFriendlyName = string.Empty;
            if (File.Exists(friendlyNameFileName))
            {
                DeviceFriendlyName = File.ReadAllText(friendlyNameFileName);
            }
            if (string.IsNullOrEmpty(DeviceFriendlyName))
            {
                File.WriteAllText(friendlyNameFileName, DeviceName);
                DeviceFriendlyName = DeviceName;
            }

            WriteLog("DeviceFriendlyName written");

            /*
             * Initialize main sync controller
             * 
             */

            if (SyncManager != null && SyncManager.IsStarted)
            {
                WriteLog("Stopping SyncManager...");
                // A started sync manager is stopped before it is replaced; one that exists but was
                // never started is simply dropped.
                SyncManager.Stop(false);
                WriteLog("SyncManager stopped");
            }
            // Creates a fresh SyncManager whose controller takes polling and snooze periods from
            // the configuration just loaded. Handlers registered on the previous instance are not
            // transferred here, so the handler registration methods need to run again after a
            // Reload.
            SyncManager = new SyncManager(BroadcastController, new SynolioSyncController(broadcastController: BroadcastController, remoteCommandProcessor: remoteCommandProcessor, pollingPeriod: GarvoTraConfigurationCollection.Instance.PollingPeriod, snoozePeriod: GarvoTraConfigurationCollection.Instance.SnoozePeriod));
            WriteLog("SyncManager initialised");

            // Create the manager for calls
            EntityManager = new MobileEntityManager(BroadcastController, SyncManager);


            // The null-conditional lets the first Reload, which has no request manager yet, pass
            // this step.
            RequestManager?.Dispose();
            WriteLog("RequestManager disposed");

            ExecuteAndLogError(() =>
            {
                // Create managers that relies on configuration and user
                RequestManager = new RequestManager(BroadcastController, _platformFrameworkAsm);
                // The controller manager scans four assemblies, and its filter removes the open
                // generic Controller<> base from the candidates. Both managers are built inside
                // ExecuteAndLogError, so a failure is logged and rethrown.
                ControllerManager = new ControllerManager(broadcastController: BroadcastController, requestManager: RequestManager, assembliesToLoadControllersFrom: new[]
                {
                    coreFrameworkAsm,
                        _platformFrameworkAsm,
                        applicationControllerAsm,
                        _applicationViewsAsm
                },
                    controllerRelevancyFilter: p => p != typeof(Controller<>)); // Reducing scanning effort (assuming dev standards intact)
            }, "Error occurred during RequestManager and ControllerManager initialisation!");
            WriteLog("RequestManager and ControllerManager initialised");

            // An update manager is set up again only when a subclass has assigned one. The cast
            // requires that instance to be a WebApiClientUpdateManager, and it receives the
            // configuration and the current version.
            if (ClientUpdateManager != null)
            {
                ((WebApiClientUpdateManager)ClientUpdateManager).Setup(GarvoTraConfigurationCollection.Instance, currentVersion);
            }
            // After this, _isFirstLoad is cleared, so later reloads skip the migrated-config and
            // demo-directory steps.
            WriteLog("ClientUpdateManager initialised");

            // No longer a first load - all subsequent loads have a backup mechanism.
            _isFirstLoad = false;
        }

        /// <summary>
        /// Prefixes each message with the class name. LogManager must already exist, and Reload
        /// sets it up before its first WriteLog call.
        /// </summary>
        private void WriteLog(string message)
        {
            LogManager.LogMessage($"{nameof(GarvoTraBootstrapper)}: {message}");
        }
        /// <summary>
        /// Runs one setup step. On any exception it logs the message and the exception, disposes
        /// LogManager, and rethrows with throw; so the original stack trace is kept. Because the
        /// log manager is disposed, a later Reload relies on its own SetupLogManager call before
        /// logging again.
        /// </summary>
        private void ExecuteAndLogError(Action configAction, string errorMessage)
        {
            try
            {
                configAction();
            }
            catch (Exception ex)
            {
                LogManager.LogError($"{nameof(GarvoTraBootstrapper)}: {errorMessage}");
                LogManager.LogException(ex);
                LogManager.Dispose();
                throw;
            }
        }

        /// <summary>
        /// Gets the currently configured working directory
        /// </summary>
        /// <returns>Configured working directory</returns>
        public string GetWorkingDirectory()
        {
            // Returns the active directory, which can differ from the WorkingDirectory property
            // after Reload(string) or the demo switch.
            return _activeWorkingDirectory;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Increments and broadcasts the entity loading progress.
        /// </summary>
        /// <remarks>
        /// This method updates the loading counter and notifies listeners with the current progress 
        /// in the form of a <see cref="ProgressNotificationMessage"/>. The displayed message is 
        /// retrieved from <c>strings.InitialisingOfflineData</c> and represents the state 
        /// of loading entities for offline use.  
        /// </remarks>
        private void UpdateProgress()
        {
            // The count is incremented before sending, so the first call of a pass reports 1. The
            // message carries the count, 0 and entityHandlersTotalCount, which gives (3, 0, 52)
            // after the third call.
            _entityHandlersLoadedCount++;
            Broadcast(new ProgressNotificationMessage(strings.InitialisingOfflineData, _entityHandlersLoadedCount, 0, entityHandlersTotalCount));
        }


        /// <summary>
        /// Load and configure the XML configuration file 
        /// </summary>
        protected void InitialiseConfiguration(bool isConfigFileSetupRequired)
        {
            // Configuration is kept in application.config under the active working directory. The
            // template text comes from the subclass's GetConfigurationTemplate and is requested
            // only when needed. Values are loaded into the shared singleton.
            ConfigurationHelper<ConfigurationSetting> configuration = new ConfigurationHelper<ConfigurationSetting>()
            {
                ConfigurationFilePath = Path.Combine(_activeWorkingDirectory, "application.config"),
                TemplateContentFactory = GetConfigurationTemplate,
                ConfigurationCollection = GarvoTraConfigurationCollection.Instance
            };

            // When false (the demo reload), the file is loaded as found, with no restore or
            // template step.
            if (isConfigFileSetupRequired)
            {
                // If we can't find the first load file AND we're the first load of this instance and we have a backed up config then use the backup
                // OF if the file doesn't exist or is corrupted - overwritten it with a template of what we have now
                if ((_isFirstLoad && !File.Exists(configuration.ConfigurationFilePath)) && File.Exists(BackupProvider.InternalAppStorage.MigratedConfigPath))
                {
                    File.Move(BackupProvider.InternalAppStorage.MigratedConfigPath, configuration.ConfigurationFilePath);
                }

                // The template is written when the first load still has no file, or when the
                // present file fails IsValidConfigFile. The validity check runs on every load that
                // requires setup, so an invalid file is replaced by the template on later reloads
                // as well.
                if (((_isFirstLoad && !File.Exists(configuration.ConfigurationFilePath)) || !configuration.IsValidConfigFile()))
                {
                    File.WriteAllText(configuration.ConfigurationFilePath, configuration.TemplateContentFactory());
                }
            }

            // Load and parse the configuration file
            configuration.Load();
            // Load reads the file and Initialise then runs. The flag below is set only if both
            // succeed; an exception goes up to the ExecuteAndLogError wrapper in Reload.
            configuration.Initialise();

            ConfigurationInitialised = true;
        }

        /// <summary>
        /// Registers an entity handler with both the entity manager and the sync manager,
        /// unless a handler of the same runtime type is already registered with that manager.
        /// </summary>
        /// <param name="handler">The <see cref="IEntityHandler"/> to register.</param>
        private void RegisterHandler(IEntityHandler handler)
        {
            // The check is by type, not by instance, so a second handler of a type already
            // registered is ignored by that manager. Each manager is checked on its own, so a
            // handler can end up in one manager and not the other.
            if (EntityManager != null && !EntityManager.ContainsHandlerOfType(handler.GetType()))
            {
                EntityManager?.AddHandler(handler);
            }

            if (SyncManager != null && !SyncManager.ContainsHandlerOfType(handler.GetType()))
            {
                // The notification is broadcast only when the sync manager actually takes the
                // handler.
                Broadcast(new NotificationMessage(string.Format(strings.InitialisingEntityHandler, handler.GetType().Name)));
                SyncManager?.RegisterHandler(handler, false);
            }
        }

        /// <summary>
        /// Determines whether an update is required by comparing the current application
        /// version against the last version recorded in <c>version.lastrun</c>.
        /// </summary>
        /// <param name="workingDirectory">The application's working directory.</param>
        /// <param name="lastRunVersion">Outputs the last run version number.</param>
        /// <returns>True if version changes are detected</returns>
        /// <exception cref="System.InvalidOperationException">Thrown if the expected version directory does not exist</exception>
        private bool CheckUpdateRequired(string workingDirectory, out Version lastRunVersion)
        {
            // Returns true only when version.lastrun exists and names a version different from the
            // running assembly. A missing file returns false with lastRunVersion null, so a first
            // install runs no update step. A blank file requires the per-version folder under
            // PersistentStoragePath to exist, otherwise it throws InvalidOperationException; if
            // the folder exists, the current version is assumed and false is returned.
            string persistentStoragePath = PersistentStoragePath;
            string currentVersionNumberString = ApplicationVersion;
            // Pull the root Application Version directly from the build version
            Version currentVersion = Version.Parse(currentVersionNumberString);

            string lastRunFile = Path.Combine(workingDirectory, "version.lastrun");
            lastRunVersion = null;

            if (File.Exists(lastRunFile))
            {
                // Version.Parse throws on content that is not a version, and this call sits
                // outside any ExecuteAndLogError wrapper, so a corrupt file aborts Reload before
                // configuration is loaded.
                string lastVersionNumberString = File.ReadAllText(lastRunFile).Trim();

                if (string.IsNullOrWhiteSpace(lastVersionNumberString))
                {
                    Broadcast(new NotificationMessage("Failed to read file that records last version run (version.lastrun) as containing a valid version."));

                    Broadcast(new NotificationMessage("Checking if directory exists for current running version (" + currentVersionNumberString + ")."));

                    if (!Directory.Exists(Path.Combine(persistentStoragePath, currentVersionNumberString)))
                    {
                        throw new InvalidOperationException("Directory does not exists for current running version (" + currentVersionNumberString + "). Something is very wrong. Shutting down...");
                    }

                    lastVersionNumberString = currentVersionNumberString;
                }

                lastRunVersion = Version.Parse(lastVersionNumberString);

                // If the last run version is not the same as the current version, run the post update process
                if (lastRunVersion != currentVersion)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        private void InitializeStopListHandler(int routeId)
        {
            // Uses the authToken and userDataManager fields as they stand at this moment, and
            // WorkingDirectory, which is the constructor's directory rather than the active one.
            stopListEntityHandler = new StopListEntityHandler(broadcastController: BroadcastController, dataManager: userDataManager, serverAddress: _serverAddress, deviceName: DeviceName, applicationVersion: ApplicationVersion, authToken: authToken, stringEncrypter: _encryptor, routeId: routeId, workingDirectory: WorkingDirectory);
        }
        /// <summary>
        /// Overidden by specific implementations to customise the http communication and the use of compression. Note that contracts will need
        /// updating to also take in the new way of communicating.
        /// </summary>
        protected virtual void ConfigureCompressedHttpRequests()
        {
            
        }
        #endregion
    }
}
