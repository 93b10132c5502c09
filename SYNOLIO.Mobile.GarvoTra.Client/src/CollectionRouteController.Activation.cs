/*
 * Runs the route screen's activation lifecycle for the collection route controller. On first
 * activation it records a route-start event, starts optional helpers such as lift processing,
 * inventory validation lists and stop-list sync, and loads actions, materials and exclusions. Each
 * later activation rebuilds the rejection reason lists, pushes settings into the view, reloads
 * work items and restarts background processing, which deactivation stops again. Tab changes go
 * through RefreshPresentedWorkItems, which filters WorkItems and resets PresentedWorkItems. Manual
 * matching and job search open the owning route group before reloading and reselecting an item.
 */
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Broadcast.Notification;
using NotificationMessage = SYNOLIO.Mobile.Broadcast.Notification.NotificationMessage;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Client.View;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Mobile.Entity.Util;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.VisualBasic;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Mail;
using System.Threading;
using System.Threading.Tasks;

namespace SYNOLIO.Mobile.GarvoTra.Client
{
    public partial class CollectionRouteController : GarvoTraBaseController<ICollectionRouteView>
    {
        /// <summary>
        /// Sets up route-wide state: a stats notice, optional helpers, an automatic route start
        /// when no start time exists, the route-start event, and the action, material and exclusion
        /// lists.
        /// </summary>
        protected override void OnFirstActivated(object sender, EventArgs e)
        {
            this.Broadcast(new NotificationMessage($"#Stats: Route Screen Open : {DateTime.UtcNow}"));
            this.View.UpdateSortIcon(SortIconType.NoAction);

            base.OnFirstActivated(sender, e);

            // Lift processor events are wired only for Tank and Metrix route specifications.
            if (Route.RouteSpecification == RouteSpecification.Tank || Route.RouteSpecification == RouteSpecification.Metrix)
            {
                SetLiftProcessorHelperEvents();
            }

            this.View.SaveWasteTransferEventConfiguration(Route.IsWasteTransferEventTriggered);

            if (GarvoTraConfigurationCollection.Instance.IsRouteStartBeforeDownload)
            {
                SendImmediateRequest();
            }

            // A fresh token source is created before the inventory tasks below read its Token, so
            // both tasks share one cancellation.
            this.cancellationTokenSource = new CancellationTokenSource();

            // Preview mode shows a warning instead of starting the route. Outside preview,
            // OnStartRoute is called only when the route has no start time yet.
            if (GarvoTraConfigurationCollection.Instance.RoutePreviewModeEnabled)
            {
                this.View.ShowWarningDialog();
            }
            else if (!Route.StartRouteTime.HasValue)
            {
                OnStartRoute();
            }

            // Used when the Inventory Validation functionality has been enabled
            if (Route.IsInventoryValidationEnabled && (InventoryValidationListHelper != null))
            {
                try
                {
                    var token = this.cancellationTokenSource.Token;
                    var loadInventoryValidationListTask = Task.Run(() => this.InventoryValidationListHelper.LoadExistingInventoryValidationList(token), token);
                    // The continuation runs only on fault. Reading t.Exception marks the exception
                    // as observed, so a failed background load is not reported as an unobserved
                    // task exception.
                    loadInventoryValidationListTask.ContinueWith(t => { _ = t.Exception; }, TaskContinuationOptions.OnlyOnFaulted);

                    var loadServerInventoryValidationListTask = Task.Run(() => this.InventoryValidationListHelper.GetInventoryValidationList(token), token);
                    loadServerInventoryValidationListTask.ContinueWith(t => { _ = t.Exception; }, TaskContinuationOptions.OnlyOnFaulted);
                }
                catch (Exception ex)
                {
                    // This catch only sees failures raised while the tasks are being scheduled.
                    // Exceptions thrown inside the tasks end in the continuations above.
                    this.Broadcast(new NotificationMessage(ex.Message, isError: true));
                }
            }

            // Create Route Start Event
            if (Route.StartRouteTime.HasValue && !Route.IsCompleted)
            {
                // Tank routes record the event with a Tank owner type and all other routes with
                // Route. The timestamp is in UTC.
                GarvoTra.Entity.EventEntity routeStartEvent = new GarvoTra.Entity.EventEntity()
                {
                    Timestamp = DateTime.UtcNow,
                    OwnerId = this.Route.RouteId,
                    OwnerGUID = this.Route.GUID,
                    OwnerType = this.Route.RouteSpecification == RouteSpecification.Tank ? EntityOwnerType.Tank : EntityOwnerType.Route,
                    EventType = EventEntityTypeEnum.RouteStarted,
                    VehicleCode = this.applicationManager.LoggedInVehicle.VehicleCode,
                    VehicleId = this.applicationManager.LoggedInVehicle.VehicleId,
                    DriverId = this.applicationManager.LoggedInUserId,
                    DriverName = this.applicationManager.LoggedInUsername
                };

                // Coordinates are filled in only when the location manager reports a valid fix;
                // otherwise they keep their default values.
                if (LocationManager.HasValidLocation())
                {
                    routeStartEvent.Latitude = LocationManager.GetCurrentLocation().Location.Latitude;
                    routeStartEvent.Longitude = LocationManager.GetCurrentLocation().Location.Longitude;
                }

                this.SendDataImmediateToTheServer(routeStartEvent);

                // GetValueOrDefault turns a null period into 0, so both null and non-positive
                // periods skip stop-list sync. A period of 300 starts it.
                if (Route.StopListPollingPeriod.GetValueOrDefault() > 0)
                {
                    this.InitializeStopListHandlerAndSync();
                }
            }

            this.LoadActions();

            GetAllMaterials();

            if (Route.LiftDistributionEnabled)
            {
                // The shared lift processor is started with this controller and the settings
                // service.
                LiftProcessorHelper.Instance.Start(this, settingsService);
            }

            RefreshDigitalContainerPickListState();

            LoadRouteExclusions();
        }

