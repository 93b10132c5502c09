/*
 * Contract for a handler that takes in inbound entities: copies of its inbound queue, clearing,
 * cancelling, and two methods matching the sync controller's event signatures.
 */
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.Client.Sync.Handler
{
    public interface IInboundEntityHandler : IEntityHandler
    {
        IList<MobileEntity> GetInboundQueueCopy();

        void ClearDownloadQueue();

        void Cancel();

        void OnRequestToNotifyServerOfReceived(object sender, EventArgs e);

        void OnRequestToRequestInbound(object sender, RequestInboundEventArgs e);
    }
}
