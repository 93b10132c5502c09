/*
 * Keeps the collection route screen's action bar and work-item button bar in step with the view
 * model, and sets up and queries the map area. Most methods read ViewModel.SelectedTab,
 * SelectedWorkItem, WorkItems and CollectionMode together with the Route entity, then enable,
 * check, badge, show or hide views. The menu methods return early, or do nothing, until the
 * options menu field and Route are set, so they only take effect after the menu has been created.
 * SetEBAMenuItem copies a waste-transfer flag from the application configuration onto Route,
 * broadcasts a save and then refreshes the tipping events icon and badge. LoadGoogleMaps inflates
 * the map container and requests the map asynchronously with this activity as callback, and
 * IsMapReady gates later map work on that setup.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Text;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.ViewPager.Widget;
using SYNOLIO.Broadcast;
using SYNOLIO.GPSMatching;
using SYNOLIO.Mobile.GarvoTra.Client.Collection;
using SYNOLIO.Mobile.GarvoTra.Client.Collection.Route;
using SYNOLIO.Mobile.GarvoTra.Client.Settings;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Android;
using SYNOLIO.Mobile.Client.Android.Mvvm;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Client.Configuration;
using SYNOLIO.Mobile.Entity.Mapping;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using Fragment = AndroidX.Fragment.App.Fragment;
using IMenu = Android.Views.IMenu;
using IOnClickListener = Android.Views.View.IOnClickListener;
using View = Android.Views.View;
using IOnMapReadyCallback = Android.Gms.Maps.IOnMapReadyCallback;
using MessagingCenter = GalaSoft.MvvmLight.Messaging.Messenger;
using SYNOLIO.Mobile.Mapping.Android;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Dialog;
using ZXing.Mobile;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Fragments.Hardware;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Services;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android
{
    using View = global::Android.Views.View;

    /// <summary>
    /// Collection route view.
    /// </summary>
    public partial class CollectionRouteView : MvvmActionBarActivity<CollectionRouteController>, ICollectionRouteView,
        IOnClickListener, AdapterView.IOnItemSelectedListener, IOnMapReadyCallback, SYNOLIO.Mobile.Client.Android.Widgets.MessageTickerFragment.IMessageTickerFragmentContext, 
        Collection.Fragments.NavigationJumpListDialog.INavigationJumpListDialogContext, IHardwareSummaryFragmentContext,
        Collection.Fragments.ManualLiftDialog.IManualLiftDialogContext, Dialog.ConfigureRouteScreenDialog.IConfigureRouteScreen,
        Dialog.RejectRouteDialog.IRejectRouteDialogContext, Dialog.StartWarningDialog.IAgreeWarningMessageContext, Dialog.UnacceptedGroupCalloutsDialog.IUnacceptedGroupCalloutsDialogContext, Dialog.StartRouteDialog.IConfirmStartRouteContext,
        Dialog.AgreeDialog.IAgreeContext, Collection.Fragments.POINavigationJumpListDialog.IPOINavigationJumpListDialogContext, Dialog.SelectableListDialog.ISelectableListDialogContext, Dialog.SerialNumberDialog.ISerialNumberDialogContext
    {
        /// <summary>
        /// Enables or disables every child button of WorkItemsActionBar from the selected work
        /// item. This only happens on the Route or Jobs tabs, and on any other tab every child is
        /// disabled. The flags are computed on the calling thread, and the buttons are changed on
        /// the UI thread.
        /// </summary>
        void SetWorkItemActionBarState()
        {
            if(ViewModel.SelectedTab == SelectedTab.Route ||
               ViewModel.SelectedTab == SelectedTab.Jobs)
            {
                // A null bar makes the comparison false, so the method returns both when the bar
                // is missing and when it has no children yet.
                if (!(WorkItemsActionBar?.ChildCount > 0))
                {
                    return;
                }

                // A selected item that is not an IRouteItemEntity becomes null here, which makes
                // each of the flags below false.
                var routeItem = ViewModel.SelectedWorkItem as IRouteItemEntity;

                // Enabled means the item exists, has not been queued by the driver, and is either
                // not a callout or a callout that was accepted. For example, an unaccepted callout
                // gives false.
                bool isEnabled= 
                    routeItem != null && 
                    !routeItem.QueuedByDriverTimestamp.HasValue && 
                    (!routeItem.IsCallout || routeItem.IsCalloutAccepted);

                // The same test as isEnabled, narrowed to work items of type Job.
                bool isRouteJobWithCriteria =
                    routeItem != null &&
                    routeItem.WorkItemType == WorkItemType.Job &&
                    !routeItem.QueuedByDriverTimestamp.HasValue &&
                    (!routeItem.IsCallout || routeItem.IsCalloutAccepted);

                // Only RouteJobEntity carries credit hold and waste transfer note data, so other
                // item types keep both flags false.
                var isCreditHold = false;
                var hasWasteTransferNote = false;
                if (routeItem is RouteJobEntity routeJobEntity)
                {
                    isCreditHold = routeJobEntity.IsCreditHold;
                    // A null note or null content makes the comparison false, so only non-empty
                    // note content counts.
                    hasWasteTransferNote = routeJobEntity.WasteTransferNote?.Content?.Length > 0;
                }

                // Used only for the quick-accept button on non-route items, and only in Collect
                // mode.
                bool isAcceptActionable =
                    routeItem != null &&(routeItem.IsActionable) &&
                    !isCreditHold &&
                    !hasWasteTransferNote&&
                    isEnabled &&
                    ViewModel.CollectionMode == CollectionMode.Collect;
                
                var isActionable = routeItem?.IsActionable ?? false;
                // Items that are not jobs, or jobs with no route group, count as active. A route
                // group only blocks buttons when it exists and has not been started.
                var isRouteGroupActive = (routeItem as RouteJobEntity)?.RouteGroup?.IsStarted ?? true;

                RunOnUiThread(() =>  {
                    this.LogUiEvent($"Setting work item action bar state");
                    for (int i = 0; i < WorkItemsActionBar.ChildCount; i++)
                    {
                        var view = WorkItemsActionBar.GetChildAt(i);

                        bool isAcceptAction = view is WorkItemActionBarImageButton imageButton && imageButton.ActionType == WorkItemActionBarButtonEntity.ActionType.Accept;

                        // Example: an enabled job on credit hold in Collect mode passes the second
                        // clause even when not actionable, but its Accept button fails the first
                        // clause because of the credit hold.
                        bool canEnableButton =
                            ((isAcceptAction && isRouteJobWithCriteria && !isCreditHold && !hasWasteTransferNote) ||  // If the button is accept AND work item is a route job with accept criteria...
                            (isEnabled && (isActionable || isCreditHold) && ViewModel.CollectionMode == CollectionMode.Collect)) // OR work item is enabled AND (actionable OR on credit hold) AND collection mode is Collect
                            && isRouteGroupActive;                                                                     // AND route group IS started (if any)

                        // Same test as isAcceptAction. The branches below are checked in order:
                        // helper photo-only mode, then Accept buttons, then the OldItems button,
                        // then every other button.
                        bool isQuickJobAccept = view is WorkItemActionBarImageButton wi && wi.ActionType == WorkItemActionBarButtonEntity.ActionType.Accept;
                        
                        // In helper photo-only mode, only the Accept button of a Route-type item
                        // can be enabled. Quick accept on jobs additionally needs
                        // IsQuickAcceptJobEnabledWithCriteria and isAcceptActionable.
                        if (ViewModel.SystemConfiguration.HelperAppPhotoOnly && IsHelperMode)
                        {
                            view.Enabled = routeItem?.WorkItemType == WorkItemType.Route && canEnableButton 
                                && isAcceptAction;
                        }
                        else if (isQuickJobAccept)
                            view.Enabled = routeItem?.WorkItemType == WorkItemType.Route
                                ? canEnableButton
                                : IsQuickAcceptJobEnabledWithCriteria()
                                  && isAcceptActionable
                                  && isRouteGroupActive;
                        else if (view is WorkItemActionBarImageButton imageBtn
                                 && imageBtn.ActionType == WorkItemActionBarButtonEntity.ActionType.OldItems)
                            view.Enabled = isEnabled && routeItem.WorkItemType == WorkItemType.Job;
                        else view.Enabled = ((!IsHelperMode || routeItem?.WorkItemType == WorkItemType.Route) && canEnableButton) 
                                            || isAcceptAction && routeItem?.WorkItemType == WorkItemType.Job && !IsQuickJobAcceptEnabled && isEnabled;
                    }
                });
            }
            else  
            {
                // On tabs other than Route and Jobs, every button is disabled without the
                // UI-thread dispatch used above.
                for (int i = 0; i < WorkItemsActionBar.ChildCount; i++)
                {
                    WorkItemsActionBar.GetChildAt(i).Enabled = false;
                }
            }
        }

        /// <summary>
        /// Rebuilds the visibility of the route menu items by sorting each item into a show list or
        /// a hide list, depending on collection mode, work item types, helper mode and route flags.
        /// The lists are applied at the end.
        /// </summary>
        private void RefreshRouteStartedMenuItems()
        {
            if (Route == null || menu == null)
            {
                return;
            }

            var showHidePanelMenuItem = menu.FindItem(Resource.Id.HidePanel);
            var lockMenuItem = menu.FindItem(Resource.Id.LockPanels);
            var lockCapturesMenuItem = menu.FindItem(Resource.Id.LockCaptures);
            var settingsMenuItem = menu.FindItem(Resource.Id.Settings);
            var cancelRouteMenuItem = menu.FindItem(Resource.Id.CancelRoute);
            var lockCardBarMenuItem = menu.FindItem(Resource.Id.LockCardBar);
            
            var tipRadarMenuItem = menu.FindItem(Resource.Id.ShowHideTippers); 

            // The item is checked when tip location markers are shown, which is the inverse of
            // HideTipLocationMapMarkers.
            if(tipRadarMenuItem!=null)
                tipRadarMenuItem.SetChecked(!Route.HideTipLocationMapMarkers);

            var poisMenuItem = menu.FindItem(Resource.Id.HidePOIs); 

            if (poisMenuItem != null)
            {
                poisMenuItem.SetChecked(ViewModel.ArePointsOfInterestVisible);
            }
            
            var monitorMenuItem = menu.FindItem(Resource.Id.Monitor);
            var quickNotesMenuItem = menu.FindItem(Resource.Id.QuickNotes);
            var navButtonMenuItem = menu.FindItem(Resource.Id.NavigationButton);
            var trackingModeMenuItem = menu.FindItem(Resource.Id.TrackingMode);
            var renameRouteMenuItem = menu.FindItem(Resource.Id.rename_route);
            var refreshRouteMenuItem = menu.FindItem(Resource.Id.RefreshRoute);

            // Refreshes the tipping events item first, because that item's visibility is handled
            // separately from the two lists below.
            SetEBAMenuItem();

            IList<IMenuItem> itemsToShow = new List<IMenuItem>();
            IList<IMenuItem> itemsToHide = new List<IMenuItem>();

            if (ViewModel.CollectionMode == CollectionMode.Collect)
            {
                itemsToHide.Add(showHidePanelMenuItem);

                // Rename is offered only when every work item is a route visit, helper apps are
                // enabled and this device is not in helper mode. An empty work item list passes
                // the All test.
                if (ViewModel.WorkItems.All(w => w is RouteVisitEntity) && ViewModel.SystemConfiguration.HelperMobileAppsEnabled && !IsHelperMode)
                {
                    itemsToShow.Add(renameRouteMenuItem);
                }
                else
                {
                    itemsToHide.Add(renameRouteMenuItem);
                }

                // Toilet items are left out, so they neither allow nor block resequencing.
                var workItems = ViewModel.WorkItems.Where((w) => w.WorkItemType != WorkItemType.Toilet);

                // Resequencing is possible when all remaining items are Route type, or when any
                // job has scheduled disposal enabled. An empty set passes the first test.
                bool canResequence = workItems.All(w => w.WorkItemType == WorkItemType.Route) ||
                                     workItems.Any(i => i is RouteJobEntity routeJob &&
                                                        routeJob.IsScheduleDisposalEnabled);

                // The cancel route item serves as the resequence option, so it is hidden when
                // route disposal is disabled, waste transfer is enabled, or resequencing is
                // impossible.
                if (Route.IsRouteDisposalDisabled || Route.IsWasteTransferEnabled || !canResequence)
                {
                    // Do not show or enable the option to resequence
                    itemsToHide.Add(cancelRouteMenuItem);
                }
                else
                {
                    // Show and enable the option to resequence
                    itemsToShow.Add(cancelRouteMenuItem);
                }

                // Requires more than one work item, and every one must be a RouteJobEntity that
                // allows resequencing. A null list compares false, and a single job gives false.
                bool isResequenceAllowed = ViewModel.WorkItems?.Count > 1
                                           && ViewModel.WorkItems
                                               .All(w => w is RouteJobEntity
                                                         && (w as RouteJobEntity).IsResequenceAllowed);
                
                if (isResequenceAllowed)
                {
                    itemsToShow.Add(lockMenuItem);
                }
                else
                {
                    itemsToHide.Add(lockMenuItem);
                }

                // Monitor, the tip radar item and refresh are always shown in Collect mode.
                itemsToShow.Add(monitorMenuItem);

                // Helper mode hides both lock options, because only the main device uses them.
                if (IsHelperMode)
                {
                    itemsToHide.Add(lockCapturesMenuItem);
                    itemsToHide.Add(lockCardBarMenuItem);
                }
                else 
                {
                    itemsToShow.Add(lockCapturesMenuItem);
                    itemsToShow.Add(lockCardBarMenuItem);
                }

                itemsToShow.Add(tipRadarMenuItem); 

                // Navigation and tracking mode items follow the enableNavigation field.
                if (enableNavigation)
                {
                    itemsToShow.Add(navButtonMenuItem);
                    itemsToShow.Add(trackingModeMenuItem);
                }
                else
                {
                    itemsToHide.Add(navButtonMenuItem);
                    itemsToHide.Add(trackingModeMenuItem);
                }

                itemsToShow.Add(refreshRouteMenuItem);
            }
            else
            {
                // Outside Collect mode, only the panel show/hide item and quick notes remain
                // visible from this set.
                itemsToShow.Add(showHidePanelMenuItem);
                itemsToHide.Add(cancelRouteMenuItem);
                itemsToHide.Add(monitorMenuItem);
                itemsToHide.Add(lockCapturesMenuItem);
                itemsToHide.Add(lockCardBarMenuItem); 
                itemsToHide.Add(tipRadarMenuItem);
                itemsToHide.Add(navButtonMenuItem);
                itemsToHide.Add(refreshRouteMenuItem);
                itemsToHide.Add(renameRouteMenuItem);
                itemsToHide.Add(lockMenuItem);
            }

            // Quick notes is shown in every mode.
            itemsToShow.Add(quickNotesMenuItem);

            ShowMenuItems(itemsToShow);

            HideMenuItems(itemsToHide);
        }

        /// <summary>
        /// Requests a layout pass and a redraw of the window's root view. This is posted to the UI
        /// thread, so any thread can call it.
        /// </summary>
        public void ForceUiRefresh()
        {
          RunOnUiThread(() =>
          {
            this.LogUiEvent();
            View rootView = this.Window?.DecorView?.RootView;
            if (rootView != null)
            {
              rootView.RequestLayout();
              rootView.Invalidate();
            }
            else
            {
              this.LogUiEvent($"rootView is null");
            }
          });
        }

        /// <summary>
        /// Sets the fixed GPS image from the trackingMarkers entry for the route's current
        /// TrackingMode. The icon is tinted white while tracking is enabled, and with the disabled
        /// colour otherwise. It needs ViewModel.Route to be set.
        /// </summary>
        public void RefreshFixedGpsIcon()
        {
            if (fixedGpsImage != null)
            {
                fixedGpsImage.SetImageResource(trackingMarkers[base.ViewModel.Route.TrackingMode]);

                if (trackingEnabled)
                {
                    fixedGpsImage.SetColorFilter(Color.White);
                }
                else
                {
                    fixedGpsImage.SetColorFilter(Resources.GetColor(Resource.Color.gps_disabled_icon));
                }
            }
        }

        /// <summary>
        /// Runs only when every work item is Route type and the route has waste transfer enabled.
        /// It copies the configuration's triggered flag onto Route when they differ and broadcasts
        /// a save of the route, then updates the icon on the UI thread. SetJobEBAMenuItem runs
        /// afterwards in every case, on the calling thread.
        /// </summary>
        public void SetEBAMenuItem()
        {
            if (ViewModel.WorkItems.All(w => w.WorkItemType == WorkItemType.Route) && Route.IsWasteTransferEnabled)
            {
                if (Route.IsWasteTransferEventTriggered != ApplicationManager.Instance.GetConfiguration().IsRouteWasteTransferEventTriggered)
                {
                    Route.IsWasteTransferEventTriggered = ApplicationManager.Instance.GetConfiguration().IsRouteWasteTransferEventTriggered;
                    ((IBroadcaster)ApplicationManager.Instance).Broadcast(new SaveEntityMessage<CollectionRouteEntity>(Route));
                }

                RunOnUiThread(() =>
                {
                    SetEBAMenuIcon(ApplicationManager.Instance.GetConfiguration().IsRouteWasteTransferEventTriggered);
                });
            }

            SetJobEBAMenuItem();
        }

        public void SetJobEBAMenuItem()
        {
            if (menu != null)
            {
                // For job-only routes, any job that has a triggered event, is incomplete and is
                // not queued by the driver marks the icon as triggered. It then returns before the
                // hide step below.
                if (ViewModel.WorkItems.All(w => w.WorkItemType == WorkItemType.Job))
                {
                    var tippingEvents = ViewModel.WorkItems.Where(w => (w as RouteJobEntity).IsWasteTransferEventTriggered &&
                                                      w.IsComplete == false && (w as RouteJobEntity).QueuedByDriverTimestamp==null);

                    if (tippingEvents.Any())
                    {
                        SetEBAMenuIcon(true);
                        return;
                    }
                }

                // Routes without waste transfer have the tipping events item hidden, unless the
                // job check above already returned.
                if (!Route.IsWasteTransferEnabled)
                {
                    var tippingEventsMenu = menu.FindItem(Resource.Id.TippingEvents);

                    List<IMenuItem> sad = new List<IMenuItem>();

                    sad.Add(tippingEventsMenu);

                    HideMenuItems(sad);
                }
            }

        }

        /// <summary>
        /// Counts jobs that have a triggered event, are incomplete and are not queued by the
        /// driver, but only when every work item is a RouteJobEntity. Otherwise the count stays
        /// zero. Example: three jobs, two triggered, one of those complete, gives a count of 1 and
        /// a badge reading "1".
        /// </summary>
        private void SetEBAMenuIcon(bool isEventTriggered)
        {
            int count = 0;
            if (ViewModel.WorkItems.All(w => w is RouteJobEntity))
            {
                count = ViewModel.WorkItems.Where(w => (w as RouteJobEntity).IsWasteTransferEventTriggered &&
                                                       w.IsComplete == false && (w as RouteJobEntity).QueuedByDriverTimestamp == null).Count();
            }
            var tippingEventsMenu = menu.FindItem(Resource.Id.TippingEvents);
            var tippingEventsIcon = tippingEventsMenu.Icon;

            // The badge is set up only when the count is above zero. At zero, a badge that was
            // shown earlier is hidden.
            if (count > 0)
            {
                // Create notification icon for TE Indicator:
                ConfigureCustomMenuItem(tippingEventsMenu, Resource.Drawable.tets_notification_icon);

                // Set up the primary image for triggered event:
                tippingEventsMenu.ActionView.FindViewById<ImageView>(Resource.Id.tetsImageView).SetColorFilter(Resources.GetColor(Resource.Color.disabled_icon));

                // Set up the alert badge indicator for triggered event:
                tippingEventsMenu.ActionView.FindViewById(Resource.Id.teiAlertBadgeImageView).Visibility = ViewStates.Visible;
                // Colours the alert badge with select_color.
                tippingEventsMenu.ActionView.FindViewById<ImageView>(Resource.Id.teiAlertBadgeImageView).SetColorFilter(Resources.GetColor(Resource.Color.select_color));

                // Set up the alert count for triggered event:
                tippingEventsMenu.ActionView.FindViewById(Resource.Id.teiAlertTextView).Visibility = ViewStates.Visible;
                // The "0" format writes the count as a whole number with no decimals.
                tippingEventsMenu.ActionView.FindViewById<TextView>(Resource.Id.teiAlertTextView).Text = count.ToString("0");

                // Show menu item on the ActionBar:
                tippingEventsMenu.SetShowAsAction(ShowAsAction.Always);
            }
            else if (tippingEventsMenu.ActionView != null)
            {
                // With no action view, there is no badge to hide.
                tippingEventsMenu.ActionView.FindViewById(Resource.Id.teiAlertBadgeImageView).Visibility = ViewStates.Gone;
                tippingEventsMenu.ActionView.FindViewById(Resource.Id.teiAlertTextView).Visibility = ViewStates.Gone;
            }

            // A triggered event tints the menu icon with disabled_icon, and otherwise with
            // tips_color. Mutate is called first so the tint is not applied to drawable state
            // shared with other users of the same resource.
            if (isEventTriggered)
            {
                if (tippingEventsIcon != null)
                {
                    tippingEventsIcon.Mutate();
                    tippingEventsIcon.SetColorFilter(Resources.GetColor(Resource.Color.disabled_icon), PorterDuff.Mode.SrcAtop);
                }
            }
            else
            {
                if (tippingEventsIcon != null)
                {
                    tippingEventsIcon.Mutate();
                    tippingEventsIcon.SetColorFilter(Resources.GetColor(Resource.Color.tips_color), PorterDuff.Mode.SrcAtop);
                }
            }

            List<IMenuItem> items = new List<IMenuItem>();

            items.Add(tippingEventsMenu);

            // The tipping events item is visible only in Collect mode, whatever the count.
            if (base.ViewModel.CollectionMode == CollectionMode.Collect)
            {
                ShowMenuItems(items);
            }
            else
            {
                HideMenuItems(items);
            }
        }

        /// <summary>
        /// Stores the triggered flag in the application configuration. SetEBAMenuItem later reads
        /// that value and copies it onto the route.
        /// </summary>
        public void SaveWasteTransferEventConfiguration(bool savingValue)
        {
            ConfigurationHelper.WriteConfiguration((config) =>
            {
                config.ConfigurationCollection.IsRouteWasteTransferEventTriggered = savingValue;
            });
        }

        /// <summary>
        /// Shows the unread message count as a badge on the Monitor item's action view, reusing the
        /// same badge view ids as the tipping events item. A count above zero forces the item onto
        /// the action bar. A zero or null count hides the badge and shows the item only if there is
        /// room.
        /// </summary>
        private void RefreshMessagesMenuItem()
        {
            if (menu == null)
            {
                return;
            }

            var messagingMenuItem = menu.FindItem(Resource.Id.Monitor);

            if(messagingMenuItem!=null)
            {
                if (messageSettings.UnreadMessageCount is int messageCount && messageCount > 0)
                {
                    messagingMenuItem.ActionView.FindViewById(Resource.Id.teiAlertBadgeImageView).Visibility = ViewStates.Visible;
                    messagingMenuItem.ActionView.FindViewById(Resource.Id.teiAlertTextView).Visibility = ViewStates.Visible;
                    messagingMenuItem.ActionView.FindViewById<TextView>(Resource.Id.teiAlertTextView).Text = messageSettings.UnreadMessageCount.Value.ToString("0");

                    messagingMenuItem.SetShowAsAction(ShowAsAction.Always);
                }
                else
                {
                    messagingMenuItem.ActionView.FindViewById(Resource.Id.teiAlertBadgeImageView).Visibility = ViewStates.Gone;
                    messagingMenuItem.ActionView.FindViewById(Resource.Id.teiAlertTextView).Visibility = ViewStates.Gone;

                    messagingMenuItem.SetShowAsAction(ShowAsAction.IfRoom);
                }
            }
        }

        /// <summary>
        /// The map counts as ready only when Google Maps is enabled, the helper exists and reports
        /// ready, and mapping has not been turned off through killMapping.
        /// </summary>
        private bool IsMapReady()
        {
            var result = false;

            if (IsGoogleMapsEnabled &&
                mapHelper != null &&
                mapHelper.IsMapReady &&
                killMapping == false)
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Returns the second waypoint as the destination only when the navigation route has
        /// exactly two waypoints, and null otherwise.
        /// </summary>
        private IMarker GetRouteDestination()
        {
            IMarker destination = null;
            if (navigateRoute != null && navigateRoute.Waypoints.Count == 2)
            {
                destination = navigateRoute.Waypoints[1];
            }
            return destination;
        }

        /// <summary>
        /// With Google Maps, closes the info window on the selected work item's marker, if that
        /// marker is found. Otherwise it asks the guided navigation helper to highlight an empty
        /// marker id.
        /// </summary>
        private void HideMapMarkerInfoWindow()
        {
            if (IsGoogleMapsEnabled && mapHelper != null)
            {
                if (base.ViewModel.SelectedWorkItem != null)
                {
                    var marker =
                        FindMapMarkerById(base.ViewModel.SelectedWorkItem.WorkItemId, base.ViewModel.SelectedWorkItem.WorkItemType, false);

                    if (marker != null)
                    {
                        mapHelper.HideMarkerInfoWindow(marker);
                    }
                }
            }
            else if (guidedNavigationHelper != null)
            {
                guidedNavigationHelper.ZoomAndHighlightMarker(string.Empty);
            }
        }

        /// <summary>
        /// Waits one second on a background task, then on the UI thread stretches the mapFrame
        /// container to match its parent in both directions and lays it out again. It does nothing
        /// if that container is not found.
        /// </summary>
        private void ReloadGuidedNavContainer()
        {
            // Add delay to let the views load up.
            Task.Delay(1000).ContinueWith(t =>
            {
                RunOnUiThread(() =>
                {
                    this.LogUiEvent();
                    FrameLayout guidedNavLayoutContainer = FindViewById<FrameLayout>(Resource.Id.mapFrame);

                    if (guidedNavLayoutContainer != null)
                    {          
                        LinearLayout.LayoutParams lp = new LinearLayout.LayoutParams(
                            LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.MatchParent);

                        guidedNavLayoutContainer.LayoutParameters = lp;
                        guidedNavLayoutContainer.Invalidate();
                        guidedNavLayoutContainer.RequestLayout();
                    }
                });
            });
        }

        /// <summary>
        /// Maps a GPS matching range status to a colour name. Any value not listed keeps "grey".
        /// </summary>
        private string GetGpsMatchingRangeColour(GPSMatchingRangeStatusEnum GPSMatchingRangeStatus)
        {
            string gpsMatchingRangeColour = "grey";

            switch (GPSMatchingRangeStatus)
            {
                case GPSMatchingRangeStatusEnum.InRange:
                    gpsMatchingRangeColour = "green";
                    break;
                case GPSMatchingRangeStatusEnum.OutOfRange:
                    gpsMatchingRangeColour = "red";
                    break;
                case GPSMatchingRangeStatusEnum.WarmingUp:
                    gpsMatchingRangeColour = "blue";
                    break;
                case GPSMatchingRangeStatusEnum.NoData:
                    gpsMatchingRangeColour = "grey";
                    break;
            }

            return gpsMatchingRangeColour;
        }

        /// <summary>
        /// Valid only when a current position exists and its latitude and longitude pass
        /// CoordinateHelper.ValidateCoordinate.
        /// </summary>
        private bool IsCurrentLocationValid()
        {
            return locationSettings?.CurrentPosition != null &&
                   CoordinateHelper.ValidateCoordinate(locationSettings.CurrentPosition.Lat,
                       locationSettings.CurrentPosition.Lng);
        }

        /// <summary>
        /// When map functionality is enabled on routes, inflates the maps container, finds the map
        /// fragment and requests the map asynchronously, with this activity receiving the callback.
        /// It also wires the closest-visits toggle. Any exception is caught and dropped, leaving in
        /// place whatever steps had already run.
        /// </summary>
        private void LoadGoogleMaps()
        {
          try
          {
            if (GarvoTraConfigurationCollection.Instance.IsMapFunctionalityEnabledOnRoutes)
            {
              FilterMapLayout.Visibility = ViewStates.Visible;

              IsGoogleMapsEnabled = true;

              var frameLayoutMapContainer = FindViewById<LinearLayout>(Resource.Id.mapContainer);

              this.mapsFragmentContainer = LayoutInflater.Inflate(Resource.Layout.maps_fragment_container, null);
              frameLayoutMapContainer.AddView(this.mapsFragmentContainer);

              // The fragment is looked up by id after the container layout is inflated and added,
              // so it must come from that layout.
              this.mapFrag = (SupportMapFragment)SupportFragmentManager.FindFragmentById(Resource.Id.mapFragment);

              mapFrag.View.Visibility = ViewStates.Gone;
              mapFrag.GetMapAsync(this);
              mapFrag.View.Visibility = ViewStates.Visible;

              this.toggleClosestVisitsView = FindViewById<TextView>(Resource.Id.toggleClosestVisits);

              if (toggleClosestVisitsView != null)
              {
                toggleClosestVisitsView.Click += OnToggleClosestVisits;
              }

              // The number of closest visits used by the toggle comes from configuration.
              toggleCount = GarvoTraConfigurationCollection.Instance.CollectionRouteToggleClosestVisitsCount;
            }
            else if (this.IsLandscapeMode)
            {
              // With maps off in landscape, the incomplete-route landscape layout fills the map
              // container instead.
              var linearLayoutWithMapFragment = FindViewById<LinearLayout>(Resource.Id.mapContainer);
              var duplicateMapFragment = LayoutInflater.Inflate(Resource.Layout.collection_route_incomplete_landscape, null);
              linearLayoutWithMapFragment.AddView(duplicateMapFragment);
            }
            else
            {
              // With maps off in portrait, the map filter controls are hidden.
              FilterMapLayout.Visibility = ViewStates.Gone;
            }
          }
          catch (Exception)
          {
            //Swallow exception here.
          }
        }

        /// <summary>
        /// The map is in view either on the Map tab in portrait, or on the ClosestVisits sub-tab in
        /// landscape.
        /// </summary>
        private bool IsMapClicked()
        {
            var tabClicked = base.ViewModel.SelectedTab.Equals(SelectedTab.Map) && !IsLandscapeMode;

            if (tabClicked == false)
            {
                tabClicked =
                    base.ViewModel.SelectedSubTab.Equals(SelectedSubTab.ClosestVisits) && IsLandscapeMode;
            }

            return tabClicked;
        }
    }
}
