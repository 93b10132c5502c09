/*
 * Drives the collection route screen's responses to driver actions: starting and completing trips
 * and route groups, accepting and rejecting callouts, opening route messages, switching the
 * selected item, and launching manual lift entry. Each handler first looks the item up through
 * GetWorkItems, then changes its flags and the parent group's counters in Route.RouteGroups. It
 * persists them with SaveRoute or a SaveEntityMessage, and only then edits the local list and
 * refreshes the view through SendWorkItemsToViewAsync. Trip, proximity and route-group state is
 * shared with the view through View flags, SelectedWorkItem and ActiveRouteGroup, so the order of
 * these steps decides what the driver sees.
 */
using SYNOLIO.Mobile.GarvoTra.Client.Collection.Route;
using SYNOLIO.Mobile.GarvoTra.Client.Resources;
using SYNOLIO.Mobile.GarvoTra.Client.Settings;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.Controller;
using SYNOLIO.Mobile.Client.Broadcast.Dialog;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Client.Request.Dialog;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Mobile.Entity.Util;
using Autofac;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel.Channels;
using System.Timers;
using Timer = System.Timers.Timer;

namespace SYNOLIO.Mobile.GarvoTra.Client
{
    public partial class CollectionRouteController : GarvoTraBaseController<ICollectionRouteView>
    {
        /// <summary>
        /// Starts the trip for a route group once the driver confirms. The work item type is
        /// checked before the asynchronous trip check runs, so only trips, route groups and hauls
        /// can reach the start logic.
        /// </summary>
        private void OnConfirmStartTrip(IWorkItemEntity workItem, RouteGroupEntity routeGroup)
        {
            // Trip start handling runs only with smart tracking enabled. Any other work item type
            // than Trip (a route group) or Haul also ends here without effect.
            if (!IsSmartTrackingEnabled)
            {
                return;
            }

            if (workItem.WorkItemType == WorkItemType.Trip || workItem.WorkItemType == WorkItemType.RouteGroup)
            {
                var tripId = ((RouteGroupEntity)workItem).RouteGroupId;
            }
            else if (workItem.WorkItemType == WorkItemType.Haul)
            {
                var tripId = ((RouteJobEntity)workItem).RouteGroupId;
            }
            else
            {
                return;
            }

            // IsAnyTripStarted reports through the callback whether some trip is already under
            // way. All state changes happen inside that callback.
            IsAnyTripStarted(async aTripIsInProgress =>
            {
                // A second trip cannot start while one is in progress, and an already started
                // group is not started again. This keeps the StartTrip event from being sent twice
                // for one group.
                if (aTripIsInProgress || routeGroup is null || routeGroup.IsStarted)
                {
                    return;
                }
                
                // The started flag and IsTripInProgress are set and saved before the view refresh,
                // so the refreshed list already shows the group as started.
                routeGroup.IsStarted = true;
                this.IsTripInProgress = true;
                SaveRoute();

                // Picks the first presented item belonging to the started group. The driver lands
                // inside the trip instead of on the previous selection.
                var startedItem = PresentedWorkItems.FirstOrDefault(w => (w as IRouteItemEntity)?.RouteGroupId == routeGroup.RouteGroupId);

                if (startedItem is not null)
                {
                    this.SelectedWorkItem = startedItem;
                }

                await SendWorkItemsToViewAsync();

                // Quick job accept stays off while the group still holds any route visit. For
                // example, with the setting on and one visit left in the group, the value is
                // false.
                this.View.IsQuickJobAcceptEnabled = ApplicationManager.Instance.GetConfiguration().IsQuickCompleteJobEnabled
                                                    && !WorkItems.Any(w => (w as RouteVisitEntity)?.RouteGroupId == routeGroup.RouteGroupId);

                this.View.IsTripOpened = true;
                this.View.ConfigureWorkItemActionBar();

                // The StartTrip event is keyed by the group's work item id and GUID, and the route
                // is its parent. Latitude and longitude stay null unless the current location
                // exists and is flagged valid.
                var eventEntity = new EventEntity
                {
                    EventId = routeGroup.WorkItemId,
                    Timestamp = DateTime.UtcNow,
                    OwnerId = routeGroup.WorkItemId,
                    OwnerGUID = routeGroup.GUID,
                    OwnerType = EntityOwnerType.StartedStartTrip,
                    EventType = EventEntityTypeEnum.StartTrip,
                    Latitude = LocationManager.GetCurrentLocation()?.IsLocationValid != true ? null: LocationManager.GetCurrentLocation()?.Location.Latitude,
                    Longitude = LocationManager.GetCurrentLocation()?.IsLocationValid != true ? null : LocationManager.GetCurrentLocation()?.Location.Longitude,
                    VehicleCode = applicationManager.LoggedInVehicle.VehicleCode,
                    VehicleId = applicationManager.LoggedInVehicle.VehicleId,
                    DriverId = applicationManager.LoggedInUserId,
                    DriverName = applicationManager.LoggedInUsername,
                    ParentId = Route.RouteId,
                    ParentGUID = Route.GUID,
                    AdditionalInfo = new EventAdditionalInfo
                    {
                        ScheduleGroupGUID = routeGroup.GUID,
                    }.ToJsonString()
                };

                // The event goes out immediately instead of being queued with ordinary posts.
                this.SendDataImmediateToTheServer(eventEntity);

            });
        }

