/*
 * Typed status-aware handler over T. It does not extend the untyped
 * IStatusAwareTwoWayEntityHandler, so an implementer that needs both must list both.
 */
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.Client.Sync.Handler
{
    public interface IStatusAwareTwoWayEntityHandler<T> : IInboundEntityHandler<T>,
        IInboundEntityHandler,
        IEntityHandler,
        IEntityHandler<T>,
        IOutboundEntityHandler<T>,
        IOutboundEntityHandler
        where T : StatusAwareMobileEntity, new()
    {
        void Complete(T item);

        void Reject(T item);

        void ConfirmCancel(T item);
    }
}