        /// <summary>
        /// Declared async void, so callers cannot await it. Everything after the Task.WhenAll below
        /// runs once the reject reasons have loaded, after the caller has already returned.
        /// </summary>
        protected override async void OnActivated(object sender, EventArgs e)
        {
            base.OnActivated(sender, e);

            // OnDeactivated sets this back to false.
            isViewActive = true;

            this.View.SetLocationSettings(locationSettings);
            this.View.SetProximitySettings(proximitySettings);
            this.View.SetTrackingEnabled(isTrackingEnabled);
            this.View.RefreshFixedGpsIcon();
            // The view receives the current flag before it is cleared near the end of this method,
            // so it sees true only until this method has run once.
            this.View.SetFirstActivated(isFirstActivation);
            this.View.SetWorkItemActionBarButtons(WorkItemActionBarButtons);
            this.View.RefreshRoute();
            this.View.IsLoadInspectionEnabled = settingsService.IsFeatureEnabled("0");
            vehicleStatsHelper = new Client.LocalPersistence.VehicleStatisticsHelper(this);

            // All four rejection lists are rebuilt on each activation. Only the route-visit list
            // is limited to the route's allowed reject reasons.
            RouteItemRejections = new Collection.Route.Rejection.RejectionsViewModel(reasonsProvider, ReasonCategoryEnum.RouteVisitRejection).SetAllowedRejectReasons(Route.AllowedRejectReasons);
            CalloutRejections = new Collection.Route.Rejection.RejectionsViewModel(reasonsProvider, ReasonCategoryEnum.RouteCalloutRejection);
            RouteGroupRejections = new Collection.Route.Rejection.RejectionsViewModel(reasonsProvider, ReasonCategoryEnum.RouteGroupRejection);
            ScheduleGroupRejections = new Collection.Route.Rejection.RejectionsViewModel(reasonsProvider, ReasonCategoryEnum.ScheduleGroupRejection);
            // The four reason refreshes for the route's company outlet run at the same time, and
            // the rest of the method waits for all of them.
            await Task.WhenAll(
                RouteItemRejections.RefreshRejectReasonsAsync(Route.CompanyOutletId),
                CalloutRejections.RefreshRejectReasonsAsync(Route.CompanyOutletId),
                RouteGroupRejections.RefreshRejectReasonsAsync(Route.CompanyOutletId),
                ScheduleGroupRejections.RefreshRejectReasonsAsync(Route.CompanyOutletId));

            RefreshMessages();
            LoadConfigurationRouteScreenSetting();

            // Tank routes show this route's lifts and reset the manual-matching flag. Other routes
            // get an empty list, which clears any lifts shown before.
            if (Route.RouteSpecification == RouteSpecification.Tank)
            {
                ((IMapLifts)View).SetLifts(LiftProcessorHelper.Instance.GetLiftsByRouteId(Route.RouteId));
                LiftProcessorHelper.Instance.IsManualMatchingControllerOpen = false;
            }
            else
            {
                ((IMapLifts)View).SetLifts(new List<MappedLift>());
            }

            // Collection mode and the proximity thread both follow whether a route start time
            // exists: started routes run the thread and unstarted routes stop it.
            CollectionMode = Route.StartRouteTime.HasValue ? Collection.Route.CollectionMode.Start : Collection.Route.CollectionMode.NotStart;

            if (Route.StartRouteTime.HasValue)
            {
                StartProximityThread();
            }
            else
            {
                StopProximityThread();
            }

            // Work items are reloaded unless a completion is in progress. When routes may start
            // before download, a completed first sync forces the reload anyway.
            if (!isCompletingWorkItems || (GarvoTraConfigurationCollection.Instance.IsRouteStartBeforeDownload && Route.IsFirstSyncComplete))
            {
                ReloadWorkItems(() =>
                {
                    // Order inside the callbacks: reload items, query trip state, then refresh the
                    // map, restore the filter button, run initial tab loading, send items to the
                    // view and start background processing.
                    IsAnyTripStarted(async (b) =>
                    {
                        RefreshMapWorkItems((SelectedWorkItem as RouteGroupEntity) ?? ActiveRouteGroup);
                        await View.SetSelectedFilterButton(SelectedTab);
                        await ViewInitialUILoading();
                        await SendWorkItemsToViewAsync();
                        StartBackgroundProcessing();
                        View.SetTurnByTurnVisibility(IsNavigationEnabledForSelectedItem());
                        // Quick accept is enabled only when no trip view is open, configuration
                        // allows it, and every work item is a job or a group that RouteItemHelper
                        // treats as a trip. All returns true for an empty list, so an empty route
                        // enables it when configuration allows.
                        if (!View.IsTripOpened)
                            View.IsQuickJobAcceptEnabled = SYNOLIO.Mobile.Client.ApplicationManager.Instance.GetConfiguration().IsQuickCompleteJobEnabled && WorkItems != null && WorkItems.All(w =>
                            {
                                if (w is RouteJobEntity) return true;
                                var item = w as RouteGroupEntity;
                                return item != null && RouteItemHelper.IsTrip(item);
                            });
                        View.ConfigureWorkItemActionBar();

                        // The next item is chosen only when nothing is selected, so an existing
                        // selection is kept.
                        if (SelectedWorkItem == null)
                            SetSelectNextWorkItem();
                    });
                });
            }

            SetIsRouteDisposalDisabled();
            SetIsVolumeDisposalOnRoute();
            isFirstActivation = false;

            // OnDeactivated unregisters the same handler, which keeps one registration per active
            // period.
            MessengerInstance.Register<Collection.Route.Statistics.StatisticsChangedMessage>(this, SaveStatistics);
            // The null-conditional chain leaves both coordinates null when there is no current
            // location.
            View.CurrentLatitude = LocationManager.GetCurrentLocation()?.Location?.Latitude;
            View.CurrentLongitude = LocationManager.GetCurrentLocation()?.Location?.Longitude;
        }

