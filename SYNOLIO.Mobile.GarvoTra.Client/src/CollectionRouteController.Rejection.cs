/*
 * Handles rejection of route work and the start of a trip. A route group is rejected through a
 * reason selector: the reject step gathers the group's unfinished items, may wait for a signature,
 * marks each item, then closes the group, posts a rejection event, saves the route and posts the
 * items. A route-wide rejection runs on its own thread. It rejects every open visit and job, then
 * closes all still-open route groups with the default route-group reason. The methods share the
 * work-item list (reached through GetWorkItems and ModifyWorkItems), Route.RouteGroups, the
 * waitingTimes list and routeVisitsLock.
 */
#nullable disable

using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.Dialog;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Client.Request.Dialog;
using SYNOLIO.Mobile.GarvoTra.Client.Collection.Route;
using SYNOLIO.Mobile.GarvoTra.Client.Controller;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.GarvoTra.Client.Extensions;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Mobile.Entity.Util;
using SYNOLIO.Mobile.Hardware;
using SYNOLIO.Mobile.Client.Broadcast.Controller;
using System.Collections;
using Newtonsoft.Json;
using SYNOLIO.Mobile.GarvoTra.Client.Resources;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Client.Request;
using SYNOLIO.Mobile.Client.View;
using SYNOLIO.Mobile.GarvoTra.Client.View;

namespace SYNOLIO.Mobile.GarvoTra.Client
{
    public partial class CollectionRouteController : GarvoTraBaseController<ICollectionRouteView>
    {
        #region Private Methods
        /// <summary>
        /// Posts a waiting-time-end event for a route item only when a waiting-time entry for it
        /// has both a start and an end. An entry matches when its owner id equals RouteItemId and
        /// its owner type equals the item's WorkItemType. Only the first match is used and then
        /// removed from waitingTimes, so a repeated call for the same item finds nothing and posts
        /// nothing.
        /// </summary>
        private void SaveWaitingTimeOnReject(IRouteItemEntity routeItemEntity)
        {
            var waitingTimeEntity = waitingTimes.FirstOrDefault(wt => wt.OwnerId == routeItemEntity.RouteItemId && wt.OwnerType == routeItemEntity.WorkItemType);

            if (waitingTimeEntity == null ||
                !waitingTimeEntity.StartTimestamp.HasValue ||
                !waitingTimeEntity.EndTimestamp.HasValue)
                return;

            // Both ends are cut to whole seconds before subtracting, so the duration has no
            // fraction: a start of 10:00:05.900 and an end of 10:02:07.100 become 10:00:05 and
            // 10:02:07, giving 00:02:02.
            var startTimestamp = TruncateToSeconds(waitingTimeEntity.StartTimestamp.Value);
            var endTimestamp = TruncateToSeconds(waitingTimeEntity.EndTimestamp.Value);
            var duration = endTimestamp - startTimestamp;

            // The timestamps are converted to UTC and written in the round-trip "o" format.
            // Because truncation keeps each value's Kind, ToUniversalTime converts them exactly as
            // it would the untruncated values.
            var waitingTimeEventAdditionalInfo = new
            {
                StartTimestamp = startTimestamp.ToUniversalTime().ToString("o"),
                EndTimestamp = endTimestamp.ToUniversalTime().ToString("o"),
                Duration = duration,
                Location = routeItemEntity.CustomerSiteName
            };

            // The owner type maps RouteVisit to RouteVisit and every other type to RouteJob.
            // OwnerGUID is set only when the item is a RouteJobEntity and is null otherwise.
            var eventEntity = new EventEntity
            {
                Timestamp = DateTime.UtcNow,
                OwnerId = waitingTimeEntity.OwnerId,
                OwnerType = waitingTimeEntity.OwnerType == WorkItemType.RouteVisit
                    ? EntityOwnerType.RouteVisit : EntityOwnerType.RouteJob,
                OwnerGUID = routeItemEntity is RouteJobEntity routeJobEntity ? routeJobEntity.GUID : null,
                EventType = EventEntityTypeEnum.WaitingTimeEnd,
                VehicleCode = ApplicationManager.Instance.LoggedInVehicle.VehicleCode,
                VehicleId = waitingTimeEntity.VehicleId,
                DriverId = ApplicationManager.Instance.LoggedInUserId,
                DriverName = ApplicationManager.Instance.LoggedInUsername,
                AdditionalInfo = JsonSerialization.ToJsonString(waitingTimeEventAdditionalInfo),
            };

            ApplicationManager.Instance.Broadcast(new PostEntityMessage<EventEntity>(eventEntity));
            waitingTimes.Remove(waitingTimeEntity);
        }

