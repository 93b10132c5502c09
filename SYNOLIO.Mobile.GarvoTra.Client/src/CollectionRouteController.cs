/*
 * Holds the state, injected services and constructor wiring of the controller behind the
 * collection route screen, which is spread over several partial class files. The constructor
 * stores the services, attaches handlers to three one-second timers and builds the screen's relay
 * commands. The queued-item timer posts queued items once their grace period has passed and then
 * refreshes the view. The manual-interaction timer keeps the manual interaction state current for
 * proximity-ordered routes. The photo timer acts when a capture has been pending for too long. The
 * SelectedWorkItem setter keeps one selection per tab, mirrors it into the map value and refreshes
 * the view, the map items and the group title.
 */
using System.Collections.Concurrent;
using Autofac;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Client.Controller;
using SYNOLIO.Mobile.GarvoTra.Client.Command;
using SYNOLIO.Mobile.GarvoTra.Client.Extensions;
using SYNOLIO.Mobile.GarvoTra.Client.Settings;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Mobile.Entity.Mapping;
using SYNOLIO.Mobile.Hardware;
using SYNOLIO.Mobile.Hardware.Services.Interface;
using SYNOLIO.Mobile.GarvoTra.Client.Services;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.GarvoTra.Entity.LocalPersistence;
using SYNOLIO.Security;
using Newtonsoft.Json;
using GalaSoft.MvvmLight.Messaging;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Client.Collection.Route;
using SYNOLIO.Mobile.GarvoTra.Client.Collection.Route.Items;
using SYNOLIO.Mobile.GarvoTra.Client.Collection.Route.Rejection;
using SYNOLIO.Mobile.GarvoTra.Client.Collection.Route.Statistics;
using SYNOLIO.Mobile.GarvoTra.Client.Collection.Route.Vehicle;
using SYNOLIO.Mobile.GarvoTra.Client.LocalPersistence;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.Security;
using GalaSoft.MvvmLight.Command;
using FluentValidation;
using SYNOLIO.Location;
using SYNOLIO.Mobile.Broadcast.Notification;
using NotificationMessage = SYNOLIO.Mobile.Broadcast.Notification.NotificationMessage;

namespace SYNOLIO.Mobile.GarvoTra.Client;

public partial class CollectionRouteController : GarvoTraBaseController<ICollectionRouteView>
{
    #region Constants

    private readonly IMobileConfiguration mobileConfiguration;
    private readonly IApplicationManager applicationManager;
    private readonly ICollectionRouteConfiguration collectionRouteConfiguration;
    private readonly IAsyncBroadcaster asyncBroadcaster;
    private readonly ICollectionRouteFilterService filterService;
    private readonly ISystemConfigurationProvider systemConfigurationProvider;
    private readonly IReasonsProvider reasonsProvider;
    private readonly IIncomingRouteItemsProcessor incomingItemsProcessor;
    private readonly IUIDispatcher uiDispatcher;
    private readonly IUserService _loginService;
    private readonly ISettingsService settingsService;
    private readonly IDialogService dialogService;
    private const int DISTANCE_TO_UPDATE_PATH = 10;
    private const int DISTANCE_TO_REFRESH_DISPOSAL_SITE_MARKERS_IN_KM = 2;
    private const string RouteItem = "RouteItem";
    private VehicleStatisticsHelper vehicleStatsHelper;
    private bool manualInteractionInProgress;

    #endregion

    #region Private Fields

