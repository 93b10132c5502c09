/*
 * Drives the route screen's map and side panels: vehicle and work item markers, completion of
 * route items, highlighting of the closest work items, disposal sites, points of interest,
 * messages and several dialogs. Two map back ends are served, chosen by IsGoogleMapsEnabled: the
 * Google Maps path works through mapHelper and the routeItemMarkers and routeItemCircles lists,
 * and the other path works through guidedNavigationHelper. Most public entry points may be called
 * from background threads, so they post their view work with RunOnUiThread. Shared state such as
 * navigateRoute, LastNavigatedWorkItemId, disposalSites and pointsOfInterest links the
 * marker-click, navigation and completion paths. OnMapLoaded must run before the marker refreshes
 * and ShowTrackedMarkers can draw anything, because those paths check IsMapReady first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content.PM;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using SYNOLIO.Broadcast;
using SYNOLIO.GPSMatching;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Adapter.WorkItems;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Collection.Fragments;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Dialog;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Fragments.Hardware;
using SYNOLIO.Mobile.GarvoTra.Client.Android.MapEntity;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Util;
using SYNOLIO.Mobile.GarvoTra.Client.Collection;
using SYNOLIO.Mobile.GarvoTra.Client.Collection.Route;
using SYNOLIO.Mobile.GarvoTra.Client.HardwareIntegration.Controllers;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Android.Mvvm;
using SYNOLIO.Mobile.Client.Android.Util;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Mobile.Entity.Mapping;
using SYNOLIO.Mobile.Mapping.Android;
using Java.Lang;
using WebPortalComponent;
using Exception = System.Exception;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android
{
    public partial class CollectionRouteView : MvvmActionBarActivity<CollectionRouteController>, ICollectionRouteView, global::Android.Widget.AdapterView.IOnItemSelectedListener, global::Android.Views.View.IOnClickListener,
    IOnMapReadyCallback, SYNOLIO.Mobile.Client.Android.Widgets.MessageTickerFragment.IMessageTickerFragmentContext, Collection.Fragments.NavigationJumpListDialog.INavigationJumpListDialogContext, IHardwareSummaryFragmentContext, Collection.Fragments.ManualLiftDialog.IManualLiftDialogContext,
    Dialog.ConfigureRouteScreenDialog.IConfigureRouteScreen, Dialog.RejectRouteDialog.IRejectRouteDialogContext, Dialog.StartWarningDialog.IAgreeWarningMessageContext, Dialog.UnacceptedGroupCalloutsDialog.IUnacceptedGroupCalloutsDialogContext, Dialog.StartRouteDialog.IConfirmStartRouteContext,
    Dialog.AgreeDialog.IAgreeContext, Collection.Fragments.POINavigationJumpListDialog.IPOINavigationJumpListDialogContext, Dialog.SelectableListDialog.ISelectableListDialogContext, Dialog.SerialNumberDialog.ISerialNumberDialogContext
    {
        #region public methods

        /// <summary>
        /// Redraws markers for the visible map area, but only once the map is ready and googleMap
        /// exists. Any exception caught here is broadcast as a NotificationMessage tagged with this
        /// method's name and is not rethrown.
        /// </summary>
        public void RefreshVisibleMapMarkers()
        {
            try
            {
                if (IsMapReady() && googleMap != null)
                {
                    RunOnUiThread(() =>
                    {
                        LogUiEvent();

                        var visibleBounds = googleMap.Projection.VisibleRegion.LatLngBounds;

                        RefreshMarkersForVisibleLocation();
                    });
                }
            }
            catch (Exception ex)
            {
                Broadcast(new NotificationMessage(ex, nameof(RefreshVisibleMapMarkers)));
            }
        }

        /// <summary>
        /// Runs after the map has loaded. It first restores navigation to the last navigated work
        /// item when a route calculation is needed, then draws every marker group in a fixed order
        /// and finally hides the loading text.
        /// </summary>
        public void OnMapLoaded()
        {
            if (IsRouteCalculationRequired() && LastNavigatedWorkItemId > 0)
            {
                var workItem = ViewModel.PresentedWorkItems.FirstOrDefault(p => p.WorkItemId == LastNavigatedWorkItemId);

                // If the remembered work item is no longer among the presented items, its id is
                // reset to 0. Later checks, such as the one in Complete, then no longer match it.
                if (workItem != null)
                    NavigateToWorkItem(workItem, cameFromAdapter: false);
                else
                    LastNavigatedWorkItemId = 0;
            }

            UpdateVehiclePosition();

            RefreshLiftEventMarkers();

            RefreshDisposalSiteMarkers();

            RefreshPointOfInterestMarkers();

            HandleTrackingStatus();

            // Zooming is re-enabled only after the vehicle, lift event, disposal site and point of
            // interest markers and the tracking status are in place, and before the work item
            // markers are refreshed.
            suppressMapZoom = false;

            RefreshMapMarkersForMapWorkItems();

            SetSiteAreaRoute(ViewModel.SelectedWorkItem as IRouteItemEntity);

            // The loading label is hidden last, so it stays visible while the markers above are
            // being drawn.
            FindViewById<TextView>(Resource.Id.collectionMapLoadingRoute).Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Moves the vehicle marker (a blue SVG arrow) to the current position and, while tracking
        /// is on, moves the camera. It returns without drawing anything unless both latitude and
        /// longitude are known.
        /// </summary>
        public void ShowTrackedMarkers()
        {
            if (!CurrentLatitude.HasValue || !CurrentLongitude.HasValue)
                return;

            LogUiEvent();

            vehicleMarker.MarkerOptions.Color = MapColor.Blue;
            vehicleMarker.MarkerOptions.IconType = MarkerIconType.SvgIcon;
            vehicleMarker.MarkerOptions.Icon = MarkerIcon.MobileArrow;
            vehicleMarker.MapCoordinate = new GPSCoordinate(CurrentLatitude.Value, CurrentLongitude.Value);

            mapHelper.UpdateMarker(vehicleMarker);

            // A navigation route with exactly two waypoints that ends at a point of interest or
            // disposal site marker counts as active site navigation. In that case both tracking
            // branches below are skipped and the camera is not moved.
            var isFromDisposalSiteOrPointOfInterest = navigateRoute is {Waypoints.Count: 2}
            && (navigateRoute.Waypoints.Last() is PointOfInterestMapMarker || navigateRoute.Waypoints.Last() is DisposalSupplierSiteMapMarker);

            // VehicleAndSite mode uses the parameterless ZoomOnMap; the branch below handles every
            // other tracking mode.
            if (trackingEnabled && ViewModel.Route.TrackingMode == TrackingMode.VehicleAndSite && !isFromDisposalSiteOrPointOfInterest)
                ZoomOnMap();
            else if (trackingEnabled && !isFromDisposalSiteOrPointOfInterest)
            {
                IMarker workItemMarker = null;

                if (ViewModel.SelectedWorkItem != null)
                {
                    workItemMarker = FindMapMarkerById(ViewModel.SelectedWorkItem.WorkItemId, ViewModel.SelectedWorkItem.WorkItemType);
                }

                // When the selected route item has no marker yet, one is added and the lookup is
                // repeated, so the camera can still frame the selected item.
                if (workItemMarker == null && ViewModel.SelectedWorkItem is IRouteItemEntity selectedRouteItem)
                {
                    AddMarkerForItem(selectedRouteItem);
                    workItemMarker = FindMapMarkerById(ViewModel.SelectedWorkItem.WorkItemId, ViewModel.SelectedWorkItem.WorkItemType);
                }

                // show selected work item if there is any, else zoom to the vehicle position
                // selected work item always has priority
                var zoomToVehiclePosition = workItemMarker == null || Route.TrackingMode == TrackingMode.VehicleOnly;
                // For example, in VehicleOnly mode with a selected item that has a marker, the
                // camera zooms to the vehicle but still receives the marker and true for the third
                // argument.
                ZoomOnMap(workItemMarker, zoomToVehiclePosition, workItemMarker != null, GetSiteAreaItemMarker(ViewModel.SelectedWorkItem as IRouteItemEntity));
            }
        }

        /// <summary>
        /// Dismisses the zoom buttons popup if it is showing, then refreshes the fixed GPS icon and
        /// applies the tracking status.
        /// </summary>
        public void RefreshTracking()
        {
            LogUiEvent();
            if (zoomButtonsPopupWindow != null && zoomButtonsPopupWindow.IsShowing)
            {
                zoomButtonsPopupWindow.Dismiss();
            }
            RefreshFixedGpsIcon();
            HandleTrackingStatus();
        }

        /// <summary>
        /// On the Google Maps path, the location check runs under mappingLock, and the map-ready
        /// check is repeated inside the UI-thread action before the markers are drawn. On the other
        /// path, the current location is copied into a location object for guidedNavigationHelper.
        /// </summary>
        public void UpdateVehiclePosition()
        {
            if (IsGoogleMapsEnabled)
            {
                lock (mappingLock)
                {
                    if (IsCurrentLocationValid())
                    {
                        RunOnUiThread(() =>
                        {
                            LogUiEvent();

                            if (IsMapReady())
                                ShowTrackedMarkers();
                        });
                    }
                }
            }
            else if (guidedNavigationHelper != null && IsCurrentLocationValid())
            {
                // A missing bearing is sent as 0; the other fields come straight from
                // locationSettings.
                WebPortalComponent.Location location = new WebPortalComponent.Location
                {
                    Bearing = locationSettings.CurrentBearing ?? 0,
                    Lat = locationSettings.CurrentPosition.Lat,
                    Lng = locationSettings.CurrentPosition.Lng,
                    Speed = locationSettings.CurrentSpeed,
                    Accuracy = locationSettings.Precision,
                    TimeStamp = locationSettings.TimeStampUTC
                };

                guidedNavigationHelper.UpdateLocation(location);
            }
        }

        #endregion public methods

        #region private methods

        /// <summary>
        /// Handles a tap on a Google Maps marker. A route item marker selects its work item, any
        /// other marker clears the selection, and a disposal site marker also raises the disposal
        /// site selection.
        /// </summary>
        private void OnMarkerClick(object sender, IMarker marker)
        {
            HideMapMarkerInfoWindow();

            if (marker is RouteItemEntityMapMarker routeItemMarker) // normal stop marker has been selected
            {
                // The first match uses the composite id "RouteItemEntityMapMarker_{WorkItemId}"
                // plus the type, so work item 42 matches the MarkerId
                // "RouteItemEntityMapMarker_42". If nothing matches, the marker's parent id and
                // parent type are tried instead.
                var workItem = ViewModel.WorkItems.FirstOrDefault(x => $"{nameof(RouteItemEntityMapMarker)}_{x.WorkItemId}".Equals(routeItemMarker.MarkerId)
                    && x.WorkItemType.Equals(routeItemMarker.MarkerType))
                    ?? ViewModel.WorkItems.FirstOrDefault(x => x.WorkItemId.Equals(routeItemMarker.ParentMarkerId)
                    && x.WorkItemType.Equals(routeItemMarker.ParentMarkerType));

                // ManualInteraction is raised only for a real match. The selection below is
                // assigned even when it is null, which clears it.
                if (workItem != null)
                {
                    ManualInteraction?.Invoke();
                    isMarkerTapSelection = true;
                }

                ViewModel.SelectedWorkItem = workItem;

                // In portrait mode, list refreshes are disabled and the tapped item is kept in
                // selectedRouteItem.
                if (!IsLandscapeMode)
                {
                    IsRefreshListDisabled = true;
                    selectedRouteItem = workItem;
                }
            }
            else
            {
                ViewModel.SelectedWorkItem = null;
            }

            // The turn-by-turn control is shown only when the site has valid coordinates and
            // navigation is enabled.
            if (marker is DisposalSupplierSiteMapMarker DisposalSiteMarker) // disposal site marker has been selected
            {
                var disposalSite = disposalSites.FirstOrDefault(x => x.GetId() == DisposalSiteMarker.GetId());

                if (disposalSite != null)
                {
                    SelectedDisposalSiteChanged?.Invoke(disposalSite);
                    SetTurnByTurnVisibility(disposalSite.HasValidCoordinates && enableNavigation);
                }
            }
        }

        /// <summary>
        /// Guided navigation reports markers by string id, so work items are matched on
        /// MarkerGuid.ToString(). When no item matches, the selection is cleared.
        /// </summary>
        private void OnGuidedNavigationWorkItemMarkerClicked(string markerId)
        {
            HideMapMarkerInfoWindow();

            var workItem = ViewModel.WorkItems.FirstOrDefault(x => x.MarkerGuid.ToString() == markerId);

            ViewModel.SelectedWorkItem = workItem;
        }

        /// <summary>
        /// Runs on the UI thread and ignores a null item. If the completed item is the last
        /// navigated one, the navigation route is cleared before the marker is updated on the
        /// active map back end.
        /// </summary>
        public void Complete(CompletedRouteItem routeItem)
        {
            RunOnUiThread(() =>
            {
                LogUiEvent();

                if (routeItem == null)
                    return;

                if (routeItem.MarkerId == LastNavigatedWorkItemId)
                {
                    ClearNavigateRoute();
                }

                if (IsGoogleMapsEnabled)
                {
                    CompleteGoogleMapsRouteItem(routeItem);
                }
                else if (guidedNavigationHelper != null)
                {
                    CompleteGuidedNavigationRouteItem(routeItem);
                }
            });
        }

        /// <summary>
        /// Looks up the marker and circle by MarkerGuid. When found, each is removed from its
        /// tracking list and from the map, and a missing entry is skipped. Every entry in
        /// routeItemMarkers must be a RouteItemEntityMapMarker, because the cast in the lookup
        /// throws otherwise.
        /// </summary>
        private void CompleteGoogleMapsRouteItem(CompletedRouteItem routeItem)
        {
            if (IsMapReady() == false)
                return;

            var routeItemMarker = routeItemMarkers.FirstOrDefault(x => ((RouteItemEntityMapMarker) x).MarkerGuid == routeItem.MarkerGuid);
            var routeItemMatchingCircle = routeItemCircles.FirstOrDefault(x => x.MarkerGuid == routeItem.MarkerGuid);

            if (routeItemMarker != null)
            {
                routeItemMarkers.Remove(routeItemMarker);
                mapHelper.RemoveMarker(routeItemMarker);
            }

            if (routeItemMatchingCircle != null)
            {
                routeItemCircles.Remove(routeItemMatchingCircle);
                mapHelper.RemoveCircle(routeItemMatchingCircle);
            }
        }

        /// <summary>
        /// Guided navigation keeps completed markers on the map and turns them grey instead of
        /// removing them. Nothing happens if the helper has no marker for the item's MarkerGuid.
        /// </summary>
        private void CompleteGuidedNavigationRouteItem(CompletedRouteItem routeItem)
        {
            var externalOrder = guidedNavigationHelper.GetWorkItemMarkerById(routeItem.MarkerGuid.ToString());

            if (externalOrder == null)
                return;

            // set marker grey
            externalOrder.MarkerColor = "grey";

            // if routeItem is inside GPS matching range -> draw inside grey circle
            if(routeItem.GPSMatchingRangeStatus != GPSMatchingRangeStatusEnum.Outside)
            {
                externalOrder.Options.color = "grey";
            }

            // Called after both colour changes, so the refresh shows the marker and circle colours
            // together.
            guidedNavigationHelper.RefreshMarkers();
        }

        /// <summary>
        /// On the UI thread, the camera capture button is shown only on the Camera tab in Camera
        /// collection mode. On other tabs the button is left as it is. The started-route menu
        /// items, disposal sites and points of interest are then refreshed.
        /// </summary>
        public void RefreshRoute()
        {
            RunOnUiThread(() =>
            {
                LogUiEvent();

                if (cameraContainer != null)
                {
                    if (ViewModel.SelectedTab.Equals(SelectedTab.Camera))
                        cameraCaptureButton.Visibility = (ViewModel.CollectionMode == CollectionMode.Camera).ToVisibility();
                }

                RefreshRouteStartedMenuItems();
                ShowOrHideDisposalSites();
                ShowOrHidePointsOfInterest();
            });
        }

        public void SetGuidedNavigationLogin(GuidedNavigationLogin login)
        {
            GuidedNavigationLogin = login;
        }

        /// <summary>
        /// Shows a confirm dialog that cannot be cancelled, with OK labelled as capturing serial
        /// numbers and Cancel as skipping, and returns the dialog's result.
        /// </summary>
        public async Task<bool> ShowShreddingDialog()
        {
            var dialog = CustomConfirmDialog.NewInstance(string.Empty, Resources.GetString(Resource.String.dialogShreddingMessage), true);

            dialog.Cancelable = false;
            dialog.OkButtonText = Resources.GetString(Resource.String.dialogSerialNumbersCapture);
            dialog.CancelButtonText = Resources.GetString(Resource.String.dialogSerialNumbersSkip);

            return await dialog.ShowDialog(SupportFragmentManager);
        }

        /// <summary>
        /// The highlight threshold is the GPS matching maximum range when GPS matching is on and a
        /// range is set; otherwise it is the configured proximity highlight distance. A threshold
        /// of 0 or less disables highlighting and the method returns false.
        /// </summary>
        public bool HasClosestWorkItemsChanged()
        {
            int highlightDistance;

            if (Route.GPSMatchingEnabled && Route.GPSMatchingMaximumRange != null)
                highlightDistance = (int)Route.GPSMatchingMaximumRange;
            else
                highlightDistance = GarvoTraConfigurationCollection.Instance.CollectionRouteProximityHighlightDistanceMeters;

            bool hasChanged = false;

            if (highlightDistance > 0 && WorkItemsListView != null)
            {
                WorkItemListAdapter adapter = workItemListAdapter;

                // Items with unknown proximity sort last because null counts as double.MaxValue.
                IWorkItemEntity[] orderedWorkItems = ViewModel.PresentedWorkItems.SafeCopy()
                                                                                    .OrderBy(x => x.ProximityMeters ?? double.MaxValue)
                                                                                    .ToArray();

                IWorkItemEntity closestItem = orderedWorkItems.FirstOrDefault();
                // The second closest item is the first item that is a different object from the
                // closest one.
                IWorkItemEntity secondClosestItem = orderedWorkItems.FirstOrDefault(x => x != closestItem);

                // If the closest pair is unchanged, the adapter is left alone and false is
                // returned.
                bool workItemsChanged = adapter.ClosestWorkItem != closestItem || adapter.SecondClosestWorkItem != secondClosestItem;

                // A changed pair is cleared first, then each item is set only if it lies strictly
                // inside the threshold. For example, with a threshold of 25 and items at 12 m and
                // 30 m, only the 12 m item is highlighted and the result is true. With items at 40
                // m and 50 m, both adapter fields end up null and the result is false.
                if (workItemsChanged)
                {
                    adapter.ClosestWorkItem = null;
                    adapter.SecondClosestWorkItem = null;

                    if (secondClosestItem != null && (secondClosestItem.ProximityMeters ?? int.MaxValue) < highlightDistance)
                    {
                        adapter.SecondClosestWorkItem = secondClosestItem;
                        hasChanged = true;
                    }

                    if (closestItem != null && (closestItem.ProximityMeters ?? int.MaxValue) < highlightDistance)
                    {
                        adapter.ClosestWorkItem = closestItem;
                        hasChanged = true;
                    }
                }
            }

            return hasChanged;
        }

        /// <summary>
        /// On the UI thread, asks the list adapter to select its list item again so the highlighted
        /// rows are shown.
        /// </summary>
        public void HighlightClosestWorkItems()
        {
            RunOnUiThread(() =>
            {
                LogUiEvent();

                // ensure highlighted work items are displayed
                WorkItemListAdapter adapter = workItemListAdapter;
                adapter.ManuallySelectListViewItem();
            });
        }

        /// <summary>
        /// The sites are always stored, but markers are redrawn only when map functionality is
        /// enabled for routes and the caller requests a refresh.
        /// </summary>
        public void SetDisposalSites(IList<DisposalSupplierSiteEntity> sites, bool isRefreshDisposalSiteMarkers)
        {
            this.disposalSites = sites;

            if (GarvoTraConfigurationCollection.Instance.IsMapFunctionalityEnabledOnRoutes && isRefreshDisposalSiteMarkers)
                RefreshDisposalSiteMarkers();
        }

        /// <summary>
        /// Same rule as for disposal sites: the points of interest are always stored, and markers
        /// are redrawn only when map functionality is enabled and the caller requests it.
        /// </summary>
        public void SetPointsOfInterest(IList<PointOfInterestEntity> pointsOfInterest, bool isRefreshPointOfInterestMarkers)
        {
            this.pointsOfInterest = pointsOfInterest;

            if (GarvoTraConfigurationCollection.Instance.IsMapFunctionalityEnabledOnRoutes && isRefreshPointOfInterestMarkers)
                RefreshPointOfInterestMarkers();
        }

        /// <summary>
        /// Only the Google Maps path does anything here. A marker is built from the stored site to
        /// identify it on the map, and an unknown id does nothing.
        /// </summary>
        public void HideDisposalSite(int disposalSiteId)
        {
            if (IsGoogleMapsEnabled)
            {
                var disposalSite = disposalSites.FirstOrDefault(ds => ds.GetId() == disposalSiteId);

                if (disposalSite != null)
                {
                    DisposalSupplierSiteMapMarker disposalSiteMarker = new DisposalSupplierSiteMapMarker(disposalSite);

                    // The navigation route is cleared when it has two waypoints and its last
                    // waypoint is a disposal site marker.
                    if (navigateRoute?.Waypoints.Count == 2
                        && navigateRoute.Waypoints?.Last() is DisposalSupplierSiteMapMarker
                        && disposalSiteMarker.GetId() == disposalSiteId)
                    {
                        ClearNavigateRoute();
                    }

                    if (IsMapReady())
                        mapHelper.HideMarker(disposalSiteMarker);
                }
            }
        }

        public void CancelRouteVisitComplete(int routeVisitId)
        {
            EndModalDialog.Invoke();
        }

        public void TickerClick()
        {
            MessageTickerClick?.Invoke();
        }

        /// <summary>
        /// In portrait mode the map tab is opened first, and the site is then looked up by
        /// SupplierSiteId. Google Maps requests an in-app route and shows the turn-by-turn control
        /// when allowed; otherwise, external turn-by-turn navigation starts. The jump list is
        /// closed even when no site matches.
        /// </summary>
        public async void NavigateToDisposalSite(int disposalSiteId)
        {
            if (!IsLandscapeMode)
                await DoOperationOnMapTabClicked();

            var disposalSite = disposalSites.FirstOrDefault(x => x.SupplierSiteId == disposalSiteId);

            if (disposalSite != null)
            {
                SelectedDisposalSiteChanged?.Invoke(disposalSite);
                if (IsGoogleMapsEnabled)
                {
                    RequestNavigationToDisposalSite?.Invoke(disposalSite);
                    SetTurnByTurnVisibility(disposalSite.HasValidCoordinates && enableNavigation);
                }
                else
                    StartTurnByTurnNavigation?.Invoke();
            }

            EndNavigationJumpListUI.Invoke();
        }

        /// <summary>
        /// When openOnDefault is true, POI turn-by-turn navigation starts even while Google Maps is
        /// enabled. The jump list is closed whether or not the point of interest is found.
        /// </summary>
        public void NavigateToPointOfInterest(int poiId, bool openOnDefault)
        {
            PointOfInterestEntity pointOfInterest = pointsOfInterest.FirstOrDefault(x => x.GetId() == poiId);

            if (pointOfInterest != null)
            {
                SelectedPointOfInterestChanged?.Invoke(pointOfInterest);
                if (IsGoogleMapsEnabled && !openOnDefault)
                {
                    RequestNavigationToPointOfInterest?.Invoke(pointOfInterest);
                    SetTurnByTurnVisibility(enableNavigation);
                }
                else
                    StartPOITurnByTurnNavigation?.Invoke();
            }

            EndNavigationJumpListUI.Invoke();
        }

        public void CloseJumpListUI()
        {
            EndNavigationJumpListUI.Invoke();
        }

        /// <summary>
        /// Sends a lift event viewer request for this route with no route visit id. If no handler
        /// is attached, an error toast is shown instead.
        /// </summary>
        public void MatchedClick()
        {
            if (RequestLiftEventViewerController != null)
            {
                RunOnUiThread(() =>
                {
                    LogUiEvent();

                    LiftEventViewerControllerRequest request = new LiftEventViewerControllerRequest()
                    {
                        RouteVisitId = null, Route = Route
                    };

                    RequestLiftEventViewerController.Invoke(request);
                });
            }
            else
            {
                ShowToast("Could not open matched lifts for route", IToastDuration.Long, IToastType.Error);
            }
        }

        public void UnMatchedClick()
        {
            ShowUnMatchedLiftEvents?.Invoke();
        }

        /// <summary>
        /// The list is assigned inside the same UI-thread action that refreshes the ticker, so the
        /// ticker always reads the new list.
        /// </summary>
        public void SetMessages(IList<RouteMessageEntity> messages)
        {
            RunOnUiThread(() =>
            {
                this.messages = messages;

                //ensures messages are added before trying to show ticker (issues with multithreading), activity after getting messages from web portal
                RefreshMessageTicker();
            });
        }

        /// <summary>
        /// The unread count is stored before the messages menu item is refreshed, because the
        /// refresh reads it from messageSettings.
        /// </summary>
        public void SetMessagesUnreadCount(int unreadCount)
        {
            RunOnUiThread(() =>
            {
                messageSettings.UnreadMessageCount = unreadCount;
                RefreshMessagesMenuItem();
            });
        }

        /// <summary>
        /// The flag dialog is created and shown on the UI thread because callers may run on other
        /// threads.
        /// </summary>
        public void ShowRouteItemFlags(IRouteItemEntity routeItem)
        {
            RunOnUiThread(() =>
            {
                RouteItemFlagDialog flagDialog = RouteItemFlagDialog.NewInstance(this, routeItem);

                flagDialog.Show(SupportFragmentManager, "SHOW_ROUTE_ITEM_FLAGS");
            });
        }

        /// <summary>
        /// Both jump-list dialogs use the tag "NAVIGATION_JUMP"; this one receives the stored
        /// disposal sites.
        /// </summary>
        public void ShowNavigationJumpListUI()
        {
            var dialog = NavigationJumpListDialog.NewInstance(this, disposalSites);
            dialog.Show(SupportFragmentManager, "NAVIGATION_JUMP");
        }

        public void ShowPOINavigationJumpListUI()
        {
            var dialog = POINavigationJumpListDialog.NewInstance(this);
            dialog.Show(SupportFragmentManager, "NAVIGATION_JUMP");
        }

        #endregion private methods
    }
}