        /// <summary>
        /// Accepts the selected callout, or offers to accept all of them once enough are waiting.
        /// </summary>
        private void OnAcceptCallout()
        {
            var selectedWorkItem = SelectedWorkItem;

            if (selectedWorkItem is not IRouteItemEntity routeItem)
            {
                return;
            }
            
            // The parent id is kept only when the item's group also exists in Route.RouteGroups.
            // Otherwise it stays null and no group is passed on.
            int? parentGroupId = null;
            var callouts = GetWorkItems(workItems => workItems.GetCallouts());

            if (callouts is null || !callouts.Any())
            {
                return;
            }

            // A match needs both the id and the work item type, because a visit and a job can
            // share a numeric id.
            var selectedCallout = callouts.FirstOrDefault(c => c.GetId() == routeItem.GetId() && c.WorkItemType == routeItem.WorkItemType);

            if (routeItem.RouteGroupId is not null )
            {
                var parentGroup = Route.RouteGroups.FirstOrDefault(x => x.RouteGroupId.Equals(routeItem.RouteGroupId.Value));

                if (parentGroup is not null)
                {
                    parentGroupId = parentGroup.RouteGroupId;
                }
            }

            // With the threshold at 3 and 3 or more callouts waiting, a dialog appears; below 3,
            // only the selected callout is accepted, without asking.
            if (callouts.Count >= SystemConfiguration.AutoAcceptCalloutCount)
            {
                Broadcast(new ShowChoiceDialogMessage(this, strings.AcceptCallouts, strings.WouldYouLikeToAcceptAllCallouts, false,
                    choice =>
                    {
                        if (choice == DialogChoice.Yes)
                        {
                            // Yes accepts every callout. Any other choice accepts just the
                            // selected one when it was found.
                            AcceptCallouts(callouts, callouts.Count, parentGroupId);
                        }
                        else if (selectedCallout is not null)
                        {
                            AcceptCallouts(new List<IRouteItemEntity>{selectedCallout}, callouts.Count, parentGroupId);
                        }
                    }, true));

                return;
            }

            if (selectedCallout is not null)
            {
                AcceptCallouts(new List<IRouteItemEntity> { selectedCallout }, callouts.Count, parentGroupId);
            }
        }

