/*
 * Keeps the per-type outbound, sent and outbound-error queues in memory and in the local data
 * store, and pushes due outbound items to the server. LoadPersistentData must run first, since
 * AddToOutboundQueue does nothing while OutboundQueue is null. OnRequestToSendOutbound parks items
 * past the retry limit in the error queue, picks items whose backoff has expired, hands them to a
 * subclass push method and moves the returned ones to the sent store. OnItemFailedToSend raises an
 * item's fail count and pushes its next attempt out exponentially. readLock guards the outbound
 * list, while lock(this) serialises whole send cycles.
 */
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client.Persistance;
using SYNOLIO.Mobile.Client.Resources;
using SYNOLIO.Mobile.Client.Sync.Offline;
using SYNOLIO.Mobile.Entity;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml.Serialization;

namespace SYNOLIO.Mobile.Client.Sync.Handler
{
    public abstract class OutboundEntityHandler<T> : EntityHandler<T>, IOutboundEntityHandler<T>
        where T : MobileEntity, new()
    {
        /// <summary>
        /// Store keys passed to DataManager; each names one persisted list.
        /// </summary>
        public const String OutboundQueueIdentifier = "obq";
        public const String SentQueueIdentifier = "sq";
        public const String OutboundErrorQueueIdentifier = "oberrq";

        public event EventHandler OutboundDataLoaded;
        public event QueueEventHandler<T> OutboundQueueSent;
        public event EventHandler<EntityEventArgs> NewOutboundError;

        /// <summary>
        /// In-memory mirror of the items stored under OutboundQueueIdentifier; each add and remove
        /// here is paired with a DataManager save or delete.
        /// </summary>
        public IList<T> OutboundQueue {get; set;}
        protected IList<T> OutboundErrorQueue { get; set; }

        /// <summary>
        /// AddToSentQueue writes only to the store and never adds here, so after LoadPersistentData
        /// this list stays empty; GetSentQueue reads the store while GetSentQueueCopy copies this
        /// list.
        /// </summary>
        protected IList<T> SentQueue { get; set; } = new List<T>();

        /// <summary>
        /// Held while OutboundQueue is read or changed, but released during the network push, so
        /// items can be queued while a send runs.
        /// </summary>
        private readonly Object readLock = new Object();

        /// <summary>
        /// Base retry delay in milliseconds; OnItemFailedToSend doubles it for each further
        /// failure.
        /// </summary>
        protected int EntitySendFailResendInterval { get; set; }

        /// <summary>
        /// An item moves to the error queue once its SendFailCount exceeds this value; a negative
        /// value turns that move off.
        /// </summary>
        protected int EntitySendFailMaxResendLimit { get; set; }

        private IChildOutboundEntityHnadler<T> ChildOutboundEntityHandler { get; set; }

        private bool sendOutboundItemsIndividually = false;

        /// <summary>
        /// Implementations push the given items and return those the server accepted; only the
        /// returned items go to the sent store, the rest stay in OutboundQueue for a later cycle.
        /// </summary>
        protected abstract IList<T> PushItemsOneAtATime(Queue<T> itemsToSend);

        protected abstract IList<T> PushItemsAtOnce(Queue<T> itemsToSend);

        protected OutboundEntityHandler(SYNOLIO.Broadcast.IBroadcastController broadcastController, Offline.ILocalDataManager localDataManager, Boolean sendOutboundItemsIndividually)
        : base(broadcastController, localDataManager, true)
        {
            this.sendOutboundItemsIndividually = sendOutboundItemsIndividually;

            EntitySendFailResendInterval = ApplicationManager.Instance.GetConfiguration().EntitySendFailResendInterval;
            EntitySendFailMaxResendLimit = ApplicationManager.Instance.GetConfiguration().EntitySendFailMaxResendLimit;
        }

        protected virtual void OnOutboundDataLoaded(object sender, EventArgs e)
        {
            if (OutboundDataLoaded != null)
                OutboundDataLoaded(sender, e);
        }

        /// <summary>
        /// Resources are released before listeners are told. An exception here is broadcast and
        /// swallowed, so it never reaches the immediate-request rethrow in OnRequestToSendOutbound.
        /// </summary>
        public virtual void OnOutboundQueueSent(object sender, QueueEventArgs<T> e)
        {
            try
            {
                foreach (T entity in e.Queue)
                    DisposeResources(entity);

                if (OutboundQueueSent != null)
                    OutboundQueueSent(sender, e);
            }
            catch (Exception exception)
            {
                Broadcast(new NotificationMessage(exception, "OnOutboundQueueSent"));
            }
        }

        // Sends the items due for sending, individually or in one call, and moves those the server
        // took to the sent queue. Scheduled requests wait on the shared gate first; immediate ones
        // rethrow a failure.
        public void OnRequestToSendOutbound(object sender, RequestOutboundEventArgs<MobileEntity> e)
        {
            // Offline, nothing is sent and items stay queued.
            if (IsWorkingOffline)
            {
                return;
            }

            if (!e.IsImmediateRequest)
            {
                // Scheduled cycles block until the ManualResetEvent is set; immediate requests
                // skip the wait.
                ManualResetEvent.WaitOne();
            }

            // Stops two cycles pushing the same items; readLock is taken only around the queue
            // reads and moves inside.
            lock (this)
            {
                try
                {
                    // Runs first so items past the retry limit are not picked up again in this
                    // cycle.
                    MoveUnsentItemsExceedingResendLimitToErrorQueue();

                    Queue<T> itemsToSend;
                    lock (readLock)
                    {
                        // A snapshot copy, so the push works on a fixed set even if OutboundQueue
                        // changes meanwhile.
                        itemsToSend = GetItemsToSend();
                    }

                    if (itemsToSend.Count == 0)
                    {
                        return;
                    }

                    var sentItems = sendOutboundItemsIndividually ? PushItemsOneAtATime(itemsToSend) : PushItemsAtOnce(itemsToSend);

                    lock (readLock)
                    {
                        foreach (var item in sentItems)
                            MoveFromOutboundToSent(item);
                    }

                    if (sentItems.Count > 0)
                    {
                        // Children are handed on only after their parents have left OutboundQueue.
                        ChildOutboundEntityHandler?.SendChildEntitiesToOutbound(sentItems);
                        OnOutboundQueueSent(this, new QueueEventArgs<T>(sentItems));
                    }
                }
                catch (Exception exception)
                {
                    Broadcast(new NotificationMessage(exception, nameof(OnRequestToSendOutbound)));

                    // Only immediate requests rethrow to the caller; scheduled cycles just
                    // broadcast the failure.
                    if (e.IsImmediateRequest)
                        throw;
                }
            }
        }

        public void InitiateChildOutboundHandler(IChildOutboundEntityHnadler<T> childOutboundEntityHandler)
        {
            ChildOutboundEntityHandler = childOutboundEntityHandler;
        }

        /// <summary>
        /// Flattens the exception chain into one text: each message is numbered from Level 0 for
        /// the outermost, followed by the outermost stack trace only. For example, a wrapper around
        /// an I/O error gives [Level 0] and [Level 1] lines, then one trace.
        /// </summary>
        protected void OnItemFailedToSend(T failedItem, Exception exception)
        {
            String stackTrace = "******* Start Exception *******\r\n";

            String outermostStackTrace = exception.StackTrace;

            for (int i = 0; exception != null; exception = exception.InnerException, i++)
                stackTrace += " [Level " + i + "] " + exception.Message + "\r\n";

            stackTrace += "\r\n\r\n" + outermostStackTrace + "\r\n";

            stackTrace += "******* End Exception *******\r\n";

            OnItemFailedToSend(failedItem, stackTrace);
        }

        /// <summary>
        /// Records the failure and saves the updated item under the outbound key. The wait is
        /// EntitySendFailResendInterval times 2^(SendFailCount-1). With an interval of 5000 ms, the
        /// first failure waits 5 s, the second 10 s and the third 20 s.
        /// </summary>
        protected void OnItemFailedToSend(T failedItem, string error)
        {
            EntityMetadata metaData = failedItem.GetMetadata();

            metaData.SendFailCount++;
            metaData.SendFailMessage = error;
            metaData.SendFailTimestamp = DateTimeOffset.Now;

            double exponentialPower = Math.Pow(2,metaData.SendFailCount-1);

            DateTimeOffset resendTimestamp = DateTimeOffset.Now.AddMilliseconds(exponentialPower * EntitySendFailResendInterval);

            metaData.SendFailResendTimestamp = resendTimestamp;

            DataManager.SaveItem(OutboundQueueIdentifier, failedItem);

            String message = String.Format("Outbound item that failed to send {0} #{1} updated: Failed {2} times, resend won't be attempted until after {3}",
                                            typeof(T).Name,
                                            failedItem.GetId(),
                                            metaData.SendFailCount,
                                            metaData.SendFailResendTimestamp);
            Dictionary<string, string> properties = new Dictionary<string, string>();

            properties.Add("EntityId", failedItem.GetId().ToString());
            properties.Add("EntityType", typeof(T).Name);
            Broadcast(new NotificationMessage(message, properties));
        }

        /// <summary>
        /// An item is held back only if it has failed at least once and both fail timestamps are
        /// set. It is then due once SendFailResendTimestamp is at or before now. Other items are
        /// always due. The current time is read once, so every item is judged against the same
        /// instant.
        /// </summary>
        private Queue<T> GetItemsToSend()
        {
            DateTimeOffset currentTime = DateTimeOffset.Now;

            return new Queue<T>(OutboundQueue.Where(outboundItem =>
            {
                EntityMetadata metaData = outboundItem.GetMetadata();
                if (metaData.SendFailCount >= 1 &&
                    metaData.SendFailTimestamp != null &&
                    metaData.SendFailResendTimestamp != null)
                    return metaData.SendFailResendTimestamp <= currentTime;

                return true;
            }));
        }

        /// <summary>
        /// With a limit of 3, an item with SendFailCount 4 is moved and one with 3 stays. Matches
        /// are copied into a queue first because MoveFromOutboundToOutboundError removes them from
        /// the list the Where query reads.
        /// </summary>
        private void MoveUnsentItemsExceedingResendLimitToErrorQueue()
        {
            if (EntitySendFailMaxResendLimit >= 0)
            {
                Queue<T> failedSendLimitReachedQueue = new Queue<T>(OutboundQueue.Where(e => e.GetMetadata().SendFailCount > EntitySendFailMaxResendLimit));
                while (failedSendLimitReachedQueue.Count > 0)
                {
                    T failedItem = failedSendLimitReachedQueue.Dequeue();

                    MoveFromOutboundToOutboundError(failedItem);

                    if (ChildOutboundEntityHandler != null)
                    {
                        ChildOutboundEntityHandler.SendChildEntityToOutboundError(failedItem);
                    }

                    Broadcast(new NotificationMessage(string.Format("#OutboundErrorQueue Outbound item {0} #{1} moved to OutboundErrorQueue because it exceeded EntitySendFailMaxResendLimit {2} - will no longer be automatically resent",
                                                                    typeof(T).Name,
                                                                    failedItem.GetId(),
                                                                    EntitySendFailMaxResendLimit), 
                                                                    GetEntityProperties(failedItem)));
                }
            }
        }

        private static Dictionary<string, string> GetEntityProperties(T item)
        {
            return new Dictionary<string, string>
            {
                {"EntityType", typeof(T).Name},
                {"EntityId", item.GetId().ToString()},
                {"FailedAttempts", item.Metadata.SendFailCount.ToString()},
                {"Exception", item.Metadata.SendFailMessage },
            };
        }

        /// <summary>
        /// Negates the store's next id so locally created items get negative ids, e.g. 7 becomes
        /// -7; AddToOutboundQueue's replace rule applies only to positive ids.
        /// </summary>
        public int GetNextId() => DataManager.GetNextId<T>(OutboundQueueIdentifier) * -1;

        public IList<T> GetOutboundQueue() => OutboundQueue;

        public IList<T> GetSentQueue() => DataManager.GetList<T>(SentQueueIdentifier);

        public IList<T> GetOutboundErrorQueue() => OutboundErrorQueue;

        /// <summary>
        /// Copies under readLock so callers can enumerate while a send changes OutboundQueue; the
        /// other two copies take no lock.
        /// </summary>
        public IList<MobileEntity> GetOutboundQueueCopy() { lock (readLock) return new List<MobileEntity>(OutboundQueue.ToArray()); }
        public IList<MobileEntity> GetSentQueueCopy() => new List<MobileEntity>(SentQueue.ToArray());
        public IList<MobileEntity> GetOutboundErrorQueueCopy() => new List<MobileEntity>(OutboundErrorQueue.ToArray());

        /// <summary>
        /// Empties the in-memory list, then the store: an ISQLiteLocalDataManager deletes old
        /// records under the sent key, while other managers drop the whole list.
        /// </summary>
        public void ClearSentQueue()
        {
            SentQueue.Clear();

            if (DataManager is ISQLiteLocalDataManager)
                (DataManager as ISQLiteLocalDataManager).DeleteOldRecords(SentQueueIdentifier);
            else
                DataManager.DeleteList<T>(SentQueueIdentifier);
        }

        /// <summary>
        /// When a positive-id item that is not an INSERT arrives and an item of the same runtime
        /// type and id is queued, the older one is removed first, so two updates to #42 leave only
        /// the latest. Inserts and negative ids are never replaced this way, and the Contains check
        /// stops one instance being added twice.
        /// </summary>
        public virtual void AddToOutboundQueue(T entity)
        {
            lock (readLock)
            {
                if (OutboundQueue == null)
                    return;

                T existing = OutboundQueue.FirstOrDefault(o => o.GetType() == entity.GetType() && o.GetId() == entity.GetId());

                if (entity.GetId() > 0 && entity.GetSyncType() != SyncTypeEnum.INSERT && existing != null)
                    RemoveFromOutboundQueueInternal(existing);

                if (!OutboundQueue.Contains(entity))
                {
                    OutboundQueue.Add(entity);
                    DataManager.SaveItem(OutboundQueueIdentifier, entity);
                }
            }
        }

        /// <summary>
        /// Takes no lock itself; MoveFromOutboundToOutboundError calls it while holding readLock.
        /// </summary>
        public void AddToOutboundErrorQueue(T entity)
        {
            OutboundErrorQueue.Add(entity);
            DataManager.SaveItem(OutboundErrorQueueIdentifier, entity);

            Dictionary<string, string> properties = new Dictionary<string, string>();

            properties.Add("EntityId", entity.GetId().ToString());
            properties.Add("EntityType", typeof(T).Name);
            ApplicationManager.Instance.Broadcast(new NotificationMessage($"Entity with Id: {entity.GetId()} moved to ErrorQueue", properties));
        }

        internal void AddToSentQueue(T entity)
        {
            DataManager.SaveItem(SentQueueIdentifier, entity);
        }

        public void RemoveFromOutboundQueue(T entity)
        {
            lock (readLock)
            {
                RemoveFromOutboundQueueInternal(entity);
            }
        }

        /// <summary>
        /// The caller must hold readLock. The store delete happens only when the instance was in
        /// the list.
        /// </summary>
        private void RemoveFromOutboundQueueInternal(T entity)
        {
            if (OutboundQueue.Contains(entity))
            {
                OutboundQueue.Remove(entity);
                DataManager.DeleteItem(OutboundQueueIdentifier, entity);
            }
        }

        internal void MoveFromOutboundToSent(T entity)
        {
            RemoveFromOutboundQueueInternal(entity);
            AddToSentQueue(entity);
        }

        /// <summary>
        /// Always takes index 0 because each move shrinks the list.
        /// </summary>
        protected void MoveOutboundQueueToSentQueue()
        {
            lock (readLock)
            {
                while (OutboundQueue.Count > 0)
                    MoveFromOutboundToSent(OutboundQueue[0]);
            }
        }

        /// <summary>
        /// Matches on id alone, not type, and moves the queued instance, while NewOutboundError is
        /// raised with the instance passed in.
        /// </summary>
        public void MoveFromOutboundToOutboundError(T entity)
        {
            lock (readLock)
            {
                T existing = OutboundQueue.FirstOrDefault(e => e.GetId() == entity.GetId());
                if (existing != null)
                {
                    RemoveFromOutboundQueueInternal(existing);
                    AddToOutboundErrorQueue(existing);

                    NewOutboundError?.Invoke(this, new EntityEventArgs(entity));
                }
            }
        }

        /// <summary>
        /// The reverse of the error move, skipping the re-add when the instance is already queued.
        /// The item's fail metadata is not changed here.
        /// </summary>
        public void MoveFromOutboundErrorToOutbound(T entity)
        {
            lock (readLock)
            {
                T existing = OutboundErrorQueue.FirstOrDefault(e => e.GetId() == entity.GetId());
                if (existing != null)
                {
                    RemoveFromOutboundErrorQueue(existing);
                    if (!OutboundQueue.Contains(existing))
                    {
                        OutboundQueue.Add(existing);
                        DataManager.SaveItem(OutboundQueueIdentifier, existing);
                    }
                }
            }
        }

        internal void RemoveFromOutboundErrorQueue(T entity)
        {
            OutboundErrorQueue.Remove(entity);
            DataManager.DeleteItem(OutboundErrorQueueIdentifier, entity);
        }

        /// <summary>
        /// Replaces all three lists and raises OutboundDataLoaded inside readLock, so handlers see
        /// the loaded queues.
        /// </summary>
        protected override void LoadPersistentData()
        {
            lock (readLock)
            {
                Broadcast(new NotificationMessage(string.Format(strings.LoadingOutboundData, typeof(T).Name)));

                OutboundQueue = DataManager.GetList<T>(OutboundQueueIdentifier);

                // Explicitly initialised to an empty list so there is no null reference anywhere; GetSentQueue still pulls from the DB
                SentQueue = new List<T>(Enumerable.Empty<T>());

                OutboundErrorQueue = DataManager.GetList<T>(OutboundErrorQueueIdentifier);

                OnOutboundDataLoaded(this, new EventArgs());
            }
        }
    }
}
