/*
 * Handles what comes back from signature capture, reject reasons and callout dialogs for single
 * route items and route groups, and removes rejected route visits and jobs from the shared work
 * item list. The handlers act on controller fields (routeVisitEntity, routeItemEntity, routeGroup,
 * incompleteItems, the callout entities) rather than on their arguments. Changes to the shared
 * list go through ModifyWorkItems, while saves and rejections are broadcast as messages whose
 * callbacks then update the list or refresh the view.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using SYNOLIO.Mobile.GarvoTra.Client.Collection.Route;
using SYNOLIO.Mobile.GarvoTra.Client.Extensions;
using SYNOLIO.Mobile.GarvoTra.Client.Resources;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Client.Controller;

namespace SYNOLIO.Mobile.GarvoTra.Client
{
    public partial class CollectionRouteController : GarvoTraBaseController<ICollectionRouteView>
    {
        private void CreateView_ControllerClosed(object sender, ControllerClosedEventArgs closedEventArgs)
        {
            // Only a byte array counts as a signature; any other result, null included, falls to
            // the else branch and is just logged.
            if (closedEventArgs.ControllerResult != null && closedEventArgs.ControllerResult is byte[])
            {
                var sigCapBytes = (byte[]) closedEventArgs.ControllerResult;

                routeVisitEntity.Signature = sigCapBytes;

                Broadcast(new NotificationMessage($"#DriverActivity: {GetType()}.{nameof(CompleteRouteItem)} method called: #RouteVisit: " +
                                                  $"{workItemId} Signature Added: {sigCapBytes?.Length}"));

                Broadcast(
                    new SaveEntityMessage<RouteVisitEntity>(routeVisitEntity, async () =>
                    {
                    // The callback copies the signature onto every RouteVisit in the shared list
                    // with the same RouteVisitId, so listed items carry it whether or not they are
                    // the same instance as routeVisitEntity.
                    ModifyWorkItems(workItems =>
                        {
                            foreach (var routeItem in workItems.Where(x =>
                                         x.WorkItemType.Equals(WorkItemType.RouteVisit) && x.WorkItemId.Equals(routeVisitEntity.RouteVisitId)))
                            {
                                var routeVisit = routeItem as RouteVisitEntity;
                                routeVisit.Signature = routeVisitEntity.Signature;
                                Broadcast(new NotificationMessage(
                                    $"#DriverActivity: {GetType()}.{nameof(CompleteRouteItem)} method called: #RouteVisit: {routeVisit.RouteVisitId}  Signature: {routeVisit.Signature?.Length}"));
                            }
                        });

                    if (routeVisitEntity.IsSignatureCaptured)
                    {
                        // The shredding dialog appears only when the flag is set and the visit has
                        // no reject reason; it is awaited, so UpdateRouteItem runs after it
                        // closes.
                        if (showShreddingPopupIfApplicable && routeVisitEntity.RejectReasonId == null)
                        {
                            await ShowShreddingDialog(routeVisitEntity);
                        }
                        UpdateRouteItem(routeVisitEntity, false);
                    }
                    }));
            }
            else
            {
                // No signature provided
                Broadcast(new NotificationMessage($"#DriverActivity: {GetType()}.{nameof(CompleteRouteItem)} SignatureCaptureController closed: #RouteVisit: {workItemId} No signature provided"));
            }
        }
        
        //  Need to display an alert if the task they are attempting to mark as complete is part of a lift event
        //  and at least one task has not yet been marked as complete.
       private async void Callout_HandleReject(IList<LiftEventEntity> liftEvents)
       {
           // A lift event blocks rejection only when both its RouteId and RouteVisitId have values
           // and equal the current item's; one such match is enough to show the warning.
           if (liftEvents.Where(le => le.RouteId.HasValue && le.RouteVisitId.HasValue && le.RouteId == routeItemEntity.RouteId && (routeItemEntity as RouteVisitEntity).RouteVisitId == le.RouteVisitId).Count() > 0)
           {
               await View.ShowWarningDialog(strings.CannotMarkLiftAsCompleteThenReject);
           }
           else
           {
               // If the user declines, the item is left unchanged.
               var confirmed = await View.RejectConfirmation(routeItemEntity as RouteVisitEntity);
               if (confirmed)
               {
                   UpdateRouteItem(routeItemEntity, false);
               }
           }
       }

        private void RouteItem_RejectReasonSelected(ReasonEntity reason)
        {
            // A null reason or a negative ReasonId is ignored; zero is accepted. For example,
            // ReasonId -1 updates nothing.
            if (reason != null && reason.ReasonId >= 0)
            {
                routeItemEntity.RejectReasonId = reason.ReasonId;
                routeItemEntity.RejectReasonDescription = reason.Description;
                UpdateRouteItem(routeItemEntity, false);
            }
        }
        
        private void Group_ControllerClosed(object sender, ControllerClosedEventArgs closedEventArgs)
        {
            // Unlike the single-visit handler, a null event argument is tolerated, and a non-byte
            // result leaves routeGroup untouched without logging.
            if (closedEventArgs?.ControllerResult != null && closedEventArgs.ControllerResult is byte[])
            {
                var sigCapBytes = (byte[]) closedEventArgs.ControllerResult;
                routeGroup.Signature = sigCapBytes;
                updateRouteItems(); 
            }
        }

        /// <summary>
        /// The parameters fit the BackgroundWorker DoWork signature but go unused; the reason comes
        /// from the reason field.
        /// </summary>
        private void Group_HandleReject(object sender, DoWorkEventArgs e)
        {
                lock (routeVisitsLock)
                {
                    // Only route visits that are still incomplete take the group signature; other
                    // item types do not.
                    incompleteItems?.OfType<RouteVisitEntity>().Where(rv => !rv.IsComplete ).ForEach(rv => { rv.Signature = routeGroup.Signature; });

                    // Every incomplete item is marked as part of a completed group, given the
                    // group reason and updated with true, whereas the single-item paths pass
                    // false.
                    incompleteItems?.ForEach(ri =>
                     {
                         ri.IsParentGroupComplete = true;
                         ri.RejectReasonId = reason.ReasonId;
                         ri.RejectReasonDescription = reason.Description;
                         UpdateRouteItem(ri, true);
                     });
                }

                // The group rejection runs outside the lock, and still runs when incompleteItems
                // is null.
                DoRouteGroupRejection(routeGroup, reason.ReasonId);
        }

        private bool IsCalloutGroup(RouteGroupEntity x)
        {
            // Nullable.Value throws InvalidOperationException when RouteGroupId has no value, so
            // callers need a callout that has a group.
            return x.RouteGroupId == callout.RouteGroupId.Value;
        }

        private bool IsRouteItemGroup(RouteGroupEntity x)
        {
            return x.RouteGroupId == routeItem.RouteGroupId.Value;
        }

        private void RemoveRouteVisit()
        {
            // Matching on both type and id means a RouteJob with the same id as the visit stays in
            // the list.
            ModifyWorkItems(workItems =>
            {
                workItems.RemoveAll(x =>
                {
                    if (x.WorkItemType.Equals(WorkItemType.RouteVisit))
                    {
                        return x.WorkItemId.Equals(routeVisitCallout.RouteVisitId);
                    }

                    return false;
                });
            });

            // The view refresh and the move to the next work item happen in the message callback,
            // not here.
            Broadcast(new RejectEntityMessage<RouteVisitEntity>(routeVisitCallout, async () =>
            {
                await SendWorkItemsToViewAsync();
                SetSelectNextWorkItem();
            }));
        }

        private void RemoveRouteJob()
        {
            ModifyWorkItems(workItems =>
            {
                workItems.RemoveAll(x =>
                {
                    if (x.WorkItemType.Equals(WorkItemType.RouteJob))
                    {
                        return x.WorkItemId.Equals(routeJobCallout.RouteJobId);
                    }

                    return false;
                });
            });
             
            // Unlike visit removal, this callback only refreshes the view and selects no next
            // item.
            Broadcast(new RejectEntityMessage<RouteJobEntity>(routeJobCallout, async () =>
            {
                 await SendWorkItemsToViewAsync();
            }));
        }

        private IRouteItemEntity FindRouteItemFromPushMessage(WorkItemsCollection workItems)
 {
     // The lookup uses the workItemId and workItemType fields; only the collection comes from the
     // caller.
     return workItems.FindRouteItemById<IRouteItemEntity>(workItemId, workItemType);
 }
    }
}