        private static DateTime TruncateToSeconds(DateTime value)
        {
            // Rebuilds the value from its parts down to the second, dropping the sub-second ticks
            // while keeping the original DateTimeKind.
            return new DateTime(value.Year, value.Month, value.Day, value.Hour, value.Minute, value.Second, value.Kind);
        }

        /// <summary>
        /// Uses the work item itself when it is a route group, otherwise ActiveRouteGroup. If the
        /// cast fails or there is no active group, nothing happens.
        /// </summary>
        private void OnStartTrip(IWorkItemEntity workItem, bool isConfirmationAlertRequired = true)
        {
            var routeGroup = workItem.WorkItemType == WorkItemType.RouteGroup ? workItem as RouteGroupEntity : ActiveRouteGroup;
            
            if (routeGroup is null)
            {
                return;
            }

            if (isConfirmationAlertRequired)
            {
                // Uses the confirmation text that names the group when it has a description, and
                // the generic text when the description is empty or null.
                var message = string.IsNullOrEmpty(routeGroup.Description) ? SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.StartTrip_NoDescription_Confirmation : string.Format(SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.StartTrip_Description_Confirmation, routeGroup.Description);
                
                Broadcast(new ShowChoiceDialogMessage(this,
                SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.StartTrip_Title,
                message,
                false,
                delegate (DialogChoice choice)
                {
                    // Any answer other than Yes, including dismissing the dialog, leaves the trip
                    // unstarted.
                    if (choice is not DialogChoice.Yes)
                    {
                        return;
                    }

                    OnConfirmStartTrip(workItem, routeGroup);
                },
                true));
            }
            else
            {
                OnConfirmStartTrip(workItem, routeGroup);
            }
        }

        /// <summary>
        /// Lets the driver pick a reason, then rejects the route group with it.
        /// </summary>
        private void OnShowRejectRouteGroupReasonSelector(int routeGroupId)
        {
            int? missedReasonId = null;
            var routeGroup = GetWorkItems(workItems => workItems.FindRouteItemById<RouteGroupEntity>(routeGroupId, WorkItemType.RouteGroup));

            // When no route-group rejection reasons exist and the item is a route group, no
            // selector is shown. The group is rejected straight away with reason id 0, which
            // RejectRouteGroupItems treats as "close the open groups only".
            if (!RouteGroupRejections.RejectionReasons.Any(x => true) && RouteItemHelper.IsRouteGroup(routeGroup))
            {
                OnRejectRouteGroup(routeGroupId, new ReasonEntity { ReasonId = 0 });
                return;
            }

            void ReasonSelectionHandleAction(ReasonEntity reason)
            {
                // Only a reason with a positive id goes on to rejection; a null reason or an id of
                // 0 or less does nothing.
                if (reason?.ReasonId > 0)
                {
                    missedReasonId = reason.ReasonId;
                    OnRejectRouteGroup(routeGroupId, reason);
                }
            }

            // Trips get the trip-rejection reason list; other groups get the route-group-rejection
            // list.
            ShowReasonSelector(ReasonSelectionHandleAction, RouteItemHelper.IsTrip(routeGroup) ? ReasonCategoryEnum.TripRejection : ReasonCategoryEnum.RouteGroupRejection);
        }

