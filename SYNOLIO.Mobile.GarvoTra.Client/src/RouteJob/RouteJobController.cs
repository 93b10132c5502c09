/*
 * Runs the screen for one route job. It loads reference lists through broadcast messages, pushes
 * them and the RouteJobEntity into the attached view, and turns view events into changes on that
 * entity, which are saved with SaveEntityMessage. First activation fetches lookups and may start
 * the job. Each activation refreshes the view, photos, printing and inventory validation state and
 * sets up the configured RFID source; deactivation stops the timer, unsubscribes and tears
 * Bluetooth down. Tags from RFID readers, the tag helper and barcode scans pass through shared
 * formatting methods before reaching the overridable SetTag hook. Completion, reclassification and
 * transfer save the job and close the controller with a result, updating odometer data, timed
 * events and status events on the way.
 */
using SYNOLIO.Mobile.GarvoTra.Client.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using SYNOLIO.Broadcast;
using SYNOLIO.Location.Geography;
using SYNOLIO.Mobile.GarvoTra.Client.Extensions;
using SYNOLIO.Mobile.GarvoTra.Client.RouteJob.View;
using SYNOLIO.Mobile.GarvoTra.Client.Services;
using SYNOLIO.Mobile.GarvoTra.Client.Settings;
using SYNOLIO.Mobile.GarvoTra.Client.Sync;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.GarvoTra.Entity.Extensions;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast;
using SYNOLIO.Mobile.Client.Broadcast.Bluetooth;
using SYNOLIO.Mobile.Client.Broadcast.Controller;
using SYNOLIO.Mobile.Client.Broadcast.Dialog;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Client.Broadcast.IO;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Client.GPS;
using SYNOLIO.Mobile.Client.IO;
using SYNOLIO.Mobile.Client.RFID;
using SYNOLIO.Mobile.Client.RFID.ArmReader;
using SYNOLIO.Mobile.Client.RFID.HIDReader;
using SYNOLIO.Mobile.Client.RFID.TSLReader;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Mobile.Entity.Mapping;
using GalaSoft.MvvmLight.Command;
using CoreStrings = SYNOLIO.Mobile.Client.Resources.strings;

namespace SYNOLIO.Mobile.GarvoTra.Client.RouteJob
{
    /// <summary>
    /// Controller to handle a single route job for a route.
    /// </summary>
    public abstract class RouteJobController<ViewType> : GarvoTraBaseController<ViewType> where ViewType : IRouteJobView
    {
        /// <summary>
        /// Supplies the logged-in vehicle and user details that events, actioned information,
        /// photos and odometer lookups read, so a vehicle must be logged in before those paths run.
        /// </summary>
        protected readonly IApplicationManager ApplicationManager;

        protected readonly IMobileConfiguration MobileConfiguration;

        protected readonly IBluetoothConfiguration BluetoothConfiguration;

        /// <summary>
        /// Source of TagRead events for the Bluetooth and HID device types; OnActivated subscribes
        /// OnSetTagView and OnDeactivated removes it.
        /// </summary>
        private readonly ITagReadHelper tagReadHelper;

        protected readonly IAsyncBroadcaster asyncBroadcaster;

        /// <summary>
        /// Used in this class only by the waste transfer note path, which fetches the note online
        /// and saves the job straight away.
        /// </summary>
        private readonly ImmediateEntityManager immediateEntityManager;

        /// <summary>
        /// A list of element subsets that define if a certain terms and conditions should be shown for a job.
        /// </summary>
        protected readonly List<TermsAndConditionsEntity> TermsAndConditions = new List<TermsAndConditionsEntity>();

        /// <summary>
        /// List of job actions that can be performed, e.g. "Collect" or "Tip".
        /// </summary>
        protected readonly List<ActionEntity> Actions = new List<ActionEntity>();

        /// <summary>
        /// List of material/combination of barcodes to filter available containers for job.
        /// </summary>
        protected readonly List<MaterialEntity> Materials = new List<MaterialEntity>();

        /// <summary>
        /// List of container types available for a service.
        /// </summary>
        protected readonly List<ContainerTypeEntity> ContainerTypes = new List<ContainerTypeEntity>();

        /// <summary>
        /// List of tip locations available to the user and site
        /// </summary>
        protected readonly List<TipLocationEntity> TipLocations = new List<TipLocationEntity>();

        /// <summary>
        /// Assigned by the RefreshDisposalSites callback and stays null until that callback runs,
        /// so the view gets whatever value is present at activation.
        /// </summary>
        public IList<DisposalSupplierSiteEntity> DisposalSites;

        /// <summary>
        /// List of reasons used when a job is completed but not successful.
        /// </summary>
        private readonly List<ReasonEntity> JobReasons = new List<ReasonEntity>();

        /// <summary>
        /// List of reasons used when the customer is unable to sign for any reason.
        /// </summary>
        private readonly List<ReasonEntity> NoSignatureReasons = new List<ReasonEntity>();

        /// <summary>
        /// Replaced wholesale by LoadPayments and handed to the view on every activation.
        /// </summary>
        private List<PaymentTypeEntity> PaymentTypes = new List<PaymentTypeEntity>();

        /// <summary>
        /// Filled once by LoadCustomerMaterials without clearing, so every load appends.
        /// </summary>
        private readonly List<CustomerMaterialEntity> CustomerMaterials = new List<CustomerMaterialEntity>();

        /// <summary>
        /// List of Unit Of Measuers.
        /// </summary>
        protected readonly List<UnitOfMeasurement> uoms = Client.UnitOfMeasure.UnitOfMeasureHelper.UOMs;

        /// <summary>
        ///  A Helper class to handle the terms and conditions.
        /// </summary>
        private TermsAndConditionsHelper termsAndConditionsHelper;

        /// <summary>
        /// Begin Time of last tag capture
        /// </summary>
        private DateTime lastTagDate = DateTime.MinValue;

        /// <summary>
        /// A timer used to refresh the elapsed time of the current timed event in the view.
        /// </summary>
        protected readonly System.Timers.Timer statusTimer = new System.Timers.Timer();

        /// <summary>
        /// The route job that will be controlled.
        /// </summary>
        public RouteJobEntity RouteJob { get; set; }

        /// <summary>
        /// Another job that OnStateChanged pauses, unless already paused, before this job's new
        /// status is posted; it may be null.
        /// </summary>
        public RouteJobEntity ActiveRouteJob { get; set; }

        /// <summary>
        /// Supplies time tracking, odometer requirement, disposal units and inventory validation
        /// settings. It must be set before the first activation because that path dereferences it
        /// directly.
        /// </summary>
        public CollectionRouteEntity Route { get; set; }

        /// <summary>
        /// The RFID reader class that ties into the hardware
        /// </summary>
        private IRFIDReader rfidReader;

        /// <summary>
        /// Created only in OnActivated for the HID device type; whether it is non-null selects the
        /// HID formatting branches in the tag and barcode handlers.
        /// </summary>
        private HIDReader hidReader;

        /// <summary>
        /// A flag used to end bluetooth connection thread.
        /// </summary>
        private bool killBluetoothConnectionThread;

        /// <summary>
        /// The current bluetooth connection monitoring thread. Older monitor threads exit when replaced.
        /// </summary>
        private volatile Thread bluetoothConnectionThread;

        /// <summary>
        /// Last tag seen by the serial or TSL reader callback; with lastTagDate it detects two
        /// different tags read within 700 ms.
        /// </summary>
        private string lastTag;

        /// <summary>
        /// Keeps a second multiple-tag dialog from opening until the first one is confirmed.
        /// </summary>
        private bool multipleTagErrorDialogVisible;

        /// <summary>
        /// Filled by GetLoggedInVehicle; UpdateOdometerData raises its odometer and saves it when
        /// present.
        /// </summary>
        private VehicleEntity loggedInVehicle;

        /// <summary>
        /// A flag to indicate whether inventory validation function is enabled
        /// </summary>
        private bool IsInventoryValidationEnabled;

        /// <summary>
        /// A flag to indicate whether inventory validation list has been downloaded
        /// </summary>
        private bool IsInventoryValidationReady;

        /// <summary>
        /// A helper class which listens for updates to inventory validation list and updates the UI.
        /// </summary>
        public InventoryValidationListHelper InventoryValidationListHelper { get; set; }

        /// <summary>
        /// Set from the synchronised system configuration by UpdateVehicleChecksEnabled; printing
        /// reads it to decide whether to load the crew list.
        /// </summary>
        protected bool vehicleChecksEnabled = false;

        /// <summary>
        /// True while the print worker thread runs; reset on both success and failure.
        /// </summary>
        protected bool isPrinting = false;

        /// <summary>
        /// Kept across deactivation so the view reopens on the tab last selected; starts on
        /// "details".
        /// </summary>
        private string currentTab = "details";

        /// <summary>
        /// Feature to control printing of job completed to zebra compatible bluetooth printers
        /// </summary>
        protected bool isZebraPrintingEnabled { get; set; }

        /// <summary>
        /// Fetched asynchronously in OnInitialised; OnActivated hands it to the view, and
        /// GetActualLocation dereferences it.
        /// </summary>
        private SystemConfiguration systemConfiguration;

        private readonly ISystemConfigurationProvider systemConfigurationProvider;
        private readonly ISettingsService settingsService;
        /// <summary>
        /// Rebuilt on each activation; the photo handlers delegate to it, so they need an
        /// activation first.
        /// </summary>
        private PhotoHandler photoHandler;

        #region Construction
        protected RouteJobController(IBroadcastController broadcastController, IApplicationManager applicationManager, IMobileConfiguration mobileConfiguration, IBluetoothConfiguration bluetoothConfiguration, ITagReadHelper tagReadHelper, IAsyncBroadcaster asyncBroadcaster, ISystemConfigurationProvider systemConfigurationProvider, IToaster toaster, ISettingsService settingsService)
            : base(broadcastController, toaster)
        {
            ApplicationManager = applicationManager;
            MobileConfiguration = mobileConfiguration;
            BluetoothConfiguration = bluetoothConfiguration;
            this.tagReadHelper = tagReadHelper;
            this.asyncBroadcaster = asyncBroadcaster;
            this.settingsService = settingsService;

            // One-second interval, so the elapsed-time label in the view changes once per second
            // while the timer is enabled.
            statusTimer.Interval = 1000;
            // System.Timers.Timer raises Elapsed on a thread-pool thread unless a synchronizing
            // object is set. The handler shows time since the start of the latest timed event: a
            // start of 10:00:00 and a now of 10:02:05 gives "00:02:05". It does nothing when there
            // are no timed events.
            statusTimer.Elapsed += (s, e) =>
            {
                if (RouteJob.TimedEvents.Count > 0)
                {
                    TimeSpan timeSpan = DateTime.UtcNow - RouteJob.TimedEvents.Last().StartTime;
                    string elapsedTime = $"{timeSpan.Hours:00}:{timeSpan.Minutes:00}:{timeSpan.Seconds:00}";
                    View.SetStatusTimer(elapsedTime);
                }
            };
            // The manager receives this controller and the application manager; the waste transfer
            // note path uses it for online get and save.
            immediateEntityManager = new ImmediateEntityManager(this, applicationManager);
            this.systemConfigurationProvider = systemConfigurationProvider;
            this.settingsService = settingsService;
        }

