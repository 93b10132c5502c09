/*
 * Typed outbound queues for T: add to and remove from outbound, move entities between outbound and
 * outbound error, and optionally attach a child handler.
 */
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.Client.Sync.Handler
{
    public interface IOutboundEntityHandler<T> : IOutboundEntityHandler, IEntityHandler, IEntityHandler<T> where T : IMobileEntity
    {
        IList<T> GetOutboundQueue();

        IList<T> GetSentQueue();

        IList<T> GetOutboundErrorQueue();

        /// <summary>
        /// IInboundEntityHandler&lt;T&gt; declares the same GetNextId(). A class can satisfy both
        /// with one method, but a call through an interface that inherits both, such as
        /// ITwoWayEntityHandler&lt;T&gt;, needs a cast to one base.
        /// </summary>
        int GetNextId();

        void AddToOutboundQueue(T entity);

        void MoveFromOutboundToOutboundError(T entity);

        void MoveFromOutboundErrorToOutbound(T entity);

        void RemoveFromOutboundQueue(T entity);
        /// <summary>
        /// The child handler must work on the same T.
        /// </summary>
        void InitiateChildOutboundHandler(IChildOutboundEntityHnadler<T> childOutboundEntityHandler);
        void AddToOutboundErrorQueue(T entity);
    }
}
