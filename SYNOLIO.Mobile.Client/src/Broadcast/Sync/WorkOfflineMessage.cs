/*
 * Message type with properties for an entity type, a callback and an offline flag, all with
 * private setters.
 */
using SYNOLIO.Broadcast;
using System;

namespace SYNOLIO.Mobile.Client.Broadcast.Sync
{
    public class WorkOfflineMessage : BroadcastMessage
    {
        public Type MobileEntityType { get; private set; }
        public Action Callback { get; private set; }
        public Boolean WorkOffline { get; private set; }

        public WorkOfflineMessage(Boolean workOffline)
        {
        }
    }
}