        private async Task ViewInitialUILoading()
        {
            // The flag is cleared before the tab handler is awaited, so a second call during that
            // await does not repeat the initial tab load. Landscape mode opens the Pending tab and
            // portrait opens Home.
            if (View.IsInitialUILoading)
            {
                View.IsInitialUILoading = false;
                if (View.IsLandscapeMode)
                {
                    await View.OnPendingTabClicked();
                }
                else 
                {
                    this.View.OnHomeTabClicked();
                }
            }
        }

        private bool IsNavigationEnabledForSelectedItem()
        {
            // Returns false when nothing is selected or the selection is not a route item.
            return (SelectedWorkItem as IRouteItemEntity)?.HasValidCoordinates ?? false;
        }

        /// <summary>
        /// Load all Actions from the Database
        /// </summary>
        private void LoadActions()
        {
            // Loaded actions are appended to Actions without clearing it first; a null result
            // leaves the list unchanged.
            this.Broadcast(new GetAllEntitiesMessage<ActionEntity>(actions =>
            {
                if (actions != null)
                {
                    this.Actions.AddRange(actions);
                }
            }));
        }

        private void InitializeStopListHandlerAndSync()
        {
            // The polling period is copied to the application manager before the handler is
            // registered and the stop-list sync starts.
            SYNOLIO.Mobile.Client.ApplicationManager.Instance.StopListPollingPeriod = Route.StopListPollingPeriod;
            SYNOLIO.Mobile.Client.ApplicationManager.Instance.RegisterStopListHandler(Route.RouteId);
            // This controller's sync is paused while the stop-list sync starts and resumed right
            // after.
            this.PauseSync();
            SYNOLIO.Mobile.Client.ApplicationManager.Instance.StartStopListSync();
            this.ResumeSync();

            // Removing the handler before adding it keeps a single subscription even when this
            // method runs more than once.
            SYNOLIO.Mobile.Client.ApplicationManager.Instance.HWServicesStopListTriggeredEventReceived -= OnHWServicesStopListTriggeredEventReceived;
            SYNOLIO.Mobile.Client.ApplicationManager.Instance.HWServicesStopListTriggeredEventReceived += OnHWServicesStopListTriggeredEventReceived;
        }

