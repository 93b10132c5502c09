/*
 * Completes and rejects route visits and route jobs, and keeps the view's geofence list in step
 * with the route. CompleteRouteItem finds a visit or job by id and may first ask for lift
 * confirmation. It then fills container quantities and may collect a signature, a photo and a
 * shredding answer before handing the item to UpdateRouteItem. RejectRouteItem obtains a reason
 * and passes it through Reject to the same UpdateRouteItem. UpdateRouteItem stamps times, status
 * and events and broadcasts a save whose callback refreshes the view. The geofence helpers add to
 * and remove from the shared View.GeofenceEventMetadata list and then call
 * View.RefreshGeofenceData.
 */
using System.Diagnostics;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.GarvoTra.Client.Resources;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.Controller;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Entity;
using PhotoCaptureController = SYNOLIO.Mobile.Client.Controller.PhotoCaptureController;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SYNOLIO.Mobile.Security;
using Activity = System.Diagnostics.Activity;
using ApplicationManager = SYNOLIO.Mobile.Client.ApplicationManager;
using AsyncBroadcaster = SYNOLIO.Mobile.Client.Broadcast.AsyncBroadcaster;
using IApplicationManager = SYNOLIO.Mobile.Client.IApplicationManager;
using SYNOLIO.Mobile.GarvoTra.Client.Extensions;
using SYNOLIO.Mobile.Broadcast;
using SYNOLIO.Mobile.Client.Broadcast;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Client.HardwareIntegration;

namespace SYNOLIO.Mobile.GarvoTra.Client
{
    public partial class CollectionRouteController : GarvoTraBaseController<ICollectionRouteView>
    {