        /// <summary>
        /// Offers to accept callouts for one trip group. The group must exist and at least one
        /// waiting callout must carry its id before the dialog is shown.
        /// </summary>
        private void OnAcceptRouteCalloutGroup(int groupId)
        {
            var group = GetWorkItems(workItems => workItems.FindRouteItemById<RouteGroupEntity>(groupId, WorkItemType.Trip));

            if (group is null)
            {
                return;
            }

            var callouts = GetWorkItems(workItems => workItems.GetCallouts());

            if (callouts is null || !callouts.Any(c => c.RouteGroupId.HasValue && c.RouteGroupId.Value == groupId))
            {
                return;
            }

            Broadcast(new ShowChoiceDialogMessage(this, strings.AcceptCallouts, strings.WouldYouLikeToAcceptAllCallouts, false,
                choice =>
                {
                    if (choice == DialogChoice.Yes)
                    {
                        // On Yes, the list from GetCallouts is passed together with its full count
                        // and the group id.
                        AcceptCallouts(callouts, callouts.Count, groupId);
                    }
                }, true));
        }

        /// <summary>
        /// Rejects the selected callout. The driver picks a reason first when any rejection reasons
        /// are configured.
        /// </summary>
        private void OnShowRejectCalloutReasonSelector()
        {
            if (!CalloutRejections.RejectionReasons.Any())
            {
                // With no reasons configured, the callout is rejected at once with no reason id.
                OnRejectCallout(SelectedWorkItem.WorkItemId, SelectedWorkItem.WorkItemType);
                return;
            }

            // The selection is captured now, so the item rejected is the one chosen when the
            // selector opened, even if the selection changes while it is shown.
            var selectedWorkItem = SelectedWorkItem;

            Action<ReasonEntity> confirmSelectionAction = reason =>
            {
                // A null reason means the selector was dismissed, and nothing is rejected.
                if (reason is not null)
                {
                    OnRejectCallout(selectedWorkItem.WorkItemId, selectedWorkItem.WorkItemType, reason.ReasonId);
                }
            };

            ShowReasonSelector(confirmSelectionAction, ReasonCategoryEnum.Rejection);
        }

        private void OnRejectDefaultCallout()
        {
            OnRejectCallout(SelectedWorkItem.WorkItemId, SelectedWorkItem.WorkItemType);
        }

        /// <summary>
        /// Marks a callout as rejected, updates its group's counters, saves it, and removes it from
        /// the local list.
        /// </summary>
        private void OnRejectCallout(int workItemId, WorkItemType workItemType, int? rejectReasonId = null)
        {
            var routeItem = GetWorkItems(workItems => workItems.FindRouteItemById<IRouteItemEntity>(workItemId, workItemType));

            if (routeItem is null)
            {
                return;
            }

            routeItem.IsComplete = true;
            // The reason comes from GetByIdOrDefault, and a null id is passed straight through to
            // it.
            var reason = CalloutRejections.GetByIdOrDefault(rejectReasonId);
            routeItem.RejectReasonId = reason.ReasonId;
            routeItem.RejectReasonDescription = reason.Description;
            UpdateActionedInformation(routeItem);

            // Counters move only for an open group. For example, 3 pending and 0 rejected become 2
            // and 1, and the route is saved.
            if (routeItem.RouteGroupId is not null)
            {
                var parentGroup = Route.RouteGroups.FirstOrDefault(x => x.RouteGroupId.Equals(routeItem.RouteGroupId.Value));

                if (parentGroup is not null && !parentGroup.IsComplete)
                {
                    parentGroup.PendingCalloutItems--;
                    parentGroup.RejectedCalloutItems++;
                    SaveRoute();
                }
            }

            // Only visit and haul items have a save path here; other types are marked and counted
            // but not saved or removed.
            switch (routeItem.WorkItemType)
            {
                case WorkItemType.Visit:
                    var routeVisitCallout = routeItem as RouteVisitEntity;
                    routeVisitCallout.CompletedTimestamp = DateTime.UtcNow;
                    // Removal and the reject broadcast wait for the save callback. The local list
                    // only drops the item after the save reports back.
                    Broadcast(new SaveEntityMessage<RouteVisitEntity>(routeVisitCallout, () =>
                    {
                        // The visit is removed from the local list before the reject is broadcast.
                        ModifyWorkItems(workItems => workItems.RemoveAll(x => x.WorkItemType.Equals(WorkItemType.RouteVisit) && x.WorkItemId.Equals(routeVisitCallout.RouteVisitId)));
                        Broadcast(new RejectEntityMessage<RouteVisitEntity>(routeVisitCallout, async () =>
                        {
                            await SendWorkItemsToViewAsync();
                            SetSelectNextWorkItem();
                        }));
                    }));
                    break;

                case WorkItemType.Haul:
                    var routeJobCallout = routeItem as RouteJobEntity;
                    Broadcast(new SaveEntityMessage<RouteJobEntity>(routeJobCallout, () =>
                    {
                        // Unlike a rejected visit, a rejected job only refreshes the view.
                        ModifyWorkItems(workItems => workItems.RemoveAll(x => x.WorkItemType.Equals(WorkItemType.RouteJob) && x.WorkItemId.Equals(routeJobCallout.RouteJobId)));
                        Broadcast(new RejectEntityMessage<RouteJobEntity>(routeJobCallout, async () => await SendWorkItemsToViewAsync()));
                    }));
                    break;
            }
        }

