/*
 * The public setters store flags and settings on the view, then either invalidate the options menu
 * or redraw on the UI thread. The marker code keeps lists of everything it adds to the map, such
 * as route item markers, range circles, disposal site markers and point-of-interest markers. Each
 * refresh can therefore remove the old set before adding the new one, under mappingLock. When the
 * map is not ready or not in use, disposal sites and range colours go to the guided navigation
 * helper instead. The camera code runs one video view at a time and listens to its feed events.
 * Dialogs are shown from the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.Client.Android.Mvvm;
using SYNOLIO.Mobile.Client.Android.Util;
using SYNOLIO.Mobile.Client.Broadcast.Image;
using SYNOLIO.Mobile.Client.Request.Image;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Mobile.Entity.Mapping;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Dialog;
using SYNOLIO.Mobile.GarvoTra.Client.Android.MapEntity;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Util;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Widgets;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Widgets.RecyclerView;
using SYNOLIO.Mobile.GarvoTra.Client.Collection.Route;
using SYNOLIO.Mobile.GarvoTra.Client.HardwareIntegration;
using SYNOLIO.Mobile.GarvoTra.Client.Settings;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Mapping.Android;
using strings = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android
{
    /// <summary>
    /// The views the other parts find by id, and the map, camera and dialog helpers they call.
    /// </summary>
    public partial class CollectionRouteView
    {
        /// <summary>
        /// Numbering starts at 1, so 0 is not one of the named events.
        /// </summary>
        private enum UiEvent
        {
            RedrawRoute = 1,
            RefreshMarkersForVisibleArea,
            RefreshMarkersForLiftEvents,
            AddCustomerSiteMarker
        }

        /// <summary>
        /// Guards the marker and circle lists and the map changes made with them. Refreshes take it
        /// on the UI thread, and AddMarkerForCompletedItem takes it on whichever thread calls it.
        /// </summary>
        private readonly object mappingLock = new object();
        /// <summary>
        /// The current camera feed source. It is null while no preview runs and is always set and
        /// cleared together with _feedPreviewView.
        /// </summary>
        private IVideoView videoView;

        private void NavigateToWorkItem(IWorkItemEntity workItem, bool cameFromAdapter)
        {
            NavigateToWorkItem(workItem, cameFromAdapter, false);
        }

        private LinearLayout RouteGroupHeader;
        private LinearLayout WorkItemsActionBar;
        private ExtendedRecyclerView WorkItemsListView;
        private AndroidX.RecyclerView.Widget.RecyclerView ExclusionsListView;
        private LinearLayout ExclusionsListLayout;
        private LinearLayout LandscapeWorkItemsLayout;
        private ImageView HomeTabLayout;
        private ImageView FilterMapLayout;
        private ImageView CameraTabLayout;
        private LinearLayout FilterPendingLayout;
        private TextView FilterPendingCount;
        private ImageView FilterPendingImage;
        private CheckBox FilterPendingCheckbox;
        private LinearLayout FilterQueuedLayout;
        private TextView FilterQueuedCount;
        private ImageView FilterQueuedImage;
        private LinearLayout FilterCalloutLayout;
        private TextView FilterCalloutCount;
        private ImageView FilterCalloutImage;
        private LinearLayout FilterExclusionLayout;
        private TextView FilterExclusionCount;
        private ImageView FilterExclusionImage;
        private TextView CompletedVisitsTextView;
        private TextView AcceptedCalloutsTextView;
        private TextView BlockedItemsTextView;
        private LinearLayout BlockedItemsLayout;

        public void SetLocationSettings(LocationSettings locationSettings)
        {
            this.locationSettings = locationSettings;
        }

        public void SetProximitySettings(ProximitySettings proximitySettings)
        {
            this.proximitySettings = proximitySettings;
        }

        public void SetTrackingEnabled(bool isTrackingEnabled)
        {
            // The icon refresh is marshalled to the UI thread. Unlike ToggleTracking, this neither
            // raises TrackingEnabledChanged nor moves the camera.
            trackingEnabled = isTrackingEnabled;
            RunOnUiThread(RefreshFixedGpsIcon);
        }

        public void SetIsDigitalContainerPickListEnabled(bool isFeatureEnabled)
        {
            // Invalidating the options menu makes Android rebuild it, so the menu items read the
            // new flag.
            isDigitalContainerPickListEnabled = isFeatureEnabled;
            InvalidateOptionsMenu();
        }

        public void SetHasContainersToLoad(bool hasContainersToLoad)
        {
            this.hasContainersToLoad = hasContainersToLoad;
            InvalidateOptionsMenu();
        }

        public void SetManualInteractionState(bool manualInteractionInProgress)
        {
            IsManualInteractionInProgress = manualInteractionInProgress;
            UpdateManualInteractionIndicator();
        }

        /// <summary>
        /// Forgets the item remembered from a marker tap, so opening a group does not select it again.
        /// </summary>
        public void DisableAutoSelect()
        {
            // Clearing the item also turns list refreshes back on.
            selectedRouteItem = null;
            IsRefreshListDisabled = false;
        }

        public void SelectGroup(int parentGroupId)
        {
            // Does nothing when no OpenRouteGroup handler is set.
            OpenRouteGroup?.Invoke(parentGroupId);
        }

        public void SetSelectedWorkItem(IWorkItemEntity selectedWorkItem)
        {
            // The item is stored at once, and the screen reacts to it on the UI thread.
            selectedRouteItem = selectedWorkItem;
            RunOnUiThread(OnSelectedWorkItemChanged);
        }

        public void UpdateViewData()
        {
            RunOnUiThread(() =>
            {
                // Rebinds the whole list, then reapplies the selection to it.
                workItemListAdapter.NotifyDataSetChanged();
                OnSelectedWorkItemChanged();
            });
        }

        private void UpdateViewTitle()
        {
            // A route described as North gives the title followed by " - North". With no route,
            // only the title is used.
            Title = Route == null
                ? Resources.GetString(Resource.String.CollectionRouteView_Title)
                : $"{Resources.GetString(Resource.String.CollectionRouteView_Title)} - {Route.Description}";
        }

        public void UpdateSortIcon(SortIconType sortIconType)
        {
            RunOnUiThread(() =>
            {
                // Skipped while the sort icon view does not exist.
                if (sortIconImageView == null)
                    return;

                // NoAction hides the icon. SmallSort shows it at 70% scale, and any other type at
                // full size. The image is the same in every case.
                sortIconImageView.Visibility = (sortIconType != SortIconType.NoAction).ToVisibility();
                sortIconImageView.SetImageResource(Resource.Drawable.tab_proximity_pending);
                var scale = sortIconType == SortIconType.SmallSort ? 0.7f : 1f;
                sortIconImageView.ScaleX = scale;
                sortIconImageView.ScaleY = scale;
            });
        }

        public void SetTurnByTurnVisibility(bool isVisible)
        {
            RunOnUiThread(() =>
            {
                if (turnByTurnImage != null)
                    turnByTurnImage.Visibility = isVisible.ToVisibility();
            });
        }

        private void ShowIconLegend()
        {
            // Each call creates a new legend dialog, tagged with its type name.
            new CollectionRouteIconLegend().Show(SupportFragmentManager, nameof(CollectionRouteIconLegend));
        }

        private void RefreshMessageTicker()
        {
            // Skipped while no ticker exists.
            messageTicker?.SetMessages(messages);
        }

        #region Tracking and zoom

        private void ToggleTracking()
        {
            // Flips the flag, tells listeners, updates the icon, and then moves the camera only
            // when tracking is now on and the map is ready.
            trackingEnabled = !trackingEnabled;
            TrackingEnabledChanged?.Invoke(trackingEnabled);
            RefreshFixedGpsIcon();
            HandleTrackingStatus();
        }

        /// <summary>
        /// While tracking is on, the camera follows the vehicle and the selected stop.
        /// </summary>
        private void HandleTrackingStatus()
        {
            if (trackingEnabled && IsMapReady())
                ShowTrackedMarkers();
        }

        /// <summary>
        /// Fits the camera to the vehicle, the given marker and the site area marker, as asked.
        /// With no marker given, the selected work item's marker is used.
        /// </summary>
        private void ZoomOnMap(IMarker marker = null, bool zoomToMyLocation = true, bool zoomToMarker = true, IMarker siteAreaMarker = null)
        {
            // The camera stays put while the map is not ready or zoom is suppressed.
            if (!IsMapReady() || suppressMapZoom)
                return;

            if (marker == null && ViewModel.SelectedWorkItem != null)
            {
                marker = FindMapMarkerById(ViewModel.SelectedWorkItem.WorkItemId, ViewModel.SelectedWorkItem.WorkItemType);
                // A site area marker passed by the caller is kept. Only a missing one is looked up
                // for the selected item.
                siteAreaMarker ??= GetSiteAreaItemMarker(ViewModel.SelectedWorkItem as IRouteItemEntity);
            }

            // Example: a valid vehicle position plus a stop marker gives two markers, so the
            // camera fits both. A single marker is zoomed to directly, and an empty list leaves
            // the camera as it is.
            var markers = new List<IMarker>();
            if (zoomToMyLocation && IsCurrentLocationValid())
                markers.Add(vehicleMarker);
            if (zoomToMarker && marker != null)
                markers.Add(marker);
            if (siteAreaMarker != null)
                markers.Add(siteAreaMarker);

            if (markers.Count == 1)
                mapHelper.ZoomToMarker(markers[0], true);
            else if (markers.Count > 1)
                mapHelper.ZoomToMarkers(markers, true);
        }

        private IMarker GetSiteAreaItemMarker(IRouteItemEntity routeItem)
        {
            if (routeItem == null)
                return null;

            // A site area marker points to its stop through ParentMarkerId and ParentMarkerType.
            // The first match wins, and null means the stop has no site area.
            return routeItemMarkers.OfType<RouteItemEntityMapMarker>().FirstOrDefault(m =>
                m.ParentMarkerId == routeItem.RouteItemId && m.ParentMarkerType == routeItem.WorkItemType);
        }

        #endregion

        #region Markers

        private void AddMarkerForCompletedItem(CompletedRouteItem completedRouteItem)
        {
            lock (mappingLock)
            {
                if (!IsMapReady())
                    return;

                // Each marker goes onto the map and into routeItemMarkers together, so a later
                // clear can find it again.
                var marker = new RouteItemEntityMapMarker(completedRouteItem);
                mapHelper.AddMarker(marker);
                routeItemMarkers.Add(marker);

                if (Route.GPSMatchingEnabled)
                {
                    // The completed item's range circle is tracked in routeItemCircles next to the
                    // circles of open items.
                    var range = new GpsMatchingRange(completedRouteItem);
                    mapHelper.AddCircle(range);
                    routeItemCircles.Add(range);
                }
            }
        }

        /// <summary>
        /// The range circle is drawn only with GPS matching on; on the web map it colours the stop
        /// marker's circle, which only the stop marker itself has.
        /// </summary>
        private void AddGPSMatchingRangeForItem(IRouteItemEntity routeItem, bool isRouteItemMarker)
        {
            if (!Route.GPSMatchingEnabled)
                return;

            if (IsGoogleMapsEnabled)
            {
                if (IsMapReady())
                {
                    var range = new GpsMatchingRange(routeItem);
                    mapHelper.AddCircle(range);
                    routeItemCircles.Add(range);
                }
            }
            else if (guidedNavigationHelper != null && isRouteItemMarker)
            {
                // The web map keys its markers by the item's marker GUID as text. An item with no
                // such marker is skipped.
                var externalOrder = guidedNavigationHelper.GetWorkItemMarkerById(routeItem.MarkerGuid.ToString());
                if (externalOrder != null)
                {
                    externalOrder.Options.color = GetGpsMatchingRangeColour(routeItem.GPSMatchingRangeStatus);
                    // Markers are refreshed once per item, so RefreshGPSMatchingRanges refreshes
                    // once for every item it passes here.
                    guidedNavigationHelper.RefreshMarkers();
                }
            }
        }

        public void RefreshGPSMatchingRanges()
        {
            RunOnUiThread(() =>
            {
                lock (mappingLock)
                {
                    // All ranges are rebuilt from scratch rather than updated one by one.
                    ClearGPSMatchingRanges();
                    // Only route items with valid coordinates are drawn. ToList takes a snapshot
                    // before drawing starts.
                    foreach (var routeItem in ViewModel.WorkItems.OfType<IRouteItemEntity>().Where(x => x.HasValidCoordinates).ToList())
                    {
                        AddGPSMatchingRangeForItem(routeItem, true);
                    }
                }
            });
        }

        public void RefreshDisposalSiteMarkers()
        {
            RunOnUiThread(() =>
            {
                lock (mappingLock)
                {
                    // The old markers are cleared first, so a null site list leaves no disposal
                    // sites drawn. The early return also skips the show and hide pass below.
                    ClearDisposalSiteMarkers();
                    if (disposalSites == null)
                        return;

                    // When the map is ready, the markers go on the map. Otherwise they go to
                    // guided navigation if it exists, and with neither, nothing is drawn.
                    if (IsMapReady())
                    {
                        foreach (var site in disposalSites.Where(s => s.HasValidCoordinates))
                        {
                            var marker = new DisposalSupplierSiteMapMarker(site);
                            mapHelper.AddMarker(marker);
                            disposalSiteMarkers.Add(marker);
                        }
                    }
                    else if (guidedNavigationHelper != null)
                    {
                        foreach (var site in disposalSites.Where(s => s.HasValidCoordinates))
                        {
                            // Value is read only for sites that passed HasValidCoordinates.
                            guidedNavigationHelper.AddDisposalSiteMarker(new WebPortalComponent.ExternalOrder
                            {
                                Id = site.GetId().ToString(),
                                Lat = site.Latitude.Value,
                                Lng = site.Longitude.Value,
                                MarkerText = site.SiteName,
                                PopupText = site.SiteName
                            });
                        }
                        // One marker refresh after every site has been added.
                        guidedNavigationHelper.RefreshMarkers();
                    }
                }

                // Runs outside the lock and applies the route's hide flag to the markers just
                // added.
                ShowOrHideDisposalSites();
            });
        }

        private void RefreshPointOfInterestMarkers()
        {
            RunOnUiThread(() =>
            {
                lock (mappingLock)
                {
                    // Unlike disposal sites, points of interest are drawn only on a ready map.
                    // Otherwise the existing markers are left untouched.
                    if (!IsMapReady())
                        return;

                    foreach (var marker in pointOfInterestMarkers)
                    {
                        mapHelper.RemoveMarker(marker);
                    }
                    pointOfInterestMarkers.Clear();

                    // The old markers are removed before this check, so a null list clears them.
                    // The early return also skips the visibility pass.
                    if (pointsOfInterest == null)
                        return;

                    // A point needs both a latitude and a longitude to be drawn.
                    foreach (var pointOfInterest in pointsOfInterest.Where(p => p.Latitude.HasValue && p.Longitude.HasValue))
                    {
                        var marker = new PointOfInterestMapMarker(pointOfInterest);
                        mapHelper.AddMarker(marker);
                        pointOfInterestMarkers.Add(marker);
                    }
                }

                ShowOrHidePointsOfInterest();
            });
        }

        private void ShowOrHideDisposalSites()
        {
            if (!IsMapReady())
                return;

            foreach (var marker in disposalSiteMarkers)
            {
                // The route's flag hides every disposal site marker. Hidden markers stay in the
                // list, so a later call can show them again.
                if (Route.HideTipLocationMapMarkers)
                    mapHelper.HideMarker(marker);
                else
                    mapHelper.ShowMarker(marker);
            }
        }

        private void ShowOrHidePointsOfInterest()
        {
            if (!IsMapReady())
                return;

            foreach (var marker in pointOfInterestMarkers)
            {
                // Follows the view model's toggle. Markers are hidden, not removed, so showing
                // them needs no rebuild.
                if (ViewModel.ArePointsOfInterestVisible)
                    mapHelper.ShowMarker(marker);
                else
                    mapHelper.HideMarker(marker);
            }
        }

        #endregion

        #region Camera

        /// <summary>
        /// Shows the vehicle camera feed (a USB camera, else the DVR stream) in the camera container.
        /// </summary>
        private void StartCameraPreview()
        {
            // No preview without a container to hold it.
            if (cameraContainer == null)
                return;

            // Any running preview is torn down first, so only one feed and one set of event
            // handlers exist at a time.
            StopCameraPreview();

            // A USB default camera uses the USB view. Any other setting uses the stream view.
            videoView = GarvoTraConfigurationCollection.Instance.DefaultCamera == GarvoTraConfigurationCollection.CameraEnum.USB
                ? new UsbCameraView(this)
                : new RtspView(this);
            _feedPreviewView = new VideoFeedView(this, videoView);
            _feedPreviewView.FeedDisconnected += OnFeedDisconnected;
            _feedPreviewView.FeedPlaying += OnFeedPlaying;
            cameraContainer.AddView(_feedPreviewView);

            // Playback starts only after the feed view is attached and its events are hooked, so
            // the first playing or disconnect event is handled.
            videoView.Init();
            videoView.Play();

            // The switch button shows only when the feed view can switch cameras.
            if (cameraSwitchButton != null)
                cameraSwitchButton.Visibility = _feedPreviewView.CanSwitchCameras.ToVisibility();
        }

        private void StopCameraPreview()
        {
            if (_feedPreviewView == null)
                return;

            // Handlers are removed before stopping, so any event raised while stopping no longer
            // reaches this view.
            _feedPreviewView.FeedDisconnected -= OnFeedDisconnected;
            _feedPreviewView.FeedPlaying -= OnFeedPlaying;
            videoView.Stop();
            cameraContainer?.RemoveView(_feedPreviewView);
            _feedPreviewView.Dispose();
            _feedPreviewView = null;
            videoView = null;
        }

        public void RestartCameraPreview()
        {
            RunOnUiThread(() =>
            {
                // Restarts only when the route screen has the camera checkbox on. The start stops
                // any running feed first.
                if (routeScreenConfiguration.CheckBoxCameraEnabled)
                    StartCameraPreview();
            });
        }

        private void OnFeedDisconnected(object sender, FeedDisconnectedEventArgs e)
        {
            RunOnUiThread(() =>
            {
                // A lost feed shows the reconnect container, and a playing feed hides it again.
                if (reconnectContainer != null)
                    reconnectContainer.Visibility = ViewStates.Visible;
            });
        }

        private void OnFeedPlaying(object sender, EventArgs e)
        {
            RunOnUiThread(() =>
            {
                if (reconnectContainer != null)
                    reconnectContainer.Visibility = ViewStates.Gone;
            });
        }

        private void OnCapture(object sender, EventArgs e)
        {
            CapturePicture(false);
        }

        private void OnSwitchCamera(object sender, EventArgs e)
        {
            // Cycles through the cameras: with 3 cameras, feed 2 goes to (2 + 1) % 3 = 0. With one
            // camera nothing happens.
            if (videoView != null && videoView.NumberOfCameras > 1)
                videoView.SwapFeed((videoView.FeedId + 1) % videoView.NumberOfCameras);
        }

        /// <summary>
        /// Takes a photo for the selected work item. A required photo belongs to a reject, which
        /// goes ahead once the photo is taken.
        /// </summary>
        public void CapturePicture(bool isRequired, int count = 0)
        {
            var workItem = ViewModel.SelectedWorkItem;
            // With no selected item, no photo is requested.
            if (workItem == null)
                return;

            // StartPhotoCapture gets true before the request and false in the callback, whether or
            // not a photo came back.
            StartPhotoCapture?.Invoke(true);
            var quality = GarvoTraConfigurationCollection.Instance.IsHighQualityImageCaptureEnabled
                ? TakePhotoRequest.CameraCaptureQuality.High
                : TakePhotoRequest.CameraCaptureQuality.Compromise;

            Broadcast(new TakePhotoMessage(ViewModel, workItem.GetType(), workItem.WorkItemId, photo =>
            {
                StartPhotoCapture?.Invoke(false);
                if (photo == null)
                    return;

                // The count becomes the caller's count plus one, not a running total. A null photo
                // leaves the count unchanged and skips the reject.
                WorkItemImagesCount = count + 1;
                if (isRequired)
                    RunOnUiThread(() => ViewModel.RejectRouteItem(workItem, true));
            }, quality));
        }

        #endregion

        #region Dialogs

        public void ShowWarningDialog()
        {
            RunOnUiThread(() =>
            {
                var startWarningDialog = StartWarningDialog.NewInstance(this);
                startWarningDialog.Show(SupportFragmentManager, nameof(StartWarningDialog));
            });
        }

        public Task<bool> ShowWarningDialog(string message)
        {
            // Shows the given text in the error dialog and returns that dialog's task.
            return this.ShowErrorDialog(message);
        }

        /// <summary>
        /// Lists the other started routes; going on confirms the start of this one.
        /// </summary>
        public void ShowStartRouteMessageDialog(string[] routeDescriptions)
        {
            RunOnUiThread(() =>
            {
                var message = Resources.GetString(Resource.String.start_route_confirmation_message);
                // Two other started routes give the confirmation text followed by their two
                // descriptions, each on its own line. With none, only the text is shown.
                if (routeDescriptions.Length > 0)
                    message += System.Environment.NewLine + string.Join(System.Environment.NewLine, routeDescriptions);

                // Only OK starts the route. Cancel closes the dialog with no action.
                new global::Android.App.AlertDialog.Builder(this)
                    .SetTitle(Resource.String.start_route)
                    .SetMessage(message)
                    .SetPositiveButton(Resource.String.ok, (s, e) => ConfirmStartRoute())
                    .SetNegativeButton(global::Android.Resource.String.Cancel, (s, e) => { })
                    .Show();
            });
        }

        public void ShowDisposalRequiredDialog()
        {
            RunOnUiThread(() => DisposalRequiredDialog.NewInstance(this).Show(SupportFragmentManager, nameof(DisposalRequiredDialog)));
        }

        public void ShowDisposalErrorDialog()
        {
            RunOnUiThread(() => this.ShowErrorDialog(Resources.GetString(Resource.String.CollectionRouteView_DisposalUomInvalid)));
        }

        public Task ShowLoadInspectionErrorDialog()
        {
            return this.ShowErrorDialog(Resources.GetString(Resource.String.CollectionRouteView_SelectRouteJobForLoadInspection));
        }

        public Task ShowWaitingTimeErrorDialog(bool isLiftRoute)
        {
            // Lift routes ask the user to select a visit, other routes to select an item.
            return this.ShowErrorDialog(Resources.GetString(isLiftRoute
                ? Resource.String.CollectionRouteView_SelectRouteVisitForWaitingTime
                : Resource.String.CollectionRouteView_SelectRouteItemForWaitingTime));
        }

        public void ShowError(Network.ErrorMessageType errorMessageType)
        {
            // Only the manual rejection type shows a dialog. Every other type is ignored.
            if (errorMessageType == Network.ErrorMessageType.RouteVisitManuallyRejectedMessage)
                RunOnUiThread(() => this.ShowErrorDialog(Resources.GetString(Resource.String.CollectionRouteView_RouteVisitManuallyRejected)));
        }

        public Task<bool> CompleteConfirmation(RouteVisitEntity routeVisitEntity)
        {
            // Returns the dialog's task, so the caller can await the user's choice.
            return ConfirmRouteVisitDialog.NewInstance(routeVisitEntity, ViewModel).ShowDialog(SupportFragmentManager);
        }

        public Task<bool> RejectConfirmation(RouteVisitEntity routeVisitEntity)
        {
            return RejectRouteVisitDialog.NewInstance(routeVisitEntity, ViewModel).ShowDialog(SupportFragmentManager);
        }

        /// <summary>
        /// Shows the containers of the selected visit with their serial numbers.
        /// </summary>
        public void OpenSerialNumberDialog()
        {
            var routeVisit = GetRouteVisit();
            // When no route visit is found, nothing opens.
            if (routeVisit == null)
                return;

            RunOnUiThread(() => RouteVisitContainersDetailListDialog.NewInstance(this, routeVisit)
                .Show(SupportFragmentManager, nameof(RouteVisitContainersDetailListDialog)));
        }

        public void PerformPrinterTest()
        {
            // The printer test runs only when AllowTestPrinter permits it.
            if (AllowTestPrinter)
            {
                GarvoTra.Client.Android.Util.PrintTestHelper.TestPrinter();
            }
        }

        public void CompleteManualLifts()
        {
            // Needs a selected item, whose id goes to the handler.
            if (ViewModel.SelectedWorkItem != null)
                CompleteManualLiftsAction?.Invoke(ViewModel.SelectedWorkItem.WorkItemId);
        }

        public void DeleteManualLift(LiftEventEntity lift)
        {
            // The match is marked as manual. With no selected item, its visit id is 0.
            DeleteManualLiftAction?.Invoke(lift, new LiftEventItemMatchEntity
            {
                RouteVisitId = ViewModel.SelectedWorkItem?.WorkItemId ?? 0,
                MatchType = MatchTypeEnum.Manual
            });
        }

        #endregion
    }
}