        #region Methods
        /// <summary>
        /// The type argument chooses both the collection searched and the completion path. A visit
        /// id with no match is only logged, and a job id with no match is skipped silently. For a
        /// visit, the tag removal and hardware command at the end of the visit branch run whether
        /// or not a signature is later given. They are skipped only when the confirmation step
        /// cancels.
        /// </summary>
        public async Task CompleteRouteItem(int workItemId, WorkItemType workItemType, bool showShreddingPopupIfApplicable = false)
        {
            //Log Notification
            Broadcast(new NotificationMessage($"#DriverActivity: {GetType()}.{nameof(CompleteRouteItem)} method called: #RouteVisit: {workItemId}"));

            switch (workItemType)
            {
                case WorkItemType.RouteVisit:
                    // The selector uses FirstOrDefault, so an id that is not in RouteVisits yields
                    // null rather than throwing.
                    var routeVisitEntity = GetWorkItems<RouteVisitEntity>(wic => wic.RouteVisits.FirstOrDefault(r => r.Id == workItemId));
                    if (routeVisitEntity != null)
                    {
                        // The && short-circuits, so the lift confirmation dialog appears only on
                        // routes with LiftsMatchingConfirmation. A false answer returns before any
                        // field of the visit is changed.
                        if (Route.LiftsMatchingConfirmation && !await CompleteConfirmation(routeVisitEntity))
                        {
                            //Do Nothing Cancel
                            return;
                        }

                        // The null-conditional Count gives null for a null list, and null > 0 is
                        // false. A null list therefore falls to the else branch, just like an
                        // empty one.
                        if (routeVisitEntity.AssociatedContainers?.Count > 0)
                        {
                            // Once any container has matched lift events, every container takes
                            // its quantity from its own match count and the planned quantity is
                            // ignored; a container with a null list counts as 0.
                            if (routeVisitEntity.AssociatedContainers.Any(c => c.MatchedLiftEventIds != null && c.MatchedLiftEventIds.Count > 0))
                            {
                                foreach (var associatedContainer in routeVisitEntity.AssociatedContainers)
                                {
                                    // Example: one container has three matched ids and another has
                                    // a null list, so their ActualQuantity values become 3 and 0.
                                    // MatchedLiftEvents on the visit is left as it was in this
                                    // branch.
                                    associatedContainer.ActualQuantity = associatedContainer.MatchedLiftEventIds?.Count ?? 0;
                                }
                            }
                            else
                            {
                                // With no matches anywhere, only the container whose type equals
                                // the visit's own ContainerTypeId receives the planned quantity.
                                // Containers of other types keep their current ActualQuantity.
                                var associatedContainer = routeVisitEntity.AssociatedContainers.FirstOrDefault(c =>
                                    c.ContainerTypeId == routeVisitEntity.ContainerTypeId);

                                if (associatedContainer != null)
                                {
                                    // The same (int) cast of PlannedQuantity is used in every
                                    // no-match path, so the container quantity and
                                    // MatchedLiftEvents always agree.
                                    associatedContainer.ActualQuantity = (int)routeVisitEntity.PlannedQuantity;
                                }
                                else
                                {
                                    // When no container has the visit's type, one is appended, so
                                    // the visit always ends up with an entry for its own type.
                                    routeVisitEntity.AssociatedContainers.Add(new RouteVisitAssociatedContainerTypeEntity
                                    {
                                        ContainerTypeId = routeVisitEntity.ContainerTypeId,
                                        ActualQuantity = (int)routeVisitEntity.PlannedQuantity
                                    });
                                }

                                // MatchedLiftEvents is set from the planned quantity only on the
                                // paths with no matched lift events.
                                routeVisitEntity.MatchedLiftEvents = (int)routeVisitEntity.PlannedQuantity;
                            }
                        }
                        else
                        {
                            // Replaces a null or empty list with a single entry for the visit's
                            // container type.
                            routeVisitEntity.AssociatedContainers =
                                new List<RouteVisitAssociatedContainerTypeEntity>
                                {
                                    new RouteVisitAssociatedContainerTypeEntity
                                    {
                                        ContainerTypeId = routeVisitEntity.ContainerTypeId,
                                        ActualQuantity = (int)routeVisitEntity.PlannedQuantity
                                    }
                                };

                            routeVisitEntity.MatchedLiftEvents = (int)routeVisitEntity.PlannedQuantity;
                        }

                     

                        // The negated property pattern is true when RouteGroup is null or its
                        // IsSignatureRequired is not true. Example: RouteGroup is null, the visit
                        // requires a signature and none is captured yet, so the signature screen
                        // opens. If the group requires a signature instead, the visit goes
                        // straight to the else branch.
                        if (routeVisitEntity.RouteGroup is not { IsSignatureRequired: true } && routeVisitEntity.IsSignatureRequired && !routeVisitEntity.IsSignatureCaptured)
                        {
                            // Completion in this branch happens only inside the callback given to
                            // the signature controller. This method does not call UpdateRouteItem
                            // on this path itself.
                            Broadcast(new ShowControllerMessage<SignatureCaptureController>(this, null, false, null, (sender, eventArgs) =>
                            {
                                // Any ControllerResult that is not a byte array is treated as no
                                // signature. The visit is then only logged and is neither saved
                                // nor completed.
                                if (eventArgs.ControllerResult is byte[] sigCapBytes)
                                {
                                    // In this branch the signature flow replaces the shredding
                                    // dialog and the UpdateRouteItem call used in the else branch.
                                    // With a signature this handler gathers an optional photo, blocks
                                    // until the photo step has continued or been cancelled, and then
                                    // stores and saves the signature.
                                    var waitFor = new WaitForPhotoCapture();

                                    if (routeVisitEntity.IsPhotoCaptureRequired && routeVisitEntity.IsPhotoCaptured == false)
                                    {
                                        // The photo controller is opened with the signature
                                        // controller (sender) as its owner rather than this
                                        // controller.
                                        Broadcast(new ShowControllerMessage<PhotoCaptureController>(sender, null, false, null,
                                            (photoCaptureController, args) =>
                                            {
                                                // The property pattern checks both the runtime type
                                                // and ModalResult.OK. Any other result, including a
                                                // closed dialog, calls Cancel.
                                                if (photoCaptureController is PhotoCaptureController
                                                    {
                                                        ModalResult: ModalResult.OK
                                                    })
                                                {
                                                    routeVisitEntity.IsPhotoCaptured = true;
                                                    routeVisitEntity.AttachmentId = ((PhotoCaptureController)photoCaptureController).AttachmentId;
                                                    waitFor.Continue();
                                                }
                                                else
                                                {
                                                    waitFor.Cancel();
                                                }
                                            }));
                                    }
                                    else
                                    {
                                        waitFor.Continue();
                                    }

                                    // A cancelled photo step leaves the handler here, so the
                                    // signature is neither stored nor saved.
                                    if (!waitFor.Wait()) return;

                                    routeVisitEntity.Signature = sigCapBytes;
                                    Broadcast(new NotificationMessage($"#DriverActivity: {GetType()}.{nameof(CompleteRouteItem)} method called: #RouteVisit: {workItemId} Signature Added: {sigCapBytes.Length}"));

                                    // The visit is saved with its new signature before the
                                    // callback copies it to the other work items and completes the
                                    // visit.
                                    Broadcast(new SaveEntityMessage<RouteVisitEntity>(routeVisitEntity, async () =>
                                    {
                                        ModifyWorkItems(workItems =>
                                        {
                                            // Every work item with the same RouteVisitId gets the
                                            // signature, not only the entry looked up by Id.
                                            foreach (var routeVisit in workItems.OfType<RouteVisitEntity>().Where(x => x.RouteVisitId.Equals(routeVisitEntity.RouteVisitId)))
                                            {
                                                routeVisit.Signature = routeVisitEntity.Signature;
                                            }
                                        });

                                        // The visit is completed only when the entity reports its
                                        // signature as captured after the save.
                                        if (routeVisitEntity.IsSignatureCaptured)
                                        {
                                            // This is the same shredding rule as the non-signature
                                            // branch: it is asked only on request and only for
                                            // items without a reject reason.
                                            if (showShreddingPopupIfApplicable && routeVisitEntity.RejectReasonId == null)
                                            {
                                                await ShowShreddingDialog(routeVisitEntity);
                                            }
                                            // Passing false makes UpdateRouteItem refresh the work
                                            // list and map itself once the visit is saved.
                                            UpdateRouteItem(routeVisitEntity, false);
                                        }
                                    }));
                                }
                                else
                                {
                                    Broadcast(new NotificationMessage($"#DriverActivity: {GetType()}.{nameof(CompleteRouteItem)} SignatureCaptureController closed: #RouteVisit: {workItemId} No signature provided"));
                                }
                            }));
                        }
                        else
                        {
                            // Rejected items, meaning those with a RejectReasonId, never get the
                            // shredding question.
                            if (showShreddingPopupIfApplicable)
                            {
                                if (!routeVisitEntity.RejectReasonId.HasValue)
                                {
                                    await ShowShreddingDialog(routeVisitEntity);
                                }
                            }
                            // This call uses the default isCallerUpdatingUI of false, so the view
                            // is refreshed after the save.
                            UpdateRouteItem(routeVisitEntity);
                        }

                        // This runs for every visit that was found, whichever signature path was
                        // taken.
                        LiftProcessorHelper.Instance.RemoveTagIndex(routeVisitEntity);

                        // All three conditions must hold, so the restart command is sent only on
                        // refuse-collection routes with hardware services configured and the
                        // wake-up setting on.
                        if (ApplicationManager.Instance.IsHardwareServicesConfigured && this.Route.RouteSpecification == RouteSpecification.RefuseCollection
                            && SystemConfiguration.WakeUpCalvariaEnabled)
                        {
                            ApplicationManager.Instance.HardwareIntegrationManager?.TriggerCalvariaCommand(CalvariaCommand.RestartApplication);
                        }
                    }
                    else
                    {
                        //Log Notification
                        Broadcast(new NotificationMessage($"#DriverActivity: {GetType()}.{nameof(CompleteRouteItem)} method called: #RouteVisit: {workItemId} no route visit found"));
                    }
                    break;
                // Jobs skip the lift confirmation and signature steps. Only the shredding question
                // and the bulk location fill can happen before completion.
                case WorkItemType.RouteJob:
                    //Get and mark item as completed.
                    var routeJobEntity = GetWorkItems<RouteJobEntity>(wic => wic.RouteJobs.FirstOrDefault(j => j.Id == workItemId));
                    if (routeJobEntity != null)
                    {
                        if (showShreddingPopupIfApplicable)
                        {
                            if (!routeJobEntity.RejectReasonId.HasValue)
                            {
                                await ShowShreddingDialog(routeJobEntity);
                            }
                        }

                        // Only bulk-movement jobs of type TruckloadOfNothing get container
                        // locations filled in.
                        if (routeJobEntity.JobType == JobType.TruckloadOfNothing && routeJobEntity.IsBulkMovementsEnabled)
                        {
                            if (routeJobEntity.ContainerWorkItems?.Count > 0 && LocationManager != null)
                            {
                                // Because && binds tighter than ||, a container qualifies when its
                                // location is null or both coordinates are at most 0, with a null
                                // coordinate counted as 0. Example: a location of (0, 0) is
                                // replaced, while (51.5, 0) is kept.
                                routeJobEntity.ContainerWorkItems.Where(c => c.ActualLocation == null ||
                                                                           c.ActualLocation.Latitude.GetValueOrDefault() <= 0 && c.ActualLocation.Longitude.GetValueOrDefault() <= 0)
                                                              .ToList()
                                                              .ForEach(c =>
                                                              {
                                                                  // Each container gets its own clone of the current
                                                                  // location, so the containers do not share one
                                                                  // LocationEntity instance.
                                                                  c.ActualLocation = this.LocationManager.GetCurrentLocation().Location.Clone() as LocationEntity;
                                                              });
                            }
                        }

                        // Jobs are always completed this way, with the view refreshed after the
                        // save.
                        UpdateRouteItem(routeJobEntity);
                    }
                    break;
            }
        }