        /// <summary>
        /// Attach view to the controller
        /// </summary>
        /// <param name="view"></param>
        public override void AttachView(ViewType view)
        {
            #region View Actions

            // Handlers are added on every call with no matching removal, so attaching the same
            // view twice would run each handler twice.
            view.Save += OnSave;
            view.PauseRouteJob += OnPauseRouteJob;
            view.TabSelected += OnTabSelected;
            view.PageSelected += OnPageSelected;
            view.ContainerTypeSelected += OnContainerTypeSelected;
            view.JobReasonSelected += OnJobReasonSelected;
            view.TrackedPageNext += OnTrackedPageNext;
            view.CaptureCustomerSignature += OnCaptureCustomerSignature;
            view.CaptureDriverSignature += OnCaptureDriverSignature;
            view.CustomerNoSignatureReasonSelected += OnCustomerNoSignatureReasonSelected;
            view.DriverNoSignatureReasonSelected += OnDriverNoSignatureReasonSelected;
            view.TakePhoto += OnTakePhoto;
            view.DeletePhoto += OnDeletePhoto;
            view.Complete += OnComplete;
            view.Reclassify += OnReclassify;
            view.BarcodeScanComplete += OnBarcodeScanComplete;
            // Diagnostic text from the view is sent as a NotificationMessage, the same channel
            // this controller uses for its own logging.
            view.LogDiagnostic = (msg) =>
            {
                Broadcast(new NotificationMessage(msg));
            };
            view.ClearCustomerSignature += OnClearCustomerSignature;
            view.Print += OnPrintRouteJobDetails;
            view.SetTimeOnData += OnSetTimeOnData;
            view.SetTimeOffData += OnSetTimeOffData;
            view.DriverNotesChanged += OnDriverNotesChanged;
            view.DriverFeedbackChanged += OnDriverFeedbackChanged;
            view.QuantityChanged += OnQuantityChanged;
            view.StartDisposal += OnStartDisposal;
            view.OdometerValueChanged += OnOdometerValueChanged;
            view.StateChanged += OnStateChanged;
            view.ShowSafetySurveyForm += OnShowSafetySurveyForm;
            view.UpdateContainerLocationAction += UpdateContainerLocation;
            view.ShowWasteTransferCommand = new RelayCommand(() => OnShowWasteTransferNotes());
            view.OnRouteJobRadioButtonChanged += OnRouteJobRadioButtonChanged;
            view.TipLocationSelected += OnTipLocationSelected;
            view.ReturnToLocationSelected += OnReturnToLocationSelected;
            view.TransferContainerToNewCustomerAction += OnTransferContainerToNewCustomer;
            // CSR notes are hidden when feature "1" is enabled. Waste transfer is allowed only
            // when the mobile settings exist and allow it; otherwise it is false.
            view.HideCSRNotes = settingsService.IsFeatureEnabled("1");
            view.AllowWasteTransfer = settingsService.MobileSettings?.AllowWasteTransfer ?? false;
            #endregion            
        }

        #endregion

        #region Events

        /// <summary>
        /// Tracking happens only with a valid GPS fix; without one the page is neither recorded nor
        /// checked.
        /// </summary>
        private void OnTrackedPageNext(string pageName)
        {
            if (LocationManager.HasValidLocation())
            {
                // RecordPageNext keeps only the first position per page name, so revisiting a page
                // keeps its original coordinates.
                RecordPageNext(pageName, LocationManager.GetCurrentLocation().Location);

                // On reaching the driver signature page, ArePositionsClose checks every pair of
                // recorded pages; if any two are more than 1 km apart a JOB_COMPLETED_NOT_CLOSED
                // event is posted.
                if (pageName == "DriverSignaturePage" && !ArePositionsClose())
                {
                    // Coordinates are nulled when the current fix is invalid. AdditionalInfo
                    // carries all tracked pages as JSON, so the event records where each page was
                    // first reached.
                    EventEntity jobTempEvent = new EventEntity()
                    {
                        Timestamp = DateTime.UtcNow,
                        OwnerId = ApplicationManager.LoggedInVehicle.VehicleId,
                        OwnerType = EntityOwnerType.VEHICLE,
                        Latitude = LocationManager.GetCurrentLocation() is { IsLocationValid: true } ? LocationManager.GetCurrentLocation().Location.Latitude : (double?)null,
                        Longitude = LocationManager.GetCurrentLocation() is { IsLocationValid: true } ? LocationManager.GetCurrentLocation().Location.Longitude : (double?)null,
                        VehicleCode = ApplicationManager.LoggedInVehicle.VehicleCode,
                        VehicleId = ApplicationManager.LoggedInVehicle.VehicleId,
                        EventType = EventEntityTypeEnum.JOB_COMPLETED_NOT_CLOSED,
                        DriverId = ApplicationManager.LoggedInUserId,
                        DriverName = ApplicationManager.LoggedInUsername,
                        AdditionalInfo = Newtonsoft.Json.JsonConvert.SerializeObject(RouteJob.TrackedPages)
                    };
                    Broadcast(new PostEntityMessage<EventEntity>(jobTempEvent));
                }
            }
        }

        protected override void OnFirstActivated(object sender, System.EventArgs e)
        {
            // Reference lists are requested through broadcasts whose callbacks fill the
            // controller's lists; OnActivated later passes those same list instances to the view.
            base.OnFirstActivated(sender, e);
            UpdateVehicleChecksEnabled();
            LoadActions();
            LoadMaterials();
            LoadJobReasons();
            LoadContainerTypes();
            LoadNoSignatureReasons();
            LoadTermsAndConditions();
            LoadCustomerMaterials();
            RefreshDisposalSites();
            LoadPayments();

            // Tip locations are only relevant to Collection, CollectionDuringVisit and
            // ContainerDelivery jobs; OnActivated uses the same condition before giving them to
            // the view.
            if (RouteJob.JobType.Equals(JobType.Collection) || RouteJob.JobType.Equals(JobType.CollectionDuringVisit) || RouteJob.JobType.Equals(JobType.ContainerDelivery))
            {
                LoadTipLocations();
            }

            // Created after LoadTermsAndConditions was requested; the helper receives this
            // controller, and the print path uses it to resolve terms text.
            termsAndConditionsHelper = new TermsAndConditionsHelper(this);

            // A job not yet started is stamped with the local time and reset to its first page,
            // but only once the route itself has a start time.
            if (!RouteJob.StartTime.HasValue && Route.StartRouteTime.HasValue)
            {
                RouteJob.PageIndex = 0;
                RouteJob.StartTime = DateTime.Now;
            }

            // A job with no driver name takes the logged-in user's "Forename Surname", or an empty
            // string when no user is found.
            if (string.IsNullOrWhiteSpace(this.RouteJob.DriverName))
            {
                this.RouteJob.DriverName = this.GetLoggedInUsername();
            }

            GetLoggedInVehicle();

            // Without route time tracking, opening a started, incomplete job posts JOB_STARTED;
            // with tracking, status comes from OnStateChanged and timed events instead.
            if (RouteJob.StartTime.HasValue && !RouteJob.IsComplete && Route.TimeTracking == TimeTrackingLevel.None)
            {
                this.RouteJob.Status = EventEntityTypeEnum.JOB_STARTED;
                PostJobStatus(this.RouteJob);
            }
        }

        /// <summary>
        /// Initialize the controller.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override async void OnInitialised(object sender, System.EventArgs e)
        {
            base.OnInitialised(sender, e);
            systemConfiguration = await systemConfigurationProvider.GetConfigurationAsync();
            Broadcast(new NotificationMessage($"RouteJobController OnInitialised useServiceLocationForContainerDeliveries: {systemConfiguration.UseServiceLocationForContainerDeliveries}"));
        }

        protected override async void OnActivated(object sender, System.EventArgs e)
        {
            base.OnActivated(sender, e);
            // The View property is read once into a local, and every list, setting and the job are
            // pushed to that view.
            ViewType view = View;

            view.SystemConfiguration = systemConfiguration;
            view.SetRouteJob(RouteJob);
            view.SetCurrentTab(currentTab);
            view.SetMaterials(Materials);
            view.SetDisposalSites(DisposalSites);
            view.SetTermsAndConditions(TermsAndConditions);
            view.SetJobReasons(JobReasons);
            view.SetContainerTypes(ContainerTypes);
            view.SetNoSignatureReasons(NoSignatureReasons);
            view.SetOdometerCaptureRequirementLevel(Route.OdometerCaptureRequirementLevel);
            view.SetTimeTracking(Route.TimeTracking);
            view.SetPaymentTypes(PaymentTypes);
            view.SetCustomerMaterials(CustomerMaterials);

            if (RouteJob.JobType.Equals(JobType.Collection) || RouteJob.JobType.Equals(JobType.CollectionDuringVisit) || RouteJob.JobType.Equals(JobType.ContainerDelivery))
            {
                view.SetTipLocations(TipLocations);
            }

            // The timer runs only for routes with time tracking; OnDeactivated disables it under
            // the same condition.
            if (Route.TimeTracking != TimeTrackingLevel.None)
            {
                statusTimer.Enabled = true;
            }

            // A new PhotoHandler is created each activation and its photos are loaded before
            // printing and validation state are set.
            photoHandler = new PhotoHandler(this, View, RouteJob, LocationManager, MobileConfiguration, ApplicationManager);
            await photoHandler.RefreshPhotos(Client.View.SetPhotoRequestType.Load);

            SetPrintingDetails();

            // Validation status is computed now and again whenever the helper reports a list
            // update; OnDeactivated removes the handler. The helper must be set when the route
            // enables validation.
            if (Route.IsInventoryValidationEnabled)
            {
                SetInventoryValidationStatus();
                InventoryValidationListHelper.InventoryValidationListUpdated += OnInventoryValidationListUpdated;
            }

            // Serial and TSL readers talk over a Bluetooth link managed here. Any monitor thread
            // and connection left from a previous activation are stopped first, and the thread
            // pauses 500 ms before the reader and a new monitor thread are created.
            if (!string.IsNullOrEmpty(BluetoothConfiguration.BluetoothRFIDDevice))
            {
                if (BluetoothConfiguration.BluetoothRFIDDeviceType == GarvoTraConfigurationCollection.BluetoothRFIDDeviceTypes.SerialUpTo6000 ||
                    BluetoothConfiguration.BluetoothRFIDDeviceType == GarvoTraConfigurationCollection.BluetoothRFIDDeviceTypes.TSL)
                {
                    KillBluetoothConnectionThread();
                    KillBluetoothConnection();

                    Thread.Sleep(500);

                    InitRFIDReader();
                    StartBluetoothConnectionThread();
                }
            }

            // Bluetooth and HID devices deliver tags through tagReadHelper. Only HID also gets a
            // local HIDReader, built from feature "3" and the configured conversion options; its
            // non-null value switches the HID formatting branches on.
            if (BluetoothConfiguration.BluetoothRFIDDeviceType == GarvoTraConfigurationCollection.BluetoothRFIDDeviceTypes.Bluetooth)
            {
                tagReadHelper.TagRead += OnSetTagView;
            }
            else if (BluetoothConfiguration.BluetoothRFIDDeviceType == GarvoTraConfigurationCollection.BluetoothRFIDDeviceTypes.HID)
            {
                bool tagNormalizationEnabled = settingsService?.IsFeatureEnabled("3") ?? false;
                Broadcast(new NotificationMessage($"HIDReader TagNormalization feature enabled: {tagNormalizationEnabled}"));
                hidReader = new HIDReader(tagNormalizationEnabled, GarvoTraConfigurationCollection.Instance.ChangeFdxToBdeStandard, GarvoTraConfigurationCollection.Instance.StripLeading00, GarvoTraConfigurationCollection.Instance.ReverseNibbleOrder, GarvoTraConfigurationCollection.Instance.TruncateTagToLength, GarvoTraConfigurationCollection.Instance.ConvertTagToDecimal, GarvoTraConfigurationCollection.Instance.ChangeNibbleBitOrder);
                tagReadHelper.TagRead += OnSetTagView;
            }
            
            view.Route = this.Route;
        }        

        protected override void OnDeactivated(object sender, System.EventArgs e)
        {
            // Mirrors OnActivated: the timer and inventory handler are released only under the
            // conditions that enabled them.
            if (Route.TimeTracking != TimeTrackingLevel.None)
            {
                statusTimer.Enabled = false;
            }

            if (Route.IsInventoryValidationEnabled)
            {
                InventoryValidationListHelper.InventoryValidationListUpdated -= OnInventoryValidationListUpdated;
            }            

            // Bluetooth teardown runs for every device type; each helper only sets the thread flag
            // or disconnects an existing connection, so the calls are harmless when nothing was
            // set up.
            KillBluetoothConnectionThread();
            KillBluetoothConnection();

            if (BluetoothConfiguration.BluetoothRFIDDeviceType == GarvoTraConfigurationCollection.BluetoothRFIDDeviceTypes.Bluetooth ||
                BluetoothConfiguration.BluetoothRFIDDeviceType == GarvoTraConfigurationCollection.BluetoothRFIDDeviceTypes.HID)
            {
                tagReadHelper.TagRead -= OnSetTagView;
            }            

            base.OnDeactivated(sender, e);
        }

        /// <summary>
        /// Save the current state of the entity
        /// </summary>
        /// <param name="saveAndClose"></param>
        private void OnSave(bool saveAndClose)
        {
            // A job that was never started is not saved at all; the controller closes only if
            // asked to.
            if (this.RouteJob.StartTime == null)
            {
                if (saveAndClose)
                {
                    Close();
                }
                return;
            }

            // An end time earlier than the start time is taken as crossing midnight: start 23:30
            // and end 00:15 on the same date becomes end 00:15 the next day.
            if (this.RouteJob.StartTime != null && this.RouteJob.EndTime != null && this.RouteJob.StartTime > this.RouteJob.EndTime)
                this.RouteJob.EndTime = this.RouteJob.EndTime.Value.AddDays(1);

            // Odometer readings are copied into the job and the vehicle before the save so they
            // are stored with it; closing waits for the save callback.
            UpdateOdometerData();
            Broadcast(new SaveEntityMessage<RouteJobEntity>(RouteJob, () =>
            {
                if (saveAndClose)
                {
                    Close();
                }
            }
            ));
        }