    private ConfigurationRouteScreenSetting routeScreenConfiguration = new ConfigurationRouteScreenSetting();
    private GuidedNavigationLogin guidedNavigationLogin;
    private List<ActionEntity> Actions = [];
    private bool isTrackingEnabled = false;
    private bool isViewActive = false;
    private bool isFirstTimeLocationOn;
    private GPSCoordinate lastSavedCoordinate;
    private GPSCoordinate lastSavedCoordinateForDisposalSiteMarkers;
    /// <summary>
    /// Each tick compares the current UTC time against manualInteractionTime, so it only has an
    /// effect on routes with proximity-ordered visits.
    /// </summary>
    private readonly System.Timers.Timer manualInteractionTimer = new();
    /// <summary>
    /// This value is compared against DateTime.UtcNow, so any value stored here must be in UTC.
    /// While it is MinValue, the computed deadline falls in year 1, so the state stays off until an
    /// interaction time is recorded.
    /// </summary>
    private DateTime manualInteractionTime = DateTime.MinValue;
    /// <summary>
    /// The photo timer reads this flag. When auto capture on reject is configured and the flag is
    /// set, a capture timeout rejects the selected item and the flag is cleared.
    /// </summary>
    private bool isRejectWithDefaultReason = false;
    /// <summary>
    /// This is the action button waiting on a photo. On a capture timeout, and only if no default
    /// rejection is pending, the action runs for the selected item and the id is reset to null.
    /// </summary>
    private int? workItemActionButtonId = null;
    private bool isProxSortBusy = false;
    /// <summary>
    /// The initial and maximum count are both 1, so at most one caller can hold it at a time.
    /// </summary>
    private readonly SemaphoreSlim proximitySortSemaphore = new(1, 1);
    private UnitOfMeasurement defaultUOM = new UnitOfMeasurement();
    /// <summary>
    /// Null means no capture is pending. The photo timer acts only once more than 10 seconds have
    /// passed since this time.
    /// </summary>
    private DateTime? photoStartTime = null;
    private bool isFirstActivation = true;
    private readonly System.Timers.Timer photoTimer = new();
    private readonly System.Timers.Timer queuedItemTimer = new();
    private bool isClosing = false;
    private int locationUpdatedCount = 0;
    private Task completeQueuedItemsAndRouteTask;
    private IList<RouteMessageEntity> routeMessages;
    private IRouteActor routeActor;
    private ProximitySettings proximitySettings = new ProximitySettings();
    private int vehicleGPSUpdateFrequency;
    private bool isFirstProximityCalculationComplete = false;
    private bool isCompletingWorkItems = false;
    private Thread proximitySortThread;
    private CancellationTokenSource cancellationTokenSource;
    private LocationSettings locationSettings = new LocationSettings();
    private readonly List<RouteVisitEntity> visitsToAutoComplete = [];
    /// <summary>
    /// The initial and maximum count are both 1, so at most one caller at a time can hold it.
    /// </summary>
    private readonly SemaphoreSlim autoCompleteVisitsSemaphore = new(1, 1);
    private IRouteStatisticPersister routeStatsHelper;
    private bool isMapEnabled;
    private CollectionRouteEntity route;
    private RouteGroupEntity activeRouteGroup;
    private readonly List<EventEntityTypeEnum> activeJobStates = [
                EventEntityTypeEnum.JobAssigned,
                EventEntityTypeEnum.JobAccepted,
                EventEntityTypeEnum.JobEnrouteToDepot,
                EventEntityTypeEnum.JobEnrouteToPickupSite,
                EventEntityTypeEnum.JobEnrouteToDropoffSite,
                EventEntityTypeEnum.JobPickup,
                EventEntityTypeEnum.JobDropoff];
    private readonly List<WaitingTimeEntity> waitingTimes = [];
    private IWorkItemEntity selectedMapValue;
    /// <summary>
    /// Stores the selected item for each tab together with its index in PresentedWorkItems. The
    /// capacity of 3 only sizes the dictionary at the start, and further tabs can still be added.
    /// </summary>
    private readonly Dictionary<SelectedTab, (IWorkItemEntity WorkItem, int Position)> tabSelectedWorkItems = new(3);
    private readonly object reloadItemsLock = new object();

    /// <summary>
    /// This is the tab for which the last selection was stored. The SelectedWorkItem setter uses it
    /// so that assigning the same item again after a tab change still goes ahead.
    /// </summary>
    private SelectedTab _currentSelectedTab = SelectedTab.Pending;

    private SelectedTab selectedTab = SelectedTab.Pending;
    private SelectedSubTab selectedSubTab = SelectedSubTab.None;
    private CollectionMode collectionMode;
    private int queuedItemsCount;
    private int calloutItemsCount;
    private int exclusionsCount;
    private bool isDownloadLayoutVisible;
    private bool isNotesViewVisible;