        public void UpdateQueuedItems()
        {
            // The countdown is recomputed only while the Queued tab is shown, but the count below
            // is updated on every call.
            List<IRouteItemEntity> queuedItems = GetQueuedItems();
            if (SelectedTab == Collection.Route.SelectedTab.Queued)
            {
                foreach (IRouteItemEntity queuedItem in queuedItems)
                {
                    // Remaining seconds equal the grace period minus the whole seconds since the
                    // driver queued the item. With a grace period of 120 and 45.7 seconds elapsed,
                    // the result is 120 - 45 = 75. It goes negative once the grace period has
                    // passed.
                    queuedItem.SecondsUntilSentToServer = SystemConfiguration.QueuedItemGracePeriod - (int)(DateTime.Now - queuedItem.QueuedByDriverTimestamp.Value).TotalSeconds;
                }

                // The list is reset only when the number of queued items has changed. Otherwise
                // the countdowns change on the existing items, and the property-change notice
                // below refreshes them.
                if (QueuedItemsCount != queuedItems.Count)
                    PresentedWorkItems.Reset(queuedItems);

                RaisePropertyChangedUiThread(nameof(PresentedWorkItems));
            }

            QueuedItemsCount = queuedItems.Count;
        }

        private void OnHWServicesStopListTriggeredEventReceived(object sender, SYNOLIO.Mobile.Entity.StopListTriggeredEvent e)
        {
            // A vehicle-owned event whose additional info is JSON holding the stop-list file name,
            // its update status and the current route id.
            GarvoTra.Entity.EventEntity stopListTriggeredEvent = new GarvoTra.Entity.EventEntity()
            {
                Timestamp = DateTime.UtcNow,
                OwnerId = SYNOLIO.Mobile.Client.ApplicationManager.Instance.LoggedInVehicle.VehicleId,
                OwnerType = EntityOwnerType.Vehicle,
                VehicleCode = SYNOLIO.Mobile.Client.ApplicationManager.Instance.LoggedInVehicle.VehicleCode,
                VehicleId = SYNOLIO.Mobile.Client.ApplicationManager.Instance.LoggedInVehicle.VehicleId,
                EventType = EventEntityTypeEnum.StopListHandler,
                DriverId = SYNOLIO.Mobile.Client.ApplicationManager.Instance.LoggedInUserId,
                DriverName = SYNOLIO.Mobile.Client.ApplicationManager.Instance.LoggedInUsername,
                AdditionalInfo = SYNOLIO.Mobile.Entity.Util.JsonSerialization.ToJsonString(new SYNOLIO.Mobile.Entity.EventAdditionalInfo()
                {
                    StopListName = e.FileName,
                    StopListUpdateStatus = e.Status,
                    RouteId = this.Route.RouteId
                })
            };
            // Posted through a PostEntityMessage broadcast, unlike the route-start event, which is
            // sent straight to the server.
            this.Broadcast(new PostEntityMessage<GarvoTra.Entity.EventEntity>(stopListTriggeredEvent));
        }

