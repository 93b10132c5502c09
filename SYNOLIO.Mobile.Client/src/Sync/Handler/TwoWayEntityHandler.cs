using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Entity;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SYNOLIO.Mobile.Client.Sync.Handler
{
    /// <summary>
    /// bi directional (two way) entity handler.
    /// </summary>
    /// <typeparam name="T">the type of the mobile entity under handling</typeparam>
    public class TwoWayEntityHandler<T> : Broadcaster, ITwoWayEntityHandler<T>
        where T : MobileEntity, new()
    {
        /// <summary>
        /// Moving Download Queue To Inbound Queue event.
        /// inbound entity handler will raise the event.
        /// this handler will forward the event to the hadnler which is interested in listerning to it.
        /// </summary>
        public event EventHandler<MovingDownloadToInboundQueueEventArgs<T>> MovingDownloadQueueToInboundQueue;

        /// <summary>
        /// New Outbound Error event.
        /// outbound entity handler will raise the event.
        /// this handler will forrward the event to the hadnler which is interested in listerning to it.
        /// </summary>
        public event EventHandler<EntityEventArgs> NewOutboundError;

        /// <summary>
        /// Composes one inbound and one outbound handler behind a single two-way interface; most
        /// members below only forward to one or the other.
        /// </summary>
        public TwoWayEntityHandler(IBroadcastController broadcastController, IInboundEntityHandler<T> inboundHandler, IOutboundEntityHandler<T> outboundHandler)
            : base(broadcastController)
        {
            InboundEntityHandler = inboundHandler;
            OutboundEntityHandler = outboundHandler;

            // Re-raise the inner handlers' events with the original sender so subscribers only
            // need to attach to this handler; the lambdas keep the inner handlers referencing this
            // instance.
            inboundHandler.MovingDownloadQueueToInboundQueue += (s, args) => MovingDownloadQueueToInboundQueue?.Invoke(s, args);
            outboundHandler.NewOutboundError += (s, args) => NewOutboundError?.Invoke(s, args);
        }

        /// <summary>
        /// Gets or sets Is Working Offline
        /// </summary>
        public bool IsWorkingOffline
        {
            // Reports offline when either side is offline, while the setter always writes the same
            // value to both.
            get => InboundEntityHandler.IsWorkingOffline || OutboundEntityHandler.IsWorkingOffline;
            set
            {
                InboundEntityHandler.IsWorkingOffline = value;
                OutboundEntityHandler.IsWorkingOffline = value;
            }
        }

        /// <summary>
        /// Manual Reset Event
        /// </summary>
        public System.Threading.ManualResetEvent ManualResetEvent
        {
            // Reads only the inbound handler's event; the setter keeps both sides pointing at the
            // same instance so they wait on one signal.
            get => InboundEntityHandler.ManualResetEvent;
            set
            {
                InboundEntityHandler.ManualResetEvent = value;
                OutboundEntityHandler.ManualResetEvent = value;
            }
        }

        /// <summary>
        /// Gets or sets Inbound Entity Handler
        /// </summary>
        protected IInboundEntityHandler<T> InboundEntityHandler { get; set; }

        /// <summary>
        /// Gets or sets Outbound Entity Handler
        /// </summary>
        protected IOutboundEntityHandler<T> OutboundEntityHandler { get; set; }

        /// <summary>
        /// Handles requests to notify the server of received items
        /// </summary>
        /// <param name="sender">The sender of the event</param>
        /// <param name="e">Packaged Event Data</param>
        public void OnRequestToNotifyServerOfReceived(object sender, EventArgs e)
        {
            InboundEntityHandler.OnRequestToNotifyServerOfReceived(sender, e);
        }

        /// <summary>
        /// Gets or sets Inbound Request Parameters
        /// </summary>
        public string InboundRequestParameters { get; set; }

        #region IInboundEntityHandler
        /// <summary>
        /// Handles Sync Requests
        /// </summary>
        /// <param name="sender">The sender of the event</param>
        /// <param name="e">Packaged Event Data</param>
        public void OnRequestToRequestInbound(object sender, RequestInboundEventArgs e)
        {
            // A scheduled request that brings no parameters of its own falls back to
            // InboundRequestParameters; immediate requests and requests with parameters pass
            // through unchanged.
            if (!e.IsImmediateSyncRequest && string.IsNullOrEmpty(e.RequestParameters))
            {
                var newArgs = new RequestInboundEventArgs(InboundRequestParameters, false);
                InboundEntityHandler.OnRequestToRequestInbound(sender, newArgs);
            }
            else
            {
                InboundEntityHandler.OnRequestToRequestInbound(sender, e);
            }
        }

        /// <summary>
        /// Gets Next Id
        /// </summary>
        /// <returns>The next Id</returns>
        public int GetNextId() { return InboundEntityHandler.GetNextId(); }

        /// <summary>
        /// Queue for Downloads
        /// </summary>
        /// <returns>A list of downloaded entities</returns>
        public IList<T> GetDownloadQueue() { return InboundEntityHandler.GetDownloadQueue(); }

        /// <summary>
        /// Inbound Queue
        /// </summary>
        /// <returns>A list of inbound entities</returns>
        public IList<T> GetInboundQueue() { return InboundEntityHandler.GetInboundQueue(); }

        /// <summary>
        /// Inbound Queue as Copy
        /// </summary>
        /// <returns>A list of copied inbound entities</returns>
        public IList<T> GetInboundQueueAsCopy() { return InboundEntityHandler.GetInboundQueueAsCopy(); }

        /// <summary>
        /// Inbound Queue Copy
        /// </summary>
        /// <returns>A list of copies of inbound entities</returns>
        public IList<MobileEntity> GetInboundQueueCopy() { return InboundEntityHandler.GetInboundQueueCopy(); }

        /// <summary>
        /// Single Inbound Entity
        /// </summary>
        /// <param name="id">Specifies the id</param>
        /// <param name="throwExceptionIfAbsent">Specifies true to throw exception if id is not found, false to return null</param>
        /// <returns>An inbound entity</returns>
        public T GetInboundEntityById(int id, bool throwExceptionIfAbsent)
        {
            return InboundEntityHandler.GetInboundEntityById(id, throwExceptionIfAbsent);
        }

        /// <summary>
        /// Inbound Entities
        /// </summary>
        /// <param name="ids">Specifies the ids to get from the list</param>
        /// <returns>A list of inbound entities</returns>
        public IList<T> GetInboundEntities(params int[] ids)
        {
            return InboundEntityHandler.GetInboundEntities(ids);
        }

        /// <summary>
        /// Gets the (copied) inbound entity by given id
        /// </summary>
        public T GetInboundEntityByIdAsCopy(int id, bool throwExceptionIfAbsent)
        {
            // Searches a copy of the inbound queue, so the entity returned is not the one held in
            // the queue.
            var response = InboundEntityHandler.GetInboundQueueAsCopy().FirstOrDefault(ie => ie.GetId() == id);
            if (response == null
                && throwExceptionIfAbsent)
            {
                // Absence only throws when asked to; otherwise null is returned.
                throw new Exception("Could not find entity with id " + id + " in inbound queue");
            }

            return response;
        }

        /// <summary>
        /// Move Download to Inbound Queue
        /// </summary>
        public virtual void MoveDownloadQueueToInboundQueue()
        {
            InboundEntityHandler.MoveDownloadQueueToInboundQueue();
        }
        /// <summary>
        /// Add the entity to the inbound queue
        /// </summary>
        /// <param name="entity"></param>
        public void AddToInboundQueue(T entity)
        {
            InboundEntityHandler.AddToInboundQueue(entity);
        }
        /// <summary>
        /// Add the list of entities to the inbound queue
        /// </summary>
        /// <param name="entities"></param>
        public void AddToInboundQueue(IList<T> entities)
        {
            InboundEntityHandler.AddToInboundQueue(entities);
        }

        /// <summary>
        /// Remove entity from the queue incase of an error
        /// </summary>
        /// <param name="entity"></param>
        public void RemoveFromInboundQueue(T entity)
        {
            InboundEntityHandler.RemoveFromInboundQueue(entity);
        }     
        
        /// <summary>
        /// Remove entity from the queue incase of an error
        /// </summary>
        /// <param name="entity"></param>
        public void RemoveFromOutboundQueue(T entity)
        {
            OutboundEntityHandler.RemoveFromOutboundQueue(entity);
        }

        /// <summary>
        /// List overload of the inbound removal, forwarded unchanged.
        /// </summary>
        public void RemoveFromInboundQueue(IList<T> entities)
        {
            InboundEntityHandler.RemoveFromInboundQueue(entities);
        }

        /// <inheritdoc/>
        public bool RemoveFromMemoryQueue(T entity)
        {
            return InboundEntityHandler.RemoveFromMemoryQueue(entity);
        }

        /// <inheritdoc/>
        public void RemoveFromNotifyQueue(T entity)
        {
            InboundEntityHandler.RemoveFromNotifyQueue(entity);
        }

        /// <summary>
        /// Remove entity from the queue by id incase of an error
        /// </summary>
        /// <param name="id"></param>
        /// <param name="removeFromDb"></param>
        public bool RemoveFromInboundQueueById(int id, bool removeFromDb = true)
        {
            return InboundEntityHandler.RemoveFromInboundQueueById(id, removeFromDb);
        }

        /// <summary>
        /// Cancels a Sync
        /// </summary>
        public void Cancel()
        {
            InboundEntityHandler.Cancel();
        }

        /// <summary>
        /// Forwards clearing of the download queue to the inbound handler.
        /// </summary>
        public void ClearDownloadQueue()
        {
            InboundEntityHandler.ClearDownloadQueue();
        }

        /// <summary>
        /// Forwards the end of an inbound sync to the inbound handler.
        /// </summary>
        public void OnInboundSyncComplete(object sender, SyncCompleteEventArgs<T> e)
        {
            InboundEntityHandler.OnInboundSyncComplete(sender, e);
        }

        public Type GetHandledType() { return typeof(T); }

        /// <summary>
        /// Both sides may hold resources for the same entity, so both are asked to release them.
        /// </summary>
        public virtual void DisposeResources(T entity)
        {
            InboundEntityHandler.DisposeResources(entity);
            OutboundEntityHandler.DisposeResources(entity);
        }

        #endregion

        #region IOutboundEntityHandler
        /// <summary>
        /// OnRequestToSendOutbound
        /// </summary>
        /// <param name="sender">The sender of the event</param>
        /// <param name="e">Packaged Event Data</param>
        public void OnRequestToSendOutbound(object sender, RequestOutboundEventArgs<MobileEntity> e)
        {
            OutboundEntityHandler.OnRequestToSendOutbound(sender, e);
        }

        /// <summary>
        /// AddToOutboundQueue
        /// </summary>
        /// <param name="entity">The Entity to Add to the Outbound Queue</param>
        public virtual void AddToOutboundQueue(T entity)
        {
            OutboundEntityHandler.AddToOutboundQueue(entity);
        }

        /// <summary>
        /// Returns the Outbound Queue
        /// </summary>
        /// <returns>A list of entities from the outbound queue</returns>
        public IList<T> GetOutboundQueue()
        {
            return OutboundEntityHandler.GetOutboundQueue();
        }

        /// <summary>
        /// Return the OutboundQueue as a copoy
        /// </summary>
        /// <returns>a list of entities copies from the outbound queue </returns>
        public IList<MobileEntity> GetOutboundQueueCopy()
        {
            return OutboundEntityHandler.GetOutboundQueueCopy();
        }

        /// <summary>
        /// Returns Sent Queue
        /// </summary>
        /// <returns>A list of entities from the Sent Queue</returns>
        public IList<T> GetSentQueue()
        {
            return OutboundEntityHandler.GetSentQueue();
        }

        /// <summary>
        /// Returns Copy of Sent Queue
        /// </summary>
        /// <returns>A list of entities from the Sent Queue</returns>
        public IList<MobileEntity> GetSentQueueCopy()
        {
            return OutboundEntityHandler.GetSentQueueCopy();
        }

        /// <summary>
        /// Returns Outbound Error Queue
        /// </summary>
        /// <returns>A list of entities from the Outbound Error Queue</returns>
        public IList<T> GetOutboundErrorQueue()
        {
            return OutboundEntityHandler.GetOutboundErrorQueue();
        }

        /// <inheritdoc/>
        public IList<MobileEntity> GetOutboundErrorQueueCopy()
        {
            return OutboundEntityHandler.GetOutboundErrorQueueCopy();
        }

        /// <summary>
        /// Clears the Sent Queue
        /// </summary>
        public void ClearSentQueue()
        {
            OutboundEntityHandler.ClearSentQueue();
        }

        /// <summary>
        /// Move from outbound to outbound error queue
        /// </summary>
        /// <param name="entity"></param>
        public void MoveFromOutboundToOutboundError(T entity)
        {
            OutboundEntityHandler.MoveFromOutboundToOutboundError(entity);
        }

        /// <summary>
        /// Move from outbound error to outbound queue
        /// </summary>
        /// <param name="entity"></param>
        public void MoveFromOutboundErrorToOutbound(T entity)
        {
            OutboundEntityHandler.MoveFromOutboundErrorToOutbound(entity);
        }

        /// <summary>
        /// Move from inbound to Outbound
        /// </summary>
        /// <param name="entity"></param>
        public void MoveFromInboundToOutbound(T entity)
        {
            // Removal comes first so the entity is not held in both the inbound and outbound
            // queues at once.
            RemoveFromInboundQueue(entity);
            OutboundEntityHandler.AddToOutboundQueue(entity);
        }

        /// <inheritdoc/>
        public void AddToOutboundErrorQueue(T entity)
        {
            // Same ordering as MoveFromInboundToOutbound: the entity leaves the inbound queue
            // before it is placed in the outbound error queue.
            RemoveFromInboundQueue(entity);
            OutboundEntityHandler.AddToOutboundErrorQueue(entity);
        }

        /// <summary>
        /// Post the entity, Updates the inbound queue if already there and adds to the outbound queue
        /// </summary>
        /// <param name="entity"></param>
        public virtual void Post(T entity)
        {
            MoveFromInboundToOutbound(entity);
        }

        /// <summary>
        /// Post the entity a copy of entity which is same as from context and adds to the inbound and Outbound
        /// </summary>
        /// <param name="entity"></param>
        public virtual void PostCopy(T entity)
        {
            // Looks up by id without throwing; a null result simply means there is nothing to
            // replace.
            var old = InboundEntityHandler.GetInboundEntityById(entity.GetId(), false);
            if (old != null)
            {
                // The old instance is removed before the new one is added, so the inbound queue
                // keeps a single entry for that id.
                InboundEntityHandler.RemoveFromInboundQueue(old);
            }

            // The same instance goes into both the inbound and outbound queues, unlike Post which
            // removes it from inbound.
            InboundEntityHandler.AddToInboundQueue(entity);
            OutboundEntityHandler.AddToOutboundQueue(entity);
        }
        #endregion

        /// <summary>
        /// Pulls inbound entities
        /// </summary>
        /// <param name="requestParameters">Specifies the request parameters </param>
        public IList<T> PullInboundEntities(object requestParameters)
        {
            return InboundEntityHandler.PullInboundEntities(requestParameters);
        }

        /// <summary>
        /// Forwards the child outbound handler to the outbound side only.
        /// </summary>
        public void InitiateChildOutboundHandler(IChildOutboundEntityHnadler<T> childOutboundEntityHandler)
        {
            OutboundEntityHandler.InitiateChildOutboundHandler(childOutboundEntityHandler);
        }
    }
}