    private HardwareLiftEventStatisticSummary lastLiftEventStatistics;
    private VehicleStatistics lastShownVehicleStats;
    #endregion

    #region Properties

    /// <summary>
    /// This is null while no route group is active.
    /// </summary>
    private int? ActiveRouteGroupId => ActiveRouteGroup?.RouteGroupId;

    public CollectionRouteEntity Route
    {
        get { return route; }
        set
        {
            Set(ref route, value);
        }
    }

    public bool IsSmartTrackingEnabled { get; set; } = true;

    public GPSCoordinate CurrentPosition
    {
        get => locationSettings.CurrentPosition;
        set => locationSettings.CurrentPosition = value;
    }

    public IWorkItemEntity SelectedRouteItemMarker { get; set; } = null;

    public IWorkItemEntity SelectedJobSearchItem { get; set; } = null;

    public string SavedSearchText { get; set; } = null;

    public DisposalSupplierSiteEntity SelectedDisposalSite { get; set; } = null;

    public PointOfInterestEntity SelectedPointOfInterest { get; set; } = null;

    public SmartCollection<IWorkItemEntity> PresentedWorkItems { get; } = [];

    public WorkItemsCollection WorkItems { get; set; } = new WorkItemsCollection(null);

    public List<IWorkItemEntity> DisplayWorkItems { get; set; }

    public List<IRouteItemEntity> MapWorkItems { get; set; } = [];

    public List<RouteExclusionEntity> Exclusions { get; } = [];

    public CollectionStatisticsViewModel CollectionStats { get; private set; }

    public RejectionsViewModel RouteItemRejections { get; private set; }

    public RejectionsViewModel CalloutRejections { get; private set; }

    public RejectionsViewModel RouteGroupRejections { get; private set; }

    public RejectionsViewModel ScheduleGroupRejections { get; private set; }

    public bool IsTripInProgress { get; set; }

    public RelayCommand ShowNotesCommand { get; }
    public RelayCommand ShowSerialNumberCommand { get; }
    public RelayCommand FindOnMapCommand { get; }
    public RelayCommand AcceptCalloutCommand { get; }
    public RelayCommand OpenRouteGroupCommand { get; }
    public RelayCommand RejectGroupItemsCommand { get; }
    public RelayCommand StartTripCommand { get; }
    public RelayCommand CompleteRouteGroupCommand { get; }
    public RelayCommand UnqueueRouteItemCommand { get; }
    public RelayCommand ShowWorkItemInfoCommand { get; }
    public RelayCommand RejectDefaultCalloutCommand { get; }
    public RelayCommand OpenSafetySurveyCommand { get; set; }


    public bool ArePointsOfInterestVisible
    {
        // The value is read from the static ApplicationManager instance, not the injected
        // applicationManager. Writes go through SaveShowPointsOfInterest.
        get => SYNOLIO.Mobile.Client.ApplicationManager.Instance.GetConfiguration().ShowPointsOfInterestOnMap;
        set => SaveShowPointsOfInterest(value);
    }

    private bool isVehicleChecksOpen { get; set; } = false;

    private bool isGroupOpenedByManualMatching { get; set; } = false;

    protected List<WorkItemActionBarButtonEntity> WorkItemActionBarButtons { get; set; }

    public InventoryValidationListHelper InventoryValidationListHelper { get; set; }

    public int CalloutItemsCount
    {
        get
        {
            return calloutItemsCount;
        }
        set
        {
            Set(ref calloutItemsCount, value);
        }
    }

    public int QueuedItemsCount
    {
        get
        {
            return queuedItemsCount;
        }
        set
        {
            Set(ref queuedItemsCount, value);
        }
    }

    public int ExclusionsCount
    {
        get
        {
            return exclusionsCount;
        }
        set
        {
            Set(ref exclusionsCount, value);
        }
    }

    public bool IsDownloadLayoutVisible
    {
        get
        {
            return isDownloadLayoutVisible;
        }
        set
        {
            Set(ref isDownloadLayoutVisible, value);
        }
    }