        /// <summary>
        /// Makes sure multiple visits are not marked as complete at the same time
        /// </summary>
        private async Task AutoCompleteVisits()
        {
            await this.autoCompleteVisitsSemaphore.WaitAsync();
            try
            {
            // ToList takes a snapshot, so removing visits from visitsToAutoComplete inside the
            // loop does not disturb the enumeration.
            var visits = visitsToAutoComplete?.ToList();
            if (visits?.Count > 0)
            {
                foreach (var visit in visits)
                {
                    await CompleteRouteItem(visit.RouteVisitId, WorkItemType.Visit, false);
                    // A visit is removed only after its completion has been awaited. If
                    // CompleteRouteItem throws, the visit stays queued, and the semaphore below is
                    // still released.
                    visitsToAutoComplete.Remove(visit);
                }
            }
            }
            finally
            {
                this.autoCompleteVisitsSemaphore.Release();
            }
        }

        private void OnManualMobileMatchingOpened(object sender, ControllerShownEventArgs e)
        {
            // This flag is cleared again in OnManualMobileMatchingClosed and when a Tank route is
            // activated.
            LiftProcessorHelper.Instance.IsManualMatchingControllerOpen = true;
        }

        private void SelectJobSearchItem(IWorkItemEntity selectedJobSearchItem)
        {
            // The item must be a route item, because the cast throws otherwise. A null group id
            // means the item belongs to no group.
            var jobSearchItemGroupId = ((IRouteItemEntity)selectedJobSearchItem).RouteGroupId;
            if (ActiveRouteGroupId != jobSearchItemGroupId)
            {
                // The group is opened only when it differs from the active one and the item is
                // ungrouped or its group is among the loaded work items.
                if (jobSearchItemGroupId == null || WorkItems.Any(w => (w as RouteGroupEntity)?.RouteGroupId == jobSearchItemGroupId.Value))
                {
                    isGroupOpenedByManualMatching = false;
                    // Auto-select is turned off before the group opens. The job search item is
                    // then assigned in the reload callback below, after the items reach the view.
                    View.DisableAutoSelect();
                    OnOpenRouteGroup(jobSearchItemGroupId);
                }
            }

            ReloadWorkItems(async () =>
            {
                await SendWorkItemsToViewAsync();
                SelectedWorkItem = selectedJobSearchItem;
            });
        }

        private void OnManualMobileMatchingClosed(object sender, ControllerClosedEventArgs e)
        {
            // Only visit results are handled. Any other result, or none, just clears the
            // manual-matching flag at the end.
            if (e.ControllerResult != null && e.ControllerResult is RouteVisitEntity)
            {
                var closedVisit = e.ControllerResult as IWorkItemEntity;

                if (SelectedWorkItem == null)
                {
                    // The closed visit becomes the selection only when nothing is selected and it
                    // is not the route's last completed visit. The last matched visit is recorded
                    // in the same no-selection case.
                    if (Route.LastCompletedRouteVisit == null || closedVisit.WorkItemId != Route.LastCompletedRouteVisit.RouteVisitId)
                        SelectedWorkItem = closedVisit;

                    Route.LastMatchedRouteVisit = closedVisit as RouteVisitEntity;
                }

                // The group is taken from the closed visit itself, whatever item is selected.
                var closedVisitGroupId = (closedVisit as RouteVisitEntity).RouteGroupId;
                if (ActiveRouteGroupId != closedVisitGroupId)
                {
                    // The flag is true only for the duration of OnOpenRouteGroup, so that call can
                    // tell the group was opened by manual matching.
                    isGroupOpenedByManualMatching = true;
                    OnOpenRouteGroup(closedVisitGroupId);
                    isGroupOpenedByManualMatching = false;
                }

                ReloadWorkItems(async () =>
                {
                    await SendWorkItemsToViewAsync();

                    // On proximity-ordered routes the first presented item is selected and pushed
                    // to the view, since the reload may have reordered the list.
                    if (Route.IsProximityOrderedVisits)
                    {
                        SelectedWorkItem = this.PresentedWorkItems.FirstOrDefault();
                        this.View.SetSelectedWorkItem(SelectedWorkItem);
                    }
                });
            }

            LiftProcessorHelper.Instance.IsManualMatchingControllerOpen = false;
        }

        protected override void OnDeactivated(object sender, EventArgs e)
        {
            isViewActive = false;
            MessengerInstance.Unregister<Collection.Route.Statistics.StatisticsChangedMessage>(this, SaveStatistics);
            // Background processing is restarted by the reload callback in OnActivated.
            StopBackgroundProcessing();
            base.OnDeactivated(sender, e);
        }