        /// <summary>
        /// Collects the items to reject for one group: items in the group that are incomplete or
        /// whose parent group is not yet marked complete. A callback then adds items from the
        /// Route's item list that are complete but whose parent group is still open.
        /// </summary>
        private void OnRejectRouteGroup(int routeGroupId, ReasonEntity reason)
        {
            var routeGroup = GetWorkItems(workItems => workItems.FindRouteItemById<RouteGroupEntity>(routeGroupId, WorkItemType.RouteGroup));
            // An unknown group id ends the call without any change.
            if (routeGroup == null) return;
            var incompleteItems = GetWorkItems(workItems => workItems.OfType<IRouteItemEntity>().Where(ri => ri.RouteGroupId.HasValue
                                                                               && ri.RouteGroupId.Value == routeGroup.RouteGroupId
                                                                               && (!ri.IsComplete || !ri.IsParentGroupComplete)).ToList());

            RouteItemHelper.GetRouteItems(this, Route, delegate (IList<IRouteItemEntity> routeGroupItems)
            {
                routeGroupItems?.Where(ri => ri.RouteGroupId.HasValue
                                          && ri.RouteGroupId.Equals(routeGroup.RouteGroupId)
                                          && ri.IsComplete
                                          && !ri.IsParentGroupComplete)
                    .ToList()
                    .ForEach(groupedItemToBeSent => incompleteItems.Add(groupedItemToBeSent));
            });

            RejectRouteGroupItems(incompleteItems, routeGroup, reason);
        }

        /// <summary>
        /// Runs the rejection at once when no signature is needed or one is already captured.
        /// Otherwise it runs when the signature screen closes.
        /// </summary>
        private void RejectRouteGroupItems(List<IRouteItemEntity> incompleteItems, RouteGroupEntity routeGroup, ReasonEntity reason)
        {
            void UpdateRouteItems()
            {
                // A route group with no reason, or reason id 0, only closes the open groups; any
                // other reason rejects this group's incomplete items, then the group.
                if (routeGroup.IsRouteGroup() && (reason == null || reason.ReasonId == 0))
                {
                    DoRouteGroupRejection(reason);
                    return;
                }

                // The item updates run under routeVisitsLock. Incomplete visits take the group's
                // signature. Every collected item is flagged as having a completed parent group,
                // takes the reason's id and description, and is passed to UpdateRouteItem. This
                // path reads reason.ReasonId, so it relies on a non-null reason.
                lock (routeVisitsLock)
                {
                    incompleteItems?.OfType<RouteVisitEntity>().Where(rv => !rv.IsComplete).ForEach(rv => { rv.Signature = routeGroup.Signature; });

                    incompleteItems?.ForEach(ri =>
                    {
                        ri.IsParentGroupComplete = true;
                        ri.RejectReasonId = reason.ReasonId;
                        ri.RejectReasonDescription = reason.Description;
                        UpdateRouteItem(ri, true);
                    });
                }

                // The group itself is closed only after all its items have been updated.
                DoRouteGroupRejection(routeGroup, reason.ReasonId);
            }

            if (!routeGroup.IsSignatureRequired || routeGroup.IsSignatureCaptured)
            {
                UpdateRouteItems();
                return;
            }

            // The update runs whenever the signature screen closes, whether or not a signature was
            // taken. A captured signature is kept on the group.
            Broadcast(new ShowControllerMessage<SignatureCaptureController>(this, onClosed: delegate (object sender, ControllerClosedEventArgs e)
            {
                if (e?.ControllerResult is byte[] sigCapBytes) routeGroup.Signature = sigCapBytes;
                UpdateRouteItems();
            }));
        }

        private void DoRouteRejection(ReasonEntity rejectReason)
        {
            // The rejection runs on a new thread, so the caller returns before any item is
            // rejected; the work-item list is reached only through GetWorkItems and
            // ModifyWorkItems.
            var thread = new Thread(delegate ()
            {
                RejectWorkItems(rejectReason);
            })
            {
                Priority = ThreadPriority.Normal
            };
            thread.Start();
        }

