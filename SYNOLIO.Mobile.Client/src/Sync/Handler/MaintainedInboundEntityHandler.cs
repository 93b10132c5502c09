/*
 * Handles entities flagged as deleted before each download-to-inbound move when T implements
 * IDeletableEntity. Each deleted entity is removed from the inbound queue and storage, dropped
 * from the event's new-entity list, queued for a receipt notice if needed, and reported in a
 * broadcast.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client.Sync.Offline;
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.Client.Sync.Handler
{
    public abstract class MaintainedInboundEntityHandler<T> : InboundEntityHandler<T> where T : MobileEntity, new()
    {
        protected MaintainedInboundEntityHandler(
            IBroadcastController broadcastController, ILocalDataManager localDataManager) :
            base(broadcastController, localDataManager)
        {
            this.MovingDownloadQueueToInboundQueue += new EventHandler<MovingDownloadToInboundQueueEventArgs<T>>(OnMovingDownloadQueueToInboundQueue);
        }

        void OnMovingDownloadQueueToInboundQueue(object sender, MovingDownloadToInboundQueueEventArgs<T> e)
        {
            // The type check runs once per move, so the cast below applies only when every T is
            // deletable.
            if (typeof(IDeletableEntity).IsAssignableFrom(typeof(T)))
            {
                //find deleted items
                var deletedEntities = e.NewInboundEntities.Where(ent => ((IDeletableEntity)ent).IsDeleted).ToList();

                foreach (var deletedEntity in deletedEntities)
                {
                    // The default removeFromDb deletes every same-id entry from memory and
                    // storage.
                    RemoveFromInboundQueueById(deletedEntity.GetId());

                    // This changes only the event's copied list.
                    e.NewInboundEntities.Remove(deletedEntity);

                    if (deletedEntity.NotifyOnArrival())
                    {
                        AddToNotifyQueue(deletedEntity);
                    }

                    Broadcast(new NotificationMessage("MaintainedInboundEntityHandler deleted entity: " + typeof(T).Name + " Id=" + deletedEntity.GetId() + " as IsDeleted received as true.", false));
                }
            }
        }
    }
}