        public void IsAnyTripStarted(Action<bool> handleStartedResult)
        {
            base.Broadcast(new GetAllEntitiesMessage<CollectionRouteEntity>(routes =>
            {
                // Checks every route's groups for one that is a started, incomplete Trip, stores
                // the answer in IsTripInProgress, and then passes it to the optional callback.
                IsTripInProgress = routes.SelectMany(r => r.RouteGroups).Any(g => g.IsStarted && g.RouteGroupType == RouteGroupType.Trip && !g.IsComplete);

                if (handleStartedResult != null)
                {
                    handleStartedResult(IsTripInProgress);
                }
            }));
        }

        public async Task SetSelectedTab(Collection.Route.SelectedTab selectedTab)
        {
            // Selecting the tab that is already active does nothing, so no refresh or reselection
            // happens.
            if (this.selectedTab != selectedTab)
            {
                this.selectedTab = selectedTab;
                await RefreshPresentedWorkItems();

                // The remembered item is restored only if its stored index is still within the
                // presented list. For example, index 5 with 3 presented items falls back to the
                // first item, or to null when the list is empty.
                if (tabSelectedWorkItems.TryGetValue(this.selectedTab, out var item) &&
                    item.Item2 >= 0 &&
                    item.Item2 < this.PresentedWorkItems.Count)
                {
                    SelectedWorkItem = item.Item1;
                }
                else
                {
                    SelectedWorkItem = this.PresentedWorkItems.FirstOrDefault();
                }

                RaisePropertyChangedUiThread(nameof(SelectedTab));
            }
        }

        private async Task RefreshPresentedWorkItems()
        {
            var request = new Collection.Route.CollectionRouteFilterRequest
            {
                WorkItems = this.WorkItems,
                Route = this.Route,
                ActiveRouteGroup = this.ActiveRouteGroup
            };

            var result = await Filter(request);

            // Pending and SmartBin both show the filter's pending list. Trip flow keeps the
            // filter's order unchanged.
            if (selectedTab == Collection.Route.SelectedTab.Pending || selectedTab == Collection.Route.SelectedTab.SmartBin)
            {
                IEnumerable<IWorkItemEntity> pending;
                if (this.IsTripFlow)
                {
                    pending = result.Pending;
                }
                else
                {
                    // Proximity ordering puts items with no distance last by treating them as
                    // double.MaxValue, then breaks ties by position and id. Distances 120, none
                    // and 40 give 40, 120, none. Without proximity, items sort by id when every
                    // position is 0 and by position otherwise.
                    var allWithoutPosition = result.Pending.All(x => x.Position == 0);
                    if (Route.IsProximityOrderedVisits)
                    {
                        pending = result.Pending.OrderBy(x => x.ProximityMeters ?? double.MaxValue)
                                     .ThenBy(x => x.Position)
                                     .ThenBy(x => x.WorkItemId);
                    }
                    else if (allWithoutPosition)
                    {
                        pending = result.Pending.OrderBy(x => x.WorkItemId);
                    }
                    else
                    {
                        pending = result.Pending.OrderBy(x => x.Position);
                    }
                }

                // ToArray evaluates the ordering once before the presented list is reset.
                ResetPresentedWorkItems(pending.ToArray());
            }
            else if (selectedTab == Collection.Route.SelectedTab.Queued)
            {
                ResetPresentedWorkItems(result.Queued);
            }
            else if (selectedTab == Collection.Route.SelectedTab.Callouts)
            {
                ResetPresentedWorkItems(result.Callouts);
            }

            // Both counts come from all WorkItems, not from the filtered result. Callouts count
            // only while not yet accepted.
            CalloutItemsCount = this.WorkItems.OfType<IRouteItemEntity>().Count(x => x.IsCallout && !x.IsCalloutAccepted);
            // With a grace period of zero or less the queued count is always 0. Otherwise it
            // counts incomplete items that have a queue timestamp.
            QueuedItemsCount = SystemConfiguration.QueuedItemGracePeriod > 0 ? this.WorkItems.OfType<IRouteItemEntity>().Count(x => !x.IsComplete && x.QueuedByDriverTimestamp != null) : 0;
            RaisePropertyChangedUiThread(nameof(PresentedWorkItems));
        }
    }
}