        /// <summary>
        /// Pauses the job
        /// </summary>
        private void OnPauseRouteJob()
        {
            // Pausing posts JOB_PAUSED only for a started, incomplete job on a route without time
            // tracking, matching the JOB_STARTED rule in OnFirstActivated.
            if (RouteJob.StartTime.HasValue && !RouteJob.IsComplete && Route.TimeTracking == TimeTrackingLevel.None)
            {
                this.RouteJob.Status = EventEntityTypeEnum.JOB_PAUSED;
                this.PostJobStatus(this.RouteJob);
            }
        }

        /// <summary>
        /// Switch between route job tabs
        /// </summary>
        /// <param name="selectedTab"></param>
        private void OnTabSelected(string selectedTab)
        {
            // The view is only told to switch when the tab actually changes; the value is
            // remembered for the next activation.
            if (currentTab != selectedTab)
            {
                currentTab = selectedTab;
                View.SetCurrentTab(currentTab);
            }
        }

        private void OnRouteJobRadioButtonChanged(RouteJobInputFieldMode input)
        {
            ViewType view = View;

            // The chosen mode decides which field OnBarcodeScanComplete fills: serial number or
            // tag.
            view.RouteJobInputField = input;
        }

        /// <summary>
        /// Retrieves the latest disposal site locations.
        /// </summary>
        private void RefreshDisposalSites()
        {
            // The callback replaces the whole list reference rather than copying into it, unlike
            // the other lookup lists.
            Broadcast(new GetAllEntitiesMessage<DisposalSupplierSiteEntity>(sites =>
            {
                DisposalSites = sites;
            }));
        }

        /// <summary>
        /// Selects the page to be shown for the route job.
        /// The value corresponds to a tab/page within the view.
        /// </summary>
        /// <param name="selectedIndex">The page index in the form of a zero-based index, i.e. 0, 1, 2 ...</param>
        private void OnPageSelected(int selectedIndex)
        {
            // The view is refreshed only when the index changes, since SetRouteJob redraws the
            // whole job.
            if (RouteJob?.PageIndex != selectedIndex)
            {
                RouteJob.PageIndex = selectedIndex;
                View.SetRouteJob(RouteJob);
            }
        }

        /// <summary>
        /// Sets the container type for the job.
        /// </summary>
        /// <param name="containerType"></param>
        protected virtual void OnContainerTypeSelected(ContainerTypeEntity containerType)
        {
            // A null selection is ignored. Only the first container work item takes the new type
            // ID and description, and only when it differs.
            if (containerType != null)
            {
                if (RouteJob.ContainerWorkItems?.Count > 0 && RouteJob.ContainerWorkItems[0].ContainerTypeId != containerType.GetId())
                {
                    RouteJob.ContainerWorkItems[0].ContainerTypeId = containerType.GetId();
                    RouteJob.ContainerWorkItems[0].Description = containerType.Description;
                }
            }
        }

        /// <summary>
        /// Called when a job reason is selected that will lead to an unsuccessful job outcome
        /// </summary>
        /// <param name="reason"></param>
        private void OnJobReasonSelected(ReasonEntity reason)
        {
            // Clearing the selection sets the reason ID to 0 and an empty description; a different
            // reason stores its ID and description.
            if (reason == null)
            {
                RouteJob.JobReasonId = 0;
                RouteJob.JobReasonDescription = string.Empty;
            }
            else if (RouteJob?.JobReasonId != reason.GetId())
            {
                RouteJob.JobReasonId = reason.GetId();
                RouteJob.JobReasonDescription = reason.Description;
            }
        }

        private async Task<bool> OnCaptureCustomerSignature(byte[] imageContents)
        {
            bool returnResult = true;
            // With immediate sync the signature is accepted only when the device is connected and
            // the API responds; otherwise the job keeps its previous signature, an error dialog is
            // shown and false is returned.
            if (RouteJob.ImmidiateSyncCustomerSignature)
            {
                try
                {
                    View.ShowLoadingDialog(CoreStrings.SyncingSignature);

                    bool isConnected = await this.IsConnected();
                    bool isApiAvailable = await ApiAvailableHelper.IsApiAvailable(this);
                    // check if WCF is available
                    if (isConnected && isApiAvailable)
                    {
                        // Storing a signature clears any no-signature reason so the job does not
                        // carry both.
                        RouteJob.CustomerNoSignatureReasonId = null;
                        RouteJob.CustomerSignature = imageContents;

                        // With inline sending enabled, a non-empty signature is uploaded straight
                        // away as a PictureEntity. A failure shows the connection error and
                        // returns false while keeping the signature already set on the job.
                        if (RouteJob.SendSignaturesInlineWithJob && RouteJob.CustomerSignature != null && RouteJob.CustomerSignature.Length > 0)
                        {
                            try
                            {
                                await CreateAndSendPictureEntity(RouteJob, PictureSourceEnum.CustomerSignature);
                            }
                            catch (Exception e)
                            {
                                Broadcast(new NotificationMessage(e, $"{nameof(OnCaptureCustomerSignature)}"));
                                Broadcast(new ShowMessageDialogMessage(this, CoreStrings.ConnectionErrorHeader, CoreStrings.ConnectionError));
                                returnResult = false;
                            }
                        }
                    }
                    else
                    {
                        Broadcast(new ShowMessageDialogMessage(this, CoreStrings.ConnectionErrorHeader, CoreStrings.ConnectionError));
                        returnResult = false;
                    }

                    View.HideLoadingDialog();
                }
                catch (Exception ex)
                {
                    // Any exception from the connectivity checks or the dialogs lands here; the
                    // loading dialog is hidden and its message is shown.
                    View.HideLoadingDialog();
                    Broadcast(new NotificationMessage(ex, $"{nameof(OnCaptureCustomerSignature)}"));
                    Broadcast(new ShowMessageDialogMessage(this, CoreStrings.ConnectionErrorHeader, ex.Message));
                    returnResult = false;
                }
            }
            else
            {
                // Without immediate sync the signature is stored locally and goes with the job's
                // normal save.
                RouteJob.CustomerNoSignatureReasonId = null;
                RouteJob.CustomerSignature = imageContents;
            }
            return returnResult;
        }

        /// <summary>
        /// The driver source selects the driver signature and name; any other source uses the
        /// customer ones. The file name is the site name followed by the current tick count, so
        /// repeated uploads get different names.
        /// </summary>
        private Task CreateAndSendPictureEntity(RouteJobEntity job, PictureSourceEnum source)
        {
            PictureEntity pictureEntity = new PictureEntity();
            pictureEntity.Filename = $"{job.CustomerSiteName}{DateTime.Now.Ticks}";
            pictureEntity.ImageContent = source == PictureSourceEnum.DriverSignature ? job.DriverSignature : job.CustomerSignature;
            pictureEntity.PictureType = PictureTypeEnum.UploadPicture;
            pictureEntity.OwnerTypeName = "RouteJobEntity";
            pictureEntity.OwnerId = job.RouteJobId;
            pictureEntity.PictureSource = source;
            pictureEntity.Description = source == PictureSourceEnum.DriverSignature ? job.DriverSignatureName : job.CustomerSignatureName;

            // The broadcast runs on a thread-pool task, and awaiting the returned task brings any
            // exception from it back into the caller's catch block.
            return Task.Run(() => { Broadcast(new SendImmediateOutboundRequestMessage<PictureEntity>(pictureEntity, this)); });
        }

        private async Task<bool> OnCaptureDriverSignature(byte[] imageContents)
        {
            bool returnResult = true;
            // Follows the customer flow for the driver fields: connectivity and API checks, then
            // storing the signature, clearing the no-signature reason and an optional inline
            // upload; false means the signature was not accepted or not sent.
            if (RouteJob.ImmidiateSyncCustomerSignature)
            {
                View.ShowLoadingDialog(CoreStrings.SyncingSignature);

                bool isConnected = await this.IsConnected();
                bool isApiAvailable = await ApiAvailableHelper.IsApiAvailable(this);
                // check if WCF is available
                if (isConnected && isApiAvailable)
                {
                    RouteJob.DriverNoSignatureReasonId = null;
                    RouteJob.DriverSignature = imageContents;

                    if (RouteJob.SendSignaturesInlineWithJob && RouteJob.DriverSignature != null && RouteJob.DriverSignature.Length > 0)
                    {
                        try
                        {
                            await CreateAndSendPictureEntity(RouteJob, PictureSourceEnum.DriverSignature);
                        }
                        catch (Exception e)
                        {
                            Broadcast(new NotificationMessage(e, $"{nameof(OnCaptureDriverSignature)}"));
                            Broadcast(new ShowMessageDialogMessage(this, CoreStrings.ConnectionErrorHeader, CoreStrings.ConnectionError));
                            returnResult = false;
                        }
                    }
                }
                else
                {
                    Broadcast(new ShowMessageDialogMessage(this, CoreStrings.ConnectionErrorHeader, CoreStrings.ConnectionError));
                    returnResult = false;
                }

                View.HideLoadingDialog();
            }
            else
            {
                RouteJob.DriverNoSignatureReasonId = null;
                RouteJob.DriverSignature = imageContents;
            }
            return returnResult;
        }