    public bool IsNotesViewVisible
    {
        get
        {
            return isNotesViewVisible;
        }
        set
        {
            // The field is assigned and the change is raised on the UI thread on every set,
            // without comparing against the old value.
            isNotesViewVisible = value;
            RaisePropertyChangedUiThread("IsNotesViewVisible");
        }
    }

    public List<MaterialEntity> Materials { get; set; }

    /// <summary>
    /// The title uses the selected item if it is a route group, otherwise the active group. With
    /// neither, the result is an empty string.
    /// </summary>
    public string RouteGroupTitle => (SelectedWorkItem as RouteGroupEntity ?? ActiveRouteGroup)?.ConvertToGroupName(true) ?? string.Empty;



    public SystemConfiguration SystemConfiguration { get; private set; }


    private bool IsHelperMode => SYNOLIO.Mobile.Client.ApplicationManager.Instance.GetConfiguration().IsHelperLoginMode;

    /// <summary>
    /// The result is -1 when no selection has been stored for the current tab.
    /// </summary>
    public int SelectedWorkItemPosition => tabSelectedWorkItems.TryGetValue(SelectedTab, out var item) ? item.Position : -1;

    /// <summary>
    /// The result is null when no settings service was injected.
    /// </summary>
    public TurnByTurnMapProvider? MapProvider => settingsService?.MobileSettings.TurnByTurnMapProvider;

    public IWorkItemEntity SelectedWorkItem
    {
        get
        {
            // Because && binds tighter than ||, the Map tab always uses selectedMapValue. The
            // Camera tab uses it only when the view is not in landscape mode. All other tabs read
            // their stored per-tab entry.
            if (selectedTab == SelectedTab.Map || selectedTab == SelectedTab.Camera && !View.IsLandscapeMode) return selectedMapValue;
            return tabSelectedWorkItems.TryGetValue(SelectedTab, out var item) ? item.WorkItem : null;
        }

        set
        {
            // The setter returns early only for the same non-null item on the same tab as the last
            // store. Assigning null always goes through.
            if (value == SelectedWorkItem && value != null && _currentSelectedTab == SelectedTab)
                return;

            var valueToSet = value;
            // A trip group is never kept as the selection; it is stored as null.
            if (valueToSet is RouteGroupEntity group && group.IsTrip())
                valueToSet = null;

            var oldValue = SelectedWorkItem;
            // The position is the item's index in PresentedWorkItems, or -1 when it is not in that
            // list.
            tabSelectedWorkItems[SelectedTab] = (valueToSet, PresentedWorkItems.IndexOf(valueToSet));
            _currentSelectedTab = SelectedTab;

            // The view refresh is sent to the UI thread.
            uiDispatcher.CheckBeginInvokeOnUI(() => View.UpdateViewData());

            // The map value follows the newly stored selection, which is null when a trip group was
            // assigned.
            selectedMapValue = valueToSet;

            // Map items are rebuilt only while no group is active and when either the old or the
            // new selection is a group. When the new value is not a group, null is passed.
            if (ActiveRouteGroup == null &&
                (oldValue is RouteGroupEntity || valueToSet is RouteGroupEntity))
            {
                RefreshMapWorkItems(valueToSet as RouteGroupEntity);
            }

            // The getter is used here, so on the Map tab, or the Camera tab in portrait, the event
            // carries selectedMapValue, which was just set to the stored value.
            TriggerItemChangeEvent(SelectedWorkItem);
            RaisePropertyChangedUiThread(nameof(RouteGroupTitle));
        }
    }

    public RouteGroupEntity ActiveRouteGroup
    {
        get
        {
            return activeRouteGroup;
        }
        set
        {
            // After storing the value, the map work items and the title are refreshed on every
            // set, whether or not the group changed.
            Set(ref activeRouteGroup, value);
            RefreshMapWorkItems(value);
            RaisePropertyChangedUiThread(nameof(RouteGroupTitle));
        }
    }

    public bool IsMapEnabled
    {
        get
        {
            return isMapEnabled;
        }
        set
        {
            Set(ref isMapEnabled, value);
        }
    }

    public SelectedTab SelectedTab
    {
        get
        {
            return selectedTab;
        }
    }

