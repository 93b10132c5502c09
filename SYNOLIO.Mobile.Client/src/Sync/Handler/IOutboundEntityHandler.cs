/*
 * Untyped outbound view: copies of the outbound, sent and error queues as MobileEntity lists, a
 * call to clear the sent queue, and an event for new errors.
 */
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.Client.Sync.Handler
{
    public interface IOutboundEntityHandler : IEntityHandler
    {
        event EventHandler<EntityEventArgs> NewOutboundError;
        IList<MobileEntity> GetOutboundQueueCopy();
        IList<MobileEntity> GetSentQueueCopy();
        IList<MobileEntity> GetOutboundErrorQueueCopy();
        void ClearSentQueue();

        /// <summary>
        /// Its signature matches the handler type of ISyncController.RequestToSendOutbound, so it
        /// can subscribe to that event directly.
        /// </summary>
        void OnRequestToSendOutbound(object sender, RequestOutboundEventArgs<MobileEntity> e);
    }
}
