/*
 * Handles the route screen's list taps, tab switches, Android lifecycle callbacks and geofence
 * events for this activity. Each tab handler first passes through AnimateClick, which blocks
 * repeat taps for MinClickInterval, then awaits SetSelectedFilterButton and shows or hides the
 * list, camera, map and exclusion layouts for the current orientation. OnResume rebuilds that
 * layout state from ViewModel.SelectedTab and SelectedSubTab and repopulates the map markers that
 * OnStop and OnTrimMemory clear through ReleaseMapMemory. Geofence notifications run inside
 * SafeRunOnUiThread, which broadcasts any exception instead of letting it escape. Tapping the row
 * that is already selected clears the selection; tapping another row selects it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.Gms.Maps;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Android.Mvvm;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Mobile.Entity.Mapping;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Client.Collection.Route;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Util;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Fragments.Hardware;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android
{
    public partial class CollectionRouteView : MvvmActionBarActivity<CollectionRouteController>, ICollectionRouteView,
        global::Android.Widget.AdapterView.IOnItemSelectedListener,
        global::Android.Views.View.IOnClickListener,
        IOnMapReadyCallback,
        SYNOLIO.Mobile.Client.Android.Widgets.MessageTickerFragment.IMessageTickerFragmentContext,
        Collection.Fragments.NavigationJumpListDialog.INavigationJumpListDialogContext,
        IHardwareSummaryFragmentContext,
        Collection.Fragments.ManualLiftDialog.IManualLiftDialogContext,
        Dialog.ConfigureRouteScreenDialog.IConfigureRouteScreen,
        Dialog.RejectRouteDialog.IRejectRouteDialogContext,
        Dialog.StartWarningDialog.IAgreeWarningMessageContext,
        Dialog.UnacceptedGroupCalloutsDialog.IUnacceptedGroupCalloutsDialogContext,
        Dialog.StartRouteDialog.IConfirmStartRouteContext,
        Dialog.AgreeDialog.IAgreeContext,
        Collection.Fragments.POINavigationJumpListDialog.IPOINavigationJumpListDialogContext,
        Dialog.SelectableListDialog.ISelectableListDialogContext,
        Dialog.SerialNumberDialog.ISerialNumberDialogContext
    {
        /// <summary>
        /// Handles a tap on a work item row: it updates the selection and the camera button, then
        /// finds or creates the item's map marker and zooms to it or to the vehicle.
        /// </summary>
        private void OnItemClick(AdapterView.ItemClickEventArgs e)
        {
            // A negative position means the event does not refer to a row in PresentedWorkItems,
            // so nothing is changed.
            if (e.Position < 0)
            {
                return;
            }

            ManualInteraction?.Invoke();
            HideMapMarkerInfoWindow();
            var position = e.Position;
            var presentedWorkItem = ViewModel.PresentedWorkItems[position];
            var selectedWorkItem = ViewModel.SelectedWorkItem;
            // Compares object identity, not equality, so only the exact instance already selected
            // counts as a repeat tap and clears the selection.
            if (ReferenceEquals(selectedWorkItem, presentedWorkItem))
            {
                ViewModel.SelectedWorkItem = null;
                // The capture button only exists when the camera container is present, so both
                // camera branches check cameraContainer first.
                if (cameraContainer != null)
                {
                    cameraCaptureButton.Enabled = false;
                }
            }
            else
            {
                RestrictSafetySurveyLayout = false;
                // New work item selected
                ViewModel.SelectedWorkItem = presentedWorkItem;
                // When tracking is off, the map shows only the customer pin for the newly selected
                // item.
                ShowOnlyCustomerPinOnMap = !trackingEnabled;
                RestrictNotesOnMap = false;
            }

            // This runs after either branch, so the capture button is enabled for any new
            // selection and stays disabled after a deselect.
            if (ViewModel.SelectedWorkItem != null && cameraContainer != null)
            {
                cameraCaptureButton.Enabled = true;
            }

            // Uses the adapter's own SelectedPosition rather than e.Position, so the toggle
            // follows whatever the adapter reports after the selection change.
            UpdateClosestToggleButton(workItemListAdapter.SelectedPosition);

            // When the device tracks but the route's tracking mode is None, the selection is kept
            // but the map is neither updated nor zoomed.
            if (ViewModel.Route.TrackingMode == TrackingMode.None && trackingEnabled)
            {
                return;
            }

            IMarker marker = null;
            if (ViewModel.SelectedWorkItem != null)
            {
                marker = FindMapMarkerById(ViewModel.SelectedWorkItem.WorkItemId, ViewModel.SelectedWorkItem.WorkItemType, false);
            }

            // Route items with no marker yet get one added and are looked up again, so the zoom
            // below can target them; other work item types stay without a marker.
            if (marker == null)
            {
                var item = ViewModel.SelectedWorkItem as IRouteItemEntity;
                if (item != null)
                {
                    AddMarkerForItem(item);
                    marker = FindMapMarkerById(ViewModel.SelectedWorkItem.WorkItemId, ViewModel.SelectedWorkItem.WorkItemType, false);
                }
            }

            // Example: tracking on with no marker gives true, so the map zooms to the vehicle;
            // tracking on with a marker and a mode other than AlwaysTrack gives false, so it zooms
            // to the marker; tracking off always gives false.
            var zoomToMyLocation = trackingEnabled && (marker == null || Route.TrackingMode == TrackingMode.AlwaysTrack);

            ShowOrHideSafetySurveyLayout();
            // The third argument tells ZoomOnMap whether a marker was found; the site area marker
            // is looked up from the selected item, which may be null after a deselect.
            ZoomOnMap(marker, zoomToMyLocation, marker != null, GetSiteAreaItemMarker(ViewModel.SelectedWorkItem as IRouteItemEntity));
        }

        /// <summary>
        /// Switches to the camera tab: in portrait the list and action areas give way to the
        /// portrait camera layout, and in both orientations the map container is hidden and the
        /// camera layout shown.
        /// </summary>
        private async Task DoOperationOnCameraTabClicked()
        {
            // AnimateClick returns false during the debounce interval after a previous tap, so a
            // rapid second tap does nothing.
            if (!AnimateClick(CameraTabLayout))
                return;

            await SetSelectedFilterButton(SelectedTab.Camera);

            if (!IsLandscapeMode)
            {
                portraitListLayout.Visibility = ViewStates.Gone;
                subLayout.Visibility = ViewStates.Gone;
                actionLayout.Visibility = ViewStates.Gone;
                portraitCameraLayout.Visibility = ViewStates.Visible;
            }

            mapCameraContainerLayout.Visibility = ViewStates.Gone;
            cameraLayout.Visibility = ViewStates.Visible;

            // The preview starts only when the route screen configuration enables the camera and
            // the route has a start time.
            if (routeScreenConfiguration.CheckBoxCameraEnabled)
            {
                if (Route.StartRouteTime != null)
                {
                    StartCameraPreview();
                }
            }

            if (cameraContainer != null)
            {
                // The capture button is visible only in Normal collection mode.
                cameraCaptureButton.Visibility = (ViewModel.CollectionMode == CollectionMode.Normal).ToVisibility();

                if (cameraSwitchButton != null)
                {
                    // When the preview view is null or cannot switch cameras, the comparison with
                    // true fails and the switch button is hidden.
                    cameraSwitchButton.Visibility = _feedPreviewView?.CanSwitchCameras == true ? ViewStates.Visible : ViewStates.Gone;
                }   
            }

            ShowOrHideSafetySurveyLayout();
            ShowNotesView();
        }

        /// <summary>
        /// Switches to the callout filter; in portrait the action layout returns and the map
        /// container is hidden first.
        /// </summary>
        private async Task DoOperationOnCalloutTabClicked()
        {
            if (!AnimateClick(FilterCalloutLayout))
                return;

            HideMapContainerIfPortrait();
            await SetSelectedFilterButton(SelectedTab.Callout);
            // The flag is raised only when nothing is selected, so an existing selection is kept
            // when the tab changes.
            if (ViewModel.SelectedWorkItem == null)
            {
                SelectFirstWorkItem = true;
            }
        }

        /// <summary>
        /// Switches to the exclusion list, hiding the work item list of the current orientation;
        /// each layout is null-checked because it may be absent from the inflated layout.
        /// </summary>
        private async Task DoOperationOnExclusionTabClicked()
        {
            if (!AnimateClick(FilterExclusionLayout))
                return;

            HideMapContainerIfPortrait();
            await SetSelectedFilterButton(SelectedTab.Exclusion);
            // SetTabStyle is called here as well as the shared filter update, so the exclusion tab
            // gets its highlighted style.
            SetTabStyle(SelectedTab.Exclusion);

            if (IsLandscapeMode)
            {
                if (LandscapeWorkItemsLayout != null)
                {
                    LandscapeWorkItemsLayout.Visibility = ViewStates.Gone;
                }

                if (ExclusionsListLayout != null)
                {
                    ExclusionsListLayout.Visibility = ViewStates.Visible;
                }
            }
            else
            {
                if (portraitListLayout != null)
                {
                    portraitListLayout.Visibility = ViewStates.Gone;
                }

                if (ExclusionsListLayout != null)
                {
                    ExclusionsListLayout.Visibility = ViewStates.Visible;
                }
            }
        }

        /// <summary>
        /// Switches to the queued filter, with the same portrait map handling as the callout tab.
        /// </summary>
        private async Task DoOperationOnQueuedTabClicked()
        {
            if (!AnimateClick(FilterQueuedLayout))
                return;

            HideMapContainerIfPortrait();
            await SetSelectedFilterButton(SelectedTab.Queued);
        }

        /// <summary>
        /// Switches to the map; it does nothing while mapHelper is null, because the marker info
        /// window needs it.
        /// </summary>
        private async Task DoOperationOnMapTabClicked()
        {
            if (!AnimateClick(FilterMapLayout) || mapHelper == null)
                return;

            // The selected item's info window is opened before the layouts change, so the map
            // opens with that marker's details showing.
            if (ViewModel.SelectedWorkItem != null)
            {
                var marker = FindMapMarkerById(ViewModel.SelectedWorkItem.WorkItemId, ViewModel.SelectedWorkItem.WorkItemType, false);
                if (marker != null)
                {
                    mapHelper.ShowMarkerInfoWindow(marker);
                }
            }
            
            await SetSelectedFilterButton(SelectedTab.Map);

            if (!IsLandscapeMode)
            {
                portraitListLayout.Visibility = ViewStates.Gone;
                subLayout.Visibility = ViewStates.Gone;
                actionLayout.Visibility = ViewStates.Gone;
                portraitCameraLayout.Visibility = ViewStates.Gone;
            }

            cameraLayout.Visibility = ViewStates.Gone;
            mapCameraContainerLayout.Visibility = ViewStates.Visible;
            
            ShowOrHideSafetySurveyLayout();
            ShowNotesView();
        }
        
        /// <summary>
        /// Debounces taps on a tab layout and returns whether this tap may proceed.
        /// </summary>
        private bool AnimateClick(global::Android.Views.View layout)
        {
            if (!layout.Clickable)
            {
                return false;
            }

            // The layout stays unclickable until the animation ends; the animation changes no
            // properties and serves only as a timer of MinClickInterval, whose end listener
            // restores Clickable.
            layout.Clickable = false;
            layout.Animate()
                .SetStartDelay(0)
                .SetDuration(MinClickInterval)
                .SetListener(new SYNOLIO.Mobile.Client.Android.Animation.AnimatorListener
                {
                    OnEnd = _ => layout.Clickable = true
                })
                .Start();

            return true;
        }

        /// <summary>
        /// Looks up the status bar by id on every call and writes the message into it.
        /// </summary>
        protected override void UpdateStatus(string message)
        {
            var statusBar = FindViewById<TextView>(Resource.Id.textview_statusbar);
            statusBar.Text = message;
        }

        /// <summary>
        /// In portrait the action layout is shown and the map and camera container hidden, so list
        /// based tabs do not sit under the map; landscape is left as it is.
        /// </summary>
        private void HideMapContainerIfPortrait()
        {
            if (!IsLandscapeMode)
            {
                actionLayout.Visibility = ViewStates.Visible;
                mapCameraContainerLayout.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Shows the exclusion list only for the Exclusion tab and sets the work item list of the
        /// current orientation to match.
        /// </summary>
        private void UpdateExclusionsContentVisibility(SelectedTab selectedTab)
        {
            if (ExclusionsListLayout == null)
            {
                return;
            }

            var isExclusions = selectedTab == SelectedTab.Exclusion;
            ExclusionsListLayout.Visibility = isExclusions ? ViewStates.Visible : ViewStates.Gone;
            // In landscape the work item list is simply the opposite of the exclusion list; when
            // the landscape list is null, the else branch does not run either.
            if (IsLandscapeMode && LandscapeWorkItemsLayout != null)
            {
                LandscapeWorkItemsLayout.Visibility = isExclusions ? ViewStates.Gone : ViewStates.Visible;
            }
            else if (!IsLandscapeMode && portraitListLayout != null)
            {
                // In portrait the list is shown only for Home, Queued, Callout and the default tab
                // value; example: for Map the exclusion list is hidden and the portrait list is
                // left unchanged.
                if (isExclusions)
                {
                    portraitListLayout.Visibility = ViewStates.Gone;
                }
                else if (selectedTab == SelectedTab.Home || selectedTab == SelectedTab.Queued || selectedTab == SelectedTab.Callout || selectedTab == default(SelectedTab))
                {
                    portraitListLayout.Visibility = ViewStates.Visible;
                }
            }
        }

        /// <summary>
        /// Sets every portrait layout explicitly for the saved tab, so no visibility left by an
        /// earlier tab survives a resume; Home, Queued, Callout and any other tab take the default
        /// list view.
        /// </summary>
        private void RestorePortraitTabVisibility()
        {
            if (IsLandscapeMode || ViewModel == null) return;

            switch (ViewModel.SelectedTab)
            {
                case SelectedTab.Map:
                    portraitListLayout.Visibility = ViewStates.Gone;
                    if (ExclusionsListLayout != null) ExclusionsListLayout.Visibility = ViewStates.Gone;
                    subLayout.Visibility = ViewStates.Gone;
                    actionLayout.Visibility = ViewStates.Gone;
                    portraitCameraLayout.Visibility = ViewStates.Gone;
                    cameraLayout.Visibility = ViewStates.Gone;
                    mapCameraContainerLayout.Visibility = ViewStates.Visible;
                    break;

                case SelectedTab.Camera:
                    portraitListLayout.Visibility = ViewStates.Gone;
                    if (ExclusionsListLayout != null) ExclusionsListLayout.Visibility = ViewStates.Gone;
                    subLayout.Visibility = ViewStates.Gone;
                    actionLayout.Visibility = ViewStates.Gone;
                    portraitCameraLayout.Visibility = ViewStates.Visible;
                    mapCameraContainerLayout.Visibility = ViewStates.Gone;
                    cameraLayout.Visibility = ViewStates.Visible;
                    break;

                case SelectedTab.Exclusion:
                    portraitListLayout.Visibility = ViewStates.Gone;
                    if (ExclusionsListLayout != null) ExclusionsListLayout.Visibility = ViewStates.Visible;
                    subLayout.Visibility = ViewStates.Visible;
                    actionLayout.Visibility = ViewStates.Visible;
                    portraitCameraLayout.Visibility = ViewStates.Gone;
                    cameraLayout.Visibility = ViewStates.Gone;
                    mapCameraContainerLayout.Visibility = ViewStates.Gone;
                    break;

                default:
                    portraitListLayout.Visibility = ViewStates.Visible;
                    if (ExclusionsListLayout != null) ExclusionsListLayout.Visibility = ViewStates.Gone;
                    subLayout.Visibility = ViewStates.Visible;
                    actionLayout.Visibility = ViewStates.Visible;
                    portraitCameraLayout.Visibility = ViewStates.Gone;
                    cameraLayout.Visibility = ViewStates.Gone;
                    mapCameraContainerLayout.Visibility = ViewStates.Gone;
                    break;
            }
        }

        /// <summary>
        /// In landscape only the camera layout depends on the sub tab; sub tab values other than
        /// Map and Camera leave it unchanged.
        /// </summary>
        private void RestoreLandscapeSubTabVisibility()
        {
            if (!IsLandscapeMode || ViewModel == null) return;

            switch (ViewModel.SelectedSubTab)
            {
                case SelectedSubTab.Map:
                    cameraLayout.Visibility = ViewStates.Gone;
                    break;

                case SelectedSubTab.Camera:
                    cameraLayout.Visibility = ViewStates.Visible;
                    if (cameraSwitchButton != null)
                    {
                        // Same rule as on the camera tab: the switch button appears only when the
                        // preview view exists and can switch cameras.
                        cameraSwitchButton.Visibility = _feedPreviewView?.CanSwitchCameras == true ? ViewStates.Visible : ViewStates.Gone;
                    }
                    break;
            }
        }

        /// <summary>
        /// Restores tab layouts from the view model, refreshes geofences and all map marker sets,
        /// then applies the tracking status.
        /// </summary>
        protected override void OnResume()
        {
            try
            {
                base.OnResume();
            }
            catch (Exception exception)
            {
                // A failure in the base resume is broadcast with its context and the activity is
                // closed.
                Broadcast(new NotificationMessage(exception, "OnResume", new Dictionary<string, string>
                {
                    { "Class", $"{GetType()}" },
                    { "Action", "base.OnResume" },
                    { "Method", "OnResume()" }
                }));
                CloseActivity(true);
            }

            LogUiEvent();
            // Raised before the guided navigation reload and PostInitialize below; this method
            // does not clear it.
            suppressMapZoom = true;
            ReloadGuidedNavContainer();
            PostInitialize();

            // Without a view model nothing below can run, so the problem is reported and the
            // method returns.
            if (ViewModel == null)
            {
                ApplicationManager.Instance.Broadcast(new NotificationMessage(
                    new Exception($"CollectionRouteView.OnResume -" +
                        $"IsNull ViewModel: {ViewModel == null} "), "OnResume"));
                return;
            }
            else
            {
                // Portrait and landscape restores each return early in the other orientation, so
                // both can be called unconditionally.
                RestorePortraitTabVisibility();
                RestoreLandscapeSubTabVisibility();
                SetTabStyle(ViewModel.SelectedTab);
            }

            // A missing route or system configuration is only reported; the steps below still run
            // and use null-conditional checks where these values are read.
            if (Route == null || ViewModel.SystemConfiguration == null)
            {
                ApplicationManager.Instance.Broadcast(new NotificationMessage(
                    new Exception($"CollectionRouteView.OnResume -" +
                        $"IsNull Route: {Route == null}, " +
                        $"IsNull SystemConfiguration: {ViewModel.SystemConfiguration == null}"), "OnResume"));
            }

            // Geofences are refreshed when either the route or the system configuration enables
            // them.
            if (Route?.IsGeofenceEnabled == true || ViewModel.SystemConfiguration?.MobileGeoFenceEnabled == true)
            {
                RefreshGeofenceData();
            }

            // These refreshes repopulate the markers that ReleaseMapMemory clears when the
            // activity stops or memory is trimmed.
            RefreshMapMarkersForMapWorkItems();
            UpdateVehiclePosition();
            RefreshLiftEventMarkers();
            RefreshDisposalSiteMarkers();
            RefreshPointOfInterestMarkers();
            SetSiteAreaRoute(ViewModel.SelectedWorkItem as IRouteItemEntity);

            HandleTrackingStatus();
        }

        /// <summary>
        /// Storing the new intent makes later reads of Intent return it instead of the one that
        /// started the activity.
        /// </summary>
        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            this.Intent = intent;
        }

        protected override void OnPause()
        {
            // The camera preview is stopped before the base pause, and only when a camera
            // container exists.
            if (cameraContainer != null)
            {
                StopCameraPreview();
            }

            base.OnPause();
        }

        /// <summary>
        /// Map content is released whenever the activity is no longer visible; OnResume rebuilds
        /// it.
        /// </summary>
        protected override void OnStop()
        {
            base.OnStop();
            ReleaseMapMemory();
        }

        public override void OnTrimMemory([GeneratedEnum] TrimMemory level)
        {
            base.OnTrimMemory(level);
            // UiHidden and the more severe trim levels above it also release the map; lighter
            // levels keep it.
            if (level >= TrimMemory.UiHidden)
            {
                ReleaseMapMemory();
            }
        }

        /// <summary>
        /// Clears everything drawn on the Google map and tells the helper its native marker
        /// references are no longer valid; exceptions are swallowed so releasing memory cannot fail
        /// a lifecycle callback.
        /// </summary>
        private void ReleaseMapMemory()
        {
            if (IsGoogleMapsEnabled && googleMap != null)
            {
                try
                {
                    googleMap.Clear();
                    mapHelper?.InvalidateNativeMarkers();
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Cleanup runs only while ApplicationManager is initialised; any failure is broadcast, and
        /// a failure of that broadcast is ignored so destruction always completes.
        /// </summary>
        protected override void OnDestroy()
        {
            try
            {
                base.OnDestroy();

                if (ApplicationManager.IsInitialised)
                {
                    // Removing the handler stops geofence events from reaching this activity after
                    // it is destroyed.
                    ApplicationManager.Instance.GeofenceEvent -= OnGeofenceEventTriggered;

                    // Geofences are removed under the same condition that makes OnResume refresh
                    // them.
                    if (Route?.IsGeofenceEnabled == true || ViewModel?.SystemConfiguration?.MobileGeoFenceEnabled == true)
                    {
                        RemoveGeofences();
                    }

                    DisposeView();
                }
            }
            catch(Exception exception)
            {
                try
                {
                    Broadcast(new NotificationMessage(exception, "OnDestroy", new Dictionary<string, string>
                    {
                        { "Class", $"{GetType()}" },
                        { "Method", "OnDestroy()" }
                    }));
                }
                catch (Exception)
                {
                    // ignore any errors
                }
            }
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            // The activity's state bundle is stored under StateKey before the base class saves the
            // rest.
            outState.PutBundle(StateKey, stateBundle);
            base.OnSaveInstanceState(outState);
        }

        /// <summary>
        /// Awaits the given delegate and turns any exception into a broadcast notification, so
        /// callers that do not await it see no exception.
        /// </summary>
        private async Task SafeRunOnUiThread(Func<Task> action)
        {
            try
            {
                await action();
            }
            catch (Exception e)
            {
                Broadcast(new NotificationMessage(e, "SafeRunOnUiThread"));
            }
        }

        /// <summary>
        /// Reacts to geofence events: entering a work item or landfill site may open the auto
        /// reload dialog for a callout group, and leaving a landfill site may record a disposal.
        /// </summary>
        private void OnGeofenceEventTriggered(object sender, GeofenceEventMetadata e)
        {
            SafeRunOnUiThread(async () =>
            {
                LogUiEvent();
                // Callout groups that are not started, not complete and have no pending callout
                // items; the query is lazy, so Count and FirstOrDefault below each evaluate it
                // again.
                var items = ViewModel.WorkItems?.Where(w =>
                {
                    return w is RouteGroupEntity
                    {
                        RouteGroupType: RouteGroupType.Callout,
                        PendingCalloutItems: <= 0,
                        IsStarted: false,
                        IsComplete: false
                    };
                });

                if (e != null && e.GeofenceEventType == GeofenceEventType.Entered &&
                    (e.SiteKind is SiteKind.WorkItem or SiteKind.LandfillSite))
                {
                    // The dialog path needs at least one such group and no callout group that is
                    // started but not complete.
                    if (items?.Count() > 0 && !(ViewModel.WorkItems?.Any(w =>
                        ((w as RouteGroupEntity)?.RouteGroupType == RouteGroupType.Callout) &&
                        ((w as RouteGroupEntity)?.IsStarted == true) &&
                        !((w as RouteGroupEntity)?.IsComplete == true)) == true))
                    {
                        // In landscape the pending tab is opened, in portrait the home tab, so the
                        // group is visible behind the dialog.
                        if (ViewModel.SelectedTab != SelectedTab.Home)
                        {
                            if (IsLandscapeMode)
                            {
                                await OnPendingTabClicked();
                            }
                            else
                            {
                                OnHomeTabClicked();
                            }
                        }

                        var group = items?.FirstOrDefault() as RouteGroupEntity;
                        // The dialog opens only for a started route while the activity is resumed.
                        if (group != null && Route.StartRouteTime != null && IsResumed)
                        {
                            // The group position fills the first placeholder; if the resource has
                            // a second placeholder, it is filled with the literal {0}, so the
                            // message still contains a {0} placeholder.
                            var message = string.Format(Resources.GetString(Resource.String.lift_of_calloutgroup),
                                group.Position.ToString(),
                                "{0}");

                            var reloadDialog = Dialog.AutoReloadDialog.NewInstance(
                                this,
                                group.RouteGroupId,
                                Resources.GetString(Resource.String.calloutgroup),
                                message,
                                false);
                            reloadDialog.Show(SupportFragmentManager, "AutoReloadRouteDialog");
                            // The reload handler is attached after Show, so the dialog raises
                            // AutoReload to StartAutoReloadTrip.
                            reloadDialog.AutoReload += StartAutoReloadTrip;
                        }
                    }
                }
                else if (e != null &&
                         e.GeofenceEventType == GeofenceEventType.Exited &&
                         e.SiteKind == SiteKind.LandfillSite &&
                         !Route.IsRouteDisposalDisabled &&
                         Route.RouteSpecification == RouteSpecification.Collection &&
                         !Route.IsWasteTransferEnabled &&
                         Route.CompletedRouteItems.Count > 0)
                {
                    // Applies only to collection routes with disposal allowed, waste transfer off
                    // and at least one completed route item; the disposal is recorded against the
                    // geofence owner id.
                    RecordGeofenceDisposalEvent!(e.OwnerId);
                }
            });
        }

        /// <summary>
        /// Colours a tab: the background and text colours are resolved through ContextCompat, and
        /// the icon is tinted with the same colour as the text.
        /// </summary>
        private void SetBackgroundAndForeGroundOfTab(LinearLayout layout, ImageView image, int iconId, int iconColorId, TextView text, int backgroundColorId)
        {
            layout.SetBackgroundColor(new global::Android.Graphics.Color(ContextCompat.GetColor(this, backgroundColorId)));
            text.SetTextColor(new global::Android.Graphics.Color(ContextCompat.GetColor(this, iconColorId)));
            SetIconAndIconColor(image, iconId, iconColorId);
        }

        private void SetIconAndIconColor(ImageView image, int iconId, int iconColorId)
        {
            var drawable = this.Resources.GetDrawable(iconId);
            // SrcIn keeps the drawable's shape and replaces its colour with the given resource
            // colour.
            drawable.SetColorFilter(this.Resources.GetColor(iconColorId), PorterDuff.Mode.SrcIn);
            image.SetImageDrawable(drawable);
        }
    }
}
