/*
 * Lets the user pick a vehicle and then loads that vehicle's work from the server. Each activation
 * fetches all vehicles by broadcast and narrows them by the user's linked outlets, subcontractor
 * and helper-login vehicle. The narrowed list goes into Vehicles and the view-bound
 * FilteredVehicles, and the vehicle last saved for the user is preselected. A search command
 * narrows FilteredVehicles by SearchText. The OK command, or automatic selection in helper-login
 * mode, records the logged-in vehicle, requests its route, site audits and optionally schedules
 * and jobs, and then shows the work-item selector.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Client;
using SYNOLIO.Mobile.GarvoTra.Client.Breaks;
using SYNOLIO.Mobile.GarvoTra.Client.Resources;
using SYNOLIO.Mobile.GarvoTra.Client.Services;
using SYNOLIO.Mobile.GarvoTra.Client.Settings;
using SYNOLIO.Mobile.GarvoTra.Client.Sync;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast;
using SYNOLIO.Mobile.Client.Broadcast.Controller;
using SYNOLIO.Mobile.Client.Broadcast.Dialog;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Client.Broadcast.IO;
using SYNOLIO.Mobile.Client.Request.Dialog;
using SYNOLIO.Mobile.Entity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Command;
using IBroadcastMessage = SYNOLIO.Broadcast.IBroadcastMessage;
using SYNOLIO.Mobile.GarvoTra.Entity.Adhoc;

namespace SYNOLIO.Mobile.GarvoTra.Client
{
    public class VehicleSelectorController : GarvoTraBaseController<IVehicleSelectorView>
    {
        /// <summary>
        /// Assigned in OnFirstActivated; while it is null, RefreshVehicles skips both the outlet
        /// and subcontractor filters.
        /// </summary>
        private SysUserEntity loggedInUser;

        /// <summary>
        /// The list the view shows; it is replaced wholesale by SetVehicles and by FilterVehicles,
        /// never edited item by item.
        /// </summary>
        public SmartCollection<VehicleEntity> FilteredVehicles { get; } = new SmartCollection<VehicleEntity>();

        private readonly IAutoLogonService autoLogonService;
        private readonly IApplicationManager applicationManager;
        private readonly IMobileConfiguration mobileConfiguration;
        private readonly SYNOLIO.Mobile.Client.Broadcast.IAsyncBroadcaster asyncBroadcaster;
        private readonly SYNOLIO.Mobile.Entity.IUIDispatcher uiDispatcher;
        private readonly ISystemConfigurationProvider systemConfigurationProvider;
        private readonly IVehicleService vehicleService;

        public VehicleSelectorController(IBroadcastController broadcastController,
            IAutoLogonService autoLogonService,
            IApplicationManager applicationManager,
            IMobileConfiguration mobileConfiguration,
            SYNOLIO.Mobile.Client.Broadcast.IAsyncBroadcaster asyncBroadcaster,
            IUIDispatcher uiDispatcher,
            IToaster toaster,
            ISystemConfigurationProvider systemConfigurationProvider,
            IVehicleService vehicleService) : base(broadcastController, toaster)
        {
            this.autoLogonService = autoLogonService;
            this.applicationManager = applicationManager;
            this.mobileConfiguration = mobileConfiguration;
            this.asyncBroadcaster = asyncBroadcaster;
            this.uiDispatcher = uiDispatcher;
            this.systemConfigurationProvider = systemConfigurationProvider;
            this.vehicleService = vehicleService;

            // The parameterless OnSelectVehicle overload is used, so the command acts on whatever
            // SelectedVehicle holds when it runs.
            OkClickCommand = new RelayCommand(OnSelectVehicle);
            RefreshFilteredVehicles = new RelayCommand(FilterVehicles);
        }

        private VehicleEntity selectedVehicle;
        public VehicleEntity SelectedVehicle
        {
            get => selectedVehicle;
            set => Set(ref selectedVehicle, value);
        }

        public RelayCommand OkClickCommand { get; }

        /// <summary>
        /// Holds the server list after all filtering in RefreshVehicles; it is the source for both
        /// FilterVehicles and GetVehicle.
        /// </summary>
        public IList<VehicleEntity> Vehicles { get; set; }

        /// <summary>
        /// Raises no change notification, so typing alone does nothing; the text is read only when
        /// RefreshFilteredVehicles executes.
        /// </summary>
        public string SearchText { get; set; }

        public SystemConfiguration SystemConfiguration { get; set; }

        private bool showFixedMountInfo;
        public bool ShowFixedMountInfo { get => showFixedMountInfo; set => Set(ref showFixedMountInfo, value); }

        public RelayCommand RefreshFilteredVehicles { get; set; }
        /// <summary>
        /// A null list throws before anything changes, so Vehicles and FilteredVehicles are never
        /// left out of step.
        /// </summary>
        public void SetVehicles(IList<VehicleEntity> vehicles)
        {
            Vehicles = vehicles ?? throw new ArgumentNullException(nameof(vehicles));

            // Reset the filtered items list whenever we set the Vehicles list.
            FilteredVehicles.ResetWithDispatcher(vehicles, uiDispatcher);
        }

        protected override void OnFirstActivated(object sender, EventArgs e)
        {
            base.OnFirstActivated(sender, e);
            loggedInUser = LoggedInUserHelper.GetLoggedInUser(this);

            // True only on a fixed-mount device with no vehicle configured; a fixed-mount device
            // with FixedMountVehicle set, or any other device, gives false.
            ShowFixedMountInfo = mobileConfiguration.IsFixedMountDevice && string.IsNullOrEmpty(mobileConfiguration.FixedMountVehicle);
        }

        protected override async void OnActivated(object sender, EventArgs e)
        {
            base.OnActivated(sender, e);
            // Awaited first, so helper-login selection below searches the freshly filtered list
            // rather than a stale one.
            await RefreshVehicles();

            if (ApplicationManager.Instance.GetConfiguration().IsHelperLoginMode)
            {
                // Find the vehicle specified in the configuration.
                var vehicleEnt = GetVehicle(ApplicationManager.Instance.GetConfiguration().HelperLogin_VehicleId);

                // Select the vehicle in the configuration, this will open the workitem selector and perform the loading of the route.
                OnSelectVehicle(vehicleEnt);
            }
        }

        protected override async void OnInitialised(object sender, EventArgs e)
        {
            base.OnInitialised(sender, e);

            // Runs before the configuration await, so any recovered break is restored without
            // waiting for the configuration to load.
            CheckSysUserBreak();

            SystemConfiguration = await systemConfigurationProvider.GetConfigurationAsync();
        }

        /// <summary>
        /// Search is a case-insensitive substring match on VehicleCode, or on RegistrationNo when
        /// that is the configured identifier; for example, search text "ab" matches code "XAB12".
        /// With empty text the whole Vehicles list is used.
        /// </summary>
        private void FilterVehicles()
        {
            IList<VehicleEntity> GetFilteredVehicles()
            {
                if (string.IsNullOrEmpty(SearchText))
                {
                    return Vehicles;
                }

                if (!applicationManager.VehicleIdentifier.Equals(VehicleIdentifier.RegistrationNo))
                {
                    // Search by vehicle code
                    return Vehicles.Where(v => v.VehicleCode.ToLower().Contains(SearchText.ToLower())).ToList();
                }

                // Search by registration number
                return Vehicles.Where(v => v.RegistrationNo.ToLower().Contains(SearchText.ToLower())).ToList();
            }

            // Cleared because the earlier selection may not survive the new filter.
            SelectedVehicle = null;
            FilteredVehicles.Reset(GetFilteredVehicles());
        }

        private VehicleEntity GetVehicle(int vehicleId)
        {
            // Returns null both before any list has been set and when no vehicle has the id.
            return Vehicles?.FirstOrDefault(v => v.VehicleId == vehicleId);
        }


        /// <summary>
        /// Fetches, sorts, filters and publishes the vehicle list, then restores the saved
        /// selection; a null server result leaves the current list and selection untouched.
        /// </summary>
        private async Task RefreshVehicles()
        {
            // pullVehicles from the Server
            var vehicles = await asyncBroadcaster.BroadcastAsync(new GetAllEntitiesMessage<VehicleEntity>());
            if (vehicles != null)
            {
                vehicles = vehicles.OrderBy(x => x.VehicleCode).ToList();

                // SystemConfiguration is assigned in OnInitialised after an await; if that load
                // has not finished before the first activation refreshes the list, it is loaded here.
                SystemConfiguration = SystemConfiguration ?? await systemConfigurationProvider.GetConfigurationAsync();
                // Keeps a vehicle when it shares at least one outlet id with the user; vehicles
                // with no outlet list are dropped. For example, with user outlets {3,7}, a vehicle
                // with {7,9} stays and one with {4} goes. A user with no outlets gets no
                // filtering, only a warning notification.
                if (SystemConfiguration.FilterVehiclesByLinkedOutlets && loggedInUser != null)
                {
                    if (loggedInUser.LinkedOutletIds?.Count > 0)
                    {
                        vehicles = vehicles
                                .Where(v => v.LinkedOutletIds != null &&
                                        v.LinkedOutletIds.Any(vo => loggedInUser.LinkedOutletIds.Any(uo => vo.Equals(uo))))
                                        .ToList();
                    }
                    else
                    {
                        this.Broadcast(new NotificationMessage("WARNING: FilterVehiclesByLinkedOutlets is enabled but no linked outlets are associated with the user"));
                    }
                }

                if (loggedInUser != null)
                {
                    // Users tied to a subcontractor see only that subcontractor's vehicles; others
                    // skip this filter.
                    if (loggedInUser.SubContractorId.HasValue)
                    {
                        vehicles = vehicles
                               .Where(v => v.SubContractorId == loggedInUser.SubContractorId)
                               .ToList();
                    }
                }

                if (mobileConfiguration.IsHelperLoginMode)
                {
                    // Leaves at most the single configured helper vehicle.
                    vehicles = vehicles.Where(p => p.VehicleId == mobileConfiguration.HelperLogin_VehicleId).ToList();
                }

                SetVehicles(vehicles);

                // The saved id is read only when nothing is already selected. It is stored under
                // the logged-in username followed by "_VehicleId".
                if (SelectedVehicle == null)
                {
                    // Default the previous saved
                    var savedVehicleId = await asyncBroadcaster.BroadcastAsync(new LoadDataMessage(applicationManager.LoggedInUsername + "_VehicleId"));
                    // A missing or non-numeric saved value leaves the selection as it is.
                    if (int.TryParse(savedVehicleId, out int vehicleId))
                    {
                        // A saved vehicle that was filtered out yields null, which clears the
                        // selection.
                        var vehicle = vehicles.Any(v => v.VehicleId.Equals(vehicleId)) ? GetVehicle(vehicleId) : null;
                        SelectedVehicle = vehicle;
                    }
                }
            }
        }

        /// <summary>
        /// If break data from an earlier session is found, a break controller message is rebuilt
        /// from its stored type, owner, start time and vehicle.
        /// </summary>
        private void CheckSysUserBreak()
        {
            var breakController = new SysUserBreakController(BroadcastController, Toaster);
            var recovered = breakController.GetExistingUserBreakData();


            if (recovered != null)
            {
                BreakControllerHelper.CreateBreakControllerMessage(this, recovered.BreakType, recovered.OwnerType, recovered.OwnerId, recovered.StartTimestamp, recovered.VehicleId);
            }

        }

        private void OnSelectVehicle()
        {
            OnSelectVehicle(SelectedVehicle);
        }

        /// <summary>
        /// Requests run in a fixed order: set the logged-in vehicle, then the route, route items,
        /// site audits and optional schedules and jobs, then show the selector. Because the method
        /// is async void, every failure is handled inside it.
        /// </summary>
        private async void OnSelectVehicle(VehicleEntity vehicle)
        {

            try
            {
                // Paired with CompleteLoadingUI on both the success path and the failure path.
                View.InitiateLoadingUI();
                await vehicleService.SetLoggedInVehicle(asyncBroadcaster, applicationManager, vehicle);

                // Stays null outside helper-login mode, so the route request then carries only the
                // vehicle id.
                int? helperLoginRouteId = null;
                if (mobileConfiguration.IsHelperLoginMode)
                {
                    helperLoginRouteId = mobileConfiguration.HelperLogin_RouteId; // A drivers route is asynchronously downloaded to the device after punch in.
                }
                var routeParam = CollectionRouteHandlerParamHelper.PrepareVehicleInboundParams(vehicle.VehicleId, helperLoginRouteId);

                await asyncBroadcaster.BroadcastAsync(new SendImmediateInboundRequestMessage<CollectionRouteEntity>(new CollectionRouteEntity(), this, routeParam));

                // If "CollectionRouteConstantlySyncronizeRouteVisits" is enabled,
                // ensure route visits are loaded before navigating to the next view and ignore local sync state.
                if (mobileConfiguration.CollectionRouteConstantlySyncronizeRouteVisits)
                {
                    var inboundParams = RouteItemEntityHandlerParamHelper.PrepareInboundParams(vehicle.VehicleId, null);
                    // Not awaited here; the route item request is sent through a helper instead of
                    // the broadcaster.
                    RouteItemHelper.SendImmediateInboundRouteItemRequestMessage(inboundParams, this, true);
                }

                // Retrieve customer site audits
                var query = new CustomerSiteAuditSearchCriteria()
                {
                    SearchType = CustomerSiteAuditSearchTypeEnum.ForSpecificVehicle
                };
                // The search criteria are sent as a serialised XML string, which is the request's
                // parameter format.
                var xmlquery = new CompactSerialiser(typeof(CustomerSiteAuditSearchCriteria)).SerialiseToXmlString(query);
                await asyncBroadcaster.BroadcastAsync(new SendImmediateInboundRequestMessage<CustomerSiteAuditEntity>(new CustomerSiteAuditEntity(), this, xmlquery));

                if (mobileConfiguration.IsSchedulesEnabled)
                {
                    // Retrieve schedules
                    var xmlScheduleParams = CollectionScheduleEntityHandlerParamHelper
                            .PrepareInboundParams(vehicle.VehicleId, mobileConfiguration.CollectionSchedulesByVehicle);
                    // Each request is awaited in turn, so the work-item selector is shown only after
                    // both complete; faults in either request reach the catch below.
                    await asyncBroadcaster.BroadcastAsync(
                            new SendImmediateInboundRequestMessage<CollectionScheduleEntity>(new CollectionScheduleEntity(), this, xmlScheduleParams));
                    await asyncBroadcaster.BroadcastAsync(new SendImmediateInboundRequestMessage<CollectionJobEntity>(new CollectionJobEntity(), this, xmlScheduleParams));
                    // Fire-and-forget, so the loading UI completes without waiting for the next
                    // controller to appear.
                    asyncBroadcaster.BroadcastAndForget(new ShowControllerMessage<WorkItemContainerSelectorController>(this));
                }
                else
                {
                    asyncBroadcaster.BroadcastAndForget(new ShowControllerMessage<WorkItemContainerSelectorController>(this));
                }

                // Runs after the schedule and job requests, when enabled, have completed.
                View.CompleteLoadingUI();

            }
            catch (Exception ex)
            {
                // A nested try makes sure a failure while reporting the error is only broadcast as
                // a notification and does not escape the async void method.
                try
                {

                    Broadcast(new NotificationMessage(ex, "OnSelectVehicle"));
                    View.CompleteLoadingUI();
                    asyncBroadcaster.BroadcastAndForget(new ShowMessageDialogMessage(this, strings.LoadingRoutesFailed, $"{strings.LoadingRouteVisitsFailedMessage} {ex.Message}"));
                }
                catch (Exception ex1)
                {
                    Broadcast(new NotificationMessage(ex1, "OnSelectVehicle"));
                }
            }
        }

        /// <summary>
        /// Logs out only when the user answers Yes to the confirmation dialog; any other choice
        /// does nothing.
        /// </summary>
        public async Task Logout()
        {
            var choice = await asyncBroadcaster.BroadcastAsync(new ShowChoiceDialogMessage(this, strings.Logout, strings.AreYouSure));

            if (choice == DialogChoice.Yes)
            {
                applicationManager.Logout(this);
            }
        }
    }
}