        /// <summary>
        /// Opens the newest sent route message from the ticker. Messages without a sent date are
        /// ignored.
        /// </summary>
        private void OnMessageTickerClick()
        {
            var messageToDisplay = routeMessages.Where(m => m.SentDate.HasValue).OrderByDescending(m => m.SentDate).FirstOrDefault();

            if (messageToDisplay is null)
            {
                return;
            }

            // The read date is set only on the first open, so reopening the message does not post
            // it again.
            if (messageToDisplay.ReadDate is null)
            {
                messageToDisplay.ReadDate = DateTimeOffset.UtcNow;
                Broadcast(new PostCopyEntityMessage<RouteMessageEntity>(messageToDisplay));
            }

            // IsNew false tells the message controller it is showing an existing message, not
            // composing one.
            var data = new Dictionary<string, object>
            {
                {"IsNew", false },
                {"Message", messageToDisplay}
            };

            Broadcast(new ShowControllerMessage<RouteMessageController>(this, data));
        }

        private void OnRefreshMessages()
        {
            RefreshMessages();
        }

        /// <summary>
        /// Opens the message browser scoped to the current route's id.
        /// </summary>
        private void OnViewMessages()
        {
            var data = new Dictionary<string, object>
            {
                {"RouteId", Route.RouteId }
            };

            Broadcast(new ShowControllerMessage<RouteMessageBrowserController>(this, data));
        }

        private void OnSelectedDisposalSiteChanged(DisposalSupplierSiteEntity disposalSite)
        {
            this.SelectedDisposalSite = disposalSite;
        }

