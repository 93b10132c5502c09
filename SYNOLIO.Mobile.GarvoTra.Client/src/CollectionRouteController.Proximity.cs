/*
 * Keeps route item distances current and drives the route's start and finish around vehicle
 * checks. UpdateProximitySettings decides from elapsed time whether a full or partial proximity
 * pass is due and stamps the settings. RecalculateRouteItemProximities then measures distances
 * from the current GPS position to pending route items, copies them onto the shared work item
 * list, rolls group distances up and refreshes the view and selection, with isProxSortBusy marking
 * a pass in progress. A passed pre-start vehicle check posts the start time and starts proximity
 * tracking, and a passed post-finish check completes the route; isVehicleChecksOpen stops a second
 * check dialog from opening.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SYNOLIO.GPSMatching;
using SYNOLIO.Mobile.GarvoTra.Client.Collection.Route;
using SYNOLIO.Mobile.GarvoTra.Client.Settings;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client.Broadcast.Controller;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Client.GPS;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Mobile.Entity.Mapping;

namespace SYNOLIO.Mobile.GarvoTra.Client
{
    public partial class CollectionRouteController : GarvoTraBaseController<ICollectionRouteView>
    {
        /// <summary>
        /// Reports through the ref flags: both are reset to false first, so a null settings object,
        /// a non-positive frequency or a non-positive interval count returns with no recalculation
        /// requested. A full pass is due once the last full pass is older than frequency times
        /// intervals seconds; otherwise a partial pass is due once the last partial pass is older
        /// than frequency seconds.
        /// </summary>
        public static void UpdateProximitySettings(ref ProximitySettings proximitySettings, ref bool doRecalc, ref bool recalcAll, int proximityFrequency, int fullSortIntervals)
        {
            doRecalc = false;
            recalcAll = false;

            if (proximitySettings == null)
            {
                Console.WriteLine("Warning: proximitySettings parameter cannot be null. No proximity calculations will be performed.");
                return;
            }

            if (proximityFrequency <= 0)
            {
                Console.WriteLine($"Warning: proximityFrequency parameter must have a value greater than 0 [value: {proximityFrequency}]. No proximity calculations will be performed.");
                return;
            }

            if (fullSortIntervals <= 0)
            {
                Console.WriteLine($"Warning: fullSortIntervals parameter must have a value greater than 0 [value: {fullSortIntervals}]. No proximity calculations will be performed.");
                return;
            }

            // With proximityFrequency 10 and fullSortIntervals 6, a full pass 70 s ago sets both
            // flags and resets both stamps; a full pass 30 s ago with a partial pass 15 s ago sets
            // only doRecalc.
            if (proximitySettings.LastBigProximityCalculation < DateTime.UtcNow.AddSeconds(-(proximityFrequency * fullSortIntervals)))
            {
                // Do recalc and re-sort all
                doRecalc = true;
                recalcAll = true;

                // Resetting the partial stamp as well keeps a partial pass from following the full
                // one on the next check.
                proximitySettings.LastBigProximityCalculation = DateTime.UtcNow;
                proximitySettings.LastSmallProximityCalculation = DateTime.UtcNow;
            }
            else if (proximitySettings.LastSmallProximityCalculation < DateTime.UtcNow.AddSeconds(-proximityFrequency))
            {
                // Do recalc and re-sort 10 at a time
                doRecalc = true;
                proximitySettings.LastSmallProximityCalculation = DateTime.UtcNow;
            }
        }

        /// <summary>
        /// Does nothing but reset the sort icon and busy flag unless a current position exists and
        /// passes coordinate validation.
        /// </summary>
        public async Task RecalculateRouteItemProximities(bool doAll)
        {
            if (locationSettings?.CurrentPosition != null && CoordinateHelper.ValidateCoordinate(locationSettings.CurrentPosition.Lat, locationSettings.CurrentPosition.Lng))
            {
                isProxSortBusy = true;
                View.UpdateSortIcon(doAll ? SortIconType.OrderedByProximity : SortIconType.SortByProximity);
                try
                {
                    // Pending means not complete, not queued by the driver, and for callouts only
                    // once accepted; ordering by stored distance with unknown ones last lets a
                    // partial pass refresh the nearest known items first.
                    var pendingRouteItems = GetWorkItems(workItems => workItems.OfType<IRouteItemEntity>()
                            .Where(ri =>
                                !ri.IsComplete &&
                                (!ri.IsCallout || ri.IsCalloutAccepted) &&
                                !ri.QueuedByDriverTimestamp.HasValue)
                            .OrderBy(x => x.ProximityMeters ?? double.MaxValue)
                            .ToList());

                    // A partial pass measures at most DISTANCE_TO_UPDATE_PATH items, or fewer if
                    // fewer are pending.
                    var noOfWorkItemToCheckDistance = doAll ? pendingRouteItems.Count : Math.Min(DISTANCE_TO_UPDATE_PATH, pendingRouteItems.Count);
                    for (var i = 0; i < noOfWorkItemToCheckDistance; i++)
                    {
                        // Distance is converted from kilometres to metres, so 0.35 km is stored as
                        // 350; items without valid coordinates get double.MaxValue and sort last.
                        var routeItem = pendingRouteItems[i];
                        // Calculate distance to each location and store that distance in the lowest entity
                        routeItem.ProximityMeters = routeItem.HasValidCoordinates
                            ? GPSMaths.DistanceInKM(
                                  new GPSCoordinate(locationSettings.CurrentPosition.Lat, locationSettings.CurrentPosition.Lng),
                                  new GPSCoordinate(routeItem.Latitude ?? 0, routeItem.Longitude ?? 0))
                              * 1000
                            : double.MaxValue;

                        // Copies the new distance to every entry in the shared work item list with
                        // the same type whose WorkItemId equals the RouteItemId.
                        ModifyWorkItems(workItems =>
                        {
                            foreach (var item in
                                     workItems.Where(x => x.WorkItemType.Equals(routeItem.WorkItemType) && x.WorkItemId.Equals(routeItem.RouteItemId)))
                            {
                                item.ProximityMeters = routeItem.ProximityMeters;
                            }
                        });
                    }

                    // Group rollup runs only when some pending item is itself a route group.
                    if (pendingRouteItems.Any(x => x.WorkItemType.Equals(WorkItemType.RouteGroup)))
                        ModifyWorkItems(workItems =>
                        {
                            foreach (var groupWorkItem in workItems.Where(wi => wi.WorkItemType.Equals(WorkItemType.RouteGroup)))
                            {
                                var groupsRouteItems = workItems
                                    .OfType<IRouteItemEntity>()
                                    .Where(ri => ri.RouteGroupId.HasValue && ri.RouteGroupId.Equals(groupWorkItem.WorkItemId)).ToList();

                                if (groupsRouteItems.Any())
                                {
                                    // A group takes the distance of the first member after sorting
                                    // ascending by distance, so its nearest member; a group with
                                    // no members gets double.MaxValue.
                                    groupWorkItem.ProximityMeters =
                                        groupsRouteItems.OrderBy(x => x.ProximityMeters).FirstOrDefault()?
                                            .ProximityMeters;
                                }
                                else
                                {
                                    groupWorkItem.ProximityMeters = double.MaxValue;
                                }
                            }
                        });

                    // The single | binds tighter than &&, so this is proximity-ordered and
                    // (changed or doAll), and HasClosestWorkItemsChanged is evaluated even when
                    // doAll is true; non-proximity routes never reach the refresh.
                    if (Route.IsProximityOrderedVisits && View.HasClosestWorkItemsChanged() | doAll)
                    {
                        await SendWorkItemsToViewAsync();

                        // The first completed pass always selects the top presented item; later
                        // passes only do so while the user is not interacting.
                        if (!isFirstProximityCalculationComplete || !manualInteractionInProgress)
                        {
                            SelectedWorkItem = PresentedWorkItems.FirstOrDefault();
                            isFirstProximityCalculationComplete = true;
                        }
                        // Applies only when a positive highlight distance is configured; a failure
                        // here is broadcast and does not abort the pass.
                        if (GarvoTraConfigurationCollection.Instance.CollectionRouteProximityHighlightDistanceMeters > 0 && !manualInteractionInProgress)
                        {
                            try
                            {
                                SelectedWorkItem = PresentedWorkItems.FirstOrDefault();
                            }
                            catch (Exception e)
                            {
                                Broadcast(new NotificationMessage(e, nameof(RecalculateRouteItemProximities)));
                            }
                        }

                        View.UpdateSortIcon(SortIconType.NoAction);
                    }
                }
                catch (Exception ex)
                {
                    // Any failure in the pass is broadcast as a notification instead of being
                    // thrown to the caller.
                    var message = "Error calculating proximities";
                    Broadcast(new NotificationMessage(message, ex));
                }
                finally
                {
                    // Runs on success and failure alike, so the busy flag cannot stay set after an
                    // exception.
                    View.UpdateSortIcon(SortIconType.NoAction);
                    isProxSortBusy = false;
                }
            }
            else
            {
                View.UpdateSortIcon(SortIconType.NoAction);
                isProxSortBusy = false;
            }
        }

        /// <summary>
        /// Records one resolved member of a route group: pending count drops by one and the item
        /// counts as rejected if it has a reject reason, otherwise as completed. Items without a
        /// group, or whose group is not in the work item list, change nothing.
        /// </summary>
        private void UpdateRouteGroupCounts(IRouteItemEntity routeItem)
        {
            if (routeItem.RouteGroupId.HasValue)
            {
                var routeGroup = GetWorkItems(workItems => workItems.FindRouteItemById<RouteGroupEntity>(routeItem.RouteGroupId, WorkItemType.RouteGroup));
                if (routeGroup != null)
                {
                    routeGroup.PendingItems--;
                    // Drill-down stays possible while any pending or pending callout items remain.
                    routeGroup.CanDrillDown = routeGroup.PendingItems > 0 || routeGroup.PendingCalloutItems > 0;

                    if (routeItem.RejectReasonId.HasValue)
                    {
                        routeGroup.RejectedItems++;
                    }
                    else
                    {
                        routeGroup.CompletedItems++;
                    }

                    // Mirrors the updated counters onto every entry in Route.RouteGroups with the
                    // same group id, keeping the route's group list in step with the work item
                    // copy.
                    foreach (var workItem in Route.RouteGroups.Where(x => x.RouteGroupId.Equals(routeGroup.RouteGroupId)))
                    {
                        workItem.PendingItems = routeGroup.PendingItems;
                        workItem.CanDrillDown = routeGroup.CanDrillDown;
                        workItem.RejectedItems = routeGroup.RejectedItems;
                        workItem.CompletedItems = routeGroup.CompletedItems;
                    }
                }
            }
        }

        /// <summary>
        /// A null route item does nothing. With isWithDefault the default or fallback reason is
        /// passed to the action at once with no dialog; otherwise a reason selector opens modally
        /// and the action runs only for a chosen reason with ReasonId of zero or more.
        /// </summary>
        private void GetRejectReasonAndPerformAction(Action<ReasonEntity> action, bool isWithDefault, IRouteItemEntity routeItem, int? rejectReasonId)
        {
            if (routeItem == null) return;
            if (isWithDefault)
            {
                var reason = RouteItemRejections.GetDefaultOrFallback();
                action(reason);
                return;
            }

            OnStartModalDialog();
            var controllerParameters = new Dictionary<string, object>
            {
                {
                    "ReasonCategory", ReasonCategoryEnum.RouteItemRejection
                }
            };
            // The route item is passed under the key held in RouteItem.
            controllerParameters.Add(RouteItem, routeItem);
            controllerParameters.Add("RejectReasonId", rejectReasonId);
            controllerParameters.Add("CompanyOutletId", Route.CompanyOutletId);

            // OnEndModalDialog is called in both branches to pair with OnStartModalDialog above,
            // after the action when one is taken.
            Broadcast(new ShowControllerMessage<RouteItemReasonSelectorController>(this, controllerParameters, false, (s, e) =>
            {
                // Performing the general failed action
                if (e.ControllerResult is ReasonEntity withFailedGeneral && withFailedGeneral.ReasonId >= 0)
                {
                    action(withFailedGeneral);
                    OnEndModalDialog();
                }
                else
                {
                    OnEndModalDialog();
                }
            }));
        }

        /// <summary>
        /// Opens the pre-start check with back navigation enabled; the open flag is cleared in the
        /// callback whatever the result, so a cancelled check can be reopened.
        /// </summary>
        private void StartVehicleCheck()
        {
            if (isVehicleChecksOpen == false)
            {
                isVehicleChecksOpen = true;

                var helper = new VehicleCheck.VehicleCheckHelper(this);
                var previousCheck = helper.LoadLastCheck();

                var controllerParameters = new Dictionary<string, object>
                {
                    { "Route", Route },
                    { "PreviousCheck", previousCheck },
                    { "IsBackEnabled", true },
                    { "VehicleCheckType", VehicleCheckEntity.VehicleCheckType.PreStart },
                };

                Broadcast(new ShowControllerMessage<VehicleCheck.VehicleCheckController>(this, controllerParameters, false, (sender, e) =>
                {
                    if (e.ControllerResult != null && e.ControllerResult is bool result && result)
                    {
                        // SaveAndPostStartTime is async void, so the calls after it run once it
                        // reaches its first pending await, not after it finishes.
                        SaveAndPostStartTime(Route.ExplicitStartRouteTime);
                        StartProximityThread();

                        // Stop list sync starts only when a positive polling period is set.
                        if (Route.StopListPollingPeriod.GetValueOrDefault() > 0)
                        {
                            InitializeStopListHandlerAndSync();
                        }
                    }
                    isVehicleChecksOpen = false;
                }));
            }
        }

        /// <summary>
        /// Opens the post-finish check with back navigation disabled; only a true result completes
        /// the route, with the explicit end time if one is set.
        /// </summary>
        private void EndVehicleCheck()
        {
            if (isVehicleChecksOpen == false)
            {
                isVehicleChecksOpen = true;

                var helper = new VehicleCheck.VehicleCheckHelper(this);
                var previousCheck = helper.LoadLastCheck();

                var controllerParameters = new Dictionary<string, object>
                {
                    { "Route", Route },
                    { "PreviousCheck", previousCheck },
                    { "IsBackEnabled", false },
                    { "VehicleCheckType", VehicleCheckEntity.VehicleCheckType.PostFinish },
                };

                Broadcast(new ShowControllerMessage<VehicleCheck.VehicleCheckController>(this, controllerParameters, false, (sender, e) =>
                {
                    if (e.ControllerResult != null && e.ControllerResult is bool result && result)
                    {
                        SaveAndCompleteRoute(Route.ExplicitEndRouteTime);
                    }
                    isVehicleChecksOpen = false;
                }));
            }
        }

        /// <summary>
        /// Uses the explicit start time only when driver time editing is allowed and a time was
        /// given; otherwise the current UTC time.
        /// </summary>
        private async void SaveAndPostStartTime(DateTime? explicitStartRouteTime = null)
        {
            var startTime = settingsService.MobileSettings.AllowDriverTimeEdit && explicitStartRouteTime.HasValue
                ? explicitStartRouteTime.Value
                : DateTime.UtcNow;

            // Post the start time
            var startTimeToPost = new TravelTimeEntity
            {
                OwnerType = (int)TimeRangeOwnerType.Route, OwnerId = Route.RouteId, IsTravelToWork = true,
                StartTimestamp = startTime,
                OffsetTicks = DateTimeOffset.UtcNow.Offset.Ticks, VehicleId = applicationManager.LoggedInVehicle.VehicleId
            };
            TimeRangeDateHelper.SetUtcDates(startTimeToPost);
            Broadcast(new PostEntityMessage<TravelTimeEntity>(startTimeToPost, null));

            // The route is marked started and active before proximity tracking begins.
            Route.StartRouteTime = startTime;

            CollectionMode = CollectionMode.Active;

            StartProximityThread();

            RunProximityThread();

            // The flag is set before saving so the recalculation queued as the save callback sees
            // it.
            Route.GPSRecalculateRanges = true;

            SaveRoute(() => RecalculateGPSRanges());

            View.RefreshRoute();
            await SendWorkItemsToViewAsync();
            RefreshMessages();

            CompleteAndRemoveActiveRoute();

            // Wash routes are recorded under the wash route owner type and all others under the
            // route owner type; the event carries the same start time as the posted travel time.
            var startRouteEvent = new EventEntity
            {
                Timestamp = startTime, OwnerId = Route.RouteId, OwnerGUID = Route.GUID, OwnerType = Route.RouteSpecification == RouteSpecification.Wash ? EntityOwnerType.WashRoute : EntityOwnerType.Route,
                EventType = EventEntityTypeEnum.RouteStart, VehicleCode = applicationManager.LoggedInVehicle.VehicleCode, VehicleId = applicationManager.LoggedInVehicle.VehicleId,
                DriverId = applicationManager.LoggedInUserId, DriverName = applicationManager.LoggedInUsername
            };

            // Coordinates are added only when a valid location is available, otherwise the event
            // is sent without them.
            if (LocationManager?.HasValidLocation() ?? false)
            {
                startRouteEvent.Latitude = LocationManager.GetCurrentLocation().Location.Latitude;
                startRouteEvent.Longitude = LocationManager.GetCurrentLocation().Location.Longitude;
            }

            // For wash routes, and for Metrix routes started while the screen is active (one
            // started on first activation is attached when the screen is activated), lift
            // processing runs on the matchable visits once the route has started.
            if (Route.RouteSpecification == RouteSpecification.Wash || (Route.RouteSpecification == RouteSpecification.Metrix && isViewActive))
            {
                LiftProcessorHelper.Instance.Process(Route, GetWorkItems(workItems => workItems.GetMatchableVisits()).ToList());
                UpdateHardwareLiftProcessorInfo();
            }

            // The start event is sent straight to the server rather than queued with the routine
            // saves.
            SendDataImmediateToTheServer(startRouteEvent);

            // The download layout shows only for a started route whose first sync is done and when
            // configuration allows starting before download.
            IsDownloadLayoutVisible = Route.IsFirstSyncComplete && Route.StartRouteTime.HasValue && GarvoTraConfigurationCollection.Instance.IsRouteStartBeforeDownload;
            // Logs the time of this call, which can differ from the posted start time when an
            // explicit time was used.
            Broadcast(new NotificationMessage($"Route Start at: {DateTime.UtcNow}", new Dictionary<string, string>
            {
                { "RouteId", Route.RouteId.ToString() },
                { "VehicleId", Route.VehicleId.ToString() }
            }));
        }

        /// <summary>
        /// Keeps an existing start time; a new one uses local time, not UTC.
        /// </summary>
        private void SetRouteJobStartTime(RouteJobEntity routeJob)
        {
            if (routeJob.StartTime == null)
            {
                routeJob.StartTime = DateTime.Now;
            }
        }

        /// <summary>
        /// Keeps an existing end time and fills a missing one with local time.
        /// </summary>
        private void SetRouteJobEndTime(RouteJobEntity routeJob)
        {
            if (routeJob.EndTime == null)
            {
                routeJob.EndTime = DateTime.Now;
            }

            // Sjort could be too high - due to a job being created on the server at a later time then it finishes the next day
            if (routeJob.StartTime != null && routeJob.EndTime != null && routeJob.StartTime > routeJob.EndTime)
            {
                // For example a start of 23:30 and an end of 00:15 on the same date moves the end
                // to 00:15 on the following day.
                routeJob.EndTime = routeJob.EndTime.Value.AddDays(1);
            }
        }

        /// <summary>
        /// Replaces the list with an empty one, then appends whatever the broadcast returns; a null
        /// or empty reply leaves it empty.
        /// </summary>
        private void GetWorkItemActionBarButtons()
        {
            WorkItemActionBarButtons = new List<WorkItemActionBarButtonEntity>();
            Broadcast(new GetAllEntitiesMessage<WorkItemActionBarButtonEntity>(workItemActionBarButtons =>
            {
                if (workItemActionBarButtons != null && workItemActionBarButtons.Any())
                {
                    WorkItemActionBarButtons.AddRange(workItemActionBarButtons);
                }
            }));
        }

        /// <summary>
        /// Stores the chosen button id for later use; null clears it.
        /// </summary>
        private void OnActionButtonSelected(int? workItemActionButtonId)
        {
            this.workItemActionButtonId = workItemActionButtonId;
        }

        /// <summary>
        /// Forwards the work item's id and type together with the button id to the selection
        /// handler.
        /// </summary>
        public Task ActionButtonClicked(IWorkItemEntity workItem, int workItemActionButtonId)
        {
            return SelectWorkItemActionButton(workItem.WorkItemId, workItem.WorkItemType, workItemActionButtonId);
        }
    }
}