        /// <summary>
        /// Rejects each open visit and job, then closes all route groups that are still open.
        /// </summary>
        private void RejectWorkItems(ReasonEntity rejectReason)
        {
            // ToList takes a snapshot, so removals made later in the broadcast callbacks do not
            // change the list being looped over.
            var incompleteWorkItems = GetWorkItems(workItems => workItems
                .GetIncompleteItems<IWorkItemEntity>().OfType<IRouteItemEntity>().ToList());

            foreach (var incompleteWorkItem in incompleteWorkItems)
            {
                var workItemType = incompleteWorkItem.WorkItemType;

                // Only visits and jobs are rejected; other item types are skipped.
                if (workItemType != WorkItemType.RouteVisit && workItemType != WorkItemType.RouteJob)
                {
                    continue;
                }

                // Items the driver has already queued are left alone.
                if (incompleteWorkItem.QueuedByDriverTimestamp.HasValue)
                {
                    continue;
                }

                // A callout that was never accepted gets the default callout-rejection reason
                // instead of the reason passed in.
                if (incompleteWorkItem.IsCallout && !incompleteWorkItem.IsCalloutAccepted)
                {
                    var reason = CalloutRejections.GetDefaultOrFallback();

                    incompleteWorkItem.RejectReasonId = reason.ReasonId;
                    incompleteWorkItem.RejectReasonDescription = reason.Description;
                }
                else
                {
                    incompleteWorkItem.RejectReasonId = rejectReason.ReasonId;
                    incompleteWorkItem.RejectReasonDescription = rejectReason.Description;
                }

                // Records the actioned details on the item before its type-specific handling.
                UpdateActionedInformation(incompleteWorkItem);

                switch (incompleteWorkItem.WorkItemType)
                {
                    // A visit is stamped complete in UTC and its matched lift events are posted.
                    // The callbacks are nested so the visit is rejected only after it is saved,
                    // and removed from the work items only after the reject message completes.
                    case WorkItemType.RouteVisit:
                        var visit = (RouteVisitEntity)incompleteWorkItem;
                        visit.CompletedTimestamp = DateTime.UtcNow;

                        if (visit.HasLiftEventsMatched)
                        {
                            PostLinkedLiftEvents(visit);
                        }

                        Broadcast(new SaveEntityMessage<RouteVisitEntity>(visit, () =>
                        {
                            Broadcast(new RejectEntityMessage<RouteVisitEntity>(visit, () =>
                            {
                                ModifyWorkItems(workItems => workItems.Remove(visit));
                            }));
                        }));
                        break;

                    // A job gets its start and end times set, then follows the same save, reject,
                    // remove chain as a visit.
                    case WorkItemType.RouteJob:
                        var routeItem = incompleteWorkItem as RouteJobEntity;

                        SetRouteJobStartTime(routeItem);
                        SetRouteJobEndTime(routeItem);

                        Broadcast(new SaveEntityMessage<RouteJobEntity>(routeItem, () =>
                        {
                            Broadcast(new RejectEntityMessage<RouteJobEntity>(routeItem, () =>
                            {
                                ModifyWorkItems(workItems => workItems.Remove(routeItem));
                            }));
                        }));
                        break;
                }
            }

            // Open groups are closed with the default route-group reason, not with the reason
            // passed in.
            var incompleteGroup = RouteGroupRejections.GetDefaultOrFallback();

            DoRouteGroupRejection(incompleteGroup);
        }

        /// <summary>
        /// Marks each route group that is not yet complete as complete, sets its reject reason and
        /// posts a rejection event for it. Groups already complete are skipped, so a second call
        /// posts no further events.
        /// </summary>
        private void DoRouteGroupRejection(ReasonEntity rejectReason)
        {
            foreach (var rg in Route.RouteGroups)
            {
                if (!rg.IsComplete)
                {
                    rg.IsComplete = true;
                    rg.RejectReasonId = rejectReason.ReasonId;

                    // Latitude and longitude stay null when there is no current location or it is
                    // not valid.
                    var rejectEvent = new EventEntity
                    {
                        Timestamp = DateTime.UtcNow,
                        OwnerId = rg.RouteGroupId,
                        OwnerType = EntityOwnerType.RouteGroup,
                        EventType = EventEntityTypeEnum.Rejection,
                        Latitude = LocationManager.GetCurrentLocation() == null || !LocationManager.GetCurrentLocation().IsLocationValid
                            ? null : LocationManager.GetCurrentLocation().Location.Latitude,
                        Longitude = LocationManager.GetCurrentLocation() == null || !LocationManager.GetCurrentLocation().IsLocationValid
                            ? null : LocationManager.GetCurrentLocation().Location.Longitude,
                        VehicleCode = applicationManager.LoggedInVehicle.VehicleCode,
                        VehicleId = applicationManager.LoggedInVehicle.VehicleId,
                        DriverId = applicationManager.LoggedInUserId,
                        DriverName = applicationManager.LoggedInUsername,
                        ParentId = Route.RouteId,
                        ParentGUID = Route.GUID
                    };
                    Broadcast(new PostEntityMessage<EventEntity>(rejectEvent));
                }
            }
        }