    /// <summary>
    /// The Pending, Queued and Callouts tabs count as work item tabs. Map, Camera and any other tab
    /// do not.
    /// </summary>
    public bool IsWorkItemTabSelected => SelectedTab is SelectedTab.Pending or SelectedTab.Queued or SelectedTab.Callouts;

    public SelectedSubTab SelectedSubTab
    {
        get
        {
            return selectedSubTab;
        }
        set
        {
            Set(ref selectedSubTab, value);
        }
    }

    public CollectionMode CollectionMode
    {
        get
        {
            return collectionMode;
        }

        set
        {
            Set(ref collectionMode, value);
        }
    }

    /// <summary>
    /// WorkItems is scanned on every read.
    /// </summary>
    public bool IsTripFlow => WorkItems.Any(x => x is RouteGroupEntity groupItem && groupItem.IsTrip());
    #endregion

    /// <summary>
    /// Constructor
    /// </summary>
    public CollectionRouteController(IBroadcastController broadcastController,
                                    IMobileConfiguration mobileConfiguration,
                                    IApplicationManager applicationManager,
                                    ICollectionRouteConfiguration collectionRouteConfiguration,
                                    IAsyncBroadcaster asyncBroadcaster,
                                    ICollectionRouteFilterService filterService,
                                    ISystemConfigurationProvider systemConfigurationProvider,
                                    IReasonsProvider reasonsProvider,
                                    IIncomingRouteItemsProcessor incomingItemsProcessor,
                                    IMessenger messenger,
                                    IUIDispatcher uiDispatcher,
                                    IToaster toaster,
                                    IUserService loginService,
                                    ISettingsService settingsService,
                                    IDialogService dialogService)
    : base(broadcastController, toaster)
    {
        this.mobileConfiguration = mobileConfiguration;
        this.applicationManager = applicationManager;
        this.collectionRouteConfiguration = collectionRouteConfiguration;
        this.asyncBroadcaster = asyncBroadcaster;
        this.filterService = filterService;
        this.systemConfigurationProvider = systemConfigurationProvider;
        this.reasonsProvider = reasonsProvider;
        this.incomingItemsProcessor = incomingItemsProcessor;
        MessengerInstance = messenger;
        this.uiDispatcher = uiDispatcher;
        _loginService = loginService;
        this.settingsService = settingsService;
        this.dialogService = dialogService;

        queuedItemTimer.Interval = 1000;
        queuedItemTimer.Elapsed += (s, e) =>
        {
            // The timer is stopped while the handler runs and restarted in the finally block, so
            // ticks never overlap and an exception does not end the polling.
            queuedItemTimer.Stop();
            try
            {
                var currentTime = DateTime.Now;
                var queuedItems = GetQueuedItems();
                var queuedItemGracePeriod = this.SystemConfiguration.QueuedItemGracePeriod;
                // Elapsed seconds are cut down to whole numbers before the comparison. For
                // example, with a grace period of 30, an item queued 30.7 s ago gives 30 >= 30,
                // which is true. An item with no timestamp throws InvalidOperationException, and
                // the catch broadcasts it.
                var passedGracePeriod = queuedItems.Any(x => (int)currentTime.Subtract(x.QueuedByDriverTimestamp.Value).TotalSeconds >= queuedItemGracePeriod);

                if (passedGracePeriod)
                {
                    SaveAndPostCompletedAndRejectedItems(async () =>
                    {
                        // queuedItems holds the list read before saving. With exactly one queued
                        // item on the Queued tab, the screen moves to Pending; otherwise the work
                        // items are sent to the view again.
                        if (SelectedTab == SelectedTab.Queued && queuedItems.Count == 1)
                        {
                            await SetSelectedTab(SelectedTab.Pending);
                        }
                        else
                        {
                            await SendWorkItemsToViewAsync();
                        }
                    });
                }
                else if (queuedItems.Any(x => (int)currentTime.Subtract(x.QueuedByDriverTimestamp.Value).TotalSeconds < queuedItemGracePeriod))
                {
                    UpdateQueuedItems();
                }
            }
            catch (Exception ex)
            {
                Broadcast(new NotificationMessage(ex));
            }
            finally
            {
                queuedItemTimer.Start();
            }
        };

        // We use a timer to track the last maunual interation for proximity sorting
        manualInteractionTimer.Interval = 1000; // Check every second
        manualInteractionTimer.Elapsed += (s, e) =>
        {
            // only run if the route is enabled for prox sorting
            if (Route != null && Route.IsProximityOrderedVisits)
            {
                DateTime currentTime = DateTime.UtcNow;
                // The window length is the frequency multiplied by the number of intervals, in
                // seconds. For example, 5 × 3 keeps the state on until 15 s after
                // manualInteractionTime and turns it off after that.
                SetManualInteractionState(currentTime.Ticks < manualInteractionTime.AddSeconds(GarvoTraConfigurationCollection.Instance.CollectionRouteProximityFrequency * GarvoTraConfigurationCollection.Instance.CollectionRouteProximityFullSortIntervals).Ticks);
            }
        };

        photoTimer.Interval = 1000;
        photoTimer.Elapsed += async (s, e) =>
        {
            // The timer is stopped here and restarted at the end, so a slow action does not
            // overlap the next tick.
            photoTimer.Stop();

            var currentTime = DateTime.Now;

            // The strict > means a capture started 10.5 s ago triggers the timeout, while one
            // started exactly 10 s ago waits for the next tick.
            if (photoStartTime.HasValue && currentTime.Subtract(photoStartTime.Value).TotalSeconds > 10)
            {
                try
                {
                    // A pending default rejection takes precedence over a pending action button,
                    // so at most one of them runs per timeout.
                    if (GarvoTraConfigurationCollection.Instance.CollectionRouteVisitAutoCaptureOnReject && isRejectWithDefaultReason)
                    {
                        RejectRouteItem(SelectedWorkItem);
                        isRejectWithDefaultReason = false;
                    }
                    else if (workItemActionButtonId.HasValue)
                    {
                        await SelectWorkItemActionButton(SelectedWorkItem.WorkItemId, SelectedWorkItem.WorkItemType, workItemActionButtonId.Value);
                        workItemActionButtonId = null;
                    }
                }
                catch (Exception ex)
                {
                    Broadcast(new NotificationMessage(ex));
                }
                finally
                {
                    // Whether the action succeeded or failed, the preview restarts, a timeout
                    // toast is shown and photoStartTime is cleared, so each capture times out only
                    // once.
                    View.RestartCameraPreview();

                    Toaster.ShowToast(Resources.strings.ImageCaptureTimeout, IToastDuration.Short, IToastType.Information);
                    photoStartTime = null;
                }
            }

            photoTimer.Start();
        };

        // Commands
        ShowNotesCommand = new ErrorCommand(OnShowNotes);
        ShowSerialNumberCommand = new ErrorCommand(OnShowSerialNumbers);

        FindOnMapCommand = new ErrorCommand(() =>
        {
            View?.DetermineNavigateOptions(SelectedWorkItem);
        });

        AcceptCalloutCommand = new ErrorCommand(OnAcceptCallout);

        RejectGroupItemsCommand = new ErrorCommand(OnRejectGroupItems);

        // The selected work item is read when the command runs, not when the command is built.
        OpenRouteGroupCommand = new ErrorCommand(() => OnOpenRouteGroup(SelectedWorkItem.WorkItemId));

        CompleteRouteGroupCommand = new ErrorCommand(OnAskToCompleteRouteGroup);

        UnqueueRouteItemCommand = new ErrorCommand(OnUnQueueRouteItem);
        ShowWorkItemInfoCommand = new ErrorCommand(OnShowRouteItemInformation);

        RejectDefaultCalloutCommand = new ErrorCommand(OnRejectDefaultCallout);

        OpenSafetySurveyCommand = new ErrorCommand(OnShowSafetySurvey);

        // The command is always enabled; the false argument is keepTargetAlive, and the start
        // trip buttons are shown only when a trip can be started.
        StartTripCommand = new(() => OnStartTrip(SelectedWorkItem, true), false);
        
    }
}
