/*
 * Reads, saves, posts, completes, rejects and deletes mobile entities, and resends entities or
 * sends their requests immediately. It also lists outbox and sentbox entries and holds the entity
 * handlers it works with. Every generic member requires a parameterless constructor, and "AsCopy"
 * variants stand beside the direct getters.
 */
using System;
using System.Collections.Generic;
using SYNOLIO.Mobile.Client.Sync;
using SYNOLIO.Mobile.Client.Sync.Handler;
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.Client
{
    public interface IMobileEntityManager
    {
        /// <summary>
        /// GetAll reads the Inbound queue unless another queue is named.
        /// </summary>
        IList<T> GetAll<T>(EntityQueue entityQueue = EntityQueue.Inbound) where T : IMobileEntity, new();
        IList<T> GetAllAsCopy<T>() where T : IMobileEntity, new();
        /// <summary>
        /// throwExceptionIfAbsent lets the caller choose between an exception and a default result
        /// when no entity has the id.
        /// </summary>
        T GetById<T>(int id, bool throwExceptionIfAbsent) where T : IMobileEntity, new();
        T GetByIdAsCopy<T>(int id, bool throwExceptionIfAbsent) where T : IMobileEntity, new();
        IList<T> GetByParentTemplate<T>(IMobileEntity parentEntity) where T : IChildMobileEntity, new();

        IList<T> GetByParentTemplateAsCopy<T>(IMobileEntity parentEntity) where T : IChildMobileEntity, new();
        /// <summary>
        /// Delete takes a whole list, and deleteFromOutBound selects whether the outbound side is
        /// included.
        /// </summary>
        void Delete<T>(List<T> entity, bool deleteFromOutBound) where T : IMobileEntity, new();
        void Save<T>(T entity) where T : IMobileEntity, new();
        void Post<T>(T entity) where T : IMobileEntity, new();
        void PostCopy<T>(T entity) where T : IMobileEntity, new();
        /// <summary>
        /// Reject and Complete are limited to StatusAwareMobileEntity, unlike the other members,
        /// which accept any IMobileEntity.
        /// </summary>
        void Reject<T>(T entity) where T : StatusAwareMobileEntity, new();
        void Complete<T>(T entity) where T : StatusAwareMobileEntity, new();
        void RetrySending<T>(T entity) where T : IMobileEntity, new();
        void ReSend<T>(T entity) where T : IMobileEntity, new();
        void ReSend<T>(IList<T> entities) where T : IMobileEntity, new();
        void SetInboundRequestParameters<T>(T entity, string inboundRequestParameters) where T : IMobileEntity, new();
        /// <summary>
        /// persistRequestParams defaults to false when omitted.
        /// </summary>
        void SendImmediateInboundRequest<T>(T entity, string inboundRequestParameters, bool persistRequestParams = false) where T : IMobileEntity, new();
        void SendImmediateOutboundRequest<T>(T entity) where T : IMobileEntity, new();


        IList<MailboxEntry> GetOutboxEntries();
        IList<MailboxEntry> GetSentboxEntries();
        /// <summary>
        /// Both filters default to null, and queueType is nullable, so GetAll() with no arguments
        /// has no type or queue given.
        /// </summary>
        IList<IMobileEntity> GetAll(Type entityType = null, EntityQueue? queueType = null);
        IInboundEntityHandler<T> GetInboundEntityHandler<T>() where T : IMobileEntity, new();
        void AddHandler(IEntityHandler handler);
        void RemoveHandler(IEntityHandler handler);
        bool ContainsHandlerOfType(Type handlerType);
    }
}