        /// <summary>
        /// Asks the view whether confidential material was shredded and stores the answer in
        /// IsShredded. With no materials loaded, or non-confidential material, IsShredded is left
        /// unchanged.
        /// </summary>
        private async Task ShowShreddingDialog(IRouteItemEntity routeItem)
        {
            if (Materials?.Count > 0)
            {
                // Each check tests a different concrete type, so at most one of them can return
                // true for a given item.
                if (IsMaterialConfidentialForVisit(routeItem) ||
                    IsMaterialConfidentialForJob(routeItem))
                {
                    routeItem.IsShredded = await View.ShowShreddingDialog();
                }
            }
        }

        private bool IsMaterialConfidentialForVisit(IRouteItemEntity routeItem)
        {
            // Visits are matched to materials by exact, case-sensitive equality of the
            // description. A null, empty or whitespace description returns false.
            if (routeItem is RouteVisitEntity { MaterialDescription: { } } routeVisitEntity &&
                !string.IsNullOrWhiteSpace(routeVisitEntity.MaterialDescription))
            {
                // Find returns the first match. If no material has that description, the result is
                // false through the null-coalescing fallback.
                return Materials.Find(x => x.Description == routeVisitEntity.MaterialDescription)?.IsConfidential ?? false;
            }

            return false;
        }

