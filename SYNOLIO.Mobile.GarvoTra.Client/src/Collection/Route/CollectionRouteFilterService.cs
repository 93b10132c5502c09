/*
 * Splits a request's work items into three lists for the route screen: pending, callouts and
 * queued. Filter first collects the IDs of every route group and of the schedule-type groups.
 * SetWorkItemsForIndividualTabs then sends each item, by its WorkItemType, to a handler that
 * appends it to one of the shared lists. When the request has an active route group, only that
 * group's items are considered and route-group rows are skipped. Otherwise, group rows are listed
 * and items are shown on their own only when they have no listed non-schedule group. Callouts are
 * sorted by Position, and pending items are regrouped only when a trip group is present.
 */
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Collection.Route
{
    public class CollectionRouteFilterService : ICollectionRouteFilterService
    {
        public CollectionRouteFilterResult Filter(CollectionRouteFilterRequest request)
        {
            var pendingWorkItems = new List<IWorkItemEntity>();
            var pendingCallouts = new List<IWorkItemEntity>();
            var queuedWorkItems = new List<IWorkItemEntity>();
            // A null WorkItems becomes an empty list, so every result list comes back empty rather
            // than the call failing.
            var workItems = request.WorkItems?.ToList() ?? new List<IWorkItemEntity>();
            // Keyed by WorkItemId of items typed RouteGroup; used to decide whether a visit or job
            // is already represented by its group's row.
            var routeGroupsIds = workItems.Where(x => x.WorkItemType.Equals(WorkItemType.RouteGroup)).Select(y => y.WorkItemId).ToHashSet();
            // Schedule-type groups are taken from RouteGroupId. Their member items are still
            // listed individually even though the group itself is present.
            var scheduleGroupIds = workItems.OfType<RouteGroupEntity>()
                                            .Where(g => g.RouteGroupType == RouteGroupType.Schedule)
                                            .Select(g => g.RouteGroupId)
                                            .ToHashSet();
            SetWorkItemsForIndividualTabs(request, pendingWorkItems, pendingCallouts, queuedWorkItems, workItems, routeGroupsIds, scheduleGroupIds);

            // Regrouping runs only when at least one work item is a trip route group; otherwise
            // pending keeps input order.
            pendingWorkItems = OrderPendingItems(pendingWorkItems, workItems);

            // Queued items are returned in input order; only callouts are sorted here.
            return new CollectionRouteFilterResult()
                        .SetPending(pendingWorkItems)
                        .SetCallouts(pendingCallouts.OrderBy(p => p.Position).ToList())
                        .SetQueued(queuedWorkItems);
        }

        private static List<IWorkItemEntity> OrderPendingItems(List<IWorkItemEntity> pendingWorkItems, List<IWorkItemEntity> workItems)
        {
            if (workItems.Exists(w => w is RouteGroupEntity routeGroup && RouteItemHelper.IsTrip(routeGroup)))
            {
                pendingWorkItems = Order(pendingWorkItems);
            }

            return pendingWorkItems;
        }

        /// <summary>
        /// Sorts by Position, then keys each item: a route group by its RouteGroupId, a route item
        /// by its RouteGroupId (null if ungrouped), and anything else by WorkItemId. Groups come
        /// out by ascending key with the null group first. Inside a group the group entity leads,
        /// and the stable sort keeps Position order. Example: group 7 at position 3, a visit of
        /// group 7 at position 1 and an ungrouped visit at position 2 give [ungrouped visit, group
        /// 7, visit of group 7].
        /// </summary>
        private static List<IWorkItemEntity> Order(List<IWorkItemEntity> pendingWorkItems)
        {
            return pendingWorkItems
                    .OrderBy(p => p.Position)                              // Step 1: Order by position
                    .Select(item => new
                    {
                        Entity = item,
                        Id = item is RouteGroupEntity routeGroup
                            ? (int?)routeGroup.RouteGroupId                // Use RouteGroupId for grouping
                            : GetWorkItemId(item),                  // Use WorkItemId for non-route groups
                    })
                    .GroupBy(item => item.Id)                              // Step 2: Group by the appropriate ID
                    .OrderBy(group => group.Key ?? int.MinValue)           // Step 3: Order null-grouped items first, then by group key
                    .SelectMany(group => group.Key == null
                                ? group.ToList()                           // Return items directly if no valid group key
                                : group.OrderBy(item => item.Entity is RouteGroupEntity ? 0 : 1) // Prioritise RouteGroupEntity within groups
                                       .ToList())
                    .Select(item => item.Entity)
                    .ToList();

            static int? GetWorkItemId(IWorkItemEntity item) => item is IRouteItemEntity routeItem ? routeItem.RouteGroupId : item.WorkItemId;
        }

        private static void SetWorkItemsForIndividualTabs(
                                                            CollectionRouteFilterRequest request,
                                                            List<IWorkItemEntity> pendingWorkItems,
                                                            List<IWorkItemEntity> pendingCallouts,
                                                            List<IWorkItemEntity> queuedWorkItems,
                                                            List<IWorkItemEntity> workItems,
                                                            HashSet<int> routeGroupsIds,
                                                            HashSet<int> scheduleGroupIds)
        {
            // Work item types other than route visit, route job and route group are dropped from
            // all three lists.
            foreach (var workItem in workItems)
            {
                switch (workItem.WorkItemType)
                {
                    case WorkItemType.RouteVisit:
                    case WorkItemType.RouteJob:
                        SetTabItemsForRouteVisitOrRouteJobs(request, pendingWorkItems, pendingCallouts, queuedWorkItems, routeGroupsIds, scheduleGroupIds, workItem);
                        break;

                    case WorkItemType.RouteGroup:
                        SetTabItemsForRouteGroup(request, pendingWorkItems, pendingCallouts, workItem);
                        break;
                }
            }
        }

        /// <summary>
        /// Group rows are listed only when there is no active group. A group with pending callouts
        /// goes to callouts. It also goes to pending if it has pending items, or if it has no
        /// callouts at all. Example: PendingItems 2 with PendingCalloutItems 1 lands in both lists,
        /// while PendingItems 0 with PendingCalloutItems 1 lands only in callouts.
        /// </summary>
        private static void SetTabItemsForRouteGroup(CollectionRouteFilterRequest request, List<IWorkItemEntity> pendingWorkItems, List<IWorkItemEntity> pendingCallouts, IWorkItemEntity workItem)
        {
            if (request.ActiveRouteGroup == null)
            {
                var routeGroup = (RouteGroupEntity)workItem;
                if (routeGroup.PendingCalloutItems > 0)
                {
                    pendingCallouts.Add(routeGroup);
                }

                if (routeGroup.PendingItems > 0 || routeGroup.PendingCalloutItems == 0)
                {
                    pendingWorkItems.Add(routeGroup);
                }
            }
        }

        private static void SetTabItemsForRouteVisitOrRouteJobs(
            CollectionRouteFilterRequest request,
            List<IWorkItemEntity> pendingWorkItems,
            List<IWorkItemEntity> pendingCallouts,
            List<IWorkItemEntity> queuedWorkItems,
            HashSet<int> routeGroupsIds,
            HashSet<int> scheduleGroupIds,
            IWorkItemEntity workItem)
        {
            var routeItem = workItem as IRouteItemEntity;

            if (request.ActiveRouteGroup != null)
            {
                SetTabItemsForActiveRouteGroup(request, pendingWorkItems, pendingCallouts, queuedWorkItems, routeItem);
            }
            else
            {
                // Queuing wins over every other check, so a queued unaccepted callout appears only
                // under queued.
                if (routeItem.QueuedByDriverTimestamp.HasValue && !routeItem.IsResentAfterCompletion && !routeItem.IsComplete)
                {
                    queuedWorkItems.Add(routeItem);
                }
                else
                {
                    // The item is shown individually when it has no group, when its group is not
                    // among the work items, or when its group is a schedule group. Otherwise the
                    // group row already stands for it.
                    if (routeItem.RouteGroupId == null ||
                        (!routeGroupsIds.Contains(routeItem.RouteGroupId.Value) ||
                            (routeItem.RouteGroupId != null && scheduleGroupIds.Contains(routeItem.RouteGroupId.Value))))
                    {
                        // The callout check comes before the completion check, so an unaccepted
                        // callout is listed even when IsComplete is true.
                        if (routeItem.IsCallout && !routeItem.IsCalloutAccepted)
                        {
                            pendingCallouts.Add(routeItem);
                        }
                        else
                        {
                            if (!routeItem.IsResentAfterCompletion && !routeItem.IsComplete)
                            {
                                // Deallocated visits are left out of pending; jobs have no such
                                // check.
                                if (routeItem is not RouteVisitEntity { IsDeallocated: true })
                                {
                                    pendingWorkItems.Add(routeItem);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Items without a group, items of another group and completed items are dropped.
        /// Completion is checked first here, so a completed unaccepted callout is not listed,
        /// unlike in the no-active-group path.
        /// </summary>
        private static void SetTabItemsForActiveRouteGroup(
                                                            CollectionRouteFilterRequest request,
                                                            List<IWorkItemEntity> pendingWorkItems,
                                                            List<IWorkItemEntity> pendingCallouts,
                                                            List<IWorkItemEntity> queuedWorkItems,
                                                            IRouteItemEntity routeItem)
        {
            if (routeItem.RouteGroupId.HasValue)
            {
                if (routeItem.RouteGroupId.Value == request.ActiveRouteGroup.RouteGroupId && !routeItem.IsComplete)
                {
                    if (routeItem.QueuedByDriverTimestamp.HasValue && !routeItem.IsResentAfterCompletion)
                    {
                        queuedWorkItems.Add(routeItem);
                    }
                    else
                    {
                        if (routeItem.IsCallout && !routeItem.IsCalloutAccepted)
                        {
                            pendingCallouts.Add(routeItem);
                        }
                        else
                        {
                            if (!routeItem.IsResentAfterCompletion)
                            {
                                if (routeItem is not RouteVisitEntity { IsDeallocated: true })
                                {
                                    pendingWorkItems.Add(routeItem);
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
