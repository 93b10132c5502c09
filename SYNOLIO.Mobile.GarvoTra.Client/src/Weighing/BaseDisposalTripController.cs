/*
 * Drives a form for recording a vehicle's trip to a disposal site and hands the finished trip back
 * as the close result. On first activation it builds a DisposalTripEntity and merges it with any
 * trip saved earlier. It then fills in site, material, quantity and lock defaults from the linked
 * schedule job, route job, container work item or route, and works out the units of measure and
 * the starting tab. Each activation pushes the trip, sites, materials, photos and no-signature
 * reasons to the view, and view events update the shared trip and the Complete button state.
 * Saving checks outlet rules and runs the validator, then adjusts the quantity, saves, posts and
 * deletes the local copy, and records a completed-disposal work status before closing. Subclasses
 * decide through CanEnterWeightsOnSite whether the outlet check or the signature and photo rules
 * apply.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Client.Events;
using SYNOLIO.Mobile.GarvoTra.Client.LocalPersistence;
using SYNOLIO.Mobile.GarvoTra.Client.Resources;
using SYNOLIO.Mobile.GarvoTra.Client.Services;
using SYNOLIO.Mobile.GarvoTra.Client.Settings;
using SYNOLIO.Mobile.GarvoTra.Client.UnitOfMeasure;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.GarvoTra.Client.Validators;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.GarvoTra.Entity.LocalPersistence;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast;
using SYNOLIO.Mobile.Client.Broadcast.Controller;
using SYNOLIO.Mobile.Client.Broadcast.Dialog;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Client.Broadcast.IO;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Client.IO;
using SYNOLIO.Mobile.Client.Request.Image;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Mobile.GarvoTra.Client.Extensions;
using SYNOLIO.Mobile.Client.Broadcast.Image;
using Autofac.Core;
using FluentValidation;
using FluentValidation.Results;

namespace SYNOLIO.Mobile.GarvoTra.Client.Weighing
{
    /// <summary>
    /// Generic over the view so subclasses can use richer views. Every handler reads and writes the
    /// single disposalTrip instance, which is also what CloseResult returns.
    /// </summary>
    public abstract class BaseDisposalTripController<ViewType> : GarvoTraBaseController<ViewType> where ViewType : IDisposalTripView
    {
        /// <summary>
        /// Set in OnFirstActivated; while it is null, OnSave and OnSiteSelected skip the own-outlet
        /// check.
        /// </summary>
        private SYNOLIO.Mobile.GarvoTra.Entity.SysUserEntity loggedInUser;
        private readonly IAsyncBroadcaster asyncBroadcaster;
        private readonly ISystemConfigurationProvider systemConfigurationProvider;
        private readonly IApplicationManager applicationManager;
        private readonly IMobileConfiguration mobileConfiguration;
        private readonly ISettingsService settingsService;

        #region Data
        /// <summary>
        /// Sites shown in the normal site list, sorted by name in RefreshSites. It starts empty,
        /// not null, so AttachView can push it before any load.
        /// </summary>
        private List<DisposalSupplierSiteEntity> sites = new List<DisposalSupplierSiteEntity>();
        /// <summary>
        /// Units offered on the form. PopulateUnitsOfMeasure refills this list in place, because
        /// the validator and the view are handed this same instance.
        /// </summary>
        private readonly List<UnitOfMeasurement> uoms = [];
        /// <summary>
        /// Route the trip belongs to. It supplies waste flow sites and documents, and the geofence
        /// path reads its default site and material without a null check.
        /// </summary>
        public CollectionRouteEntity Route { get; set; }
        /// <summary>
        /// When set, OnActivated forces this site onto the trip, overriding any site that defaults
        /// or the saved trip supplied.
        /// </summary>
        public int? GeofenceEventDisposalSiteId { get; set; }
        /// <summary>
        /// Read once from SystemConfiguration in OnActivated, then passed to the validator; null
        /// means no maximum, which is what a configured value of zero or less turns into.
        /// </summary>
        private int? maxExpectedNetWeight { get; set; }
        /// <summary>
        /// Materials for the current site, or the full material list. Complete copies them into the
        /// trip's MaterialsAvailable before closing.
        /// </summary>
        private List<MaterialEntity> materialsAvailable = new List<MaterialEntity>();
        /// <summary>
        /// Protected so subclasses can read the chosen site; it stays null until the view raises
        /// SiteSelected.
        /// </summary>
        protected DisposalSupplierSiteEntity selectedSite;
        private MaterialEntity selectedMaterial;
        /// <summary>
        /// Weight or Volume tab, chosen by SetDefaultTab and then by the user; the validator
        /// receives it so it checks the matching fields.
        /// </summary>
        private DisposalTab selectedTab;
        private DisposalTripEntity disposalTrip;
        /// <summary>
        /// Sites taken from the route's waste flow information, each carrying materials tagged with
        /// a waste flow number; rebuilt only by RefreshWasteFlowSites.
        /// </summary>
        private List<DisposalSupplierSiteEntity> wasteFlowSites = new List<DisposalSupplierSiteEntity>();
        /// <summary>
        /// Created on every activation; Complete uses it to reset the cumulative weight.
        /// </summary>
        private VehicleStatisticsHelper vehicleStatsHelper;
        /// <summary>
        /// Stores the in-progress trip locally so it can be restored after the device restarts, and
        /// clears it on reset and on completion.
        /// </summary>
        private readonly DisposalTripPersistanceHandler disposalTripPersistanceHandler;
        /// <summary>
        /// Set from the schedule job's quantity-breakdown flag; it shows the quantity field and
        /// adds the quantity line to the signing details.
        /// </summary>
        private bool showQuantity;
        /// <summary>
        /// Stays null unless a default site came from a job or route, in which case it carries that
        /// source's lock flag to the view.
        /// </summary>
        private bool? isDisposalSiteLocked;
        /// <summary>
        /// Copied from the validator in GetValidationErrorMessage and applied in Complete, where it
        /// strips the weight or volume unit from the trip before saving.
        /// </summary>
        private bool clearWeightUnitOfMeasure;
        private bool clearVolumeUnitOfMeasure;
        /// <summary>
        /// The user's own outlet plus any linked outlets; a site linked to any of these counts as
        /// the user's own company outlet.
        /// </summary>
        private List<int> userOutlets;

        public SystemConfiguration SystemConfiguration { get; set; }

        public EntityOwnerType OwnerType { get; set; }

        public int OwnerId { get; set; }
        
        public string LinkedTicketNumber { get; set; }
        
        /// <summary>
        /// Id of the job or container work item the trip belongs to; null or zero means a plain
        /// route or schedule disposal.
        /// </summary>
        public int? LinkedItemId
        {
            get;
            set;
        }
        
        /// <summary>
        /// Only read for route-owned trips, where it chooses between route-job defaults and
        /// container-work defaults.
        /// </summary>
        public LinkedItemType LinkedItemType
        {
            get;
            set;
        }

        /// <summary>
        /// For container work, this must be the RouteJobEntity that holds the work item; any other
        /// value leaves the container-work defaults unset.
        /// </summary>
        public IMobileEntity MobileEntity { get; set; }
        
        /// <summary>
        /// Units the caller wants offered. PopulateUnitsOfMeasure matches them to the known units
        /// by type and falls back to stored units when none match.
        /// </summary>
        public List<UnitOfMeasurement> DisposalUOMs { get; set; }
        
        #endregion
        
        /// <summary>
        /// When false, saving at a site linked to the user's outlets needs confirmation, or is
        /// blocked under PreventOverwriteOfWeight. When true, the site's signature and photo
        /// requirements gate Complete instead.
        /// </summary>
        protected abstract bool CanEnterWeightsOnSite();

        public BaseDisposalTripController(IBroadcastController broadcastController, 
            IToaster toaster,
            IAsyncBroadcaster asyncBroadcaster, 
            ISystemConfigurationProvider systemConfigurationProvider, 
            IApplicationManager applicationManager, 
            IMobileConfiguration mobileConfiguration,
            ISettingsService settingsService) : base(broadcastController, toaster)
        {
            // The persistence handler shares this controller's broadcast controller, so its loads
            // and clears go through the same message pipeline.
            this.disposalTripPersistanceHandler = new DisposalTripPersistanceHandler(this.BroadcastController);
            this.asyncBroadcaster = asyncBroadcaster;
            this.systemConfigurationProvider = systemConfigurationProvider;
            this.applicationManager = applicationManager;
            this.mobileConfiguration = mobileConfiguration;
            this.settingsService = settingsService;
        }

        /// <summary>
        /// Every view event is wired to a handler here, so a view attached later still reaches the
        /// same trip state.
        /// </summary>
        public override void AttachView(ViewType viewType)
        {
            viewType.Save += OnSave;
            viewType.Cancel += OnCancel;
            viewType.SetStartTimeNow += OnSetStartTimeNow;
            viewType.SetEndTimeNow += OnSetEndTimeNow;
            viewType.Reset += OnReset;
            viewType.SiteSelected += OnSiteSelected;
            viewType.MaterialSelected += OnMaterialSelected;
            viewType.NoSignatureReasonSelected += OnNoSignatureReasonSelected;
            viewType.CaptureSignature += OnCaptureSignature;
            viewType.TakePhoto += OnTakePhoto;
            viewType.FormUpdated += OnFormUpdated;
            viewType.UnitOfMeasureSelected += OnUnitOfMeasureSelected;
            viewType.DisposalTabSelected += OnDisposalTabSelected;
            viewType.DocumentAction += OnDocumentClicked;
            viewType.DeleteImages += OnDeletePhotos;

            // Pushes the site lists already held, so a view attached after RefreshSites has run
            // still shows them along with the lock state.
            if (sites != null || wasteFlowSites != null)
            {
                viewType.SetDisposalSites(sites, wasteFlowSites, isDisposalSiteLocked);
            }
        }

        /// <summary>
        /// async void: the configuration may not be loaded when activation starts, which is why
        /// OnActivated loads it again if it is still null.
        /// </summary>
        protected override async void OnInitialised(object sender, EventArgs e)
        {
            base.OnInitialised(sender, e);
            SystemConfiguration = await systemConfigurationProvider.GetConfigurationAsync();
        }

        protected override void OnFirstActivated(object sender, EventArgs e)
        {
            base.OnFirstActivated(sender, e);
            
            // Idle tracking is paused while the form is open and resumed in OnClosed, so these two
            // calls must stay paired.
            VehicleIdleHelper.Instance.Pause();
            
            loggedInUser = LoggedInUserHelper.GetLoggedInUser(this);
            
            // The user's own outlet always comes first; linked outlets are added only when there
            // are some.
            userOutlets = new List<int>
            {
                loggedInUser.CompanyOutletId
            };

            if (loggedInUser.LinkedOutletIds?.Count > 0)
            {
                userOutlets.AddRange(loggedInUser.LinkedOutletIds);
            }

            // The trip must exist before the units and tab are set, and before the save below
            // writes it to local storage as a draft.
            PopulateDisposalTrip();
            PopulateUnitsOfMeasure();
            SetDefaultTab();
            
            Broadcast(new SaveEntityMessage<DisposalTripEntity>(disposalTrip));
        }

        protected override void OnClosed(object sender, EventArgs e)
        {
            base.OnClosed(sender, e);

            VehicleIdleHelper.Instance.Resume();
        }

        protected override async void OnActivated(object sender, EventArgs e)
        {
            base.OnActivated(sender, e);

            // Activation can happen many times; each pass reloads the saved trip and pushes all
            // state to the view again.
            View.Route = Route;
            vehicleStatsHelper = new VehicleStatisticsHelper(this);

            //Load last disposal trip on start, because device can be turned off with trip not completed
            PopulateDisposalTrip();

            if (disposalTrip != null)
            {
                // A schedule disposal is linked to a job when it has any LinkedItemId, even zero,
                // while the route-job check below also needs a positive id.
                View.IsScheduleJobDisposal = OwnerType == EntityOwnerType.Schedule && LinkedItemId != null;
                if (OwnerType == EntityOwnerType.Route && LinkedItemId != null && LinkedItemId.Value > 0)
                {
                    View.IsRouteJobDisposal = true;
                    // The route job may not be found, for example for a container work item, so
                    // its fields are read only when it exists.
                    var job = GetRouteJobById(LinkedItemId.Value);
                    if (job != null)
                    {
                        View.SetCustomerSite(job.CustomerSiteName);
                        View.IsRouteJobTransfer = job.JobType == JobType.BrokerageTransfer;
                        disposalTrip.AllowZeroWeightsOnMobile = job.AllowZeroWeightsOnMobile;
                        View.IsRouteJobEBAEnabled = job.IsWasteTransferEnabled;
                    }
                }
                else
                {
                    View.IsRouteJobDisposal = false;
                    // Only trips tied to a route job can allow zero weights; every other trip has
                    // the flag cleared on each activation.
                    disposalTrip.AllowZeroWeightsOnMobile = false;
                }

                // A route disposal has no linked item, so null and zero both count as none.
                View.IsRouteDisposal = OwnerType == EntityOwnerType.Route && (LinkedItemId == null || LinkedItemId == 0);
			}
			
            if (GeofenceEventDisposalSiteId != null)
            {
                var routeDisposalSiteId = GeofenceEventDisposalSiteId.GetValueOrDefault();

                // The geofence site replaces any site already on the trip, unlike the defaults
                // elsewhere, which only fill a site id of zero.
                disposalTrip.SupplierSiteId = routeDisposalSiteId;

                if (Route.DefaultDisposalSiteId != null &&
                    Route.DefaultDisposalSiteId.GetValueOrDefault() != routeDisposalSiteId)
                {
                    View.ShowToast(strings.DisposalSiteNotDefault, IToastDuration.Long, IToastType.Warning);
                }

                if (Route.DefaultTipMaterialId != null)
                {
                    var defaultMaterialId = Route.DefaultTipMaterialId.GetValueOrDefault();

                    // The route's default material is kept only if the geofenced site offers it;
                    // otherwise the material is reset to zero so the user has to choose one.
                    Broadcast(new GetEntityByIdMessage<DisposalSupplierSiteEntity>(routeDisposalSiteId, false, disposalSupplierSite =>
                    {
                        if (disposalSupplierSite.SiteMaterials.Exists(m => m.MaterialId == defaultMaterialId))
                        {
                            disposalTrip.MaterialId = defaultMaterialId;
                        }
                        else
                        {
                            disposalTrip.MaterialId = 0;
                        }
                    }));
                }
            }

            // Covers activation starting before the async load in OnInitialised has finished.
            SystemConfiguration ??= await systemConfigurationProvider.GetConfigurationAsync();

            if (maxExpectedNetWeight == null)
            {
                // A maximum of zero or less is turned into null. For example, a configured 0
                // passes no limit to the validator, while 25000 is passed on as is.
                maxExpectedNetWeight = SystemConfiguration.MaxExpectedNetWeight <= 0 ? null : SystemConfiguration.MaxExpectedNetWeight;
            }

            View.SetDisposalTrip(disposalTrip);
            View.SetDisposalUOMs(uoms);
            View.SetSelectedTab(selectedTab);
            View.SetVehicleStats(vehicleStatsHelper.LoadStatistics());

            RefreshPhotos();
            // Sites are loaded after the trip is pushed, because RefreshSites reads the trip's
            // site, material and outlet to decide what to load and filter.
            await RefreshSites();
            RefreshNoSignatureReasons();

            if (showQuantity)
            {
                View.ShowQuantity();
            }

            OnFormUpdated();
        }

        /// <summary>
        /// Builds the trip only once per controller, then merges the locally saved trip and applies
        /// owner-specific defaults; later calls keep values the user already changed.
        /// </summary>
        private void PopulateDisposalTrip()
        {
            // Loaded before the null check so that a new trip and an existing one both receive the
            // saved values.
            var currentTrip = disposalTripPersistanceHandler.LoadCurrentTrip();

            if (disposalTrip == null)
            {
                // The end time starts at now plus the configured default span; OnReset uses the
                // same formula.
                disposalTrip = new DisposalTripEntity
                {
                    OwnerType = (int)OwnerType,
                    OwnerId = OwnerId,
                    EndTimestamp = DateTime.Now.Add(mobileConfiguration.DisposalTripEventDefaultTimeSpan),
                    OffsetTicks = DateTimeOffset.Now.Offset.Ticks,
                    VehicleId = applicationManager.LoggedInVehicle.VehicleId,
                    LinkedItemId = LinkedItemId,
                    LinkedTicketNumber = LinkedTicketNumber
                };
            }

            if (currentTrip != null)
            {
                // A saved value is used only where the live trip still has zero. For example, live
                // quantity 0 with saved 5 gives 5, while live 3 stays 3.
                disposalTrip.Quantity = disposalTrip.Quantity == 0 ? currentTrip.Quantity : disposalTrip.Quantity;
                disposalTrip.SupplierSiteId =
                    disposalTrip.SupplierSiteId == 0 ? currentTrip.SupplierSiteId : disposalTrip.SupplierSiteId;
                // The start time always comes from the saved trip when one exists, falling back to
                // now if that trip had none.
                disposalTrip.StartTimestamp = currentTrip.StartTimestamp ?? DateTime.Now;
                // The waste flow number is taken from the saved trip without checking the live
                // value, even when the saved one is null.
                disposalTrip.WasteFlowNumber = currentTrip.WasteFlowNumber;
            }
            else if (disposalTrip.StartTimestamp == null)
            {
                disposalTrip.StartTimestamp = DateTime.Now;
            }

            switch (OwnerType)
            {
                case EntityOwnerType.Schedule when LinkedItemId.HasValue:
                {
                    // GetJobById returns null when the id is not positive or the lookup callback
                    // does not run before Broadcast returns; in both cases no schedule defaults
                    // apply.
                    var job = GetJobById(LinkedItemId.Value);
                    if (job != null)
                    {
                        View.IsScheduleJobDisposal = true;
                        // The job's material and quantity-breakdown flag are applied together, and
                        // only when no material is set yet, so a material the user picked survives
                        // reactivation.
                        if (job.MaterialId.HasValue && disposalTrip.MaterialId == 0)
                        {
                            disposalTrip.MaterialId = job.MaterialId.Value;
                            showQuantity = job.AllowQuantityBasedBreakdown;
                        }

                        if (job.SupplierSiteId.HasValue && disposalTrip.SupplierSiteId == 0)
                        {
                            disposalTrip.SupplierSiteId = job.SupplierSiteId.Value;
                        }

                        View.PricedMaterials = job.PricedMaterials;
                        View.IsDisposalMaterialChangeDisabled = job.IsDisposalMaterialChangeDisabled;
                    }

                    break;
                }

                default:
                {
                    // The route is looked up by the trip's OwnerId, which was copied from OwnerId
                    // when the trip was created.
                    if (OwnerType == EntityOwnerType.Route && OwnerId > 0)
                    {
                        Broadcast(new GetEntityByIdMessage<CollectionRouteEntity>(disposalTrip.OwnerId,
                            false,
                            route =>
                            {
                                if (route != null)
                                {
                                    // Stored for RefreshSites, which filters sites to those linked
                                    // to this outlet.
                                    disposalTrip.RouteCompanyOutletId = route.CompanyOutletId;

                                    if (LinkedItemId.HasValue && LinkedItemId.Value > 0)
                                    {
                                        // A LinkedItemType other than Route or Work applies no
                                        // defaults at all.
                                        switch (LinkedItemType)
                                        {
                                            case LinkedItemType.Route:
                                                SetRouteJobDefaults(route);
                                                break;
                                            case LinkedItemType.Work:
                                                SetContainerWorkDefaults(route);
                                                break;
                                        }
                                    }
                                    else
                                    {
                                        // With no linked item, the material can always be changed;
                                        // route-level lock flags come from SetRouteDefaults.
                                        View.IsDisposalMaterialChangeDisabled = false;
                                        SetRouteDefaults(route);
                                    }
                                }
                            }));
                    }
                    else
                    {
                        // Non-route owners, and route owners without a positive id, refresh
                        // vehicle, offset and link fields, since the trip may have been built
                        // under other values.
                        disposalTrip.VehicleId = applicationManager.LoggedInVehicle.VehicleId;
                        disposalTrip.OffsetTicks = DateTimeOffset.Now.Offset.Ticks;
                        disposalTrip.LinkedItemId = LinkedItemId;
                        disposalTrip.LinkedTicketNumber = LinkedTicketNumber;
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// async void because it awaits warning dialogs; any exception is logged and shown as a
        /// general error toast instead of escaping the event.
        /// </summary>
        private async void OnSave()
        {
            try
            {
                bool isOwnCompanyOutlet = false;

                // The own-outlet test runs only when a user is known, the subclass does not take
                // weights on site, and the site lists linked outlets; otherwise it stays false.
                if (loggedInUser != null && !CanEnterWeightsOnSite() && selectedSite.LinkedOutletIds != null)
                {
                    isOwnCompanyOutlet = selectedSite.LinkedOutletIds.Any(so => userOutlets.Contains(so));
                }

                // Under PreventOverwriteOfWeight, saving at the user's own outlet is refused
                // outright and nothing is validated or saved.
                if (isOwnCompanyOutlet && SystemConfiguration.PreventOverwriteOfWeight)
                {
                    Toaster.ShowToast(strings.Disposal_Internal_Site_Back_Warning, IToastDuration.Long, IToastType.Warning);
                    return;
                }

                var validationErrorMessage = GetValidationErrorMessage();
                // Item1 is true when there are errors and Item2 holds the message. Errors block
                // saving, while warnings only ask for confirmation.
                if (validationErrorMessage.Item1 && !string.IsNullOrWhiteSpace(validationErrorMessage.Item2))
                {
                    ShowErrorMessage(validationErrorMessage.Item2);
                }
                else if (!validationErrorMessage.Item1 && !string.IsNullOrWhiteSpace(validationErrorMessage.Item2))
                {
                    // Warnings take precedence over the own-outlet prompt, so when both apply the
                    // user sees only the warning dialog.
                    bool signInDialogResult = await View.ShowWarning(strings.DisposalEventView_Dialog_OwnCompanyOutletWarningTitle,
                            validationErrorMessage.Item2);

                    if (signInDialogResult)
                    {
                        Complete();
                    }
                }
                else if (isOwnCompanyOutlet)
                {
                    bool signInDialogResult = await View.ShowWarning(strings.DisposalEventView_Dialog_OwnCompanyOutletWarningTitle,
                            strings.DisposalEventView_Dialog_OwnCompanyOutletWarning);

                    if (signInDialogResult)
                    {
                        Complete();
                    }
                }
                else
                {
                    Complete();
                }
            }
            catch (Exception ex)
            {
                Broadcast(new NotificationMessage(ex, nameof(this.OnSave)));
                Toaster.ShowToast(strings.GeneralError, IToastDuration.Long, IToastType.Error);
            }
        }

        private void OnCancel()
        {
            Close();
        }

        private void OnSetStartTimeNow()
        {
            disposalTrip.StartTimestamp = DateTime.Now;
            View.SetDisposalTrip(disposalTrip);
        }

        private void OnSetEndTimeNow()
        {
            disposalTrip.EndTimestamp = DateTime.Now;
            View.SetDisposalTrip(disposalTrip);
        }

        private void OnReset()
        {
            disposalTrip.StartTimestamp = DateTime.Now;
            disposalTrip.EndTimestamp = DateTime.Now.Add(mobileConfiguration.DisposalTripEventDefaultTimeSpan);

            disposalTripPersistanceHandler.ClearCurrentTrip();

            View.SetDisposalTrip(disposalTrip);
            OnFormUpdated();
        }

        /// <summary>
        /// Every caller reaches this after GetValidationErrorMessage has run, so the clear flags
        /// below reflect the latest validation.
        /// </summary>
        private void Complete()
        {
            if (clearWeightUnitOfMeasure)
            {
                disposalTrip.WeightUnitOfMeasure = null;
                disposalTrip.UnitOfMeasurementId = 0;
            }

            if (clearVolumeUnitOfMeasure)
            {
                disposalTrip.VolumeUnitOfMeasure = null;
                disposalTrip.VolumeUnitOfMeasurementId = 0;
            }

            // Update last hardware statistics
            var localHardwareStatistics = LiftProcessorHelper.Instance.GetLatestHardwareStatistics();
            if (localHardwareStatistics != null)
            {
                // The lift-event count is reset so lifts after this disposal are counted from
                // zero.
                localHardwareStatistics.TotalLiftEvents = 0;
                LiftProcessorHelper.Instance.SetLatestHardwareLiftEventStatistics(localHardwareStatistics);
            }

            // Set quantity to 1 if set to 0
            if (View.IsRouteJobDisposal && disposalTrip.Quantity <= 0d)
            {
                // The IsRouteJobDisposal flag is set only along paths that had a positive linked
                // item id.
                var job = GetRouteJobById(disposalTrip.LinkedItemId.Value);
                if (job != null && job.JobType == JobType.ContainerEmpty)
                {
                    if (job.ContainerTypeMaterialCombinations?.Count > 0)
                    {
                        var materialCombination = job.ContainerTypeMaterialCombinations.FirstOrDefault(c =>
                            c.MaterialId == disposalTrip.MaterialId &&
                            c.MaterialCombinationType == MaterialCombinationType.Booked);
                        if (materialCombination != null)
                        {
                            if (materialCombination.ActualQuantity != null)
                            {
                                disposalTrip.Quantity = (double)materialCombination.ActualQuantity;
                            }
                        }
                    }
                }
            }

            // Job-linked trips never save a quantity of zero or less; anything still unset becomes
            // 1 here.
            if (disposalTrip.Quantity <= 0 && (View.IsScheduleJobDisposal || View.IsRouteJobDisposal))
            {
                disposalTrip.Quantity = 1;
            }

            // Save disposal trip
            TimeRangeDateHelper.SetUtcDates(disposalTrip);

            // The chain runs in order: save locally, post on success, and delete the local row
            // once posting succeeds, so a failed post leaves the trip stored.
            Broadcast(new SaveEntityMessage<DisposalTripEntity>(disposalTrip, () =>
            {
                Broadcast(new PostEntityMessage<DisposalTripEntity>(disposalTrip, () => { Broadcast(new DeleteEntityMessage<DisposalTripEntity>(disposalTrip, onDeleted: null, false)); }));
            }));

            // Save work status
            var workStatusEntity = new DeviceWorkStatusEntity();

            // Route trips record the route; schedule trips record the schedule and the linked job.
            // Any other owner type records only the disposal site.
            if (disposalTrip.OwnerType == (int)EntityOwnerType.Route)
            {
                workStatusEntity.RouteId = disposalTrip.OwnerId;
            }
            else if (disposalTrip.OwnerType == (int)EntityOwnerType.Schedule)
            {
                workStatusEntity.ScheduleId = disposalTrip.OwnerId;
                workStatusEntity.JobId = disposalTrip.LinkedItemId;
            }

            workStatusEntity.DisposalSiteId = disposalTrip.SupplierSiteId;

            DeviceWorkStatusHelper deviceWorkStatusHelper = new DeviceWorkStatusHelper(BroadcastController);
            deviceWorkStatusHelper.SaveWorkStatus(workStatusEntity, DeviceWorkStatusEntity.DeviceWorkItemStatusType.CompletedDisposal);

            // Delete disposal trip persist, because when starting this wizard there might be old values
            disposalTripPersistanceHandler.ClearCurrentTrip();

            // Save new cumulative weight
            vehicleStatsHelper.ResetCumulativeWeight();

            // Added after saving, so the materials travel only in the close result.
            disposalTrip.MaterialsAvailable.AddRange(materialsAvailable);

            // Zero stands for no linked item when resetting the view's waste transfer settings.
            int leftOverLinkedItemId = disposalTrip.LinkedItemId ?? 0;

            View.ResetEBASettings(View.IsRouteJobDisposal, leftOverLinkedItemId);

            CloseResult = disposalTrip;

            Close();
        }

        /// <summary>
        /// Builds a fresh validator on each call from the current units, tab, site, maximum net
        /// weight and quantity flag, then flattens its results into one message.
        /// </summary>
        private Tuple<bool, string> GetValidationErrorMessage()
        {
            var validator = new DisposalTripValidator(applicationManager,
                settingsService,
                uoms,
                selectedTab,
                selectedSite,
                maxExpectedNetWeight,
                showQuantity);

            ValidationResult results = validator.Validate(disposalTrip);

            // Messages of each severity are joined with CRLF; any other severity is dropped.
            string errors = string.Join("\r\n", results.Errors.Where(e => e.Severity == Severity.Error).Select(e => e.ErrorMessage));
            string warnings = string.Join("\r\n", results.Errors.Where(e => e.Severity == Severity.Warning).Select(e => e.ErrorMessage));

            // The validator decides whether the weight or volume unit should be dropped; Complete
            // acts on these flags.
            clearWeightUnitOfMeasure = validator.ClearWeightUnitOfMeasure;
            clearVolumeUnitOfMeasure = validator.ClearVolumeUnitOfMeasure;

            // Errors take precedence. For example, no errors and one warning gives (false,
            // warning), and neither gives (false, "").
            return new Tuple<bool, string>(!string.IsNullOrEmpty(errors), string.IsNullOrEmpty(errors) ? warnings : errors);
        }

        private void ShowErrorMessage(string message)
        {
            // Fire and forget: saving does not wait for the dialog to close.
            asyncBroadcaster.BroadcastAndForget(
                    new ShowMessageDialogMessage(this, strings.Error, $"{strings.Error_PleaseResolveTheFollowing}\r\n{message}", true));
        }

        /// <summary>
        /// Returns the job only if the lookup callback runs before Broadcast returns. Ids of zero
        /// or less skip the lookup and return null.
        /// </summary>
        private CollectionJobEntity GetJobById(int jobId)
        {
            CollectionJobEntity job = null;

            if (jobId > 0)
            {
                Broadcast(new GetEntityByIdMessage<CollectionJobEntity>(jobId, false, loadedJob => { job = loadedJob; }));
            }

            return job;
        }

        /// <summary>
        /// Same pattern as GetJobById for route jobs, so callers must handle null.
        /// </summary>
        private RouteJobEntity GetRouteJobById(int jobId)
        {
            RouteJobEntity job = null;

            if (jobId > 0)
            {
                Broadcast(new GetEntityByIdMessage<RouteJobEntity>(jobId, false, loadedJob => { job = loadedJob; }));
            }

            return job;
        }

        /// <summary>
        /// Applies defaults for a container work item inside the route job held in MobileEntity.
        /// The material can be changed unless the job says otherwise.
        /// </summary>
        private void SetContainerWorkDefaults(CollectionRouteEntity route)
        {
            View.IsDisposalMaterialChangeDisabled = false;

            if (MobileEntity != null && MobileEntity is RouteJobEntity)
            {
                var routeJob = (RouteJobEntity)MobileEntity;
                // The work item is matched by ContainerWorkId against LinkedItemId, not by the
                // route job's own id.
                var containerWork = routeJob.ContainerWorkItems.FirstOrDefault(x => x.ContainerWorkId == LinkedItemId);
                if (containerWork != null)
                {
                    View.IsDisposalMaterialChangeDisabled = routeJob.IsDisposalMaterialChangeDisabled;
                    disposalTrip.AllowZeroWeightsOnMobile = routeJob.AllowZeroWeightsOnMobile;

                    // The site falls back from the job default to the route default. The material
                    // falls back from the work item to the job's default tip material and then to
                    // the route's.
                    int? disposalSiteId = routeJob.DefaultDisposalSiteId ?? route.DefaultDisposalSiteId;
                    int? materialId = containerWork.MaterialId ?? routeJob.DefaultTipMaterialId ?? route.DefaultTipMaterialId;

                    if (disposalTrip.Quantity == 0)
                    {
                        disposalTrip.Quantity = routeJob.ActualQuantity;
                    }

                    View.IsRouteJobDisposal = true;
                    View.JobType = routeJob.JobType;
                    View.IsRouteJobEBAEnabled = routeJob.IsWasteTransferEnabled;
                    View.PricedMaterials = routeJob.PricedMaterials;
                    disposalTrip.WasteFlowNumber = routeJob.WasteFlowNumber;

                    // The site and its lock flag are applied only when the trip has no site yet,
                    // so a restored or geofenced site keeps the lock state it had.
                    if (disposalSiteId != null && disposalTrip.SupplierSiteId == 0)
                    {
                        disposalTrip.SupplierSiteId = disposalSiteId.Value;
                        isDisposalSiteLocked = routeJob.IsDisposalSiteLockedDown ?? route.IsDisposalSiteLocked;
                    }

                    if (materialId != null)
                    {
                        // The lock flag is set whenever a fallback material exists, even when the
                        // trip keeps a material chosen earlier.
                        disposalTrip.MaterialId = disposalTrip.MaterialId == 0 ? materialId.Value : disposalTrip.MaterialId;
                        View.IsDisposalMaterialLocked = routeJob.IsDisposalMaterialLocked ?? route.IsDisposalMaterialLocked;
                    }

                    // A null setting on the route leaves the view's external reference state
                    // unchanged.
                    if (route.IsExternalReferenceNumberEnable != null)
                    {
                        View.IsExternalReferenceNoEnabled = (bool)route.IsExternalReferenceNumberEnable;
                    }
                }
                else
                {
                    // A missing work item is only logged; the form opens without container
                    // defaults.
                    Broadcast(new NotificationMessage(
                        $"Exception Container Work ID {LinkedItemId} not found in Route Job ID {routeJob.GetId()}", true));
                }
            }
        }

        /// <summary>
        /// Applies defaults for a route job, with job values taking priority over route values for
        /// site and material.
        /// </summary>
        private void SetRouteJobDefaults(CollectionRouteEntity route)
        {
            var job = GetRouteJobById(LinkedItemId.Value);
            if (job != null)
            {
                // Brokerage transfer jobs always lock the material, whatever the job flag says.
                View.IsDisposalMaterialChangeDisabled =
                    job.IsDisposalMaterialChangeDisabled || job.JobType == JobType.BrokerageTransfer;
                disposalTrip.AllowZeroWeightsOnMobile = job.AllowZeroWeightsOnMobile;
                disposalTrip.IsWeightTicketNumberMandatory = job.IsWeightTicketNumberMandatory;
                View.IsRouteJobEBAEnabled = job.IsWasteTransferEnabled;
                View.IsRouteJobDisposal = true;
                View.JobType = job.JobType;
                disposalTrip.WasteFlowNumber = job.WasteFlowNumber;

                // The job's default site beats the route's, and whichever is used supplies the
                // lock flag; an existing site id keeps everything unchanged.
                if (disposalTrip.SupplierSiteId == 0)
                {
                    if (job.DefaultDisposalSiteId != null)
                    {
                        disposalTrip.SupplierSiteId = job.DefaultDisposalSiteId.Value;
                        isDisposalSiteLocked = job.IsDisposalSiteLockedDown;
                    }
                    else if (route.DefaultDisposalSiteId != null)
                    {
                        disposalTrip.SupplierSiteId = route.DefaultDisposalSiteId.Value;
                        isDisposalSiteLocked = route.IsDisposalSiteLocked;
                    }
                }

                if (disposalTrip.Quantity == 0)
                {
                    disposalTrip.Quantity = job.ActualQuantity;
                }

                View.PricedMaterials = job.PricedMaterials;
                // As with the site, the source of the default material also supplies the lock
                // flag, even when an existing material is kept.
                if (job.DefaultTipMaterialId != null)
                {
                    disposalTrip.MaterialId = disposalTrip.MaterialId == 0
                        ? job.DefaultTipMaterialId.Value
                        : disposalTrip.MaterialId;
                    View.IsDisposalMaterialLocked = job.IsDisposalMaterialLocked;
                }
                else if (route.DefaultTipMaterialId != null)
                {
                    disposalTrip.MaterialId =
                        disposalTrip.MaterialId == 0 ? route.DefaultTipMaterialId.Value : disposalTrip.MaterialId;
                    View.IsDisposalMaterialLocked = route.IsDisposalMaterialLocked;
                }

                if (route.IsExternalReferenceNumberEnable != null)
                {
                    View.IsExternalReferenceNoEnabled = (bool)route.IsExternalReferenceNumberEnable;
                }

                // Last resort: the job's own material fills in only when neither default gave a
                // positive material.
                if (disposalTrip.MaterialId <= 0)
                {
                    if (job.MaterialId != null)
                    {
                        disposalTrip.MaterialId = job.MaterialId.Value;
                    }
                }
            }
        }

        /// <summary>
        /// Defaults for a route disposal with no linked item: the route's tip material and site, or
        /// else the first waste flow entry when the route uses waste transfer.
        /// </summary>
        private void SetRouteDefaults(CollectionRouteEntity route)
        {
            View.IsRouteDisposal = true;

            if (route.DefaultTipMaterialId != null)
            {
                disposalTrip.MaterialId = disposalTrip.MaterialId == 0 ? route.DefaultTipMaterialId.Value : disposalTrip.MaterialId;
                View.IsDisposalMaterialLocked = route.IsDisposalMaterialLocked;
            }

            if (route.DefaultDisposalSiteId != null)
            {
                disposalTrip.SupplierSiteId = disposalTrip.SupplierSiteId == 0 ? route.DefaultDisposalSiteId.Value : disposalTrip.SupplierSiteId;
                isDisposalSiteLocked = route.IsDisposalSiteLocked;
            }
            else if (route.IsWasteTransferEnabled)
            {
                if (route.RouteWasteFlowInformations?.Count > 0)
                {
                    // Only the first waste flow entry is used: its number, its site, and the first
                    // material of that site.
                    this.disposalTrip.WasteFlowNumber = route.RouteWasteFlowInformations.First()?.WasteFlowNumber;
                    this.disposalTrip.SupplierSiteId = disposalTrip.SupplierSiteId == 0 ? (route.RouteWasteFlowInformations.First()?.DisposalSupplierSite.SupplierSiteId).Value : disposalTrip.SupplierSiteId;
                    this.disposalTrip.MaterialId = disposalTrip.MaterialId == 0 ? (route.RouteWasteFlowInformations.First()?.DisposalSupplierSite.SiteMaterials.First()?.MaterialId).Value : disposalTrip.MaterialId;
                    this.View.IsDisposalMaterialLocked = route.IsDisposalMaterialLocked;
                    this.isDisposalSiteLocked = route.IsDisposalSiteLocked;
                }
            }
        }
        
        /// <summary>
        /// Records the chosen site, sets materials and the Complete button, then applies the
        /// signature and photo rules when weights can be entered on site.
        /// </summary>
        private void OnSiteSelected(DisposalSupplierSiteEntity site)
        {
            selectedSite = site;

            if (selectedSite != null)
            {
                // The site's own list object is used, so later changes to materialsAvailable also
                // change the site's materials.
                materialsAvailable = selectedSite.SiteMaterials;

                // Complete is disabled for a site linked to the user's outlets only under
                // PreventOverwriteOfWeight, for users who cannot enter weights on site; every
                // other case enables it.
                if (SystemConfiguration.PreventOverwriteOfWeight && loggedInUser != null && !CanEnterWeightsOnSite() &&
                    selectedSite.LinkedOutletIds != null)
                {
                    bool isOwnCompanyOutlet = selectedSite.LinkedOutletIds.Any(so => userOutlets.Contains(so));

                    if (isOwnCompanyOutlet)
                    {
                        View.DisableOrEnableComplete(false, true);
                    }
                    else
                    {
                        View.DisableOrEnableComplete(true, true);
                    }
                }
                else
                {
                    View.DisableOrEnableComplete(true, true);
                }
            }
            else
            {
                // Clearing the site loads the full material list for the view.
                DisplayAllMaterials();
            }

            // This runs only when a site is selected. The second
            // switch runs after the first, so its Complete state is the one that wins.
            if (CanEnterWeightsOnSite() && selectedSite != null)
            {
                // Sets the signature area and Complete state for each signature requirement;
                // Complete stays blocked while a mandatory photo is missing.
                switch (selectedSite.SiteSignatureRequirement)
                {
                    case RequirementLevelEnum.NotRequired:
                        View.ShowSignatureCapture(false);

                        if (!disposalTrip.IsPhotoCaptured &&
                            selectedSite.SitePhotoRequirement == RequirementLevelEnum.Mandatory)
                        {
                            View.DisableOrEnableComplete(false, false, false, true, selectedSite.SitePhotoRequirement == RequirementLevelEnum.Mandatory, false);
                        }
                        else
                        {
                            View.DisableOrEnableComplete(true, true, false, false, selectedSite.SitePhotoRequirement == RequirementLevelEnum.Mandatory, false);
                        }

                        break;
                    case RequirementLevelEnum.Mandatory:
                        if (disposalTrip.IsSignatureCaptured)
                        {
                            View.ShowSignatureCapture(false);

                            if (!disposalTrip.IsPhotoCaptured &&
                                selectedSite.SitePhotoRequirement == RequirementLevelEnum.Mandatory)
                            {
                                View.DisableOrEnableComplete(false, false, false, true, selectedSite.SitePhotoRequirement == RequirementLevelEnum.Mandatory, true);
                            }
                            else
                            {
                                View.DisableOrEnableComplete(true, true, false, false, true, true);
                            }
                        }
                        else
                        {
                            View.ShowSignatureCapture(true);

                            if (!disposalTrip.IsPhotoCaptured &&
                                selectedSite.SitePhotoRequirement == RequirementLevelEnum.Mandatory)
                            {
                                View.DisableOrEnableComplete(false, false, false, false, selectedSite.SitePhotoRequirement == RequirementLevelEnum.Mandatory, true);
                            }
                            else
                            {
                                View.DisableOrEnableComplete(false, false, true, false, selectedSite.SitePhotoRequirement == RequirementLevelEnum.Mandatory, true);
                            }
                        }

                        break;
                    default:
                        View.HideSignatureCapture();

                        if (!disposalTrip.IsPhotoCaptured &&
                            selectedSite.SitePhotoRequirement == RequirementLevelEnum.Mandatory)
                        {
                            View.DisableOrEnableComplete(false, false, false, true, true, true);
                        }
                        else
                        {
                            View.DisableOrEnableComplete(true, true, false, false, true, true);
                        }

                        break;
                }

                // Since this runs second, its Complete state replaces the one above. For example,
                // a mandatory signature not yet captured with no photo needed ends at (false,
                // false, true, false, false, true).
                switch (selectedSite.SitePhotoRequirement)
                {
                    case RequirementLevelEnum.NotRequired:
                        View.ShowPhotoCapture(false);

                        if (!disposalTrip.IsSignatureCaptured &&
                            selectedSite.SiteSignatureRequirement == RequirementLevelEnum.Mandatory)
                        {
                            View.DisableOrEnableComplete(false, false, true, false, false, selectedSite.SiteSignatureRequirement == RequirementLevelEnum.Mandatory);
                        }
                        else
                        {
                            View.DisableOrEnableComplete(true, true, false, false, true, true);
                        }

                        break;
                    case RequirementLevelEnum.Mandatory:
                        if (disposalTrip.IsPhotoCaptured)
                        {
                            View.ShowPhotoCapture(false);

                            if (!disposalTrip.IsSignatureCaptured &&
                                selectedSite.SiteSignatureRequirement == RequirementLevelEnum.Mandatory)
                            {
                                View.DisableOrEnableComplete(false, false, true, false, true, selectedSite.SiteSignatureRequirement == RequirementLevelEnum.Mandatory);
                            }
                            else
                            {
                                View.DisableOrEnableComplete(true, true, false, false, true, true);
                            }
                        }
                        else
                        {
                            View.ShowPhotoCapture(true);

                            if (!disposalTrip.IsSignatureCaptured &&
                                selectedSite.SiteSignatureRequirement == RequirementLevelEnum.Mandatory)
                            {
                                View.DisableOrEnableComplete(false, false, false, false, true, selectedSite.SiteSignatureRequirement == RequirementLevelEnum.Mandatory);
                            }
                            else
                            {
                                View.DisableOrEnableComplete(false, false, false, true, true, selectedSite.SiteSignatureRequirement == RequirementLevelEnum.Mandatory);
                            }
                        }

                        break;
                    default:
                        View.HidePhotoCapture();

                        if (!disposalTrip.IsSignatureCaptured &&
                            selectedSite.SiteSignatureRequirement == RequirementLevelEnum.Mandatory)
                        {
                            View.DisableOrEnableComplete(false, false, true, false, true, true);
                        }
                        else
                        {
                            View.DisableOrEnableComplete(true, true, false, false, true, true);
                        }

                        break;
                }
            }
            else
            {
                // Without on-site entry, neither signature nor photo capture is shown, whatever
                // the site requires.
                View.HideSignatureCapture();
                View.HidePhotoCapture();
            }

            OnFormUpdated();
        }

        private void OnMaterialSelected(MaterialEntity material)
        {
            selectedMaterial = material;
            // Clearing the material sets the id to zero, which the validator and the default logic
            // treat as no material.
            disposalTrip.MaterialId = selectedMaterial != null ? selectedMaterial.MaterialId : 0;
            OnFormUpdated();
        }

        /// <summary>
        /// Each unit fills only the field pair for its own category; a null unit or one of any
        /// other category is ignored.
        /// </summary>
        private void OnUnitOfMeasureSelected(UnitOfMeasurement uom)
        {
            if (uom != null && uom.Category == UnitOfMeasureCategory.Weight)
            {
                disposalTrip.WeightUnitOfMeasure = uom;
                disposalTrip.UnitOfMeasurementId = uom.UnitOfMeasurementId;
            }

            if (uom != null && uom.Category == UnitOfMeasureCategory.Volume)
            {
                disposalTrip.VolumeUnitOfMeasure = uom;
                disposalTrip.VolumeUnitOfMeasurementId = uom.UnitOfMeasurementId;
            }
        }

        private void OnDisposalTabSelected(DisposalTab tab)
        {
            selectedTab = tab;
        }

        private void OnNoSignatureReasonSelected(ReasonEntity reason)
        {
            // The placeholder reason has id -1, so choosing it clears the reason and shows
            // signature capture again.
            if (reason != null && reason.GetId() > 0)
            {
                disposalTrip.NoSignatureReasonId = reason.GetId();
                View.ShowSignatureCapture(false);
            }
            else
            {
                disposalTrip.NoSignatureReasonId = null;
                View.ShowSignatureCapture(true);
            }

            OnFormUpdated();
        }

        private void OnCaptureSignature()
        {
            // The capture screen receives a title and the lines built by GetSigningForDetails.
            var arguments = new Dictionary<string, object>()
            {
                { "Title", View.GetSigningForTitle() },
                { "SigningForDetails", GetSigningForDetails() }
            };

            asyncBroadcaster.BroadcastAndForget( new ShowControllerMessage<SignatureCaptureController>(
                this,
                arguments,
                onClosed: (s, e) => 
                {
                    // Only a byte array result is applied, so closing without signing leaves the
                    // trip unchanged.
                    if (e.ControllerResult is byte[] signature)
                    {
                        // A captured signature replaces any no-signature reason, because the trip
                        // carries only one of the two.
                        disposalTrip.NoSignatureReasonId = null;
                        disposalTrip.Signature = signature;

                        View.ShowSignatureCapture(false);
                        View.SetSignature(signature);
                        OnFormUpdated();

                        // The photo requirement is rechecked, so a missing mandatory photo still
                        // blocks Complete after signing.
                        if (!disposalTrip.IsPhotoCaptured && selectedSite.SitePhotoRequirement == RequirementLevelEnum.Mandatory)
                        {
                            View.DisableOrEnableComplete(false, false, false, true, true, selectedSite.SiteSignatureRequirement == RequirementLevelEnum.Mandatory);
                        }
                        else
                        {
                            View.DisableOrEnableComplete(true, false, false, false, true, true);
                        }
                    }
                }));
        }

        /// <summary>
        /// Builds the lines shown to the signer: site, material, ticket, then weight and volume
        /// blocks. Empty strings act as spacer lines between blocks.
        /// </summary>
        private List<string> GetSigningForDetails()
        {
            var details = new List<string>();

            if (selectedSite != null)
            {
                details.Add(selectedSite.SiteName);
            }

            if (selectedMaterial != null)
            {
                details.Add(selectedMaterial.Description);
            }

            if (disposalTrip != null)
            {
                if (!string.IsNullOrWhiteSpace(disposalTrip.TicketNumber))
                {
                    details.Add(string.Empty);
                    details.Add(strings.TicketNumber + disposalTrip.TicketNumber);
                }

                // The weight block appears only for a positive net weight, and the volume block
                // only for a positive volume.
                if (disposalTrip.NetWeight > 0)
                {
                    details.Add(string.Empty);
                    details.Add(strings.Weight);
                    details.Add("------------------------");
                    details.Add(strings.Units + " " + disposalTrip.WeightUnitOfMeasure.Description);
                    details.Add(strings.Gross + " " + disposalTrip.GrossWeight.ToString());
                    details.Add(strings.Tare + " " + disposalTrip.TareWeight.ToString());
                    details.Add(strings.Net + " " + disposalTrip.NetWeight.ToString());
                }

                if (disposalTrip.Volume > 0)
                {
                    details.Add(string.Empty);
                    details.Add(strings.Volume);
                    details.Add("------------------------");
                    details.Add(strings.Units + " " + disposalTrip.VolumeUnitOfMeasure.Description);
                    details.Add(strings.Total + " " + disposalTrip.Volume.ToString());
                }

                if (showQuantity)
                {
                    details.Add(strings.Quantity + " " + disposalTrip.Quantity.ToString());
                }
            }

            return details;
        }

        private void OnFormUpdated()
        {
        }

        private void RefreshNoSignatureReasons()
        {
            // Loads reasons for the NoSignature category and passes the list to the view even when
            // it is null or empty.
            ReasonHelper.GetReasons(this, ReasonCategoryEnum.NoSignature, 0, (noSignatureReasons) =>
            {
                if (noSignatureReasons != null && noSignatureReasons.Count > 0)
                {
                    // The placeholder's id of -1 is what OnNoSignatureReasonSelected treats as no
                    // reason; it is added only when real reasons exist.
                    ReasonEntity selectReason = new ReasonEntity()
                    {
                        ReasonId = -1,
                        Priority = -1,
                        Description = strings.SelectReason
                    };

                    noSignatureReasons.Insert(0, selectReason);
                }

                View.SetNoSignatureReasons(noSignatureReasons);
            });
        }

        /// <summary>
        /// Builds one site per supplier site id from the route's waste flow entries, each with its
        /// materials tagged by waste flow number.
        /// </summary>
        private void RefreshWasteFlowSites()
        {
            if (this.Route != null && this.Route.IsWasteTransferEnabled)
            {
                if (this.Route.RouteWasteFlowInformations?.Count > 0)
                {
                    var disposalSiteMaterials = new Dictionary<int, (DisposalSupplierSiteEntity, List<MaterialEntity>)>();

                    foreach (var routeWasteFlow in this.Route.RouteWasteFlowInformations)
                    {
                        if (!disposalSiteMaterials.ContainsKey(routeWasteFlow.DisposalSupplierSite.SupplierSiteId))
                        {
                            disposalSiteMaterials[routeWasteFlow.DisposalSupplierSite.SupplierSiteId] = (routeWasteFlow.DisposalSupplierSite, new List<MaterialEntity>());
                        }

                        // Materials are copied per waste flow entry, so a site can list one
                        // material more than once. For example, flows A and B at site 10, each
                        // with material 5, give site 10 the entries 5/A and 5/B.
                        var materials = routeWasteFlow.DisposalSupplierSite.SiteMaterials.Select(x => new MaterialEntity
                        {
                            Description = x.Description,
                            MaterialId = x.MaterialId,
                            WasteFlowNumber = routeWasteFlow.WasteFlowNumber
                        });

                        disposalSiteMaterials[routeWasteFlow.DisposalSupplierSite.SupplierSiteId].Item2.AddRange(materials);
                    }

                    // A missing waste flow number is filled from the first flow whose site matches
                    // the trip's site and which offers the trip's material; no match leaves it
                    // null.
                    if (string.IsNullOrWhiteSpace(this.disposalTrip.WasteFlowNumber) && this.disposalTrip.SupplierSiteId > 0 && this.disposalTrip.MaterialId > 0)
                    {
                        this.disposalTrip.WasteFlowNumber = this.Route.RouteWasteFlowInformations.FirstOrDefault(rw => rw.DisposalSupplierSite.SiteMaterials.Exists(sm => disposalTrip.MaterialId == sm.MaterialId) && rw.DisposalSupplierSite.SupplierSiteId == this.disposalTrip.SupplierSiteId)?.WasteFlowNumber;
                    }

                    this.wasteFlowSites = disposalSiteMaterials.Values.Select(dc =>
                    {
                        // Replaces the SiteMaterials of the route's own site objects with the
                        // tagged list.
                        dc.Item1.SiteMaterials = dc.Item2;
                        return dc.Item1;
                    }).ToList();
                }
            }
        }

        /// <summary>
        /// Prepares the loaded sites for a route job: priced-material filtering, all materials for
        /// sites without any, and booked materials for container-empty jobs.
        /// </summary>
        private void RefreshRouteJobDisposalSites(RouteJobEntity job)
        {
            List<MaterialEntity> materials = null;
            foreach (var site in sites)
            {
                if (site?.SiteMaterials?.Count > 0)
                {
                    // For priced jobs, the site's list is replaced by the priced entries that the
                    // site also offers, so the entries come from PricedMaterials.
                    if (View.IsPricedMaterial)
                    {
                        // Remove material if not found in priced materials
                        site.SiteMaterials = View.PricedMaterials.Where(x => site.SiteMaterials.Exists(y => y.MaterialId == x.MaterialId)).ToList();
                    }
                }
                else
                {
                    // The full list is fetched once and the same list object is given to every
                    // site that had no materials.
                    materials ??= DisplayAllMaterials();
                    site.SiteMaterials = materials;
                }

                // Container-empty jobs make sure every booked combination material is on each
                // site, adding any that are missing with their description and deleted flag.
                if (job.JobType == JobType.ContainerEmpty)
                {
                    if (job.ContainerTypeMaterialCombinations?.Count > 0)
                    {
                        foreach (var comb in job.ContainerTypeMaterialCombinations)
                        {
                            site.SiteMaterials ??= new List<MaterialEntity>();

                            if (!site.SiteMaterials.Exists(m => m.MaterialId == comb.MaterialId))
                            {
                                var material = new MaterialEntity
                                {
                                    MaterialId = comb.MaterialId,
                                    Description = comb.MaterialDescription,
                                    IsDeleted = comb.IsDeleted
                                };
                                site.SiteMaterials.Add(material);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gives every site with no materials, whether null or empty, the full material list,
        /// fetched once and shared between them.
        /// </summary>
        private void RefreshSiteMaterials(IList<DisposalSupplierSiteEntity> disposalSites)
        {
            var sitesWithNoMaterials = disposalSites.Where(s => s.SiteMaterials == null || !(s.SiteMaterials.Count > 0)).ToList();

            if (sitesWithNoMaterials.Count > 0)
            {
                var allMaterials = DisplayAllMaterials();

                foreach (var s in sitesWithNoMaterials)
                {
                    s.SiteMaterials = allMaterials;
                }
            }
        }

        /// <summary>
        /// Rebuilds waste flow sites, loads and filters the normal sites when needed, prepares
        /// their materials, and pushes both lists and the lock state to the view.
        /// </summary>
        private async Task RefreshSites()
        {
            RefreshWasteFlowSites();

            RouteJobEntity job = null;

            if (this.LinkedItemType == LinkedItemType.Route && LinkedItemId is > 0)
            {
                job = GetRouteJobById(LinkedItemId.Value);
            }

            // Transfer-group jobs are exempt from the outlet filter below, so any site can be
            // chosen for them.
            bool IsBrokerage = job != null && job.JobGroupType == JobGroupType.Transfer;

            // The full site load is skipped only when waste flow sites exist and neither a site
            // nor a material is chosen yet; in that case the previously held site list is pushed
            // unchanged.
            if (this.wasteFlowSites.Count <= 0 || this.disposalTrip.SupplierSiteId > 0 || this.disposalTrip.MaterialId > 0)
            {
                var disposalSites = await this.asyncBroadcaster.BroadcastAsync(new GetAllEntitiesMessage<DisposalSupplierSiteEntity>());

                if (disposalSites != null)
                {
                    if (!IsBrokerage && SystemConfiguration.FilterDisposalSitesByLinkedOutlets && disposalTrip.RouteCompanyOutletId > 0)
                    {
                        // Keeps sites linked to the route's outlet, plus the trip's current site
                        // so a restored choice stays in the list.
                        disposalSites = disposalSites
                            .Where(s => s.LinkedOutletIds.Any(so => so.Equals(disposalTrip.RouteCompanyOutletId)) || s.SupplierSiteId.Equals(disposalTrip.SupplierSiteId))
                            .ToList();
                    }

                    if (disposalSites.Count == 0)
                    {
                        // The warning fires after filtering, so it also covers the case where
                        // every site was filtered out.
                        Toaster.ShowToast(strings.DisposalSiteZero, IToastDuration.Long, IToastType.Warning);
                    }

                    sites = disposalSites.OrderBy(s => s.SiteName).ToList();
                }

                // Route-job preparation runs even when the loader returned null, working on the
                // sites list from the previous load.
                if (OwnerType == EntityOwnerType.Route && OwnerId > 0 && job != null)
                {
                    RefreshRouteJobDisposalSites(job);
                }
                else if (disposalSites != null)
                {
                    // This runs only when the loader returned sites.
                    RefreshSiteMaterials(disposalSites);
                }
            }

            this.View.SetDisposalSites(this.sites, this.wasteFlowSites, this.isDisposalSiteLocked);
        }

        /// <summary>
        /// Returns materialsAvailable right away; the callback clears and refills that same list
        /// when materials arrive, so callers holding it see the new content.
        /// </summary>
        private List<MaterialEntity> DisplayAllMaterials()
        {
            MaterialHelper.GetMaterials(this, false, false, material =>
            {
                // An empty or null result keeps the current materials and does not update the
                // view.
                if (material != null && material.Count > 0)
                {
                    materialsAvailable.Clear();
                    materialsAvailable.AddRange(material);

                    View.SetDisposalMaterials(materialsAvailable, View.IsDisposalMaterialLocked);
                }
            });

            return materialsAvailable;
        }

        private void OnTakePhoto()
        {
            // Lowest quality unless high-quality capture is configured.
            var captureQuality = TakePhotoRequest.CameraCaptureQuality.Lowest;

            if (this.mobileConfiguration.IsHighQualityImageCaptureEnabled)
            {
                captureQuality = TakePhotoRequest.CameraCaptureQuality.High;
            }

            // The photo is stored against the trip's type and id; the callback refreshes the
            // photos and recomputes the Complete state.
            Broadcast(new TakePhotoMessage(this, disposalTrip.GetType(), disposalTrip.GetId(), photo =>
            {
                RefreshPhotos();
                OnFormUpdated();

                // True when photos are not mandatory, or when the view already holds at least one
                // image.
                bool isPhotoRequired = selectedSite.SitePhotoRequirement == RequirementLevelEnum.Mandatory ? View.DisposalImages.Count > 0 : true;

                if (!disposalTrip.IsSignatureCaptured &&
                    selectedSite.SiteSignatureRequirement == RequirementLevelEnum.Mandatory)
                {
                    View.DisableOrEnableComplete(false, false, isPhotoRequired, false, selectedSite.SitePhotoRequirement == RequirementLevelEnum.Mandatory, true);
                }
                else
                {
                    View.DisableOrEnableComplete(isPhotoRequired, false, false, disposalTrip.IsSignatureCaptured, selectedSite.SitePhotoRequirement == RequirementLevelEnum.Mandatory, selectedSite.SiteSignatureRequirement == RequirementLevelEnum.Mandatory);
                }
            }, captureQuality));
        }

        /// <summary>
        /// Deletes each selected file, then recomputes the Complete state from the trip's photo and
        /// signature flags.
        /// </summary>
        private void OnDeletePhotos(IList<ImageFile> photos)
        {
            try
            {
                photos.ForEach(photo => Broadcast(new DeleteFileMessage(photo)));
                RefreshPhotos();

                // Despite the names, these are true when the requirement is met: either it is not
                // mandatory or the item was captured.
                bool isPhotoRequired = selectedSite.SitePhotoRequirement != RequirementLevelEnum.Mandatory || disposalTrip.IsPhotoCaptured;
                bool isSignatureRequired = selectedSite.SiteSignatureRequirement != RequirementLevelEnum.Mandatory || disposalTrip.IsSignatureCaptured;
                var areMandatoryFieldsComplete = isPhotoRequired && isSignatureRequired;

                View.DisableOrEnableComplete(areMandatoryFieldsComplete, false, false, disposalTrip.IsSignatureCaptured, selectedSite.SitePhotoRequirement == RequirementLevelEnum.Mandatory, selectedSite.SiteSignatureRequirement == RequirementLevelEnum.Mandatory);
            }
            catch (Exception ex)
            {
                Broadcast(new NotificationMessage(ex, nameof(this.OnDeletePhotos)));
            }
        }

        /// <summary>
        /// Loads the trip's images; the first image's content becomes the trip photo, and an empty
        /// byte array is used when there are none.
        /// </summary>
        private void RefreshPhotos()
        {
            try
            {
                var imageFile = new ImageFile(disposalTrip.GetType().Name, disposalTrip.DisposalTripId);

                Broadcast(new LoadFileMessage<ImageFile>(imageFile, images =>
                {
                    if (images != null && images.Count > 0)
                    {
                        var tripPhoto = images.FirstOrDefault().Content;

                        disposalTrip.PhotoBytes = tripPhoto;
                        View.SetPhoto(tripPhoto);
                        View.SetupImageViewer(images);

                        OnFormUpdated();
                    }
                    else
                    {
                        disposalTrip.PhotoBytes = Array.Empty<byte>();
                        View.SetupImageViewer(images);
                    }
                }, true));
            }
            catch (Exception ex)
            {
                // Ignore log exception if the folder does not exist
                if (!(ex is System.IO.DirectoryNotFoundException))
                {
                    this.asyncBroadcaster.BroadcastAndForget(new NotificationMessage(string.Format(strings.FailedToRefreshPhotosForItem, disposalTrip.DisposalTripId), ex));
                }
            }
        }

        /// <summary>
        /// Fills uoms from DisposalUOMs when they match known units; otherwise it loads stored
        /// units, filtered by pricing basis, with a fixed weight unit as the final fallback.
        /// </summary>
        private void PopulateUnitsOfMeasure()
        {
            var UOMs = UnitOfMeasureHelper.UOMs;
            uoms.Clear();

            if (DisposalUOMs?.Count > 0)
            {
                // Matching is by unit type against the shared UnitOfMeasureHelper list, and
                // IsDefault is written onto those shared items; Undefined types are skipped.
                foreach (var disposalUom in DisposalUOMs.Distinct())
                {
                    if (disposalUom.UnitOfMeasure != UnitOfMeasureType.Undefined)
                    {
                        var matchingUom = UOMs.FirstOrDefault(x => x.UnitOfMeasure == disposalUom.UnitOfMeasure);
                        if (matchingUom != null)
                        {
                            matchingUom.IsDefault = disposalUom.IsDefault;
                            uoms.Add(matchingUom);
                        }
                    }
                }
            }

            if (uoms.Count == 0)
            {
                Broadcast(new GetAllEntitiesMessage<UnitOfMeasurement>(unitOfMeasures =>
                {
                    // Volume units are considered only for a route marked as volume disposal, or
                    // for a trip linked to a positive item whose job is marked so.
                    if ((OwnerId > 0 && LinkedItemId > 0) || (this.Route != null && this.Route.IsVolumeDisposal))
                    {
                        bool isVolumeDisposal =
                            (this.Route != null && this.Route.IsVolumeDisposal) || OwnerType switch
                            {
                                EntityOwnerType.Route => GetRouteJobById(LinkedItemId!.Value).IsVolumeDisposal,
                                EntityOwnerType.Schedule => GetJobById(LinkedItemId.Value).IsVolumeDisposal,
                                _ => false
                            };

                        // Pricing basis 3 alone is kept for weight-only trips, and 3 or 7 for
                        // volume disposals; deleted units are always dropped.
                        unitOfMeasures = isVolumeDisposal ?
                            unitOfMeasures.Where(um => um.PricingBasisId is 3 or 7 && !um.IsDeleted).ToList() :
                            unitOfMeasures.Where(um => um.PricingBasisId is 3 && !um.IsDeleted).ToList();
                    }
                    else
                    {
                        unitOfMeasures = unitOfMeasures.Where(um => um.PricingBasisId is 3 && !um.IsDeleted).ToList();
                    }

                    if (unitOfMeasures != null && unitOfMeasures.Count > 0)
                    {
                        // Basis 3 maps to the Weight category and anything else to Volume. The
                        // unit type is found by a case-insensitive code match and is Undefined
                        // when nothing matches.
                        uoms.AddRange(unitOfMeasures.Select(x => new UnitOfMeasurement()
                        {
                            UnitOfMeasurementId = x.UnitOfMeasurementId,
                            PricingBasisId = x.PricingBasisId,
                            IsDeleted = x.IsDeleted,
                            Category = x.PricingBasisId.Value == 3
                                ? UnitOfMeasureCategory.Weight
                                : UnitOfMeasureCategory.Volume,
                            ConversionFactor = x.ConversionFactor,
                            UnitOfMeasure = UOMs.Exists(um => um.Code.ToLower() == x.Code.ToLower()) ? UOMs.First(um => um.Code.ToLower() == x.Code.ToLower()).UnitOfMeasure : UnitOfMeasureType.Undefined,
                            Description = x.Description,
                            IsDefault = x.IsDefault,
                            Code = x.Code,
                        }));
                    }
                    else
                    {
                        // With no stored units, a single default is used: Ton for imperial
                        // display, KILOGRAM otherwise.
                        if (mobileConfiguration.IsUnitsDisplayedAsImperial)
                        {
                            uoms.Add(UOMs.First(x => x.UnitOfMeasure == UnitOfMeasureType.Ton));
                        }
                        else
                        {
                            uoms.Add(UOMs.First(x => x.UnitOfMeasure == UnitOfMeasureType.KILOGRAM));
                        }
                    }

                    // Pushes the units again, since this callback can finish after OnActivated
                    // already sent the list.
                    View.SetDisposalUOMs(uoms);
                }));
            }
        }

        /// <summary>
        /// Chooses the tab from the default unit's category; without a default, Volume is used only
        /// when there are volume units and no weight units.
        /// </summary>
        private void SetDefaultTab()
        {
            var defaultUom = uoms.FirstOrDefault(x => x.IsDefault);

            if (defaultUom != null)
            {
                selectedTab = defaultUom.Category.Equals(UnitOfMeasureCategory.Weight) ? DisposalTab.Weight : DisposalTab.Volume;
            }
            else
            {
                var isWeight = uoms.Any(x => x.Category.Equals(UnitOfMeasureCategory.Weight));
                var isVolume = uoms.Any(x => x.Category.Equals(UnitOfMeasureCategory.Volume));

                // For example, only volume units gives Volume, while mixed units or an empty list
                // give Weight.
                if (!isWeight & isVolume)
                {
                    selectedTab = DisposalTab.Volume;
                }
                else
                {
                    selectedTab = DisposalTab.Weight;
                }
            }
        }

        /// <summary>
        /// Gathers the documents attached to the route's waste flow entries and opens the document
        /// viewer with those that have content.
        /// </summary>
        private void OnDocumentClicked()
        {
            Dictionary<string, object> arguments = new Dictionary<string, object>();

            var documents = new List<IDocumentProcessEntity>();

            documents.AddRange(this.View.Route.RouteWasteFlowInformations?.Select(rw => rw.Document));

            // Null documents and those with empty content are dropped before the viewer gets the
            // list.
            arguments.Add("Documents", documents.Where(d => d != null && d.Content?.Count() > 0).ToList());

            this.Broadcast(new ShowControllerMessage(this,
                typeof(DocumentViewController),
                arguments,
                false));
        }
    }
}