        private bool IsMaterialConfidentialForJob(IRouteItemEntity routeItem)
        {
            // Jobs are matched by MaterialId against each material's GetId(). A null or
            // non-positive MaterialId returns false.
            if (routeItem is RouteJobEntity { MaterialId: { } } routeJobEntity &&
                routeJobEntity.MaterialId > 0)
            {
                return Materials.Find(x => x.GetId() == routeJobEntity.MaterialId)?.IsConfidential ?? false;
            }

            return false;
        }
        #endregion
        #region Private

        /// <summary>
        /// Returns true when completion may go ahead. If lift events exist for this RouteVisitId,
        /// the view's confirmation result decides. With no lifts, completion goes ahead only when
        /// the warning dialog returns false.
        /// </summary>
        private async Task<bool> CompleteConfirmation(RouteVisitEntity routeVisitEntity)
        {
            // All lift events are fetched and then filtered in memory by RouteVisitId.
            var lifts = (await asyncBroadcaster.BroadcastAsync(new GetAllEntitiesMessage<LiftEventEntity>(true))).Where(p => p.RouteVisitId == routeVisitEntity.RouteVisitId).ToList();

            if (lifts.Count > 0)
            {
                return await View.CompleteConfirmation(routeVisitEntity);
            }

            return !await View.ShowWarningDialog(Client.Resources.strings.CannotCompleteJobWithNoLifts);
        }

