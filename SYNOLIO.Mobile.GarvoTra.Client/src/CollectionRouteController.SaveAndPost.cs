/*
 * Moves route items that the driver has queued into the completed state, saves and posts them,
 * recalculates GPS matching ranges for route visits, and posts lift events linked to a visit.
 * Under routeVisitsLock, items whose queue time has passed the grace period are marked complete,
 * recorded as completed markers and history entries, and broadcast as save messages. The callbacks
 * on those messages then send a complete or reject message, and for visits that message's callback
 * posts the linked lift events. Route, CollectionStats and LiftProcessorHelper.Instance are shared
 * across these paths, and the route is saved last with the caller's callback.
 */
using SYNOLIO.GPSMatching;
using SYNOLIO.Mobile.GarvoTra.Client.LocalPersistence;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace SYNOLIO.Mobile.GarvoTra.Client
{
    public partial class CollectionRouteController : GarvoTraBaseController<ICollectionRouteView>
    {
        /// <summary>
        /// Each call starts a new thread. The work runs only when a recalculation is pending, GPS
        /// matching is enabled and both the maximum range and the minimum proximity are set.
        /// </summary>
        private void RecalculateGPSRanges()
        {
            (new Thread((ThreadStart)(() =>
            {
                // The lock makes concurrent calls run one after another. A later caller then finds
                // GPSRecalculateRanges already cleared and does nothing, unless the earlier run
                // failed and set the flag back.
                lock (calculateGpsMatchingRangesLock)
                {
                    if (Route.GPSRecalculateRanges && Route.GPSMatchingEnabled &&
                        Route.GPSMatchingMaximumRange != null && Route.GPSMatchingMinimumProximity != null)
                    {
                        // The flag is raised for the whole recalculation and lowered after the
                        // try/catch, whether the work succeeded or threw.
                        LiftProcessorHelper.Instance.AreWeRecalculatingGPS = true;
                        try
                        {
                            Broadcast(new NotificationMessage("Start GPS calculations"));
                            // Only visits with valid coordinates take part, so visits without
                            // coordinates keep their earlier range values.
                            List<RouteVisitEntity> visits = GetWorkItems(workItems => workItems
                                .OfType<RouteVisitEntity>().Where(r => r.HasValidCoordinates).ToList());

                            // The casts from nullable are covered by the null checks in the
                            // condition above.
                            GpsMatchingUtils.PopulateGpsMatchingRanges(visits, (double)Route.GPSMatchingMaximumRange, (double)Route.GPSMatchingMinimumProximity);
                            foreach (RouteVisitEntity visit in visits)
                            {
                                // For each computed visit, the work-item entry with the same id
                                // and type is looked up. The three computed values are copied onto
                                // it and it is saved. Ids with no matching entry are skipped.
                                IRouteItemEntity unorderedRouteVisit = GetWorkItems(workItems =>
                                    workItems.FindRouteItemById<IRouteItemEntity>(visit.GetId(), WorkItemType.RouteVisit));
                                if (unorderedRouteVisit != null)
                                {
                                    unorderedRouteVisit.DistanceToNeighbour = visit.DistanceToNeighbour;
                                    unorderedRouteVisit.GPSMatchingRange = visit.GPSMatchingRange;
                                    unorderedRouteVisit.GPSMatchingRangeStatus = visit.GPSMatchingRangeStatus;
                                    RouteVisitEntity routeVisit = unorderedRouteVisit as RouteVisitEntity;
                                    Broadcast(new SaveEntityMessage<RouteVisitEntity>(routeVisit));
                                }
                            }
                            // The flag is cleared before the route is saved, so the saved route
                            // records that the ranges are current. The catch block sets it back to
                            // true, so the next call tries again.
                            Route.GPSRecalculateRanges = false;

                            SaveRoute(async () =>
                            {
                                View.RefreshRoute();
                                //This is being called because the proximity values might contain values that impact the routing. Unlikely, but worth considering
                                await SendWorkItemsToViewAsync();
                                View.RefreshGPSMatchingRanges();
                            });
                            Broadcast(new NotificationMessage("Completed GPS calculations"));
                        }
                        catch (Exception e)
                        {
                            // Restoring the flag lets a later call redo the whole calculation.
                            // Visits already saved in the loop are simply recomputed.
                            Route.GPSRecalculateRanges = true;
                            string message = "Exception thrown from RecalculateGPSRanges";
                            Broadcast(new NotificationMessage(message, e));
                        }
                        LiftProcessorHelper.Instance.AreWeRecalculatingGPS = false;
                    }
                }
            }))
            { Priority = ThreadPriority.Normal }).Start();
        }
        /// <summary>
        /// The grace period decides when an item is posted. With QueuedItemGracePeriod = 30, an
        /// item queued 31.4 s ago truncates to 31 &gt; 30 and qualifies, while one queued 30.9 s
        /// ago truncates to 30 and waits. saveAndPostImmediately skips the wait and also suppresses
        /// View.Complete. onCompleteCallback is passed to SaveRoute at the end.
        /// </summary>
        private void SaveAndPostCompletedAndRejectedItems(Action onCompleteCallback = null, bool saveAndPostImmediately = false)
        {
            // Queued items go into both lists. Completed members of completed groups are only
            // saved and stay in the work items.
            List<IRouteItemEntity> itemsToBeSaved = new List<IRouteItemEntity>();
            List<IWorkItemEntity> itemsToBeRemoved = new List<IWorkItemEntity>();

            // Collecting, marking, broadcasting and removing all happen under this lock, so the
            // work-item list cannot change between choosing the items and removing them.
            lock (routeVisitsLock)
            {
                if (Route.CompletedRouteItems == null)
                {
                    Route.CompletedRouteItems = new List<CompletedRouteItem>();
                }

                int queuedItemGracePeriod = SystemConfiguration.QueuedItemGracePeriod;

                List<IRouteItemEntity> queuedWorkItems = GetWorkItems(workItems =>
                {
                    List<IRouteItemEntity> router = new List<IRouteItemEntity>();
                    foreach (IRouteItemEntity item in workItems.OfType<IRouteItemEntity>().ToList())
                    {
                        if (item.QueuedByDriverTimestamp != null)
                        {
                            // Items never queued by the driver (null timestamp) are never picked
                            // here, even when saveAndPostImmediately is true.
                            if ((int)(DateTime.Now - (DateTime)item.QueuedByDriverTimestamp).TotalSeconds > queuedItemGracePeriod || saveAndPostImmediately)
                            {
                                router.Add(item);
                            }
                        }
                    }
                    return router;
                });

                itemsToBeSaved.AddRange(queuedWorkItems);
                itemsToBeRemoved.AddRange(queuedWorkItems);

                // Group members qualify only if they are already IsComplete and their parent group
                // is complete. As a result, wasNotComplete is false for them below, so they get no
                // marker, no stats increment and no history entry.
                if (Route.RouteGroups != null && Route.RouteGroups.Any())
                {
                    RouteItemHelper.GetRouteItems(this, Route, (IList<IRouteItemEntity> routeItems) =>
                    {
                        if (routeItems != null && routeItems.Any())
                        {
                            // Unlike the queued branch, saveAndPostImmediately here admits items
                            // with a null timestamp.
                            itemsToBeSaved.AddRange(routeItems.Where(rv => rv.RouteGroupId.HasValue && rv.IsComplete && rv.IsParentGroupComplete
                                                                && ((rv.QueuedByDriverTimestamp != null && (int)(DateTime.Now - (DateTime)rv.QueuedByDriverTimestamp).TotalSeconds > queuedItemGracePeriod) || saveAndPostImmediately)));
                        }
                    });
                }

                foreach (IRouteItemEntity routeItemEntity in itemsToBeSaved)
                {
                    // The value is taken before IsComplete is set. Each iteration has its own
                    // copy, and the later callbacks read it to decide whether to add history and
                    // update group counts.
                    bool wasNotComplete = !routeItemEntity.IsComplete;

                    // A map marker is made only on the first completion and only when coordinates
                    // exist, so the Latitude/Longitude casts are covered by HasValidCoordinates.
                    // The address becomes "12 High St" when a house number is present, otherwise
                    // just the address.
                    if (wasNotComplete && routeItemEntity.HasValidCoordinates)
                    {
                        CompletedRouteItem completedMarker = new CompletedRouteItem
                        {
                            MarkerGuid = routeItemEntity.MarkerGuid.ToString(),
                            Latitude = (double)routeItemEntity.Latitude,
                            Longitude = (double)routeItemEntity.Longitude,
                            CustomerName = routeItemEntity.CustomerName,
                            CustomerSiteName = routeItemEntity.CustomerSiteName,
                            GPSMatchingRange = routeItemEntity.GPSMatchingRange ?? 0,
                            GPSMatchingRangeStatus = routeItemEntity.GPSMatchingRangeStatus,
                            MarkerId = routeItemEntity.WorkItemId,
                            WorkItemType = routeItemEntity.WorkItemType,
                            IsProximityOrderedItems = Route.IsProximityOrderedVisits,
                            Position = routeItemEntity.Position,
                            Address = string.IsNullOrEmpty(routeItemEntity.HouseNumber) ? routeItemEntity.Address : $"{routeItemEntity.HouseNumber} {routeItemEntity.Address}",
                            HouseNumber = routeItemEntity.HouseNumber,
                            ContactName = routeItemEntity.ContactName,
                        };

                        // When posting immediately, the view is not told, but the marker is still
                        // kept on the route.
                        if (!saveAndPostImmediately)
                        {
                            View.Complete(completedMarker);
                        }
                        // CompletedRouteItems was created at the start of the lock if it was null,
                        // so this Add always has a list.
                        Route.CompletedRouteItems.Add(completedMarker);
                    }

                    if (wasNotComplete)
                    {
                        routeItemEntity.IsComplete = true;
                        // The route is saved on every first completion of a visit, so
                        // LastCompletedRouteVisit is stored right away.
                        if (routeItemEntity is RouteVisitEntity) { Route.LastCompletedRouteVisit = routeItemEntity as RouteVisitEntity; Broadcast(new SaveEntityMessage<CollectionRouteEntity>(Route)); }
                        // CompletedVisits counts rejected items too. RejectedVisits is the
                        // rejected subset.
                        CollectionStats.CompletedVisits++;
                        if (routeItemEntity.RejectReasonId != null)
                        {
                            CollectionStats.RejectedVisits++;
                        }
                    }

                    // Only visits and jobs get save messages. Any other queued type is still
                    // removed from the work items below.
                    switch (routeItemEntity.WorkItemType)
                    {
                        case WorkItemType.RouteVisit:
                            RouteVisitEntity routeVisitEntity = routeItemEntity as RouteVisitEntity;
                            // Everything after the save, including history, complete or reject,
                            // and group counts, runs in this callback.
                            Broadcast(new SaveEntityMessage<RouteVisitEntity>(routeVisitEntity, () =>
                            {
                                if (Route.HistoricalVisitRecords == null)
                                {
                                    Route.HistoricalVisitRecords = new List<WorkItemHistoryRecordEntity>();
                                }
                                int tempLinkedPhotos = 0;
                                // Photos are looked up by entity type name and id. The history
                                // record takes whatever tempLinkedPhotos holds when it is built,
                                // so the count is included only if the load callback has run by
                                // then.
                                SYNOLIO.Mobile.Client.IO.ImageFile linkedPhotosRecord = new SYNOLIO.Mobile.Client.IO.ImageFile(routeVisitEntity.GetType().Name, routeVisitEntity.RouteVisitId);
                                Broadcast(new SYNOLIO.Mobile.Client.Broadcast.IO.LoadFileMessage<SYNOLIO.Mobile.Client.IO.ImageFile>(linkedPhotosRecord, images =>
                                {
                                    if (images != null) tempLinkedPhotos = images.Count;
                                }, true));

                                if (wasNotComplete)
                                {
                                    // History is added only on the first completion. Its address
                                    // uses "12, High St", with a comma, unlike the marker.
                                    Route.HistoricalVisitRecords.Add(new WorkItemHistoryRecordEntity
                                    {
                                        WorkItemId = routeVisitEntity.RouteVisitId,
                                        MissedReasonId = routeVisitEntity.RejectReasonId,
                                        ActionedItems = routeVisitEntity.MatchedLiftEvents,
                                        CustomerName = routeVisitEntity.CustomerName,
                                        CustomerSiteName = routeVisitEntity.CustomerSiteName,
                                        Address = string.IsNullOrEmpty(routeVisitEntity.HouseNumber) ? routeVisitEntity.Address : $"{routeVisitEntity.HouseNumber}, {routeVisitEntity.Address}",
                                        Timestamp = routeVisitEntity.QueuedByDriverTimestamp,
                                        LinkedPhotos = tempLinkedPhotos,
                                        RouteVisit = routeVisitEntity
                                    });
                                }
                                // A rejected visit gets a reject message, and its callback posts
                                // the linked lift events.
                                if (routeVisitEntity.RejectReasonId != null)
                                {
                                    Broadcast(new RejectEntityMessage<RouteVisitEntity>(routeVisitEntity, () =>
                                    {
                                        PostLinkedLiftEvents(routeVisitEntity);
                                    }));
                                }
                                else
                                {
                                    (bool justCompletedLastChildItem, bool isGroupOrItem) = GetWorkItems(workItems =>
                                    {
                                        // These are the ids of RouteGroup entries still in the
                                        // work items. Each id appears once.
                                        List<int> remainingCompletedGroups = workItems.Where(wi => wi.WorkItemType.Equals(WorkItemType.RouteGroup)).Select(x => x.WorkItemId).Distinct().ToList();

                                        // If the visit has no group, or no groups remain, it is
                                        // completed directly and logged as a single item.
                                        // Otherwise it is completed only if its parent group is
                                        // complete or its group is no longer in the work items.
                                        // isGroupOrItem only picks the log wording.
                                        if (!(routeVisitEntity.RouteGroupId != null && remainingCompletedGroups.Count > 0))
                                        {
                                            return (true, false);
                                        }
                                        else
                                        {
                                            return (routeVisitEntity.IsParentGroupComplete || !remainingCompletedGroups.Contains((int)routeVisitEntity.RouteGroupId), true);
                                        }
                                    });
                                    
                                    // When this is false, no complete message is sent and no lift
                                    // events are posted for the visit in this pass.
                                    if (justCompletedLastChildItem)
                                    {
                                        Broadcast(new NotificationMessage($"#DriverActivity: {GetType()}.{nameof(SaveAndPostCompletedAndRejectedItems)} method called, {(isGroupOrItem ? "CompleteEntityMessage for group of #RouteVisitId : " + routeItemEntity.RouteItemId: $"CompleteEntityMessage for #RouteVisitId : {routeItemEntity.RouteItemId}")}", new Dictionary<string, string>() { {"Callstack", Environment.StackTrace } }));
                                        // Completion also triggers lift event posting through the
                                        // message callback.
                                        Broadcast(new CompleteEntityMessage<RouteVisitEntity>(routeVisitEntity, () =>
                                        {
                                            PostLinkedLiftEvents(routeVisitEntity);
                                        }));
                                    }
                                }

                                // Group counts change once per item, and only while some group is
                                // still in the work items.
                                ModifyWorkItems(workItems =>
                                {
                                    if (wasNotComplete)
                                    {
                                        if (workItems.Any(x => x.WorkItemType.Equals(WorkItemType.RouteGroup)))
                                        {
                                            UpdateRouteGroupCounts(routeVisitEntity);
                                        }
                                    }
                                });

                            }));
                            break;
                        case WorkItemType.RouteJob:
                            // Jobs follow the same path as visits. They have zero actioned items,
                            // use the plain address, and post no lift events.
                            RouteJobEntity routeJobEntity = routeItemEntity as RouteJobEntity;

                            Broadcast(new SaveEntityMessage<RouteJobEntity>(routeJobEntity, () =>
                            {
                                if (Route.HistoricalVisitRecords == null)
                                {
                                    Route.HistoricalVisitRecords = new List<WorkItemHistoryRecordEntity>();
                                }
                                int tempLinkedPhotos = 0;
                                SYNOLIO.Mobile.Client.IO.ImageFile linkedPhotosRecord = new SYNOLIO.Mobile.Client.IO.ImageFile(routeJobEntity.GetType().Name, routeJobEntity.RouteJobId);
                                Broadcast(new SYNOLIO.Mobile.Client.Broadcast.IO.LoadFileMessage<SYNOLIO.Mobile.Client.IO.ImageFile>(linkedPhotosRecord, images =>
                                {
                                    if (images != null) tempLinkedPhotos = images.Count;
                                }, true));
                                if (wasNotComplete)
                                {
                                    Route.HistoricalVisitRecords.Add(new WorkItemHistoryRecordEntity
                                    {
                                        WorkItemId = routeJobEntity.RouteJobId,
                                        MissedReasonId = routeJobEntity.RejectReasonId,
                                        ActionedItems = 0,
                                        CustomerName = routeJobEntity.CustomerName,
                                        CustomerSiteName = routeJobEntity.CustomerSiteName,
                                        Address = routeJobEntity.Address,
                                        Timestamp = routeJobEntity.QueuedByDriverTimestamp,
                                        LinkedPhotos = tempLinkedPhotos,
                                        RouteJob = routeJobEntity
                                    });
                                }

                                if (routeJobEntity.RejectReasonId != null)
                                {
                                    // The geofence below is removed whether the job was rejected
                                    // or completed.
                                    Broadcast(new RejectEntityMessage<RouteJobEntity>(routeJobEntity));
                                }
                                else
                                {
                                    Broadcast(new CompleteEntityMessage<RouteJobEntity>(routeJobEntity));
                                }
                                RemoveRouteJobGeofence(routeJobEntity);

                                ModifyWorkItems(workItems =>
                                {
                                    if (wasNotComplete)
                                    {
                                        if (workItems.Any(x => x.WorkItemType.Equals(WorkItemType.RouteGroup)))
                                        {
                                            UpdateRouteGroupCounts(routeJobEntity);
                                        }
                                    }
                                });

                            }));
                            break;
                    }
                }

                //Verify selected work item is no longer being shown on the map if it was just submitted/rejected
                if (SelectedWorkItem is { } && itemsToBeRemoved.Contains(SelectedWorkItem))
                {
                    // This clears the selection when the selected item is among the queued items
                    // being removed. A selected group member is left as it is.
                    SelectedWorkItem = null;
                }

                //Removes completed work items from active work items collection
                ModifyWorkItems(workItems =>
                {
                    // Only the queued items are removed. Group members collected above remain.
                    workItems.RemoveAll(x => itemsToBeRemoved.Contains(x));
                });

                // The route is saved last, after the markers, stats and removals above, so the
                // save includes them. The callback may be null.
                SaveRoute(onCompleteCallback);
            }
        }
        /// <summary>
        /// Called from the complete and reject callbacks of a route visit. It loads every stored
        /// lift event and handles those matched to this visit.
        /// </summary>
        private void PostLinkedLiftEvents(RouteVisitEntity routeVisit)
        {
            Broadcast(new NotificationMessage("Posting linked lift events for route visit #" + routeVisit.RouteVisitId));
            Broadcast(new GetAllEntitiesMessage<LiftEventEntity>(true, liftEvents =>
            {
                // Events must match both the route and the visit, because a visit id alone could
                // match events from another route.
                foreach (LiftEventEntity liftEvent in liftEvents.Where(le => le.RouteId == routeVisit.RouteId && le.RouteVisitId == routeVisit.RouteVisitId))
                {
                    /*
                     * If the route visit has been deallocated, clear the route visit association for the matched lift event.
                     * This lift event will now follow the normal lift event route.
                     */
                    if (routeVisit.IsDeallocated)
                    {
                        // The RouteVisitId is cleared on the event before any posting below, so a
                        // deallocated visit's events are sent without the visit link.
                        liftEvent.RouteVisitId = null;
                    }

                    // Each event is saved, posted and recorded as matched only on non-round-trip
                    // routes. Pending matches are flushed for every event either way.
                    if (Route.RouteSpecification == RouteSpecification.NonRoundTrip)
                    {
                        LiftProcessorHelper.Instance.SaveAndPostLiftEvent(liftEvent);
                        LiftProcessorHelper.Instance.RecordMatched();
                    }

                    LiftProcessorHelper.Instance.FlushPendingMatched();
                }

                //Data field(s) must be reset locally because local lift event repository may still contain deleted link to route visit.
                if (routeVisit.IsDeallocated)
                {
                    // The match count is reset after the loop, so the loop's filter still used the
                    // old link.
                    routeVisit.HasLiftEventsMatched = false;
                    routeVisit.MatchedLiftEvents = 0;
                }

                // Hardware statistics on the view are refreshed only when hardware services are
                // configured, using the current lift and vehicle figures and the default unit
                // code.
                if (applicationManager.IsHardwareServicesConfigured)
                {
                    View.UpdateHardwareSummaryViewer(GetLiftStatistics(), vehicleStatsHelper.LoadStatistics(), this.defaultUOM.Code);
                }
            }));
        }
    }
}
