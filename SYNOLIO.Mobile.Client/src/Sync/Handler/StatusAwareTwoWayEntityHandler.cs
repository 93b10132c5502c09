/*
 * Adds status handling to the two-way handler. Complete, Reject and ConfirmCancel stamp an item's
 * SendStatus and move it from the inbound to the outbound side. The constructor hooks
 * MoveDownloadQueueToInboundQueue to the inbound handler's event. That method reduces the download
 * queue to one record per id and drops records marked deleted. It then splits the save records
 * into updated and new by whether the id was already inbound, stores them as Received, clears
 * notifications for the rest, empties the download queue and reports the three groups in one
 * sync-complete event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client.Resources;

namespace SYNOLIO.Mobile.Client.Sync.Handler
{
    public class StatusAwareTwoWayEntityHandler<T>:TwoWayEntityHandler<T>, IStatusAwareTwoWayEntityHandler<T>, IStatusAwareTwoWayEntityHandler where T : StatusAwareMobileEntity, new()
    {
        public StatusAwareTwoWayEntityHandler(SYNOLIO.Broadcast.IBroadcastController broadcastController, IInboundEntityHandler<T> inboundHandler, IOutboundEntityHandler<T> outboundHandler)
            :base(broadcastController, inboundHandler, outboundHandler)
        {

            inboundHandler.MovingDownloadQueueToInboundQueue += MoveDownloadQueueToInboundQueue;
        }

        protected void OnCompleteRequested(object sender, SaveRequestEventArgs e)
        {
            Complete((T)e.Entity);
        }

        protected void OnRejectRequested(object sender, SaveRequestEventArgs e)
        {
            Reject((T)e.Entity);
        }

        /// <summary>
        /// Looks up a public Complete overload by the item's runtime type through reflection.
        /// Invoke dispatches virtually, so an override of Complete(T) is reached from callers
        /// holding only the non-generic interface.
        /// </summary>
        void IStatusAwareTwoWayEntityHandler.Complete(StatusAwareMobileEntity item)
        {
            GetType()
                .GetMethod("Complete", new[] { item.GetType() })
                .Invoke(this, new object[] { item });
        }

        public virtual void Complete(T item)
        {
            Broadcast(new NotificationMessage(string.Format(strings.CompletingItemOfTypeWithId, item.GetType().Name, item.GetId().ToString())));
            // The status is set before the move, so the outbound side gets the item already
            // marked; Reject and ConfirmCancel follow the same order.
            item.SendStatus = SendStatusEnum.Completed;
            MoveFromInboundToOutbound(item);
        }

        public void Reject(StatusAwareMobileEntity item)
        {
            Reject((T)item);
        }

        public virtual void Reject(T item)
        {
            Broadcast(new NotificationMessage(string.Format(strings.RejectingItemOfTypeWithId, item.GetType().Name, item.GetId().ToString())));
            item.SendStatus = SendStatusEnum.Rejected;
            MoveFromInboundToOutbound(item);
        }

        public void ConfirmCancel(StatusAwareMobileEntity item)
        {
            ConfirmCancel((T)item);
        }

        public virtual void ConfirmCancel(T item)
        {
            Broadcast(new NotificationMessage(string.Format(strings.ConfirmingCancelForItemWithIt, item.GetType().Name, item.GetId().ToString())));
            item.SendStatus = SendStatusEnum.Cancelled;
            MoveFromInboundToOutbound(item);
        }

        /// <summary>
        /// True only when an inbound entity with this id existed and RemoveFromMemoryQueue reported
        /// removing it; the download merge uses this to class a save record as updated rather than
        /// new.
        /// </summary>
        private bool RemoveInboundEntities(int id)
        {
            T existing = GetInboundEntityById(id, false);
            if (existing == null)
                return false;

            return RemoveFromMemoryQueue(existing);
        }

        /// <summary>
        /// Fetches every inbound entity with these ids and removes them in a single
        /// RemoveFromInboundQueue call.
        /// </summary>
        private void RemoveInboundEntities(int[] ids)
        {
            IList<T> existing = GetInboundEntities(ids);
            RemoveFromInboundQueue(existing);
        }

        private static bool IsDeleteRecord(T item)
        {
            return (item.SendStatus.Equals(SendStatusEnum.Delete) ||                // 12
                    item.SendStatus.Equals(SendStatusEnum.DownloadedDeletedRecord));// 6
        }

        private static bool IsSaveRecord(T item)
        {
            // Unknown counts as a save, so records with no status set are stored as received.
            return (item.SendStatus.Equals(SendStatusEnum.Downloaded) ||           // 1
                    item.SendStatus.Equals(SendStatusEnum.Unknown) ||               // 0
                    item.SendStatus.Equals(SendStatusEnum.DownloadedUpdatedRecord));// 8
        }

        /// <summary>
        /// This function gets unique records from the queue,  this should remove duplication of records
        /// this can be the case if records exist in the download queue more than once since the queue has not been cleaned after being
        /// imported to the   Incoming Queue.
        /// </summary>
        /// <returns></returns>
        private List<T> GetUniqueRecordsFromDownloadQueue()
        {
            List<T> allItems = GetDownloadQueue().ToList();
            Dictionary<int, T> items = new Dictionary<int, T>();
            allItems.ForEach(p =>
            {
                // Keyed by id alone, so a later duplicate overwrites an earlier one: downloads 5,
                // 7, 5 (newer) yield the newer 5 and 7.
                if (items.ContainsKey(p.GetId()))
                {
                    items[p.GetId()] = p;
                }
                else
                {
                    items.Add(p.GetId(), p);
                }
            });

            return items.Values.Select(p => p).ToList();
        }

        /// <summary>
        /// This function move the items in the download queue into the correct place;intray / outtray / notification queue
        /// it also handles the status of the items too, for example: New, Updated, Deleted
        /// </summary>
        public void MoveDownloadQueueToInboundQueue(object sender, EntityHandlerEventArgs e)
        {
            IList<T> downloadedSimplifiedQueue = GetUniqueRecordsFromDownloadQueue();
            #region debugging section

            // The trace broadcasts run only for these two type names and leave the queues
            // untouched.
            if (typeof(T).Name == "RouteJobEntity" || typeof(T).Name == "CollectionRouteEntity")
            {
                Broadcast(new NotificationMessage("#DownloadTrace -- DownloadQueue ("+typeof(T).Name+") items: " +
                    string.Join(",", downloadedSimplifiedQueue.Select(p => p.GetId()))));
            }

            #endregion


            // A record counts as deleted only when RemoveFromMemoryQueue removed it, and ToList
            // runs that removal once per record. A delete for an id not held in memory falls
            // through to the notification cleanup below.
            var deleteDownloadedItems = downloadedSimplifiedQueue.Where(p => IsDeleteRecord(p) && RemoveFromMemoryQueue(p)).ToList();

            var itemsForSave = downloadedSimplifiedQueue.Where(IsSaveRecord).ToList();

            // Same single-pass side effect: the old inbound copy is removed from memory here. Each
            // save record whose id existed is classed as updated, and the rest as new.
            var updatedRecords = itemsForSave.Where(p => RemoveInboundEntities(p.GetId())).ToList();
            var newRecords = itemsForSave.Except(updatedRecords).ToList();

            // Set after classifying and before AddToInboundQueue, so the stored records read
            // Received.
            itemsForSave.ForEach(p => p.SendStatus = SendStatusEnum.Received);

            RemoveFromInboundQueue(deleteDownloadedItems);

            AddToInboundQueue(itemsForSave);

            #region debugging section

            if (typeof(T).Name == "RouteJobEntity" || typeof(T).Name == "CollectionRouteEntity")
            {
                Broadcast(new NotificationMessage("#DownloadTrace -- ItemsForSave (" + typeof(T).Name + ") items: " +
                    string.Join(",", itemsForSave.Select(p => p.GetId()))));

                Broadcast(new NotificationMessage("#DownloadTrace -- New (" + typeof(T).Name + ") items: " +
                    string.Join(",", newRecords.Select(p => p.GetId()))));

                Broadcast(new NotificationMessage("#DownloadTrace -- Updated (" + typeof(T).Name + ") items: " +
                    string.Join(",", updatedRecords.Select(p => p.GetId()))));

                Broadcast(new NotificationMessage("#DownloadTrace -- Deleted (" + typeof(T).Name + ") items: " +
                    string.Join(",", deleteDownloadedItems.Select(p => p.GetId()))));
            }

            #endregion


            // Records that are neither saved nor counted as deleted, such as other statuses or
            // deletes not held in memory, only have their notification removed.
            var clearNotifications = downloadedSimplifiedQueue.Except(itemsForSave).Except(deleteDownloadedItems).ToList();
            foreach (var cleared in clearNotifications)
                RemoveFromNotifyQueue(cleared);


            // Emptied after every record is classified, so the same downloads are not merged again
            // on the next event.
            ClearDownloadQueue();

            OnInboundSyncComplete(this, new SyncCompleteEventArgs<T>(SyncCompleteEventArgs<T>.QueueTypeEnum.Inbound, GetInboundQueue(), newRecords, updatedRecords, deleteDownloadedItems));

            e.Handled = true;
        }
    }
}