        /// <summary>
        /// Runs when the selection moves to another work item. Once the route has started, it posts
        /// proximity end and begin events for route groups.
        /// </summary>
        private void TriggerItemChangeEvent(IWorkItemEntity workItem)
        {
            if (Route.StartRouteTime.HasValue)
            {
                // The end event goes first, for the group being left, and only if that group is
                // still incomplete. A completed group gets no end event.
                if (SelectedWorkItem is not null && !SelectedWorkItem.IsComplete && SelectedWorkItem.IsRouteGroup())
                {
                    var proximityEndEvent = new EventEntity
                    {
                        Timestamp = DateTime.UtcNow,
                        OwnerId = SelectedWorkItem.WorkItemId,
                        OwnerType = EntityOwnerType.RouteGroup,
                        EventType = EventEntityTypeEnum.ProximityEnd,
                        Latitude = LocationManager.GetCurrentLocation()?.IsLocationValid != true ? null : LocationManager.GetCurrentLocation()?.Location.Latitude,
                        Longitude = LocationManager.GetCurrentLocation()?.IsLocationValid != true ? null : LocationManager.GetCurrentLocation()?.Location.Longitude,
                        VehicleCode = applicationManager.LoggedInVehicle.VehicleCode,
                        VehicleId = applicationManager.LoggedInVehicle.VehicleId,
                        DriverId = applicationManager.LoggedInUserId,
                        DriverName = applicationManager.LoggedInUsername,
                        ParentId = Route.RouteId,
                        ParentGUID = Route.GUID
                    };

                    Broadcast(new PostEntityMessage<EventEntity>(proximityEndEvent));
                }

                // The begin event is sent for the newly selected item when it is a route group,
                // whether or not an end event was sent.
                if (workItem.IsRouteGroup())
                {
                    var proximityStartEvent = new EventEntity
                    {
                        Timestamp = DateTime.UtcNow,
                        OwnerId = workItem.WorkItemId,
                        OwnerType = EntityOwnerType.RouteGroup,
                        EventType = EventEntityTypeEnum.ProximityBegin,
                        Latitude = LocationManager.GetCurrentLocation()?.IsLocationValid != true ? null : LocationManager.GetCurrentLocation()?.Location.Latitude,
                        Longitude = LocationManager.GetCurrentLocation()?.IsLocationValid != true ? null : LocationManager.GetCurrentLocation()?.Location.Longitude,
                        VehicleCode = applicationManager.LoggedInVehicle.VehicleCode,
                        VehicleId = applicationManager.LoggedInVehicle.VehicleId,
                        DriverId = applicationManager.LoggedInUserId,
                        DriverName = applicationManager.LoggedInUsername,
                        ParentId = Route.RouteId,
                        ParentGUID = Route.GUID
                    };

                    Broadcast(new PostEntityMessage<EventEntity>(proximityStartEvent));
                }
            }

            // Only route items get a map marker. Any selection change also clears the chosen
            // disposal site.
            this.SelectedRouteItemMarker = workItem is IRouteItemEntity ? workItem : null;
            this.SelectedDisposalSite = null;
        }

        /// <summary>
        /// The settings handlers below keep the latest values in fields for later proximity and
        /// tracking checks.
        /// </summary>
        private void OnProximitySettingsChanged(ProximitySettings proximitySettings)
        {
            this.proximitySettings = proximitySettings;
        }

        private void OnLocationSettingsChanged(LocationSettings locationSettings)
        {
            this.locationSettings = locationSettings;
        }

        private void OnTrackingEnabledChanged(bool trackingEnabled)
        {
            isTrackingEnabled = trackingEnabled;
        }

        /// <summary>
        /// Shows flags only for route items; other selections do nothing.
        /// </summary>
        private void OnShowRouteItemInformation()
        {
            if (SelectedWorkItem is IRouteItemEntity routeItem)
            {
                this.View.ShowRouteItemFlags(routeItem);
            }
        }

        /// <summary>
        /// Opens a route group in the view, or closes the open one when the id is null or not
        /// found. Trips are not opened this way.
        /// </summary>
        private async void OnOpenRouteGroup(int? routeGroupId)
        {
            var routeGroup = GetWorkItems(workItems => workItems.FindRouteItemById<RouteGroupEntity>(routeGroupId, WorkItemType.Trip));

            if (routeGroup.IsTrip())
            {
                return;
            }

            // ActiveRouteGroup is set even when the lookup returns null, which is how the group
            // view is closed.
            this.ActiveRouteGroup = routeGroup;

            if (routeGroup is not null)
            {
                this.View.IsTripOpened = true;
                // Inside a group, quick accept needs the setting and no route visits in that
                // group.
                this.View.IsQuickJobAcceptEnabled = ApplicationManager.Instance.GetConfiguration().IsQuickCompleteJobEnabled
                                                 && !WorkItems.Any(w => (w as RouteVisitEntity)?.RouteGroupId == routeGroup.RouteGroupId);
                View.ShowActiveRouteGroup();
            }
            else
            {
                this.View.IsTripOpened = false;
                // Outside a group, quick accept needs the setting and every work item to be a job.
                // For example, one visit among ten jobs turns it off.
                this.View.IsQuickJobAcceptEnabled = ApplicationManager.Instance.GetConfiguration().IsQuickCompleteJobEnabled
                                                 && WorkItems is not null && WorkItems.All(w => w is RouteJobEntity);
            }

            await SendWorkItemsToViewAsync();

            // The first presented item is selected only when a group is open; closing clears the
            // selection.
            this.SelectedWorkItem = routeGroup is not null ? this.PresentedWorkItems.FirstOrDefault() : null;
            this.View.ConfigureWorkItemActionBar();
        }

