/*
 * Finishes a collection route on the device and clears out route data that is no longer needed.
 * All work goes through broadcast entity messages (get, save, post, complete, delete), and
 * follow-up steps are chained inside their callbacks. The completion path loads the route items,
 * flags any item that is neither complete nor rejected as unserviced, then saves and completes it,
 * and for visits also accepts the matched lift events. After that it closes open route groups with
 * end events, and finally marks the route itself complete, saves it, completes it and posts a
 * closing travel time. The other entry points delete an expired route together with its lift
 * events, visits and jobs; post lift events that were held back until their visit was sent; and
 * delete visits and jobs whose route is no longer stored. The logged-in user and vehicle are read
 * from ApplicationManager.Instance at the moment each entity is built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.GarvoTra.Client.Resources;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Sync;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Util
    {
    /// <summary>
    /// Stateless helper: every method takes the broadcaster it sends messages through, so callers
    /// decide which message bus handles the work.
    /// </summary>
    public static class RouteHelper
        {
        /// <summary>
        ///     Completes and removes active route.
        /// </summary>
        /// <param name="route">The active route.</param>
        /// <param name="locationManager">The location manager.</param>
        public static void CompleteAndRemoveActiveRoute(IBroadcaster broadcaster, CollectionRouteEntity route, ILocationManager locationManager)
            {
            // Groups and the route are completed only inside this callback and only when items are
            // returned, so a null item list leaves the route, its groups and its items untouched.
            RouteItemHelper.GetRouteItems(broadcaster, route,
                                            routeItems =>
                                                {
                                                // No need to populate route items as the active route we are 
                                                // completing on will already have the required items
                                                if (routeItems != null)
                                                    {
                                                    // Complete items in route that haven't been required e.g. Pre Lift repair wants take pictures of the scene and email back
                                                    CompleteRouteItems(broadcaster, route, routeItems);

                                                    // Groups are closed after the item messages have
                                                    // been broadcast and before the route itself is
                                                    // marked complete.
                                                    CompleteRouteGroups(broadcaster, route, locationManager);

                                                    CompleteRoute(broadcaster, route, locationManager);
                                                    }
                                                });
            }

        /// <summary>
        /// An item is skipped if it is already complete or has a reject reason; every other item is
        /// flagged unserviced, and then visits and jobs are saved and completed.
        /// </summary>
        private static void CompleteRouteItems(IBroadcaster broadcaster, CollectionRouteEntity route, IList<IRouteItemEntity> routeItems)
            {
            // ToList iterates over a copy, so changes made to routeItems by message handlers
            // during the loop do not break the enumeration.
            foreach (var routeItem in routeItems.ToList())
                {
                if (routeItem.IsComplete)
                    {
                    continue;
                    }

                if (routeItem.RejectReasonId != null)
                    {
                    continue;
                    }

                // The flag is set before the save message is built, so the saved entity carries
                // it.
                routeItem.IsUnservicedOnComplete = true;

                switch (routeItem.WorkItemType)
                    {
                    // Complete any unserviced visits 
                    case WorkItemType.CollectionVisit:
                        var routeVisit = routeItem as RouteVisitEntity;
                        // Matched lift events are handled before the visit's own save is
                        // broadcast.
                        if (routeVisit.HasLiftEventsMatched)
                            {
                            // Complete the liftevents that have been matched to the visit
                            PostLinkedLiftEvents(broadcaster, route, routeVisit);
                            }

                        // Post the completed route visit
                        broadcaster.Broadcast(new SaveEntityMessage<RouteVisitEntity>(routeVisit, () =>
                                                                                        {
                                                                                        // The complete message is sent only from the save
                                                                                        // callback, so an entity is never completed before
                                                                                        // it has been stored.
                                                                                        broadcaster.Broadcast(new CompleteEntityMessage<RouteVisitEntity>(routeVisit, null));
                                                                                        }));
                        break;

                    // Complete any unserviced jobs
                    case WorkItemType.Job:
                        var routeJob = routeItem as RouteJobEntity;

                        // Post the completed route job
                        broadcaster.Broadcast(new SaveEntityMessage<RouteJobEntity>(routeJob, () =>
                                                                                        {
                                                                                        broadcaster.Broadcast(new CompleteEntityMessage<RouteJobEntity>(routeJob, null));
                                                                                        }));
                        break;

                    // Do not need to do a complete for route visit flags as these are catered for when the route visit is not serviced
                    default:
                        break;
                    }
                }
            }

        /// <summary>
        /// Loads all lift events and handles only those whose RouteId and RouteVisitId are both set
        /// and equal to the visit's ids.
        /// </summary>
        private static void PostLinkedLiftEvents(IBroadcaster broadcaster, CollectionRouteEntity route, RouteVisitEntity routeVisit)
            {
            broadcaster.Broadcast(new GetAllEntitiesMessage<LiftEventEntity>(true, liftEvents =>
                                                                                    {
                // A null result becomes an empty sequence, so the loop simply does nothing.
                foreach (var liftEvent in liftEvents?.Where(le => le.RouteId != null && le.RouteVisitId != null
                                        && le.RouteId == routeVisit.RouteId && le.RouteVisitId == routeVisit.RouteVisitId) ?? Enumerable.Empty<LiftEventEntity>())
                                                                                        {
                    // Every matched event is accepted, whether or not the visit has been
                    // deallocated.
                    liftEvent.IsAccepted = true;

                    // The double dump count text is appended only when the route has a positive
                    // double dump time; a value of zero leaves LiftText unchanged.
                    if (route.DoubleDumpTimeInSeconds > 0)
                        {
                        // Update LiftText with Double Dump Count
                        liftEvent.LiftText += string.Format(strings.DumpCount, liftEvent.DoubleDumps.ToString());
                        }

                    // For a deallocated visit the event is unlinked, then saved, posted and
                    // deleted locally, each step starting only in the previous step's callback.
                    if (routeVisit.IsDeallocated)
                        {
                        // Remove link to route visit since it has been Deallocated
                        liftEvent.RouteVisitId = null;

                        broadcaster.Broadcast(new SaveEntityMessage<LiftEventEntity>(liftEvent, () =>
                            {
                                broadcaster.Broadcast(new PostEntityMessage<LiftEventEntity>(liftEvent, () =>
                                {
                                    broadcaster.Broadcast(new DeleteEntityMessage<LiftEventEntity>(liftEvent, null));
                                }));
                            }));
                        }
                    else
                        {
                        // Otherwise the event is only saved and keeps its RouteVisitId, which is
                        // the field SendBlockedLiftEvents uses to find events still waiting on
                        // their visit.
                        broadcaster.Broadcast(new SaveEntityMessage<LiftEventEntity>(liftEvent, null));
                        }
                                                                                        }

                // Runs once after the loop, inside the same callback, so the visit's match
                // counters are reset only after its lift events have been processed.
                if (routeVisit.IsDeallocated)
                    {
                    routeVisit.HasLiftEventsMatched = false;
                    routeVisit.MatchedLiftEvents = 0;
                    }
            }));
            }

        /// <summary>
        ///     Complete the active route groups.
        /// </summary>
        /// <param name="route">The active route.</param>
        /// <param name="locationManager">The location manager.</param>
        private static void CompleteRouteGroups(IBroadcaster broadcaster, CollectionRouteEntity route, ILocationManager locationManager)
            {
            // Groups that are already complete get no second end event; each remaining group is
            // marked complete and gets exactly one RouteGroupEnd event.
            foreach (var routeGroup in route.RouteGroups)
                {
                if (routeGroup.IsComplete)
                    {
                    continue;
                    }

                // Mark as complete
                routeGroup.IsComplete = true;

                // Latitude and longitude stay null unless the location manager returns a location
                // whose IsLocationValid is true; the event timestamp is in UTC.
                var routeGroupEvent = new EventEntity
                                    {
                                    Timestamp = DateTime.UtcNow,
                                    OwnerId = routeGroup.RouteGroupId,
                                    OwnerType = EntityOwnerType.RouteGroup,
                                    EventType = EventEntityTypeEnum.RouteGroupEnd,
                                    Latitude = (locationManager.GetCurrentLocation()?.IsLocationValid == true) ? locationManager.GetCurrentLocation().Location.Latitude : null,
                                    Longitude = (locationManager.GetCurrentLocation()?.IsLocationValid == true) ? locationManager.GetCurrentLocation().Location.Longitude : null,
                                    VehicleCode = ApplicationManager.Instance.LoggedInVehicle.VehicleCode,
                                    VehicleId = ApplicationManager.Instance.LoggedInVehicle.VehicleId,
                                    DriverId = ApplicationManager.Instance.LoggedInUserId,
                                    DriverName = ApplicationManager.Instance.LoggedInUsername
                                    };

                // Post the event
                broadcaster.Broadcast(new PostEntityMessage<EventEntity>(routeGroupEvent));
                }
            }

        /// <summary>
        /// Fills in the completion details on the route, then chains save, complete and the travel
        /// time post, so each step runs only after the previous one calls back.
        /// </summary>
        private static void CompleteRoute(IBroadcaster broadcaster, CollectionRouteEntity route, ILocationManager locationManager)
            {
            // Mark route as completed
            route.IsCompleted = true;
            // Location is handled as for the group end events: no valid current location gives
            // null coordinates.
            route.Latitude = (locationManager.GetCurrentLocation()?.IsLocationValid == true) ? locationManager.GetCurrentLocation().Location.Latitude : null;
            route.Longitude = (locationManager.GetCurrentLocation()?.IsLocationValid == true) ? locationManager.GetCurrentLocation().Location.Longitude : null;
            route.CompletedByUserName = ApplicationManager.Instance.LoggedInUsername;
            route.CompletedByVehicleId = ApplicationManager.Instance.LoggedInVehicle.VehicleId;
            route.CompletedByVehicleCode = ApplicationManager.Instance.LoggedInVehicle.VehicleCode;
            // EndRouteTime uses local time, unlike the UTC timestamp on the group end events.
            route.EndRouteTime = DateTime.Now;

            // Save the route
            broadcaster.Broadcast(new SaveEntityMessage<CollectionRouteEntity>(route, () =>
                {
                // The travel time is posted only after the route has been completed, which closes
                // the route's time record.
                broadcaster.Broadcast(new CompleteEntityMessage<CollectionRouteEntity>(route, () =>
                    {
                    // Save a completed travel time for the end of the route
                    var travelTime = new TravelTimeEntity
                                        {
                                        OwnerType = (int)TimeRangeOwnerType.Route,
                                        OwnerId = route.RouteId,
                                        EndTimestamp = DateTime.Now,
                                        OffsetTicks = DateTimeOffset.Now.Offset.Ticks,
                                        VehicleId = ApplicationManager.Instance.LoggedInVehicle.VehicleId,
                                        IsTravelToWork = false
                                        };
                    // The local EndTimestamp and OffsetTicks are kept for the UTC conversion; at
                    // UTC+10, for example, OffsetTicks is 10 × 3600 × 10,000,000 =
                    // 360,000,000,000.
                    TimeRangeDateHelper.SetUtcDates(travelTime);

                    broadcaster.Broadcast(new PostEntityMessage<TravelTimeEntity>(travelTime));
                    }));
                }));
            }

        /// <summary>
        /// Issues four independent broadcasts (lift events, visits, jobs, then the route); they are
        /// sent one after another and are not chained through each other's callbacks.
        /// </summary>
        public static void DeleteExpiredRoute(IBroadcaster broadcaster, CollectionRouteEntity route)
            {
                broadcaster.Broadcast(new GetAllEntitiesMessage<LiftEventEntity>(true, liftEvents =>
                {
            // Every lift event for the route is matched on RouteId alone, whatever its visit link.
            // Each one is posted first and deleted locally only from the post callback.
            foreach (var liftEvent in liftEvents?.Where(le => le.RouteId != null && le.RouteId == route.RouteId) ?? Enumerable.Empty<LiftEventEntity>())
                {
                broadcaster.Broadcast(new PostEntityMessage<LiftEventEntity>(liftEvent, () =>
                {
                    broadcaster.Broadcast(new DeleteEntityMessage<LiftEventEntity>(liftEvent, null));
                }));
                }
                }));

                broadcaster.Broadcast(new GetEntitiesByParentTemplateMessage<RouteVisitEntity>(route, visits =>
                {
            // Visits returned for the parent route are filtered again on RouteId before deletion.
            foreach (var visit in visits.Where(rv => rv.RouteId == route.RouteId))
                {
                broadcaster.Broadcast(new DeleteEntityMessage<RouteVisitEntity>(visit, null));
                }
                }));

                //Delete all the job items as well
                broadcaster.Broadcast(new GetEntitiesByParentTemplateMessage<RouteJobEntity>(route, jobs =>
                {
            foreach (var job in jobs.Where(rj => rj.RouteId == route.RouteId))
                {
                broadcaster.Broadcast(new DeleteEntityMessage<RouteJobEntity>(job, null));
                }
                }));

                // The route delete is broadcast right after the three fetch requests and does not
                // wait for their callbacks.
                broadcaster.Broadcast(new DeleteEntityMessage<CollectionRouteEntity>(route, null));
            }

        /// <summary>
        /// Runs on a thread pool thread. Any exception is turned into a notification, so the
        /// returned task still finishes without faulting.
        /// </summary>
        public static Task SendBlockedLiftEvents(IMobileEntityManager mobileEntityManager, IBroadcastController broadcaster)
            {
            return Task.Run(() =>
                {
                try
                    {
                    // Find all iPad accepted lift events with a RouteVisitId.
                    // These are the lift events currently awaiting route visits to be posted.
                    var unsentLiftEvents = mobileEntityManager.GetAll<LiftEventEntity>(EntityQueue.Active);
                    // Collects the distinct visit ids that lift events in the Active queue are
                    // waiting on. For example, ids 12, 12, null and 15 give [12, 15]; because of
                    // the Where clause, the null branch in Select is never taken.
                    var routeVisitIds = unsentLiftEvents.Where(p => p.RouteVisitId != null).Select(p => p.RouteVisitId == null ? 0 : (int)p.RouteVisitId).Distinct().ToList();

                    // With no linked events, the Sent queue is never read.
                    if (routeVisitIds.Count > 0)
                        {
                        // A lift event is released only when its visit is both in the Sent queue
                        // and complete.
                        var routeVisits = mobileEntityManager.GetAll<RouteVisitEntity>(EntityQueue.Sent);
                        // Each qualifying visit yields all active lift events that carry its
                        // RouteVisitId.
                        foreach (var liftEvent in routeVisits.Where(p => routeVisitIds.Contains(p.RouteVisitId) && p.IsComplete)
                                                                            .SelectMany(p => unsentLiftEvents.Where(l => l.RouteVisitId == p.RouteVisitId)))
                            {
                            // Post the lift event
                            broadcaster.BroadcastMessage(new PostEntityMessage<LiftEventEntity>(liftEvent, () =>
                                {
                                // Delete it from DB after post is completed
                                broadcaster.BroadcastMessage(new DeleteEntityMessage<LiftEventEntity>(liftEvent, null));
                                }));
                            }
                        }
                    }
                catch (Exception exception)
                    {
                    // The tag "SendBlockedLiftEvents" identifies where the failure came from.
                    broadcaster.BroadcastMessage(new NotificationMessage(exception, "SendBlockedLiftEvents"));
                    }
                });
            }

        /// <summary>
        /// Deletes route visits and route jobs that belong to routes that are no longer 'active' in the device database
        /// </summary>
        /// <param name="broadcaster"></param>
        public static void DeleteOldRouteItems(IBroadcaster broadcaster)
            {
                // Treats every stored route as active. If the routes result is null, nothing is
                // deleted at all.
                broadcaster.Broadcast(new GetAllEntitiesMessage<CollectionRouteEntity>(routes =>
                {
            if (routes != null)
                {
                // If routes is an empty list, every stored visit and job is deleted. If routes 3
                // and 7 are stored, a visit with RouteId 5 is deleted and a visit with RouteId 3
                // is kept.
                var activeRouteIds = routes.Select(r => r.GetId()).Distinct().ToList();

                broadcaster.Broadcast(new GetAllEntitiesMessage<RouteVisitEntity>(routeVisits =>
                {
                    // A null visit result skips the visit deletion; the job query still runs.
                    if (routeVisits != null)
                    {
                    foreach (var visit in routeVisits.Where(rv => !activeRouteIds.Contains(rv.RouteId)))
                        {
                        broadcaster.Broadcast(new DeleteEntityMessage<RouteVisitEntity>(visit, null));
                        }
                    }
                }));

                broadcaster.Broadcast(new GetAllEntitiesMessage<RouteJobEntity>(routejobs =>
                {
                    if (routejobs != null)
                    {
                    // Jobs are filtered the same way as visits, against the same list of active
                    // route ids.
                    foreach (var job in routejobs.Where(rj => !activeRouteIds.Contains(rj.RouteId)))
                        {
                        broadcaster.Broadcast(new DeleteEntityMessage<RouteJobEntity>(job, null));
                        }
                    }
                }));
                }
                }));

            }
        }
    }