        /// <summary>
        /// Rebuilds the geofence list from scratch. The list is cleared before the disposal-site
        /// and point-of-interest refreshes, which receive the enabled flag even when geofencing is
        /// off. When geofencing is off the method returns early, so View.RefreshGeofenceData is not
        /// called here.
        /// </summary>
        private void SetGeofenceSites()
        {
            View.GeofenceEventMetadata = new List<GeofenceEventMetadata>();
            RefreshDisposalSites(true, SystemConfiguration.MobileGeoFenceEnabled);
            RefreshPointsOfInterest(true, SystemConfiguration.MobileGeoFenceEnabled);

            // dont bother fetching the site/outlet tank details in case geofence is disabled
            if (!SystemConfiguration.MobileGeoFenceEnabled)
            {
                return;
            }
            // Supplier sites are deduplicated by comparing each metadata Id with SupplierSiteId
            // converted to a string. Sites without valid locations for the default radius are
            // skipped.
            Broadcast(new GetAllEntitiesMessage<RefuelSupplierSiteEntity>((sites) =>
            {
                // A site is added only when no metadata entry has its id yet.
                foreach (var site in sites.Where(s => !View.GeofenceEventMetadata.Any(e => e.Id == s.SupplierSiteId.ToString()) && s.HasGeofenceValidSiteLocations(SystemConfiguration.MobileGeoFenceDefaultCustomerRadiusMetres)))
                {
                    var geofenceMetadata = site.SupplierSiteToGeofenceData(SystemConfiguration.MobileGeoFenceDefaultCustomerRadiusMetres, Route, true);
                    geofenceMetadata.RouteGUID = Route.GUID;
                    // Supplier-site entries get only RouteGUID set here, while outlet entries
                    // below get RouteId as well.
                    View.GeofenceEventMetadata.Add(geofenceMetadata);
                }
            }));

            // Company outlets of the logged-in vehicle are added without the duplicate check used
            // for supplier sites. A null vehicle or an empty outlet list adds nothing.
            Broadcast(new GetEntityByIdMessage<VehicleEntity>(applicationManager.LoggedInVehicle.VehicleId, false, (vehicle) =>
            {
                if (vehicle?.CompanyOutlets != null && vehicle.CompanyOutlets.Count > 0)
                {
                    foreach (var outlet in vehicle.CompanyOutlets.Where(o => o.HasGeofenceValidOutletLocations(SystemConfiguration.MobileGeoFenceDefaultCustomerRadiusMetres)))
                    {
                        var geofenceMetadata = outlet.CompanyOutletToGeofenceData(SystemConfiguration.MobileGeoFenceDefaultCustomerRadiusMetres, Route);
                        geofenceMetadata.RouteId = Route.RouteId;
                        geofenceMetadata.RouteGUID = Route.GUID;
                        View.GeofenceEventMetadata.Add(geofenceMetadata);
                    }
                }
            }));

            // This is called once after both requests are sent. If their callbacks run later, the
            // entries they add appear only on a later refresh.
            View.RefreshGeofenceData();
        }

        /// <summary>
        /// Adds geofence entries for route jobs that have valid customer site locations and whose
        /// GUID is not already in the list. The view is refreshed only when at least one entry was
        /// added, and nothing happens while geofencing is disabled.
        /// </summary>
        private void CreateGeofenceForTripJobs()
        {
            if (SystemConfiguration.MobileGeoFenceEnabled)
            {
                var routeGeofenceData = WorkItems.OfType<RouteJobEntity>()
                                                     .Where(p => !View.GeofenceEventMetadata.Any(x => x.GUID == p.GUID) && p.HasValidCustomerSiteLocations())
                                                     .Select(p => p.RouteJobToGeofenceData(Route, SystemConfiguration.MobileGeoFenceDefaultCustomerRadiusMetres))
                                                     .ToList();

                if (routeGeofenceData.Count > 0)
                {
                    View.GeofenceEventMetadata.AddRange(routeGeofenceData);
                    View.RefreshGeofenceData();
                }
            }
        }

        private void RemoveRouteJobGeofence(RouteJobEntity routeJob)
        {
            // Removes every entry whose JobGUID matches the job. The view is refreshed even when
            // nothing was removed.
            View.GeofenceEventMetadata.RemoveAll(p => p.JobGUID == routeJob.GUID);
            View.RefreshGeofenceData();
        }

