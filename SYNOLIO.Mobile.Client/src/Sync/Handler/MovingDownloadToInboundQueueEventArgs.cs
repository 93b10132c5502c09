/*
 * Carries copies of the download queue as NewInboundEntities and of the inbound queue as
 * ExistingInboundEntities to MovingDownloadQueueToInboundQueue subscribers, which may set Handled
 * to take over the move.
 */
using SYNOLIO.Mobile.Entity;
using System.Collections.Generic;

namespace SYNOLIO.Mobile.Client.Sync.Handler
{
    public class MovingDownloadToInboundQueueEventArgs<T> : EntityHandlerEventArgs where T : IMobileEntity 
    {
        public IList<T> NewInboundEntities { get; private set; }
        public IList<T> ExistingInboundEntities { get; private set; }

        public MovingDownloadToInboundQueueEventArgs(IList<T> downloadQueue, IList<T> inboundQueue)
        {
            NewInboundEntities = downloadQueue;
            ExistingInboundEntities = inboundQueue;
        }
    }
}
