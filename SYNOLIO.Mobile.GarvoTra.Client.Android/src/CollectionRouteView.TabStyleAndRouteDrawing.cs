/*
 * Styles the route screen's tab bar and keeps the map overlays in step with the view model: the
 * route polyline, the site-area line, route item, customer site, lift event and disposal site
 * markers, and GPS matching circles. Two map back ends are handled. With Google Maps enabled,
 * overlays go through mapHelper and are tracked in the activity's marker and circle lists so they
 * can be removed later. Otherwise, markers are handed as ExternalOrder objects to
 * guidedNavigationHelper, which needs RefreshMarkers to show changes. Drawing methods take
 * mappingLock, and several post their work to the UI thread. Tab selection goes from
 * SetSelectedFilterButton to the view model, and SetTabStyle then resets and highlights the tab
 * colours.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using System.Text;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using AndroidX.AppCompat.App;
using AndroidX.Core.Content;
using AndroidX.Core.App;
using AndroidX.ViewPager.Widget;

using SYNOLIO.Broadcast;
using SYNOLIO.GPSMatching;
using SYNOLIO.Location;
using SYNOLIO.Mobile.GarvoTra.Client.Collection.Route;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Collection.Fragments;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Dialog;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Fragments.Hardware;
using SYNOLIO.Mobile.GarvoTra.Client.Android.MapEntity;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client.Android;
using SYNOLIO.Mobile.Client.Android.Mvvm;
using SYNOLIO.Mobile.Entity.Mapping;

using AndroidX.RecyclerView.Widget;


using Microsoft.Maui.ApplicationModel;



namespace SYNOLIO.Mobile.GarvoTra.Client.Android
{
    public partial class CollectionRouteView : MvvmActionBarActivity<CollectionRouteController>, ICollectionRouteView, NavigationJumpListDialog.INavigationJumpListDialogContext, IHardwareSummaryFragmentContext, ManualLiftDialog.IManualLiftDialogContext, Dialog.ConfigureRouteScreenDialog.IConfigureRouteScreen, Dialog.RejectRouteDialog.IRejectRouteDialogContext, Dialog.StartWarningDialog.IAgreeWarningMessageContext, Dialog.UnacceptedGroupCalloutsDialog.IUnacceptedGroupCalloutsDialogContext, Dialog.StartRouteDialog.IConfirmStartRouteContext, Dialog.AgreeDialog.IAgreeContext, POINavigationJumpListDialog.IPOINavigationJumpListDialogContext, Dialog.SelectableListDialog.ISelectableListDialogContext, Dialog.SerialNumberDialog.ISerialNumberDialogContext
    {
        /// <summary>
        /// Recolours the tab bar in two passes. The first switch resets the tabs in the selected
        /// group to their unselected look, and the second switch highlights only the chosen tab.
        /// None changes nothing.
        /// </summary>
        private void SetTabStyle(SelectedTab selection)
        {
            // For a list tab, all filter tabs are reset, plus Home, Map and Camera in portrait.
            // For Map, Camera or any other value, only Home (portrait only), Map and Camera are
            // reset, so the filter tabs keep whatever style they had.
            switch (selection) {
                case SelectedTab.None:
                    break;
                case SelectedTab.Pending:
                case SelectedTab.Queued:
                case SelectedTab.Callout:
                case SelectedTab.Exclusion:
                    // Proximity-ordered routes use a different pending icon. The same choice is
                    // repeated in the highlight pass so the icon stays the same when the tab is
                    // selected.
                    var pendingImage = Route.IsProximityOrderedVisits
                        ? Resource.Drawable.tab_proximity_pending
                        : Resource.Drawable.tab_pending;
                    SetBackgroundAndForeGroundOfTab(FilterPendingLayout, FilterPendingImage, pendingImage, Resource.Color.sidebar_text, FilterPendingCount, Resource.Color.main_text);
                    SetBackgroundAndForeGroundOfTab(FilterQueuedLayout, FilterQueuedImage, Resource.Drawable.tab_queued, Resource.Color.sidebar_text, FilterQueuedCount, Resource.Color.main_text);
                    SetBackgroundAndForeGroundOfTab(FilterCalloutLayout, FilterCalloutImage, Resource.Drawable.tab_callout, Resource.Color.sidebar_text, FilterCalloutCount, Resource.Color.main_text);
                    // The exclusion tab is only restyled while it is shown. A hidden exclusion tab
                    // keeps its previous colours.
                    if (FilterExclusionLayout?.Visibility == ViewStates.Visible)
                    {
                        SetBackgroundAndForeGroundOfTab(FilterExclusionLayout, FilterExclusionImage, Resource.Drawable.gray_link, Resource.Color.sidebar_text, FilterExclusionCount, Resource.Color.main_text);
                    }
                    // HomeTabLayout, FilterMapLayout and CameraTabLayout are only touched in
                    // portrait here. In landscape, their colours are left unchanged when a list
                    // tab is picked.
                    if (!IsLandscapeMode)
                    {
                        SetIconAndIconColor(HomeTabLayout, Resource.Drawable.footer_driver, Resource.Color.white);
                        HomeTabLayout.SetBackgroundColor(new Color(ContextCompat.GetColor(this, Resource.Color.dark_background)));
                        SetIconAndIconColor(FilterMapLayout, Resource.Drawable.footer_map, Resource.Color.white);
                        FilterMapLayout.SetBackgroundColor(new Color(ContextCompat.GetColor(this, Resource.Color.dark_background)));
                        SetIconAndIconColor(CameraTabLayout, Resource.Drawable.footer_camera, Resource.Color.white);
                        CameraTabLayout.SetBackgroundColor(new Color(ContextCompat.GetColor(this, Resource.Color.dark_background)));
                    }
                    break;
                default:
                    // In the default branch, only the Home tab depends on orientation. Map and
                    // Camera are reset in both orientations.
                    if (!IsLandscapeMode)
                    {
                        SetIconAndIconColor(HomeTabLayout, Resource.Drawable.footer_driver, Resource.Color.white);
                        HomeTabLayout.SetBackgroundColor(new Color(ContextCompat.GetColor(this, Resource.Color.dark_background)));
                    }
                    SetIconAndIconColor(FilterMapLayout, Resource.Drawable.footer_map, Resource.Color.white);
                    FilterMapLayout.SetBackgroundColor(new Color(ContextCompat.GetColor(this, Resource.Color.dark_background)));

                    SetIconAndIconColor(CameraTabLayout, Resource.Drawable.footer_camera, Resource.Color.white);
                    CameraTabLayout.SetBackgroundColor(new Color(ContextCompat.GetColor(this, Resource.Color.dark_background)));
                    break;
            }

            // Highlight pass: the selected filter tab gets a darkBlue background with white text
            // and count.
            switch (selection) {
                case SelectedTab.None:
                    break;
                case SelectedTab.Pending:
                    // In portrait, every list tab also marks the Home footer tab with
                    // pendingTabDarkBlue, because the lists sit under Home in that layout.
                    if (!IsLandscapeMode)
                    {
                        HomeTabLayout.SetBackgroundColor(new Color(ContextCompat.GetColor(this, Resource.Color.pendingTabDarkBlue)));
                    }
                    var tabPending = Route.IsProximityOrderedVisits
                        ? Resource.Drawable.tab_proximity_pending
                        : Resource.Drawable.tab_pending;
                    SetBackgroundAndForeGroundOfTab(FilterPendingLayout, FilterPendingImage, tabPending, Resource.Color.darkBlue, FilterPendingCount, Resource.Color.white);
                    break;
                case SelectedTab.Queued:
                    if (!IsLandscapeMode)
                    {
                        HomeTabLayout.SetBackgroundColor(new Color(ContextCompat.GetColor(this, Resource.Color.pendingTabDarkBlue)));
                    }
                    SetBackgroundAndForeGroundOfTab(FilterQueuedLayout, FilterQueuedImage, Resource.Drawable.tab_queued, Resource.Color.darkBlue, FilterQueuedCount, Resource.Color.white);
                    break;
                case SelectedTab.Callout:
                    if (!IsLandscapeMode)
                    {
                        HomeTabLayout.SetBackgroundColor(new Color(ContextCompat.GetColor(this, Resource.Color.pendingTabDarkBlue)));
                    }
                    SetBackgroundAndForeGroundOfTab(FilterCalloutLayout, FilterCalloutImage, Resource.Drawable.tab_callout, Resource.Color.darkBlue, FilterCalloutCount, Resource.Color.white);
                    break;
                case SelectedTab.Exclusion:
                    if (!IsLandscapeMode)
                    {
                        HomeTabLayout.SetBackgroundColor(new Color(ContextCompat.GetColor(this, Resource.Color.pendingTabDarkBlue)));
                    }
                    SetBackgroundAndForeGroundOfTab(FilterExclusionLayout, FilterExclusionImage, Resource.Drawable.gray_link, Resource.Color.darkBlue, FilterExclusionCount, Resource.Color.white);
                    break;
                case SelectedTab.Map:
                    // Map and Camera are set explicitly in both directions, so the tab that is not
                    // selected is darkened again even when the reset pass did not run for it.
                    FilterMapLayout.SetBackgroundColor(new Color(ContextCompat.GetColor(this, Resource.Color.pendingTabDarkBlue)));
                    CameraTabLayout.SetBackgroundColor(new Color(ContextCompat.GetColor(this, Resource.Color.dark_background)));
                    if (!IsLandscapeMode)
                    {
                        HomeTabLayout.SetBackgroundColor(new Color(ContextCompat.GetColor(this, Resource.Color.dark_background)));
                    }
                    break;
                case SelectedTab.Camera:
                    CameraTabLayout.SetBackgroundColor(new Color(ContextCompat.GetColor(this, Resource.Color.pendingTabDarkBlue)));
                    FilterMapLayout.SetBackgroundColor(new Color(ContextCompat.GetColor(this, Resource.Color.dark_background)));
                    if (!IsLandscapeMode)
                    {
                        HomeTabLayout.SetBackgroundColor(new Color(ContextCompat.GetColor(this, Resource.Color.dark_background)));
                    }
                    break;
            }
        }

        /// <summary>
        /// Routes a tab selection to the view model. In landscape, Map and Camera only switch
        /// ViewModel.SelectedSubTab, so the current list tab stays selected beside them. Every
        /// other tab goes through the async SetSelectedTab.
        /// </summary>
        public async Task SetSelectedFilterButton(SelectedTab selectedTab)
        {
            if (IsLandscapeMode)
            {
                switch (selectedTab)
                {
                    case SelectedTab.Map:                        
                        ViewModel.SelectedSubTab = SelectedSubTab.Map;
                        break;
                    case SelectedTab.Camera:
                        ViewModel.SelectedSubTab = SelectedSubTab.Camera;
                        break;
                    default:
                        {
                            await ViewModel.SetSelectedTab(selectedTab);
                            break;
                        }
                }
            }
            else
            {
                // In portrait, Map and Camera are full tabs, so every value goes through
                // SetSelectedTab.
                await ViewModel.SetSelectedTab(selectedTab);
            }
        }

        private void ShowCloseDialog()
        {
            // Shows the exit confirmation as a dialog fragment under a fixed tag on the support
            // fragment manager.
            AndroidX.Fragment.App.DialogFragment dialog = RouteExitConfirmDialog.NewInstance();
            dialog.Show(SupportFragmentManager, "RouteExitConfirmDialog");
        }

        private void ClearNavigateRoute()
        {
            // The line is only removed when Google Maps is in use and the map is ready. Otherwise
            // navigateRoute keeps its reference and stays eligible for removal on a later call.
            if (IsGoogleMapsEnabled && (navigateRoute != null) && IsMapReady())
            {
                mapHelper.RemoveRoute(navigateRoute);
                navigateRoute = null;
            }
            // Resets the last navigated item in every case, even when no line was removed, so the
            // next navigation target is treated as new.
            LastNavigatedWorkItemId = 0;
        }

        private void ClearSiteAreaRoute()
        {
            // Same guard as ClearNavigateRoute. siteAreaRoute is only nulled after it was actually
            // taken off the map.
            if (IsGoogleMapsEnabled && (siteAreaRoute != null) && IsMapReady())
            {
                mapHelper.RemoveRoute(siteAreaRoute);
                siteAreaRoute = null;
            }
        }

        /// <summary>
        /// Clear all the markers from the map.
        /// </summary>
        private void ClearMarkers()
        {
            if (IsGoogleMapsEnabled)
            {
                // When the map is not ready, the method returns before routeItemMarkers is
                // emptied, so those markers stay tracked for a later clear.
                if (!IsMapReady())
                {
                    return;
                }
                foreach (var marker in routeItemMarkers)
                {
                    mapHelper.RemoveMarker(marker);
                }
                routeItemMarkers.Clear();
                // Matching circles are only removed here while GPS matching is enabled on the
                // route.
                if (Route.GPSMatchingEnabled)
                {
                    ClearGPSMatchingRanges();
                }
            }
            else if (guidedNavigationHelper != null)
            {
                // The guided navigation back end only shows the change after RefreshMarkers, so
                // each clear is followed by a refresh.
                guidedNavigationHelper.ClearWorkItemMarkers();
                guidedNavigationHelper.RefreshMarkers();
            }
        }

        /// <summary>
        /// Clear the matching distance ranges from the map.
        /// </summary>
        private void ClearGPSMatchingRanges()
        {
            // Checks only that mapHelper exists, not IsMapReady, before removing the circles and
            // emptying routeItemCircles.
            if (IsGoogleMapsEnabled && mapHelper != null)
            {
                foreach (var range in routeItemCircles)
                {
                    mapHelper.RemoveCircle(range);
                }
                routeItemCircles.Clear();
            }
        }

        private void ClearDisposalSiteMarkers()
        {
            // Disposal site markers follow the same two-back-end pattern: remove each one via
            // mapHelper and empty the list, or clear them in guidedNavigationHelper and refresh.
            if (IsGoogleMapsEnabled && mapHelper != null)
            {
                foreach (var marker in disposalSiteMarkers)
                {
                    mapHelper.RemoveMarker(marker);
                }
                disposalSiteMarkers.Clear();
            }
            else if (guidedNavigationHelper != null)
            {
                guidedNavigationHelper.ClearDisposalSiteMarkers();
                guidedNavigationHelper.RefreshMarkers();
            }
        }

        private void ClearLiftEventMarkers()
        {
            // Lift event markers are cleared the same way. This is called at the start of
            // RefreshLiftEventMarkers, before new markers are added.
            if (IsGoogleMapsEnabled && mapHelper != null)
            {
                foreach (var marker in liftEventMarkers)
                {
                    mapHelper.RemoveMarker(marker);
                }
                liftEventMarkers.Clear();
            }
            else if (guidedNavigationHelper != null)
            {
                guidedNavigationHelper.ClearLiftEventMarkers();
                guidedNavigationHelper.RefreshMarkers();
            }
        }

        /// <summary>
        /// Return whether enough time has elapsed since last time the route was calculated on the map.
        /// Does NOT set the LastRouteCalculation time
        /// </summary>
        /// <returns>Return whether enough time has elapsed since last time the route was calculated on the map</returns>
        private bool IsRouteCalculationRequired()
        {
            // Measured in UTC seconds from proximitySettings.LastRouteCalculation, which
            // RedrawRoute sets only when it actually draws a route.
            var secondsElapsed = (DateTime.UtcNow - proximitySettings.LastRouteCalculation).TotalSeconds;
            // For example, with RouteCalculationUpdateFrequency 30, a route drawn 20 s ago gives
            // false and one drawn 30 s or more ago gives true.
            return secondsElapsed >= GarvoTraConfigurationCollection.Instance.RouteCalculationUpdateFrequency;
        }

        /// <summary>
        /// Build and redraw the route.
        /// </summary>
        private void RedrawRoute()
        {
            // Nothing is drawn unless the map is ready and map functionality is switched on for
            // routes in the configuration.
            if (IsMapReady() && GarvoTraConfigurationCollection.Instance.IsMapFunctionalityEnabledOnRoutes)
            {
                // The lock is held while RunOnUiThread is called. From a background thread,
                // Android posts the action, so the drawing runs later on the UI thread. When
                // already on the UI thread, it runs at once inside the lock.
                lock (mappingLock) {
                    RunOnUiThread(() => {
                        LogUiEvent(null, (int)UiEvent.RedrawRoute, "RedrawRoute");
                        // With no work items (null or empty), nothing happens and any existing
                        // mapRoute stays on the map.
                        if (ViewModel.WorkItems?.Count > 0)
                        {
                            // The previous route is kept so the new one can replace it in a single
                            // call, or so it can be removed if no new route can be drawn.
                            var oldRoute = mapRoute;
                            mapRoute = new Route(RouteMode.BestEffort, RouteMarkerMode.Hidden, MapColor.Default);
                            // When the current position is valid, the driver's location becomes
                            // the first waypoint and the route starts from where the vehicle is.
                            if (IsCurrentLocationValid())
                            {
                                mapRoute.Waypoints.Add(new RouteItemEntityMapMarker { Latitude = CurrentLatitude, Longitude = CurrentLongitude });
                            }

                            // Iterates over a snapshot copy of WorkItems, so changes to the view
                            // model collection during the loop do not affect this pass.
                            List<IWorkItemEntity> workItems = ViewModel.WorkItems.ToList();
                            foreach (var workItem in workItems.Where(x => x is IRouteItemEntity))
                            {
                                var routeItem = workItem as IRouteItemEntity;

                                // make sure we don't add queued items                    
                                if (!routeItem.QueuedByDriverTimestamp.HasValue)
                                {
                                    //workItem is a route item and it is not a callout route item or a callout that has been accepted by the user
                                    if (!routeItem.IsCallout || routeItem.IsCalloutAccepted)
                                    {
                                        // Waypoints keep the order of WorkItems. Only items with
                                        // valid coordinates are added, so stops without a position
                                        // are skipped.
                                        var routeItemMarker = new RouteItemEntityMapMarker(routeItem, false);
                                        if (routeItem.HasValidCoordinates)
                                        {
                                            mapRoute.Waypoints.Add(routeItemMarker);
                                        }
                                    }
                                }
                            }

                            // A polyline needs two points. For example, current location plus one
                            // stop gives 2 and is drawn. With no valid location and a single stop,
                            // the count is 1, and the old route is removed instead.
                            if (mapRoute.Waypoints.Count >= 2)
                            {
                                // The timestamp and the ProximitySettingsChanged event fire only
                                // when a route is actually drawn. This is the value
                                // IsRouteCalculationRequired measures from.
                                proximitySettings.LastRouteCalculation = DateTime.UtcNow;
                                ProximitySettingsChanged?.Invoke(proximitySettings);
                                if (oldRoute != null)
                                {
                                    // Replaces the old route in place when one exists, rather than
                                    // removing it and then adding the new one.
                                    mapHelper.ReplaceRoute(oldRoute, mapRoute, 1000);
                                }
                                else
                                {
                                    mapHelper.AddRoute(mapRoute);
                                }
                            }
                            else
                            {
                                if (oldRoute != null)
                                {
                                    mapHelper.RemoveRoute(oldRoute);
                                }
                                // Clears the field so the next redraw adds a fresh route instead
                                // of replacing one that is no longer on the map.
                                mapRoute = null;
                            }
                        }
                    });
                }
            }
        }
        /// <summary>
        /// Rebuilds every route item marker from scratch: it clears them, re-adds markers for
        /// pending items, customer sites and completed service stops, and may zoom to a selected
        /// trip item. Any exception is caught and broadcast as a notification rather than thrown.
        /// </summary>
        private void RefreshMarkersForVisibleLocation()
        {
            try
            {
                LogUiEvent(null, (int)UiEvent.RefreshMarkersForVisibleArea, "RefreshMarkersForVisibleLocation");
                if (IsMapReady())
                {
                    // remove all the markers
                    ClearMarkers();
                    // The lists are emptied again here because ClearMarkers empties them only on
                    // the Google Maps path. On the guided navigation path they would otherwise
                    // keep old entries.
                    routeItemMarkers.Clear();
                    routeItemCircles.Clear();

                    // OfType drops work items that are not route items. If WorkItems were null,
                    // this throws, and the exception goes to the catch below.
                    List<IRouteItemEntity> items = ViewModel.WorkItems.OfType<IRouteItemEntity>().ToList();
                    foreach (var routeItem in items.Where(x => x != null && x.HasValidCoordinates))
                    {
                        // Each call takes mappingLock itself. A work item marker also brings its
                        // GPS matching circle, depending on the conditions in AddMarkerForItem.
                        AddMarkerForItem(routeItem);
                    }

                    // Customer site markers are added in a second pass, only for items with valid
                    // site-area coordinates.
                    foreach (var routeItem in items.Where(x => x != null && x.HasValidCustomerSiteAreaCoordinates))
                    {
                        AddCustomerSiteMarker(routeItem);
                    }

                    //Add Completed Work items
                    if (Route.CompletedRouteItems != null)
                    {
                        // Only completed items whose stop type is a service stop get a completed
                        // marker. Other completed stops are left off the map.
                        var completedItems = Route.CompletedRouteItems.ToList();

                        foreach (var completedRouteItem in completedItems.Where(cri => cri.IsServiceRouteStopType))
                        {
                            AddMarkerForCompletedItem(completedRouteItem);
                        }
                    }

                    // Zooming runs after all markers have been re-added. It applies only to trip
                    // begin and trip end items, and is skipped if no matching marker is found.
                    if (ViewModel.SelectedWorkItem != null)
                    {
                        switch (ViewModel.SelectedWorkItem.WorkItemType)
                        {
                            case WorkItemType.TripBegin:
                            case WorkItemType.TripEnd:

                                var tripMarker = FindMapMarkerById(ViewModel.SelectedWorkItem.WorkItemId, ViewModel.SelectedWorkItem.WorkItemType);
                                if (tripMarker != null)
                                {
                                    ZoomOnMap(tripMarker, false);
                                }
                                break;
                        }
                    }
                    // The loading label is hidden only after a successful rebuild with the map
                    // ready. If the map is not ready or an exception occurs, it stays visible.
                    FindViewById<TextView>(Resource.Id.MapLoadingTextView).Visibility = ViewStates.Gone;
                }
            }
            catch (Exception e)
            {
                // Errors are reported through the broadcast channel with the exception attached,
                // so a failed refresh does not crash the activity.
                Broadcast(new SYNOLIO.Mobile.Broadcast.Notification.NotificationMessage("Error when trying to refresh map markers", e));
            }
        }

        /// <summary>
        /// Order matters: PrepareForClose runs first, then the optional PauseRoute event, then the
        /// Close event. Callers that have already paused the route pass false to skip the pause
        /// event.
        /// </summary>
        public void CloseActivity(bool isPauseEventRequired = true)
        {
            PrepareForClose();
            if (isPauseEventRequired)
            {
                PauseRoute?.Invoke();
            }
            if(Close != null)
            {
                Close();
            }
        }
        public bool IsProximitySortEnabled()
        {
            try
            {
                var memInfo = new ActivityManager.MemoryInfo();
                var activityManager = GetSystemService(ActivityService) as ActivityManager;
                activityManager.GetMemoryInfo(memInfo);
                // Total device memory is converted from bytes to MB. For example, 2147483648 bytes
                // / 1048576 = 2048 MB, which meets the 1800 threshold, while 1.5 GB (1536 MB) does
                // not.
                var totalMemory = memInfo.TotalMem / 1048576L; //convert to MB
                // The memory query runs before this check, so a failing query returns false
                // through the catch even on routes without proximity ordering.
                if (!Route.IsProximityOrderedVisits)
                {
                    return false;
                }
                // Needs all three: at least 1800 MB, a positive proximity frequency, and a
                // positive full-sort interval count. Zero in either setting turns proximity
                // sorting off.
                return totalMemory >= 1800 && GarvoTraConfigurationCollection.Instance.CollectionRouteProximityFrequency > 0 && GarvoTraConfigurationCollection.Instance.CollectionRouteProximityFullSortIntervals > 0;
            }
            catch (Exception)
            {
                // Any failure, such as a missing activity manager, disables proximity sorting
                // instead of throwing.
                return false;
            }
        }
        private void RefreshLiftEventMarkers()
        {
            // The lock wraps only the call to RunOnUiThread. The clearing and re-adding happen
            // inside the UI-thread action.
            lock (mappingLock)
            {
                RunOnUiThread(() =>
                {
                    LogUiEvent(null, (int)UiEvent.RefreshMarkersForLiftEvents, "RefreshLiftEventMarkers");
                    // Clears first so markers from an earlier refresh are not doubled when the
                    // current liftEvents are added.
                    ClearLiftEventMarkers();
                    // When the map is ready, each lift gets a LiftEventMapMarker, tracked in
                    // liftEventMarkers so ClearLiftEventMarkers can remove it later.
                    if (IsMapReady())
                    {
                        // add all the lift event markers
                        foreach (var lift in liftEvents)
                        {
                            LiftEventMapMarker marker = new LiftEventMapMarker(lift);
                            liftEventMarkers.Add(marker);
                            mapHelper.AddMarker(marker);
                        }
                    }
                    else if (guidedNavigationHelper != null)
                    {
                        // Guided navigation path: lifts with invalid coordinates are skipped, and
                        // RefreshMarkers runs once after the whole loop rather than once per
                        // marker.
                        foreach (var lift in liftEvents)
                        {
                            if (CoordinateHelper.ValidateCoordinate(lift.Latitude, lift.Longitude))
                            {
                                // The popup joins label/value pairs with <br>: an optional
                                // collection time, always the net weight, and an optional tag. For
                                // example, time 10:15, weight 120 and no tag gives two lines.
                                StringBuilder popupText = new StringBuilder();
                                if (lift.CollectionTimeStamp != null)
                                {
                                    popupText.Append(this.Resources.GetString(Resource.String.stringLiftEventCollectionTimeStamp) + ": " +
                                        lift.CollectionTimeStamp.Value.ToShortTimeString() + "<br>");
                                }
                                popupText.Append(this.Resources.GetString(Resource.String.stringLiftEventWeightLabel) + ": " +
                                    lift.NetWeight.ToString() + "<br>");
                                if (!string.IsNullOrWhiteSpace(lift.Tag))
                                {
                                    popupText.Append(this.Resources.GetString(Resource.String.stringLiftEventFilter) + ": " +
                                        lift.Tag + "<br>");
                                }

                                // The lift's ExportReference is the marker id. Circles are green
                                // for matched lifts and red otherwise, at size level 2.
                                WebPortalComponent.ExternalOrder externalOrder = new WebPortalComponent.ExternalOrder
                                {
                                    Id = lift.ExportReference,
                                    Lat = lift.Latitude,
                                    Lng = lift.Longitude,
                                    MarkerText = string.Empty,
                                    MarkerShape = WebPortalComponent.EMarkerShape.CIRCLE,
                                    MarkerColor = lift.IsMatched ? "green" : "red",
                                    MarkerSizeLevel = 2,
                                    Options = new WebPortalComponent.CirclePathOption(),
                                    PopupOptions =
                                        new WebPortalComponent.PopupOptions()
                                        {
                                            OnHover = false,
                                            closeOnClick = true,
                                            autoClose = true,
                                        },
                                    PopupText = popupText.ToString()
                                };
                                guidedNavigationHelper.AddLiftEventMarker(externalOrder);
                            }
                        }
                        guidedNavigationHelper.RefreshMarkers();
                    }
                });
            }
        }
        /// <summary>
        /// Add a customer site area marker.
        /// </summary>
        /// <param name="routeItem">The route item information.</param>
        private void AddCustomerSiteMarker(IRouteItemEntity routeItem)
        {
            // All marker additions share mappingLock with the redraw and refresh methods, so list
            // and map updates from different callers do not interleave.
            lock (mappingLock)
            {
                // Only drawn through mapHelper. On the guided navigation path, customer site
                // markers are not added by this method.
                if (routeItem.HasValidCustomerSiteAreaCoordinates && IsMapReady())
                {
                    // add the marker
                    var marker = RouteItemEntityMapMarker.CreateCustomerSiteAreaMarker(routeItem);
                    mapHelper.AddMarker(marker);
                    // Stored in routeItemMarkers with the item markers, so ClearMarkers also
                    // removes site markers.
                    routeItemMarkers.Add(marker);
                    LogUiEvent("Adding customer site marker", (int)UiEvent.AddCustomerSiteMarker, "AddCustomerSiteMarker");
                    // only show a circle for the GPS matching range if GPS matching is enabled
                    AddGPSMatchingRangeForItem(routeItem, false);
                }
            }
        }
        /// <summary>
        /// Shows a dashed, straight, light-blue line between an item's customer site area and its
        /// own position. Passing null, or an item without valid site-area coordinates, only removes
        /// the previous line.
        /// </summary>
        private void SetSiteAreaRoute(IRouteItemEntity routeItem)
        {
            lock (mappingLock)
            {
                // The old line is always cleared first, so at most one site-area line is tracked
                // at a time.
                ClearSiteAreaRoute();
                if (routeItem != null && routeItem.HasValidCustomerSiteAreaCoordinates && IsMapReady())
                {
                    // Straight mode with hidden waypoint markers: the line links the two points
                    // directly and adds no markers of its own.
                    siteAreaRoute = new Route(RouteMode.Straight, RouteMarkerMode.Hidden, MapColor.LightBlue, RoutePolylineStyle.Dashed);
                    siteAreaRoute.Waypoints.Add(new RouteItemEntityMapMarker { Latitude = routeItem.CustomerSiteAreaLatitude, Longitude = routeItem.CustomerSiteAreaLongitude });
                    siteAreaRoute.Waypoints.Add(new RouteItemEntityMapMarker { Latitude = routeItem.Latitude, Longitude = routeItem.Longitude });
                    // The site-area point is the first waypoint and the item position is the
                    // second.
                    mapHelper.AddRoute(siteAreaRoute, true);
                }
            }
        }
        /// <summary>
        /// Add a marker for the given route item. This is assumed to have coordinates.
        /// </summary>
        /// <param name="routeItem">The route item information.</param>
        private void AddMarkerForItem(IRouteItemEntity routeItem)
        {
            lock (mappingLock)
            {
                if (routeItem.HasValidCoordinates)
                {
                    // Google Maps path: the route's proximity ordering is passed to the marker,
                    // and the marker is tracked in routeItemMarkers for later clearing.
                    if (IsGoogleMapsEnabled)
                    {
                        if (IsMapReady())
                        {
                            var mapRouteItem = new RouteItemEntityMapMarker(routeItem, Route.IsProximityOrderedVisits);
                            // add the marker                     
                            mapHelper.AddMarker(mapRouteItem);
                            routeItemMarkers.Add(mapRouteItem);
                        }
                    }
                    else if (guidedNavigationHelper != null)
                    {
                        // Guided navigation path: the item's MarkerGuid is the marker id, and
                        // Latitude.Value and Longitude.Value are only read after
                        // ValidateCoordinate has accepted them.
                        WebPortalComponent.ExternalOrder externalOrder;
                        if (CoordinateHelper.ValidateCoordinate(routeItem.Latitude, routeItem.Longitude))
                        {
                            // The marker label falls back from house number to site name, customer
                            // name, contact name, then empty. For example, no house number and
                            // site name Depot gives Depot. The popup uses the same chain without
                            // the house number. Unaccepted callouts are yellow and all other items
                            // green.
                            externalOrder = new WebPortalComponent.ExternalOrder
                            {
                                Id = routeItem.MarkerGuid.ToString(),
                                Lat = routeItem.Latitude.Value,
                                Lng = routeItem.Longitude.Value,
                                MarkerText = !string.IsNullOrEmpty(routeItem.HouseNumber)
                                    ? routeItem.HouseNumber
                                    : !string.IsNullOrEmpty(routeItem.CustomerSiteName)
                                        ? routeItem.CustomerSiteName
                                        : !string.IsNullOrEmpty(routeItem.CustomerName)
                                            ? routeItem.CustomerName
                                            : !string.IsNullOrEmpty(routeItem.ContactName)
                                                ? routeItem.ContactName
                                                : string.Empty,
                                MarkerShape = WebPortalComponent.EMarkerShape.CUSTOMER_SITE,
                                MarkerColor = (routeItem.IsCallout && !routeItem.IsCalloutAccepted) ? "yellow" : "green",
                                MarkerSizeLevel = 3,
                                Options = new WebPortalComponent.CirclePathOption(),
                                PopupOptions =
                                    new WebPortalComponent.PopupOptions()
                                    {
                                        OnHover = false,
                                        closeOnClick = true,
                                        autoClose = true,
                                    },
                                PopupText = !string.IsNullOrEmpty(routeItem.CustomerSiteName)
                                    ? routeItem.CustomerSiteName
                                    : !string.IsNullOrEmpty(routeItem.CustomerName)
                                        ? routeItem.CustomerName
                                        : !string.IsNullOrEmpty(routeItem.ContactName)
                                            ? routeItem.ContactName
                                            : string.Empty
                            };
                            guidedNavigationHelper.AddWorkItemMarker(externalOrder);
                            // Refreshes after each item here, unlike the lift event markers, which
                            // are refreshed once after all are added.
                            guidedNavigationHelper.RefreshMarkers();
                        }
                    }
                    // add a circle for the matching range when the item has no separate customer site area, or when using the WebPortal component
                    if (!CoordinateHelper.ValidateCoordinate(routeItem.CustomerSiteAreaLatitude, routeItem.CustomerSiteAreaLongitude)
                        || guidedNavigationHelper != null)
                    {
                        // only show the GPS matching range if GPS matching is enabled or using WebPortal component
                        AddGPSMatchingRangeForItem(routeItem, true);
                    }
                }
            }
        }
    }
}
