/*
 * Downloads entities of type T from the server, stages them in a download queue, then moves them
 * into a persisted inbound queue and records which ids must be acknowledged back to the server.
 * OnRequestToRequestInbound pulls a batch under lock(this). PersistInboundEntities stages that
 * batch and builds the notify list. Then either a MovingDownloadQueueToInboundQueue subscriber or
 * MoveDownloadQueueToInboundQueue performs the move, which raises InboundSyncComplete, and the
 * notify ids are pushed and cleared. LoadPersistentData must run first, because it builds the
 * inbound queue and notify list from local storage. Reads of whole queues go through helpers that
 * lock each collection's SyncRoot.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client.Sync.Offline;
using SYNOLIO.Mobile.Entity;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SYNOLIO.Mobile.Client.Sync.Handler
{
    public abstract class InboundEntityHandler<T> : EntityHandler<T>, IInboundEntityHandler<T>, IInboundEntityHandler where T : MobileEntity, new()
    {
        /// <summary>
        /// Storage key for the persisted inbound queue; entities are saved, refreshed and deleted
        /// under it.
        /// </summary>
        public const string InboundQueueIdentifier = "ibq";
        /// <summary>
        /// Storage key for the persisted notify id list, which is stored per entity type name.
        /// </summary>
        public const string NotifyQueueIdentifier = "nq";
        /// <summary>
        /// Once set, by Cancel or by a downloaded batch whose first inbound entity is a full sync,
        /// OnRequestToRequestInbound returns without downloading.
        /// </summary>
        bool isSynchingCancelled = false;
        /// <summary>
        /// Holds a freshly pulled batch until it is moved to the inbound queue; it lives only in
        /// memory, and LoadPersistentData starts it empty.
        /// </summary>
        SynchronizedCollection<T> downloadQueue;
        /// <summary>
        /// Entities available to the app, mirrored in local storage under InboundQueueIdentifier
        /// for those whose Persist() returns true.
        /// </summary>
        SynchronizedCollection<T> inboundQueue;

        /// <summary>
        /// Used as the pull argument for scheduled requests that carry no parameters of their own.
        /// </summary>
        public string InboundRequestParameters { get; set; }
        /// <summary>
        /// Ids the server must be told were received; they are persisted so pending
        /// acknowledgements survive a reload.
        /// </summary>
        protected IList<int> NotifyQueue { get; private set; }

        protected abstract IList<T> PullInboundEntities();
        public abstract IList<T> PullInboundEntities(object requestParameters);

        protected abstract void PushNotifyQueue();

        public event SyncCompleteEventHandler<T> InboundSyncComplete;
        public event EventHandler InboundDataLoaded;
        public event EventHandler<MovingDownloadToInboundQueueEventArgs<T>> MovingDownloadQueueToInboundQueue;

        protected InboundEntityHandler(IBroadcastController broadcastController, ILocalDataManager localDataManager, bool isDownloadRequired = true) :
            base(broadcastController, localDataManager, isDownloadRequired)
        {
        }

        /// <summary>
        /// Disposes the resources of deleted items, then raises InboundSyncComplete; an exception
        /// from either is broadcast as a notification instead of reaching the caller.
        /// </summary>
        public virtual void OnInboundSyncComplete(object sender, SyncCompleteEventArgs<T> e)
        {
            try
            {
                if (e.DeletedItems != null && e.DeletedItems.Count > 0)
                {
                    foreach (var item in e.DeletedItems)
                    {
                        DisposeResources(item);
                    }
                }

                if (InboundSyncComplete != null)
                {

                    InboundSyncComplete(sender, e);
                }
            }
            catch (Exception exp)
            {
                Broadcast(new NotificationMessage(exp, nameof(OnInboundSyncComplete)));
            }
        }

        protected virtual void OnInboundDataLoaded(object sender, EventArgs e)
        {
            if (InboundDataLoaded != null)
            {
                InboundDataLoaded(sender, e);
            }
        }

        /// <summary>
        /// Re-saves the changed entity in the inbound store; e.Entity must be a T, or the cast
        /// throws InvalidCastException.
        /// </summary>
        protected void OnEntitySaveRequested(object sender, SaveRequestEventArgs e)
        {
            DataManager.RefreshItem<T>(InboundQueueIdentifier, (T)e.Entity);
        }

        /// <summary>
        /// Pulls one batch from the server and persists it. Returns early when this handler needs
        /// no downloads, when working offline (with a notice) or when syncing is cancelled.
        /// </summary>
        public void OnRequestToRequestInbound(object sender, RequestInboundEventArgs e)
        {
            if (!IsDownloadRequired)
            {
                return;
            }

            if (IsWorkingOffline)
            {
                Broadcast(
                    new NotificationMessage(
                        String.Format(Resources.strings.CouldNotDownloadFromServerBecauseWorkingOffline, typeof(T).Name)));
                return;
            }

            if (isSynchingCancelled)
            {
                return;
            }
            // Scheduled requests wait on the base class gate, before taking the lock; immediate
            // requests skip it so the caller is not blocked.
            if (!e.IsImmediateSyncRequest)
            {
                ManualResetEvent.WaitOne();
            }
            // Serializes downloads with notify pushes and queue moves; the nested lock(this) in
            // MoveDownloadQueueToInboundQueue does not block, because Monitor locks are re-entrant
            // on the same thread.
            lock (this)
            {
                try
                {
                    if (downloadQueue == null)
                    {
                        downloadQueue = new SynchronizedCollection<T>(new object());
                    }

                    Broadcast(
                        new NotificationMessage(String.Format(Resources.strings.DownloadingFromServer, typeof(T).Name)));

                    IList<T> newObjs;

                    // An immediate request, or any request with non-empty parameters, uses its own
                    // parameters; e.g. a scheduled request with empty RequestParameters falls back
                    // to InboundRequestParameters.
                    if (e.IsImmediateSyncRequest || !String.IsNullOrEmpty(e.RequestParameters))
                    {
                        newObjs = PullInboundEntities(e.RequestParameters);
                    }
                    else
                    {
                        newObjs = PullInboundEntities(InboundRequestParameters);
                    }

                    if (newObjs == null || newObjs.Count() == 0)
                    {
                        Broadcast(
                            new NotificationMessage(String.Format(Resources.strings.ServerHasNoNewItems, typeof(T).Name)));
                    }
                    else
                    {
                        // Stages and moves the batch, then acknowledges receipt at once so the
                        // notify list is emptied while online.
                        PersistInboundEntities(newObjs);

                        OnRequestToNotifyServerOfReceived(this, new EventArgs());

                        // If the first entity now in the inbound queue reports a full sync, the
                        // cancel flag is set and later requests return early.
                        if (inboundQueue != null && inboundQueue.Count > 0)
                        {
                            isSynchingCancelled = inboundQueue[0].GetSyncType() == SyncTypeEnum.Full;
                        }
                    }
                }
                catch (System.ServiceModel.FaultException exp)
                {
                    // Fault replies go to the base class's unauthorized handling and are not
                    // rethrown.
                    HandleUnauthorizedException(exp);
                }
                catch (Exception exp)
                {
                    var info = new Dictionary<String, String>()
                                {
                                    {"RequestParameters", e.RequestParameters},
                                    {"InboundRequestParameters", InboundRequestParameters},
                                };

                    Broadcast(
                        new NotificationMessage(
                            String.Format(Resources.strings.ErrorOccurredTryingToPullItemsToInboundQueue, GetType().FullName, typeof(T).FullName, exp.Message), exp, info));

                    // Only immediate callers see the exception; scheduled requests end with just
                    // the broadcast.
                    if (e.IsImmediateSyncRequest)
                    {
                        throw;
                    }
                }
            }
        }

        public void Cancel()
        {
            isSynchingCancelled = true;
        }
        
        /// <summary>
        /// Appends the batch to the download queue and notify list and empties the inbound queue
        /// for a full sync. A MovingDownloadQueueToInboundQueue subscriber can take over the move
        /// by setting Handled; otherwise the method moves the batch itself. It then saves the
        /// notify list.
        /// </summary>
        protected virtual void PersistInboundEntities(IList<T> newObjs)
        {
            try
            {
                Broadcast(
                    new NotificationMessage(String.Format(Resources.strings.ReceivedCountItemsFromServer, newObjs.Count, typeof(T).Name)));


                bool notify = false, isFullSync = false;

                foreach (T entity in newObjs)
                {
                    if (downloadQueue == null)
                    {
                        downloadQueue = new SynchronizedCollection<T>(new object());
                    }

                    downloadQueue.Add(entity);
                    // Both flags are reassigned for each entity, so the checks after the loop
                    // follow the last entity in the batch.
                    notify = entity.NotifyOnArrival();
                    isFullSync = entity.GetSyncType() == SyncTypeEnum.Full;

                    if (notify)
                    {
                        NotifyQueue.Add(entity.GetId());
                    }
                }

                if (isFullSync)
                {
                    // A full sync replaces everything: the inbound queue is emptied in memory and
                    // in storage before the new batch is moved in.
                    ClearInboundQueue();
                }

                var handled = false;

                if (MovingDownloadQueueToInboundQueue != null)
                {
                    // Subscribers get lists copied under each queue's SyncRoot, so changing these
                    // lists leaves the queues themselves unchanged.
                    var downloadQueueSnapshot = PerformThreadSafeDownloadQueueAction(queue => queue.ToList());
                    var inboundQueueSnapshot = PerformThreadSafeInboundQueueAction(queue => queue.ToList());

                    var args = new MovingDownloadToInboundQueueEventArgs<T>(downloadQueueSnapshot, inboundQueueSnapshot);

                    MovingDownloadQueueToInboundQueue(this, args);

                    handled = args.Handled;
                }

                if (!handled)
                {
                    MoveDownloadQueueToInboundQueue();
                }

                // The whole notify list is written to storage under the entity type name.
                if (notify)
                {
                    DataManager.RefreshList(NotifyQueueIdentifier, typeof(T).Name, NotifyQueue);
                }
            }
            catch (Exception exp)
            {
                Broadcast(
                    new NotificationMessage(
                        String.Format(Resources.strings.ErrorOccurredTryingToPersistInboundEntities, GetType().FullName, typeof(T).FullName, exp.Message), exp));

                throw exp;
            }
        }

        /// <summary>
        /// Sends the pending receipt ids to the server through PushNotifyQueue. On success the list
        /// is cleared in memory and storage; on failure it is kept, so a later call sends the same
        /// ids again.
        /// </summary>
        public void OnRequestToNotifyServerOfReceived(object sender, EventArgs e)
        {
            if (IsWorkingOffline)
            {
                Broadcast(
                    new NotificationMessage(
                        String.Format(Resources.strings.CouldNotNotifyServerAboutReceiptBecauseWorkingOffline, NotifyQueue.Count, typeof(T).Name)));
                return;
            }

            if (NotifyQueue == null || NotifyQueue.Count == 0)
            {
                return;
            }
            lock (this)
            {
                try
                {
                    var ids = new object[NotifyQueue.Count];

                    for (int i = 0; i < NotifyQueue.Count; i++)
                        ids[i] = NotifyQueue[i];

                    Broadcast(
                        new NotificationMessage(string.Format(Resources.strings.NotifyingServerAboutReceiptOfCountItems, NotifyQueue.Count, typeof(T).Name)));

                    PushNotifyQueue();

                    Broadcast(new NotificationMessage(string.Format(Resources.strings.NotifiedServerClearingQueue, typeof(T).Name)));

                    NotifyQueue.Clear();
                    DataManager.DeleteList(NotifyQueueIdentifier, typeof(T).Name);

                    return;
                }
                catch (System.ServiceModel.FaultException exp)
                {
                    HandleUnauthorizedException(exp);
                }
                catch (Exception exp)
                {
                    Broadcast(
                        new NotificationMessage(
                            String.Format(
                                Resources.strings.ErrorOccurredTryingToNotifyServerOfItemsReceived, 
                                GetType().FullName, typeof(T).FullName, exp.Message), exp));
                }
            }
        }

        /// <summary>
        /// Local ids are negated, e.g. a next stored id of 7 gives -7, so locally numbered entities
        /// get negative ids.
        /// </summary>
        public int GetNextId()
        {
            return DataManager.GetNextId<T>(InboundQueueIdentifier) * -1;
        }

        /// <summary>
        /// Returns a copy taken under the lock; later queue changes do not show in it.
        /// </summary>
        public IList<T> GetDownloadQueue()
        {
            return PerformThreadSafeDownloadQueueAction(queue => queue.ToList());
        }

        public IList<T> GetInboundQueue()
        {
            return PerformThreadSafeInboundQueueAction(queue => queue.ToList());
        }

        public IList<T> GetInboundQueueAsCopy()
        {
            return GetInboundQueue();
        }

        /// <summary>
        /// Same snapshot as GetInboundQueue, but typed as a list of MobileEntity.
        /// </summary>
        public IList<MobileEntity> GetInboundQueueCopy()
        {
            return new List<MobileEntity>(
                (PerformThreadSafeInboundQueueAction(queue => queue.ToArray())));
        }

        /// <summary>
        /// Finds the first queued entity with this id; returns null when none is found unless
        /// throwExceptionIfAbsent is set.
        /// </summary>
        public T GetDownloadEntityById(int id, bool throwExceptionIfAbsent)
        {
            var entity = PerformThreadSafeDownloadQueueAction(queue => queue.FirstOrDefault(de => de.GetId() == id));

            if (entity == null && throwExceptionIfAbsent)
            {
                throw new Exception("Could not find entity with id " + id + " in download queue");
            }

            return entity;
        }

        public T GetInboundEntityById(int id, bool throwExceptionIfAbsent)
        {
            var entity = PerformThreadSafeInboundQueueAction(queue => queue.FirstOrDefault(ie => ie.GetId() == id));

            if (entity == null && throwExceptionIfAbsent)
            {
                throw new Exception("Could not find entity with id " + id + " in inbound queue");
            }

            return entity;
        }

        /// <summary>
        /// Returns every inbound entity whose id is among ids, in queue order; passing no ids gives
        /// an empty list.
        /// </summary>
        public IList<T> GetInboundEntities(params int[] ids)
        {
            return PerformThreadSafeInboundQueueAction(queue => queue.Where(p => ids.Contains(p.GetId())).ToList());
        }

        /// <summary>
        /// Same lookup as GetInboundEntityById; only the list is copied, and the entity returned is
        /// the queued object itself.
        /// </summary>
        public T GetInboundEntityByIdAsCopy(int id, bool throwExceptionIfAbsent)
        {
            var entity = PerformThreadSafeInboundQueueAction(queue => queue.ToList().FirstOrDefault(ie => ie.GetId() == id));

            if (entity == null && throwExceptionIfAbsent)
            {
                throw new Exception("Could not find entity with id " + id + " in inbound queue");
            }

            return entity;
        }

        /// <summary>
        /// Expects the download queue to exist; LoadPersistentData creates it, and downloads create
        /// it on demand.
        /// </summary>
        protected void AddToDownloadQueue(T entity)
        {
            downloadQueue.Add(entity);
        }

        /// <summary>
        /// Replaces same-id entries in memory first, except for HardwareLiftEventEntity instances,
        /// which are appended alongside existing entries. Saves only entities whose Persist()
        /// returns true, then appends all of them.
        /// </summary>
        public void AddToInboundQueue(IList<T> entities)
        {
            var nonLiftEntities = entities.Where(p => !(p is HardwareLiftEventEntity)).ToList();

            RemoveItemsFromInboundQueueById(nonLiftEntities);

            var persistedEntities = entities.Where(p => p.Persist()).ToList();

            DataManager.SaveItems(InboundQueueIdentifier, persistedEntities);

            foreach (var entity in entities)
            {
                inboundQueue.Add(entity);
            }
        }

        /// <summary>
        /// Replaces an existing entry with the same id at its old position, keeping queue order;
        /// e.g. [A(1), B(2), C(3)] receiving B'(2) becomes [A, B', C]. An entity with a new id, or
        /// a HardwareLiftEventEntity, is appended. Storage is written only when Persist() returns
        /// true.
        /// </summary>
        public void AddToInboundQueue(T entity)
        {
            var foundQueuedEntityInMemory = false;
            var index = -1;

            if (entity.GetType() != typeof(HardwareLiftEventEntity))
            {
                var existingQueuedInboundEntity = GetInboundEntityById(entity.GetId(), false); 
               
                // The index is read before removal; IndexOf(null) gives -1 when no entry matches,
                // which leads to an append.
                index = inboundQueue.IndexOf(existingQueuedInboundEntity);
                // Removes from memory only, leaving the stored copy to the save below.
                foundQueuedEntityInMemory = RemoveFromInboundQueueById(entity.GetId(), false);
            }

            if (entity.Persist())
            {
                DataManager.SaveItem(InboundQueueIdentifier, entity);
            }

            if (index >= 0 && foundQueuedEntityInMemory)
            {
                inboundQueue.Insert(index, entity);
            }
            else
            {
                inboundQueue.Add(entity);
            }
        }

        protected void RemoveFromDownloadQueue(T entity)
        {
            downloadQueue.Remove(entity);
        }

        public void ClearDownloadQueue()
        {
            downloadQueue.Clear();
        }
        
        /// <summary>
        /// Storage is touched only when the entity is found in memory.
        /// </summary>
        public void RemoveFromInboundQueue(T entity)
        {
            if (inboundQueue.Contains(entity))
            {
                inboundQueue.Remove(entity);
                DataManager.DeleteItem(InboundQueueIdentifier, entity);

            }
        }

        /// <summary>
        /// Deletes every given entity from storage, even one that was not in memory.
        /// </summary>
        public void RemoveFromInboundQueue(IList<T> entities)
        {
            foreach (var e in entities)
            {
                inboundQueue.Remove(e);
            }

            DataManager.DeleteItems(InboundQueueIdentifier, entities);
        }

        /// <summary>
        /// Remove from in memory
        /// </summary>
        public bool RemoveFromMemoryQueue(T entity)
        {
            return RemoveFromInboundQueueById(entity.GetId(), false);
        }

        /// <summary>
        /// Loops because the queue can hold several entries with one id; each pass removes the
        /// first match, and the result is true if at least one was removed. With removeFromDb
        /// false, storage is left unchanged.
        /// </summary>
        public bool RemoveFromInboundQueueById(int id, bool removeFromDb = true)
        {
            var queuedEntity = GetInboundEntityById(id, false);

            var removed = false;

            while (queuedEntity != null)
            {
                if (removeFromDb)
                {
                    RemoveFromInboundQueue(queuedEntity);
                }
                else
                {
                    inboundQueue.Remove(queuedEntity);
                }
                queuedEntity = GetInboundEntityById(id, false);
                removed = true;
            }

            return removed;
        }

        /// <summary>
        /// Clear the inbound queue
        /// </summary>
        public void ClearInboundQueue()
        {
            inboundQueue.Clear();
            DataManager.DeleteList<T>(InboundQueueIdentifier);
        }
      
        /// <summary>
        /// The id is stored as both key and value in the per-type notify list.
        /// </summary>
        protected void AddToNotifyQueue(T entity)
        {
            NotifyQueue.Add(entity.GetId());
            DataManager.SaveItem(NotifyQueueIdentifier, typeof(T).Name, entity.GetId(), entity.GetId());
        }

        /// <summary>
        /// Removal from the list drops only the first occurrence of the id.
        /// </summary>
        public void RemoveFromNotifyQueue(T entity)
        {
            //remove the id from the queue and the database
            NotifyQueue.Remove(entity.GetId());
            DataManager.DeleteItem<T>(NotifyQueueIdentifier, entity);
        }

        protected void MoveFromDownloadToInbound(T entity)
        {
            RemoveFromDownloadQueue(entity);
            AddToInboundQueue(entity);
        }

        /// <summary>
        /// Moves the whole download queue into the inbound queue, then raises InboundSyncComplete
        /// with an inbound snapshot and the moved entities.
        /// </summary>
        public virtual void MoveDownloadQueueToInboundQueue()
        {
            lock (this)
            {
                var newInboundEntities = new List<T>();

                if (downloadQueue.Count > 0)
                {
                    var temporaryDownloadQueue = PerformThreadSafeDownloadQueueAction(queue => queue.ToList()); //create a copy incase the sync collection locks while adding the items to local db

                    // A single-file store saves the batch in one call, decided for all entities by
                    // the first entity's Persist(), and appends without replacing same-id entries.
                    // Other stores go through AddToInboundQueue, which replaces them.
                    if (DataManager is SingleFileLocalDataManager)
                    {
                        if (downloadQueue[0].Persist())
                        {
                            (DataManager as SingleFileLocalDataManager).SaveItemCollection<T>(InboundQueueIdentifier, temporaryDownloadQueue);
                        }

                        foreach (var entity in temporaryDownloadQueue)
                        {
                            inboundQueue.Add(entity);
                            newInboundEntities.Add(entity);
                        }
                    }
                    else
                    {
                        AddToInboundQueue(temporaryDownloadQueue);
                        newInboundEntities.AddRange(temporaryDownloadQueue);
                    }
                }

                // Runs even when the queue was empty, so the event below still fires, with no new
                // entities.
                ClearDownloadQueue();

                var existingInboundEntities = PerformThreadSafeInboundQueueAction(queue => queue.ToList()); //use ToList to deep copy the collection after values are added

                //fire off the event
                OnInboundSyncComplete(
                    this,
                    new SyncCompleteEventArgs<T>(
                        SyncCompleteEventArgs<T>.QueueTypeEnum.Inbound,
                        existingInboundEntities, newInboundEntities, null, null));
            }
        }

        /// <summary>
        /// Removes same-id entries from memory only; storage is left to the caller's save.
        /// </summary>
        protected void RemoveItemsFromInboundQueueById(IList<T> items)
        {
            IList<T> removedEntities = new List<T>();
            foreach (T e in items)
            {
                if (RemoveFromInboundQueueById(e.GetId(), false))
                {
                    removedEntities.Add(e);
                }
            }
        }

        /// <summary>
        /// Rebuilds in-memory state from storage: the inbound queue and notify ids are reloaded,
        /// and the download queue starts empty. Other queue methods dereference these fields, so
        /// this must run before them.
        /// </summary>
        protected override void LoadPersistentData()
        {
            Broadcast(new NotificationMessage(String.Format(Resources.strings.LoadingInboundData, typeof(T).Name)));
            inboundQueue = new SynchronizedCollection<T>(new object(), DataManager.GetList<T>(InboundQueueIdentifier));

            downloadQueue = new SynchronizedCollection<T>(new object());

            NotifyQueue = DataManager.GetList<int>(NotifyQueueIdentifier, typeof(T));

            OnInboundDataLoaded(this, new EventArgs());
        }

        /// <summary>
        /// Runs the callback while holding the queue's SyncRoot, the object SynchronizedCollection
        /// locks for each Add or Remove, so enumerations such as ToList or FirstOrDefault see a
        /// consistent queue. A null callback gives null.
        /// </summary>
        T PerformThreadSafeInboundQueueAction(Func<SynchronizedCollection<T>, T> callback)
        {
            T result;

            lock (inboundQueue.SyncRoot)
            {
                result = callback == null ? null : callback(inboundQueue);
            }

            return result;
        }

        IList<T> PerformThreadSafeInboundQueueAction(Func<SynchronizedCollection<T>, IList<T>> callback)
        {
            IList<T> result;

            lock (inboundQueue.SyncRoot)
            {
                result = callback == null ? null : callback(inboundQueue);
            }

            return result;
        }

        /// <summary>
        /// Same locking pattern, applied to the download queue.
        /// </summary>
        T PerformThreadSafeDownloadQueueAction(Func<SynchronizedCollection<T>, T> callback)
        {
            T result;

            lock (downloadQueue.SyncRoot)
            {
                result = callback == null ? null : callback(downloadQueue);
            }

            return result;
        }

        IList<T> PerformThreadSafeDownloadQueueAction(Func<SynchronizedCollection<T>, IList<T>> callback)
        {
            IList<T> result;

            lock (downloadQueue.SyncRoot)
            {
                result = callback == null ? null : callback(downloadQueue);
            }

            return result;
        }
    }
}
