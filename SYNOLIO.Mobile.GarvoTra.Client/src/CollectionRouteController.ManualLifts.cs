/*
 * Records, unlinks and re-weighs lifts that the driver enters by hand on a collection route. It
 * also handles the screen's other actions: opening jobs, testing the printer, breaks, notes,
 * completing helper visits and closing. Manual lifts are created under routeVisitsLock and given
 * whole-unit shares of the entered weight. They are saved one by one through broadcast messages
 * and matched to their visit once saved, while the shared hardware lift statistics and the
 * vehicle's cumulative weight are adjusted alongside. Most actions reach the rest of the app only
 * by broadcasting messages such as SaveEntityMessage and ShowControllerMessage, with follow-up
 * work placed in their callbacks or close handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using SYNOLIO.Location;
using SYNOLIO.Mobile.GarvoTra.Client.Breaks;
using SYNOLIO.Mobile.GarvoTra.Client.Collection.Route;
using SYNOLIO.Mobile.GarvoTra.Client.HardwareIntegration;
using SYNOLIO.Mobile.GarvoTra.Client.Resources;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client.Broadcast.Controller;
using SYNOLIO.Mobile.Client.Broadcast.Dialog;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Entity;
using IToastDuration = SYNOLIO.Mobile.Client.IToastDuration;

namespace SYNOLIO.Mobile.GarvoTra.Client
{
    /// <summary>
    /// Default Controller used for star of route
    /// </summary>
    public partial class CollectionRouteController : GarvoTraBaseController<ICollectionRouteView>
    {
        /// <summary>
        /// Provides a handler to update manual lift screen based on button click
        /// </summary>
        /// <param name="noOfNewLifts">Provides new count</param>
		private void OnAddManualLift(int noOfNewLifts, int routeVisitId, decimal weight, Action callback)
        {
            // Any exception during the lookup, weighting or saving is reported as a notification
            // message and the callback is then not invoked; the callback is also skipped when no
            // visit matches routeVisitId.
            try
            {
                RouteVisitEntity routeVisitEntity = GetWorkItems<RouteVisitEntity>(workItems => 
                workItems.FindRouteItemById<RouteVisitEntity>(routeVisitId, WorkItemType.RouteVisit));

                if (routeVisitEntity != null)
                {
                    // One match entity, typed Manual and tied to the visit, is shared by every
                    // lift created in this call, and each lift is matched to it after its own
                    // save.
                    var match = new LiftEventItemMatchEntity
                    {
                        RouteVisitId = routeVisitEntity.RouteVisitId,
                        MatchType = MatchTypeEnum.Manual
                    };

                    // Add new 'manual' lifts
                    var liftEvents = new List<LiftEventEntity>();

                    // Calculate the weight of each lift
                    decimal liftWeightFraction = default(decimal);
                    // With zero or fewer lifts the fraction stays zero, which avoids a divide by
                    // zero; no lifts are created in that case.
                    if (noOfNewLifts > 0)
                        liftWeightFraction = weight / noOfNewLifts;

                    decimal extraWeight = default(decimal);
                    // Splits the weight into whole units. The fraction is truncated, and the lost
                    // fractional parts are summed back into extraWeight, the number of lifts that
                    // get one unit more. For 10 over 3 lifts, 3.333... becomes 3 with extraWeight
                    // 1. For 11 over 3 lifts, 3.666... becomes 3 with extraWeight 2. An even split
                    // leaves extraWeight at zero.
                    if (liftWeightFraction > 0)
                    {
                        // determine extrawweight
                        extraWeight = liftWeightFraction - decimal.Truncate(liftWeightFraction);
                        if (extraWeight != decimal.Zero)
                        {
                            extraWeight = Math.Round(extraWeight * noOfNewLifts);
                            liftWeightFraction = decimal.Truncate(liftWeightFraction);
                        }
                    }

                    // Lift creation, weighting, saving and the statistics update all run under
                    // routeVisitsLock, so the shared counters are adjusted together with the lifts
                    // they count.
                    lock (routeVisitsLock)
                    {
                        if (liftEvents == null)
                        {
                            liftEvents = new List<LiftEventEntity>();
                        }
                        // Each lift counts one collected item and is stamped i seconds after now,
                        // so the lifts from one call get distinct, ordered timestamps.
                        for (int i = 1; i <= noOfNewLifts; i++)
                        {
                            liftEvents.Add(
                                new LiftEventEntity
                                {
                                    InstrumentTimeStamp = DateTime.UtcNow.AddSeconds(i),
                                    CollectionTimeStamp = DateTime.UtcNow.AddSeconds(i),
                                    QuantityCollected = 1,
                                    ActiveForSeconds = 0,
                                    IsCollected = true,
                                    IsManual = true,
                                    ExportReference = Guid.NewGuid().ToString()
                                });

                            // For manual lifts, we need to override lat/longs that are fixed at OnLiftFound
                            if (LocationManager.GetCurrentLocation() != null && LocationManager.GetCurrentLocation().IsLocationValid)
                            {
                                // The current position is only written when a valid location is
                                // available; otherwise Lat and Long keep whatever the new entity
                                // holds.
                                liftEvents[liftEvents.Count - 1].Lat =
                                    Convert.ToDecimal(LocationManager.GetCurrentLocation().Location.Latitude);
                                liftEvents[liftEvents.Count - 1].Long =
                                    Convert.ToDecimal(LocationManager.GetCurrentLocation().Location.Longitude);
                            }

                            // For manual lifts, we need to override route/vehicle information that are fixed at OnLiftFound
                            var liftContextInformation = LiftProcessorHelper.Instance.GetContextInformation();
                            // Route and vehicle come from the lift processor's current context,
                            // read once for each lift.
                            liftEvents[liftEvents.Count - 1].RouteId = liftContextInformation.Route.RouteId;
                            liftEvents[liftEvents.Count - 1].VehicleCode = liftContextInformation.VehicleCode;
                            liftEvents[liftEvents.Count - 1].VehicleId = liftContextInformation.VehicleId;
                        }

                        // The second pass labels, weighs and saves each lift; i is 1-based, so
                        // liftEvents[i - 1] is the current lift.
                        for (int i = 1; i <= liftEvents?.Count; i++)
                        {
                            if (liftEvents[i - 1].IsManual)
                            {
                                // The label is set only when some lift in the list has a text
                                // other than the ManuallyLiftedBeforeConfirmation resource string.
                                if (liftEvents.Any(e => e.LiftText != SYNOLIO.Mobile.Client.Resources.strings.ManuallyLiftedBeforeConfirmation))
                                {
                                    liftEvents[i - 1].LiftText = "Driver Generated";
                                }
                            }

                            // For manual match operation, set scale weight (of individual lift) only if initial liftevent is NOT matched with routevisitsub
                            if (liftEvents[i - 1].IsMatched && liftEvents.All(e => e.IsMatched) && liftWeightFraction <= decimal.Zero)
                            {
                                // In this branch and the next, the lift is neither weighted nor
                                // saved by this method.
                                ;
                            }
                            else if ((liftEvents[i - 1].IsManuallyliftedBeforeConfirmation && liftEvents.Any(e => e.LiftText == SYNOLIO.Mobile.Client.Resources.strings.ManuallyLiftedBeforeConfirmationLiftText)))
                            {
                                ;
                            }
                            else if (liftEvents[i - 1].IsManual)
                            {
                                // The extra units go to the last extraWeight lifts. (Count + 1 -
                                // i) counts the lifts from this one to the end, and the test holds
                                // once that count is at most extraWeight. For 11 over 3 lifts with
                                // extraWeight 2, i = 1 gives 3/2 and keeps 3, while i = 2 and i =
                                // 3 give 2/2 and 1/2 and get 4, totalling 11.
                                if (extraWeight > decimal.Zero && (liftEvents.Count + 1 - i) / extraWeight <= decimal.One)
                                {
                                    liftEvents[i - 1].NetWeight = liftWeightFraction + decimal.One;
                                    liftEvents[i - 1].GrossWeight = liftWeightFraction + decimal.One;
                                }
                                else
                                {
                                    liftEvents[i - 1].NetWeight = liftWeightFraction;
                                    liftEvents[i - 1].GrossWeight = liftWeightFraction;
                                }
                                // Each manual lift is saved on its own as it is weighted, and once
                                // saved (so it has its id) it is matched to the visit.
                                var liftEvent = liftEvents[i - 1];
                                // The match runs in the save's callback, so it works on the lift
                                // after it has been saved. liftEvent is copied into a local so the
                                // callback captures this lift rather than the changing loop index.
                                Broadcast(new SaveEntityMessage<LiftEventEntity>(liftEvent, () => LiftProcessorHelper.Instance.MatchLiftEventToItem(liftEvent, match)));
                            }
                        }

                        // The statistics count noOfNewLifts as both matched and total lift events,
                        // and the vehicle's cumulative weight grows by the entered weight.
                        if (noOfNewLifts > 0)
                        {
                            var newStatistics = LiftProcessorHelper.Instance.GetLatestHardwareStatistics();

                            newStatistics.MatchedLiftEvents += noOfNewLifts;
                            newStatistics.TotalLiftEvents += noOfNewLifts;

                            LiftProcessorHelper.Instance.SetLatestHardwareLiftEventStatistics(newStatistics);

                            vehicleStatsHelper.IncrementCumulativeWeight(weight);
                        }

                        // The callback runs inside the lock, after the saves have been broadcast.
                        callback?.Invoke();
                    }
                }
            }
            catch (Exception ex)
            {
                Broadcast(new SYNOLIO.Mobile.Broadcast.Notification.NotificationMessage(ex.Message, true));
            }
        }

        /// <summary>
        /// Method to unlink the manual lift
        /// </summary>
        /// <param name="liftEvent"></param>
		/// <param name="itemToUnMatch"></param>
        private void OnDeleteManualLift(LiftEventEntity liftEvent, LiftEventItemMatchEntity itemToUnMatch)
        {
            // Unlinking needs a lift and a match with a positive visit id; otherwise an error
            // toast is shown and the statistics are left as they are.
            if (liftEvent != null && itemToUnMatch.RouteVisitId > 0)
            {
                LiftProcessorHelper.Instance.UnMatchLiftEvent(liftEvent, itemToUnMatch);

                var newStatistics = LiftProcessorHelper.Instance.GetLatestHardwareStatistics();

                // Moves one event from the matched count to the unmatched count; the total stays
                // the same.
                newStatistics.MatchedLiftEvents -= 1;
                newStatistics.UnMatchedLiftEvents += 1;

                LiftProcessorHelper.Instance.SetLatestHardwareLiftEventStatistics(newStatistics);
            }
            else
            {
                Toaster.ShowToast(strings.CouldNotUnlinkEvent, IToastDuration.Long, SYNOLIO.Mobile.Client.IToastType.Error);
            }
        }


        private void OnEditManualLift(LiftEventEntity liftEvent, decimal weight)
        {
            // Only lifts collected after the vehicle's last disposal count toward its cumulative
            // weight, so only then is the difference applied. For a lift at NetWeight 30 edited to
            // 25, the cumulative weight changes by -5. The lift's own weight is not changed here.
            if (liftEvent.CollectionTimeStamp != null && liftEvent.CollectionTimeStamp > vehicleStatsHelper.GetLastDisposalTimestamp())
            {
                vehicleStatsHelper.IncrementCumulativeWeight(weight - liftEvent.NetWeight);
            }
        }

        /// <summary>
        /// Opens the route Job utilising the Id of the route item
        /// </summary>
        /// <param Name="routeItemId"></param>
        private void OnOpenRouteItem(int routeItemId, WorkItemType workItemType)
        {
            // Only route jobs are opened here; other work item types are ignored, as is an id with
            // no matching job.
            if (workItemType == WorkItemType.RouteJob)
            {
                RouteJobEntity routeJobEntity = GetWorkItems<RouteJobEntity>(
                                workItems => workItems.FindRouteItemById<RouteJobEntity>(routeItemId, workItemType));

                if (routeJobEntity != null)
                {
                    OpenRouteJob(routeJobEntity);
                }
            }
        }

        public void OpenRouteJob(RouteJobEntity routeJobEntity)
        {
            // These keys are the parameters the job controller receives; ActiveRouteJob is looked
            // up by the job's id.
            var newParameters = new Dictionary<string, object>
            {
                { "Route", Route },
                { "RouteJob", routeJobEntity },
                { "ActiveRouteJob", GetActiveRouteJob(routeJobEntity.RouteJobId) }
            };

            if (Route.IsInventoryValidationEnabled && InventoryValidationListHelper != null)
            {
                newParameters.Add("InventoryValidationListHelper", InventoryValidationListHelper);
            }

            Type controllerType = null;
            // Picks the job controller from the job type, and for collection jobs also from the
            // group type, so Brokerage groups get the brokerage collection controller. A type with
            // no case leaves controllerType null, and nothing is opened.
            switch (routeJobEntity.JobType)
            {
                case JobType.Collection:
                    controllerType = routeJobEntity.JobGroupType == JobGroupType.Brokerage
                        ? typeof(SYNOLIO.Mobile.GarvoTra.Client.RouteJob.RouteJobBrokerageCollectionController)
                        : typeof(SYNOLIO.Mobile.GarvoTra.Client.RouteJob.RouteJobCollectionController);
                    break;
                case JobType.Drop:
                    controllerType = typeof(SYNOLIO.Mobile.GarvoTra.Client.RouteJob.RouteJobDropController);
                    break;
                case JobType.Installation:
                    controllerType = typeof(SYNOLIO.Mobile.GarvoTra.Client.RouteJob.RouteJobInstallationController);
                    break;
                case JobType.Removal:
                    controllerType = typeof(SYNOLIO.Mobile.GarvoTra.Client.RouteJob.RouteJobRemovalController);
                    break;
                case JobType.Exchange:
                    controllerType = typeof(SYNOLIO.Mobile.GarvoTra.Client.RouteJob.RouteJobExchangeController);
                    break;
                case JobType.Repair:
                    controllerType = typeof(SYNOLIO.Mobile.GarvoTra.Client.RouteJob.RouteJobRepairController);
                    break;
                case JobType.FlexiblePrePriced:
                    controllerType = typeof(SYNOLIO.Mobile.GarvoTra.Client.RouteJob.RouteJobFlexiblePrePricedController);
                    break;
                case JobType.Scan:
                    controllerType = typeof(SYNOLIO.Mobile.GarvoTra.Client.RouteJob.RouteJobScanController);
                    break;
                case JobType.Nested:
                    controllerType = typeof(SYNOLIO.Mobile.GarvoTra.Client.RouteJob.RouteJobNestedController);
                    break;
                case JobType.Transfer:
                    controllerType = typeof(SYNOLIO.Mobile.GarvoTra.Client.RouteJob.RouteJobTransferController);
                    break;
                case JobType.MaterialSale:
                    controllerType = typeof(SYNOLIO.Mobile.GarvoTra.Client.RouteJob.RouteJobMaterialSaleController);
                    break;
            }

            if (controllerType != null)
            {
                Broadcast(new ShowControllerMessage(this, controllerType,
                    newParameters,
                    closeHandler: async (sender, e) =>
                    {
                        // A result of true completes the job. A JobType result reopens it through
                        // OnOpenRouteItem, which looks it up again by work item id and picks the
                        // controller for its job type. Any other result does nothing.
                        if (e.ControllerResult != null && e.ControllerResult is bool && (bool)e.ControllerResult)
                        {
                            await CompleteRouteItem(routeJobEntity.WorkItemId, WorkItemType.RouteJob);
                        }
                        else if (e.ControllerResult != null && e.ControllerResult is JobType)
                        {
                            OnOpenRouteItem(routeJobEntity.WorkItemId, WorkItemType.RouteJob);
                        }
                    }));
            }
        }

        /// <summary>
        /// Method to test the printer via config settings
        /// </summary>
        private void TestPrinter()
        {
            // The test runs on its own thread so the caller is not blocked while it prints.
            new Thread(() =>
            {
                Exception exception = null;
                try
                {
                    ShowLoadingDialog(strings.PerformingPrinterTest);
                    View.PerformPrinterTest();
                }
                catch (Exception ex)
                {
                    exception = ex;
                }
                finally
                {
                    // The loading dialog is hidden whether or not the test threw. On failure only
                    // a fixed error dialog is shown, not the exception text.
                    HideLoadingDialog();
                    if (exception != null)
                    {
                        Broadcast(new ShowMessageDialogMessage(this, strings.PrinterTestErrorHeader,
                            strings.PrinterTestErrorMessage));
                    }
                }
            })
            { Priority = ThreadPriority.Normal }.Start();

        }

        public override void PerformLogout()
        {
            // Helper login info is cleared before the base logout runs.
            _loginService.ClearHelperLoginInfo();
            base.PerformLogout();
        }

        public void OpenHelperListView()
        {
            Broadcast(new ShowControllerMessage<HelperListController>(this, new Dictionary<string, object> { { "RouteId", Route.RouteId } }));
        }

        private void OnShowTruckMovingDialog()
        {
            bool isDemoFeaturesActive = GarvoTraConfigurationCollection.Instance.IsDemoFeaturesActive;
            // The dialog is given the fixed text "lat, long" as its location text.
            var locationText = "lat, long";

            DisplayTruckMovingDialog(locationText, isDemoFeaturesActive);
        }

        private void OnClose()
        {
            // isClosing makes OnClose run once, and later calls return at once. Cancelling the
            // token source stops work tied to it before items are saved.
            if (isClosing)
            {
                return;
            }
            isClosing = true;
            cancellationTokenSource?.Cancel();

            // When visits are not synced continuously, an inbound route item request is sent
            // before the completed and rejected items are saved and posted.
            if (!GarvoTraConfigurationCollection.Instance.CollectionRouteConstantlySyncronizeRouteVisits)
            {
                RouteItemHelper.SendImmediateInboundRouteItemRequestMessage(null, this);
            }
            SaveAndPostCompletedAndRejectedItems(null);
            Close();
        }

        public override void Close()
        {
            // The stop-list handler is torn down only when polling is configured and the route has
            // started. Lift processor events are unsubscribed before the base close.
            CloseResult = true;
            if (Route.StopListPollingPeriod.GetValueOrDefault() > 0)
            {
                if (Route.StartRouteTime != null)
                {
                    DeInitializeStopListHandlerAndSync();
                }
            }
            UnsubscribeLiftProcessorHelperEvents();
            base.Close();
        }


        private void OnStartBreak()
        {
            // The break owner is the entity group for routes with the Multiple specification and
            // the route otherwise; RouteId is passed as the owner id in both cases.
            BreakControllerHelper.CreateBreakControllerMessage(this, BreakTypeEnum.ShortMeal,
                Route.RouteSpecification == RouteSpecification.Multiple ? EntityOwnerType.EntityGroup : EntityOwnerType.Route, Route.RouteId);
        }

        private void OnShowNotes()
        {
            // Notes open only when the selected work item is a route item.
            if (SelectedWorkItem is IRouteItemEntity rItemEntity)
            {
                View.OpenRouteVisitDriverNotesDialog(rItemEntity);
            }
        }

        /// <summary>
        /// The Selected Serial Number Will show and Edit
        /// </summary>
        private void OnShowSerialNumbers()
        {
            this.View.OpenSerialNumberDialog();
        }

        /// <summary>
        /// Provides method to save notes for route item
        /// </summary>
        /// <param name="routeItemEntity">instance of route item</param>
        private void OnSaveRouteNotes(IRouteItemEntity routeItemEntity)
        {
            // saveAction runs after the save and copies the edited notes and feedback onto every
            // in-memory work item with the same id, so the list matches what was stored.
            Action saveAction = () =>
            {
                ModifyWorkItems(workItems =>
                {
                    foreach (var item in workItems.Where(x => x.WorkItemId.Equals(routeItemEntity.RouteItemId)))
                    {
                        var currentRouteVisitSubEntity = item as IRouteItemEntity;
                        currentRouteVisitSubEntity.DriverNotes = routeItemEntity.DriverNotes;
                        currentRouteVisitSubEntity.DriverFeedback = routeItemEntity.DriverFeedback;
                    }
                });
            };

            // The save message's type follows the entity's runtime type: RouteVisitEntity, else
            // RouteJobEntity.
            SaveEntityMessage message = routeItemEntity is RouteVisitEntity routeVisit ?
                new SaveEntityMessage<RouteVisitEntity>(routeItemEntity as RouteVisitEntity, saveAction) :
                new SaveEntityMessage<RouteJobEntity>(routeItemEntity as RouteJobEntity, saveAction);

            Broadcast(message);
        }

        private void GetAllMaterials()
        {
            // Materials is replaced with a list of the result, or null when none is returned.
            Broadcast(new GetAllEntitiesMessage<MaterialEntity>(
                    materials => Materials = (materials != null) ? materials.ToList() : null));
        }

        private void OnCompleteHelperRouteItem(int workItemId, WorkItemType workItemType)
        {
            // Only route visits are completed here; other types and unknown ids return without
            // change.
            if (workItemType != WorkItemType.RouteVisit)
            {
                return;
            }

            RouteVisitEntity routeVisitEntity = GetWorkItems<RouteVisitEntity>(
                workItems => workItems.FindRouteItemById<RouteVisitEntity>(workItemId, workItemType));
            if (routeVisitEntity == null)
            {
                return;
            }

            // IsComplete is set on the in-memory visit before any signature check.
            routeVisitEntity.IsComplete = true;

            // When a signature is required and missing, the visit is saved and the inbound request
            // is sent only after the capture dialog returns true. Otherwise neither happens here,
            // though IsComplete stays set.
            if (routeVisitEntity.IsSignatureRequired && !routeVisitEntity.IsSignatureCaptured)
            {
                Broadcast(new ShowControllerMessage<SignatureCaptureController>(this,
                    new Dictionary<string, object> { { "Title", strings.CustomerSignature } }, closeHandler: (sender, dictionary) =>
                    {
                        if (dictionary.ControllerResult != null && (bool)dictionary.ControllerResult)
                        {
                            routeVisitEntity.IsSignatureCaptured = true;

                            Broadcast(new SaveEntityMessage<RouteVisitEntity>(routeVisitEntity, () => { }));

                            RouteItemHelper.SendImmediateInboundRouteItemRequestMessage(null, this);
                        }
                    }));
            }
            else
            {
                // With no pending signature, the visit is saved and an inbound route item request
                // is sent at once.
                Broadcast(new SaveEntityMessage<RouteVisitEntity>(routeVisitEntity, () => { }));

                RouteItemHelper.SendImmediateInboundRouteItemRequestMessage(null, this);
            }
        }
    }
}