        /// <summary>
        /// Collates applicable route job data into HTML
        /// </summary>
        /// <param name="routeJob"></param>
        /// <returns></returns>
        private string BuildRouteJobSignatureDetails(RouteJobEntity routeJob)
        {
            // The HTML is built from parts, and blank parts are skipped: the job name, then a
            // charge or scanned-item section for those two job types only, then the service
            // description.
            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();

            var htmlBuilder = new RouteJobDetailsHtmlBuilder();
            var jobNameHtml = htmlBuilder.BuildRouteJobNameHtml(routeJob);
            if (!string.IsNullOrWhiteSpace(jobNameHtml))
            {
                stringBuilder.Append(jobNameHtml);
            }

            switch (routeJob.JobType)
            {
                case JobType.Charge:
                    var chargeHtml = htmlBuilder.BuildChargeHtml(routeJob);
                    if (!string.IsNullOrWhiteSpace(chargeHtml))
                    {
                        stringBuilder.Append(chargeHtml);
                    }

                    break;

                case JobType.ScannedItem:
                    var scannedItemHtml = htmlBuilder.BuildScannedItemHtml(routeJob);
                    if (!string.IsNullOrWhiteSpace(scannedItemHtml))
                    {
                        stringBuilder.Append(scannedItemHtml);
                    }

                    break;
            }

            var serviceJobHtml = htmlBuilder.BuildServiceDescriptionHtml(routeJob);
            if (!string.IsNullOrWhiteSpace(serviceJobHtml))
            {
                stringBuilder.Append(serviceJobHtml);
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Called when a reason is selected for the customer not signing.
        /// </summary>
        /// <param name="selectedReason"></param>
        protected void OnCustomerNoSignatureReasonSelected(ReasonEntity selectedReason)
        {
            // A null reason is ignored, and the view is redrawn only when the stored reason ID
            // actually changes.
            if (selectedReason != null)
            {
                if (RouteJob?.CustomerNoSignatureReasonId != selectedReason.GetId())
                {
                    RouteJob.CustomerNoSignatureReasonId = selectedReason.GetId();

                    View.SetRouteJob(RouteJob);
                }
            }
        }

        /// <summary>
        /// Called when a reason is selected for the driver not signing.
        /// </summary>
        /// <param name="selectedReason"></param>
        protected void OnDriverNoSignatureReasonSelected(ReasonEntity selectedReason)
        {
            if (selectedReason != null)
            {
                if (RouteJob?.DriverNoSignatureReasonId != selectedReason.GetId())
                {
                    RouteJob.DriverNoSignatureReasonId = selectedReason.GetId();

                    View.SetRouteJob(RouteJob);
                }
            }
        }

        /// <summary>
        /// Both lookups go through the terms helper using the ID stored on the job, and return
        /// whether text was found; they are virtual so derived controllers can supply terms
        /// differently.
        /// </summary>
        protected virtual bool GetCustomerTermsAndConditions(out string termsAndConditions)
        {
            return termsAndConditionsHelper.GetTermsAndConditions(RouteJob.CustomerTermsAndConditionsId, out termsAndConditions);
        }

        protected virtual bool GetDriverTermsAndConditions(out string termsAndConditions)
        {
            return termsAndConditionsHelper.GetTermsAndConditions(RouteJob.DriverTermsAndConditionsId, out termsAndConditions);
        }

        /// <summary>
        /// Set the tag from the RFID Reader (for after a barcode has been scanned)
        /// </summary>
        /// <param name="tag"></param>
        protected virtual void SetTag(string tag)
        {
        }

        /// <summary>
        /// Applies an already formatted scanner tag in one step: model, last-formatted marker and
        /// container all take the same value before the view and hint callbacks run.
        /// </summary>
        protected void ApplyScannerTag(TagModel model, ContainerWorkEntity container, string tag, Action<string> setView, Action<string> setHint)
        {
            Broadcast(new NotificationMessage($"ApplyScannerTag: tag='{tag}' prevLastFormatted='{model.LastFormattedTag}' prevContainerTag='{container.Tag}'"));
            model.LastFormattedTag = tag;
            model.Tag = tag;
            container.Tag = tag;
            setView(tag);
            setHint(tag);
        }

        /// <summary>
        /// When the model reports the tag needs no processing, nothing changes. Otherwise the raw
        /// text is stored first and onEntityUpdated runs. When formatting is enabled, the callback
        /// then replaces the container tag with the formatted value while model.Tag keeps the raw
        /// input.
        /// </summary>
        protected void HandleTagChanged(TagModel model, ContainerWorkEntity container, string tag, Action onEntityUpdated, Action<string> setHint)
        {
            if (!model.ShouldProcessTagChange(tag))
            {
                Broadcast(new NotificationMessage($"HandleTagChanged: SHORT-CIRCUIT tag='{tag}' lastFormatted='{model.LastFormattedTag}' (no-op)"));
                return;
            }

            Broadcast(new NotificationMessage($"HandleTagChanged: tag='{tag}' lastFormatted='{model.LastFormattedTag}' containerTag='{container.Tag}'"));
            container.Tag = tag;
            model.Tag = tag;
            onEntityUpdated?.Invoke();
            // Formatting is synchronous, so the callback has run before this method returns. If
            // neither formatting feature is on, the callback never runs and the container keeps
            // the raw tag.
            FormatTagWithDebounce(tag, container, formattedTag =>
            {
                Broadcast(new NotificationMessage($"HandleTagChanged.callback: formatted='{formattedTag}' (from input='{tag}')"));
                container.Tag = formattedTag;
                model.LastFormattedTag = formattedTag;
                setHint(formattedTag);
            });
        }

        /// <summary>
        /// Set the serial number text for a container work entity (specifically for route job controller)
        /// </summary>
        protected virtual void SetSerialNumber(string serialNumber)
        {
        }

        protected virtual void SetSerialValidation(bool isValid)
        {
        }

        /// <summary>
        /// Only HID devices with a created reader get leading-zero reformatting; a null or empty
        /// tag and every other device type return the input unchanged.
        /// </summary>
        protected string FormatTagIfNeeded(string tag)
        {
            if (string.IsNullOrEmpty(tag))
            {
                return tag;
            }

            if (BluetoothConfiguration.BluetoothRFIDDeviceType == GarvoTraConfigurationCollection.BluetoothRFIDDeviceTypes.HID && hidReader != null)
            {
                Broadcast(new NotificationMessage("FormatTagIfNeeded - Tag before format: " + tag));
                var formattedTag = hidReader.ReformatTagForLeadingZeros(tag);
                Broadcast(new NotificationMessage("FormatTagIfNeeded - Tag after format: " + formattedTag));
                return formattedTag;
            }

            return tag;
        }

        protected bool IsShowInBackofficeFormatEnabled()
        {
            // Feature "4" switches the tag handlers to full ReformatTag output; a missing settings
            // service counts as disabled.
            return settingsService?.IsFeatureEnabled("4") ?? false;
        }

        /// <summary>
        /// The match is exact and case-sensitive. RunPendingTagFormat keeps a matching tag verbatim
        /// because it already equals a container tag known for this job.
        /// </summary>
        private bool IsTagFromAssociatedContainers(string tag)
        {
            if (string.IsNullOrEmpty(tag))
            {
                return false;
            }
            RouteJobEntity routeJob = this.RouteJob;
            return routeJob != null && routeJob.AssociatedContainers?.Any(c => string.Equals(c.Tag, tag, System.StringComparison.Ordinal)) == true;
        }

        /// <summary>
        /// Convenience overload with no container work item, so no backoffice-formatted flag is
        /// set.
        /// </summary>
        protected void FormatTagWithDebounce(string tag, Action<string> onFormatComplete)
        {
            FormatTagWithDebounce(tag, null, onFormatComplete);
        }

        /// <summary>
        /// Builds a formatter with the same feature flag and conversion options that OnActivated
        /// uses for the HID reader, for use when no HID reader exists.
        /// </summary>
        private HIDReader BuildTagFormatter()
        {
            bool tagNormalizationEnabled = settingsService?.IsFeatureEnabled("3") ?? false;
            var config = GarvoTraConfigurationCollection.Instance;
            return new HIDReader(tagNormalizationEnabled, config.ChangeFdxToBdeStandard, config.StripLeading00, config.ReverseNibbleOrder, config.TruncateTagToLength, config.ConvertTagToDecimal, config.ChangeNibbleBitOrder);
        }

        private HIDReader cachedTagFormatter;

        /// <summary>
        /// The live HID reader is preferred. Otherwise one formatter is built on first use and
        /// cached for the controller's lifetime, so later configuration changes do not reach it.
        /// </summary>
        private HIDReader TagFormatter
        {
            get
            {
                if (hidReader != null)
                {
                    return hidReader;
                }
                return cachedTagFormatter ??= BuildTagFormatter();
            }
        }

        protected void FormatTagWithDebounce(string tag, ContainerWorkEntity containerWork, Action<string> onFormatComplete)
        {
            // Formatting runs only when feature "4" or feature "3" is enabled. It runs at once
            // through RunPendingTagFormat, with no timer or delay.
            if (!IsShowInBackofficeFormatEnabled() && !(settingsService?.IsFeatureEnabled("3") ?? false))
            {
                return;
            }

            RunPendingTagFormat(tag, onFormatComplete, containerWork);
        }

        /// <summary>
        /// Empty; callers can invoke it without effect.
        /// </summary>
        protected void FlushPendingTagFormat()
        {
        }

        private void RunPendingTagFormat(string tagToFormat, Action<string> action, ContainerWorkEntity container)
        {
            // An empty or null tag completes with an empty string, so callers always get a
            // callback once formatting is enabled.
            if (string.IsNullOrEmpty(tagToFormat))
            {
                action(string.Empty);
                return;
            }
            string formattedTag;
            // With feature "4", tags already on an associated container are kept verbatim and
            // others go through the full formatter. The container is flagged as
            // backoffice-formatted so OnComplete skips its second HID pass.
            if (IsShowInBackofficeFormatEnabled())
            {
                formattedTag = IsTagFromAssociatedContainers(tagToFormat) ? tagToFormat : TagFormatter.ReformatTag(tagToFormat);
                if (container != null)
                {
                    container.IsTagFormattedForBackoffice = true;
                }
            }
            else
            {
                // Only feature "3" is on here, because of the guard in FormatTagWithDebounce: a
                // HID reader trims leading zeros, and without one the tag is passed through.
                formattedTag = hidReader != null ? hidReader.ReformatTagForLeadingZeros(tagToFormat) : tagToFormat;
            }
            // Only tags that actually changed are logged, to keep diagnostics small.
            if (!string.Equals(tagToFormat, formattedTag, StringComparison.Ordinal))
            {
                Broadcast(new NotificationMessage("Tag format: " + tagToFormat + " -> " + formattedTag));
            }
            action(formattedTag);
        }

        /// <summary>
        /// Opens the disposal trip (or manual weight) screen and adds the recorded disposal to the route job.
        /// </summary>
        protected virtual void OnStartDisposal()
        {
            // Disposal units come from the job when it has any, else from the route, else an empty
            // list.
            List<UnitOfMeasurement> disposalUoms = new List<UnitOfMeasurement>();
            if (RouteJob.DisposalUOMs?.Count > 0)
            {
                disposalUoms = RouteJob.DisposalUOMs;
            }
            else if (Route.DisposalUOMs?.Count > 0)
            {
                disposalUoms = Route.DisposalUOMs;
            }

            // The disposal is owned by the route and linked back to this job by its ID and job
            // reference so the disposal screen can tie the ticket to the job.
            var controllerParams = new Dictionary<string, object>
            {
                { "OwnerType", EntityOwnerType.ROUTE },
                { "OwnerId", Route.RouteId },
                { "LinkedItemId", RouteJob.GetId() },
                { "LinkedItemType", LinkedItemType.RouteJob },
                { "LinkedTicketNumber", RouteJob.JobReference },
                { "DisposalUOMs", disposalUoms }
            };

            // Jobs in the ManualWeight group open the manual weight screen; every other or missing
            // group opens the disposal trip screen.
            Type controllerType = RouteJob.JobGroupType.GetValueOrDefault() == JobGroupType.ManualWeight ? typeof(ManualWeightController) : typeof(DisposalTripController);

            Broadcast(new ShowControllerMessage(this, controllerType, controllerParams, false, null, (s, e) =>
            {
                // Only a DisposalTripEntity result is recorded; other results, such as a cancelled
                // screen, leave the job unchanged. EndTimestamp must have a value because the
                // display time reads it directly.
                if (e.ControllerResult is DisposalTripEntity disposal)
                {
                    // The material name comes from this controller's material list first, then
                    // from the materials offered by the disposal itself, and may end up null.
                    string materialDescription = Materials.FirstOrDefault(x => x.MaterialId == disposal.MaterialId)?.Description
                        ?? disposal.MaterialsAvailable.FirstOrDefault(x => x.MaterialId == disposal.MaterialId)?.Description;

                    Disposal details = new Disposal
                    {
                        Ticket = disposal.TicketNumber,
                        Time = disposal.EndTimestamp.Value.ToLocalTime().ToShortTimeString(),
                        Material = materialDescription,
                        MaterialId = disposal.MaterialId,
                        Signature = disposal.Signature,
                        Date = disposal.EndTimestamp
                    };

                    // Each weight is shown as "value code", such as "1200 KG" when the unit code
                    // is KG; the volume is only filled when a volume unit is present.
                    if (disposal.WeightUnitOfMeasure != null)
                    {
                        details.Weight = $"{disposal.NetWeight} {disposal.WeightUnitOfMeasure.Code}";
                        details.TareWeight = $"{disposal.TareWeight} {disposal.WeightUnitOfMeasure.Code}";
                        details.GrossWeight = $"{disposal.GrossWeight} {disposal.WeightUnitOfMeasure.Code}";
                    }

                    if (disposal.VolumeUnitOfMeasure != null)
                    {
                        details.Volume = $"{disposal.Volume} {disposal.VolumeUnitOfMeasure.Code}";
                    }

                    // The disposal is added and the job saved only inside the site lookup
                    // callback, after the site name and ID are copied onto the details.
                    Broadcast(new GetEntityByIdMessage<DisposalSupplierSiteEntity>(disposal.SupplierSiteId, false, disposalSite =>
                    {
                        details.SiteName = disposalSite.SiteName;
                        details.SupplierSiteId = disposalSite.SupplierSiteId;
                        RouteJob.Disposals.Add(details);
                        Broadcast(new SaveEntityMessage<RouteJobEntity>(RouteJob, () =>
                        {
                            View.SetRouteJob(RouteJob);
                        }));
                    }));
                }
            }));
        }

        /// <summary>
        /// Pauses any other active job and posts the new status of this job.
        /// </summary>
        /// <param name="status"></param>
        /// <param name="eventSource"></param>
        private void OnStateChanged(EventEntityTypeEnum status, EventSource eventSource)
        {
            // Another active job is paused and posted first, so at most one job stays in a running
            // state from this controller's point of view.
            if (ActiveRouteJob != null && ActiveRouteJob.Status != EventEntityTypeEnum.JOB_PAUSED)
            {
                ActiveRouteJob.Status = EventEntityTypeEnum.JOB_PAUSED;
                PostJobStatus(ActiveRouteJob);
            }

            RouteJob.Status = status;
            // The view is refreshed from PostJobStatus's callback. That method acts only for the
            // Button source, so other sources change the status locally without posting or
            // refreshing.
            PostJobStatus(RouteJob, () =>
            {
                View.SetRouteJob(RouteJob);
            }, eventSource);
        }

        /// <summary>
        /// Shows the safety forms of the job, high risk forms first
        /// </summary>
        private void OnShowSafetySurveyForm()
        {
            var controllerParams = new Dictionary<string, object>();
            var documents = new List<IDocumentProcessEntity>();
            // Forms without content are dropped, and sorting descending on IsHighRisk puts true
            // before false. The document screen opens even when the list is empty.
            List<SafetyFormEntity> safetyForms = RouteJob.SafetyForms
                .Where(s => s.Content.Any())
                .OrderByDescending(x => x.IsHighRisk)
                .ToList();

            if (safetyForms?.Count > 0)
            {
                documents.AddRange(safetyForms);
            }

            controllerParams.Add("Documents", documents);
            Broadcast(new ShowControllerMessage(this, typeof(DocumentViewController), controllerParams));
        }

        /// <summary>
        /// Records the current location and vehicle on the route job
        /// </summary>
        protected void SetRouteJobActionedInformation()
        {
            // Latitude and longitude are null when there is no valid fix; a logged-in vehicle is
            // required because its ID is read directly.
            RouteJob.ActionedInformation = new ActionedInformation
            {
                Latitude = LocationManager.HasValidLocation() ? LocationManager.GetCurrentLocation().Location.Latitude : (double?)null,
                Longitude = LocationManager.HasValidLocation() ? LocationManager.GetCurrentLocation().Location.Longitude : (double?)null,
                VehicleId = ApplicationManager.LoggedInVehicle.VehicleId
            };
        }

        /// <summary>
        /// Validate an item in the inventory validation list, by its serial number
        /// </summary>
        /// <param name="containerWork"></param>
        protected void ValidateInventory(ContainerWorkEntity containerWork)
        {
            // A serial fails only when validation is enabled and ready and no list item's serial
            // contains it, ignoring case; the check is a substring match, so "c12" matches
            // "ABC123". An empty serial, or validation that is disabled or not ready, always
            // passes.
            if (IsInventoryValidationEnabled && IsInventoryValidationReady && !string.IsNullOrEmpty(containerWork.SerialNumber)
                && !InventoryValidationListHelper.InventoryValidationList.InventoryItems.Any(x => x.Serial.ToLower().Contains(containerWork.SerialNumber.ToLower())))
            {
                SetSerialValidation(false);
            }
            else
            {
                SetSerialValidation(true);
            }
        }

        /// <summary>
        /// Both photo actions delegate to the handler built in OnActivated, so they need the
        /// controller to have been activated.
        /// </summary>
        private Task OnTakePhoto(ImageFile photoForDeletion)
        {
            return photoHandler.OnTakePhoto(photoForDeletion);
        }

        private Task OnDeletePhoto(ImageFile photo)
        {
            return photoHandler.OnDeletePhoto(photo);
        }

        protected Entity.Location GetActualLocation()
        {
            // Route service Location Mismatch fix
            // Outcome at Delivery should be recorded and validated at the service premise rather than the driver location or user's current location.
            if (systemConfiguration.UseServiceLocationForContainerDeliveries && RouteJob.HasValidCoordinates)
            {
                return new Entity.Location { Latitude = RouteJob.Latitude, Longitude = RouteJob.Longitude };
            }
            else if (systemConfiguration.UseServiceLocationForContainerDeliveries && RouteJob.HasValidCustomerSiteAreaCoordinates)
            {
                return new Entity.Location { Latitude = RouteJob.CustomerSiteAreaLatitude, Longitude = RouteJob.CustomerSiteAreaLongitude };
            }
            else if (LocationManager.HasValidLocation())
            {
                var position = LocationManager.GetCurrentLocation().Location;
                if (position != null)
                {
                    return new Entity.Location { Latitude = position.Latitude, Longitude = position.Longitude };
                }
            }

            return null;
        }

        /// <summary>
        /// Called when Complete is clicked in the view
        /// </summary>
        protected virtual void OnComplete()
        {
            Broadcast(new NotificationMessage($"Completing route job {RouteJob.RouteJobId}, IsAssetTrackingUsingSerialOrTagEnabled: {RouteJob.IsAssetTrackingUsingSerialOrTagEnabled}"));
            // Validate returns a reason text for an invalid job; it is shown as an error toast and
            // nothing is changed or saved.
            var invalidReason = RouteJob.Validate();
            if (invalidReason != null)
            {
                Toaster.ShowToast(invalidReason, IToastDuration.Long, IToastType.Error);
                return;
            }

            // Route service Location Mismatch fix
            if (!RouteJob.IsAssetTrackingUsingSerialOrTagEnabled && RouteJob.ContainerWorkItems != null)
            {
                // Outcome at Delivery should be recorded and validated at the service premise rather than the driver location or user's current location.
                Entity.Location actualLocation = GetActualLocation();

                if (actualLocation != null)
                {
                    foreach (var item in RouteJob.ContainerWorkItems.Where(x => x.IsLocationMissing()))
                    {
                        // Update container work item location with the actual location
                        item.ActualLocation = actualLocation;
                    }
                }
            }

            // Notes has information about the planned 
            if (this.RouteJob.IsBulkMovementsEnabled)
            {
                // The planned and actual quantities are appended as text to the existing driver
                // notes.
                this.RouteJob.DriverNotes = $"{this.RouteJob.DriverNotes} Planned Quantity: {RouteJob.PlannedQuantity} Actual Quantity: {RouteJob.ActualQuantity}";
            }

            // HID tags are reformatted once more for storage with ReformatTag(tag, false), except
            // items already formatted through the feature "4" path, which would otherwise be
            // formatted twice.
            if (RouteJob.ContainerWorkItems != null && BluetoothConfiguration.BluetoothRFIDDeviceType == GarvoTraConfigurationCollection.BluetoothRFIDDeviceTypes.HID && hidReader != null)
            {
                foreach (ContainerWorkEntity containerWork in RouteJob.ContainerWorkItems)
                {
                    if (containerWork.IsTagFormattedForBackoffice == true)
                    {
                        Broadcast(new NotificationMessage("Tag already formatted, skipping: " + containerWork.Tag));
                        continue;
                    }

                    Broadcast(new NotificationMessage("Tag before format" + containerWork.Tag));
                    containerWork.Tag = hidReader.ReformatTag(containerWork.Tag, false);
                    Broadcast(new NotificationMessage("Tag after format" + containerWork.Tag));
                }
            }

            // A mandatory disposal with an empty disposal list stops completion and shows the
            // disposal-required dialog instead.
            if (RouteJob.DisposalRequirementLevel == RequirementLevelEnum.Mandatory)
            {
                if (RouteJob.Disposals?.Count == 0)
                {
                    ViewType view = View;

                    view.ShowDisposalRequiredDialog();
                    return;
                }
            }

            // The same midnight rollover as OnSave: an end before the start moves one day forward.
            DateTime? startTime = RouteJob.StartTime;
            DateTime? end = RouteJob.EndTime;
            if (startTime.HasValue && end.HasValue && startTime.GetValueOrDefault() > end.GetValueOrDefault())
            {
                RouteJob.EndTime = end.Value.AddDays(1);
            }

            // The most recent unfinished timed event is closed at the current UTC time, so the
            // tracked time ends at completion.
            if (RouteJob.TimedEvents.Count > 0)
            {
                if (RouteJob.TimedEvents.Any(x => !x.IsComplete))
                {
                    RouteJob.TimedEvents.Last(x => !x.IsComplete).EndTime = DateTime.UtcNow;
                    RouteJob.TimedEvents.Last(x => !x.IsComplete).IsComplete = true;
                }
            }

            // Completion ends by saving and closing with a true result.
            SaveRouteJob();
        }

        /// <summary>
        /// Called when the driver has answered the question whether to complete the delivery or move the container to another customer.
        /// </summary>
        /// <param name="value"></param>
        private void OnTransferContainerToNewCustomer(bool value)
        {
            // The driver's answer is stored and the job saved and closed directly, without the
            // validation, location and disposal checks that OnComplete makes.
            RouteJob.IsContainerRemovedToAnotherCustomer = value;
            SaveRouteJob();
        }

        /// <summary>
        /// Calls the entity manager to save the route job to the database
        /// </summary>
        private void SaveRouteJob()
        {
            // Odometer data is committed first, and CloseResult is set to true only after the save
            // callback fires, just before closing.
            UpdateOdometerData();
            Broadcast(new SaveEntityMessage<RouteJobEntity>(RouteJob, () =>
            {
                CloseResult = true;
                Close();
            }
            ));
        }

        /// <summary>
        /// Clears the customer signature on the route job
        /// </summary>
        protected virtual void OnClearCustomerSignature()
        {
            // Reset customer signature fields when user clicks Clear Signatures
            RouteJob.CustomerSignature = null; 
            // -1 matches the placeholder "select reason" entry that LoadNoSignatureReasons
            // inserts, so the picker shows no reason chosen.
            RouteJob.CustomerNoSignatureReasonId = -1; 
            RouteJob.CustomerTermsAndConditionsAgreedTo = false; 
            View.SetRouteJob(RouteJob);
        }

        /// <summary>
        /// Reclassifies a Collection/ContainerDelivery to CollectionDuringVisit/ContainerCollection and vice-versa 
        /// </summary>
        private void OnReclassify()
        {
            try
            {
                // Switches between the two collection variants. Job types other than these two are
                // left unchanged but still saved and closed, and any exception, such as having no
                // container work items, shows an invalid-reclassification toast.
                switch (RouteJob.JobType)
                {
                    case JobType.Collection:
                        {
                            RouteJob.JobType = JobType.CollectionDuringVisit;
                            // The action ID is the first action of the matching type, or 0 when
                            // the action list has none of that type.
                            RouteJob.ActionId = Actions?.FirstOrDefault(a => a.ActionType == ActionEntity.ActionTypeEnum.Collect)?.GetId() ?? 0;
                            RouteJob.ContainerWorkItems[0].WorkType = ContainerWorkEntity.ContainerWorkType.Tip;

                            // Add any required repair parts
							if (RouteJob.ContainerRepairParts == null || RouteJob.ContainerRepairParts?.Count == 0) 
							{
								// Repair parts are only seeded when the job has none; matching
								// parts for the first item's container type are added with zero
								// planned and actual counts once the lookup callback runs.
								RouteJob.ContainerRepairParts = new List<ContainerRepairPart>();
								Broadcast(new GetAllEntitiesMessage<ContainerPartEntity>(containerParts =>
								{
								    foreach (ContainerPartEntity cp in containerParts.Where(x => x.ContainerTypeIds.Contains(RouteJob.ContainerWorkItems[0].ContainerTypeId)))
								    {
								        RouteJob.ContainerRepairParts.Add(new ContainerRepairPart { ContainerPartId = cp.GetId(), Description = cp.Name, Planned = 0, Actual = 0 });
								    }
								}));
							}

                            break;
                        }
                    case JobType.CollectionDuringVisit:

                        {
                            // Going back to a plain collection makes the first item a collect and,
                            // if it is the only item, adds a deliver item of the same container
                            // type; actual repair counts are reset to 0.
                            RouteJob.JobType = JobType.Collection;
                            RouteJob.ActionId = Actions?.FirstOrDefault(a => a.ActionType == ActionEntity.ActionTypeEnum.Tip)?.GetId() ?? 0;
                            RouteJob.ContainerWorkItems[0].WorkType = ContainerWorkEntity.ContainerWorkType.Collect;

                            if (RouteJob.ContainerWorkItems.Count == 1)
                            { //Clicking OK on the no delivery dialog will add the required delivery so a work item should exist. Then this is not needed. 
                                RouteJob.ContainerWorkItems.Add(new ContainerWorkEntity { WorkType = ContainerWorkEntity.ContainerWorkType.Deliver, ContainerTypeId = RouteJob.ContainerWorkItems[0].ContainerTypeId });
                            }
                            if (RouteJob.ContainerRepairParts?.Count > 0) 
                            { 
                                foreach (ContainerRepairPart repairPart in RouteJob.ContainerRepairParts)
                                { 
                                    repairPart.Actual = 0;
                                } 
                            }

                            break;
                        }
                }

                // The action description follows the new action ID, and CloseResult carries the
                // new job type. OnSave(true) then saves and closes, or only closes for a job that
                // has no start time.
                UpdateJobActionDescription();
                CloseResult = RouteJob.JobType;
                OnSave(true);
            }
            catch(Exception e)
            {
                Broadcast(new NotificationMessage(e, "OnReclassify"));
                Toaster.ShowToast(Resources.strings.InvalidReclassification, IToastDuration.Long, IToastType.Error);
            }

            
        }

        private void UpdateContainerLocation()
        {
            // Only CollectionDuringVisit jobs with bulk movements are updated: every container
            // work item takes the current GPS position, with null coordinates when there is no
            // fix, and the job is saved without a callback.
            if (RouteJob?.JobType.Equals(JobType.CollectionDuringVisit) == true)
            {
                var routeJob = RouteJob;

                //Update Location with GPSLocation at the time of CollectionDuringVisit
                if (routeJob?.IsBulkMovementsEnabled == true && LocationManager != null)
                {
                    RouteJob.ContainerWorkItems?.ForEach(cw =>
                    {
                        cw.ActualLocation = new Entity.Location
                        {
                            Latitude = LocationManager.GetCurrentLocation()?.Location?.Latitude,
                            Longitude = LocationManager.GetCurrentLocation()?.Location?.Longitude
                        };
                    });
                    Broadcast(new SaveEntityMessage<RouteJobEntity>(RouteJob));
                }
            }
        }

        private void OnTipLocationSelected(TipLocationEntity tipLocation)
        {
            // Clearing the tip location does not redraw the view; a different location stores its
            // ID and redraws.
            if (tipLocation == null)
            {
                RouteJob.TrackingTipLocationId = null;
            }
            else if (RouteJob.TrackingTipLocationId != tipLocation.GetId())
            {
                RouteJob.TrackingTipLocationId = tipLocation.GetId();
                View.SetRouteJob(RouteJob);
            }
        }

        private void OnReturnToLocationSelected(TipLocationEntity tipLocation)
        {
            // Clearing resets only the store ID and leaves the earlier description on the job; a
            // different location sets both ID and description and redraws.
            if (tipLocation == null)
            {
                RouteJob.InventoryStoreId = null;
            }
            else if (RouteJob.InventoryStoreId != tipLocation.GetId())
            {
                RouteJob.InventoryStoreId = tipLocation.GetId();
                RouteJob.InventoryStoreDescription = tipLocation.Description;
                View.SetRouteJob(RouteJob);
            }
        }

        /// <summary>
        /// Build a list of tipping locations, using those available at the logged in user's location
        /// </summary>
        private void LoadTipLocations()
        {
            // Cleared before the request so results are never appended to an older list.
            TipLocations.Clear();

            Broadcast(new GetAllEntitiesMessage<TipLocationEntity>(inventoryStores =>
            {
                if (inventoryStores == null)
                {
                    TipLocations.AddRange(Enumerable.Empty<TipLocationEntity>().ToList());
                }
                else
                {
                    // When the job has an outlet and at least one store belongs to it, only that
                    // outlet's stores are kept; otherwise every store is offered. Primary
                    // locations are sorted first.
                    var inventoryStoresForSite = RouteJob.CompanyOutletId.HasValue && inventoryStores.Any(x => x.CompanyOutletId == RouteJob.CompanyOutletId)
                        ? inventoryStores.Where(x => x.CompanyOutletId.HasValue && x.CompanyOutletId.Value == RouteJob.CompanyOutletId).ToList()
                        : inventoryStores.ToList();
                    TipLocations.AddRange(inventoryStoresForSite.OrderByDescending(e => e.IsPrimaryLocation.GetValueOrDefault(false)));
                }
            }));
        }

        /// <summary>
        /// Builds a list of container types to be shown for the supplier site site.
        /// </summary>
        private void LoadContainerTypes()
        {
            Broadcast(new GetAllEntitiesMessage<ContainerTypeEntity>(containerTypes =>
            {
                ContainerTypes.Clear();

                // Hidden types are always excluded; with service-type filtering on, a type also
                // needs a collection or scheduled service.
                if (MobileConfiguration.ContainerTypeServiceTypeFiltersEnabled)
                {
                    ContainerTypes.AddRange(containerTypes.Where(ct => !ct.HideFromTopLevel && (ct.ServiceIsCollection || ct.ServiceIsScheduled)));
                }
                else
                {
                    ContainerTypes.AddRange(containerTypes.Where(ct => !ct.HideFromTopLevel));
                }
            }));
        }

        private void LoadMaterials()
        {
            // Materials and payment types are cleared inside the callback and refilled with the
            // helper's result.
            MaterialHelper.GetMaterials(this, false, false, (materials => {
                this.Materials.Clear();
                this.Materials.AddRange(materials);
            }));
        }

        private void LoadPayments()
        {
            PaymentTypeHelper.GetPaymentTypes(this, false, false, (paymentTypes => {
                this.PaymentTypes.Clear();
                this.PaymentTypes.AddRange(paymentTypes);
            }));
        }

        private void LoadActions()
        {
            // Actions, terms and customer materials are appended without clearing, so each extra
            // call adds duplicate entries.
            Broadcast(new GetAllEntitiesMessage<ActionEntity>(actions =>
            {
                Actions.AddRange(actions);
            }));
        }

        private void LoadTermsAndConditions()
        {
            Broadcast(new GetAllEntitiesMessage<TermsAndConditionsEntity>(termsAndConditions =>
            {
                TermsAndConditions.AddRange(termsAndConditions);
            }));
        }

        private void LoadCustomerMaterials()
        {
            Broadcast(new GetAllEntitiesMessage<CustomerMaterialEntity>(customerMaterials =>
            {
                CustomerMaterials.AddRange(customerMaterials);
            }));
        }

        /// <summary>
        /// Update the job action description based on the action id
        /// </summary>
        private void UpdateJobActionDescription()
        {
            if (Actions?.Count > 0)
            {
                // The first action whose ID equals the job's action ID supplies the description;
                // with no match the old description stays.
                var action = Actions.FirstOrDefault(x => x.ActionId == RouteJob.ActionId);

                if (action != null)
                {
                    RouteJob.ActionDescription = action.Description;
                }
            }
        }

        private void LoadJobReasons()
        {
            // Job reasons come from the RouteJobTask category; the list is cleared and refilled in
            // the callback.
            ReasonHelper.GetReasons(this, ReasonCategoryEnum.RouteJobTask, 0, (reasons =>
            {
                JobReasons.Clear();
                JobReasons.AddRange(reasons);
            }));
        }

        private void LoadNoSignatureReasons()
        {
            ReasonHelper.GetReasons(this, ReasonCategoryEnum.NoSignature, 0, (noSignatureReasons =>
            {
                // When reasons exist, a placeholder with ID -1 is put first so the picker has a
                // "select reason" entry that is not a real reason.
                NoSignatureReasons.Clear();
                // Add -1 as reason to not signing encase customer or driver do not add a reason
                if (noSignatureReasons != null && noSignatureReasons.Count > 0)
                {
                    var noSignatureReason = new ReasonEntity
                    {
                        ReasonId = -1,
                        Priority = -1,
                        Description = Resources.strings.SelectReason
                    };
                    noSignatureReasons.Insert(0, noSignatureReason);
                }
                NoSignatureReasons.AddRange(noSignatureReasons);
            }));
        }

        /// <summary>
        /// Start and Initialisation of RFID Reader.
        /// </summary>
        private void InitRFIDReader()
        {
            // Bytes the reader wants sent are written over Bluetooth, and the write result is
            // ignored.
            Action<byte[]> sendData = (data) =>
            {
                Broadcast(new BluetoothWriteMessage(this, data, (success) =>
                {
                }));
            };

            Action<string> tagRead = (tag) =>
            {
                // A different tag within 700 ms of the previous one counts as a multiple-tag read:
                // tag A at 0 ms then B at 400 ms shows the error and clears the tag field, while B
                // at 800 ms is accepted. The same tag repeated is always accepted, and lastTagDate
                // starts at MinValue, so the first read never counts.
                if (lastTagDate >= DateTime.UtcNow.AddMilliseconds(-700) && lastTag != null && lastTag != tag)
                {
                    if (!multipleTagErrorDialogVisible)
                    {
                        Action confirmed = () =>
                        {
                            multipleTagErrorDialogVisible = false;
                        };

                        // The dialog names both tags, and the visible flag is reset only when it
                        // is confirmed, so rapid conflicts raise one dialog.
                        string message = string.Format(Resources.strings.ErrorMultipleTagsScanned, lastTag, tag);
                        Broadcast(new ShowMessageDialogMessage(this, Resources.strings.Error, message, true, confirmed));
                        multipleTagErrorDialogVisible = true;
                        OnSetTagView(this, string.Empty);
                    }
                }
                else
                {
                    OnSetTagView(this, tag);
                }

                // The last tag and its time are updated on every read, including conflicting ones,
                // so the 700 ms window restarts from the newest read.
                lastTag = tag;
                lastTagDate = DateTime.UtcNow;
            };

            // Serial readers get an ArmReader with the configured tag conversions; TSL readers are
            // created with only this controller. This method is only called for those two device
            // types.
            if (BluetoothConfiguration.BluetoothRFIDDeviceType == GarvoTraConfigurationCollection.BluetoothRFIDDeviceTypes.SerialUpTo6000)
            {
                rfidReader = new ArmReader(this, GarvoTraConfigurationCollection.Instance.ChangeFdxToBdeStandard, GarvoTraConfigurationCollection.Instance.StripLeading00, GarvoTraConfigurationCollection.Instance.ReverseNibbleOrder, GarvoTraConfigurationCollection.Instance.TruncateTagToLength, GarvoTraConfigurationCollection.Instance.ConvertTagToDecimal, GarvoTraConfigurationCollection.Instance.ChangeNibbleBitOrder);
            }
            else if (BluetoothConfiguration.BluetoothRFIDDeviceType == GarvoTraConfigurationCollection.BluetoothRFIDDeviceTypes.TSL)
            {
                rfidReader = new TSLReader(this);
            }

            rfidReader.SendData += sendData;
            rfidReader.TagRead += tagRead;
        }

        /// <summary>
        /// Initialisation of bluetooth
        /// </summary>
        private void InitBluetoothConnection()
        {
            // The pattern both checks for null and captures the configured device name; with no
            // device configured only a notification is sent.
            if (BluetoothConfiguration.BluetoothRFIDDevice is not { } deviceName)
            {
                Broadcast(new NotificationMessage(string.Format(Resources.strings.ErrorNoBluetoothRFIDReaderConfigured)));
                return;
            }

            Broadcast(new BluetoothEnabledMessage(this, enabled =>
            {
                if (enabled)
                {
                    // Received bytes are passed to the current RFID reader, which raises TagRead
                    // when a tag is decoded; the connected callback ignores the result.
                    Action<byte[]> dataReceived = (data) =>
                    {
                        if (rfidReader != null)
                        {
                            rfidReader.ProcessReceivedData(data);
                        }
                    };

                    Action<bool> connected = (isConnected) =>
                    {
                    };

                    Broadcast(new BluetoothConnectMessage(this, null, deviceName, connected, dataReceived));
                }
                else
                {
                    Broadcast(new NotificationMessage(string.Format(Resources.strings.BluetoothNotEnabled)));
                }
            }));
        }

        /// <summary>
        /// Start the bluetooth connection monitoring thread.
        /// </summary>
        private void StartBluetoothConnectionThread()
        {
            // The kill flag is cleared and the new thread is stored as the current monitor before
            // it starts, so its loop condition holds from the first check.
            killBluetoothConnectionThread = false;
            Thread processThread = new Thread(() => CheckBluetoothConnectionThread());
            processThread.IsBackground = true;
            bluetoothConnectionThread = processThread;
            processThread.Start();
        }

        /// <summary>
        /// This thread monitors the bluetooth connection state, and calls the connect method if not connected.
        /// </summary>
        private void CheckBluetoothConnectionThread()
        {
            // The loop ends when the kill flag is set or when a newer monitor thread has replaced
            // this one; the field is volatile so that change is seen across threads.
            while (!killBluetoothConnectionThread && bluetoothConnectionThread == Thread.CurrentThread)
            {
                try
                {
                    // Every 10 seconds the connection state is requested, and a disconnected link
                    // triggers a full reconnect through InitBluetoothConnection.
                    Broadcast(new BluetoothConnectedMessage(this, isConnected =>
                    {
                        if (!isConnected)
                        {
                            InitBluetoothConnection();
                        }
                    }));
                }
                catch (Exception e)
                {
                    Broadcast(new NotificationMessage(e, nameof(CheckBluetoothConnectionThread)));
                }

                // Because of this sleep, a kill request or a replacement can take up to 10 seconds
                // to make the old thread exit.
                Thread.Sleep(10 * 1000);
            }
        }

        /// <summary>
        /// Disconnects the bluetooth connection if it is connected.
        /// </summary>
        private void KillBluetoothConnection()
        {
            // Disconnect is sent only if the state query reports a live connection.
            Broadcast(new BluetoothConnectedMessage(this, isConnected =>
            {
                if (isConnected)
                {
                    Broadcast(new BluetoothDisconnectMessage(this));
                }
            }));
        }

        /// <summary>
        /// Kills the bluetooth connection thread.
        /// </summary>
        public void KillBluetoothConnectionThread()
        {
            // Only sets the flag; the thread is not joined and stops at its next loop check.
            killBluetoothConnectionThread = true;
        }

        private void OnBarcodeScanComplete(string barcode)
        {
            Broadcast(new NotificationMessage($"OnBarcodeScanComplete: raw='{barcode}' inputField={View.RouteJobInputField} hidReader={(hidReader != null ? "present" : "null")} ShowInBackofficeFormat={IsShowInBackofficeFormatEnabled()} regexMatch={(RouteJob.BarcodeRegex == null || new Regex(RouteJob.BarcodeRegex).IsMatch(barcode))}"));

            // With no pattern every barcode is accepted; otherwise Regex.IsMatch looks for a match
            // anywhere in the text, so "\d{4}" accepts "AB1234CD". A barcode that does not match
            // shows an error toast and changes nothing.
            if (RouteJob.BarcodeRegex == null || (RouteJob.BarcodeRegex != null && new Regex(RouteJob.BarcodeRegex).IsMatch(barcode)))
            {
                switch (View.RouteJobInputField)
                {
                    case RouteJobInputFieldMode.Serial:
                        // Serial mode and any unknown mode both send the barcode to the serial
                        // number hook.
                        SetSerialNumber(barcode);
                        break;
                    case RouteJobInputFieldMode.Tag:
                        // HID devices use the full ReformatTag when feature "4" is on, else
                        // leading-zero trimming. Without a HID reader, feature "4" uses the shared
                        // fallback formatter, and otherwise the barcode is used as scanned.
                        if (hidReader != null)
                        {
                            if (IsShowInBackofficeFormatEnabled())
                            {
                                var formattedTag = hidReader.ReformatTag(barcode);
                                Broadcast(new NotificationMessage($"OnBarcodeScanComplete: path=HID+ShowInBackofficeFormat raw='{barcode}' formatted='{formattedTag}'"));
                                barcode = formattedTag;
                            }
                            else
                            {
                                var formattedTag = FormatTagIfNeeded(barcode);
                                Broadcast(new NotificationMessage($"OnBarcodeScanComplete: path=HID+LeadingZeros raw='{barcode}' formatted='{formattedTag}'"));
                                barcode = formattedTag;
                            }
                        }
                        else if (IsShowInBackofficeFormatEnabled())
                        {
                            var formattedTag = TagFormatter.ReformatTag(barcode);
                            Broadcast(new NotificationMessage($"OnBarcodeScanComplete: path=SoftwareFormatter raw='{barcode}' formatted='{formattedTag}'"));
                            barcode = formattedTag;
                        }
                        else
                        {
                            Broadcast(new NotificationMessage($"OnBarcodeScanComplete: path=NoFormat raw='{barcode}'"));
                        }

                        SetTag(barcode);
                        break;
                    default:
                        SetSerialNumber(barcode);
                        break;
                }
            }
            else
            {
                Toaster.ShowToast(Resources.strings.BarcodeNoMatch, IToastDuration.Long, IToastType.Error);
            }
        }

        /// <summary>
        /// This method is invoked when a tagread event is captured.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="tag"></param>
        private void OnSetTagView(object sender, string tag)
        {
            Broadcast(new NotificationMessage($"OnSetTagView" + RouteJob.StartTime.HasValue + RouteJob.IsCustomerSignatureValid));
            // Tags are only accepted once the job has started and until a valid customer signature
            // exists.
            if (RouteJob.StartTime.HasValue && !RouteJob.IsCustomerSignatureValid)
            {
                Broadcast(new NotificationMessage("Tag before format" + tag));
                // Formatting here depends only on the HID reader: full ReformatTag with feature
                // "4", leading-zero trimming without it. Tags from other readers pass through
                // unchanged; unlike barcode scans there is no fallback formatter.
                if (hidReader != null)
                {
                    if (IsShowInBackofficeFormatEnabled())
                    {
                        Broadcast(new NotificationMessage("HID Reader available" + hidReader.ReformatTag(tag)));
                        tag = hidReader.ReformatTag(tag);
                    }
                    else
                    {
                        Broadcast(new NotificationMessage("HID Reader available" + hidReader.ReformatTagForLeadingZeros(tag)));
                        tag = FormatTagIfNeeded(tag);
                    }
                }
                Broadcast(new NotificationMessage("Tag after format" + tag));

                SetTag(tag);
                View.PlayTagReadSoundNotification();
            }
        }

        /// <summary>
        /// is feature to enable mobile job docket printing
        /// Retrieving the configuration value from CoreEntityMaintenance
        /// where KEY is "MobileJobDocketPrinting", retrieved value define if it's supposed to be enabled or not
        /// </summary>
        /// <returns></returns>
        private bool IsMobileJobDocketPrintingEnabled()
        {
            // The result comes from a local set inside the message callback; it stays false when
            // no matching configuration exists.
            bool isPrintingEnabled = false;

            Broadcast(new GetAllEntitiesMessage<SystemConfigurationEntity>(true, sysconfigs =>
            {
                foreach (SystemConfigurationEntity sysconfig in sysconfigs)
                {
                    // Names are trimmed before comparing, and the value counts as enabled only
                    // when it equals "true", ignoring case; the first matching entry decides.
                    if (sysconfig.Name.Trim() == SystemConfigurationEntity.Key_MobileJobDocketPrinting)
                    {
                        isPrintingEnabled = sysconfig.Value.ToLower() == Boolean.TrueString.ToLower();
                        break;
                    }
                }
            }));
            return isPrintingEnabled;
        }

        /// <summary>
        /// Update VehicleChecksEnabled value using configuration details from synchronised data
        /// </summary>
        /// <returns></returns>
        protected void UpdateVehicleChecksEnabled()
        {
            // Unlike the docket lookup, the name is compared untrimmed and the value must parse as
            // a boolean. An unparseable value leaves vehicleChecksEnabled as it was.
            Broadcast(new GetAllEntitiesMessage<SystemConfigurationEntity>(true, sysconfigs =>
            {
                foreach (SystemConfigurationEntity sysconfig in sysconfigs)
                {
                    if (sysconfig.Name == SystemConfigurationEntity.Key_EnableVehicleChecks && !string.IsNullOrEmpty(sysconfig.Value))
                    {
                        bool isEnabled;

                        if (!bool.TryParse(sysconfig.Value, out isEnabled))
                        {
                            break;
                        }
                        vehicleChecksEnabled = isEnabled;
                        break;
                    }
                }
            }));
        }

        /// <summary>
        /// Print Job Details to zebra compatible bluetooth printer
        /// </summary>
        /// <returns></returns>
        protected void OnPrintRouteJobDetails()
        {
            string deviceAddress = BluetoothConfiguration.BluetoothPrinterDeviceAddress;
            // Bluetooth must be on and a printer address configured; either failure shows an error
            // dialog and nothing is printed.
            if (!BluetoothEnabled())
            {
                Broadcast(new ShowMessageDialogMessage(this, Resources.strings.Error, Resources.strings.BluetoothNotEnabled));
                return;
            }

            if (String.IsNullOrWhiteSpace(deviceAddress))
            {
                Broadcast(new ShowMessageDialogMessage(this, Resources.strings.Error, Resources.strings.PrinterNoBluetooth));
                return;
            }
            isPrinting = true;
            // Printing runs on a separate thread so the connection attempt and print do not block
            // the caller; isPrinting is set before the thread starts.
            Thread workerThread = new Thread(() =>
            {
                try
                {
                    // The loading message names the printer by its device name when set, else by
                    // its address.
                    string message = string.Format(Resources.strings.ConnectingTo, deviceAddress);
                    string deviceName = BluetoothConfiguration.BluetoothPrinterDevice;
                    if (!String.IsNullOrWhiteSpace(deviceName))
                    {
                        message = string.Format(Resources.strings.ConnectingTo, deviceName);
                    }
                    View.ShowLoadingDialog(message);
                    string customerSignatureTermsAndConditions = null;
                    string driverSignatureTermsAndConditions = null;
                    string termsAndConditions;
                    // Terms text is fetched only for signatures that were captured, and a null
                    // result leaves that side without terms on the docket.
                    if (RouteJob.IsCustomerSignatureCaptured)
                    {
                        if (this.GetCustomerTermsAndConditions(out termsAndConditions))
                        {
                            if (termsAndConditions != null)
                            {
                                // If CustomerSignatureTermsAndConditions value is blank, treat like there are no terms and conditions
                                customerSignatureTermsAndConditions = termsAndConditions;
                            }
                        }
                    }
                    if (RouteJob.IsDriverSignatureCaptured)
                    {
                        if (this.GetDriverTermsAndConditions(out termsAndConditions))
                        {
                            if (termsAndConditions != null)
                            {
                                // If DriverSignatureTermsAndConditions value is blank, treat like there are no terms and conditions
                                driverSignatureTermsAndConditions = termsAndConditions;
                            }
                        }
                    }

                    // crew: when vehicle check is available and has crew
                    if (vehicleChecksEnabled)
                    {
                        // Crew comes from the route's pre-departure vehicle check, found through
                        // the job's ParentId; it is only loaded when vehicle checks are enabled.
                        VehicleCheckEntity vehicleCheck = new Client.VehicleCheck.VehicleCheckHelper(this).LoadCheck(VehicleCheckEntity.VehicleCheckOwner.ROUTE, RouteJob.ParentId, VehicleCheckEntity.VehicleCheckType.PRE_DEPARTURE);
                        if (vehicleCheck != null && vehicleCheck.Crew?.Count > 0)
                        {
                            System.Text.StringBuilder sb = new System.Text.StringBuilder();

                            // append crew members to the string builder
                            foreach (var crew in vehicleCheck.Crew)
                            {
                                // Names are joined as "Forename Surname," and the last comma
                                // removed afterwards: two crew members give "Ann Lee,Bob Ray".
                                sb.Append(crew.UserForename + " " + crew.UserSurname + ",");
                            }

                            // remove the trailing comma and pass the result to CrewMembers
                            RouteJob.CrewMembers = sb.ToString().Substring(0, sb.Length - 1);
                        }

                    }

                    SupplierSiteEntity supplierSite = null;

                    // The supplier site is looked up only when the job has an outlet ID; the
                    // callback sets the local before printing uses it.
                    if (RouteJob.CompanyOutletId is int companyOutletId)
                    {
                        Broadcast(new NotificationMessage($"#SupplierSiteEntity: Getting SupplierSiteEntity {RouteJob.CompanyOutletId} RouteJobController"));
                        Broadcast(new GetEntityByIdMessage<SupplierSiteEntity>(companyOutletId, false, site =>
                        {
                            if (site != null)
                            {
                                supplierSite = site;
                            }
                        }));
                    }

                    // After a successful print the job is marked as printed, although it is not
                    // saved here.
                    View.PrintJobFromZebra(RouteJob, customerSignatureTermsAndConditions, driverSignatureTermsAndConditions, Route, supplierSite);
                    RouteJob.IsDocketPrinted = true;

                    isPrinting = false;

                    View.HideLoadingDialog();
                    View.UpdatePrintStatus();
                }
                catch (Exception e)
                {
                    View.HideLoadingDialog();
                    isPrinting = false;

                    Broadcast(new NotificationMessage(e, nameof(OnPrintRouteJobDetails)));
                    //// catches Zebra.Sdk.Comm.ConnectionException:Unable to connect and if the printer is unavailable
                    string message = e.Message;
                    // The exception is matched by its full type name rather than a type reference,
                    // and a printer connection failure shows a friendlier could-not-connect
                    // message; other errors show their own message.
                    if (e.GetType().FullName == "Zebra.Sdk.Comm.ConnectionException")
                    {
                        message = Resources.strings.CouldNotConnect + "\r\n" + Resources.strings.CheckPrinterConfiguration;
                    }

                    Broadcast(new ShowMessageDialogMessage(this, Resources.strings.Error, message));
                }
            })
            {
                Priority = ThreadPriority.Normal
            };

            workerThread.Start();
        }

        protected void OnOdometerValueChanged(int odometerData, bool isEndOdometer)
        {
            // The flag is true only when the end reading exceeds the start: start 1000 and end
            // 1050 gives true, and an end of 0 gives false.
            if (isEndOdometer)
            {
                RouteJob.LastEndOdometerData = odometerData;
            }
            else
            {
                RouteJob.LastStartOdometerData = odometerData;
            }

            RouteJob.IsOdometerUpdated = RouteJob.LastEndOdometerData > RouteJob.LastStartOdometerData;

            View.SetRouteJob(RouteJob);
        }

        protected void OnSetTimeOnData(DateTime? timeOnData)
        {
            // An end time that is missing or earlier than the new start is pulled up to the start,
            // so 10:00 on with 09:30 off becomes 10:00 off; clearing the start leaves the end
            // alone.
            RouteJob.StartTime = timeOnData;

            if (RouteJob.StartTime != null)
            {
                if (RouteJob.EndTime == null || RouteJob.StartTime > RouteJob.EndTime)
                {
                    RouteJob.EndTime = RouteJob.StartTime;
                }
            }

            View.SetRouteJob(RouteJob);
        }

        protected void OnSetTimeOffData(DateTime? timeOffData)
        {
            // Setting the end time applies no correction; an end before the start is only rolled
            // forward a day by OnSave or OnComplete.
            RouteJob.EndTime = timeOffData;
            View.SetRouteJob(RouteJob);
        }

        protected void OnDriverNotesChanged(string driverNotes)
        {
            RouteJob.DriverNotes = driverNotes;
        }

        protected void OnDriverFeedbackChanged(string driverFeedback)
        {
            RouteJob.DriverFeedback = driverFeedback;
        }

        protected void OnQuantityChanged(double? quantity)
        {
            
            // Tyre jobs that record tyres not collected store the value as an int, dropping any
            // fraction so 2.7 becomes 2 and null stays null; every other job sets the actual
            // quantity, with null becoming 0.
            if (RouteJob.JobType == JobType.Tyre && RouteJob.RecordTyresNotCollected)
            {
                RouteJob.NotCollectedQuantity = (int?)quantity;
            }
            else
            {
                RouteJob.ActualQuantity = quantity.GetValueOrDefault();
            }
        }

        /// <summary>
        /// Generic function to check Bluetooth Enabled or not
        /// current solution for check the current Bluetooth state with the help of a Messenger
        /// </summary>
        /// <returns>bluetoothEnabled</returns>
        private bool BluetoothEnabled()
        {
            // The result comes from a local set by the message callback and is false when the
            // callback does not set it.
            bool bluetoothEnabled = false;
            Broadcast(new BluetoothEnabledMessage(this, enabled =>
            {
                bluetoothEnabled = enabled;
            }));
            return bluetoothEnabled;
        }

        /// <summary>
        /// Sets the printing variables for the view
        /// </summary>
        private void SetPrintingDetails()
        {
            // Printing is only possible for Charge jobs with a Zebra printer type and a configured
            // address; only then is the docket printing configuration checked.
            isZebraPrintingEnabled = (RouteJob.JobType.Equals(JobType.Charge) && BluetoothConfiguration.BluetoothPrinterDeviceType.Equals(GarvoTraConfigurationCollection.BluetoothPrinterDeviceTypes.Zebra) && !string.IsNullOrEmpty(BluetoothConfiguration.BluetoothPrinterDeviceAddress)) ? IsMobileJobDocketPrintingEnabled() : false;

            View.SetPrintingEnabled(isZebraPrintingEnabled);
        }

        /// <summary>
        /// Set the inventory validation status properties and update the view
        /// </summary>
        private void SetInventoryValidationStatus()
        {
            // Enabled needs the helper and its list; Ready also needs the helper's ready flag and
            // at least one inventory item. ValidateInventory only flags serials when both are
            // true.
            this.IsInventoryValidationEnabled = this.InventoryValidationListHelper != null && this.InventoryValidationListHelper?.InventoryValidationList != null;
            this.IsInventoryValidationReady = this.InventoryValidationListHelper != null && this.InventoryValidationListHelper.IsInventoryValidationListReady && this.IsInventoryValidationEnabled && this.InventoryValidationListHelper.InventoryValidationList.InventoryItems != null && this.InventoryValidationListHelper.InventoryValidationList.InventoryItems.Any();

            View.SetInventoryValidationEnabled(this.IsInventoryValidationEnabled);
            View.SetInventoryValidationListReady(this.IsInventoryValidationReady);
        }

        /// <summary>
        /// Handler for when the InventoryValidationListHelper list is updated
        /// </summary>
        private void OnInventoryValidationListUpdated()
        {
            this.SetInventoryValidationStatus();
        }

        /// <summary>
        /// Get the logged in vehicle entity from the database
        /// </summary>
        private void GetLoggedInVehicle()
        {
            Broadcast(new GetAllEntitiesMessage<VehicleEntity>(vehicles =>
            {
                // The vehicle record matching the logged-in vehicle ID is kept for later odometer
                // updates.
                loggedInVehicle = vehicles.FirstOrDefault(v => v.VehicleId == ApplicationManager.LoggedInVehicle.VehicleId);
                if (loggedInVehicle != null)
                {
                    // The job's vehicle odometer only ever rises to the stored vehicle reading,
                    // never falls.
                    if (loggedInVehicle.OdometerData > RouteJob.VehicleOdometerData)
                    {
                        RouteJob.VehicleOdometerData = loggedInVehicle.OdometerData;
                    }

                    // The original readings prefer values already captured on the job and use the
                    // vehicle odometer when a capture is 0: captured start 0 and vehicle 5000
                    // gives an original start of 5000.
                    RouteJob.OriginalStartOdometerData = RouteJob.LastStartOdometerData != 0 ? RouteJob.LastStartOdometerData : RouteJob.VehicleOdometerData;
                    RouteJob.OriginalEndOdometerData = RouteJob.LastEndOdometerData != 0 ? RouteJob.LastEndOdometerData : RouteJob.VehicleOdometerData;
                }
            }));
        }

        private string GetLoggedInUsername()
        {
            string loggedInUsername = string.Empty;
            var loggedInUser = LoggedInUserHelper.GetLoggedInUser(this);

            if (loggedInUser != null)
                loggedInUsername = loggedInUser.Forename + " " + loggedInUser.Surname;

            return loggedInUsername;
        }

        private void PostJobStatus(RouteJobEntity job, Action callback = null, EventSource eventSource = EventSource.Button)
        {
            // Only button-sourced changes post anything: a job event, plus a time event linked to
            // it when the route tracks time. The callback is handed to the event service rather
            // than called here.
            EventService eventService = new EventService(ApplicationManager, LocationManager);
            
            if (eventSource == EventSource.Button)
            {
                var jobEvent = eventService.CreateAndPostJobEvent(job, callback, EventSource.Button);
                if(Route.TimeTracking != TimeTrackingLevel.None)
                {
                    eventService.CreateTimeEvent(job, jobEvent, callback);
                }
            }

        }

        private void UpdateOdometerData()
        {
            // Nothing is updated when odometer capture is not required.
            if (Route.OdometerCaptureRequirementLevel == RequirementLevelEnum.Mandatory || Route.OdometerCaptureRequirementLevel == RequirementLevelEnum.Optional)
            {
                // The readings go into the job only when both are non-zero, the start is not below
                // the vehicle's odometer and the end is above the start: vehicle 5000, start 5010
                // and end 5040 are stored, start 4990 is not. An existing first item is
                // overwritten; otherwise a single item is created.
                if (RouteJob.LastStartOdometerData != 0 && RouteJob.LastEndOdometerData != 0 && RouteJob.LastStartOdometerData >= RouteJob.VehicleOdometerData && RouteJob.LastEndOdometerData > RouteJob.LastStartOdometerData)
                {
                    if (RouteJob.OdometerItems.Any())
                    {
                        RouteJob.OdometerItems.FirstOrDefault().StartValue = RouteJob.LastStartOdometerData;
                        RouteJob.OdometerItems.FirstOrDefault().EndValue = RouteJob.LastEndOdometerData;
                    }
                    else
                    {
                        RouteJob.OdometerItems = new List<OdometerItem>()
                        {
                            new OdometerItem { StartValue = RouteJob.LastStartOdometerData, EndValue = RouteJob.LastEndOdometerData}
                        };
                    }
                }

                // The vehicle's odometer is raised to the job's end reading when that is higher,
                // and the vehicle is saved even when the readings were not stored on the job.
                if (loggedInVehicle != null)
                {

                    loggedInVehicle.OdometerData = RouteJob.LastEndOdometerData > loggedInVehicle.OdometerData ? RouteJob.LastEndOdometerData : loggedInVehicle.OdometerData;

                    this.Broadcast(new SaveEntityMessage<VehicleEntity>(loggedInVehicle));
                }

            }
        }

        /// <summary>
        /// Get the WasteTransferNote from the API and display it as a document object
        /// </summary>
        private async void OnShowWasteTransferNotes()
        {
            // async void, so errors are handled entirely here. The dialog stays open until the
            // finally block, and any error dialog is shown only after it closes.
            string errorMessage = string.Empty;
            string errorHeader = Resources.strings.LoadingDataFailedHeader;
            try
            {
                View.ShowLoadingDialog(Resources.strings.PleaseWait);
                string serializedRequestParams = new WasteTransferNoteRequestParams { JobId = RouteJob.RouteJobId }.Serialize();
                try
                {
                    // The note is fetched online by job ID; when one comes back it is stored on
                    // the job and the job is saved at once.
                    var result = await immediateEntityManager.GetAll<WasteTransferNoteDocumentEntity>(serializedRequestParams);
                    var wtnEntity = result?.FirstOrDefault();

                    if (wtnEntity != null)
                    {
                        this.RouteJob.WasteTransferNote = wtnEntity.Document;
                        await immediateEntityManager.Save(this.RouteJob);
                    }
                }
                catch (NoInternetConnection)
                {
                    // Offline, a note already on the job is shown silently; only a job with no
                    // note records the loading-failed message.
                    if (this.RouteJob.WasteTransferNote == null)
                    {
                        errorMessage = Resources.strings.LoadingDataFailedMessage;
                    }
                }
                // stop navigating to the wtn page when the wtn document is empty
                if (this.RouteJob.WasteTransferNote != null)
                {
                    // The document screen receives a one-item list holding the job's note.
                    var controllerParams = new Dictionary<string, object>();
                    IList<IDocumentProcessEntity> wtnList = new List<IDocumentProcessEntity>();
                    if (this.RouteJob.WasteTransferNote != null)
                    {
                        wtnList.Add(this.RouteJob.WasteTransferNote);
                    }

                    controllerParams.Add("Documents", wtnList);
                    Broadcast(new ShowControllerMessage(this, typeof(DocumentViewController), controllerParams));
                }
                else
                {
                    // A job without a note always ends here, so offline with no note shows the
                    // not-available header and message in place of the loading-failed text.
                    errorMessage = Resources.strings.WasteTransferNoteNotAvailable;
                    errorHeader = Resources.strings.DocumentNotAvailable;
                }
            }
            catch(NoInternetConnection)
            {
                errorMessage = Resources.strings.LoadingDataFailedMessage;
            }
            catch (Exception)
            {
                errorMessage = Resources.strings.GeneralError;
            }
            finally
            {
                View.HideLoadingDialog();
            }

            // Any error gathered above is shown once, after the loading dialog is hidden.
            if (!string.IsNullOrWhiteSpace(errorMessage))
            {
                Broadcast(new ShowMessageDialogMessage(this, errorHeader, errorMessage));
            }
        }

        public void RecordPageNext(string pageName, Position position)
        {
            // Only the first visit to a page is recorded, keeping the original position for the
            // distance check.
            if (!RouteJob.TrackedPages.Any(x => x.PageName == pageName))
            {
                RouteJob.TrackedPages.Add(new TrackedPage(pageName, new GPSCoordinate(position.Latitude, position.Longitude)));
            }
        }

        public bool ArePositionsClose()
        {
            // Every unordered pair of tracked positions is compared: three pages give pairs (0,1),
            // (0,2) and (1,2). No pages or a single page yield true.
            List<GPSCoordinate> list = RouteJob.TrackedPages.Select(x => x.Position).ToList();
            bool response = true;

            foreach (var pair in list.SelectMany((x, i) => list.Skip(i + 1), Tuple.Create))
            {
                var distance = GPSMaths.DistanceInKM(pair.Item1, pair.Item2);

                // Any pair more than 1 km apart makes the result false; the loop still visits the
                // remaining pairs.
                if (distance > 1)
                {
                    response = false;
                }
            }

            return response;
        }
        #endregion
    }
}
