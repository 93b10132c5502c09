/*
 * Two-way handler for T that combines the inbound and outbound contracts and adds a move from
 * inbound to outbound, plus Post and PostCopy.
 */
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.Client.Sync.Handler
{
    public interface ITwoWayEntityHandler<T> : IInboundEntityHandler<T>,
        IInboundEntityHandler,
        IEntityHandler,
        IEntityHandler<T>,
        IOutboundEntityHandler<T>,
        IOutboundEntityHandler
        where T : IMobileEntity, new()
    {
        void MoveFromInboundToOutbound(T entity);

        void Post(T entity);

        void PostCopy(T entity);
    }
}
