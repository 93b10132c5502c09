/*
 * Untyped status-aware handler that merges the inbound and outbound contracts and adds Complete,
 * Reject and ConfirmCancel on StatusAwareMobileEntity.
 */
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.Client.Sync.Handler
{
    public interface IStatusAwareTwoWayEntityHandler : IInboundEntityHandler, IEntityHandler, IOutboundEntityHandler
    {
        void Complete(StatusAwareMobileEntity item);

        void Reject(StatusAwareMobileEntity item);

        void ConfirmCancel(StatusAwareMobileEntity item);
    }
}
