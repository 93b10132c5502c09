/*
 * Syncs message entities both ways while keeping the device's own copy. Before downloaded messages
 * move into the inbound queue, local messages that match them by GUID or Id are deleted, so the
 * download replaces them. Sending goes only through PostCopy, and Post always throws. PostCopy
 * stamps the message, saves it locally and hands it to the base PostCopy only after that save
 * reports success.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Client.Sync.Handler;
using SYNOLIO.Mobile.Client.Sync.Handler.Wcf;
using SYNOLIO.Mobile.Client.Sync.Offline;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Security;

namespace SYNOLIO.Mobile.GarvoTra.Client.Sync
{
    public class MessageEntityHandler<T> : TwoWayWcfEntityHandler<T>
    where T : MobileEntity, IMessage, new()
    {
        public MessageEntityHandler(IBroadcastController broadcastController, ILocalDataManager dataManager, string serverAddress, string deviceName, string applicationVersion, AuthenticationToken authToken, bool sendSeparately, IStringEncryptor stringEncrypter) : base(broadcastController, dataManager, serverAddress, deviceName, applicationVersion, authToken, sendSeparately, stringEncrypter)
        {
            InboundEntityHandler.MovingDownloadQueueToInboundQueue += (sender, e) =>
            {
                try//download new entities, find duplicates and delete them locally.
                {
                    // A set, so an existing message matched by several new ones is queued for
                    // deletion only once.
                    var messagesToDelete = new HashSet<T>();

                    foreach (var newEntity in e.NewInboundEntities)
                    {
                        // An existing message matches when both GUIDs are present and equal, or
                        // when the Ids are equal. The Id test applies even when the GUIDs differ.
                        foreach (var existingMessage in e.ExistingInboundEntities.Where(existingMessage => (existingMessage.GUID.HasValue && newEntity.GUID.HasValue && existingMessage.GUID.Value == newEntity.GUID.Value) || 
                                                                                                            existingMessage.GetId() == newEntity.GetId()))
                        {
                            messagesToDelete.Add(existingMessage);
                        }
                    }
                    foreach (var message in messagesToDelete)
                    {
                        Broadcast(new DeleteEntityMessage<T>(message));
                    }
                    e.Handled = false;
                }
                catch (Exception ex)
                {
                    Broadcast(new NotificationMessage("Error in MessageEntityHandler.MovingDownloadQueueToInboundQueue", ex));
                    throw ex;
                }

            };
        }

        public override void Post(T entity)
        {
            throw new InvalidOperationException("Messages should not be sent to server with Post as you would lose the local copy. Use PostCopy instead.");
        }

        public override void PostCopy(T entity)
        {
            // A missing GUID or sent date is filled in before saving, and existing values are
            // kept.
            if (!entity.GUID.HasValue)
            {
                entity.GUID = Guid.NewGuid();
            }

            if (!entity.SentDate.HasValue)
                entity.SentDate = DateTimeOffset.Now;

            Broadcast(new NotificationMessage("## PostCopy [Save]: " + entity.GetType().ToString() + " with Id " + entity.GetId() + " at " + DateTime.Now));

            // The base PostCopy runs in the save's success callback, so nothing is posted unless
            // the local save succeeds.
            Broadcast(new SaveEntityMessage<T>(entity, () =>
            {
                base.PostCopy(entity);
                Broadcast(new NotificationMessage("## PostCopy [PostCopy]: " + entity.GetType().ToString() + " with Id " + entity.GetId() + " at " + DateTime.Now));
            }));
        }
    }
}
