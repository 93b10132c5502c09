/*
 * Runs the screen where a driver picks a vehicle and then a route or schedule. On first activation
 * it loads system configuration, starts the hardware, vehicle trail, lift queue and idle helpers
 * and, when configured, a Bluetooth RFID reader, and posts a login event for any preselected
 * vehicle. Each activation restores the last selected vehicle, rebuilds the route and schedule
 * lists through RefreshData, then runs AutoLoading to reopen a remembered route or offer today's
 * route. Picking a vehicle requests route headers on a background thread, and picking a route
 * downloads its items on a background thread before a route controller is shown. Flags such as
 * isRouteOpen, isAutoReloading and isAutoReloadRouteDialogOpen are shared by these paths and
 * decide re-entry and who drives the loading UI.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Client.Controller.AdhocAudit;
using SYNOLIO.Mobile.GarvoTra.Client.Manifest;
using SYNOLIO.Mobile.GarvoTra.Client.Resources;
using SYNOLIO.Mobile.GarvoTra.Client.Services;
using SYNOLIO.Mobile.GarvoTra.Client.Settings;
using SYNOLIO.Mobile.GarvoTra.Client.Sync;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.GarvoTra.Client.VehicleCheck;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Broadcast;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast;
using SYNOLIO.Mobile.Client.Broadcast.Controller;
using SYNOLIO.Mobile.Client.Broadcast.Dialog;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Client.Broadcast.IO;
using SYNOLIO.Mobile.Client.Broadcast.Notification;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Client.Persistance.Backup;
using SYNOLIO.Mobile.Client.RFID;
using SYNOLIO.Mobile.Client.RFID.ArmReader;
using SYNOLIO.Mobile.Entity;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SYNOLIO.Mobile.GarvoTra.Client.Breaks;
using SYNOLIO.Mobile.Client.Request.Dialog;
using SYNOLIO.Mobile.Security;
using SYNOLIO.Mobile.GarvoTra.Entity.LocalPersistence;
using NotificationMessage = SYNOLIO.Mobile.Broadcast.Notification.NotificationMessage;
using BluetoothDeviceType = SYNOLIO.Mobile.GarvoTra.Client.GarvoTraConfigurationCollection.BluetoothRFIDDeviceTypes;

namespace SYNOLIO.Mobile.GarvoTra.Client
{
    public partial class WorkItemContainerSelectorController : GarvoTraBaseController<IWorkItemContainerSelectorView>
    {
        /// <summary>
        /// Used wherever results must be awaited: the entity queries in RefreshData and the vehicle
        /// update in SetVehicle.
        /// </summary>
        private readonly IAsyncBroadcaster asyncBroadcaster;
        private readonly ITagReadHelper tagReadHelper;
        private readonly IUIDispatcher uiDispatcher;
        private readonly ISystemConfigurationProvider systemConfigurationProvider;
        private readonly IBackupProvider backupProvider;
        private readonly ICrashReportService crashReportService;
        private readonly ISettingsService settingsService;
        private readonly ICloudBackupService cloudBackupService;
        private readonly AboutInformation aboutInfo;
        /// <summary>
        /// Created only by InitRFIDReader, when the ArmRFID device type is configured; otherwise it
        /// stays null, and the Bluetooth data callback checks for that.
        /// </summary>
        private IRFIDReader rfidReader;
        /// <summary>
        /// The last tag seen and when it was seen (UTC). processTagAction compares each new tag
        /// with these to detect two different tags read within 700 ms.
        /// </summary>
        private string _lastTag;
        private DateTime _lastTagDate = DateTime.MinValue;
        /// <summary>
        /// True while the multiple-tag error dialog is showing, so a burst of conflicting reads
        /// opens only one dialog; the dialog's completion callback clears it.
        /// </summary>
        private bool _multipleTagErrorDialogVisible;
        /// <summary>
        /// Stops OnOpenSchedule from opening a second vehicle check controller while one is already
        /// open.
        /// </summary>
        private bool isVehicleChecksOpen { get; set; }
        /// <summary>
        /// True while the auto-reload prompt is shown. While it is set, the route and vehicle
        /// loading threads neither start nor complete the loading UI, and AutoLoading starts no new
        /// reload or auto-open prompt.
        /// </summary>
        private bool isAutoReloadRouteDialogOpen = false;
        /// <summary>
        /// Set when a remembered route is being reopened. Cleared by the route controller's shown
        /// handler or by OnDeleteAutoReloadRouteFile. While set, the loading threads leave the
        /// loading UI to the reload path.
        /// </summary>
        private bool isAutoReloading = false;
        /// <summary>
        /// Start times for the "#Stats" notifications. Each duration is later computed as UtcNow
        /// minus the matching start.
        /// </summary>
        private DateTime startTimeHeadersDownload;
        private DateTime workItemDownloadStartTime;
        /// <summary>
        /// Checked by AutoLoading before it starts the last-known-route reload.
        /// </summary>
        private bool hasAutoReloadBeenAttempted = false;
        /// <summary>
        /// Re-entry guard for OnOpenRoute. It is set when a route starts opening and is cleared
        /// when the route controller closes, when the user cancels the download, or when the
        /// download fails.
        /// </summary>
        private bool isRouteOpen = false;
        /// <summary>
        /// Re-entry guard for schedules. It is set in OnOpenSchedule and cleared when the schedule
        /// controller closes or when the vehicle check is not passed.
        /// </summary>
        private bool isScheduleOpen = false;
        /// <summary>
        /// Limits expired-route deletion to one background thread at a time. Expired routes found
        /// while a thread is running are skipped until a later refresh.
        /// </summary>
        private bool isCompletingExpiredRoute = false;
        /// <summary>
        /// Lets DeleteOldRouteItems skip starting a new thread while an earlier deletion thread is
        /// still marked as running.
        /// </summary>
        private bool isDeletingOldRouteItems = false;
        /// <summary>
        /// Set in OnFirstActivated from LoggedInUserHelper. RefreshVehicles reads it for the outlet
        /// and subcontractor filters.
        /// </summary>
        private SysUserEntity loggedInUser = null;
        /// <summary>
        /// Set at the end of every AutoLoading call, so the "open today's route" prompt is offered
        /// at most once per controller instance.
        /// </summary>
        private bool hasAutoLoadBeenAttempted = false;

        private RouteEntity selectedRoute;
        private bool showRoutesList;
        private VehicleEntity selectedVehicle;
        private bool isTodayFilterOn;
        private bool isTodayFilterInitialised;
        /// <summary>
        /// Filled by RefreshVehicles, sorted by vehicle code and filtered for the logged-in user.
        /// </summary>
        public SmartCollection<VehicleEntity> Vehicles { get; } = new SmartCollection<VehicleEntity>();
        /// <summary>
        /// The route list the view shows. It is the subset of allRoutes that passes the today
        /// filter, and AutoLoading and StartAutoReloadRoute only search this subset.
        /// </summary>
        public SmartCollection<RouteEntity> Routes = new SmartCollection<RouteEntity>();

        // Full route list from the last refresh; used to apply client-side filter without re-reading the database.
        private RouteEntity[] allRoutes;

        private readonly IVehicleService vehicleService;
        private readonly IApplicationManager applicationManager;

        private readonly IMobileConfiguration mobileConfiguration;
        private readonly IAutoLogonService autoLogonService;
        private bool isBackupInProgress = false;
        /// <summary>
        /// Started when AutoLoading reopens a route by ReloadRouteId, and stopped by the collection
        /// route controller's shown handler. AutoReset keeps its default of true, so until it is
        /// stopped it fires every 15 s, re-enabling activity and prompting for a route.
        /// </summary>
        private readonly System.Timers.Timer activityDisableTimer = new System.Timers.Timer();
        /// <summary>
        /// Set in OnFirstActivated when the device is a fixed-mount device with no fixed-mount
        /// vehicle configured.
        /// </summary>
        private bool showFixedMountInfo;
        /// <summary>
        /// Assigned to ScreenOrientation by SetDefaultOrientation before this screen opens
        /// secondary screens.
        /// </summary>
        private const int DEFAULT_SCREEN_ORIENTATION = -1;
        /// <summary>
        /// Created by the first call to StartBluetoothConnectionThread; because it is no longer
        /// null after that, later calls start no new attempt. CloseBLEConnection cancels it.
        /// </summary>
        private CancellationTokenSource bluetoothReconnectionCancellationTokenSource;

        public InventoryValidationListHelper InventoryValidationListHelper { get; set; }
        public SystemConfiguration SystemConfiguration { get; set; }

        /// <summary>
        /// Setting this with broadcast enabled makes the MVVM Light Set send a
        /// PropertyChangedMessage&lt;VehicleEntity&gt; when the value changes. While the screen is
        /// active, OnSelectedVehicleChanged receives it and starts a route header download.
        /// Assigning an equal value sends nothing, so OnUpdateVehicleSelection can assign it again
        /// without looping.
        /// </summary>
        public VehicleEntity SelectedVehicle
        {
            get
            {
                return selectedVehicle;
            }
            set
            {
                Set(ref selectedVehicle, value, true);
            }
        }

        /// <summary>
        /// A change here is broadcast as PropertyChangedMessage&lt;RouteEntity&gt;, which
        /// OnSelectedRouteChanged turns into OnOpenRoute. OnAutoReloadRoute relies on this to open
        /// a remembered route.
        /// </summary>
        public RouteEntity SelectedRoute
        {
            get
            {
                return selectedRoute;
            }
            set
            {
                Set(ref selectedRoute, value, true);
            }
        }

        /// <summary>
        /// Not broadcast; the view binds to it. The CollectionChanged handler on Routes keeps it
        /// true exactly when Routes has items.
        /// </summary>
        public bool ShowRoutesList
        {
            get
            {
                return showRoutesList;
            }
            set
            {
                Set(ref showRoutesList, value);
            }
        }

        /// <summary>
        /// Set returns true only on an actual change, so the list is re-filtered on the UI thread
        /// only when the toggle flips.
        /// </summary>
        public bool IsTodayFilterOn
        {
            get => isTodayFilterOn;
            set
            {
                if (Set(ref isTodayFilterOn, value))
                    uiDispatcher.CheckBeginInvokeOnUI(ApplyRouteFilter);
            }
        }

        /// <summary>
        /// Applies the stored setting only once per controller, so later activations keep whatever
        /// the user has toggled since.
        /// </summary>
        private void InitialiseTodayFilterFromSettings()
        {
            if (isTodayFilterInitialised) return;
            IsTodayFilterOn = settingsService.IsFeatureEnabled("6");
            isTodayFilterInitialised = true;
        }

        /// <summary>
        /// Rebuilds Routes from allRoutes without querying the database again. With the filter on,
        /// a route is kept if it has been started and is not completed, or if its RouteDate is set
        /// and falls today. For example, a route started yesterday and still open is kept, a route
        /// dated today is kept, and an unstarted route with no date is dropped.
        /// </summary>
        private void ApplyRouteFilter()
        {
            // allRoutes stays null until the first RefreshData, so a toggle made before that just
            // records the flag; the next RefreshData applies it.
            if (allRoutes == null) return;

            // With the filter off, every route from the last refresh is shown.
            IEnumerable<RouteEntity> filtered = allRoutes;
            if (IsTodayFilterOn)
            {
                var today = DateTime.Today;
                filtered = allRoutes.Where(r =>
                    (r.StartRouteTime.HasValue && !r.IsCompleted) ||
                    (r.RouteDate != DateTime.MinValue && r.RouteDate.Date == today));
            }

            Routes.Reset(filtered.ToArray());
        }

        public RelayCommand RefreshCommand { get; set; }
        public RelayCommand SelectVehicleCommand { get; set; }

        /// <summary>
        /// Stores the services, builds the About information once from ApplicationManager, wires
        /// the commands and sets up the activity timer. It starts no data loading; that happens in
        /// the activation handlers.
        /// </summary>
        public WorkItemContainerSelectorController(
            IBroadcastController broadcastController,
            IAsyncBroadcaster asyncBroadcaster,
            ITagReadHelper tagReadHelper,
            IUIDispatcher uiDispatcher,
            IMessenger messenger,
            IVehicleService vehicleService,
            IMobileConfiguration mobileConfiguration,
            IApplicationManager applicationManager,
            IAutoLogonService autoLogonService,
            IToaster toaster,
            ISystemConfigurationProvider systemConfigurationProvider,
            IBackupProvider backupProvider,
            ICrashReportService crashReportService,
            ISettingsService settingsService,
            ICloudBackupService cloudBackupService)
            : base(broadcastController, toaster)
        {
            this.asyncBroadcaster = asyncBroadcaster;
            MessengerInstance = messenger;
            this.tagReadHelper = tagReadHelper;
            this.uiDispatcher = uiDispatcher;
            this.systemConfigurationProvider = systemConfigurationProvider;
            this.vehicleService = vehicleService;
            this.mobileConfiguration = mobileConfiguration;
            this.applicationManager = applicationManager;
            this.autoLogonService = autoLogonService;
            this.backupProvider = backupProvider;
            this.crashReportService= crashReportService;
            this.settingsService = settingsService;
            this.cloudBackupService = cloudBackupService;

            aboutInfo = new AboutInformation()
            {
                ApplicationName = ApplicationManager.Instance.ApplicationName,
                ApplicationVersion = ApplicationManager.Instance.ApplicationVersion,
                DeviceName = ApplicationManager.Instance.DeviceFriendlyName,
                DeviceGUID = ApplicationManager.Instance.DeviceName,
            };

            // Refreshing re-runs vehicle selection for the current vehicle, which saves it again
            // and downloads its route headers again.
            RefreshCommand = new RelayCommand(() => OnUpdateVehicleSelection(SelectedVehicle));
            SelectVehicleCommand = new RelayCommand(() => { this.View.ShowVehicleSelectorDialog(); });

            //whenever the Routes collection is changed, if we have some then ensure to show the routes on the view.
            Routes.CollectionChanged += (sender, args) => { ShowRoutesList = Routes.Any(); };

            // 15000 ms, so the prompt appears 15 s after AutoLoading starts the timer if no route
            // controller has been shown by then.
            activityDisableTimer.Interval = 15000;
            // System.Timers.Timer raises Elapsed on a thread-pool thread, so the view call and
            // broadcast here run off the UI thread.
            activityDisableTimer.Elapsed += (s, e) =>
            {
                this.View.DisableActivity(false);
                this.Broadcast(new NotificationMessage("Please choose route to continue"));
            };
        }

        /// <summary>
        /// Checks for an unfinished user break as soon as the controller initialises, before the
        /// first activation.
        /// </summary>
        protected override void OnInitialised(object sender, EventArgs e)
        {
            base.OnInitialised(sender, e);

            // If a break was persisted earlier, the break controller is re-created so the break
            // can continue from its original start time.
            CheckSysUserBreak();
        }

        /// <summary>
        /// An async void handler: it returns to the caller at the first await, and exceptions after
        /// that do not reach the caller. The order matters: configuration is loaded before
        /// RefreshVehicles reads SystemConfiguration, and the reader is created before the
        /// Bluetooth connection starts feeding it data.
        /// </summary>
        protected override async void OnFirstActivated(object sender, EventArgs e)
        {
            base.OnFirstActivated(sender, e);

            // Check if we are going to enable the fixed mount with unknown vehicle info banner.
            showFixedMountInfo = mobileConfiguration.IsFixedMountDevice && string.IsNullOrEmpty(mobileConfiguration.FixedMountVehicle);

            // Must finish before RefreshVehicles and OnOpenSchedule, because both read
            // SystemConfiguration.
            SystemConfiguration = await systemConfigurationProvider.GetConfigurationAsync();
            InitialiseTodayFilterFromSettings();
            
            // External Hardware Services integration - EntityHandlers (subscribers to AIDCBusiness entity message broadcasts) 
            // will subscribe to broadcasts on all AIDCBusinesses in the AIDCBusinessCollection and service broadcasts their entities
            // will need to be started up only once
            if (ApplicationManager.Instance.IsHardwareServicesConfigured)
            {
                ApplicationManager.Instance.StartHardwareEntityHandlers();
                Broadcast(new NotificationMessage("HWS is configured..."));

                // External Hardware Services integration - Subscribe to HWServices HardwareManager Events
                ApplicationManager.Instance.HWServicesHardwareTriggeredEventReceived += OnHWServicesHardwareTriggeredEventReceived;
            }
            else
            {
                Broadcast(new NotificationMessage("HWS isn't configured..."));
            }

            // A local variable that hides the loggedInUser field. It only feeds SetLoggedInUserId
            // and the login event; the field is assigned later from LoggedInUserHelper.
            var loggedInUser = GetLoggedInUser();

            if (loggedInUser != null)
            {
                // Done before the login event is built, because the event's DriverId reads
                // LoggedInUserId.
                ApplicationManager.Instance.SetLoggedInUserId(loggedInUser.SysUserId);
            }

            // Default any previously selected vehicle
            SelectedVehicle = applicationManager.LoggedInVehicle as VehicleEntity;

            // A login event is raised only when a vehicle is known, because the event is owned by
            // that vehicle's id.
            if (SelectedVehicle != null)
            {
                var uniqueDeviceId = View.GetUniqueDeviceId();
                // A JSON object built by string interpolation; the doubled braces produce literal
                // braces. Without a user it has only DeviceId and UID.
                var evtAdditionalValues = loggedInUser != null
                    ? $"{{\"UserId\": {loggedInUser.SysUserId}, \"UserName\": \"{loggedInUser.SysUserName}\", \"DeviceId\": \"{ApplicationManager.Instance.DeviceName}\", \"UID\": \"{uniqueDeviceId}\"}}"
                    : $"{{\"DeviceId\": \"{ApplicationManager.Instance.DeviceName}\", \"UID\": \"{uniqueDeviceId}\"}}";

                // Create a login event.
                var loginEvent = new EventEntity
                {
                    Timestamp = DateTime.UtcNow,
                    OwnerId = SelectedVehicle.VehicleId,
                    OwnerType = EntityOwnerType.Vehicle,
                    EventType = EventEntityTypeEnum.UserLogin,
                    Latitude = LocationManager.HasValidLocation() ? LocationManager.GetCurrentLocation().Location.Latitude : default(double?),
                    Longitude = LocationManager.HasValidLocation() ? LocationManager.GetCurrentLocation().Location.Longitude : default(double?),
                    VehicleCode = SelectedVehicle.VehicleCode,
                    AdditionalInfo = evtAdditionalValues,
                    DriverId = ApplicationManager.Instance.LoggedInUserId,
                    DriverName = ApplicationManager.Instance.LoggedInUsername
                };
                Broadcast(new PostEntityMessage<EventEntity>(loginEvent));

                // Start the recorder up.
                ConfigureRtspStream(SelectedVehicle);
            }

            // The reader and Bluetooth link are set up only when the configured Bluetooth RFID
            // device type is ArmRFID. The broadcaster and the reader are set up before the
            // connection starts, so received data always finds rfidReader set.
            if ((int)GarvoTraConfigurationCollection.Instance.BluetoothRFIDDeviceType ==
                BluetoothDeviceType.ArmRFID.GetHashCode())
            {
                BluetoothLESerialPort.Instance.SetBroadcaster(this);
                InitRFIDReader();
                // Awaited, so the trail, lift, idle and vehicle setup below waits until the single
                // connection attempt ends. CheckBluetoothConnectionThread catches its own errors,
                // so a failed attempt does not stop this method.
                await StartBluetoothConnectionThread();
            }

            if (GarvoTraConfigurationCollection.Instance.DeviceLocation_VehicleTrail_Enabled)
            {
                var vehicleTrailFrequencyInterval =
                    GarvoTraConfigurationCollection.Instance.DeviceLocation_VehicleTrail_FrequencyInMilliseconds;
                var deviceLocation_GeneralInterval =
                    GarvoTraConfigurationCollection.Instance.DeviceLocation_General_UpdateFrequencyInMilliseconds;

                // A trail interval under one second becomes 30000 ms, and then it is raised to at
                // least the general location interval. For example, trail 500 and general 60000
                // give 30000 and then 60000; trail 5000 and general 2000 stay at 5000.
                if (vehicleTrailFrequencyInterval < 1000)
                {
                    vehicleTrailFrequencyInterval = 30000;
                }

                if (vehicleTrailFrequencyInterval < deviceLocation_GeneralInterval)
                {
                    vehicleTrailFrequencyInterval = deviceLocation_GeneralInterval;
                }

                VehicleTrailHelper.Instance.Start(this, LocationManager, ApplicationManager.Instance,
                    vehicleTrailFrequencyInterval);
            }

            // Start processing the lift file queue.
            LiftProcessorHelper.Instance.Start(this, this.settingsService);

            // Start watching for emulated vehicle idle event if configured  
            if (IsVehicleIdleEventEnabled())
            {
                VehicleIdleHelper.Instance.Start(this, LocationManager, ApplicationManager.Instance,
                    GarvoTraConfigurationCollection.Instance.VehicleIdleDistanceInMetres, Toaster);
            }

            //Retrieve information about the logged in Sys User
            this.InventoryValidationListHelper = new InventoryValidationListHelper(BroadcastController);
            // Must be assigned before RefreshVehicles on the next line, because the vehicle
            // filters read this field.
            this.loggedInUser = LoggedInUserHelper.GetLoggedInUser(this);
            this.RefreshVehicles();
            this.crashReportService.Clear();
        }

        //Check to see if there is an existing SysUserBreak and if yes adhere to the break policy
        private void CheckSysUserBreak()
        {
            var breakController = new SysUserBreakController(BroadcastController, Toaster);
            var existingUserBreakData = breakController.GetExistingUserBreakData();

            if (existingUserBreakData != null)
            {
                BreakControllerHelper.CreateBreakControllerMessage(this, existingUserBreakData.BreakType,
                    existingUserBreakData.OwnerType, existingUserBreakData.OwnerId,
                    existingUserBreakData.StartTimestamp, existingUserBreakData.VehicleId);
            }
        }

        /// <summary>
        /// Initialises RFID reader from platform client settings
        /// </summary>
        private void InitRFIDReader()
        {
            Action<string> processTagAction = (tag) =>
            {
                // A different tag within 700 ms of the previous read counts as a multiple-tag
                // scan. For example, tag A at 0 ms and tag B at 400 ms raise the error. A again at
                // 400 ms, or B at 900 ms, is passed on. A null _lastTag, as on the first read, is
                // always accepted.
                if (_lastTagDate >= DateTime.UtcNow.AddMilliseconds(-700) && _lastTag != null && _lastTag != tag)
                {
                    if (!_multipleTagErrorDialogVisible)
                    {
                        // Clears the flag when the dialog is dismissed, so a later conflict can
                        // show the dialog again.
                        Action completionCallback = () => _multipleTagErrorDialogVisible = false;
                        var message =
                            string.Format(strings.ErrorMultipleTagsScanned, _lastTag, tag);
                        Broadcast(new ShowMessageDialogMessage(this,
                            title: strings.Error,
                            message: message,
                            completionCallback: completionCallback,
                            fromAlertNotification: true));

                        _multipleTagErrorDialogVisible = true;
                        // Hands the tag helper an empty string instead of either conflicting tag,
                        // so neither one is acted on.
                        tagReadHelper.SetTag(string.Empty);
                    }
                }
                else
                {
                    tagReadHelper.SetTag(tag);
                }

                // Updated in every branch, so each read is compared with the one just before it,
                // even when that read was rejected.
                _lastTag = tag;
                _lastTagDate = DateTime.UtcNow;
            };


            // The tag transformation options come from settings and from
            // GarvoTraConfigurationCollection, and they are passed unchanged to ArmReaderBLE.
            bool legacyMatchOnLastFourDigits = settingsService.IsFeatureEnabled("3");

            rfidReader = new ArmReaderBLE(legacyMatchOnLastFourDigits, this,
                GarvoTraConfigurationCollection.Instance.ChangeFdxToBdeStandard,
                GarvoTraConfigurationCollection.Instance.StripLeading00,
                GarvoTraConfigurationCollection.Instance.ReverseNibbleOrder,
                GarvoTraConfigurationCollection.Instance.TruncateTagToLength,
                GarvoTraConfigurationCollection.Instance.ConvertTagToDecimal,
                GarvoTraConfigurationCollection.Instance.ChangeNibbleBitOrder);

            rfidReader.TagRead += processTagAction;
        }

        /// <summary>
        /// Only the first call creates a token source and attempts a connection; later calls return
        /// at once.
        /// </summary>
        private async Task StartBluetoothConnectionThread()
        {
            if (bluetoothReconnectionCancellationTokenSource == null)
            {
                bluetoothReconnectionCancellationTokenSource = new CancellationTokenSource();
                await CheckBluetoothConnectionThread(bluetoothReconnectionCancellationTokenSource.Token);
            }
        }

        /// <summary>
        /// Makes one connection attempt, and only if the port is not already connected.
        /// Cancellation is only written to the console, and other errors become notifications, so
        /// nothing propagates to OnFirstActivated.
        /// </summary>
        private async Task CheckBluetoothConnectionThread(CancellationToken cancellationToken)
        {
            try
            {
                if (!BluetoothLESerialPort.Instance.Connected)
                {
                    await InitBluetoothConnection(cancellationToken);
                }
            }
            catch (TaskCanceledException error)
            {
                Console.WriteLine(error.Message);
            }
            catch (Exception error)
            {
                Broadcast(new NotificationMessage(error, nameof(CheckBluetoothConnectionThread)));
            }
        }

        /// <summary>
        /// Treats a port implementation that throws NotImplementedException for Connected as not
        /// connected.
        /// </summary>
        private static bool IsBluetoothConnected
        {
            get
            {
                try
                {
                    return BluetoothLESerialPort.Instance.Connected;
                }
                catch (NotImplementedException)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Nothing happens unless some Bluetooth device is configured. Received bytes go to the
        /// RFID reader, which decodes them and raises TagRead; that leads to processTagAction.
        /// </summary>
        private async Task InitBluetoothConnection(CancellationToken cancellationToken)
        {
            if (GarvoTraConfigurationCollection.Instance.AnyBluetoothDeviceConfigured)
            {
                Action<byte[]> bluetoothDataReceivedAction = (data) =>
                {
                    // Data can arrive when no ArmRFID reader was created; it is then dropped.
                    if (rfidReader != null)
                    {
                        rfidReader.ProcessReceivedData(data);
                    }
                };

                await BluetoothLESerialPort.Instance.StartBLEAsync(bluetoothDataReceivedAction, cancellationToken);
            }
        }

        /// <summary>
        /// Closes the port first, then cancels any pending connection attempt. Cancel and Dispose
        /// run only if the token was not already cancelled, so a second close does not cancel a
        /// disposed source.
        /// </summary>
        private void CloseBLEConnection()
        {
            if (GarvoTraConfigurationCollection.Instance.AnyBluetoothDeviceConfigured)
            {
                BluetoothLESerialPort.Instance.CloseBLE();
            }

            if (bluetoothReconnectionCancellationTokenSource != null)
            {
                if (!bluetoothReconnectionCancellationTokenSource.IsCancellationRequested)
                {
                    bluetoothReconnectionCancellationTokenSource.Cancel();
                    bluetoothReconnectionCancellationTokenSource.Dispose();
                }
            }
        }

        /// <summary>
        /// Runs on every activation. It subscribes to data refreshes, restores a vehicle if none is
        /// selected, waits until the route list is on screen, and then runs AutoLoading. The
        /// messenger registrations come last, so selection changes made before that point do not
        /// reopen routes or download headers.
        /// </summary>
        protected override async void OnActivated(object sender, EventArgs e)
        {
            base.OnActivated(sender, e);
            ApplicationManager.Instance.AppDataRefreshed += OnAppDataRefreshed;

            if (SelectedVehicle == null)
            {
                // The callback receives the remembered vehicle when it is recent and still
                // present. Otherwise it receives the logged-in vehicle, and a null result also
                // falls back to the logged-in vehicle here.
                LoadLastSelectedVehicle(this, ApplicationManager.Instance, GarvoTraConfigurationCollection.Instance,
                    (lastSelectedVehicle) =>
                    {
                        // If null, it will take the default value
                        if (lastSelectedVehicle != null)
                        {
                            SelectedVehicle = lastSelectedVehicle;
                        }
                        else
                        {
                            SelectedVehicle = (VehicleEntity)applicationManager.LoggedInVehicle;
                        }
                    });
            }

            // When a remembered route is being reloaded, the loading UI appears before the refresh
            // so the user sees the reload in progress.
            if (GarvoTraConfigurationCollection.Instance.AutoReloadLastKnownRoute && !isAutoReloadRouteDialogOpen &&
                isAutoReloading)
            {
                this.View.InitiateLoadingUI(strings.AutoLoadingLastRoute, false);
            }

            // RefreshData can return before its UI-thread work has run. Waiting on this source,
            // which is completed inside that UI work, ensures AutoLoading sees a filled Routes
            // collection.
            var taskCompletionSource = new TaskCompletionSource<object>();
            await RefreshData(taskCompletionSource);
            await taskCompletionSource.Task;

            AutoLoading();

            // Resets the lift processor and processes the queue again on each activation.
            LiftProcessorHelper.Instance.ClearProcessor();
            LiftProcessorHelper.Instance.Process();

            MessengerInstance.Register<PropertyChangedMessage<RouteEntity>>(this, OnSelectedRouteChanged);
            MessengerInstance.Register<PropertyChangedMessage<VehicleEntity>>(this, OnSelectedVehicleChanged);
        }

        /// <summary>
        /// Reverses the OnActivated subscriptions, so data refreshes and selection messages raised
        /// while another screen is on top do not reload or open routes here.
        /// </summary>
        protected override void OnDeactivated(object sender, EventArgs e)
        {
            base.OnDeactivated(sender, e);
            ApplicationManager.Instance.AppDataRefreshed -= OnAppDataRefreshed;

            if (GarvoTraConfigurationCollection.Instance.AutoReloadLastKnownRoute)
            {
                // Clears any auto-reload loading state left on the view, so it does not persist
                // after the screen is left.
                View.SetAutoRouteLoadingUIFlag(false);
                View.CompleteLoadingUI();
            }

            MessengerInstance.Unregister<PropertyChangedMessage<RouteEntity>>(this, OnSelectedRouteChanged);
            MessengerInstance.Unregister<PropertyChangedMessage<VehicleEntity>>(this, OnSelectedVehicleChanged);
        }

        /// <summary>
        /// All four conditions must hold. For example, a distance of 50 m with a vehicle IdleTime
        /// of 0 returns false, and so does having no logged-in vehicle.
        /// </summary>
        private bool IsVehicleIdleEventEnabled()
        {
            return (GarvoTraConfigurationCollection.Instance.VehicleIdleDistanceInMetres > 0 &&
                           ApplicationManager.Instance.LoggedInVehicle != null &&
                           ApplicationManager.Instance.LoggedInVehicle.IdleTime != null &&
                           ApplicationManager.Instance.LoggedInVehicle.IdleTime > 0);
        }

        /// <summary>
        /// Reloads the route and schedule lists whenever ApplicationManager reports refreshed data,
        /// but only while this screen is active.
        /// </summary>
        private async void OnAppDataRefreshed(object sender, EventArgs e)
        {
            await RefreshData();
        }

        /// <summary>
        /// Connects each menu action the view raises to its handler on this controller.
        /// </summary>
        public override void AttachView(IWorkItemContainerSelectorView viewType)
        {
            View.OpenSchedule += OnOpenSchedule;
            View.ForceSync += OnForceSync;
            View.Close += OnClose;
            View.About += OnShowAboutDialog;
            View.AdhocSearchAndAudit += OnAdhocSearchAndAudit;
            View.OpenDiagnostics += OnOpenDiagnostics;
            View.SystemDiagnostics += OnSystemDiagnostics;
            View.VehicleCheckViewer += OnVehicleCheckViewer;
            View.AutoReloadRoute += OnAutoReloadRoute;
            View.DeleteAutoReloadRouteFile += OnDeleteAutoReloadRouteFile;
            View.OpenStressTest += OnOpenStressTest;
            View.BackupDatabase += OnBackupDatabase;
            View.ShowTruckMovingDialog += OnShowTruckMovingDialog;
        }

        /// <summary>
        /// Receives every SelectedRoute change, including a change to null; OnOpenRoute ignores
        /// null.
        /// </summary>
        private void OnSelectedRouteChanged(PropertyChangedMessage<RouteEntity> message)
        {
            OnOpenRoute(message.NewValue);
        }

        /// <summary>
        /// Each secondary screen is opened only after resetting the orientation to the default.
        /// </summary>
        private void OnOpenStressTest()
        {
            SetDefaultOrientation();
            Broadcast(new ShowControllerMessage<StressTestController>(this));
        }

        /// <summary>
        /// isBackupInProgress rejects a second tap while an upload runs, and the finally block
        /// always clears it. An UploadBackupException is logged with its formatted size and its
        /// reason; any other exception is logged generically. Each outcome shows a toast.
        /// </summary>
        private async void OnBackupDatabase()
        {
            if (isBackupInProgress)
            {
                Toaster.ShowToast(strings.UploadBackupAlreadyInProgress, IToastDuration.Short, IToastType.Information);
                return;
            }

            isBackupInProgress = true;

            Broadcast(new NotificationMessage(strings.UploadBackupUploadCommencing));

            try
            {
                await cloudBackupService.Backup();
                Toaster.ShowToast(strings.BackupSuccessful, IToastDuration.Short, IToastType.Information);
            }
            catch (UploadBackupException uploadBackupException)
            {
                Broadcast(new NotificationMessage(strings.UploadFailed, uploadBackupException, new Dictionary<string, string>
                {
                    { "BackupSize", uploadBackupException.BackupSizeFormatted },
                    { "BackupFailedReason", uploadBackupException.Message }
                }));
                Toaster.ShowToast(strings.UploadFailed, IToastDuration.Short, IToastType.Error);
            }
            catch (Exception exception)
            {
                Broadcast(new NotificationMessage(exception, nameof(OnBackupDatabase)));
                Toaster.ShowToast(strings.BackupFailed, IToastDuration.Short, IToastType.Error);
            }
            finally
            {
                isBackupInProgress = false;
            }
        }

        /// <summary>
        /// Opens a route in two stages. A background thread may first download the route's items
        /// while sync is paused. Then callback shows the collection or normal route controller.
        /// isRouteOpen blocks a second open until the controller closes, or until the download
        /// fails or is cancelled.
        /// </summary>
        private void OnOpenRoute(RouteEntity route)
        {
            if (route != null && !isRouteOpen)
            {
                isRouteOpen = true;

                // Captured by the download thread. Setting it to null in the cancel handler makes
                // the later callback?.Invoke do nothing, so a cancelled download never opens the
                // route.
                Action callback = () =>
                {
                    // Looks the route up again by id. Whenever the lookup callback supplies a
                    // route, it replaces the captured route, which all later reads of route then
                    // use.
                    Broadcast(new GetEntityByIdMessage<CollectionRouteEntity>(route.RouteId, false,
                        (newRoute) =>
                        {
                            //When re-downloading a captive route, the worked qty total has been included. The values passed in this way will override the values contained in the database.
                            if (newRoute != null)
                                route = newRoute;
                        }));

                    // The route, cast to CollectionRouteEntity for collection routes, and the
                    // current screen orientation are passed to the route controller.
                    var additionalValues = new Dictionary<string, object>
                    {
                        {"Route", route.IsCollectionRoute ? (CollectionRouteEntity) route : route},
                        {"ScreenOrientation", View.GetOrientation()},
                    };

                    // The inventory validation helper is passed only to routes that have
                    // validation enabled.
                    if (route.IsInventoryValidationEnabled)
                    {
                        additionalValues.Add("InventoryValidationListHelper", InventoryValidationListHelper);
                    }

                    // Collection routes skip the operator id dialog in helper login mode.
                    if (route.IsCollectionRoute)
                        Broadcast(new ShowControllerMessage<CollectionRouteController>(this,
                            additionalData: additionalValues, skipOperatorIdDialogCheck: mobileConfiguration.IsHelperLoginMode,
                            onShownHandler: (sender, e) =>
                            {
                                // Once the route screen is showing, the reload is finished. Trail
                                // points are tagged with the route, the activity timer is stopped
                                // and activity is re-enabled, and ReloadRouteId is cleared so
                                // AutoLoading does not reopen the route again.
                                isAutoReloading = false;
                                VehicleTrailHelper.Instance.SetTrailOwnerDetails(new EntityOwnerDetails
                                {
                                    OwnerId = route.RouteId,
                                    OwnerType = EntityOwnerType.Route
                                });
                                activityDisableTimer.Stop();
                                this.View.DisableActivity(false);
                                ApplicationManager.Instance.ReloadRouteId = null;
                            }, onClosedHandler: (sender, e) =>
                            {
                                // On close, the loading UI is closed and the trail owner is
                                // cleared. When the controller returns true, the stoplist settings
                                // are resent to the hardware services. The route is then released
                                // and old route items are deleted in the background.
                                this.View.CompleteLoadingUI();
                                VehicleTrailHelper.Instance.SetTrailOwnerDetails(null);
                                if (e.ControllerResult != null && e.ControllerResult is bool &&
                                    (bool) e.ControllerResult)
                                {
                                    // External Hardware Services Integration - update HWS with stoplist enabled setting for Collection Routes
                                    if (ApplicationManager.Instance.IsHardwareServicesConfigured)
                                    {
                                        ApplicationManager.Instance.SendHwServicesStoplistSettings();
                                    }
                                }

                                isRouteOpen = false;
                                DeleteOldRouteItems();
                            }));
                    else
                        Broadcast(new ShowControllerMessage<RouteController>(this, additionalData: additionalValues,
                            false,
                            onShownHandler: (sender, e) =>
                            {
                                isAutoReloading = false;
                                VehicleTrailHelper.Instance.SetTrailOwnerDetails(new EntityOwnerDetails
                                {
                                    OwnerId = route.RouteId,
                                    OwnerType = EntityOwnerType.Route
                                });
                            }, onClosedHandler: (sender, e) =>
                            {
                                this.View.CompleteLoadingUI();
                                VehicleTrailHelper.Instance.SetTrailOwnerDetails(null);
                                if (e.ControllerResult != null && e.ControllerResult is bool &&
                                    (bool)e.ControllerResult)
                                {
                                    // External Hardware Services Integration - update HWS with stoplist enabled setting for Route
                                    if (ApplicationManager.Instance.IsHardwareServicesConfigured)
                                    {
                                        ApplicationManager.Instance.SendHwServicesStoplistSettings();
                                    }
                                }

                                isRouteOpen = false;
                            }));
                };

                // Set to false by the cancel handler, so a download aborted by the user does not
                // also show a failure dialog.
                bool showFailureMessage = true;

                new Thread(() =>
                {
                    // The items are downloaded here only when neither constant route-visit sync
                    // nor start-before-download is configured; otherwise the route opens at once.
                    if (!GarvoTraConfigurationCollection.Instance.CollectionRouteConstantlySyncronizeRouteVisits
                        && !GarvoTraConfigurationCollection.Instance.IsRouteStartBeforeDownload)
                    {
                        try
                        {
                            // Sync is paused for the download. Both the finally block and the
                            // cancel handler resume it.
                            PauseSync();

                            workItemDownloadStartTime = DateTime.UtcNow;
                            Broadcast(new NotificationMessage("#Stats: WorkItem Download Start :" + workItemDownloadStartTime));

                            // The cancellable loading UI is shown only when no auto-reload is
                            // driving the UI. Its handler deselects the route and unticks it in
                            // the view, so the user can pick again.
                            if (!isAutoReloadRouteDialogOpen && !isAutoReloading)
                            {
                                this.View.InitiateLoadingUI(strings.LoadingRouteVisitsForRoute, true,
                                    (s, e) =>
                                    {
                                        showFailureMessage = false;
                                        callback = null;

                                        isRouteOpen = false;
                                        SelectedRoute = null;
                                        View.UncheckRoute();

                                        ResumeSync();
                                    });
                            }

                            // A blocking download, which is why this work runs on its own thread
                            // rather than the UI thread.
                            RouteItemHelper.ReloadRouteAndRouteItems(route, this, true);

                            var workItemLoadDuration = DateTime.UtcNow - workItemDownloadStartTime;
                            Broadcast(new NotificationMessage("#Stats: WorkItem Download End : PASS : Duration : " + workItemLoadDuration));
                            callback?.Invoke();
                        }
                        catch (Exception exception)
                        {
                            if (showFailureMessage)
                            {
                                // A timeout shows up as the inner exception and gets its own
                                // message; any other failure gets the generic failure message.
                                if (exception.InnerException is System.TimeoutException)
                                {
                                    Broadcast(new ShowMessageDialogMessage(this, strings.LoadingRouteVisitsFailed,
                                        strings.LoadingRouteTimedOutMessage));
                                }
                                else
                                {
                                    Broadcast(new ShowMessageDialogMessage(this, strings.LoadingRouteVisitsFailed,
                                        strings.LoadingRouteVisitsFailedMessage));
                                }

                                Broadcast(new NotificationMessage(exception, nameof(OnOpenRoute)));
                                // Clears the selection so the same route can be chosen again after
                                // a failure.
                                isRouteOpen = false;
                                SelectedRoute = null;
                                View.UncheckRoute();
                            }
                        }
                        finally
                        {
                            // The loading UI is completed here only when this thread started it,
                            // which is the same condition as above.
                            if (!isAutoReloadRouteDialogOpen && !isAutoReloading)
                            {
                                this.View.CompleteLoadingUI();
                            }

                            ResumeSync();
                        }
                    }
                    else
                    {
                        callback?.Invoke();
                    }
                })
                { Priority = ThreadPriority.Normal }.Start();

                // External Hardware Services Integration - configure HardwareManager
                if (ApplicationManager.Instance.IsHardwareServicesConfigured)
                {
                    ApplicationManager.Instance.SendHwServicesStoplistSettings(route.HardwareNoTagStopEnabled, route.HardwareStoplistEnabled);
                    ApplicationManager.Instance.SendHwServicesTriggeredEventsSettings(route.ZeroWeightAlertLimit, route.NoRFIDAlertLimit);
                }
            }
        }

        /// <summary>
        /// Opens a schedule, requiring an operational vehicle check first. If the schedule has no
        /// check and checks are enabled, VehicleCheckController is shown, and the schedule opens
        /// only when that controller returns true. If a check exists or checks are disabled, the
        /// schedule opens directly.
        /// </summary>
        private void OnOpenSchedule(ScheduleEntity schedule)
        {
            if (schedule != null && !isScheduleOpen)
            {
                isScheduleOpen = true;
                var vehicleCheckHelper = new VehicleCheckHelper(this);
                var vehicleCheck = vehicleCheckHelper.LoadCheck(VehicleCheckEntity.VehicleCheckOwner.Schedule,
                    schedule.ScheduleId, VehicleCheckEntity.VehicleCheckType.Operational);
                if (vehicleCheck == null && SystemConfiguration.EnableVehicleChecks)
                {
                    if (!isVehicleChecksOpen)
                    {
                        isVehicleChecksOpen = true;
                        var previousCheck = vehicleCheckHelper.LoadLastCheck();
                        var additionalValues = new Dictionary<string, object>
                        {
                            {"PreviousCheck", previousCheck},
                            {"Schedule", schedule},
                            {"VehicleCheckType", VehicleCheckEntity.VehicleCheckType.Operational}
                        };

                        SetDefaultOrientation();
                        Broadcast(new ShowControllerMessage<VehicleCheckController>(this, additionalValues, false, null,
                            (sender, arg) =>
                            {
                                isVehicleChecksOpen = false;
                                // The "is true" pattern matches only a boxed boolean true. Any
                                // other result, null included, releases isScheduleOpen without
                                // opening the schedule.
                                isScheduleOpen = arg.ControllerResult is true;
                                if (isScheduleOpen)
                                {
                                    OpenScheduleController(schedule);
                                }
                            }));
                    }
                }
                else
                {
                    OpenScheduleController(schedule);
                }
            }
        }

        /// <summary>
        /// Schedules that need a manifest open ManifestScheduleController; all others open
        /// StreetScheduleController. Both tag trail points with the schedule while open, and both
        /// release isScheduleOpen when closed.
        /// </summary>
        private void OpenScheduleController(ScheduleEntity schedule)
        {
            var additionalValues = new Dictionary<string, object>
            {
                {"Schedule", schedule},
            };

            if (schedule.IsManifestRequired)
            {
                Broadcast(new ShowControllerMessage<ManifestScheduleController>(this, additionalValues, false,
                    onShownHandler: (sender, e) =>
                    {
                        VehicleTrailHelper.Instance.SetTrailOwnerDetails(new EntityOwnerDetails
                        {
                            OwnerId = schedule.ScheduleId,
                            OwnerType = EntityOwnerType.Schedule
                        });
                    },
                    onClosedHandler: (sender, e) =>
                    {
                        VehicleTrailHelper.Instance.SetTrailOwnerDetails(null);
                        isScheduleOpen = false;
                    }));
                return;
            }

            Broadcast(new ShowControllerMessage<Client.Street.StreetScheduleController>(this, additionalValues, false,
                onShownHandler: (sender, e) =>
                {
                    VehicleTrailHelper.Instance.SetTrailOwnerDetails(new EntityOwnerDetails
                    {
                        OwnerId = schedule.ScheduleId,
                        OwnerType = EntityOwnerType.Schedule
                    });
                },
                onClosedHandler: (sender, e) =>
                {
                    VehicleTrailHelper.Instance.SetTrailOwnerDetails(null);
                    isScheduleOpen = false;
                }));
        }

        private void OnSelectedVehicleChanged(PropertyChangedMessage<VehicleEntity> message)
        {
            OnUpdateVehicleSelection(message.NewValue);
        }

        /// <summary>
        /// Records the vehicle and updates the stream at once. Then, unless constant route-visit
        /// sync is on, a background thread updates the idle watcher and asks the server for this
        /// vehicle's route headers. The request's completion callback reloads the lists through
        /// RefreshData.
        /// </summary>
        private void OnUpdateVehicleSelection(VehicleEntity vehicle)
        {
            SelectedVehicle = vehicle;
            // With a null vehicle, SaveLastSelectedVehicle stores the logged-in vehicle's id
            // instead.
            SaveLastSelectedVehicle(this, ApplicationManager.Instance, SelectedVehicle);
            ConfigureRtspStream(SelectedVehicle);

            if (vehicle != null)
            {
                if(!GarvoTraConfigurationCollection.Instance.CollectionRouteConstantlySyncronizeRouteVisits)
                {
                    new Thread(() =>
                    {
                        try
                        {

                            if (!isAutoReloadRouteDialogOpen && !isAutoReloading)
                            {
                                this.View.InitiateLoadingUI(strings.LoadingRouteHeaders, false);
                            }

                            // Logic to determine if Vehicle Idle should be running or not.
                            if (IsVehicleIdleEventEnabled())
                            {
                                VehicleIdleHelper.Instance.AdjustTimeOrStart(this, LocationManager,
                                    ApplicationManager.Instance,
                                    GarvoTraConfigurationCollection.Instance.VehicleIdleDistanceInMetres, Toaster);
                            }
                            else
                            {
                                VehicleIdleHelper.Instance.Stop();
                            }

                            // The helper-login route id from the application configuration is sent
                            // with the vehicle id in the inbound request parameters.
                            var routeId = ApplicationManager.Instance.GetConfiguration().HelperLogin_RouteId;

                            var additionalInboundParams = CollectionRouteHandlerParamHelper
                                .PrepareVehicleInboundParams(vehicle.VehicleId, routeId);
                            startTimeHeadersDownload = DateTime.UtcNow;
                            Broadcast(new NotificationMessage("#Stats: Route Headers Download Start: " +
                                                              startTimeHeadersDownload));

                            // The route headers arrive asynchronously. RefreshData runs when the
                            // request completes, and it keeps only collection routes whose
                            // VehicleId matches SelectedVehicle.
                            this.Broadcast(new SendImmediateInboundRequestMessage<CollectionRouteEntity>(
                                new CollectionRouteEntity(), this, additionalInboundParams, true, async () =>
                                {
                                    await RefreshData();
                                }));

                            if (!isAutoReloadRouteDialogOpen && !isAutoReloading)
                            {
                                this.View.CompleteLoadingUI();
                            }

                            var routeHeaderDownloadDuration = DateTime.UtcNow - startTimeHeadersDownload;
                            Broadcast(new NotificationMessage("#Stats: Route Headers Download End : Duration : " +
                                                              routeHeaderDownloadDuration));
                        }
                        catch (Exception error)
                        {
                            // On failure, the loading UI is closed only if this thread opened it.
                            // The error is logged, and a dialog tells the user that loading routes
                            // failed.
                            if (!isAutoReloadRouteDialogOpen && !isAutoReloading)
                            {
                                this.View.CompleteLoadingUI();
                            }

                            this.Broadcast(new NotificationMessage(error, nameof(OnUpdateVehicleSelection)));
                            this.Broadcast(new ShowMessageDialogMessage(this, strings.LoadingRoutesFailed,
                                strings.LoadingRoutesFailedMessage));
                        }
                    })
                    { Priority = ThreadPriority.Normal }.Start();
                }
            }
        }

        /// <summary>
        /// Starts the stream manager with SelectedVehicle's photo delay when the given vehicle has
        /// DvrEnabled; a null vehicle or a disabled one stops it. Every caller passes
        /// SelectedVehicle.
        /// </summary>
        private void ConfigureRtspStream(VehicleEntity vehicleEntity)
        {
            if (vehicleEntity?.DvrEnabled == true)
            {
                ApplicationManager.Instance.StartRtspManager(SelectedVehicle.DvrPhotoDelay);
            }
            else
            {
                ApplicationManager.Instance.StopRtspManager();
            }
        }

        /// <summary>
        /// Loads all vehicles, sorts them by code and then filters them for the logged-in user.
        /// With outlet filtering on and a user who has outlets, a vehicle is kept if it shares at
        /// least one outlet id with the user: user {5} keeps vehicle {3,5} and drops {3}. A user
        /// with a subcontractor sees only that subcontractor's vehicles.
        /// </summary>
        public void RefreshVehicles()
        {
            this.Broadcast(new GetAllEntitiesMessage<VehicleEntity>(vehicles =>
            {
                //sort vehicles
                vehicles = vehicles.OrderBy(x => x.VehicleCode).ToList();
                if (SystemConfiguration.FilterVehiclesByLinkedOutlets && loggedInUser != null)
                {
                    if (loggedInUser.LinkedOutletIds?.Count > 0)
                        vehicles = vehicles.Where(v => v.LinkedOutletIds.Any(vo =>
                            loggedInUser.LinkedOutletIds.Any(uo => vo.Equals(uo)))).ToList();
                }

                if (loggedInUser != null)
                {
                    if (loggedInUser.SubContractorId.HasValue)
                        vehicles = vehicles.Where(v => v.SubContractorId == loggedInUser.SubContractorId).ToList();
                }

                Vehicles.Reset(vehicles);
            }));
        }

        public override void PerformLogout()
        {
            base.PerformLogout();
        }

        public void Logout()
        {
            OnLogout();
        }

        /// <summary>
        /// Forces upload of send-queue.
        /// </summary>
        private void OnForceSync()
        {
            ApplicationManager.Instance.ForceSync();
        }

        /// <summary>
        /// Displays the truck moving dialog.
        /// </summary>
        private void OnShowTruckMovingDialog()
        {
            // The demo-features flag from configuration is passed on to the truck moving dialog
            // together with the location text.
            bool demoActive = GarvoTraConfigurationCollection.Instance.IsDemoFeaturesActive;
            string locationText = "lat, long";

            DisplayTruckMovingDialog(locationText, demoActive);
        }

        /// <summary>
        /// Display device About/Info.
        /// </summary>
        private void OnShowAboutDialog()
        {
            if (aboutInfo != null)
            {
                View.ShowAboutDialog(aboutInfo);
            }
        }

        /// <summary>
        /// Asks for confirmation before quitting; only the first dialog choice shuts the
        /// application down.
        /// </summary>
        private void OnClose()
        {
            Action<DialogChoice> handler = (choice) =>
            {
                if (choice == DialogChoice.First)
                {
                    View.ShutdownApplication();
                }
            };


            Broadcast(new ShowChoiceDialogMessage(this,
                string.Format(strings.ExitApplication, ApplicationManager.Instance.ApplicationName), strings.AreYouSure,
                false, handler, true));
        }

        /// <summary>
        /// Tears down in this order: Bluetooth, hardware services, stream manager, lift queue,
        /// vehicle trail and idle watcher. Base closing runs last. The idle watcher is stopped only
        /// if its enabling conditions still hold at close time.
        /// </summary>
        protected override void OnClosed(object sender, EventArgs e)
        {
            Broadcast(new NotificationMessage("Closing the Route Screen or Entire App..."));
            CloseBLEConnection();

            if (ApplicationManager.Instance.IsHardwareServicesConfigured)
            {
                Broadcast(new NotificationMessage("HWS is configured while closing..."));
                ApplicationManager.Instance.HWServicesHardwareTriggeredEventReceived -= OnHWServicesHardwareTriggeredEventReceived;
                ApplicationManager.Instance.StopHardwareIntegrationManager();
            }
            else
            {
                Broadcast(new NotificationMessage("HWS isn't configured while closing..."));
            }

            ApplicationManager.Instance.StopRtspManager();

            LiftProcessorHelper.Instance.Stop();

            // Stop the vehicle trail if enabled
            if(GarvoTraConfigurationCollection.Instance.DeviceLocation_VehicleTrail_Enabled)
            {
                VehicleTrailHelper.Instance.Stop();
            }

            // Check if we need to stop Vehicle Idle logic
            if (IsVehicleIdleEventEnabled())
            {
                VehicleIdleHelper.Instance.Stop();
            }

            base.OnClosed(sender, e);
        }

        private void OnAdhocSearchAndAudit()
        {
            SetDefaultOrientation();
            Broadcast(new ShowControllerMessage<CustomerSiteAuditSearchController>(this));
        }

        private void OnOpenDiagnostics()
        {
            SetDefaultOrientation();
            Broadcast(new ShowControllerMessage<DiagnosticOverviewController>(this));
        }

        private void OnSystemDiagnostics()
        {
            SetDefaultOrientation();
            Broadcast(new ShowControllerMessage<GarvoTraSystemDiagnosticsController>(this));
        }

        /// <summary>
        /// Opens the viewer for the most recent vehicle check; when there is none, it logs and
        /// toasts that none was found.
        /// </summary>
        private void OnVehicleCheckViewer()
        {
            var vehicleCheckHelper = new VehicleCheckHelper(this);
            var lastCheck = vehicleCheckHelper.LoadLastCheck();

            if (lastCheck != null)
            {
                SetDefaultOrientation();
                var additionalValues = new Dictionary<string, object>{ {"VehicleCheck", lastCheck}};
                Broadcast(new ShowControllerMessage<VehicleCheckViewerController>(this, additionalValues));
            }
            else
            {
                Broadcast(new NotificationMessage(strings.NoVehicleCheckFound.ToUpper()));
                Toaster.ShowToast(strings.NoVehicleCheckFound, IToastDuration.Short, IToastType.None);
            }
        }

        /// <summary>
        /// Does nothing for a null route; otherwise it shows the route's notes in a message box.
        /// </summary>
        public void ShowRouteNotes(RouteEntity route)
        {
            if (route != null)
                View.ShowMessage(strings.Notes, route.Notes);
        }

        /// <summary>
        /// Remembers the chosen vehicle in a per-user file whose name comes from the
        /// LastSelectedVehicle format string. It throws on a missing manager or broadcaster, and a
        /// null vehicle falls back to the logged-in vehicle's id.
        /// </summary>
        private void SaveLastSelectedVehicle(IBroadcaster broadcaster, IApplicationManager applicationManager,
            VehicleEntity vehicle)
        {
            if (applicationManager == null)
            {
                throw new Exception("applicationManager is null");
            }

            if (broadcaster == null)
            {
                throw new Exception("broadcaster is null");
            }

            string fileName = GetLastSelectedVehicleFileName(applicationManager);
            int vehicleId = vehicle?.VehicleId ?? GetLoggedInVehicleId(applicationManager);

            SaveLastSelectedVehicleSummary(broadcaster, fileName, vehicleId);
        }

        private string GetLastSelectedVehicleFileName(IApplicationManager applicationManager)
        {
            return string.Format(strings.LastSelectedVehicle, applicationManager.LoggedInUsername);
        }

        private int GetLoggedInVehicleId(IApplicationManager applicationManager)
        {
            return applicationManager.LoggedInVehicle.VehicleId;
        }

        /// <summary>
        /// Returns null for null or empty content instead of calling the JSON deserializer.
        /// </summary>
        private LastSelectedVehicleSummary GetLastSelectedVehicleSummaryFromLoadedData(string loadedData)
        {
            if (!string.IsNullOrEmpty(loadedData))
            {
                return JsonConvert.DeserializeObject<LastSelectedVehicleSummary>(loadedData);
            }

            return null;
        }

        /// <summary>
        /// Reads the existing summary first and rewrites it only when the vehicle id differs, so
        /// CreationTimestamp measures how long the same vehicle has been selected. Example: id 12
        /// saved at 08:00 and 12 chosen again at 10:00 keeps 08:00; choosing 15 writes 15 with the
        /// current UTC time. A missing file creates a new summary.
        /// </summary>
        private void SaveLastSelectedVehicleSummary(IBroadcaster broadcaster, string fileName, int vehicleId)
        {
            broadcaster.Broadcast(new LoadDataMessage(fileName, loadedData =>
            {
                LastSelectedVehicleSummary summary = GetLastSelectedVehicleSummaryFromLoadedData(loadedData);

                if (summary != null)
                {
                    if (!summary.VehicleId.Equals(vehicleId))
                    {
                        summary.VehicleId = vehicleId;
                        summary.CreationTimestamp = DateTime.UtcNow;
                        PersistLastSelectedVehicleSummary(broadcaster, fileName, summary);
                    }
                }
                else
                {
                    summary = new LastSelectedVehicleSummary
                    {
                        VehicleId = vehicleId,
                        CreationTimestamp = DateTime.UtcNow
                    };

                    PersistLastSelectedVehicleSummary(broadcaster, fileName, summary);
                }
            }));
        }

        private void PersistLastSelectedVehicleSummary(IBroadcaster broadcaster, string fileName,
            LastSelectedVehicleSummary lastSelectedVehicleSummary)
        {
            string json = JsonConvert.SerializeObject(lastSelectedVehicleSummary);
            broadcaster.Broadcast(new SaveDataMessage(fileName, json));
        }

        /// <summary>
        /// Restores the remembered vehicle if its summary is younger than
        /// LastKnownRouteExpiryTimeInHours. Example: with 12 hours the limit is 43200 s, so a
        /// summary saved 5 hours ago (18000 s) is used. An expired file is deleted. In every
        /// fallback the callback receives the logged-in vehicle, and it receives null when the
        /// remembered id is not among the stored vehicles.
        /// </summary>
        private void LoadLastSelectedVehicle(IBroadcaster broadcaster, IApplicationManager applicationManager,
            GarvoTraConfigurationCollection configurationCollection, Action<VehicleEntity> callback)
        {
            var fileName = string.Format(strings.LastSelectedVehicle, applicationManager.LoggedInUsername);

            broadcaster.Broadcast(new LoadDataMessage(fileName, (loadedData) =>
            {
                if (!string.IsNullOrEmpty(loadedData))
                {
                    var lastSelectedVehicleSummary =
                        JsonConvert.DeserializeObject<LastSelectedVehicleSummary>(loadedData);

                    if ((DateTime.UtcNow - lastSelectedVehicleSummary.CreationTimestamp).TotalSeconds <
                        (configurationCollection.LastKnownRouteExpiryTimeInHours) * 3600)
                    {
                        broadcaster.Broadcast(new GetAllEntitiesMessage<VehicleEntity>((vehicles) =>
                        {
                            // When no vehicles are stored at all, the logged-in vehicle is used
                            // instead of searching.
                            if (vehicles != null && vehicles.Any())
                            {
                                callback?.Invoke(vehicles.FirstOrDefault(v => v.VehicleId.Equals(lastSelectedVehicleSummary.VehicleId)));
                            }
                            else
                            {
                                callback?.Invoke((VehicleEntity)applicationManager.LoggedInVehicle);
                            }
                        }));

                    }
                    else
                    {
                        var fileName = string.Format(strings.LastSelectedVehicle, applicationManager.LoggedInUsername);
                        broadcaster.Broadcast(new DeleteDataMessage(fileName));

                        callback?.Invoke((VehicleEntity)applicationManager.LoggedInVehicle);
                    }
                }
                else
                {
                    callback?.Invoke((VehicleEntity)applicationManager.LoggedInVehicle);
                }
            }));
        }

        // Check if route is expired per user selected (applicationManager.LoggedInVehicle) vehicle.
        private bool IsRouteExpired(CollectionRouteEntity route)
        {
            return route.DaysBeforeExpiry == -1
          ? false
          : route.DaysBeforeExpiry != null && route.DaysBeforeExpiry > 0
              ? route.RouteDate == DateTime.MinValue ? false : DateTime.UtcNow.Subtract(route.RouteDate).TotalDays >
                    route.DaysBeforeExpiry
              : route.RouteDate != DateTime.MinValue &&
                DateTime.UtcNow.Subtract(route.RouteDate).TotalDays >
                GarvoTraConfigurationCollection.Instance.DaysBeforeExpiry;
        }

        /// <summary>
        /// Rebuilds allRoutes and the schedule list. Expired collection routes are handed to a
        /// background deletion and left out. Other collection routes are kept only for the selected
        /// vehicle, while normal routes are all added. Helper login mode keeps only the helper
        /// route. The taskCompletionSource, when given, completes after the UI filter has run.
        /// </summary>
        private async Task RefreshData(TaskCompletionSource<object> taskCompletionSource = null)
        {
            // Start building our routes collection and include all relevant data.
            List<RouteEntity> routes = new List<RouteEntity>();

            // Get all collection routes.
            IList<CollectionRouteEntity> collectionRoutes = await asyncBroadcaster.BroadcastAsync(
                new GetAllEntitiesMessage<CollectionRouteEntity>());
            if (collectionRoutes != null && collectionRoutes.Any())
            {
                // Iterates over a copy of the query result.
                foreach (var route in collectionRoutes.ToList())
                {
                    // Check if route is expired per user selected (applicationManager.LoggedInVehicle) vehicle.
                    if (IsRouteExpired(route))
                    {
                        // Passing route to check if configured to delete expired versus complete expired.
                        // Only start the routine to complete expired route if not running already.
                        if (!isCompletingExpiredRoute)
                        {
                            // Set before the thread starts, so another expired route found in this
                            // loop or in a concurrent refresh does not start a second deletion.
                            isCompletingExpiredRoute = true;

                            new Thread(() =>
                            {
                                RouteHelper.DeleteExpiredRoute(this, route);
                                isCompletingExpiredRoute = false;
                            })
                            { Priority = ThreadPriority.Normal }.Start();
                        }
                    }
                    else
                    {
                        // Add to the route list filtered by route vehicle and active selected vehicle.
                        if (SelectedVehicle != null && SelectedVehicle.VehicleId == route.VehicleId)
                        {
                            routes.Add(route);
                        }
                    }
                }
            }

            // Get all normal routes.
            IList<RouteEntity> normalRoutes = await asyncBroadcaster.BroadcastAsync(new GetAllEntitiesMessage<RouteEntity>());
            if (normalRoutes != null && normalRoutes.Any())
            {
                routes.AddRange(normalRoutes);
            }

            if (mobileConfiguration.IsHelperLoginMode)
            {
                // In helper login mode only the route whose id matches the configured
                // HelperLogin_RouteId remains, normal routes included.
                routes = routes.Where(p => p.RouteId == GarvoTraConfigurationCollection.Instance.HelperLogin_RouteId).ToList();
            }

            // Sort the routes.
            allRoutes = routes
                .OrderByDescending(x => x.RouteDate)
                .ThenByDescending(x => x.RouteId)
                .ToArray();

            // Set the UI - view model is a Messenger attached property.
            this.uiDispatcher.CheckBeginInvokeOnUI(() =>
            {
                ApplyRouteFilter();

                // Completed inside the UI action, so OnActivated resumes only after Routes holds
                // the filtered list.
                taskCompletionSource?.SetResult(new object());
            });

            if (GarvoTraConfigurationCollection.Instance.IsSchedulesEnabled)
            {
                // Start building our schedule collection and include all relevant data.
                List<ScheduleEntity> schedules = new List<ScheduleEntity>();

                // Get all streets schedules.
                IList<CollectionScheduleEntity> collectionSchedule =
                    await asyncBroadcaster.BroadcastAsync(new GetAllEntitiesMessage<CollectionScheduleEntity>());
                if (collectionSchedule != null && collectionSchedule.Any())
                {
                    foreach (var schedule in collectionSchedule)
                    {
                        // One query per schedule to count its jobs; a null result counts as 0.
                        var scheduleJobs = await asyncBroadcaster.BroadcastAsync(
                            new GetEntitiesByParentTemplateMessage<CollectionJobEntity>(schedule));
                        schedule.JobsCount = scheduleJobs?.Count ?? 0;

                        schedules.Add(schedule);
                    }
                }

                // Get all container/cage schedules.
                IList<ContainerScheduleEntity> containerSchedules =
                    await asyncBroadcaster.BroadcastAsync(new GetAllEntitiesMessage<ContainerScheduleEntity>());
                if (containerSchedules != null && containerSchedules.Any())
                {
                    foreach (var schedule in containerSchedules)
                    {
                        var scheduleJobs = await asyncBroadcaster.BroadcastAsync(
                            new GetEntitiesByParentTemplateMessage<ContainerJobEntity>(schedule));
                        schedule.JobsCount = scheduleJobs?.Count ?? 0;

                        schedules.Add(schedule);
                    }
                }

                // Sort the schedules.
                schedules = schedules
                    .OrderByDescending(x => x.ScheduledDate)
                    .ThenByDescending(x => x.ScheduleId)
                    .ToList();

                // Set the UI - view model is a Messenger attached property.
                this.View.SetSchedules(schedules);
            }
        }

        /// <summary>
        /// Decides what to open automatically after a refresh. Helper login mode opens the first
        /// listed route. Otherwise there are two options: a pending ReloadRouteId is reopened after
        /// a 3 s pause with activity disabled, or the last-known route is offered for reload.
        /// Separately, a single route dated today triggers the auto-open prompt.
        /// hasAutoLoadBeenAttempted is set in every case, so that prompt appears only once.
        /// </summary>
        private void AutoLoading()
        {
            if (mobileConfiguration.IsHelperLoginMode)
            {
                // Routes can be empty, and then null is passed, which OnOpenRoute ignores.
                OnOpenRoute(Routes.FirstOrDefault());
            }
            else
            {
                if (ApplicationManager.Instance.ReloadRouteId == null &&
                    GarvoTraConfigurationCollection.Instance.AutoReloadLastKnownRoute && !isAutoReloadRouteDialogOpen
                    && !isAutoReloading && !hasAutoReloadBeenAttempted)
                {
                    StartAutoReloadRoute();
                }
                else if (ApplicationManager.Instance.ReloadRouteId != null)
                {
                    Broadcast(new GetEntityByIdMessage<CollectionRouteEntity>(
                        ApplicationManager.Instance.ReloadRouteId.Value,
                        false, async (CollectionRouteEntity route) =>
                        {
                            // Starts the 15 s activity timer and disables activity. The collection
                            // route controller's shown handler undoes both once the route is on
                            // screen.
                            activityDisableTimer.Start();

                            this.View.DisableActivity(true);
                            await Task.Delay(3000);

                            // Forced to false so the reopen is not blocked by the isRouteOpen
                            // re-entry guard.
                            isRouteOpen = false;
                            OnOpenRoute(route);
                        }));
                }

                if (GarvoTraConfigurationCollection.Instance.AutoOpenRoute && !hasAutoLoadBeenAttempted &&
                    !isAutoReloadRouteDialogOpen)
                {
                    // Searches the filtered Routes, so a route hidden by the today filter is not
                    // considered. Two routes dated today give no prompt.
                    var todaysRoutes = Routes.Where(r => r.RouteDate.Date == DateTime.Today).ToList();

                    if (todaysRoutes.Count == 1 && !isAutoReloading)
                    {
                        // The "as" cast hands the dialog null when today's single route is a
                        // normal route rather than a collection route.
                        View.ShowAutoReloadRouteDialog(todaysRoutes[0] as CollectionRouteEntity,
                            title: strings.AutoOpenRoute_Title,
                            message: strings.AutoOpenRoute_Message);
                    }
                }
            }
            hasAutoLoadBeenAttempted = true;
        }

        /// <summary>
        /// Used by the reload dialog and by OnExternalNavMarkerLoaded. When the route is found,
        /// setting SelectedRoute broadcasts the change, and OnSelectedRouteChanged opens it. When
        /// it is not found, the loading UI stays open.
        /// </summary>
        private void OnAutoReloadRoute(int routeToReloadId)
        {
            isAutoReloadRouteDialogOpen = false;
            this.View.InitiateLoadingUI(strings.AutoLoadingLastRoute, false);

            Broadcast(new GetEntityByIdMessage<CollectionRouteEntity>(routeToReloadId, false, routeToReload =>
            {
                if (routeToReload != null)
                {
                    View.SetAutoRouteLoadingUIFlag(true);
                    SelectedRoute = routeToReload;
                }
            }));
        }

        /// <summary>
        /// Ends any reload in progress: the loading UI is closed, both flags are cleared, and the
        /// last-known-route file is deleted so it is not offered again.
        /// </summary>
        private void OnDeleteAutoReloadRouteFile()
        {
            this.View.CompleteLoadingUI();

            isAutoReloadRouteDialogOpen = false;
            isAutoReloading = false;

            Broadcast(new DeleteDataMessage(strings.LastKnownRoute));
        }

        /// <summary>
        /// Reads the last-known-route JSON. If its CreationTimestamp is within
        /// LastKnownRouteExpiryTimeInHours, its RouteId parses as an integer, and that id is a
        /// collection route in the current Routes list, it goes on to check the external navigation
        /// marker. Any exception while reading or parsing is logged and the reload is skipped.
        /// </summary>
        private void StartAutoReloadRoute()
        {
            Broadcast(new LoadDataMessage(strings.LastKnownRoute, (loadedData) =>
            {
                try
                {
                    if (loadedData != null)
                    {
                        var result = JsonConvert.DeserializeObject<JObject>(loadedData);

                        if (result == null)
                        {
                            return;
                        }

                        var seconds =
                            (DateTime.UtcNow - result["CreationTimestamp"].ToObject<DateTime>())
                            .TotalSeconds;
                        if (seconds < (GarvoTraConfigurationCollection.Instance.LastKnownRouteExpiryTimeInHours) * 3600)
                        {
                            // Only routes currently listed, and therefore already filtered by
                            // vehicle and the today filter, can be reloaded.
                            List<RouteEntity> availableRoutes = Routes.ToList();

                            var routeIdString = result["RouteId"].ToObject<string>();
                            // RouteId is read as a string; a value that does not parse as an
                            // integer skips the reload.
                            var parsed = int.TryParse(routeIdString, out int routeId);
                            if (parsed)
                            {
                                var routeToReload =
                                    availableRoutes.FirstOrDefault(x => x.RouteId == routeId) as CollectionRouteEntity;
                                if (routeToReload != null)
                                {
                                    Broadcast(new LoadDataMessage(strings.ExternalNavigationActive,
                                        (navMarker) => { OnExternalNavMarkerLoaded(navMarker, routeId, routeToReload); }));
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    ApplicationManager.Instance.Broadcast(new NotificationMessage(ex, nameof(StartAutoReloadRoute)));
                }
            }));
        }

        /// <summary>
        /// The last-known-route file is deleted first, so each stored route is offered only once.
        /// If the navigation marker exists, it is deleted and the route reloads without asking.
        /// Otherwise the reload dialog is shown and flagged as open.
        /// </summary>
        private void OnExternalNavMarkerLoaded(string navMarker, int routeId, CollectionRouteEntity routeToReload)
        {
            OnDeleteAutoReloadRouteFile();

            if (navMarker != null)
            {
                Broadcast(new DeleteDataMessage(strings.ExternalNavigationActive));
                isAutoReloading = true;
                OnAutoReloadRoute(routeId);
            }
            else
            {
                isAutoReloadRouteDialogOpen = true;
                isAutoReloading = true;
                View.ShowAutoReloadRouteDialog(routeToReload, title: strings.AutoReloadRouteDialog_Title,
                    message: strings.AutoReloadRouteDialog_Message);
            }
        }

        /// <summary>
        /// The user is matched by name, ignoring case, against the logged-in username. The method
        /// returns whatever loggedInUser holds when Broadcast returns: the match, or null if no
        /// user matched once the callback has run; otherwise the newly created entity. A miss is
        /// logged with the username.
        /// </summary>
        private SysUserEntity GetLoggedInUser()
        {
            SysUserEntity loggedInUser = new SysUserEntity();
            Broadcast(new GetAllEntitiesMessage<SysUserEntity>(sysUsers =>
            {
                var username = ApplicationManager.Instance.LoggedInUsername.ToLower();
                loggedInUser = sysUsers.FirstOrDefault(x => x.SysUserName != null && x.SysUserName.ToLower() == username);

                if (loggedInUser == null)
                {
                    Broadcast(new NotificationMessage(string.Format(strings.FailedToFindDriverUserEntityForLoggedInUser, username), true));
                    return;
                }
            }));
            return loggedInUser;
        }

        /// <summary>
        /// Stores the vehicle through the vehicle service and then refreshes, so collection routes
        /// are filtered again for the new vehicle.
        /// </summary>
        public async Task SetVehicle(VehicleEntity vehicle)
        {
            await vehicleService.SetLoggedInVehicle(asyncBroadcaster, applicationManager, vehicle);
            await RefreshData();
        }

        /// <summary>
        /// Skips starting a thread while an earlier deletion is still marked as running. The flag
        /// is set and cleared inside the thread, around RouteHelper.DeleteOldRouteItems.
        /// </summary>
        private void DeleteOldRouteItems()
        {
            // Only start the routine to delete old route items if not running already.
            if (!isDeletingOldRouteItems)
            {
                new Thread(() =>
                {
                    isDeletingOldRouteItems = true;
                    RouteHelper.DeleteOldRouteItems(this);
                    isDeletingOldRouteItems = false;
                })
                { Priority = ThreadPriority.Normal }.Start();
            }
        }

        /// <summary>
        /// Set orientation back to default - needed when coming back from route detail screen.
        /// </summary>
        private void SetDefaultOrientation()
        {
            this.ScreenOrientation = DEFAULT_SCREEN_ORIENTATION;
        }
    }
}
