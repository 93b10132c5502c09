/*
 * Loads disposal sites and points of interest through broadcast messages and hands them to the
 * view, adding geofence metadata for disposal sites when asked. Rebuilds the work item list from
 * the route's items, then pushes it to the presented list and selection. Drives route completion.
 * ReloadWorkItems fetches route items through RouteItemHelper, merges them with the current items
 * in incomingItemsProcessor, and replaces WorkItems through ModifyWorkItems; SendWorkItemsToView
 * then fills PresentedWorkItems. OnCompleteRoute checks the disposal requirement, sorts out the
 * incomplete items, and after confirmation runs one of three completion actions, which end in
 * routeActor calls.
 */
using SYNOLIO.Mobile.Entity.Mapping;
using System.Collections.Concurrent;
using SYNOLIO.Mobile.GarvoTra.Client.Extensions;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.Client.GPS;
using SYNOLIO.Mobile.Client.IO;

namespace SYNOLIO.Mobile.GarvoTra.Client
{
    using SYNOLIO.Mobile.GarvoTra.Client.Collection.Route;
    using SYNOLIO.Mobile.GarvoTra.Client.Collection.Route.Items;
    using SYNOLIO.Mobile.GarvoTra.Client.Collection.Route.Vehicle;
    using SYNOLIO.Mobile.GarvoTra.Client.Resources;
    using SYNOLIO.Mobile.GarvoTra.Client.Util;
    using SYNOLIO.Mobile.GarvoTra.Client.View;
    using SYNOLIO.Mobile.GarvoTra.Entity;
    using SYNOLIO.Mobile.Client.Broadcast;
    using SYNOLIO.Mobile.Client.Broadcast.Dialog;
    using SYNOLIO.Mobile.Client.Broadcast.Entity;
    using SYNOLIO.Mobile.Client.Broadcast.IO;
    using SYNOLIO.Mobile.Client.Request.Dialog;
    using SYNOLIO.Mobile.Entity;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    public partial class CollectionRouteController : GarvoTraBaseController<ICollectionRouteView>
    {
        #region Broadcast actions

        /// <summary>
        /// Requests every disposal supplier site and passes the result to the view. When
        /// isRefreshGeofenceData is set, it also builds one geofence entry per site with valid
        /// locations and appends it to View.GeofenceEventMetadata; nothing is removed from that
        /// collection here.
        /// </summary>
        private void RefreshDisposalSites(bool isRefreshDisposalSiteMarkers, bool isRefreshGeofenceData)
        {
            Broadcast(
                new GetAllEntitiesMessage<DisposalSupplierSiteEntity>(sites =>
                {
                    View.SetDisposalSites(sites, isRefreshDisposalSiteMarkers);

                    if (isRefreshGeofenceData)
                    {
                        // The same configured default customer radius is used both to test the
                        // site locations and to build the geofence data, so the filter and the
                        // conversion agree.
                        var disposalSitesData = sites?.Where(s =>
                                s.HasGeofenceValidSiteLocations(SystemConfiguration
                                    .MobileGeoFenceDefaultCustomerRadiusMetres))
                            .ToList();
                        foreach (var s in disposalSitesData)
                        {
                            var geofenceData = s.SupplierSiteToGeofenceData(SystemConfiguration
                                .MobileGeoFenceDefaultCustomerRadiusMetres, Route);
                            // Each appended entry is stamped with the current route's GUID.
                            geofenceData.RouteGUID = Route.GUID;
                            View.GeofenceEventMetadata.Add(geofenceData);
                        }
                    }
                }));
        }

        /// <summary>
        /// Requests every point of interest, keeps those with valid coordinates, and gives them to
        /// the view sorted nearest first.
        /// </summary>
        private void RefreshPointsOfInterest(bool isRefreshPointOfInterestMarkers, bool isRefreshGeofenceData)
        {
            Broadcast(new GetAllEntitiesMessage<PointOfInterestEntity>(pois =>
            {
                var pointsOfInterest = pois?.Where(p => p.HasValidCoordinates).ToList();
                // Without a current position, no distances are computed, so the sort uses whatever
                // DistanceFromPosition values the entities already hold.
                if (CurrentPosition != null)
                {
                    foreach (var poi in pointsOfInterest)
                    {
                        // The distance is in kilometres, rounded to two decimals (for example
                        // 1.23456 becomes 1.23).
                        if (poi.Latitude.HasValue && poi.Longitude.HasValue)
                        {
                            //store distance to point of interest 
                            //this is used to order to the list on screen
                            poi.DistanceFromPosition = Math.Round(GPSMaths.DistanceInKM(
                                new GPSCoordinate(CurrentPosition.Lat, CurrentPosition.Lng),
                                new GPSCoordinate(poi.Latitude.Value, poi.Longitude.Value)), 2);
                        }
                    }
                }

                // OrderBy is stable, so points at equal distance keep their filtered order.
                View.SetPointsOfInterest(
                    pointsOfInterest.OrderBy(p => p.DistanceFromPosition).ToList(), isRefreshPointOfInterestMarkers);
            }));
        }

        #endregion Broadcast actions

        /// <summary>
        /// Runs the filter service on a thread-pool thread so the caller can await it without
        /// blocking.
        /// </summary>
        public Task<CollectionRouteFilterResult> Filter(CollectionRouteFilterRequest filterRequest)
        {
            return Task.Run(() => filterService.Filter(filterRequest));
        }

        /// <summary>
        /// Test helper that replaces the contents of WorkItems in place, so the existing collection
        /// instance is kept.
        /// </summary>
        public void ReloadWorkItemsForTesting(List<IWorkItemEntity> workItemEntities)
        {
            WorkItems.Clear();
            WorkItems.AddRange(workItemEntities);
        }

        /// <summary>
        /// Returns the controller's own collection, not a copy, so a test sees later changes and
        /// any change it makes affects the controller.
        /// </summary>
        public IList<IWorkItemEntity> GetWorkItemsForTesting()
        {
            return WorkItems;
        }

        /// <summary>
        /// Rebuilds WorkItems from a fresh fetch of the route's items and then invokes
        /// onItemsReloaded. Items completed or rejected on another device are filtered out, and
        /// route groups are added only after all other items.
        /// </summary>
        private void ReloadWorkItems(Action onItemsReloaded = null)
        {
            // Calls from different threads to start a reload are serialized on reloadItemsLock.
            lock (reloadItemsLock)
            {
                RouteItemHelper.GetRouteItems(this, Route, (routeItems) =>
                {
                    // Before the route has started, and when configuration sends callouts to the
                    // pending list, every callout not yet accepted is marked accepted before
                    // processing.
                    if (!Route.StartRouteTime.HasValue)
                    {
                        if (SystemConfiguration.SendCalloutsToPendingListInMobile && routeItems?.Any(ri => ri.IsCallout && !ri.IsCalloutAccepted) == true)
                        {
                            routeItems
                                .Where(ri => ri.IsCallout && !ri.IsCalloutAccepted).ForEach(x => x.IsCalloutAccepted = true);
                        }
                    }

                    // The request is built from the current work items, so the processor can merge
                    // the incoming route items with what already exists.
                    var incomingRequest = GetWorkItems(workItems => new ProcessIncomingRouteItemsRequest()
                    {
                        ExistingWorkItems = workItems,
                        IncomingRouteItems = routeItems,
                        Route = Route,
                        Actions = Actions
                    });

                    // The configured AttachSignatureToRouteVisit flag is passed through to the
                    // processor together with the request.
                    var newWorkItems =
                        incomingItemsProcessor.Process(incomingRequest,
                            SystemConfiguration.AttachSignatureToRouteVisit);

                    ModifyWorkItems((async workItems =>
                    {
                        // The list is rebuilt from scratch. Status changes are enabled only when
                        // the route tracks time at some level other than None.
                        workItems.Clear();
                        workItems.IsStatusChangeEnabled = Route.TimeTracking != TimeTrackingLevel.None;

                        // Route groups are held back and added after the other items, because
                        // IsValidTrip looks for jobs already in workItems.
                        var newRouteGroups = newWorkItems.OfType<RouteGroupEntity>();
                        // The route-group query keeps reading the original list it was created
                        // from, so reassigning newWorkItems does not empty it.
                        newWorkItems = newWorkItems.Except(newRouteGroups).ToList();
                        foreach (var workItem in newWorkItems)
                        {
                            // An item rejected on another device is dropped. An item completed on
                            // another device is kept only if it carries images, matched lifts or
                            // driver notes. Any other item is kept.
                            if (!workItem.WasRejectedByAnotherDevice &&
                                (!workItem.WasCompletedByAnotherDevice ||
                                 (workItem.WasCompletedByAnotherDevice && await IsItemChanged(workItem))))
                            {
                                workItems.Add(workItem);
                            }
                        }

                        foreach (var routeGroup in newRouteGroups)
                        {
                            // Standard groups are always added. Trip groups are added only when
                            // IsValidTrip accepts them against the items already added.
                            if (routeGroup.RouteGroupType == RouteGroupType.Standard || IsValidTrip(routeGroup, workItems))
                            {
                                //Add route groups when: 
                                //   1) it's a route group trip and a work item has been added for this group
                                //   2) it's a standard route group
                                workItems.Add(routeGroup);
                            }

                        }
                    }));

                    // Runs once the rebuild delegate has been handed to ModifyWorkItems.
                    onItemsReloaded?.Invoke();
                });
            }

            // Rebuilds the lift tag index once per reload, after the lock is released.
            LiftProcessorHelper.Instance.BuildTagIndex();
        }

        /// <summary>
        /// Returns true only for a Trip group that has at least one RouteJobEntity in workItems
        /// with its RouteGroupId, or that is started and not complete. For example, an empty trip
        /// group that has started but not finished still counts.
        /// </summary>
        private bool IsValidTrip(RouteGroupEntity routeGroup, WorkItemsCollection workItems)
        {
            return
                routeGroup.RouteGroupType == RouteGroupType.Trip &&
                (
                    workItems.Any(p => p is RouteJobEntity job && job.RouteGroupId == routeGroup.RouteGroupId)
                    || (routeGroup.IsStarted && !routeGroup.IsComplete)
                );
        }

        /// <summary>
        /// The image lookup is always awaited first. Lifts and notes are checked only when no image
        /// is found.
        /// </summary>
        private async Task<bool> IsItemChanged(IWorkItemEntity workItem) => await ContainsImages(workItem) || ContainsLifts(workItem) || ContainsNotes(workItem);

        /// <summary>
        /// Only a route visit can count as having notes, and whitespace-only driver feedback does
        /// not count; jobs return false.
        /// </summary>
        private bool ContainsNotes(IWorkItemEntity workItem)
        {
            return workItem is RouteVisitEntity routeVisit && !string.IsNullOrWhiteSpace(routeVisit.DriverFeedback);
        }

        private bool ContainsLifts(IWorkItemEntity workItem)
        {
            // Only a route visit can count as having lifts, and only when MatchedLiftEvents is
            // above zero.
            return workItem is RouteVisitEntity routeVisit && routeVisit.MatchedLiftEvents > 0;
        }

        /// <summary>
        /// Builds the file key from the item's runtime type name and its WorkItemId. For a
        /// RouteVisitEntity with id 42 the key is ("RouteVisitEntity", 42). Any loaded file means
        /// the item has images.
        /// </summary>
        private async Task<bool> ContainsImages(IWorkItemEntity workItem)
        {
            var filePathParts = new ImageFile(workItem.GetType().Name, workItem.WorkItemId);
            var result = await asyncBroadcaster.BroadcastAsync(new LoadFileMessage<ImageFile>(filePathParts));
            return result.Count > 0;
        }

        /// <summary>
        /// Keeps the selection at the same index after the list changes. If the index is now past
        /// the end, the last item is selected; if there was no selection (a negative index), the
        /// first item is selected; and if the tab is not selected or the list is empty, the
        /// selection is cleared. Example: with 5 items left and a previous index of 5, the last
        /// item is selected.
        /// </summary>
        public void SetSelectNextWorkItem()
        {
            var selectedPosition = SelectedWorkItemPosition;

            if (IsWorkItemTabSelected && PresentedWorkItems.Count > 0)
            {
                if (selectedPosition >= 0)
                {
                    SelectedWorkItem = selectedPosition >= PresentedWorkItems.Count
                        ? PresentedWorkItems.LastOrDefault()
                        : PresentedWorkItems[selectedPosition];
                }
                else
                {
                    SelectedWorkItem = PresentedWorkItems.FirstOrDefault();
                }
            }
            else
            {
                SelectedWorkItem = null;
            }
        }

        /// <summary>
        /// Async counterpart of SendWorkItemsToView. It takes no lock, does not check
        /// isCompletingWorkItems, and always refreshes the presented list.
        /// </summary>
        public async Task SendWorkItemsToViewAsync()
        {
            UpdateAllStatistics();

            if (Route.ShowTopWorkItemOnly)
            {
                PresentedWorkItems.Reset(GetTopWorkItemOnlyList());
            }
            else
            {
                await RefreshPresentedWorkItems();
            }

            RefreshActiveRouteGroupHeader();
            CreateGeofenceForTripJobs();
        }

        public void SendWorkItemsToView(bool refreshMarkers = false, bool refreshWorkItems = true)
        {
            // Timing considerations..
            // We don't want to perform other functions while SendWorkItemsToView is still running.
            // In the event of a download route request, the following sequence of events can occur:
            //    DownloadedRoute -> CollectionRouteViewModel.Completed() -> CollectionRouteController.SendWorkItemsToView + GetCalloutActions()[Async]
            // The function SendWorkItemsToView was causing a crash by the time GetCalloutActions() had completed processing the work items
            // as the list was being modified to have RouteGroup IWorkItemEntity.
            lock (workItemsViewLock)
            {
                // Statistics are updated even when the list refresh below is skipped.
                UpdateAllStatistics();

                // The presented list is left untouched while work items are being completed or
                // when the caller turns off refreshWorkItems.
                if (!isCompletingWorkItems && refreshWorkItems)
                {
                    if (Route.ShowTopWorkItemOnly)
                    {
                        PresentedWorkItems.Reset(GetTopWorkItemOnlyList());
                    }
                    else
                    {
                        // Run off the UI context and wait, so the refresh finishes inside the view lock
                        // and its exceptions reach the caller.
                        Task.Run(() => RefreshPresentedWorkItems()).GetAwaiter().GetResult();
                    }
                }
            }

            // The group header and the trip geofences are updated after the view lock is released.
            RefreshActiveRouteGroupHeader();
            CreateGeofenceForTripJobs();
        }

        /// <summary>
        /// Shows the active route group header on the UI thread through the dispatcher, and only
        /// when a group is active.
        /// </summary>
        private void RefreshActiveRouteGroupHeader()
        {
            if (ActiveRouteGroup != null)
            {
	            uiDispatcher.CheckBeginInvokeOnUI(()=>View.ShowActiveRouteGroup());
            }
        }


        /// <summary>
        /// Acts only while the flag is true, and clears it when any job on the route has scheduled
        /// disposal enabled. Nothing here sets it back to true.
        /// </summary>
        private void SetIsRouteDisposalDisabled()
        {
            if (Route?.IsRouteDisposalDisabled ?? false)
            {
                Route.IsRouteDisposalDisabled = !(WorkItems?.Any(w => w.WorkItemType == WorkItemType.Job && (w as RouteJobEntity).IsScheduleDisposalEnabled) == true);
            }
        }

        /// <summary>
        /// Acts only while the flag is false, and sets it when any job has volume disposal. Once it
        /// is true, this method leaves it alone.
        /// </summary>
        private void SetIsVolumeDisposalOnRoute()
        {
            if (Route?.IsVolumeDisposal == false)
            {
                Route.IsVolumeDisposal =
                    WorkItems?.Any(w => w.WorkItemType == WorkItemType.Job && (w as RouteJobEntity).IsVolumeDisposal) == true;
            }
        }

        /// <summary>
        /// Does nothing once the route has started. When configured to complete the last active
        /// route, the dialog lists the other routes that are started but not completed; otherwise
        /// helper mode starts the route at once, and the normal mode shows the dialog with an empty
        /// list.
        /// </summary>
        private void OnShowStartRouteDialog()
        {
            if (!Route.StartRouteTime.HasValue)
            {
                if (GarvoTraConfigurationCollection.Instance.CompleteLastActiveRoute)
                {
                    Broadcast(new GetAllEntitiesMessage<CollectionRouteEntity>(routes =>
                    {
                        // The current route is excluded by comparing ids.
                        routes = routes.Where(r =>
                            r.GetId() != Route.GetId() && r.StartRouteTime.HasValue && !r.IsCompleted).ToList();

                        string[] routeDescriptions = new string[routes.Count];

                        for (int i = 0; i < routes.Count; i++)
                        {
                            routeDescriptions[i] = routes[i].Description;
                        }

                        View.ShowStartRouteMessageDialog(routeDescriptions);

                    }));
                }
                else
                {
                    if (IsHelperMode)
                    {
                        View.StartRoute?.Invoke();
                    }
                    else
                    {
                        View.ShowStartRouteMessageDialog(Array.Empty<string>());
                    }
                }
            }
        }

        /// <summary>
        /// A mandatory disposal with no disposals recorded blocks completion and shows only the
        /// disposal dialog. Otherwise the state of the incomplete items selects the action: if all
        /// are queued, the queued items are saved and the route completed; if some are outstanding,
        /// the route and its items are completed with a reason; if none, only the route is
        /// completed.
        /// </summary>
        private void OnCompleteRoute(bool skipConfirmationDialog)
        {
            if (Route.DisposalRequirementLevel ==
                RequirementLevelEnum.Mandatory && Route.NumberOfDisposals < 1)
            {
                View.ShowDisposalRequiredDialog();
            }
            else
            {
                // All is checked only over incomplete route items. If the only incomplete items
                // are not route items, All over an empty sequence is true and the queued path is
                // taken.
                var (hasIncompleteItems, allIncompleteQueued) = GetWorkItems(workItems =>
                {
                    var hasIncompleteItems = workItems.HasIncompleteItems;
                    var allIncompleteQueued = hasIncompleteItems
                        && workItems
                            .Where(x => !x.IsComplete && x is IRouteItemEntity)
                            .All(x => ((IRouteItemEntity)x).QueuedByDriverTimestamp.HasValue);

                    return (hasIncompleteItems, allIncompleteQueued);
                });

                // The queued check comes first. For example, 3 incomplete route items that all
                // have QueuedByDriverTimestamp take this branch, but if one of them lacks it, the
                // outstanding-items branch is taken.
                if (allIncompleteQueued)
                {
                    ConfirmAndExecute(skipConfirmationDialog, strings.AreYouSure, CompleteQueuedItemsAndRoute);
                }
                else if (hasIncompleteItems)
                {
                    ConfirmAndExecute(skipConfirmationDialog, strings.AreYouSure_OutstandingRouteItems, CompleteRouteAndIncompleteItems);
                }
                else
                {
                    ConfirmAndExecute(skipConfirmationDialog, strings.AreYouSure, CompleteRoute);
                }
            }

            // Lift metrics are flushed whichever branch ran, including when the disposal dialog
            // was shown.
            LiftProcessorHelper.Instance.FlushLiftMetrics();
        }

        /// <summary>
        /// Runs the action at once when the dialog is skipped. Otherwise it shows a choice dialog
        /// titled with the Complete string and runs the action only on Accept; any other choice
        /// does nothing.
        /// </summary>
        private void ConfirmAndExecute(bool skipConfirmationDialog, string confirmMessage, Action action)
        {
            if (skipConfirmationDialog)
            {
                action.Invoke();
                return;
            }

            Broadcast(new ShowChoiceDialogMessage(this, strings.Complete, confirmMessage, false,
                delegate (DialogChoice choice)
                {
                    if (choice == DialogChoice.Accept)
                    {
                        action.Invoke();
                    }
                }));
        }

        /// <summary>
        /// With status change enabled, completes the route at once without a reason; otherwise it
        /// asks for a Job-category reason first. The request saves without posting immediately.
        /// </summary>
        private void CompleteRouteAndIncompleteItems()
        {
            void onReasonSelected(ReasonEntity reason)
            {
                // The reason is cleared whenever status change is enabled at the time this
                // callback runs.
                if ((GetWorkItems(workItems => workItems?.IsStatusChangeEnabled) ?? false) == true)
                {
                    reason = null;
                }

                // SaveAndPostImmediately is false, so this request does not ask for the items to
                // be posted at once.
                var request = new CompleteRouteAndIncompleteItemsRequest(Route)
                {
                    SaveAndPostImmediately = false,
                    ReasonSet = reason
                };

                routeActor.CompleteRouteAndIncompleteItems(request);
            }

            if (GetWorkItems(workItems => workItems?.IsStatusChangeEnabled) ?? false)
            {
                onReasonSelected(null);
            }
            else
            {
                ShowReasonSelector(onReasonSelected, ReasonCategoryEnum.Job);
            }
        }

        /// <summary>
        /// Collects the incomplete route items, marks them completed with the request's reason, and
        /// then saves and posts the completed and rejected items using the request's immediacy
        /// flag.
        /// </summary>
        private void CompleteIncompleteItems(CompleteRouteAndIncompleteItemsRequest request)
        {
            var incompleteRouteItems = GetWorkItems(workItems => workItems
                .GetIncompleteItems<IRouteItemEntity>().OfType<IRouteItemEntity>().ToList());
            DoRouteItemCompletion(incompleteRouteItems, request.ReasonSet);
            SaveAndPostCompletedAndRejectedItems(null, request.SaveAndPostImmediately);
        }

        /// <summary>
        /// Please note: Currently this Mobile Client's implementation only supports using RejectReason when completing route items
        /// </summary>
        /// <param name="incompleteRouteItems"></param>
        private void DoRouteItemCompletion(IList<IRouteItemEntity> incompleteRouteItems, ReasonEntity reason)
        {
            // Holds routeVisitsLock for the whole pass. Items that are already complete or already
            // carry a reject reason are skipped, and every other item is flagged as unserviced on
            // completion. The reason is applied only to jobs; visits get no reject reason here.
            lock (routeVisitsLock)
            {
                foreach (var routeItem in incompleteRouteItems)
                {
                    if (!routeItem.IsComplete && !routeItem.RejectReasonId.HasValue)
                    {
                        routeItem.IsUnservicedOnComplete = true;

                        switch (routeItem.WorkItemType)
                        {
                            case WorkItemType.Visit:
                                var routeVisit = (RouteVisitEntity)routeItem;
                                // The linked lift events are posted before the visit is saved, and
                                // only when lifts were matched.
                                if (routeVisit.HasLiftEventsMatched)
                                {
                                    PostLinkedLiftEvents(routeVisit);
                                }

                                Broadcast(new SaveEntityMessage<RouteVisitEntity>(routeVisit, () =>
                                {
                                    // this Task.Run is a workaround to get around of broadcasting the
                                    // SaveEntityMessage request while CompleteRouteAndIncompleteItems is
                                    // broadcasting the LoadFileMessage request which has a lock on a SQLiteConnection
                                    // when there are lifts to save against the route visit
                                    Task.Run(() =>
                                    {
                                        Broadcast(new LoadCompatibleFileMessage<RouteVisitImageFile>(new RouteVisitImageFile
                                            { ParentId = routeVisit.RouteVisitId },
                                            images =>
                                            {
                                                // A null or empty image result creates no actions.
                                                // Otherwise each visit image gets a SaveFile action.
                                                if ((images?.Count ?? 0) > 0)
                                                {
                                                    images.CreateActions(Actions, ActionType.SaveFile);
                                                }
                                            }));
                                    });
                                }));
                                break;
                            case WorkItemType.Job:
                                // A null reason leaves both the reject id and the description
                                // null.
                                routeItem.RejectReasonId = reason?.ReasonId;
                                routeItem.RejectReasonDescription = reason?.Description;

                                var routeJob = routeItem as RouteJobEntity;
                                // Start and end times are set before the save, so the saved job
                                // includes them.
                                SetRouteJobStartTime(routeJob);
                                SetRouteJobEndTime(routeJob);

                                Broadcast(new SaveEntityMessage<RouteJobEntity>(routeJob, () =>
                                {
                                    // this Task.Run is a workaround to get around of broadcasting the
                                    // SaveEntityMessage request while CompleteRouteAndIncompleteItems is
                                    // broadcasting the LoadFileMessage request which has a lock on a SQLiteConnection
                                    Task.Run(() =>
                                    {
                                        Broadcast(new LoadCompatibleFileMessage<RouteJobContainerImageFile>(new RouteJobContainerImageFile
                                            { ParentId = routeJob.RouteJobId },
                                            images =>
                                            {
                                                if ((images?.Count ?? 0) > 0)
                                                {
                                                    images.CreateActions(Actions, ActionType.SaveFile);
                                                }
                                            }));
                                    });
                                }));
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread and stores the task for tests. The steps run in order: stop
        /// background processing, save and post the completed and rejected items, then complete the
        /// route. If any step throws, the later steps are skipped and the exception is broadcast as
        /// a notification instead of reaching the caller.
        /// </summary>
        private void CompleteQueuedItemsAndRoute()
        {
            completeQueuedItemsAndRouteTask = Task.Run(() =>
            {
                try
                {
                    StopBackgroundProcessing();

                    SaveAndPostCompletedAndRejectedItems();

                    CompleteRoute();
                }
                catch (Exception ex)
                {
                    Broadcast(new SYNOLIO.Mobile.Broadcast.Notification.NotificationMessage(ex, nameof(CompleteQueuedItemsAndRoute)));
                }
            });
        }

        /// <summary>
        /// This is a test function!!
        /// It allows the unit tests to await the completion of CompleteQueuedItemsAndRoute().
        /// If this function is used in production code, issues could occur when this task is overwritten.
        /// </summary>
        /// <returns></returns>
        public Task GetCompleteQueuedItemsAndRouteTaskForTesting() => completeQueuedItemsAndRouteTask ?? Task.CompletedTask;

        /// <summary>
        /// Test entry point that saves and posts with a null first argument, posting immediately by
        /// default.
        /// </summary>
        internal void SaveAndPostCompletedAndRejectedItemsForTesting(bool saveAndPostImmediately = true) => SaveAndPostCompletedAndRejectedItems(null, saveAndPostImmediately);

        /// <summary>
        /// Route completion itself is delegated entirely to routeActor.
        /// </summary>
        private void CompleteRoute()
        {
            routeActor.CompleteRoute();
        }
    }
}
