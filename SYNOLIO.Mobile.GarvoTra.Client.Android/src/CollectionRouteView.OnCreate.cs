/*
 * Builds the route screen when the activity is created. It lowers the display refresh rate, finds
 * the layout's views and wires their click handlers. It binds view-model properties to the
 * work-item adapter, the tab counters, the statistics labels and the map marker refresh. It
 * attaches the message ticker fragment and, when hardware services are configured, a hardware
 * summary fragment. Everything runs in one try block, so any exception during setup is broadcast
 * as a notification and the activity is closed. Each binding created here is added to Bindings,
 * either through Bindings.Add or through DisposeWith.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using SYNOLIO.Mobile.GarvoTra.Client.Collection.Route;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client.Android.Fragments;
using SYNOLIO.Mobile.Client.Android.Widgets;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Mobile.Entity.Mapping;
using Android.Graphics;
using Android.Graphics.Drawables;
using ApplicationManagerInstance = SYNOLIO.Mobile.Client.ApplicationManager;
using AndroidDebug = Android.OS.Debug;
using Orientation = Android.Widget.Orientation;
using SYNOLIO.Mobile.Client.Android.Mvvm;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Widgets.RecyclerView;
using SYNOLIO.Mobile.Client.Android.Util;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Util;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Fragments.Hardware;
using Android.Util;
using SYNOLIO.Mobile.Mapping.Android;
using GalaSoft.MvvmLight.Messaging;
using Java.Lang;
using Java.Util;
using AndroidClickEventArgs = Android.Content.DialogClickEventArgs;
using GalaSoft.MvvmLight.Helpers;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android
{
    /// <summary>
    /// Screen responsible for handling the Route process.
    /// Provides the operator map overlay and options such as notes.
    /// </summary>
    public partial class CollectionRouteView : MvvmActionBarActivity<CollectionRouteController>, ICollectionRouteView,
        SYNOLIO.Mobile.Client.View.IView,
        SYNOLIO.Mobile.Client.View.ITruckMovingDialog,
        SYNOLIO.Mobile.Client.View.ILoadingDialog,
        SYNOLIO.Mobile.GarvoTra.Client.View.IMapLifts,
        global::Android.Widget.AdapterView.IOnItemSelectedListener,
        MessageTickerFragment.IMessageTickerFragmentContext,
        global::Android.Views.View.IOnClickListener,
        IOnMapReadyCallback,
        SYNOLIO.Mobile.GarvoTra.Client.Android.Collection.Fragments.ManualLiftDialog.IManualLiftDialogContext,
        SYNOLIO.Mobile.GarvoTra.Client.Android.Collection.Fragments.NavigationJumpListDialog.INavigationJumpListDialogContext,
        SYNOLIO.Mobile.GarvoTra.Client.Android.Fragments.Hardware.IHardwareSummaryFragmentContext,
        SYNOLIO.Mobile.GarvoTra.Client.Android.Collection.Fragments.POINavigationJumpListDialog.IPOINavigationJumpListDialogContext,
        SYNOLIO.Mobile.GarvoTra.Client.Android.Dialog.ConfigureRouteScreenDialog.IConfigureRouteScreen,
        SYNOLIO.Mobile.GarvoTra.Client.Android.Dialog.RejectRouteDialog.IRejectRouteDialogContext,
        SYNOLIO.Mobile.GarvoTra.Client.Android.Dialog.StartWarningDialog.IAgreeWarningMessageContext,
        SYNOLIO.Mobile.GarvoTra.Client.Android.Dialog.UnacceptedGroupCalloutsDialog.IUnacceptedGroupCalloutsDialogContext,
        SYNOLIO.Mobile.GarvoTra.Client.Android.Dialog.StartRouteDialog.IConfirmStartRouteContext,
        SYNOLIO.Mobile.GarvoTra.Client.Android.Dialog.AgreeDialog.IAgreeContext,
        SYNOLIO.Mobile.GarvoTra.Client.Android.Dialog.SelectableListDialog.ISelectableListDialogContext,
        SYNOLIO.Mobile.GarvoTra.Client.Android.Dialog.SerialNumberDialog.ISerialNumberDialogContext
    {
        protected override void OnCreateActivity(Bundle bundle)
        {
            try
            {
                // Runs before anything below reads ViewModel, SupportActionBar or the window, so
                // the base setup is in place first.
                base.OnCreateActivity(bundle);

                LogUiEvent(null, 2728, nameof(OnCreateActivity));

                //reduce display refresh rate below 70Hz to improve external device connection
                var displayMode = WindowManager.DefaultDisplay
                    .GetSupportedModes()
                    .OrderByDescending((p) => p.RefreshRate)
                    .FirstOrDefault(p => p.RefreshRate < 70);

                // The modes are ordered by descending refresh rate, so the first one under 70 Hz
                // is the fastest that qualifies. With modes of 120, 90, 60 and 48 Hz this picks
                // 60. With only 120 and 90 Hz, FirstOrDefault returns null and the window's
                // preferred mode is left unchanged.
                if (displayMode != null)
                {
                    // The preference is set through the window attributes by mode id, not by rate,
                    // so it names one of the modes the display reported above.
                    Window.Attributes.PreferredDisplayModeId = displayMode.ModeId;
                }

                SupportActionBar.SetHomeAsUpIndicator(2131230998);
                // Set before any binding below is created, so handlers that fire during setup can
                // see that the first load is still in progress.
                IsInitialUILoading = true;
                // The geofence tracker is created with the dwell time from the system
                // configuration, so ViewModel.SystemConfiguration must already be available here.
                geofenceEventTracker = new GoogleGeofenceEventTracker(this, ViewModel.SystemConfiguration.MobileGeoFenceDwellSeconds);

                if (Resources.Configuration.Orientation == global::Android.Content.Res.Orientation.Landscape)
                {
                    // In landscape the previously selected route item is cleared. Portrait keeps
                    // whatever value selectedRouteItem already holds.
                    IsLandscapeMode = true;
                    selectedRouteItem = null;
                }
                else IsLandscapeMode = false;

                /* Load the route state from the last session */
                if (bundle != null)
                {
                    // A fresh start passes a null bundle, and stateBundle is then left as it was.
                    // On recreation, the nested bundle stored under StateKey becomes the saved
                    // route state.
                    stateBundle = bundle.GetBundle(StateKey);
                }

                /* Load view content */
                SetContentView(2131558487);
                Title = Resources.GetString(2131822267);
                SupportActionBar.SetDisplayHomeAsUpEnabled(true);

                // The zoom layout is inflated without a parent, so it is not part of the content
                // view. Each of its three images switches TrackingModeChanged to a different mode.
                zoomButtonsLayout = LayoutInflater.Inflate(2131558484, null);
                zoomButtonsLayout.FindViewById<ImageView>(2131362062).Click += (s, e) => TrackingModeChanged(TrackingMode.AllMarkers);
                zoomButtonsLayout.FindViewById<ImageView>(2131362061).Click += (s, e) => TrackingModeChanged(TrackingMode.FixedGPS);
                zoomButtonsLayout.FindViewById<ImageView>(2131362063).Click += (s, e) => TrackingModeChanged(TrackingMode.VehicleTransport);

                /* By default the route group header should be hidden. It will appear when the route group flag is true. */
                RouteGroupHeader = FindViewById<LinearLayout>(2131362954);
                RouteGroupHeader.Visibility = ViewStates.Gone;

                FilterMapLayout = FindViewById<ImageView>(2131362019);
                CameraTabLayout = FindViewById<ImageView>(2131362017);
                mapCameraContainerLayout = FindViewById<LinearLayout>(2131361951);
                sortIconImageView = FindViewById<ImageView>(2131362037);

                // When guided navigation is active, its container is inflated into the map area in
                // place of the map. Google Maps is loaded only in the else branch.
                if (GuidedNavigationLogin != null)
                {
                    var guidedNavigationContainerParent = FindViewById<LinearLayout>(2131361953);
                    guidedNavigationContainer = LayoutInflater.Inflate(2131558602, null);
                    guidedNavigationContainerParent.AddView(guidedNavigationContainer);
                    toggleClosestVisitsView = FindViewById<TextView>(2131361959);

                    // The toggle view is looked up after the guided layout is added and may be
                    // absent, so its click handler is attached only when it is found.
                    if (toggleClosestVisitsView is not null)
                    {
                        toggleClosestVisitsView.Click += OnToggleClosestVisits;
                    }

                    // The closest-visits toggle count is read from the collection configuration
                    // for the guided-navigation case. It is read again further down for every
                    // path.
                    toggleCount = GarvoTraConfigurationCollection.Instance.CollectionRouteToggleClosestVisitsCount;
                }
                else
                {
                    LoadGoogleMaps();
                }

                //Bottom WorkItems - Tabbed NavBar - Action Bar
                WorkItemsActionBar = FindViewById<LinearLayout>(2131361971);
                // Called once here for the initial state. ShowNotesView is called again from the
                // IsNotesViewVisible binding whenever that flag changes.
                ShowNotesView();
                UpdateViewTitle();

                //Bottom WorkItems - Tabbed NavBar - Pending
                WorkItemsListView = FindViewById<ExtendedRecyclerView>(2131362059);
                FilterQueuedLayout = FindViewById<LinearLayout>(2131362051);
                FilterQueuedCount = FindViewById<TextView>(2131362049);
                FilterPendingImage = FindViewById<ImageView>(2131362055);
                FilterPendingCheckbox = FindViewById<CheckBox>(2131362053);
                FilterPendingLayout = FindViewById<LinearLayout>(2131362048);
                FilterPendingCount = FindViewById<TextView>(2131362054);
                FilterCalloutLayout = FindViewById<LinearLayout>(2131362040);
                FilterCalloutCount = FindViewById<TextView>(2131362038);
                FilterQueuedImage = FindViewById<ImageView>(2131362050);
                HomeTabLayout = FindViewById<ImageView>(2131362056);
                FilterCalloutImage = FindViewById<ImageView>(2131362039);
                FilterExclusionLayout = FindViewById<LinearLayout>(2131362045);
                FilterExclusionCount = FindViewById<TextView>(2131362043);
                FilterExclusionImage = FindViewById<ImageView>(2131362044);
                ExclusionsListLayout = FindViewById<LinearLayout>(2131361977);
                ExclusionsListView = FindViewById<AndroidX.RecyclerView.Widget.RecyclerView>(2131361978);
                LandscapeWorkItemsLayout = FindViewById<LinearLayout>(2131362058);
                

                // The shared linear layout manager must be set before the adapter. Its orientation
                // is also used for the divider so the lines follow the scroll direction.
                WorkItemsListView.SetLayoutManager(_linearLayoutManager);
                WorkItemsListView.AddItemDecoration(new AndroidX.RecyclerView.Widget.DividerItemDecoration(this,
                    _linearLayoutManager.Orientation));
                // A null item animator turns off RecyclerView's change animations, so rebinding
                // items on every data update does not animate.
                WorkItemsListView.SetItemAnimator(null);
                WorkItemsListView.SetItemViewCacheSize(RecyclerViewCacheSize);
                // The adapter gets ViewModel and the current Route before it is attached. The
                // Route binding below keeps it updated on later changes.
                workItemListAdapter.ViewModel = ViewModel;

                workItemListAdapter.Route = ViewModel.Route;
                WorkItemsListView.SetAdapter(workItemListAdapter);
                Bindings.Add(this.SetBinding(() => ViewModel.IsMapEnabled, () => workItemListAdapter.IsGoogleMapsEnabled));
                Bindings.Add(this.SetBinding(() => ViewModel.Route, () => workItemListAdapter.Route));
                // ToList gives the adapter its own List built from the current PresentedWorkItems
                // on each change, rather than the view model's sequence.
                this.SetBinding(() => ViewModel.PresentedWorkItems, () => workItemListAdapter.Data)
                    .ConvertSourceToTarget(data => data.ToList())
                    .DisposeWith(Bindings);
                Bindings.Add(this.SetBinding(() => ViewModel.SelectedWorkItem)
                                .WhenSourceChanges(OnSelectedWorkItemChanged));
                // A tab change updates three things in turn: the action bar state, the tab
                // highlight and the visibility of the exclusions content.
                Bindings.Add(this.SetBinding(() => ViewModel.SelectedTab).WhenSourceChanges(() =>
                {
                    SetWorkItemActionBarState();
                    SetTabStyle(ViewModel.SelectedTab);
                    UpdateExclusionsContentVisibility(ViewModel.SelectedTab);
                }));
                Bindings.Add(this.SetBinding(() => ViewModel.MapWorkItems).WhenSourceChanges(() =>
                    {
                        RefreshMapMarkersForMapWorkItems();
                    }));
                Bindings.Add(this.SetBinding(() => ViewModel.SelectedSubTab).WhenSourceChanges(() =>
                {
                    // Sub-tabs map onto the tab whose style is shown: ExclusionQueued highlights
                    // Exclusions, ExclusionUnaccepted highlights UnacceptedExclusions, and any
                    // other value, including none, falls back to Home.
                    var tabSelection = ViewModel.SelectedSubTab switch
                    {
                        SelectedSubTab.ExclusionQueued => SelectedTab.Exclusions,
                        SelectedSubTab.ExclusionUnaccepted => SelectedTab.UnacceptedExclusions,
                        _ => SelectedTab.Home
                    };

                    SetTabStyle(tabSelection);
                }));
                // The work-item action bar depends on both the selected tab and the collection
                // mode, so both bindings call SetWorkItemActionBarState.
                Bindings.Add(this.SetBinding(() => ViewModel.CollectionMode).WhenSourceChanges(() =>
                {
                    SetWorkItemActionBarState();
                }));

                Bindings.Add(this.SetBinding(() => ViewModel.IsNotesViewVisible)
                                .WhenSourceChanges(ShowNotesView));
                this.SetBinding(() => ViewModel.CalloutItemsCount)
                                .WhenSourceChanges(() =>
                                {
                                    // The count handlers post their view changes through
                                    // RunOnUiThread, so the views are only touched on the UI
                                    // thread whichever thread raised the change.
                                    RunOnUiThread(() =>
                                    {
                                        // Convert.ToBoolean on a number is true for any nonzero
                                        // value. A count of 3 passes true to ToVisibility with the
                                        // text "3"; a count of 0 passes false with the text "0".
                                        FilterCalloutLayout.Visibility = Convert.ToBoolean(ViewModel.CalloutItemsCount).ToVisibility();
                                        FilterCalloutCount.Text = ViewModel.CalloutItemsCount.ToString();
                                    });
                                }).DisposeWith(Bindings);
                this.SetBinding(() => ViewModel.ExclusionsCount)
                                .WhenSourceChanges(() =>
                                {
                                    RunOnUiThread(() =>
                                    {
                                        // Exclusions use an explicit greater-than-zero test. The
                                        // adapter is refilled from ViewModel.Exclusions only while
                                        // the count is positive; at zero the layout is hidden and
                                        // the adapter keeps its last items.
                                        var visible = ViewModel.ExclusionsCount > 0;
                                        FilterExclusionLayout.Visibility = visible.ToVisibility();
                                        FilterExclusionCount.Text = ViewModel.ExclusionsCount.ToString();

                                        if (visible)
                                        {
                                            exclusionListAdapter.SetItems(ViewModel.Exclusions);
                                        }

                                    });
                                }).DisposeWith(Bindings);
                this.SetBinding(() => ViewModel.QueuedItemsCount)
                                .WhenSourceChanges(() =>
                                {
                                    RunOnUiThread(() =>
                                    {
                                        FilterQueuedLayout.Visibility = Convert.ToBoolean(ViewModel.QueuedItemsCount).ToVisibility();
                                        FilterQueuedCount.Text = ViewModel.QueuedItemsCount.ToString();
                                        // Unlike the other counters, a change in the queued count
                                        // also forces a refresh of the whole screen.
                                        ForceUiRefresh();
                                    });
                                }).DisposeWith(Bindings);

                download = FindViewById<LinearLayout>(2131362407);
                // The source here is the view model itself, and the target is the download layout.
                // Its visibility follows IsDownloadLayoutVisible through ToVisibility.
                ViewModel.SetBinding(() => ViewModel.IsDownloadLayoutVisible, download, () => download.Visibility).ConvertSourceToTarget(visible => visible.ToVisibility()).DisposeWith(Bindings);

                workItemListAdapter.ItemClick = OnItemClick;
                // Only a scroll driven by the user's finger counts as manual interaction.
                // Programmatic scrolls and the settling after a fling do not raise
                // ManualInteraction.
                WorkItemsListView.ScrollStateChanged += (s, e) =>
                {
                    if (e.ScrollState == ScrollState.TouchScroll)
                    {
                        ManualInteraction?.Invoke();
                    }
                };

                cameraLayout= FindViewById<LinearLayout>(2131361940);
                mapCameraContainerLayout = FindViewById<LinearLayout>(2131361951);
                subLayout= FindViewById<LinearLayout>(2131362052);

                // The portrait list and camera layouts, and the home tab click, exist only in
                // portrait. In landscape these fields are not assigned here.
                if (!IsLandscapeMode)
                {
                  portraitListLayout = FindViewById<LinearLayout>(2131361983);
                  portraitCameraLayout = FindViewById<LinearLayout>(2131361973);
                  HomeTabLayout.Click +=  (object sender, EventArgs e) => OnHomeTabClicked();
                }

                // Shows 0 until the binding below sets the pending-visits value.
                FilterPendingCount.Text = "0";
                // The text starts at "0" as a placeholder. The binding on CollectionStats then
                // replaces it with PendingVisits formatted through string interpolation.
                Bindings.Add(ViewModel.CollectionStats.SetBinding(()=>ViewModel.CollectionStats.PendingVisits, this, ()=>FilterPendingCount.Text).ConvertSourceToTarget(pendingVisits => $"{pendingVisits}"));

                // These async lambdas are event handlers that run after this method has returned.
                // Exceptions they throw after an await are not caught by the try block around this
                // setup.
                FilterPendingLayout.Click += async (object sender, EventArgs e) => await OnPendingTabClicked();
                FilterCalloutLayout.Click += async (object sender, EventArgs e) => await DoOperationOnCalloutTabClicked();
                // The exclusions list gets its own vertical LinearLayoutManager and divider, and
                // is configured only if the layout contains it.
                if (ExclusionsListView is not null)
                {
                    var exclusionListLayoutManager = new AndroidX.RecyclerView.Widget.LinearLayoutManager(this);
                    ExclusionsListView.SetLayoutManager(exclusionListLayoutManager);
                    ExclusionsListView.AddItemDecoration(new AndroidX.RecyclerView.Widget.DividerItemDecoration(this,
                        exclusionListLayoutManager.Orientation));
                    ExclusionsListView.SetAdapter(exclusionListAdapter);
                }

                if (FilterExclusionLayout is not null)
                {
                    FilterExclusionLayout.Click += async (object sender, EventArgs e) => await DoOperationOnExclusionTabClicked();
                }
                
                FilterQueuedLayout.Click += async (object sender, EventArgs e) => await DoOperationOnQueuedTabClicked();
                FilterMapLayout.Click += async (object sender, EventArgs e) => await DoOperationOnMapTabClicked();
                CameraTabLayout.Click += async (object sender, EventArgs e) => await DoOperationOnCameraTabClicked();

                // Applies the view model's current tab to the filter buttons once, so the buttons
                // match the state the screen opened with.
                SetSelectedFilterButton(ViewModel.SelectedTab);
                
                toggleCount = GarvoTraConfigurationCollection.Instance.CollectionRouteToggleClosestVisitsCount;
                enableNavigation = GarvoTraConfigurationCollection.Instance.EnableNavigation;
                turnByTurnImage = FindViewById<ImageView>(2131361956);

                if (IsGoogleMapsEnabled)
                {
                    // The fixed-GPS icon has two roles: a click toggles tracking, and a long press
                    // opens the zoom popup, but only while tracking is enabled.
                    fixedGpsImage = FindViewById<ImageView>(2131361955);
                    
                    if (fixedGpsImage != null)
                    {
                        fixedGpsImage.Click += (s, e) =>
                        {
                            ToggleTracking();
                        };

                        fixedGpsImage.LongClick += (s, e) =>
                        {
                            if (trackingEnabled)
                            {
                                var fixedGpsIconViewPositions = new int[2];
                                fixedGpsImage.GetLocationOnScreen(fixedGpsIconViewPositions);
                                var x = fixedGpsIconViewPositions[0];
                                var y = fixedGpsIconViewPositions[1];
                                // The popup sits at the icon's left edge, raised by its own height
                                // so that its bottom lines up with the icon's top. An icon at
                                // screen y 1500 with a popup 300 high shows the popup at y 1200.
                                zoomButtonsPopupWindow.ShowAtLocation(fixedGpsImage, GravityFlags.NoGravity, x, y - zoomButtonsPopupWindow.Height);
                            }
                        };
                    }
                    // The icon is refreshed even when it was not found in the layout, so
                    // RefreshFixedGpsIcon runs on every Google Maps path.
                    RefreshFixedGpsIcon();
                }

                if (turnByTurnImage is not null)
                {
                    turnByTurnImage.Click += (s, e) =>
                    {
                        // Double button click prevention
                        if (!AnimateClick(turnByTurnImage))
                        {
                            return;
                        }

                        // The navigation options are worked out locally only when the selected
                        // item is a route item with valid site-area coordinates, and
                        // isTurnByTurnNavigation is set first. Otherwise the
                        // StartTurnByTurnNavigation event is raised, if anything subscribes.
                        if (ViewModel.SelectedWorkItem is IRouteItemEntity routeItemEntity && routeItemEntity.HasValidCustomerSiteAreaCoordinates)
                        {
                            isTurnByTurnNavigation = true;
                            DetermineNavigateOptions(ViewModel.SelectedWorkItem);
                        }
                        else
                        {
                            StartTurnByTurnNavigation?.Invoke();
                        }
                    };
                }

                // Add message ticker
                messageTicker = this.SupportFragmentManager.FindFragmentByTag("messageTicker")
                    as MessageTickerFragment;
                // The fragment is first looked up by tag, so a recreated activity reuses the
                // instance the fragment manager restored. A new one is added only when none
                // exists, which avoids stacking a second ticker.
                if (messageTicker == null)
                {
                    messageTicker = new MessageTickerFragment();
                    var tickerTransaction =
                        this.SupportFragmentManager.BeginTransaction();
                    tickerTransaction.Add(2131362020, messageTicker, "messageTicker");
                    tickerTransaction.Commit();
                }
                RefreshMessageTicker();

                // The hardware summary follows the same find-by-tag-or-add pattern, but only when
                // hardware services are configured.
                if (ApplicationManagerInstance.Instance.IsHardwareServicesConfigured)
                {
                    hardwareSummaryFragment = this.SupportFragmentManager.FindFragmentByTag("HardwareSummaryFragment")
                        as Fragments.Hardware.HardwareSummaryFragment;
                    if (hardwareSummaryFragment == null)
                    {
                        hardwareSummaryFragment = new Fragments.Hardware.HardwareSummaryFragment();
                        var hardwareSummaryTransaction =
                            this.SupportFragmentManager.BeginTransaction();
                        hardwareSummaryTransaction.Add(2131362528, hardwareSummaryFragment, "HardwareSummaryFragment");
                        hardwareSummaryTransaction.Commit();
                    }
                    UpdateHardwareSummaryViewerFragment();
                }

                CompletedVisitsTextView = FindViewById<TextView>(2131362042);
                AcceptedCalloutsTextView = FindViewById<TextView>(2131362041);
                BlockedItemsTextView = FindViewById<TextView>(2131362036);
                BlockedItemsLayout = FindViewById<LinearLayout>(2131362047);

                Bindings.Add(ViewModel.CollectionStats.SetBinding(()=>ViewModel.CollectionStats.CompletedVisits, this, ()=>CompletedVisitsTextView.Text).ConvertSourceToTarget(
                    completedVisits => $"{completedVisits}"));

                Bindings.Add(ViewModel.CollectionStats.SetBinding(()=>ViewModel.CollectionStats.AcceptedCallouts, this, ()=>AcceptedCalloutsTextView.Text).ConvertSourceToTarget(
                    acceptedCallouts => $"{acceptedCallouts}"));

                Bindings.Add(ViewModel.CollectionStats.SetBinding(()=>ViewModel.CollectionStats.BlockedItems, this, ()=>BlockedItemsTextView.Text).ConvertSourceToTarget(
                    blockedItems => $"{blockedItems}"));

                // BlockedItems drives two bindings: one sets the label text, and the other sets
                // the layout's visibility. A count of 0 hides the layout; 1 or more shows it.
                Bindings.Add(ViewModel.CollectionStats.SetBinding(()=>ViewModel.CollectionStats.BlockedItems, this, ()=>BlockedItemsLayout.Visibility).ConvertSourceToTarget(
                    blockedItems => blockedItems > 0 ? ViewStates.Visible : ViewStates.Gone));

                // The handler is attached only when GeofenceEvent has no subscribers at all. If a
                // handler is already attached, this instance does not subscribe.
                if (ApplicationManagerInstance.Instance.GeofenceEvent == null)
                {
                    ApplicationManagerInstance.Instance.GeofenceEvent += OnGeofenceEventTriggered;
                }

                SetGeofenceSiteAction();

                // The camera layout is loaded after all its containers above have been found.
                LoadCameraLayout();

                // The layout is applied from routeScreenConfiguration only after every view it may
                // rearrange has been looked up.
                SetLayout(routeScreenConfiguration);
                // Back presses are routed to DoBack through the dispatcher, with this activity as
                // the lifecycle owner of the callback.
                OnBackPressedDispatcher.AddCallback(this, new SYNOLIO.Mobile.Client.Android.BackPressedCallback(DoBack, true));
            }
            catch (System.Exception ex)
            {
                // A setup failure is broadcast as a notification naming this method, and the
                // activity is then closed, rather than leaving a partly built screen open.
                Broadcast(new SYNOLIO.Mobile.Broadcast.Notification.NotificationMessage(ex, nameof(OnCreateActivity), null));
                CloseActivity(true);
            }
        }
    }
}
