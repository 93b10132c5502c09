/*
 * Android activity for the collection route screen, built on MvvmActionBarActivity with
 * CollectionRouteController as its view-model type, and implementing listener and dialog-context
 * interfaces so map, click, spinner and dialog callbacks all arrive at this one class. Its many
 * public Action and Func properties are settable delegates the view can invoke to hand user
 * requests outward. Much of its screen state lives in one Android Bundle, stateBundle, reached
 * through properties that use their own name as the key, so any unset key reads as the Bundle
 * default (false, 0 or 0.0). The part shown builds the action bar menu: OnCreateOptionsMenu
 * inflates it, sets visibility from configuration and flags, and ConfigureCustomMenuItem swaps
 * chosen items to a custom action view whose click is routed back to this activity.
 */
using Android.OS;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Views;
using Android.Widget;
using Android.Gms.Maps;
using SYNOLIO.Mobile.Entity.Mapping;
using SYNOLIO.Mobile.Mapping.Android;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Adapter;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Adapter.WorkItems;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Fragments.Hardware;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Widgets;
using AndroidX.RecyclerView.Widget;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Widgets.RecyclerView;
using Android.Graphics.Drawables;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Collection.Fragments;
using System.Text.RegularExpressions;
using SYNOLIO.Mobile.GarvoTra.Entity.LocalPersistence;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.Client.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Client.HardwareIntegration;
using SYNOLIO.Mobile.GarvoTra.Client.HardwareIntegration.Controllers;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.GarvoTra.Client.Settings;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Android.Mvvm;
using SYNOLIO.Mobile.Client.Android.Util;
using SYNOLIO.Mobile.Client.Android.Widgets;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android
{
    [Activity(Exported = true)]
    public partial class CollectionRouteView : MvvmActionBarActivity<CollectionRouteController>
        , ICollectionRouteView, global::Android.Widget.AdapterView.IOnItemSelectedListener,
        global::Android.Views.View.IOnClickListener,
        IOnMapReadyCallback,
        MessageTickerFragment.IMessageTickerFragmentContext,
        NavigationJumpListDialog.INavigationJumpListDialogContext,
        IHardwareSummaryFragmentContext,
        ManualLiftDialog.IManualLiftDialogContext,
        Dialog.ConfigureRouteScreenDialog.IConfigureRouteScreen,
        SYNOLIO.Mobile.GarvoTra.Client.Android.Dialog.RejectRouteDialog.IRejectRouteDialogContext,
        Dialog.StartWarningDialog.IAgreeWarningMessageContext,
        Dialog.UnacceptedGroupCalloutsDialog.IUnacceptedGroupCalloutsDialogContext,
        Dialog.StartRouteDialog.IConfirmStartRouteContext,
        Dialog.AgreeDialog.IAgreeContext,
        POINavigationJumpListDialog.IPOINavigationJumpListDialogContext,
        Dialog.SelectableListDialog.ISelectableListDialogContext,
        Dialog.SerialNumberDialog.ISerialNumberDialogContext
    {

        private const string StateKey = "CollectionRouteView_State";
        private const int RecyclerViewCacheSize = 30;
        /// <summary>
        /// Group 1 captures everything between an opening head tag (with any attributes, matched
        /// lazily up to its first '&gt;') and the closing head tag. [\s\S]+ crosses line breaks on
        /// its own, so Multiline, which only changes ^ and $, has no effect on this pattern. The +
        /// is greedy, so the capture runs to the last closing head tag. Example: for "&lt;head
        /// id='a'&gt;&lt;style&gt;x&lt;/style&gt;&lt;/head&gt;" group 1 is
        /// "&lt;style&gt;x&lt;/style&gt;".
        /// </summary>
        private readonly Regex htmlHeadRegex = new Regex(htmlHeadRegexSrc, RegexOptions.Multiline);
        /// <summary>
        /// A const may be declared after the field initializer that uses it, because its value is
        /// fixed at compile time rather than assigned in declaration order.
        /// </summary>
        private const string htmlHeadRegexSrc = "<head.*?>([\\s\\S]+)</head>";
        private const int MinClickInterval = 800;

        /// <summary>
        /// Reads through ViewModel on every access with no null check, so it is only usable once
        /// ViewModel is set; ActiveRouteGroup below uses ?. instead and returns null in that case.
        /// </summary>
        private CollectionRouteEntity Route => ViewModel.Route;

        List<JobPriceEntity> TemporaryJobPrices { get; set; }

        /// <summary>
        /// True only when both conditions hold: the configured printer device type equals
        /// BluetoothPrinter and a non-empty device address is stored. Evaluated on each read, so
        /// the test printer menu item reflects the configuration as it stands when the menu is
        /// built.
        /// </summary>
        public bool AllowTestPrinter => GarvoTraConfigurationCollection.Instance.BluetoothPrinterDeviceType.Equals(GarvoTraConfigurationCollection.BluetoothPrinterDeviceTypes.BluetoothPrinter) && !string.IsNullOrEmpty(GarvoTraConfigurationCollection.Instance.BluetoothPrinterDeviceAddress);

        #region Lists
        /// <summary>
        /// Readonly so that any lock taken on it always uses the same instance for the life of the
        /// activity.
        /// </summary>
        private readonly object refreshMapMarkersLock = new object();
        
        bool killMapping;
        private SupportMapFragment mapFrag;
        private MapHelper mapHelper;
        private ImageView sortIconImageView;
        private GoogleMap googleMap;
        /// <summary>
        /// Backing store for every stateBundle-keyed property below. It is created with the field
        /// so those accessors never meet a null Bundle; a key never written returns false, 0 or
        /// 0.0.
        /// </summary>
        private Bundle stateBundle = new Bundle();
        private bool isFirstActivation;
        #endregion

        #region VariableDecleration
        private IWorkItemEntity selectedRouteItem;
        private readonly MessageSettings messageSettings = new MessageSettings();
        private readonly IList<IMarker> routeItemMarkers = new List<IMarker>();
        private readonly IList<SYNOLIO.Mobile.GarvoTra.Client.Android.MapEntity.GpsMatchingRange> routeItemCircles =
            new List<SYNOLIO.Mobile.GarvoTra.Client.Android.MapEntity.GpsMatchingRange>();
        private readonly List<IMarker> disposalSiteMarkers = new List<IMarker>();
        private readonly IList<IMarker> pointOfInterestMarkers = new List<IMarker>();
        private readonly IList<IMarker> liftEventMarkers = new List<IMarker>();
        /// <summary>
        /// Created once with no info window contents and, being readonly, stays the same marker
        /// object for the life of the activity.
        /// </summary>
        private readonly IMarker vehicleMarker = new Marker(InfoWindowContentsType.None);
        private ConfigurationRouteScreenSetting routeScreenConfiguration = new ConfigurationRouteScreenSetting();
        /// <summary>
        /// Lookup from each of the three TrackingMode values to a fixed integer. The indexer throws
        /// KeyNotFoundException for any mode not listed here, so a new TrackingMode value needs an
        /// entry.
        /// </summary>
        private Dictionary<TrackingMode, int> trackingMarkers = new Dictionary<TrackingMode, int>
        {
            { TrackingMode.None, 2131231896 },
            { TrackingMode.Follow, 2131230944 },
            { TrackingMode.FollowWithHeading, 2131231895 }
        };
        private Route navigateRoute;
        private Route siteAreaRoute;
        private Route mapRoute;
        /// <summary>
        /// Not cached: each read goes to ViewModel.SystemConfiguration, so it reflects the current
        /// configuration and needs ViewModel set.
        /// </summary>
        private int QueuedRouteItemGracePeriod => ViewModel.SystemConfiguration.QueuedItemGracePeriod;
        private LinearLayout download;
        private TextView toggleClosestVisitsView;
        private ImageView turnByTurnImage;
        private ImageView fixedGpsImage;
        private bool enableNavigation;
        private int toggleCount;
        private bool isDigitalContainerPickListEnabled;
        private bool hasContainersToLoad;
        private IList<RouteMessageEntity> messages;
        private MessageTickerFragment messageTicker;
        private HardwareSummaryFragment hardwareSummaryFragment;
        private HardwareLiftEventStatisticSummary liftEventStatisticSummary;
        private VehicleStatistics vehicleStats;
        private string defaultUOM;
        private FrameLayout cameraContainer;
        private LinearLayout reconnectContainer;
        private TextView reconnectMessage;
        private ImageView cameraCaptureButton;
        private ImageView cameraSwitchButton;
        private bool actionBarNeedsCamera;
        private bool isTurnByTurnNavigation;
        private LinearLayout actionLayout;
        private LinearLayout mapCameraContainerLayout;
        private LinearLayout routeLoadedLayout;
        private LinearLayout portraitListLayout, portraitCameraLayout, cameraLayout;
        private IList<DisposalSupplierSiteEntity> disposalSites;
        private IList<PointOfInterestEntity> pointsOfInterest;
        private IList<WorkItemActionBarButtonEntity> WorkItemActionBarButtons;
        private IMenu menu;
        private bool trackingEnabled;
        private bool isMarkerTapSelection;
        private bool suppressMapZoom;
        private ProximitySettings proximitySettings;

        private const string TOWER_IDENTIFIER = "TOWER";
        private LocationSettings locationSettings;

        private GuidedNavigationHelper guidedNavigationHelper;
        private List<MappedLift> liftEvents;

        /// <summary>
        /// These three readonly members are assigned in the constructor, so they exist before any
        /// lifecycle callback runs.
        /// </summary>
        private readonly WorkItemListAdapter workItemListAdapter;
        private readonly RouteExclusionListAdapter exclusionListAdapter;
        private LinearLayout subLayout;
        private global::Android.Views.View guidedNavigationContainer;
        private global::Android.Views.View mapsFragmentContainer;
        private global::Android.Views.View zoomButtonsLayout;
        private PopupWindow zoomButtonsPopupWindow;
        private readonly LinearLayoutManager _linearLayoutManager;
        private GoogleGeofenceEventTracker geofenceEventTracker;
        private VideoFeedView _feedPreviewView;
        private bool isRefreshingMarkers;

        private List<GeofenceEventMetadata> geofenceEventMetadata;

        #endregion
        #region properties

        public Action Close { get; set; }
        public Action Logout { get; set; }
        public Action ShowTruckMovingDialog { get; set; }
        public Action StartRoute { get; set; }
        public Action RejectRoute { get; set; }
        public Action<bool> CompleteRoute { get; set; }
        public Action ForceSync { get; set; }
        public Action ViewMessages { get; set; }
        public Action RefreshMessages { get; set; }
        public Action MessageTickerClick { get; set; }
        public Action StartBreak { get; set; }
        public Action<bool> CheckForPhotoCountAction { get; set; }
        public Action RequestPOINavigationJumpListUI { get; set; }
        public Action RequestNavigationJumpListUI { get; set; }
        public Action EndNavigationJumpListUI { get; set; }
        public Action StartModalDialog { get; set; }
        public Action EndModalDialog { get; set; }
        public Action ShowStartRouteDialog { get; set; }
        public Action AgreeWarning { get; set; }
        public Action<int, WorkItemType> CompleteRouteItem { get; set; }
        public Action<int> ShowRejectRouteGroupReasonSelector { get; set; }
        public Action ShowRejectCalloutReasonSelector { get; set; }
        public Action<bool> StartPhotoCapture { get; set; }
        public Action<DisposalSupplierSiteEntity> SelectedDisposalSiteChanged { get; set; }
        public Action<PointOfInterestEntity> SelectedPointOfInterestChanged { get; set; }
        public Action<IRouteItemEntity> SaveRouteNotes { get; set; }
        public Action<int> ShowRouteJobDisposal { get; set; }
        public Action StartTurnByTurnNavigation { get; set; }
        public Action StartSiteAreaTurnByTurnNavigation { get; set; }
        public Action StartPOITurnByTurnNavigation { get; set; }
        public Action<DisposalSupplierSiteEntity> RequestNavigationToDisposalSite { get; set; }
        public Action<PointOfInterestEntity> RequestNavigationToPointOfInterest { get; set; }
        public Action<int, WorkItemType> RequestAdditionalExtraUI { get; set; }
        public Action<IWorkItemEntity, bool> StartTripAction { get; set; }
        public Action EndAdditionalExtraUI { get; set; }
        public Action<ConfigurationRouteScreenSetting, bool> UpdateAndSaveUserScreenConfiguration { get; set; }
        public Action ShowRouteScreenConfiguration { get; set; }
        public Action<LiftEventViewerControllerRequest> RequestLiftEventViewerController { get; set; }
        public Action ShowUnMatchedLiftEvents { get; set; }
        public Action<int> CreateManualLiftEvent { get; set; }
        public Func<int, Task> CompleteRouteGroup { get; set; }
        public Action<RouteGroupEntity> AskToCompleteRouteGroup { get; set; }
        public Action<int?> OpenRouteGroup { get; set; }
        public Action<int> AcceptRouteCalloutGroup { get; set; }
        public Action<int> RejectCalloutGroupItems { get; set; }
        public Action PrepareForClose { get; set; }
        public Action PauseRoute { get; set; }
        public Action<int?> RecordGeofenceDisposalEvent { get; set; }
        public Action RecordDisposalEvent { get; set; }
        public Action RecordRefuelEvent { get; set; }
        public Action RecordRoadBlockageEvent { get; set; }
        public Action RecordMiscEvent { get; set; }
        public Func<int?, Task> LoadInspectionEvent { get; set; }
        public Func<Task> WaitingTimeEvent { get; set; }
        public Action<BreakTypeEnum> RecordBreak { get; set; }
        public Action ShowHistory { get; set; }
        public Action<bool> HideDisposalSites { get; set; }
        public Action<ProximitySettings> ProximitySettingsChanged { get; set; }
        public Action<LocationSettings> LocationSettingsChanged { get; set; }
        public Action<bool> TrackingEnabledChanged { get; set; }
        public Action<TrackingMode> TrackingModeChanged { get; set; }
        public Action FirstValidItemSelected { get; set; }
        public Action<int> CompleteManualLiftsAction { get; set; }
        public Action<int, int, decimal, Action> AddManualLifts { get; set; }
        public Action<LiftEventEntity, LiftEventItemMatchEntity> DeleteManualLiftAction { get; set; }
        public Action<LiftEventEntity, decimal> EditManualLiftAction { get; set; }
        public Action<int, WorkItemType> OpenRouteItem { get; set; }
        public Action<bool, bool> RefreshDisposalSiteAction { get; set; }
        public Action<bool, bool> RefreshPointsOfInterestAction { get; set; }
        public Action SetGeofenceSiteAction { get; set; }
        public Action<int?> ActionButtonSelected { get; set; }
        public Action TestPrinter { get; set; }
        public Action ShowContainerPickList { get; set; }
        public Action ManualInteraction { get; set; }
        public double? CurrentLatitude { get; set; }
        public double? CurrentLongitude { get; set; }
        public bool IsInitialUILoading { get; set; }
        public bool IsLandscapeMode { get; set; }
        public bool IsPOINavigationJumpListRequestedAfterPOIShown { get; set; }
        public bool IsRefreshListDisabled { get; set; }
        public Action Resequence { get; set; }
        public Action<int?> OpenGalleryAction { get; set; }
        public Action TogglePointsOfInterest { get; set; }

        public bool IsQuickJobAcceptEnabled
        {
            // Defaults to false until a value is written, because a missing Bundle key reads as
            // false.
            get => stateBundle.GetBoolean(nameof(IsQuickJobAcceptEnabled));
            set => stateBundle.PutBoolean(nameof(IsQuickJobAcceptEnabled), value);
        }

        public bool IsLoadInspectionEnabled
        {
            get => stateBundle.GetBoolean(nameof(IsLoadInspectionEnabled));
            set => stateBundle.PutBoolean(nameof(IsLoadInspectionEnabled), value);
        }

        public GuidedNavigationLogin GuidedNavigationLogin
        {
            // Stored through the serialization helper pair rather than a primitive Bundle call,
            // keyed by property name like the other state-backed properties; the same false
            // argument is passed on both read and write.
            get => stateBundle.GetSerializedObject<GuidedNavigationLogin>(nameof(GuidedNavigationLogin), false);
            set => stateBundle.PutSerializedObject(nameof(GuidedNavigationLogin), value, false);
        }

        public bool HideCSRNotes { get; set; }

        private int SelectGroupId
        {
            // Reads 0 when no group id has been stored.
            get => stateBundle.GetInt(nameof(SelectGroupId));
            set => stateBundle.PutInt(nameof(SelectGroupId), value);
        }
        private bool SelectParentGroup
        {
            // False when unset.
            get => stateBundle.GetBoolean(nameof(SelectParentGroup));
            set => stateBundle.PutBoolean(nameof(SelectParentGroup), value);
        }

        public bool IsTripOpened
        {
            // False until a value is written.
            get => stateBundle.GetBoolean(nameof(IsTripOpened));
            set => stateBundle.PutBoolean(nameof(IsTripOpened), value);
        }

        private bool SelectPendingItem
        {
            get => stateBundle.GetBoolean(nameof(SelectPendingItem));
            set => stateBundle.PutBoolean(nameof(SelectPendingItem), value);
        }
        private bool IsFilterTabClicked
        {
            get => stateBundle.GetBoolean(nameof(IsFilterTabClicked));
            set => stateBundle.PutBoolean(nameof(IsFilterTabClicked), value);
        }

        private bool RestrictNotesOnMap
        {
            get => stateBundle.GetBoolean(nameof(RestrictNotesOnMap));
            set => stateBundle.PutBoolean(nameof(RestrictNotesOnMap), value);
        }
        private bool RestrictSafetySurveyLayout
        {
            get => stateBundle.GetBoolean(nameof(RestrictSafetySurveyLayout));
            set => stateBundle.PutBoolean(nameof(RestrictSafetySurveyLayout), value);
        }

        private bool SelectFirstWorkItem
        {
            get => stateBundle.GetBoolean(nameof(SelectFirstWorkItem));
            set => stateBundle.PutBoolean(nameof(SelectFirstWorkItem), value);
        }
        public int LastNavigatedWorkItemId
        {
            // 0 when no work item has been recorded as navigated.
            get => stateBundle.GetInt(nameof(LastNavigatedWorkItemId));
            set => stateBundle.PutInt(nameof(LastNavigatedWorkItemId), value);
        }

        /// <summary>
        ///  A work item id which user has already clicked to resolve.
        /// </summary>
        public int ActionedWorkItemId
        {
            // 0 when nothing has been stored.
            get => stateBundle.GetInt(nameof(ActionedWorkItemId));
            set => stateBundle.PutInt(nameof(ActionedWorkItemId), value);
        }

        public WorkItemType ActionedWorkItemType
        {
            // Stored as an int and cast back. An unset key reads 0, so the getter then returns the
            // WorkItemType whose underlying value is 0, or an unnamed value if the enum has no
            // such member.
            get => (WorkItemType)stateBundle.GetInt(nameof(ActionedWorkItemType));
            set => stateBundle.PutInt(nameof(ActionedWorkItemType), (int)value);
        }
        /// <summary>
        /// Null-safe: yields null while ViewModel is null instead of throwing.
        /// </summary>
        public RouteGroupEntity ActiveRouteGroup => ViewModel?.ActiveRouteGroup;

        /// <summary>
        /// Backed by a plain field, not stateBundle, so it is not part of the Bundle state the
        /// other properties share.
        /// </summary>
        public List<GeofenceEventMetadata> GeofenceEventMetadata { get => geofenceEventMetadata; set => geofenceEventMetadata = value; }

        private int FeedId
        {
            // 0 when no feed id has been stored.
            get => stateBundle.GetInt(nameof(FeedId));
            set => stateBundle.PutInt(nameof(FeedId), value);
        }

        private IRouteItemEntity TemporaryRouteItem { get; set; }

        private SortIconType LastSortIcon { get; set; }

        public int WorkItemImagesCount
        {
            // Reads 0 until a count is written.
            get => stateBundle.GetInt(nameof(WorkItemImagesCount));
            set => stateBundle.PutInt(nameof(WorkItemImagesCount), value);
        }

        public IAsyncBroadcaster AsyncBroadcaster { get; set; }

        private int CameraPreviewId
        {
            get => stateBundle.GetInt(nameof(CameraPreviewId));
            set => stateBundle.PutInt(nameof(CameraPreviewId), value);
        }

        private int CameraPreviewMessageId
        {
            get => stateBundle.GetInt(nameof(CameraPreviewMessageId));
            set => stateBundle.PutInt(nameof(CameraPreviewMessageId), value);
        }

        private bool IsCameraReady
        {
            // False until set, so the camera counts as not ready by default.
            get => stateBundle.GetBoolean(nameof(IsCameraReady));
            set => stateBundle.PutBoolean(nameof(IsCameraReady), value);
        }

        private double CurrentSpeed
        {
            // CurrentSpeed and PreviousSpeed both read 0.0 until written.
            get => stateBundle.GetDouble(nameof(CurrentSpeed));
            set => stateBundle.PutDouble(nameof(CurrentSpeed), value);
        }

        private double PreviousSpeed
        {
            get => stateBundle.GetDouble(nameof(PreviousSpeed));
            set => stateBundle.PutDouble(nameof(PreviousSpeed), value);
        }

        private bool IsGoogleMapsEnabled
        {
            get => stateBundle.GetBoolean(nameof(IsGoogleMapsEnabled));
            // The setter writes stateBundle first and then copies the value to
            // ViewModel.IsMapEnabled. If ViewModel is null the second step throws after the Bundle
            // has already changed. The getter reads only the Bundle, so a change made directly on
            // ViewModel.IsMapEnabled is not seen here.
            set
            {
                stateBundle.PutBoolean(nameof(IsGoogleMapsEnabled), value);
                ViewModel.IsMapEnabled = value;
            }
        }

        private bool IsManualInteractionInProgress
        {
            // False when unset, so no manual interaction is considered in progress by default.
            get => stateBundle.GetBoolean(nameof(IsManualInteractionInProgress));
            set => stateBundle.PutBoolean(nameof(IsManualInteractionInProgress), value);
        }

        private bool ShowOnlyCustomerPinOnMap
        {
            // False when unset.
            get => stateBundle.GetBoolean(nameof(ShowOnlyCustomerPinOnMap));
            set => stateBundle.PutBoolean(nameof(ShowOnlyCustomerPinOnMap), value);
        }

        /// <summary>
        /// Read from the application configuration on every access, never cached.
        /// </summary>
        private bool IsHelperMode => ApplicationManager.Instance.GetConfiguration().IsHelperLoginMode;

        #endregion

        public CollectionRouteView()
        {
            // The adapters and layout manager are built here, not in a lifecycle method, because
            // readonly fields can only be assigned in a constructor or initializer.
            // ExtendedLinearLayoutManager takes this activity as its context.
            workItemListAdapter = new WorkItemListAdapter();
            exclusionListAdapter = new RouteExclusionListAdapter();
            _linearLayoutManager = new ExtendedLinearLayoutManager(this);
            // Sets the StrictMode thread policy for the thread running this constructor. DetectAll
            // with PenaltyLog reports every detectable violation to the log instead of crashing.
            StrictMode.SetThreadPolicy(new StrictMode.ThreadPolicy.Builder().DetectAll().PenaltyLog().Build());
        }

        #region Methods

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Client.Android.Resource.Menu.route_action_bar_menu, menu);
            // The menu reference is kept before RefreshMessagesMenuItem and
            // RefreshRouteStartedMenuItems are called further down in this method.
            this.menu = menu;

            var askMenuItem = menu.FindItem(Client.Android.Resource.Id.action_bar_menu_item_ask);
            ConfigureCustomMenuItem(askMenuItem);

            // The load inspection item is only ever hidden here; when the flag is true its
            // visibility is left as the inflated menu defines it.
            if (!IsLoadInspectionEnabled)
            {
                var loadInspectionInformationItem = menu.FindItem(Client.Android.Resource.Id.action_bar_menu_item_load_inspection_info);
                loadInspectionInformationItem.SetVisible(false);
            }

            var navigateItem = menu.FindItem(Client.Android.Resource.Id.action_bar_menu_item_navigate);
            var routeInfoItem = menu.FindItem(Client.Android.Resource.Id.action_bar_menu_item_routeinfo);

            // The navigate and route info items both follow enableNavigation. Each is
            // null-checked, so a menu layout without them is tolerated.
            if (navigateItem != null)
            {
                navigateItem.SetVisible(enableNavigation);
            }

            if (routeInfoItem != null)
            {
                routeInfoItem.SetVisible(enableNavigation);
            }

            // Each custom-configured item is set up immediately after inflation, while its
            // original icon is still attached.
            var sortMenuItem = menu.FindItem(Client.Android.Resource.Id.action_bar_menu_item_sort);
            ConfigureCustomMenuItem(sortMenuItem);

            RefreshMessagesMenuItem();

            var refreshMenuItem = menu.FindItem(Client.Android.Resource.Id.action_bar_menu_item_refresh);
            ConfigureCustomMenuItem(refreshMenuItem);

            var testPrinterMenuItem = menu.FindItem(Client.Android.Resource.Id.action_bar_menu_item_test_printer);
            // Visible only under the two conditions checked by AllowTestPrinter.
            testPrinterMenuItem.SetVisible(AllowTestPrinter);

            var containerPickListMenuItem = menu.FindItem(Client.Android.Resource.Id.action_bar_menu_item_container_picklist);

            if(containerPickListMenuItem != null)
            {
                // Shown only when the digital container pick list is enabled and there are
                // containers to load; either flag false hides it.
                containerPickListMenuItem.SetVisible(isDigitalContainerPickListEnabled && hasContainersToLoad);
            }

            RefreshRouteStartedMenuItems();
            // The base implementation runs after this class has configured the items, and its
            // return value is passed back unchanged.
            var retValue = base.OnCreateOptionsMenu(menu);

            var startRouteItem = menu.FindItem(Client.Android.Resource.Id.action_bar_menu_item_start_route);
            if (startRouteItem != null)
            {
                // Runs after the base call, so the start route item always ends up in the overflow
                // menu rather than on the bar.
                startRouteItem.SetShowAsAction(ShowAsAction.Never);
            }
    
            // Every rebuild of the menu resets the sort icon to the Filter type.
            UpdateSortIcon(SortIconType.Filter);

            var url = ApplicationManager.Instance.GetConfiguration().ServerAddress;
            var isQAEnv = false;
            // A plain substring test on the server address. Example: an address string containing
            // "abc1x" matches "c1" and sets isQAEnv true, wherever in the string the characters
            // appear.
            if (url.Contains("c1") || url.Contains("c4"))
            {
                isQAEnv = true;
            }

            // The selfie and barcode camera items are shown only when isQAEnv is true and hidden
            // otherwise.
            menu.FindItem(Resource.Id.action_bar_menu_item_camera_selfie).SetVisible(isQAEnv);
            menu.FindItem(Resource.Id.action_bar_menu_item_camera_barcoderead).SetVisible(isQAEnv);

            return retValue;
        }

        /// <summary>
        /// Hides the given menu items.
        /// </summary>
        private void HideMenuItems(IList<IMenuItem> menuItems)
        {
            // A null list does nothing, and null entries are skipped, so results of FindItem that
            // found nothing can be passed straight in.
            if (menuItems != null)
            {
                foreach (var menuItem in menuItems)
                {
                    if (menuItem != null)
                    {
                        menuItem.SetVisible(false);
                    }
                }
            }
        }

        /// <summary>
        /// Shows the given menu items.
        /// </summary>
        /// <param name="menuItems">The list of menu items to be displayed.</param>
        private void ShowMenuItems(IList<IMenuItem> menuItems)
        {
            // Same null handling as HideMenuItems: a null list or null entry is ignored.
            if (menuItems != null)
            {
                foreach (var menuItem in menuItems)
                {
                    if (menuItem != null)
                    {
                        menuItem.SetVisible(true);
                    }
                }
            }
        }

        /// <summary>
        /// Configures the custom menu item and sets the provided icon resource id to the image view.
        /// </summary>
        /// <param name="menuItem">The menu item to be configured.</param>
        /// <param name="iconResourceId">The resource id of the icon to be set.</param>
        private void ConfigureCustomMenuItem(IMenuItem menuItem, int? iconResourceId = null)
        {
            // A null item, such as FindItem returning null for an absent id, is skipped without
            // error.
            if (menuItem != null)
            {
                // Replaces the item's default rendering with the shared custom layout. The
                // ImageView inside it is then looked up again for each step below.
                menuItem.SetActionView(Client.Android.Resource.Layout.collection_route_action_bar_menu_item);
                // The item title becomes the image's content description, giving the icon-only
                // view a text label for accessibility services.
                menuItem.ActionView.FindViewById<ImageView>(Client.Android.Resource.Id.collection_route_menu_item_image_view).ContentDescription = menuItem.TitleFormatted.ToString();
                // An explicit resource id wins. Otherwise the item's own icon is reused, so
                // menuItem.Icon must be read here, before SetIcon below clears it, or the drawable
                // would be lost.
                if (iconResourceId != null)
                {
                    menuItem.ActionView.FindViewById<ImageView>(Client.Android.Resource.Id.collection_route_menu_item_image_view).SetImageResource((int)iconResourceId);
                }
                else
                {
                    menuItem.ActionView.FindViewById<ImageView>(Client.Android.Resource.Id.collection_route_menu_item_image_view).SetImageDrawable(menuItem.Icon);
                }

                // Clears the item's own icon so the image is drawn only by the action view.
                menuItem.SetIcon(default(Drawable));

                // The HasOnClickListeners check keeps a repeated call on the same action view from
                // re-tagging it or adding the listener again.
                if (!menuItem.ActionView.HasOnClickListeners)
                {
                    // The Tag holds the menu item, and this activity is the click listener, so a
                    // click arrives here with a view whose Tag identifies the menu item that was
                    // tapped.
                    menuItem.ActionView.Tag = (Java.Lang.Object)menuItem;
                    menuItem.ActionView.SetOnClickListener(this);
                }
            }
        }

        #endregion
    }
}
