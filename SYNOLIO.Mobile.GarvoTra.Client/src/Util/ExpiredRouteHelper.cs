/*
 * Completes or deletes routes through broadcaster messages rather than calling storage directly.
 * Each message carries a callback, and follow-up steps are placed inside those callbacks so each
 * one runs only when the previous handler invokes it. CompleteAndRemoveActiveRoute loads the route
 * items, then closes any open visits and jobs, posts matched lift events, completes route groups
 * with a Completed event, and finally saves and completes the route and posts a travel time
 * record. DeleteExpiredRoute posts and then deletes the route's lift events, then deletes its
 * visits, jobs and the route itself. DeleteOldRouteItems removes visits and jobs whose route no
 * longer exists locally.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Entity;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SYNOLIO.Mobile.GarvoTra.Client.Util
{
    public static class ExpiredRouteHelper
    {
        public static void CompleteAndRemoveActiveRoute(IBroadcaster broadcaster, CollectionRouteEntity route, ILocationManager locationManager)
        {
            // If the item list comes back null, nothing is changed, not even the route or its
            // groups.
            RouteItemHelper.GetRouteItems(broadcaster, route, (routeItems) =>
            {
                if (routeItems != null)
                {
                    CompleteRouteItems(broadcaster, route, routeItems);

                    CompleteRouteGroups(broadcaster, route, locationManager);

                    CompleteRoute(broadcaster, route, locationManager);
                }
            });
        }

        /// <summary>
        /// Only items that are neither complete nor rejected are touched. Containers and jobs are
        /// saved, and only after the save callback fires are they completed. Items of any other
        /// work type are flagged but neither saved nor completed.
        /// </summary>
        private static void CompleteRouteItems(IBroadcaster broadcaster, CollectionRouteEntity route, IList<IRouteItemEntity> routeItems)
        {
            // Iterates over a snapshot so that broadcast handlers changing the passed list cannot
            // break the enumeration.
            var routeItemsCopy = routeItems.ToList();
            foreach (var routeItem in routeItemsCopy)
            {
                if (!routeItem.IsComplete && !routeItem.RejectReasonId.HasValue)
                {
                    // Set before the save so the saved and completed entity records that the item
                    // was left unserviced.
                    routeItem.IsUnservicedOnComplete = true;

                    switch (routeItem.WorkItemType)
                    {
                        case WorkItemType.Container:
                            var routeVisit = routeItem as RouteVisitEntity;

                            // Lift events are handled first, so deallocated visits have their
                            // match flags reset in the same pass.
                            if (routeVisit.HasLiftEventsMatched)
                            {
                                PostLinkedLiftEvents(broadcaster, route, routeVisit);
                            }

                            broadcaster.Broadcast(new SaveEntityMessage<RouteVisitEntity>(routeVisit, () =>
                            {
                                broadcaster.Broadcast(new CompleteEntityMessage<RouteVisitEntity>(routeVisit));
                            }));
                            break;

                        case WorkItemType.Job:
                            var routeJob = routeItem as RouteJobEntity;

                            broadcaster.Broadcast(new SaveEntityMessage<RouteJobEntity>(routeJob, () =>
                            {
                                broadcaster.Broadcast(new CompleteEntityMessage<RouteJobEntity>(routeJob));
                            }));
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Picks lift events whose RouteId and RouteVisitId are both set and equal to the visit's,
        /// and marks each one accepted. For a deallocated visit, an event is unlinked from the
        /// visit, saved, posted, and only after posting deleted locally. Otherwise it is just
        /// saved.
        /// </summary>
        private static void PostLinkedLiftEvents(IBroadcaster broadcaster, CollectionRouteEntity route, RouteVisitEntity routeVisit)
        {
            broadcaster.Broadcast(new GetAllEntitiesMessage<LiftEventEntity>(true, (liftEvents) =>
            {
                var liftEventsToDiscard = liftEvents?.Where(le => le.RouteId != null && le.RouteVisitId != null && le.RouteId == routeVisit.RouteId && le.RouteVisitId == routeVisit.RouteVisitId);

                foreach (var liftEvent in liftEventsToDiscard ?? Enumerable.Empty<LiftEventEntity>())
                {
                    liftEvent.IsAccepted = true;

                    // A route with no double-dump time (zero or less) leaves LiftText unchanged.
                    // Otherwise the DumpCount resource text, formatted with the event's
                    // DoubleDumps value, is appended.
                    if (route.DoubleDumpTimeInSeconds > 0)
                    {
                        liftEvent.LiftText += string.Format(Resources.strings.DumpCount, liftEvent.DoubleDumps.ToString());
                    }

                    if (routeVisit.IsDeallocated)
                    {
                        liftEvent.RouteVisitId = null;
                        broadcaster.Broadcast(new SaveEntityMessage<LiftEventEntity>(liftEvent, () =>
                        {
                            broadcaster.Broadcast(new PostEntityMessage<LiftEventEntity>(liftEvent, () =>
                            {
                                broadcaster.Broadcast(new DeleteEntityMessage<LiftEventEntity>(liftEvent, null, false));
                            }));
                        })); 
                    }
                    else
                    {
                        broadcaster.Broadcast(new SaveEntityMessage<LiftEventEntity>(liftEvent));
                    }
                }

                // Since the deallocated visit's events were unlinked above, its match count is
                // cleared to stay consistent with that.
                if (routeVisit.IsDeallocated)
                {
                    routeVisit.HasLiftEventsMatched = false;
                    routeVisit.MatchedLiftEvents = 0;
                }
            }));
        }

        /// <summary>
        /// Groups that are already complete are skipped, so a repeated call posts no duplicate
        /// Completed events.
        /// </summary>
        private static void CompleteRouteGroups(IBroadcaster broadcaster, CollectionRouteEntity route, ILocationManager locationManager)
        {
            foreach (var routeGroup in route.RouteGroups)
            {
                if (!routeGroup.IsComplete)
                {
                    routeGroup.IsComplete = true;

                    // Latitude and longitude are null unless the current location reports as
                    // valid. Driver and vehicle details come from the logged-in session.
                    var completeEvent = new EventEntity
                    {
                        Timestamp = DateTime.UtcNow,
                        OwnerId = routeGroup.RouteGroupId,
                        OwnerType = EntityOwnerType.RouteGroup,
                        EventType = EventEntityTypeEnum.Completed,
                        Latitude = locationManager.GetCurrentLocation()?.IsLocationValid == true ? locationManager.GetCurrentLocation().Location.Latitude : null,
                        Longitude = locationManager.GetCurrentLocation()?.IsLocationValid == true ? locationManager.GetCurrentLocation().Location.Longitude : null,
                        VehicleCode = ApplicationManager.Instance.LoggedInVehicle.VehicleCode,
                        VehicleId = ApplicationManager.Instance.LoggedInVehicle.VehicleId,
                        DriverId = ApplicationManager.Instance.LoggedInUserId,
                        DriverName = ApplicationManager.Instance.LoggedInUsername
                    };

                    broadcaster.Broadcast(new PostEntityMessage<EventEntity>(completeEvent));
                }
            }
        }

        /// <summary>
        /// The route's completion fields are filled before the save, so the saved copy carries
        /// them. The complete message is sent inside the save callback, and the travel time record
        /// is posted inside the complete callback.
        /// </summary>
        private static void CompleteRoute(IBroadcaster broadcaster, CollectionRouteEntity route, ILocationManager locationManager)
        {
            route.IsCompleted = true;
            route.Latitude = locationManager.GetCurrentLocation()?.IsLocationValid == true ? locationManager.GetCurrentLocation().Location.Latitude : null;
            route.Longitude = locationManager.GetCurrentLocation()?.IsLocationValid == true ? locationManager.GetCurrentLocation().Location.Longitude : null;
            route.CompletedByUserName = ApplicationManager.Instance.LoggedInUsername;
            route.CompletedByVehicleId = ApplicationManager.Instance.LoggedInVehicle.VehicleId;
            route.CompletedByVehicleCode = ApplicationManager.Instance.LoggedInVehicle.VehicleCode;
            route.EndRouteTime = DateTime.Now;

            broadcaster.Broadcast(new SaveEntityMessage<CollectionRouteEntity>(route, () =>
            {
                broadcaster.Broadcast(new CompleteEntityMessage<CollectionRouteEntity>(route, () =>
                {
                    // The record holds only an end time and local offset for the route, with
                    // IsTravelToWork false. SetUtcDates runs after those local values are set.
                    var travelTime = new TravelTimeEntity
                    {
                        OwnerType = (int)TimeRangeOwnerType.Route,
                        OwnerId = route.RouteId,
                        IsTravelToWork = false,
                        EndTimestamp = DateTime.Now,
                        OffsetTicks = DateTimeOffset.Now.Offset.Ticks,
                        VehicleId = ApplicationManager.Instance.LoggedInVehicle.VehicleId
                    };

                    travelTime.SetUtcDates();
                    broadcaster.Broadcast(new PostEntityMessage<TravelTimeEntity>(travelTime));
                }));
            }));
        }

        /// <summary>
        /// The four broadcasts here are not chained through callbacks, so the route delete is
        /// issued without waiting for the lift event, visit or job callbacks.
        /// </summary>
        public static void DeleteExpiredRoute(IBroadcaster broadcaster, CollectionRouteEntity route)
        {
            broadcaster.Broadcast(new GetAllEntitiesMessage<LiftEventEntity>(true, (liftEvents) =>
            {
                // Matches on RouteId alone, so events from every visit of the route are included.
                // Each is posted first and deleted locally only in the post callback.
                var liftEventsToDiscard = liftEvents?.Where(le => le.RouteId != null && le.RouteId == route.RouteId);

                foreach (var liftEvent in liftEventsToDiscard ?? Enumerable.Empty<LiftEventEntity>())
                {
                    broadcaster.Broadcast(new PostEntityMessage<LiftEventEntity>(liftEvent, () =>
                    {
                        broadcaster.Broadcast(new DeleteEntityMessage<LiftEventEntity>(liftEvent, null, false));
                    }));
                }
            }));

            broadcaster.Broadcast(new GetEntitiesByParentTemplateMessage<RouteVisitEntity>(route, (routeVisits) =>
            {
                // The fetched items are filtered again by RouteId, so only items of this route are
                // deleted.
                foreach (var routeVisit in routeVisits.Where(rv => rv.RouteId == route.RouteId))
                {
                    broadcaster.Broadcast(new DeleteEntityMessage<RouteVisitEntity>(routeVisit, null, false));
                }
            }));

            broadcaster.Broadcast(new GetEntitiesByParentTemplateMessage<RouteJobEntity>(route, (routeJobs) =>
            {
                foreach (var routeJob in routeJobs.Where(rj => rj.RouteId == route.RouteId))
                {
                    broadcaster.Broadcast(new DeleteEntityMessage<RouteJobEntity>(routeJob, null, false));
                }
            }));

            broadcaster.Broadcast(new DeleteEntityMessage<CollectionRouteEntity>(route, null, false));
        }

        /// <summary>
        /// Collects the IDs of every stored route and deletes visits and jobs whose RouteId is not
        /// among them. If the route list is null nothing is deleted. If it is empty, every stored
        /// visit and job is deleted.
        /// </summary>
        public static void DeleteOldRouteItems(IBroadcaster broadcaster)
        {
            broadcaster.Broadcast(new GetAllEntitiesMessage<CollectionRouteEntity>((routes) =>
            {
                if (routes != null)
                {
                    var activeRouteIds = routes.Select(r => r.GetId()).Distinct().ToList();

                    broadcaster.Broadcast(new GetAllEntitiesMessage<RouteVisitEntity>((routeVisits) =>
                    {
                        if (routeVisits != null)
                        {
                            foreach (var routeVisit in routeVisits.Where(rv => !activeRouteIds.Contains(rv.RouteId)))
                            {
                                broadcaster.Broadcast(new DeleteEntityMessage<RouteVisitEntity>(routeVisit, null, false));
                            }
                        }
                    }));

                    broadcaster.Broadcast(new GetAllEntitiesMessage<RouteJobEntity>((routeJobs) =>
                    {
                        if (routeJobs != null)
                        {
                            foreach (var routeJob in routeJobs.Where(rj => !activeRouteIds.Contains(rj.RouteId)))
                            {
                                broadcaster.Broadcast(new DeleteEntityMessage<RouteJobEntity>(routeJob, null, false));
                            }
                        }
                    }));
                }
            }));
        }
    }
}