        /// <summary>
        /// Marks an item as actioned, sets its type-specific completion data and broadcasts a save
        /// that carries the post-save action. With isCallerUpdatingUI true, that action skips the
        /// work-list and map refresh, leaving it to the caller. For any WorkItemType other than
        /// visit or job, nothing is saved and only the idle helper is reset.
        /// </summary>
        private void UpdateRouteItem(IRouteItemEntity routeItemEntity, bool isCallerUpdatingUI = false)
        {
            Broadcast(new NotificationMessage($"#DriverActivity: {GetType()}.{nameof(UpdateRouteItem)} method called, #RouteVisitId : {routeItemEntity.RouteItemId}", new Dictionary<string, string> { { "StackTrace", Environment.StackTrace } }));
            // The Action wraps an async lambda, so whoever invokes it gets control back at the
            // first await and cannot wait for the view refresh to finish.
            var action = new Action(async () =>
                                               {
                                                   // when queued item grace time is disabled, save and post completed and rejected items
                                                   if (SystemConfiguration.QueuedItemGracePeriod == 0)
                                                   {
                                                       // A grace period of 0 means completed and rejected
                                                       // items are saved and posted at once instead of
                                                       // waiting in the queue.
                                                       SaveAndPostCompletedAndRejectedItems(null, true);
                                                   }
                                                   if (!isCallerUpdatingUI)
                                                   {
                                                       // The work list is sent to the view before the next
                                                       // item is selected and the map markers are
                                                       // refreshed.
                                                       await SendWorkItemsToViewAsync();
                                                       SetSelectNextWorkItem();
                                                       View.RefreshVisibleMapMarkers();
                                                   }
                                               });

            // The queued timestamp is set only on the first update, so later updates keep the
            // original value. It uses local time, while CompletedTimestamp and the event Timestamp
            // below use UTC.
            if (!routeItemEntity.QueuedByDriverTimestamp.HasValue)
            {
                routeItemEntity.QueuedByDriverTimestamp = DateTime.Now;
                View.SetJobEBAMenuItem();
            }

            // Update actioned location, actioned timestamp, accuracy
            UpdateActionedInformation(routeItemEntity);

            switch (routeItemEntity.WorkItemType)
            {
                case WorkItemType.RouteVisit:
                    // WorkItemType must match the runtime type; otherwise the as cast yields null
                    // and the next line throws a NullReferenceException.
                    var routeVisitEntity = routeItemEntity as RouteVisitEntity;
                    routeVisitEntity!.CompletedTimestamp = DateTime.UtcNow;
                    // Helper login mode records the source as NonCustomerPortal, and every other
                    // login records OperatorApp.
                    routeVisitEntity!.RouteVisitActionSource = ApplicationManager.Instance.GetConfiguration().IsHelperLoginMode ? RouteVisitActionSource.NonCustomerPortal : RouteVisitActionSource.OperatorApp;
                    Broadcast(new SaveEntityMessage<RouteVisitEntity>(routeVisitEntity, action));
                    break;
                case WorkItemType.RouteJob:
                    var routeJobEntity = routeItemEntity as RouteJobEntity;
                    // Example: Reject sets RejectReasonId before calling this method, so the job
                    // becomes Rejected. A normal completion leaves it null, so the job becomes
                    // Completed.
                    routeJobEntity!.Status = routeJobEntity.RejectReasonId.HasValue ? EventEntityTypeEnum.Rejected
                                                                                : EventEntityTypeEnum.Completed;

                    SetRouteJobStartTime(routeJobEntity);
                    SetRouteJobEndTime(routeJobEntity);

                    // The event mirrors the job's new status and the logged-in vehicle and driver.
                    // It is sent to the server immediately, separately from the saved job.
                    var eventEntity = new EventEntity
                    {
                        Timestamp = DateTime.UtcNow,
                        OwnerId = routeJobEntity.GetId(),
                        OwnerGUID = routeJobEntity.GUID,
                        OwnerType = EntityOwnerType.RouteJobEntity,
                        EventType = routeJobEntity.Status,
                        VehicleCode = applicationManager.LoggedInVehicle.VehicleCode,
                        VehicleId = applicationManager.LoggedInVehicle.VehicleId,
                        DriverId = applicationManager.LoggedInUserId,
                        DriverName = applicationManager.LoggedInUsername
                    };

                    // Coordinates are filled in only when the location manager has a valid fix;
                    // otherwise the event keeps its default coordinates.
                    if (LocationManager.HasValidLocation())
                    {
                        eventEntity.Latitude = LocationManager.GetCurrentLocation().Location.Latitude;
                        eventEntity.Longitude = LocationManager.GetCurrentLocation().Location.Longitude;
                    }

                    SendDataImmediateToTheServer(eventEntity);

                    // The last timed event is closed at the same timestamp as the status event,
                    // but only when time tracking is on and at least one timed event exists.
                    if (Route.TimeTracking != TimeTrackingLevel.None && routeJobEntity.TimedEvents.Count > 0)
                    {
                        routeJobEntity.TimedEvents.Last().EndTime = eventEntity.Timestamp;
                    }

                    Broadcast(new SaveEntityMessage<RouteJobEntity>(routeJobEntity, action));
                    break;
            }

            // The idle helper is reset after every call, whatever the item type.
            VehicleIdleHelper.Instance.Reset();
        }

