/*
 * Handles the route-level driver actions of the collection route controller: finishing or
 * rejecting the route, opening companion screens for disposals, refuels, road blockages,
 * miscellaneous time, inspections, waiting time, breaks, the container pick list and history, and
 * loading route exclusions. Nearly every action works by broadcasting a message that shows another
 * controller or reads or posts entities, and the result is handled in a callback that updates
 * Route, the view or a local list. Completion marks Route finished, posts a travel-time record and
 * then saves; inside the save callback it broadcasts a complete or reject message, whose own
 * callback posts the route event, and then closes the controller. Exclusion loading checks the
 * local cache first and sends a server request only when the cache is empty, then rebuilds the
 * sorted list and count.
 */
using SYNOLIO.Mobile.GarvoTra.Client.Breaks;
using SYNOLIO.Mobile.GarvoTra.Client.ContainerPickList;
using SYNOLIO.Mobile.GarvoTra.Client.Resources;
using SYNOLIO.Mobile.GarvoTra.Client.Sync;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Client.Broadcast.Controller;
using SYNOLIO.Mobile.Client.Broadcast.IO;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Mobile.GarvoTra.Client.UnitOfMeasure;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace SYNOLIO.Mobile.GarvoTra.Client
{
    public partial class CollectionRouteController : GarvoTraBaseController<ICollectionRouteView>
    {
        private void SaveAndCompleteRoute(DateTime? explicitEndRouteTime = null)
        {
            // The groups, completed items and history are emptied before the route is marked
            // complete, so they are empty by the time SaveRoute runs below.
            Route.RouteGroups.Clear();
            Route.CompletedRouteItems.Clear();
            Route.HistoricalVisitRecords.Clear();

            var loggedInVehicle = applicationManager.LoggedInVehicle;
            
            Route.IsCompleted = true;
            Route.CompletedByUserName = applicationManager.LoggedInUsername;
            Route.CompletedByVehicleId = loggedInVehicle.VehicleId;
            Route.CompletedByVehicleCode = loggedInVehicle.VehicleCode;
            // The caller's end time is used only when the driver-time-edit setting is on and a
            // value was passed. For example, an explicit 17:30 with the setting off gives
            // DateTime.Now, and the setting on with no value also gives DateTime.Now.
            var endTime = settingsService.MobileSettings.AllowDriverTimeEdit && explicitEndRouteTime.HasValue
                ? explicitEndRouteTime.Value
                : DateTime.Now;
            Route.EndRouteTime = endTime;
            // Coordinates are stamped only when there is a valid fix. Otherwise the route keeps
            // whatever Latitude and Longitude it already had.
            if (LocationManager.HasValidLocation())
            {
                Route.Latitude = LocationManager.GetCurrentLocation().Location.Latitude;
                Route.Longitude = LocationManager.GetCurrentLocation().Location.Longitude;
            }

            // Lift routes also have the lift processor helper complete the route by its id.
            if (Route.RouteSpecification == RouteSpecification.Lift)
            {
                LiftProcessorHelper.Instance.CompleteRoute(Route.GetId());
            }

            // The travel-time record carries only an end timestamp, equal to the route end time,
            // with IsTravelToWork false and the device's current UTC offset in ticks.
            var travelToWorkTime = new TravelTimeEntity
            {
                OwnerType = (int)EntityOwnerType.CollectionRoute,
                OwnerId = Route.RouteId,
                IsTravelToWork = false,
                EndTimestamp = endTime,
                OffsetTicks = DateTimeOffset.Now.Offset.Ticks,
                VehicleId = loggedInVehicle.VehicleId
            };
            // UTC dates are filled in on the record before it is broadcast for posting.
            TimeRangeDateHelper.SetUtcDates(travelToWorkTime);
            Broadcast(new PostEntityMessage<TravelTimeEntity>(travelToWorkTime));

            // Reset bundle cumulative weight so it doesn't carry over to next route
            if (Route.ResetWeightAfterRouteCompletion)
            {
                vehicleStatsHelper.ResetCumulativeWeight();
            }

            // The remaining steps are handed to SaveRoute as a callback, so they run only when
            // SaveRoute invokes it.
            SaveRoute(() =>
            {
                // The event reuses the same end time converted to UTC. Its owner type follows the
                // route specification, and its type is RouteRejected when a reject reason is set,
                // otherwise RouteCompleted.
                var routeEvent = new EventEntity
                {
                    Timestamp = endTime.ToUniversalTime(),
                    OwnerId = Route.RouteId,
                    OwnerGUID = Route.GUID,
                    OwnerType = Route.RouteSpecification == RouteSpecification.Lift 
                        ? EntityOwnerType.LiftRoute 
                        : EntityOwnerType.CollectionRoute,
                    EventType = Route.RejectedReasonId != null
                        ? EventEntityTypeEnum.RouteRejected
                        : EventEntityTypeEnum.RouteCompleted,
                    VehicleCode = loggedInVehicle.VehicleCode,
                    VehicleId = loggedInVehicle.VehicleId,
                    DriverId = applicationManager.LoggedInUserId,
                    DriverName = applicationManager.LoggedInUsername,
                };
                if (LocationManager.HasValidLocation())
                {
                    routeEvent.Latitude = LocationManager.GetCurrentLocation().Location.Latitude;
                    routeEvent.Longitude = LocationManager.GetCurrentLocation().Location.Longitude;
                }
                // The event is posted from inside the reject or complete message's own callback.
                // It is therefore broadcast only once that message invokes the callback, not
                // directly here.
                if (Route.RejectedReasonId != null)
                {
                    Broadcast(new RejectEntityMessage<CollectionRouteEntity>(Route, () => { Broadcast(new PostEntityMessage<EventEntity>(routeEvent)); }));
                }
                else
                {
                    Broadcast(new CompleteEntityMessage<CollectionRouteEntity>(Route, () => { Broadcast(new PostEntityMessage<EventEntity>(routeEvent)); }));
                }
                // Deletes the stored last-known-route entry and the per-user last-selected-vehicle
                // entry, whose key is the format string filled with the logged-in username.
                Broadcast(new DeleteDataMessage(strings.LastKnownRoute));
                var lastSelectedVehiclesKey = string.Format(strings.LastSelectedVehicle, applicationManager.LoggedInUsername);
                Broadcast(new DeleteDataMessage(lastSelectedVehiclesKey));
                Close();
            });
        }

        /// <summary>
        /// Works on the ApplicationManager singleton instance rather than the injected
        /// applicationManager field used elsewhere in this class.
        /// </summary>
        private void DeInitializeStopListHandlerAndSync()
        {
            //Clear stop list handler and stop sync(In case the StartRoute has been selected which will result in restarting sync)
            ApplicationManager.Instance.StopStopListSync();
            ApplicationManager.Instance.StopListPollingPeriod = null;
            ApplicationManager.Instance.UnRegisterStopListHandler();
        }

        private void OnRejectRoute()
        {
            // A null reason, which the selector yields when nothing valid is picked, is ignored,
            // so the route is rejected only for an actual reason.
            void RejectRoute(ReasonEntity reason)
            {
                if (reason != null)
                {
                    DoRouteRejection(reason);
                }
            }

            ShowReasonSelector(RejectRoute, ReasonCategoryEnum.Reject);
        }

        /// <summary>
        /// Passes the reason category and the route's outlet id to the selector. A result with
        /// ReasonId of 0 or more goes to the callback. Anything else, such as no result or a
        /// ReasonId of -1, calls the callback with selectedReason, which is never assigned, so
        /// callers receive null and must handle it.
        /// </summary>
        private void ShowReasonSelector(Action<ReasonEntity> callback, ReasonCategoryEnum reasonCategory)
        {
            ReasonEntity selectedReason = null;
            var parameters = new Dictionary<string, object>
            {
                {"ReasonCategory", reasonCategory},
                {"CompanyOutletId", Route.CompanyOutletId}
            };

            Broadcast(new ShowControllerMessage<ReasonSelectorController>(this, parameters, false, (s, e) =>
            {
                var result = (ReasonEntity)e.ControllerResult;
                if (result != null && result.ReasonId >= 0)
                {
                    callback(result);
                }
                else
                {
                    callback(selectedReason);
                }
            }));
        }

        /// <summary>
        /// Record an event to indicate that a tip was made.
        /// </summary>
        private void OnRecordDisposalEvent()
        {
            // The manual tip path is the geofence path with no disposal site id.
            OnRecordGeofenceDisposalEvent(null);
        }

        private void OnRecordGeofenceDisposalEvent(int? siteId)
        {
            var parameters = new Dictionary<string, object>
            {
                { "OwnerType", EntityOwnerType.CollectionRoute },
                { "OwnerId", Route.RouteId },
                { "DisposalUOMs", Route.DisposalUOMs },
                { "Route", Route },
                { "GeofenceEventDisposalSiteId", siteId }
            };
            // The disposal unit-of-measure check runs before the trip screen opens. If it fails,
            // an error dialog is shown and nothing else happens.
            if (!UnitOfMeasureHelper.IsDisposalUOMValid(applicationManager))
            {
                View.ShowDisposalErrorDialog();
                return;
            }
            Broadcast(new ShowControllerMessage<DisposalTripController>(this, parameters, false, (s, e) =>
            {
                // Only a DisposalTripEntity result counts as a recorded tip. Each one increments
                // NumberOfDisposals and, when the route hides tip markers, removes that supplier
                // site's marker from the map.
                if (e.ControllerResult != null && e.ControllerResult is DisposalTripEntity)
                {
                    var tip = (DisposalTripEntity)e.ControllerResult;
                    if (Route.HideTipLocationMapMarkers)
                    {
                        View.HideDisposalSite(tip.SupplierSiteId);
                    }

                    Route.NumberOfDisposals++;
                }
            }));
        }

        private void OnRecordRefuelEvent()
        {
            var parameters = new Dictionary<string, object>
            {
                { "OwnerType", EntityOwnerType.CollectionRoute},
                { "OwnerId", Route.RouteId }
            };

            // Opens the refuel screen for this route with no result callback, so nothing on Route
            // changes here.
            Broadcast(new ShowControllerMessage(this, typeof(RefuelEventController), parameters));
        }

        private void OnRecordRoadBlockageEvent()
        {
            var parameters = new Dictionary<string, object>
            {
                { "OwnerType", EntityOwnerType.CollectionRoute},
                { "OwnerId", Route.RouteId }
            };

            // Same pattern as the refuel event, opening the road blockage screen.
            Broadcast(new ShowControllerMessage(this, typeof(RoadBlockageController), parameters));
        }

        private void OnRecordMiscEvent()
        {
            var parameters = new Dictionary<string, object>
            {
                { "OwnerType", EntityOwnerType.CollectionRoute},
                { "OwnerId", Route.RouteId }
            };

            // Same pattern again, opening the miscellaneous time screen.
            Broadcast(new ShowControllerMessage(this, typeof(MiscTimeSinkController), parameters));
        }

        //ContainerInspection
        private async Task OnLoadInspectionEvent(int? buttonId)
        {
            // Inspection is allowed only when the selected work item is a job. A visit or no
            // selection (null fails the type test) shows the error dialog instead.
            if (!(SelectedWorkItem is RouteJobEntity))
            {
                await View.ShowLoadInspectionErrorDialog();
                return;
            }
            
            // The selected item is keyed by the RouteItem constant, and the triggering button id,
            // which may be null, goes along with it.
            var parameters = new Dictionary<string, object>
            {
                { RouteItem, SelectedWorkItem },
                { "ButtonId", buttonId }
            };

            Broadcast(new ShowControllerMessage<InspectionWizardController>(this, parameters, false));
        }

        // Waiting Time Event
        private async Task OnWaitingTimeEvent()
        {
            // Waiting time accepts a selected visit or job. Otherwise the error dialog is told
            // whether this is a lift route.
            if (!(SelectedWorkItem is RouteVisitEntity) && 
                !(SelectedWorkItem is RouteJobEntity))
            {
                await View.ShowWaitingTimeErrorDialog(Route.RouteSpecification == RouteSpecification.Lift);
                return;
            }
            
            var parameters = new Dictionary<string, object>
            {
                { RouteItem, SelectedWorkItem }
            };

            Broadcast(new ShowControllerMessage<WaitingTimeEventController>(this, parameters, false, (s, e) =>
            {
                var result = e.ControllerResult;
                if (result is WaitingTimeEntity waitingTime)
                {
                    // waitingTimes keeps at most one entry per owner id and owner type. A second
                    // result for the same visit replaces the first instead of being added beside
                    // it.
                    var existingEntry = waitingTimes.FirstOrDefault(w => 
                        w.OwnerId == waitingTime.OwnerId && w.OwnerType == waitingTime.OwnerType);
                    if (existingEntry != null)
                    {
                        waitingTimes.Remove(existingEntry);
                    }
                    waitingTimes.Add(waitingTime);
                }
            }));
        }

        private void OnRecordBreak(BreakTypeEnum breakType)
        {
            // The break owner is the lift or collection route type, matching the route
            // specification, with the route id.
            BreakControllerHelper.CreateBreakControllerMessage(
                this,
                breakType,
                Route.RouteSpecification == RouteSpecification.Lift ? EntityOwnerType.LiftRoute : EntityOwnerType.CollectionRoute,
                Route.RouteId);
        }

        /// <summary>
        /// MSGSIX-251: Refreshes the DigitalContainerPickList header state on the view.
        /// Shows the enabled state based on the Digital Container Pick List parameter.
        /// Shows the has-containers icon only when there are containers built from job data to scan.
        /// </summary>
        private void RefreshDigitalContainerPickListState()
        {
            bool isFeatureEnabled = settingsService.IsFeatureEnabled("5");
            // The view is reset to "no containers" first, so a disabled feature or a missing route
            // leaves the icon off.
            View.SetIsDigitalContainerPickListEnabled(isFeatureEnabled);
            View.SetHasContainersToLoad(false);

            if (!isFeatureEnabled || Route == null)
            {
                return;
            }

            // The icon is turned on only when the pick list built from the route's jobs has at
            // least one item. This happens asynchronously, in the lookup callback.
            Broadcast(new GetEntitiesByParentTemplateMessage<RouteJobEntity>(Route, routeJobs =>
            {
                var items = ContainerPickListHelper.CreateContainerPickList(routeJobs);
                View.SetHasContainersToLoad(items.Count > 0);
            }));
        }
        
        
        private void LoadRouteExclusions()
        {
            if (!settingsService.IsFeatureEnabled("7") || Route == null)
            {
                return;
            }

            // MSGSIX-1338 Rule A: only send an inbound request from the device if no exclusions
            // are already cached for this route.
            Broadcast(new GetEntitiesByParentTemplateMessage<RouteExclusionEntity>(
                Route,
                existing =>
                {
                    // Cached exclusions are enough, so the list is just rebuilt from the cache
                    // without contacting the server.
                    if (existing != null && existing.Count > 0)
                    {
                        RefreshRouteExclusions();
                        return;
                    }

                    // With nothing cached, an immediate inbound request is sent for this vehicle
                    // and route. Its completion callback resets the inbound parameters to an empty
                    // exclusion entity and then reloads the cache.
                    var queryParameters = RouteItemEntityHandlerParamHelper.PrepareInboundParams(Route.VehicleId, Route.RouteId);
                    var clearInboundRequestParams = new Action(() =>
                    {
                        Broadcast(new SetInboundRequestParametersMessage<RouteExclusionEntity>(
                            new RouteExclusionEntity(), this));
                        RefreshRouteExclusions();
                    });

                    Broadcast(new SendImmediateInboundRequestMessage<RouteExclusionEntity>(
                        new RouteExclusionEntity(),
                        this,
                        queryParameters,
                        true,
                        clearInboundRequestParams));
                }));
        }

        /// <summary>
        /// MSGSIX-1338: Reloads the cached route exclusions and updates the exclusions count to match.
        /// Called after the inbound request of LoadRouteExclusions has completed.
        /// Sorted by Customer (alphabetical) then Site (alphabetical).
        /// </summary>
        private void RefreshRouteExclusions()
        {
            if (!settingsService.IsFeatureEnabled("7") || Route == null)
            {
                return;
            }

            Broadcast(new GetEntitiesByParentTemplateMessage<RouteExclusionEntity>(
                Route,
                exclusions =>
                {
                    // A null result becomes an empty list, so the count drops to 0. Missing
                    // customer or site names sort as empty strings and therefore come first.
                    var sorted = exclusions == null
                        ? new List<RouteExclusionEntity>()
                        : exclusions
                            .OrderBy(e => e.CustomerName ?? string.Empty)
                            .ThenBy(e => e.SiteName ?? string.Empty)
                            .ToList();
                    // The Exclusions list is refilled in place rather than replaced, and
                    // ExclusionsCount is set from the same sorted list so the two stay equal.
                    Exclusions.Clear();
                    Exclusions.AddRange(sorted);
                    ExclusionsCount = sorted.Count;
                }));
        }

        /// <summary>
        /// MSGSIX-251: Opens the Container Pick List controller so drivers can see all
        /// bins at the site that need to be scanned.
        /// </summary>
        private void OnShowContainerPickList()
        {
            var parameters = new Dictionary<string, object>
            {
                { "Route", Route }
            };

            // Unlike the other screens, this callback receives ControllerShownEventArgs and
            // adjusts the shown controller instance directly.
            Broadcast(new ShowControllerMessage<ContainerPickListController>(this, parameters, false, (object s, ControllerShownEventArgs e) =>
            {
                if (e.Controller is ContainerPickListController controller)
                {
                    // MSGSIX-768: Hide the Start Route button since the route has already been selected
                    controller.SetShowStartRouteButton(false);
                }
            }));
        }

        /// <summary>
        /// MSGSIX-618: Shows route item history.
        /// If there are records in the history, shows the controller with a grid for each section, otherwise shows toast message.
        /// </summary>
        private void OnShowHistory()
        {
            if (Route.HistoricalVisitRecords != null && Route.HistoricalVisitRecords.Count > 0)
            {
                // The history screen receives only the route id and owner type, not the records
                // themselves.
                var parameters = new Dictionary<string, object>
                {
                    { "ParentId", Route.RouteId },
                    { "ParentType", HistoryOwnerType.CollectionRoute }
                };

                Broadcast(new ShowControllerMessage(this, typeof(WorkItemHistoryController), parameters));
            }
            else
            {
                // An empty or null history shows a short informational toast instead of opening a
                // screen.
                Toaster.ShowToast(strings.NoWorkItemHistoryToDisplay, IToastDuration.Short, IToastType.Info);
            }
        }

        /// <summary>
        /// MSGSIX-903 Complete Manual Lifts
        /// </summary>
        private void OnCompleteManualLifts(int routeVisitId)
        {
            // A driver-activity notification naming this type, this method and the visit id is
            // broadcast before the lookup.
            Broadcast(new NotificationMessage($"#DriverActivity: {GetType()}.{nameof(OnCompleteManualLifts)} method called: #RouteVisit: {routeVisitId}", null));
            
            // The visit is looked up by id. A null result is ignored; otherwise that item is
            // completed using its own id and work item type.
            Broadcast(new GetEntityByIdMessage<RouteVisitEntity>(routeVisitId, false, true, async rv =>
            {
                if (rv != null)
                {
                    await CompleteRouteItem(rv.RouteVisitId, rv.WorkItemType, true);
                }
            }));
        }
    }
}
