/*
 * Hands out per-entity-type sync handlers and routes entity reads, saves, posts and deletes to the
 * right handler queue. Handlers come from the sync manager and are cached in a map keyed by the
 * entity type each one handles. Every typed lookup first rebuilds that map if the sync manager
 * started after the last rebuild, then narrows the handler to the inbound, outbound, two-way or
 * status-aware interface the operation needs, throwing if the handler lacks it. Most public
 * operations choose the queue from the entity's sync type, while the untyped GetAll and the
 * mailbox methods read the sync manager directly instead of the cache.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client.Sync;
using SYNOLIO.Mobile.Client.Sync.Handler;
using SYNOLIO.Mobile.Client.Utils;
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.Client
{
    public class MobileEntityManager : Broadcaster, IMobileEntityManager
    {
        /// <summary>
        /// Supplies the handler list, the start time that triggers a map rebuild, and the outbox
        /// and sentbox copies.
        /// </summary>
        private readonly ISyncManager syncManager;

        /// <summary>
        /// Time of the last rebuild; starting at DateTime.MinValue makes the first lookup rebuild
        /// whenever the sync manager's LastStartTime is later than that.
        /// </summary>
        private DateTime initialisedTime = DateTime.MinValue;
        /// <summary>
        /// Maps each handled entity type to one handler; Initialise swaps in a fresh dictionary on
        /// every rebuild.
        /// </summary>
        private Dictionary<Type, IEntityHandler> typeHandlers = new Dictionary<Type, IEntityHandler>();
        /// <summary>
        /// Held by each lookup across the rebuild check, any rebuild and the read of the map, so no
        /// lookup reads a map that another thread is still rebuilding.
        /// </summary>
        private readonly object lookupLock = new object();

        /// <summary>
        /// No handlers are loaded here; the map stays empty until the first lookup triggers
        /// Initialise.
        /// </summary>
        public MobileEntityManager(IBroadcastController broadcastController, ISyncManager syncManager) : base(broadcastController)
        {
            this.syncManager = syncManager;
        }

        /// <summary>
        /// Called only from GetEntityHandler under lookupLock. The time is stamped before loading,
        /// so if a handler throws, the error is broadcast rather than rethrown and the map keeps
        /// the handlers added before it. No new rebuild then happens until LastStartTime moves past
        /// this stamp.
        /// </summary>
        private void Initialise(IList<IEntityHandler> entityHandlers)
        {
            try
            {
                initialisedTime = DateTime.Now;
                lock (typeHandlers)
               {
                   typeHandlers = new Dictionary<Type, IEntityHandler>();
               }
               foreach (var handler in entityHandlers)
               {
                   AddHandler(handler);
               }
            }
            catch (Exception e)
            {
                BroadcastController.BroadcastMessage(new NotificationMessage(e));
            }
        }

        /// <summary>
        /// Keys by the handler's handled type; if that type is already mapped, the new handler is
        /// dropped without error, so the first one registered wins. Any exception, including one
        /// from GetHandledType, is rethrown wrapped with the handler's class name.
        /// </summary>
        public void AddHandler(IEntityHandler handler)
        {
            try
            {
                lock (typeHandlers)
                {
                    if (!typeHandlers.ContainsKey(handler.GetHandledType()))
                    {
                        typeHandlers.Add(handler.GetHandledType(), handler);
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception($"There is a problem with the {typeof(IEntityHandler).FullName} {handler.GetType().FullName} that makes it incompatible with {typeof(MobileEntityManager).FullName}", e);
            }
        }

        /// <summary>
        /// Removes by handled type, not by instance, so whichever handler is mapped to that type
        /// goes, even if it is a different object; an unmapped type is a no-op.
        /// </summary>
        public void RemoveHandler(IEntityHandler handler)
        {
            try
            {
                lock (typeHandlers)
                {
                    if (typeHandlers.ContainsKey(handler.GetHandledType()))
                    {
                        typeHandlers.Remove(handler.GetHandledType());
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception($"Error removing handler {typeof(IEntityHandler).FullName} for type {handler.GetType().FullName}", e);
            }
        }

        /// <summary>
        /// Matches the handler's exact runtime class, not the entity type it handles, so a subclass
        /// of handlerType does not count.
        /// </summary>
        public bool ContainsHandlerOfType(Type handlerType)
        {
            return typeHandlers.Any(x => x.Value.GetType() == handlerType);
        }

        /// <summary>
        /// The rebuild runs before the checks so that a lookup after a new sync start sees that
        /// start's handler list. Throws ArgumentException when the type is not an IMobileEntity,
        /// and a plain Exception when no handler, or a null one, is mapped to it.
        /// </summary>
        private IEntityHandler GetEntityHandler(Type mobileEntityType)
        {
            lock (lookupLock)
            {
                if (initialisedTime < syncManager.LastStartTime)
                {
                    Initialise(syncManager.GetEntityHandlers());
                }
                if (!typeof(IMobileEntity).IsAssignableFrom(mobileEntityType))
                {
                    throw new ArgumentException($"The type {mobileEntityType.FullName} is not a {typeof(IMobileEntity).FullName}");
                }
                if (!typeHandlers.ContainsKey(mobileEntityType))
                {
                    throw new Exception($"Could not find {typeof(IEntityHandler).FullName} registered for entity type {mobileEntityType.FullName}");
                }
                var entityHandler = typeHandlers[mobileEntityType];
                if (entityHandler == null)
                {
                    throw new Exception($"Cannot return {mobileEntityType.FullName} entities from handlers that are not of type {typeof(IEntityHandler).FullName}");
                }
                return entityHandler;
            }
        }

        /// <summary>
        /// Adds a check that the mapped handler implements the generic interface for T; the typed
        /// lookups below build on this one.
        /// </summary>
        private IEntityHandler<T> GetEntityHandler<T>() where T : IMobileEntity, new()
        {
            var mobileEntityType = typeof(T);
            var entityHandler = GetEntityHandler(mobileEntityType);
            if (!(entityHandler is IEntityHandler<T>))
            {
                throw new Exception($"Cannot return {mobileEntityType.FullName} entities from handlers that are not of type {typeof(IEntityHandler<T>).FullName}");
            }
            return (IEntityHandler<T>)entityHandler;
        }

        /// <summary>
        /// Each narrowing lookup below fetches the mapped handler and throws a plain Exception
        /// naming the missing interface when the handler does not implement it. For example, a type
        /// registered with only an outbound handler fails any inbound call.
        /// </summary>
        private IInboundEntityHandler GetInboundEntityHandler(Type mobileEntityType)
        {
            var entityHandler = GetEntityHandler(mobileEntityType);
            if (!(entityHandler is IInboundEntityHandler))
            {
                throw new Exception($"No {typeof(IInboundEntityHandler).FullName} registered for entity type {mobileEntityType.FullName}");
            }
            return (IInboundEntityHandler)entityHandler;
        }

        public IInboundEntityHandler<T> GetInboundEntityHandler<T>() where T : IMobileEntity, new()
        {
            var entityHandler = GetEntityHandler<T>();
            if (!(entityHandler is IInboundEntityHandler<T>))
            {
                throw new Exception($"No {typeof(IInboundEntityHandler<T>).FullName} registered for entity type {typeof(T).FullName}");
            }
            return (IInboundEntityHandler<T>)entityHandler;
        }

        private IOutboundEntityHandler GetOutboundEntityHandler(Type mobileEntityType)
        {
            var entityHandler = GetEntityHandler(mobileEntityType);
            if (!(entityHandler is IOutboundEntityHandler))
            {
                throw new Exception($"No {typeof(IOutboundEntityHandler).FullName} registered for entity type {mobileEntityType.FullName}");
            }
            return (IOutboundEntityHandler)entityHandler;
        }

        private IOutboundEntityHandler<T> GetOutboundEntityHandler<T>() where T : IMobileEntity, new()
        {
            var entityHandler = GetEntityHandler<T>();
            if (!(entityHandler is IOutboundEntityHandler<T>))
            {
                throw new Exception($"No {typeof(IOutboundEntityHandler<T>).FullName} registered for entity type {typeof(T).FullName}");
            }
            return (IOutboundEntityHandler<T>)entityHandler;
        }

        private ITwoWayEntityHandler<T> GetTwoWayEntityHandler<T>() where T : IMobileEntity, new()
        {
            var entityHandler = GetEntityHandler<T>();
            if (!(entityHandler is ITwoWayEntityHandler<T>))
            {
                throw new Exception($"No {typeof(ITwoWayEntityHandler<T>).FullName} registered for entity type {typeof(T).FullName}");
            }
            return (ITwoWayEntityHandler<T>)entityHandler;
        }

        private IStatusAwareTwoWayEntityHandler GetStatusAwareTwoWayEntityHandler(Type mobileEntityType)
        {
            var entityHandler = GetEntityHandler(mobileEntityType);
            if (!(entityHandler is IStatusAwareTwoWayEntityHandler))
            {
                throw new Exception($"No {typeof(IStatusAwareTwoWayEntityHandler).FullName} registered for entity type {mobileEntityType.FullName}");
            }
            return (IStatusAwareTwoWayEntityHandler)entityHandler;
        }

        /// <summary>
        /// Unlike the other lookups, this one needs the concrete
        /// StatusAwareTwoWayEntityHandler&lt;T&gt; class; a handler that only implements the
        /// status-aware interface is rejected.
        /// </summary>
        private StatusAwareTwoWayEntityHandler<T> GetStatusAwareTwoWayEntityHandler<T>() where T : StatusAwareMobileEntity, new()
        {
            var entityHandler = GetEntityHandler<T>();
            if (!(entityHandler is StatusAwareTwoWayEntityHandler<T>))
            {
                throw new Exception($"No {typeof(StatusAwareTwoWayEntityHandler<T>).FullName} registered for entity type {typeof(T).FullName}");
            }
            return (StatusAwareTwoWayEntityHandler<T>)entityHandler;
        }

        /// <summary>
        /// Reads straight from the sync manager's handler list, not the cached map, and gathers
        /// copies of the queues. A null entityType takes every handler and a null queueType takes
        /// every queue; InboundAndOutbound takes the inbound and outbound queues, as GetAll<T> does.
        /// </summary>
        public IList<IMobileEntity> GetAll(Type entityType=null, EntityQueue? queueType = null)
        {
            var responseList = new List<IMobileEntity>();
            foreach (var entityHandler in syncManager.GetEntityHandlers())
            {
                // The filter compares types exactly, so a handler for a subtype or base type of
                // entityType is skipped.
                if (entityType != null && entityHandler.GetHandledType() != entityType)
                {
                    continue;
                }
                // A handler implementing both the inbound and outbound interfaces passes both
                // checks and contributes to both blocks.
                if (entityHandler is IInboundEntityHandler)
                {
                    var inboundEntityHandler = entityHandler as IInboundEntityHandler;
                    if (!queueType.HasValue || queueType == EntityQueue.Inbound || queueType == EntityQueue.InboundAndOutbound)
                    {
                        responseList.AddRange(inboundEntityHandler.GetInboundQueueCopy());
                    }
                }
                if (entityHandler is IOutboundEntityHandler)
                {
                    var outboundEntityHandler = entityHandler as IOutboundEntityHandler;
                    if (!queueType.HasValue || queueType == EntityQueue.Outbound || queueType == EntityQueue.InboundAndOutbound)
                    {
                        responseList.AddRange(outboundEntityHandler.GetOutboundQueueCopy());
                    }
                    // Sent and OutboundError are returned only for a null queueType or that exact
                    // value; InboundAndOutbound leaves them out. With queueType null, a two-way
                    // handler adds its inbound, outbound, sent and error queues in that order.
                    if (!queueType.HasValue || queueType == EntityQueue.Sent)
                    {
                        responseList.AddRange(outboundEntityHandler.GetSentQueueCopy());
                    }
                    if (!queueType.HasValue || queueType == EntityQueue.OutboundError)
                    {
                        responseList.AddRange(outboundEntityHandler.GetOutboundErrorQueueCopy());
                    }
                }
            }
            return responseList;
        }

        /// <summary>
        /// Reads the handlers' own queue objects rather than the copy methods the untyped GetAll
        /// uses. Only Inbound, Outbound, Sent and InboundAndOutbound are handled; any other value,
        /// such as OutboundError, yields an empty list.
        /// </summary>
        public IList<T> GetAll<T>(EntityQueue entityQueue = EntityQueue.Inbound) where T : IMobileEntity, new()
        {
            var items = new List<T>();
            if (entityQueue == EntityQueue.Inbound)
            {
                GetInboundEntityHandler<T>().GetInboundQueue().AppendItemsToList(items);
            }
            else if (entityQueue == EntityQueue.Outbound)
            {
                GetOutboundEntityHandler<T>().GetOutboundQueue().AppendItemsToList(items);
            }
            else if (entityQueue == EntityQueue.Sent)
            {
                GetOutboundEntityHandler<T>().GetSentQueue().AppendItemsToList(items);
            }
            else if (entityQueue == EntityQueue.InboundAndOutbound)
            {
                // Inbound items are appended before outbound ones.
                GetInboundEntityHandler<T>().GetInboundQueue().AppendItemsToList(items);
                GetOutboundEntityHandler<T>().GetOutboundQueue().AppendItemsToList(items);
            }
            if (items == null)
            {
                items = new List<T>();
            }
            return items;
        }

        public IList<T> GetAllAsCopy<T>() where T : IMobileEntity, new()
        {
            // Only the inbound queue is read, through the handler's copy method.
            IList<T> items = GetInboundEntityHandler<T>().GetInboundQueueAsCopy();
            if (items == null)
            {
                items = new List<T>();
            }
            return items;
        }

        public T GetById<T>(int id, bool throwExceptionIfAbsent) where T : IMobileEntity, new()
        {
            // throwExceptionIfAbsent is passed straight to the handler, which decides what a
            // missing id does.
            return GetInboundEntityHandler<T>().GetInboundEntityById(id, throwExceptionIfAbsent);
        }

        public T GetByIdAsCopy<T>(int id, bool throwExceptionIfAbsent) where T : IMobileEntity, new()
        {
            // Makes the same handler call as GetById.
            return GetInboundEntityHandler<T>().GetInboundEntityById(id, throwExceptionIfAbsent);
        }

        public IList<T> GetByParentTemplate<T>(IMobileEntity parentEntity) where T : IChildMobileEntity, new()
        {
            // A child matches when its ParentId equals the parent's GetId value. ToArray returns a
            // fixed-size array, so calling Add or Remove on the result throws
            // NotSupportedException.
            return GetAll<T>(EntityQueue.Inbound).Where(e => e.ParentId == parentEntity.GetId()).ToArray();
        }

        public IList<T> GetByParentTemplateAsCopy<T>(IMobileEntity parentEntity) where T : IChildMobileEntity, new()
        {
            return GetAllAsCopy<T>().Where(e => e.ParentId == parentEntity.GetId()).ToArray();
        }

        /// <summary>
        /// The flag picks exactly one queue: true removes from the outbound queue only, false from
        /// the inbound queue only, and the sent and error queues are never touched. An empty list
        /// still performs the handler lookup and its checks.
        /// </summary>
        public void Delete<T>(List<T> entities, bool deleteFromOutBound) where T : IMobileEntity, new()
        {
            if (deleteFromOutBound)
            {
                var outboundEntityHandler = GetOutboundEntityHandler<T>();
                foreach(var entity in entities)
                {
                    outboundEntityHandler.RemoveFromOutboundQueue(entity);
                }
            }
            else
            {
                var inboundEntityHandler = GetInboundEntityHandler<T>();
                foreach (var entity in entities)
                {
                    inboundEntityHandler.RemoveFromInboundQueue(entity);
                }
            }
        }

        public void Save<T>(T entity) where T : IMobileEntity, new()
        {
            var inboundEntityHandler = GetInboundEntityHandler<T>();
            // An id of 0 marks an entity with no id yet, and it takes the inbound handler's next
            // id before being queued; any other id, say 7, is kept as is.
            if (entity.GetId() == 0)
            {
                int nextId = inboundEntityHandler.GetNextId();
                entity.SetId(nextId);
            }
            inboundEntityHandler.AddToInboundQueue(entity);
        }

        /// <summary>
        /// Complete and Reject both need the concrete StatusAwareTwoWayEntityHandler&lt;T&gt; for T
        /// and pass the entity straight to it.
        /// </summary>
        public void Complete<T>(T entity) where T : StatusAwareMobileEntity, new()
        {
            GetStatusAwareTwoWayEntityHandler<T>().Complete(entity);
        }

        public void Reject<T>(T entity) where T : StatusAwareMobileEntity, new()
        {
            GetStatusAwareTwoWayEntityHandler<T>().Reject(entity);
        }

        public void Post<T>(T entity) where T : IMobileEntity, new()
        {
            // Status-aware entities are refused here because they leave through Complete or
            // Reject.
            if (entity is StatusAwareMobileEntity)
            {
                throw new Exception($"Attempt to Post {entity.GetType().FullName} entity with {typeof(MobileEntityManager).FullName} which is of type {typeof(StatusAwareMobileEntity).FullName}. Entities of this type must be Completed or Rejected rather than Posted.");
            }
            var syncType = entity.GetSyncType();
            switch (syncType)
            {
                // Outbound entities with id 0 get the outbound handler's next id before queueing.
                // Two-way entities are handed whole to the handler's Post, and Inbound or any
                // other sync type throws ArgumentException.
                case SyncTypeEnum.Outbound:
                    var outboundEntityHandler = GetOutboundEntityHandler<T>();
                    if (entity.GetId() == 0)
                    {
                        int nextId = outboundEntityHandler.GetNextId();
                        entity.SetId(nextId);
                    }
                    outboundEntityHandler.AddToOutboundQueue(entity);
                    break;
                case SyncTypeEnum.TwoWay:
                    var twoWayEntityHandler = GetTwoWayEntityHandler<T>();
                    twoWayEntityHandler.Post(entity);
                    break;
                default:
                    throw new ArgumentException("Entity must have an Outbound Sync Type to be Posted!");
            }
        }

        public void PostCopy<T>(T entity) where T : IMobileEntity, new()
        {
            if (entity is StatusAwareMobileEntity)
            {
                throw new Exception($"Attempt to PostCopy {entity.GetType().FullName} entity with {typeof(MobileEntityManager).FullName} which is of type {typeof(StatusAwareMobileEntity).FullName}. Entities of this type must be Completed or Rejected rather than Posted.");
            }
            var syncType = entity.GetSyncType();
            switch (syncType)
            {
                // Unlike Post, no id is assigned here, so an entity with id 0 is queued with id 0.
                case SyncTypeEnum.Outbound:
                    var outboundEntityHandler = GetOutboundEntityHandler<T>();
                    outboundEntityHandler.AddToOutboundQueue(entity);
                    break;
                case SyncTypeEnum.TwoWay:
                    var twoWayEntityHandler = GetTwoWayEntityHandler<T>();
                    twoWayEntityHandler.PostCopy(entity);
                    break;
                default:
                    throw new ArgumentException("Entity must have an Outbound Sync Type to be Posted!");
            }
        }

        public void RetrySending<T>(T entity) where T : IMobileEntity, new()
        {
            var syncType = entity.GetSyncType();
            switch (syncType)
            {
                // Two-way entities share the outbound path, so both sync types move the entity
                // from the outbound error queue back to the outbound queue.
                case SyncTypeEnum.Outbound:
                case SyncTypeEnum.TwoWay:
                    var outboundEntityHandler = GetOutboundEntityHandler<T>();
                    outboundEntityHandler.MoveFromOutboundErrorToOutbound(entity);
                    break;
                default:
                    throw new ArgumentException("Entity must have an Outbound Sync Type to RetrySending!");
            }
        }

        /// <summary>
        /// The entity is used only for its sync type. The parameters are stored on the handler for
        /// T, so they apply to that whole type, not to this one entity.
        /// </summary>
        public void SetInboundRequestParameters<T>(T entity, string inboundRequestParameters) where T : IMobileEntity, new()
        {
            var syncType = entity.GetSyncType();
            switch (syncType)
            {
                case SyncTypeEnum.Inbound:
                case SyncTypeEnum.TwoWay:
                    var inboundEntityHandler = GetInboundEntityHandler<T>();
                    inboundEntityHandler.InboundRequestParameters = inboundRequestParameters;
                    break;
                default:
                    throw new ArgumentException("Entity must have an Inbound Sync Type to SetInboundRequestParameters!");
            }
        }
        /// <summary>
        /// When persistRequestParams is false, the handler's stored parameters only gate the call:
        /// if they are null, nothing is sent. Otherwise the stored value is cleared while the
        /// immediate request event runs with inboundRequestParameters, then set to
        /// inboundRequestParameters. After a send, the handler holds the passed value whichever way
        /// the flag was set.
        /// </summary>
        public void SendImmediateInboundRequest<T>(T entity, string inboundRequestParameters, bool persistRequestParams = false) where T : IMobileEntity, new()
        {
            var syncType = entity.GetSyncType();
            switch (syncType)
            {
                case SyncTypeEnum.Inbound:
                case SyncTypeEnum.TwoWay:
                    var inboundEntityHandler = GetInboundEntityHandler<T>();
                    if (persistRequestParams)
                    {
                        inboundEntityHandler.InboundRequestParameters = inboundRequestParameters;
                    }
                    if (inboundEntityHandler.InboundRequestParameters == null)
                    {
                        return;
                    }
                    inboundEntityHandler.InboundRequestParameters = null;
                    inboundEntityHandler.OnRequestToRequestInbound(this, new RequestInboundEventArgs(inboundRequestParameters, true));
                    inboundEntityHandler.InboundRequestParameters = inboundRequestParameters;
                    break;
                default:
                    throw new ArgumentException("Entity must have an Inbound Sync Type to SendImmediateInboundRequest!");
            }
        }

        /// <summary>
        /// Assigns the next id when the entity has id 0, adds it to the outbound queue, then raises
        /// the send request on the handler.
        /// </summary>
        public void SendImmediateOutboundRequest<T>(T entity) where T : IMobileEntity, new()
        {
            var syncType = entity.GetSyncType();
            switch (syncType)
            {
                case SyncTypeEnum.Outbound:
                case SyncTypeEnum.TwoWay:
                    var outboundEntityHandler = GetOutboundEntityHandler<T>();
                    if (entity.GetId() == 0)
                    {
                        entity.SetId(outboundEntityHandler.GetNextId());
                    }
                    GetOutboundEntityHandler<T>().AddToOutboundQueue(entity);
                    GetOutboundEntityHandler<T>().OnRequestToSendOutbound(this, new RequestOutboundEventArgs<MobileEntity>((entity as MobileEntity)));
                    break;
                default:
                    throw new ArgumentException("Entity must have an Inbound Sync Type to SendImmediateInboundRequest!");
            }
        }

        /// <summary>
        /// Both mailbox views read copies from the sync manager, not from the handler map.
        /// </summary>
        public IList<MailboxEntry> GetOutboxEntries()
        {
            return GetMailboxEntries(syncManager.GetOutboxCopy());
        }

        public IList<MailboxEntry> GetSentboxEntries()
        {
            return GetMailboxEntries(syncManager.GetSentboxCopy());
        }

        /// <summary>
        /// A null or empty list gives an empty result. Each entry becomes the short name of its
        /// runtime class plus its own description.
        /// </summary>
        private IList<MailboxEntry> GetMailboxEntries(IList<MobileEntity> entries)
        {
            var results = new List<MailboxEntry>();
            if (entries!=null && entries.Count>0)
            {
                foreach(var entry in entries)
                {
                    results.Add(new MailboxEntry(entry.GetType().Name, entry.GetDescription()));
                }
            }
            return results;
        }

        /// <summary>
        /// Entities are resent one at a time, so an exception stops the loop with the earlier ones
        /// already queued.
        /// </summary>
        public void ReSend<T>(IList<T> entities) where T : IMobileEntity, new()
        {
            foreach(var entity in entities)
            {
                ReSend(entity);
            }
        }
        
        /// <summary>
        /// Adds the entity to the outbound queue as it is: no id is assigned and its sync type is
        /// not checked, though the lookup still requires an outbound handler for T.
        /// </summary>
        public void ReSend<T>(T entity) where T : IMobileEntity, new()
        {
            var outboundEntityHandler = GetOutboundEntityHandler<T>();
            outboundEntityHandler.AddToOutboundQueue(entity);
        }
    }
}
