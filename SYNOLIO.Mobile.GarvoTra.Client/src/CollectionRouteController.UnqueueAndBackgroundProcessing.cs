using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using SYNOLIO.GPSMatching;
using SYNOLIO.Mobile.GarvoTra.Client.Collection.Route;
using SYNOLIO.Mobile.GarvoTra.Client.HardwareIntegration.Controllers;
using SYNOLIO.Mobile.GarvoTra.Client.Resources;
using SYNOLIO.Mobile.GarvoTra.Client.Services;
using SYNOLIO.Mobile.GarvoTra.Client.Settings;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.Controller;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Client.Broadcast.IO;
using SYNOLIO.Mobile.Client.Broadcast.Map;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Client.View;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Mobile.Entity.Mapping;
using SYNOLIO.Mobile.Hardware;
using SYNOLIO.Mobile.Hardware.Services.Interface;
using Newtonsoft.Json;

namespace SYNOLIO.Mobile.GarvoTra.Client;

public partial class CollectionRouteController : GarvoTraBaseController<ICollectionRouteView>
    {
        /// <summary>
        /// Builds the visit list for the manual matching controller after stopping the proximity
        /// loop. In proximity mode the list is ordered by the distances shown to the driver;
        /// otherwise it keeps the order GetMatchableVisits returns.
        /// </summary>
        private void OnShowUnMatchedLiftEvents()
        {
            StopProximityThread();
            List<RouteVisitEntity> activeUnSuccessfulVisits = this.GetWorkItems(workItems => workItems.GetMatchableVisits().ToList());
            if (Route.IsProximityOrderedVisits)
            {
                // The presented work items carry the latest ProximityMeters, so each distance is
                // copied onto the freshly fetched visit with the same RouteVisitId. Visits with no
                // presented counterpart keep their own value.
                List<RouteVisitEntity> orderedActiveUnSuccessfulVisits = PresentedWorkItems.OfType<RouteVisitEntity>().ToList();
                foreach (RouteVisitEntity visit in activeUnSuccessfulVisits)
                {
                    RouteVisitEntity orderedVisit = orderedActiveUnSuccessfulVisits.FirstOrDefault(x => x.RouteVisitId == visit.RouteVisitId);
                    if (orderedVisit != null)
                    {
                        visit.ProximityMeters = orderedVisit.ProximityMeters;
                    }
                }

                // A visit with no distance sorts as double.MaxValue, so it goes last; ties fall
                // back to Position and then id. Example: A (120 m, pos 3), B (none, pos 1), C (120
                // m, pos 2) gives C, A, B.
                activeUnSuccessfulVisits = activeUnSuccessfulVisits
                    .OrderBy(v => v.ProximityMeters.GetValueOrDefault(double.MaxValue))
                    .ThenBy(x => x.Position)
                    .ThenBy(v => v.GetId()).ToList();
            }

            Dictionary<string, object> dictionary = new Dictionary<string, object>
            {
                {
                    "Route", Route
                },
                {
                    "Visits",
                    activeUnSuccessfulVisits
                }
            };
            // The selected visit comes from the list in proximity mode, or when a visit is
            // selected and nothing has been matched yet. It is null if the selection is not in the
            // list. Otherwise the last matched visit is used, and if neither applies no
            // "SelectedVisit" key is added.
            if (Route.IsProximityOrderedVisits || (SelectedWorkItem?.WorkItemType == WorkItemType.RouteVisit && Route.LastMatchedRouteVisit == null))
            {
                dictionary.Add("SelectedVisit", activeUnSuccessfulVisits.FirstOrDefault(x => x.WorkItemId == SelectedWorkItem?.WorkItemId));
            }
            else if (Route.LastMatchedRouteVisit != null)
            {
                dictionary.Add("SelectedVisit", Route.LastMatchedRouteVisit);
            }

            Broadcast(new ShowControllerMessage<LiftEventManualMatchController>(this, dictionary, shownCallback: OnManualMobileMatchingOpened, closedCallback: OnManualMobileMatchingClosed));
        }

        /// <summary>
        /// Checks the request, the route and the requested visit in turn, showing a toast and
        /// returning at the first failure, before the viewer is opened.
        /// </summary>
        private void OnRequestLiftEventViewerController(LiftEventViewerControllerRequest request)
        {
            if (request == null)
            {
                Toaster.ShowToast(strings.LiftEventViewer_EmptyRequest);
                return;
            }

            if (request.Route == null)
            {
                Toaster.ShowToast(strings.LiftEventViewer_MissingRouteEntity);
                return;
            }

            IList<RouteVisitEntity> visits = GetWorkItems(workItems => workItems.GetMatchableVisits());

            // When no id is requested, no visit is selected and the viewer shows the whole route.
            var selectedVisit = visits.FirstOrDefault(x => x.GetId() == request.RouteVisitId);

            // A requested id that is not among the matchable visits is refused rather than opening
            // the viewer with no selection.
            if (request.RouteVisitId != null && selectedVisit == null)
            {
                Toaster.ShowToast(strings.LiftEventViewer_CannotOpenForThisItem);
                return;
            }

            // Visits are fetched again here, so the viewer gets the matchable visits as they stand
            // at this point.
            Dictionary<string, object> dictionary = new Dictionary<string, object>()
            {
                { "LiftEventProcessingContext", LiftProcessorHelper.Instance.GetContextInformation() },
                { "Route", request.Route },
                { "RouteVisit", selectedVisit },
                { "Visits", GetWorkItems(workItems => workItems.GetMatchableVisits()) }
            };
            // The proximity loop is stopped and the manual-matching flag is raised before the show
            // message goes out.
            StopProximityThread();
            LiftProcessorHelper.Instance.IsManualMatchingControllerOpen = true;
            Broadcast(new ShowControllerMessage<LiftEventViewerController>(this, dictionary));

        }
        /// <summary>
        /// Acts only when the selection is a route item. The queued count is taken before the
        /// item's queue timestamp is cleared, so it still includes this item.
        /// </summary>
        private void OnUnQueueRouteItem()
        {
            if (SelectedWorkItem is IRouteItemEntity routeItem)
            {
                // The callback captures the variable, not its value, so it sees the group id that
                // the out parameter assigns further down.
                int? parentGroupId = default;
                var queuedItemCount = GetQueuedItems().Count;
                var unQueueAdditionalOperationCallBack = new Action(async () => {
                    await CheckForQueuedItemCountAndDoRespectiveOperation(parentGroupId, queuedItemCount);
                    // SelectedWorkItem is read when the callback runs, after the count step may
                    // already have moved the selection on.
                    if (SelectedWorkItem.WorkItemType == WorkItemType.RouteVisit)
                    {
                        LiftProcessorHelper.Instance.AddTagIndex(SelectedWorkItem as RouteVisitEntity);
                    }
                });

                // Reset services for the unqueued route if previously queued
                UncompleteRouteGroupIfAnyItemIsUnqueued(routeItem, out parentGroupId);


                // Clearing the timestamp is what takes the item out of the queue; the shredded
                // flag is reset along with it.
                routeItem.QueuedByDriverTimestamp = null;
                routeItem.IsShredded = false;

                View.SetJobEBAMenuItem();

                // Marks the item as changed by the driver.
                routeItem.IsModifiedByDriver = true;


                // Reset the rejection on unqueue
                if (routeItem.RejectReasonId.HasValue)
                {
                    routeItem.RejectReasonId = null;
                    routeItem.RejectReasonDescription = string.Empty;
                }

                // The type-specific work and the save happen last, so the saved entity already
                // carries the cleared fields above.
                DoAdditionalOperationsAfterUnqueueingItem(routeItem, unQueueAdditionalOperationCallBack);
            }
        }

        /// <summary>
        /// queuedItemCount is the count before unqueueing. With 3, other items stay queued, so the
        /// view is refreshed and the next item selected. With 1 the queue is now empty, and the
        /// view returns to the item's group or to the Pending tab. With 0 nothing happens.
        /// </summary>
        private async Task CheckForQueuedItemCountAndDoRespectiveOperation(int? parentGroupId, int queuedItemCount)
        {
            if (queuedItemCount > 1)
            {
                await SendWorkItemsToViewAsync();
                SetSelectNextWorkItem();
            }
            else if (queuedItemCount == 1)
            {
                // The group is selected only when the item had a group and no group is currently
                // active; in that case the tab is not changed.
                if (parentGroupId.HasValue && !ActiveRouteGroupId.HasValue)
                {
                    View.SelectGroup(parentGroupId.Value);
                    return;
                }
                await SetSelectedTab(SelectedTab.Pending);
            }
        }

        /// <summary>
        /// Only visits and jobs are saved, and only the save message is given the callback. For any
        /// other work item type nothing is saved and the callback is not passed on.
        /// </summary>
        private void DoAdditionalOperationsAfterUnqueueingItem(IRouteItemEntity routeItem, Action unQueuedCallback)
        {
            switch (routeItem.WorkItemType)
            {
                case WorkItemType.RouteVisit:
                    RemoveAutogeneratedLiftEvents(routeItem as RouteVisitEntity);
                    Broadcast(new SaveEntityMessage<RouteVisitEntity>(routeItem as RouteVisitEntity, unQueuedCallback));
                    break;
                case WorkItemType.RouteJob:
                    // The job is moved to Pause and its end time cleared so it counts as open
                    // again.
                    RouteJobEntity routeJob = routeItem as RouteJobEntity;
                    RaiseRouteJobPauseTimeEvent(routeJob);
                    routeJob.EndTime = null;
                    Broadcast(new SaveEntityMessage<RouteJobEntity>(routeJob, unQueuedCallback));
                    break;
            }
        }

        /// <summary>
        /// Does nothing when time tracking is off. Otherwise the job's status becomes Pause and an
        /// event is built from it, so Status has to be set before the event copies it into
        /// EventType.
        /// </summary>
        private void RaiseRouteJobPauseTimeEvent(RouteJobEntity routeJob)
        {

            if (Route.TimeTracking != TimeTrackingLevel.None)
            {
                routeJob.Status = EventEntityTypeEnum.Pause;
                var routeEvent = new EventEntity
                {
                    Timestamp = DateTime.UtcNow,
                    OwnerId = routeJob.GetId(),
                    OwnerGUID = routeJob.GUID,
                    OwnerType = EntityOwnerType.RouteJob,
                    EventType = routeJob.Status,
                    VehicleCode = applicationManager.LoggedInVehicle.VehicleCode,
                    VehicleId = applicationManager.LoggedInVehicle.VehicleId,
                    DriverId = applicationManager.LoggedInUserId,
                    DriverName = applicationManager.LoggedInUsername
                };

                // Coordinates are added only when the location manager reports a valid fix;
                // otherwise the event has no position.
                if (LocationManager.HasValidLocation())
                {
                    routeEvent.Latitude = LocationManager.GetCurrentLocation().Location.Latitude;
                    routeEvent.Longitude = LocationManager.GetCurrentLocation().Location.Longitude;
                }

                // A parent is recorded only for cycle groups; jobs in other group types get an
                // event without ParentId or ParentGUID.
                if (routeJob.RouteGroup != null && routeJob.RouteGroup.RouteGroupType == RouteGroupType.Cycle)
                {
                    routeEvent.ParentId = routeJob.RouteGroup.RouteGroupId;
                    routeEvent.ParentGUID = routeJob.RouteGroup.GUID;
                }
                // The event is sent to the server and also kept on the job as a TimedEvent.
                SendDataImmediateToTheServer<EventEntity>(routeEvent);
                routeJob.TimedEvents.Add(new TimedEvent(routeEvent));
            }
        }


        // Uncomplete the group if route group eba item is unqueued after completing
        private void UncompleteRouteGroupIfAnyItemIsUnqueued(IRouteItemEntity routeItem, out int? parentGroupId)
        {
            // parentGroupId stays null unless the item's group is found, and it is set even when
            // that group is not complete. That lets the unqueue callback select the group.
            parentGroupId = default;
            if (routeItem.RouteGroupId.HasValue)
            {
                if (Route.RouteGroups?.Count > 0)
                {
                    RouteGroupEntity routeGroup = Route.RouteGroups.FirstOrDefault(x => x.RouteGroupId.Equals(routeItem.RouteGroupId.Value));
                    if (routeGroup != null)
                    {
                        parentGroupId = routeGroup.RouteGroupId;
                        // Only a completed group is reopened, re-added to the work items and saved
                        // with the route; an open group is left as it is.
                        if (routeGroup.IsComplete)
                        {
                            routeGroup.IsComplete = false;
                            ModifyWorkItems(workItems =>
                            {
                                workItems.Add(routeGroup);
                            });
                            SaveRoute();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Deletes the lift events generated for this visit to match its planned quantity, and
        /// resets the visit's auto-lift bookkeeping.
        /// </summary>
        private void RemoveAutogeneratedLiftEvents(RouteVisitEntity routeVisit)
        {
            List<LiftEventEntity> autoGeneratedLifts = new List<LiftEventEntity>();
            Broadcast(new GetAllEntitiesMessage<LiftEventEntity>(true, data =>
            {
                // Keeps only lifts of this visit that are flagged as planned-quantity matches;
                // lifts the driver matched are not collected.
                autoGeneratedLifts.AddRange(data.Where(p => p.RouteVisitId == routeVisit.RouteVisitId && p.IsMatchPlannedQuanityLift));
            }));
            var routeVisitAssociatedContainer = routeVisit.AssociatedContainers.Find(c => c.HasAutoGeneratedLifts);

            if (routeVisitAssociatedContainer != null)
            {
                routeVisitAssociatedContainer.HasAutoGeneratedLifts = false;
                routeVisitAssociatedContainer.MatchedLiftEventIds.Clear();
            }

            // The loop deletes whatever the callback above has put into the list by the time it
            // runs.
            foreach (var lift in autoGeneratedLifts)
            {
                Broadcast(new DeleteEntityMessage<LiftEventEntity>(lift, false));
            }
            routeVisit.NonBillableLiftEvents = 0;
        }

        /// <summary>
        /// Keeps only unread dispatcher messages for this route and pushes them and their count to
        /// the view.
        /// </summary>
        private void RefreshMessages()
        {
            Broadcast(new GetAllEntitiesMessage<RouteMessageEntity>(routeMessages =>
            {
                this.routeMessages = routeMessages.Where(m => m.OwnerId == Route.RouteId && m.MessageDirection == MessageDirectionEnum.FromDispatcher && !m.IsRead).ToList();
                View.SetMessages(this.routeMessages);
                // The list already holds only unread dispatcher messages, so this count equals its
                // length.
                int messagesUnreadCount = this.routeMessages.Count(m => !m.IsRead && m.MessageDirection == MessageDirectionEnum.FromDispatcher);
                View.SetMessagesUnreadCount(messagesUnreadCount);
            }));
        }

        /// <summary>
        /// Stored last-route and external-navigation data is deleted only when auto reload of the
        /// last route is configured; the hardware viewer and proximity loop are always stopped.
        /// </summary>
        private void OnPrepareForClose()
        {
            if (mobileConfiguration.AutoReloadLastKnownRoute)
            {
                Broadcast(new DeleteDataMessage(strings.LastKnownRoute));
                Broadcast(new DeleteDataMessage(strings.ExternalNavigationActive));
            }
            View.StopHardwareSummaryViewer();
            StopProximityThread();
        }

        /// <summary>
        /// Posts a pause event only for a route that has started and is not completed, and only
        /// while a vehicle is logged in.
        /// </summary>
        private void OnPauseRoute()
        {
            if (Route?.StartRouteTime.HasValue == true && !Route.IsCompleted)
            {
                if (applicationManager?.LoggedInVehicle != null)
                {
                    // Metrix routes are recorded as collection owners; every other route
                    // specification is recorded as maintenance.
                    var stopEvent = new EventEntity
                    {
                        Timestamp = DateTime.UtcNow,
                        OwnerId = Route.RouteId,
                        OwnerGUID = Route.GUID,
                        OwnerType = Route.RouteSpecification == RouteSpecification.Metrix ? EntityOwnerType.RouteCollection : EntityOwnerType.RouteMaintenance,
                        EventType = EventEntityTypeEnum.Pause,
                        VehicleCode = applicationManager.LoggedInVehicle.VehicleCode,
                        VehicleId = applicationManager.LoggedInVehicle.VehicleId,
                        DriverId = applicationManager.LoggedInUserId,
                        DriverName = applicationManager.LoggedInUsername
                    };
                    if (LocationManager?.HasValidLocation() == true)
                    {
                        stopEvent.Latitude = LocationManager.GetCurrentLocation().Location.Latitude;
                        stopEvent.Longitude = LocationManager.GetCurrentLocation().Location.Longitude;
                    }
                    Broadcast(new PostEntityMessage<EventEntity>(stopEvent));
                }
            }
        }

        /// <summary>
        /// Enables the manual interaction timer and clears the kill flag, but does not create a
        /// thread; RunProximityThread does that.
        /// </summary>
        private void StartProximityThread()
        {
            manualInteractionTimer.Enabled = true;
            proximitySettings.KillProximityThread = false;
        }

        /// <summary>
        /// The flag is set under the same lock as the proximity-ordered visits. A running loop
        /// checks it only at the top of each pass, so it exits after its current sleep.
        /// </summary>
        private void StopProximityThread()
        {
            manualInteractionTimer.Enabled = false;
            lock (proximityOrderedRouteVisitsLock)
            {
                proximitySettings.KillProximityThread = true;
            }
        }

        /// <summary>
        /// Undoes StartBackgroundProcessing: timers off, event handlers removed, proximity loop
        /// stopped, and for Metrix routes with hardware services the consecutive no-match count
        /// event cleared.
        /// </summary>
        private void StopBackgroundProcessing()
        {
            StopProximityThread();
            photoTimer.Enabled = false;
            queuedItemTimer.Enabled = false;
            applicationManager.AppDataRefreshed -= OnAppDataRefreshed;
            if (LocationManager != null)
            {
                LocationManager.LocationUpdated -= LocationUpdated;
            }

            if (ApplicationManager.Instance.IsHardwareServicesConfigured && Route.RouteSpecification == RouteSpecification.Metrix)
            {
                LiftProcessorHelper.Instance.ClearConsecutiveNoMatchedLiftCountEvent();
            }
        }

        /// <summary>
        /// Subscriptions use +=, so each call needs a matching StopBackgroundProcessing, or
        /// handlers are attached twice.
        /// </summary>
        private void StartBackgroundProcessing()
        {
            photoTimer.Enabled = true;
            // The queued-item timer runs only when a positive grace period is configured.
            if (SystemConfiguration.QueuedItemGracePeriod > 0)
            {
                queuedItemTimer.Enabled = true;
            }
            LocationManager.LocationUpdated += LocationUpdated;
            applicationManager.AppDataRefreshed += OnAppDataRefreshed;
            RunProximityThread();
            // The timers, subscriptions and proximity thread are already started by this point; a
            // null route only skips the lift processing below.
            if (Route == null)
            {
                Broadcast(new NotificationMessage("Warning: Route is NULL during StartBackgroundProcessing(). This may cause undesired behavior."));
                return;
            }
            if (Route.RouteSpecification == RouteSpecification.Metrix)
            {
                // Lift processing for Metrix routes runs on its own thread, so this method returns
                // without waiting for it. The hardware info is updated after processing finishes.
                new Thread(
                        () =>
                        {
                            LiftProcessorHelper.Instance.Process(Route,
                                this.GetWorkItems(workItems => workItems.GetMatchableVisits().ToList()));
                            UpdateHardwareLiftProcessorInfo();
                        })
                    .Start();
            }
        }

        /// <summary>
        /// Starts the proximity sort loop only when the view has proximity sorting enabled.
        /// </summary>
        private void RunProximityThread()
        {
            if (!View.IsProximitySortEnabled())
            {
                return;
            }

            if (proximitySortThread == null || !proximitySortThread.IsAlive)
            {
                // Once the thread exits, for example after KillProximityThread was set, it is not
                // alive any more, so a later call starts a fresh thread. A thread that is still
                // alive is reused, so two sort loops never run at once from here. The loop runs
                // on the Thread itself, which stays alive until the loop ends.
                proximitySortThread = new Thread(() =>
                       {
                           while (!proximitySettings.KillProximityThread)
                           {
                               // While isProxSortBusy is set, this pass is skipped with a
                               // notification, but the loop still sleeps and tries again.
                               if (!isProxSortBusy)
                               {
                                   // The semaphore keeps this recalculation from overlapping other
                                   // holders of proximitySortSemaphore.
                                   proximitySortSemaphore.Wait();
                                   try
                                   {

                                       // Nothing is recalculated without a current position that
                                       // passes coordinate validation.
                                       if (locationSettings.CurrentPosition != null &&
                                          CoordinateHelper.ValidateCoordinate(locationSettings.CurrentPosition.Lat, locationSettings.CurrentPosition.Lng))
                                       {
                                           bool updateProximitySettings = false;
                                           bool fullSortCalculation = false;
                                           // UpdateProximitySettings sets the two ref flags from
                                           // the configured frequency and full-sort intervals.
                                           // They say whether to recalculate at all and whether to
                                           // do a full sort.
                                           UpdateProximitySettings(ref proximitySettings, ref updateProximitySettings, ref fullSortCalculation, GarvoTraConfigurationCollection.Instance.CollectionRouteProximityFrequency, GarvoTraConfigurationCollection.Instance.CollectionRouteProximityFullSortIntervals);

                                           if (updateProximitySettings)
                                           {
                                               // The loop runs on a dedicated thread, so it blocks
                                               // on the async recalculation rather than awaiting
                                               // it.
                                               RecalculateRouteItemProximities(fullSortCalculation).GetAwaiter().GetResult();
                                           }
                                       }
                                   }
                                   catch (Exception e)
                                   {
                                       // Exceptions are reported and the loop carries on with the
                                       // next pass.
                                       Broadcast(new NotificationMessage(e, nameof(RunProximityThread)));
                                   }
                                   finally
                                   {
                                       // Releasing in finally keeps the semaphore from staying
                                       // held after an exception.
                                       proximitySortSemaphore.Release();
                                   }
                               }
                               else
                               {
                                   Broadcast(new NotificationMessage("Skip calculation of proxy", false));
                               }

                               // The frequency is in seconds; for example, 5 gives a 5000 ms pause
                               // between passes.
                               Thread.Sleep(GarvoTraConfigurationCollection.Instance.CollectionRouteProximityFrequency * 1000);
                           }
                           return;
                       })
                { IsBackground = true, Name = $"ProxThread_{Guid.NewGuid()}" };
                proximitySortThread.Start();
            }
        }
    }
