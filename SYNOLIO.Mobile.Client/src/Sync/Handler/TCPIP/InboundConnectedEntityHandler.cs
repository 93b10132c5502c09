/*
 * Inbound handler that only takes entities given to it and never calls out. It is built with the
 * base download flag set to true. Every pull and push override throws NotImplementedException, so
 * any code path that reaches them on this handler fails.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Sync.Offline;
using SYNOLIO.Mobile.Entity;
using System;
using System.Collections.Generic;

namespace SYNOLIO.Mobile.Client.Sync.Handler.TCPIP
{
    public class InboundConnectedEntityHandler<T> : InboundEntityHandler<T>
        where T : MobileEntity, new()
    {
        public InboundConnectedEntityHandler(IBroadcastController broadcastController, ILocalDataManager localDataManager)
            : base(broadcastController, localDataManager, true)
        {
        }

        protected override IList<T> PullInboundEntities()
        {
            throw new NotImplementedException("Connected Handlers Do not pull");
        }

        public override IList<T> PullInboundEntities(object requestParameters)
        {
            throw new NotImplementedException("Connected Handlers Do not pull");
        }

        /// <summary>
        /// Notify-queue pushes throw as well, so this handler cannot send receipt notifications.
        /// </summary>
        protected override void PushNotifyQueue()
        {
            throw new NotImplementedException("Connected Handlers Do not push");
        }
    }
}
