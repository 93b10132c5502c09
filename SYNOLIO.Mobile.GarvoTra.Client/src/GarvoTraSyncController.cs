/*
 * Runs the post-login sync step. Once app data is refreshed, or straight away for demo, offline
 * login, or auto-login without a full sync, it loads system configuration, records the ERP and
 * vehicle identifiers, and picks a vehicle from a fixed mount, from auto-login, or through the
 * vehicle selector. For a chosen vehicle it sends inbound data requests: collection routes, site
 * audits, and, when configured, route items, schedules and jobs. It then opens the work item
 * container selector. Each next screen is broadcast with a callback that closes this controller.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Client.Sync;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.GarvoTra.Entity.Adhoc;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast;
using SYNOLIO.Mobile.Client.Broadcast.Controller;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.GarvoTra.Client.Settings;
using SYNOLIO.Mobile.GarvoTra.Client.Services;
using SYNOLIO.Mobile.GarvoTra.Client.Resources;
using System;
using System.Threading.Tasks;

namespace SYNOLIO.Mobile.GarvoTra.Client
{
    public class GarvoTraSyncController : SyncController
    {
        private readonly IAsyncBroadcaster asyncBroadcaster;
        private readonly IApplicationManager applicationManager;
        private readonly IAutoLogonService autoLogonService;
        private readonly IVehicleService vehicleService;
        private readonly IMobileConfiguration mobileConfiguration;
        private readonly ISystemConfigurationProvider systemConfigurationProvider;

        /// <summary>
        /// Filled in by PerformControllerOpenOperations and exposed publicly after that.
        /// </summary>
        public SystemConfiguration SystemConfiguration { get; set; }

        /// <summary>
        /// These three flags are read in OnInitialised and PerformControllerOpenOperations, so they
        /// need to be set before initialisation.
        /// </summary>
        public bool IsLoggingInOffline { get; set; }

        public bool IsAutoLoginAttempt { get; set; }

        public bool IsFullSyncAttempt { get; set; }

        public GarvoTraSyncController(IBroadcastController broadcastController, IAsyncBroadcaster asyncBroadcaster, IApplicationManager applicationManager, IToaster toaster, IAutoLogonService autoLogonService, IVehicleService vehicleService, IMobileConfiguration mobileConfiguration, ISystemConfigurationProvider systemConfigurationProvider)
            : base(broadcastController, toaster)
        {
            this.asyncBroadcaster = asyncBroadcaster;
            this.applicationManager = applicationManager;
            this.autoLogonService = autoLogonService;
            this.vehicleService = vehicleService;
            this.mobileConfiguration = mobileConfiguration;
            this.systemConfigurationProvider = systemConfigurationProvider;
        }

        public override void AttachView(ISyncView viewType)
        {
            // The handler unsubscribes itself when it runs, so the open operations run once for
            // this subscription.
            ApplicationManager.Instance.AppDataRefreshed += OnAppDataRefreshed;
        }

        protected override void OnInitialised(object sender, EventArgs e)
        {
            base.OnInitialised(sender, e);

            // For example, an auto-login with IsFullSyncAttempt false runs at once, while an
            // auto-login with a full sync waits for AppDataRefreshed. Calling the handler directly
            // also removes any subscription made in AttachView.
            if (ApplicationManager.Instance.IsDemo || ((IsAutoLoginAttempt && !IsFullSyncAttempt) || IsLoggingInOffline))
            {
                OnAppDataRefreshed(sender, e);
            }
        }

        private void OnAppDataRefreshed(object sender, EventArgs e)
        {
            ApplicationManager.Instance.AppDataRefreshed -= OnAppDataRefreshed;
            PerformControllerOpenOperations();
        }

        /// <summary>
        /// Fixed-mount devices with a named vehicle log that vehicle in and request its data. If no
        /// vehicle loads, they fall back to auto-login or to the selector. Other devices try
        /// auto-login when flagged, otherwise the selector opens.
        /// </summary>
        private async void PerformControllerOpenOperations()
        {
            SystemConfiguration = await systemConfigurationProvider.GetConfigurationAsync();

            applicationManager.SetERPIdentifier(SystemConfiguration.ERPIdentifier);
            applicationManager.SetVehicleIdentifier(SystemConfiguration.VehicleIdentifier);
            if (mobileConfiguration.IsFixedMountDevice && !string.IsNullOrEmpty(mobileConfiguration.FixedMountVehicle))
            {
                var vehicle = await vehicleService.LoadFixedMountVehicle(asyncBroadcaster, applicationManager, mobileConfiguration);
                if (vehicle != null)
                {
                    await vehicleService.SetLoggedInVehicle(asyncBroadcaster, applicationManager, vehicle);
                    await RequestDataForVehicle(vehicle);
                }
                else if (IsAutoLoginAttempt)
                {
                    await AttemptAutoLoginVehicle();
                }
                else
                {
                    ShowVehicleSelectorController();
                }

                // The fixed-mount branch always ends here, so it never reaches the auto-login and
                // selector steps below.
                return;
            }

            if (IsAutoLoginAttempt)
            {
                await AttemptAutoLoginVehicle();
                return;
            }

            ShowVehicleSelectorController();
        }

        /// <summary>
        /// Falls back to the vehicle selector when no vehicle is found or when any step, including
        /// the data requests, throws, so a following screen is always requested.
        /// </summary>
        private async Task AttemptAutoLoginVehicle()
        {
            try
            {
                var vehicle = await vehicleService.LoadAutoLoggedInVehicle(asyncBroadcaster, applicationManager, mobileConfiguration, autoLogonService, strings.LastKnownUser);
                if (vehicle != null)
                {
                    await vehicleService.SetLoggedInVehicle(asyncBroadcaster, applicationManager, vehicle);
                    await RequestDataForVehicle(vehicle);
                    return;
                }

                ShowVehicleSelectorController();
            }
            catch (Exception ex)
            {
                Broadcast(new NotificationMessage(ex, "AttemptAutoLoginVehicle"));
                ShowVehicleSelectorController();
            }
        }

        private async Task RequestDataForVehicle(VehicleEntity vehicle)
        {
            // The request sequence runs on a thread-pool task, and awaiting it means this method
            // completes only after the whole chain below has finished.
            await Task.Run(async () =>
            {
                // The helper login route id from app configuration is combined with the vehicle id
                // to build the route request parameters.
                var helperLoginRouteId = ApplicationManager.Instance.GetConfiguration().HelperLogin_RouteId;
                string xmlParams = CollectionRouteHandlerParamHelper.PrepareVehicleInboundParams(vehicle.VehicleId, helperLoginRouteId);
                await asyncBroadcaster.BroadcastAsync(new SendImmediateInboundRequestMessage<CollectionRouteEntity>(new CollectionRouteEntity(), this, xmlParams));

                if (mobileConfiguration.CollectionRouteConstantlySyncronizeRouteVisits)
                {
                    int? currentCollectionRouteItemId = null;
                    // No current route item id is passed. The helper call below is not awaited, so
                    // the sequence does not wait for it here.
                    string rootItemXmlParams = RouteItemEntityHandlerParamHelper.PrepareInboundParams(vehicle.VehicleId, currentCollectionRouteItemId);
                    RouteItemHelper.SendImmediateInboundRouteItemRequestMessage(rootItemXmlParams, this);
                }

                var customerSiteAuditSearchCriteria = new CustomerSiteAuditSearchCriteria
                {
                    SearchType = CustomerSiteAuditSearchTypeEnum.All
                };

                // The audit request parameter is the criteria with SearchType All, serialised to
                // XML with CompactSerialiser.
                string customerSiteAuditXMLSearchCritera = new CompactSerialiser(typeof(CustomerSiteAuditSearchCriteria)).SerialiseToXmlString(customerSiteAuditSearchCriteria);

                await asyncBroadcaster.BroadcastAsync(new SendImmediateInboundRequestMessage<CustomerSiteAuditEntity>(new CustomerSiteAuditEntity(), this, customerSiteAuditXMLSearchCritera));

                //Only Import Collection Schedules if the feature is enabled
                if (mobileConfiguration.IsSchedulesEnabled)
                {
                    // The same parameter string is used for both the schedule and the job request.
                    string xmlScheduleParams = CollectionScheduleEntityHandlerParamHelper.PrepareInboundParams(vehicle.VehicleId, mobileConfiguration.CollectionSchedulesByVehicle);
                    // Jobs are sent only after the schedule request completes, and the next screen
                    // opens after that. ContinueWith runs even if an earlier step faulted. The
                    // outer await waits for the whole chain.
                    await asyncBroadcaster.BroadcastAsync(new SendImmediateInboundRequestMessage<CollectionScheduleEntity>(new CollectionScheduleEntity(), this, xmlScheduleParams))
                    .ContinueWith(_ => asyncBroadcaster.BroadcastAsync(new SendImmediateInboundRequestMessage<CollectionJobEntity>(new CollectionJobEntity(), this, xmlScheduleParams))).Unwrap().ContinueWith(_ =>
                    {
                        ShowWorkItemContainerSelectorController();
                    });
                }
                else
                {
                    // Both branches end by opening the work item container selector, which in the
                    // schedules branch happens only after the job request has finished.
                    ShowWorkItemContainerSelectorController();
                }
            });
        }

        private void ShowWorkItemContainerSelectorController()
        {
            // BroadcastAndForget does not wait for the screen to open; the callback closes this
            // sync controller, and the vehicle selector below follows the same pattern.
            asyncBroadcaster.BroadcastAndForget(new ShowControllerMessage<WorkItemContainerSelectorController>(Parent, null, false, (s, e) =>
            {
                Close();
            }));
        }

        private void ShowVehicleSelectorController()
        {
            asyncBroadcaster.BroadcastAndForget(new ShowControllerMessage<VehicleSelectorController>(Parent, null, false, (s, e) =>
            {
                Close();
            }));
        }
    }
}
