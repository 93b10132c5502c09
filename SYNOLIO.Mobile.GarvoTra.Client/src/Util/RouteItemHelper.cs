/*
 * Builds broadcast messages that ask the sync layer to fetch routes and their route items, which
 * are visits and jobs. It also gathers a route's locally stored items into one list. GetRouteItems
 * chains two queries: the job query is sent from inside the visit callback, and jobs are filled in
 * from lookups of material, action, container type and disposal site. The caller's callback gets
 * visits first, then jobs. Small extension methods classify route groups by type and derive a
 * grouping id for work items.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Client.Sync;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Client.Controller;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SYNOLIO.Mobile.GarvoTra.Client.Util
{
    public static class RouteItemHelper
    {
        /// <summary>
        /// Shared by every GetRouteItems call, so that only one caller at a time issues the visit
        /// and job requests.
        /// </summary>
        private static object routeItemLock = new object();
        /// <summary>
        /// Registers the same parameter string as the inbound request parameters for both route
        /// visits and route jobs. Unlike the immediate-request methods, nothing is fetched here.
        /// </summary>
        public static void SetInboundRouteItemRequestParametersMessage(string routeItemParams, IController owner)
        {
            owner.Broadcast(new SetInboundRequestParametersMessage<RouteVisitEntity>(new RouteVisitEntity(), owner, routeItemParams, null));
            owner.Broadcast(new SetInboundRequestParametersMessage<RouteJobEntity>(new RouteJobEntity(), owner, routeItemParams, null));
        }

        /// <summary>
        /// Requests the route and its items at once. The route is asked for by vehicle and route
        /// id, and the item parameters are built from the same two ids. The route request always
        /// passes true for its flag, while the item request passes the caller's
        /// persistRequestParams.
        /// </summary>
        public static void ReloadRouteAndRouteItems(RouteEntity route, IController owner, bool persistRequestParams)
        {
            var routeParams = CollectionRouteHandlerParamHelper.PrepareVehicleInboundParams(route.VehicleId, route.RouteId);
            var routeItemParams = RouteItemEntityHandlerParamHelper.PrepareInboundParams(route.VehicleId, route.RouteId);
            owner.Broadcast(new SendImmediateInboundRequestMessage<CollectionRouteEntity>(new CollectionRouteEntity(), owner, routeParams, true));
            // Only one item type is requested. Pickup-delivery routes hold visits, and every other
            // specification is treated as a job route.
            if (route.RouteSpecification == RouteSpecification.PickupDelivery)
            {
                owner.Broadcast(new SendImmediateInboundRequestMessage<RouteVisitEntity>(new RouteVisitEntity(), owner, routeItemParams, persistRequestParams));
            }
            else
            {
                owner.Broadcast(new SendImmediateInboundRequestMessage<RouteJobEntity>(new RouteJobEntity(), owner, routeItemParams, persistRequestParams));
            }
        }

        /// <summary>
        /// Sends the immediate request for both visits and jobs, without regard to route
        /// specification. The persist flag is false by default.
        /// </summary>
        public static void SendImmediateInboundRouteItemRequestMessage(string routeItemParams, IController owner, bool persistRequestParams = false)
        {
            owner.Broadcast(new SendImmediateInboundRequestMessage<RouteVisitEntity>(new RouteVisitEntity(), owner, routeItemParams, persistRequestParams));
            owner.Broadcast(new SendImmediateInboundRequestMessage<RouteJobEntity>(new RouteJobEntity(), owner, routeItemParams, persistRequestParams));
        }

        /// <summary>
        /// The callback is invoked only from the job query's callback, so it never runs before both
        /// queries have answered. Descriptions filled in by the nested lookups are written onto the
        /// same job objects that are in the list.
        /// </summary>
        public static void GetRouteItems(IBroadcaster broadcaster, CollectionRouteEntity route, Action<IList<IRouteItemEntity>> callback)
        {
            lock (routeItemLock)
            {
                // Captured by both nested callbacks; visits are added first and jobs appended
                // after, which fixes the order the caller sees.
                List<IRouteItemEntity> routeItems = new List<IRouteItemEntity>();
                broadcaster.Broadcast(new GetEntitiesByParentTemplateMessage<RouteVisitEntity>(route,
                    routeVisits =>
                    {
                        // A null or empty visit result adds nothing, but the job query below is
                        // still sent.
                        if (routeVisits != null && routeVisits.Count > 0)
                        {
                            routeItems.AddRange(routeVisits.Select(  routeVisit => {
                                            if (routeVisit.RouteGroupId != null)
                                            {
                                                // Links each visit to the matching group object from
                                                // the route's own list; with no match, RouteGroup
                                                // becomes null.
                                                routeVisit.RouteGroup = route.RouteGroups.FirstOrDefault(p => p.RouteGroupId == routeVisit.RouteGroupId);
                                            }
                                            return routeVisit;
                                        })
                                        );

                        }

                        // Each job is enriched in place before being added. A lookup is made only
                        // for a field that is empty or for an id that is present.
                        broadcaster.Broadcast(new GetEntitiesByParentTemplateMessage<RouteJobEntity>(route, routeJobs =>
                        {
                            foreach (var routeJob in routeJobs)
                            {
                                // The material lookup needs both an empty description and a
                                // material id; a job with neither gets no lookup.
                                if (string.IsNullOrEmpty(routeJob.MaterialDescription))
                                {
                                    if (routeJob.MaterialId != null)
                                    {
                                        broadcaster.Broadcast(new GetEntityByIdMessage<MaterialEntity>(routeJob.MaterialId.Value, false, material =>
                                        {
                                            if (material != null)
                                            {
                                                routeJob.MaterialDescription = material.Description;
                                            }
                                        }));
                                    }
                                }

                                // ActionId is passed without a null check, so every job missing an
                                // action description triggers an action lookup.
                                if (string.IsNullOrEmpty(routeJob.ActionDescription))
                                {
                                    broadcaster.Broadcast(new GetEntityByIdMessage<ActionEntity>(routeJob.ActionId, false, action =>
                                    {
                                        if (action != null)
                                        {
                                            routeJob.ActionDescription = action.Description;
                                        }
                                    }));
                                }

                                // Only container work items without a description are looked up,
                                // by their container type id.
                                if (routeJob.ContainerWorkItems != null)
                                {
                                    foreach (var cwi in routeJob.ContainerWorkItems.Where(
                                            cwi => string.IsNullOrEmpty(cwi.Description)))
                                    {
                                        broadcaster.Broadcast(new GetEntityByIdMessage<ContainerTypeEntity>(cwi.ContainerTypeId, false, containerType =>
                                        {
                                            if (containerType != null)
                                            {
                                            cwi.Description = containerType.Description;
                                        }
                                        }));
                                    }
                                }

                                // The disposal site name is fetched whenever a default site id
                                // exists, even if a description is already set.
                                if (routeJob.DefaultDisposalSiteId != null)
                                {
                                    broadcaster.Broadcast(new GetEntityByIdMessage<DisposalSupplierSiteEntity>(routeJob.DefaultDisposalSiteId.Value, false, disposalSite =>
                                    {
                                        if (disposalSite != null)
                                        {
                                            routeJob.DisposalSiteDescription = disposalSite.SiteName;
                                        }
                                    }));
                                }

                                if (routeJob.RouteGroupId != null)
                                {
                                    routeJob.RouteGroup = route.RouteGroups.FirstOrDefault(p => p.RouteGroupId == routeJob.RouteGroupId);
                                }
                            }

                            // Jobs are added after the enrichment lookups have been broadcast, and
                            // then the combined list goes to the callback.
                            routeItems.AddRange(routeJobs);
                            callback?.Invoke(routeItems);
                        }));
                    })
                );
            }
        }

        /// <summary>
        /// The return value depends on the callback having set routeJob by the time Broadcast
        /// returns; if it has not, or the job is not found, null is returned and no route lookup is
        /// made.
        /// </summary>
        public static RouteJobEntity GetRouteJob(this IBroadcaster broadcaster, int routeJobId)
        {
            RouteJobEntity routeJob = null;
            broadcaster.Broadcast(new GetEntityByIdMessage<RouteJobEntity>(routeJobId, false, item =>
            {
                routeJob = item;
            }));

            // Here we are repopulating routeGroup for routeJob. When we delete a route from database but don't re-fetch route from server the 
            // the route group for route job still refers the one available in memory but not in database.
            if (routeJob != null)
            {
                // The route is reloaded by the job's RouteId, and RouteGroup is set to the route's
                // matching group, or null if none matches.
                broadcaster.Broadcast(new GetEntityByIdMessage<CollectionRouteEntity>(routeJob.RouteId, false,
                    route =>
                    {
                        if (route != null)
                        {
                            routeJob.RouteGroup = route.RouteGroups.FirstOrDefault(p => p.RouteGroupId == routeJob.RouteGroupId);
                        }
                    }));
            }

            return routeJob;
        }

        /// <summary>
        /// False for any work item that is not a RouteGroupEntity, and for a group whose type is
        /// not RouteGroup.
        /// </summary>
        public static bool IsRouteGroup(this IWorkItemEntity workItem)
        {
            var routeGroupItem = workItem as RouteGroupEntity;
            return routeGroupItem != null && routeGroupItem.RouteGroupType == RouteGroupType.RouteGroup;
        }

        /// <summary>
        /// Both overloads below are null-tolerant: a null group yields false.
        /// </summary>
        public static bool IsRouteGroup(this RouteGroupEntity routeGroup)
        {
            return routeGroup != null && routeGroup.RouteGroupType == RouteGroupType.RouteGroup;
        }

        public static bool IsTrip(this RouteGroupEntity routeGroup)
        {
            return routeGroup != null && routeGroup.RouteGroupType == RouteGroupType.Trip;
        }

        /// <summary>
        /// This extension method is to change the id of the groupped item if site area is selected.
        /// </summary>
        public static int GetWorkItemId(this IWorkItemEntity workItem, bool siteAreaSelected)
        {
            var routeItem = workItem as IRouteItemEntity;
            var workItemId = workItem.WorkItemId;
            if (siteAreaSelected)
            {
                // Appends 1 or 0, the coordinate flag, as an extra digit. For example, id 42 with
                // valid coordinates gives "421", which parses to 421. If the concatenated text
                // overflows int, for example 999999999 followed by 1, TryParse fails and the
                // result is 0.
                int.TryParse(workItem.WorkItemId.ToString() + Convert.ToInt32(routeItem.HasValidCustomerSiteAreaCoordinates), out workItemId);
            }

            return workItemId;
        }
    }
}