        /// <summary>
        /// Closes one group: it is marked complete and not started before IsAnyTripStarted is
        /// called. The reason id is then looked up in the schedule-group list for a trip and in the
        /// route-group list otherwise, and its ReasonId is read.
        /// </summary>
        private void DoRouteGroupRejection(RouteGroupEntity routeGroup, int? missedReasonId)
        {
            routeGroup.IsComplete = true;
            routeGroup.IsStarted = false;

            IsAnyTripStarted(null);

            var reason = RouteItemHelper.IsTrip(routeGroup) ? ScheduleGroupRejections.GetByIdOrDefault(missedReasonId) : RouteGroupRejections.GetByIdOrDefault(missedReasonId);
            routeGroup.RejectReasonId = reason.ReasonId;
            // Copies counts, reason, completion and signature onto the matching entry in
            // Route.RouteGroups, so the saved route carries the state of the group passed in.
            foreach (var rg in Route.RouteGroups)
            {
                if (rg.RouteGroupId == routeGroup.RouteGroupId)
                {
                    rg.CompletedItems = routeGroup.CompletedItems;
                    rg.RejectReasonId = routeGroup.RejectReasonId;
                    rg.PendingItems = routeGroup.PendingItems;
                    rg.RejectedItems = routeGroup.RejectedItems;
                    rg.IsComplete = routeGroup.IsComplete;
                    rg.Signature = routeGroup.Signature;

                    var rejectEvent = new EventEntity
                    {
                        Timestamp = DateTime.UtcNow,
                        OwnerId = rg.RouteGroupId,
                        OwnerGUID = rg.GUID,
                        OwnerType = RouteItemHelper.IsTrip(rg) ? EntityOwnerType.ScheduleGroup : EntityOwnerType.RouteGroup,
                        EventType = EventEntityTypeEnum.Rejection,
                        Latitude = LocationManager.GetCurrentLocation() == null || !LocationManager.GetCurrentLocation().IsLocationValid
                            ? null : LocationManager.GetCurrentLocation().Location.Latitude,
                        Longitude = LocationManager.GetCurrentLocation() == null || !LocationManager.GetCurrentLocation().IsLocationValid
                            ? null : LocationManager.GetCurrentLocation().Location.Longitude,
                        VehicleCode = applicationManager.LoggedInVehicle.VehicleCode,
                        VehicleId = applicationManager.LoggedInVehicle.VehicleId,
                        DriverId = applicationManager.LoggedInUserId,
                        DriverName = applicationManager.LoggedInUsername,
                        ParentGUID = Route.GUID,
                        ParentId = Route.RouteId,
                    };

                    // A trip's rejection event carries its GUID in AdditionalInfo and is sent to
                    // the server at once; other groups' events go through the normal post message.
                    if (rejectEvent.OwnerType == EntityOwnerType.ScheduleGroup)
                    {
                        rejectEvent.AdditionalInfo = JsonSerialization.ToJsonString(new EventAdditionalInfo { ScheduleGroupGUID = rg.GUID });
                        SendDataImmediateToTheServer(rejectEvent);
                    }
                    else
                    {
                        Broadcast(new PostEntityMessage<EventEntity>(rejectEvent));
                    }
                }
            }

            // For a Load group, every item in the group is completed with the same reason.
            if (routeGroup.RouteGroupType == RouteGroupType.Load)
            {
                var loads = GetWorkItems(workItems => workItems.OfType<IRouteItemEntity>().Where(p => p.RouteGroupId == routeGroup.RouteGroupId).ToList());
                DoRouteItemCompletion(loads, reason);
            }


            // Once the route is saved, the group's own entry is removed from the work items,
            // matched by type and group id.
            SaveRoute(delegate ()
            {
                ModifyWorkItems(workItems => workItems.RemoveAll(x => x.WorkItemType.Equals(routeGroup.WorkItemType) && x.WorkItemId.Equals(routeGroup.RouteGroupId)));
            });

            // Afterwards the view is refreshed and the next item is selected. The second argument
            // is true only when QueuedItemGracePeriod is 0.
            SaveAndPostCompletedAndRejectedItems(async delegate ()
            {
                await SendWorkItemsToViewAsync();
                SetSelectNextWorkItem();
            }, SystemConfiguration.QueuedItemGracePeriod == 0);
        }
        #endregion Private Methods
    }
}