        /// <summary>
        /// Closes the open group. OnOpenRouteGroup is started and the task returned at once,
        /// without waiting for the view refresh.
        /// </summary>
        public Task HideActiveRouteGroup()
        {
            OnOpenRouteGroup(null);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Marks each callout accepted, saves it, and moves the group counters. The route is saved
        /// once after the loop.
        /// </summary>
        private async void AcceptCallouts(List<IRouteItemEntity> callouts, int calloutCount, int? parentGroupId)
        {
            foreach (var callout in callouts)
            {
                // Only route visit and route job callouts are saved here, and the saves use empty
                // callbacks.
                callout.IsCalloutAccepted = true;
                UpdateActionedInformation(callout);

                switch (callout.WorkItemType)
                {
                    case WorkItemType.RouteVisit:
                        Broadcast(new SaveEntityMessage<RouteVisitEntity>((RouteVisitEntity)callout, () => { }));
                        break;

                    case WorkItemType.RouteJob:
                        Broadcast(new SaveEntityMessage<RouteJobEntity>((RouteJobEntity)callout, () => { }));
                        break;
                }

                // An accepted callout moves from the group's callout count to its pending count
                // while the group is still open.
                var parentGroup = callout.RouteGroupId is null ? null : Route.RouteGroups.FirstOrDefault(x => x.RouteGroupId.Equals(callout.RouteGroupId.Value));
                if (parentGroup is not null && !parentGroup.IsComplete)
                {
                    parentGroup.PendingCalloutItems--;
                    parentGroup.PendingItems++;
                }
            }

            // A single SaveRoute covers all the counter changes made in the loop.
            SaveRoute();

            // Callouts still waiting keep the list as it is; accepting the last ones moves the
            // driver on to the group or the Pending tab.
            await CheckForQueuedItemCountAndDoRespectiveOperation(parentGroupId, calloutCount - callouts.Count + 1);
        }

        /// <summary>
        /// Rejects every waiting callout in one group, using a single reason picked once for all of
        /// them.
        /// </summary>
        private void OnRejectCalloutGroupItems(int routeGroupId)
        {
            var callouts = GetWorkItems(workItems => workItems.GetCallouts())?
                .Where(c => c.RouteGroupId.HasValue && c.RouteGroupId.Value == routeGroupId).ToList();

            if (callouts is null || !callouts.Any())
            {
                return;
            }

            // As for a single callout, no selector is shown when no rejection reasons exist.
            if (!CalloutRejections.RejectionReasons.Any())
            {
                callouts.ForEach(c => OnRejectCallout(c.WorkItemId, c.WorkItemType));
                return;
            }

            // Each callout is rejected separately, so each one updates its group counters and goes
            // through its own save.
            ShowReasonSelector(reason =>
            {
                if (reason is not null)
                {
                    callouts.ForEach(c => OnRejectCallout(c.WorkItemId, c.WorkItemType, reason.ReasonId));
                }
            }, ReasonCategoryEnum.Rejection);
        }

        /// <summary>
        /// Rejects a group's items only when the selection is a route group entity.
        /// </summary>
        private void OnRejectGroupItems()
        {
            if (SelectedWorkItem is RouteGroupEntity routeGroup)
            {
                OnShowRejectRouteGroupReasonSelector(routeGroup.RouteGroupId);
            }
        }

        private void OnAskToCompleteRouteGroup()
        {
            OnAskToCompleteRouteGroup(SelectedWorkItem as RouteGroupEntity);
        }

        /// <summary>
        /// Asks the driver to confirm before completing the group, with trip or group wording.
        /// </summary>
        private void OnAskToCompleteRouteGroup(RouteGroupEntity routeGroup)
        {
            if (routeGroup is null)
            {
                return;
            }

            Broadcast(new ShowChoiceDialogMessage(this, strings.FinishTrip_Title,
                routeGroup.IsTrip() ? strings.AreYouSure_CompleteTrip : strings.AreYouSure_CompleteGroup, false,
                async choice =>
                {
                    if (choice == DialogChoice.Yes)
                    {
                        await OnCompleteRouteGroup(routeGroup.RouteGroupId);
                    }
                }, true));
        }

        /// <summary>
        /// Completes a route group once it has no pending items. If items remain, they are rejected
        /// first through the reason selector.
        /// </summary>
        private async Task OnCompleteRouteGroup(int routeGroupId)
        {
            var routeGroup = GetWorkItems(workItems => workItems.FindRouteItemById<RouteGroupEntity>(routeGroupId, WorkItemType.RouteGroup));

            if (routeGroup is null)
            {
                return;
            }

            // Items still open in the group are rejected through the group reason selector, which
            // also closes the group.
            if (routeGroup.PendingItems > 0)
            {
                OnShowRejectRouteGroupReasonSelector(routeGroupId);
                return;
            }

            // The group stops being started when it completes. IsAnyTripStarted is then called
            // without a callback.
            routeGroup.IsComplete = true;
            routeGroup.IsStarted = false;
            IsAnyTripStarted(null);

            // Every entry in Route.RouteGroups with this id is marked complete, so the saved route
            // matches the work item.
            foreach (var rg in Route.RouteGroups.Where(rg => rg.RouteGroupId == routeGroupId))
            {
                rg.IsComplete = true;
            }

            // The item is removed from the local list only in the save callback, after the route
            // is stored.
            SaveRoute(delegate ()
            {
                ModifyWorkItems(workItems => workItems.RemoveAll(x => x.WorkItemType.Equals(routeGroup.WorkItemType) && x.WorkItemId.Equals(routeGroupId)));
            });

            // When the completed group is the one open, closing it refreshes the view and clears
            // the selection. The refresh below is then skipped.
            if (ActiveRouteGroupId == routeGroupId)
            {
                OnOpenRouteGroup(null);
                return;
            }

            // Otherwise the list is refreshed and selection moves on to the next item.
            await SendWorkItemsToViewAsync();
            SetSelectNextWorkItem();
        }

        private void OnStartPhotoCapture(bool isCapturing)
        {
            // The proximity thread is held while the camera is open, as for a modal dialog.
            if (isCapturing)
            {
                OnStartModalDialog();
            }
            else
            {
                OnEndModalDialog();
            }
        }

        /// <summary>
        /// Opens manual lift entry for a visit and reloads the work items when that screen closes.
        /// </summary>
        private void OnCreateManualLiftEvent(int routeVisitId)
        {
            var routeVisit = GetWorkItems(workItems => workItems.FindRouteItemById<RouteVisitEntity>(routeVisitId, WorkItemType.RouteVisit));

            // Manual lifts belong to a visit, so nothing opens without one.
            if (routeVisit == null)
            {
                Toaster.ShowToast(strings.SelectRouteVisit, IToastDuration.Long, IToastType.Warning);
                return;
            }

            // The close handler reloads work items, then sends the refreshed list to the view.
            Broadcast(new ShowControllerMessage<ManualLiftEventController>(this, new Dictionary<string, object> { { "RouteVisit", routeVisit } }, false,
                (s, e) => ReloadWorkItems(async () => await SendWorkItemsToViewAsync())));
        }
    }
}