        private void OnStartModalDialog()
        {
            // The proximity thread is paused while a modal dialog is open.
            StopProximityThread();
        }

        private void OnEndModalDialog()
        {
            // The proximity thread is restarted only if the route has a start time, so closing a
            // dialog before the route starts leaves it stopped.
            if (Route.StartRouteTime.HasValue)
            {
                StartProximityThread();
            }
        }

        /// <summary>
        /// Work items that are not route items are ignored. A blocked Trip buy job returns before
        /// anything else happens. Otherwise SaveWaitingTimeOnReject runs after the reason request
        /// is issued, even when the lift check later refuses the reject.
        /// </summary>
        public void RejectRouteItem(IWorkItemEntity workItemEntity, bool isWithDefault = true, int? rejectReasonId = null)
        {
            if (workItemEntity is IRouteItemEntity routeItemEntity)
            {
                if (routeItemEntity is RouteJobEntity routeJobEntity)
                {
                    if (routeJobEntity.JobGroupType == JobGroupType.Trip && routeJobEntity.JobType == JobType.TruckloadOfBuy)
                    {
                        // Example: PendingItems of 2 blocks the reject with a toast, while 1
                        // allows it. A null RouteGroup gives null > 1, which is false, so the
                        // reject is allowed.
                        if (routeJobEntity.RouteGroup?.PendingItems > 1)
                        {
                            Toaster.ShowToast(Client.Resources.strings.PendingBuyJobsError, IToastDuration.Long,
                                IToastType.Warning);
                            return;
                        }
                    }
                }
                if (Route.LiftsMatchingConfirmation)
                {
                    // On lift-confirmation routes, any lift event recorded against the item's id
                    // blocks the reject with a warning. This check applies to jobs as well as
                    // visits.
                    Broadcast(new GetAllEntitiesMessage<LiftEventEntity>(true, liftEvents =>
                    {
                        if (liftEvents.Any(p => p.RouteVisitId == routeItemEntity.GetId()))
                        {
                            View.ShowWarningDialog(strings.CannotMarkLiftAsCompleteThenReject);
                        }
                        else
                        {
                            // The local function binds the item, so the reason picker only has to
                            // supply the chosen ReasonEntity.
                            void Strategy(ReasonEntity reason) => Reject(routeItemEntity, reason);
                            GetRejectReasonAndPerformAction(Strategy, isWithDefault, routeItemEntity, rejectReasonId);
                        }
                    }));
                }
                else
                {
                    void Strategy(ReasonEntity reason) => Reject(routeItemEntity, reason);
                    // In this path the tag index is removed before the reason is chosen. For a
                    // job, the as cast passes null.
                    LiftProcessorHelper.Instance.RemoveTagIndex(routeItemEntity as RouteVisitEntity);
                    GetRejectReasonAndPerformAction(Strategy, isWithDefault, routeItemEntity, rejectReasonId);
                }

                // Save waiting time on reject
                SaveWaitingTimeOnReject(routeItemEntity);
            }
        }

        /// <summary>
        /// A null reason or a negative ReasonId is ignored, while a ReasonId of 0 is accepted. The
        /// reason must be set before UpdateRouteItem, because that method derives a job's Rejected
        /// status from RejectReasonId.
        /// </summary>
        private void Reject(IRouteItemEntity routeItemEntity, ReasonEntity reason)
        {
            if (reason != null && reason.ReasonId >= 0)
            {
                routeItemEntity.RejectReasonId = reason.ReasonId;
                routeItemEntity.RejectReasonDescription = reason.Description;
                UpdateRouteItem(routeItemEntity, false);
            }
        }
        #endregion
    }
}
