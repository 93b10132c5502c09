/*
 * Two-way WCF sync handler for lift events that passes every constructor argument unchanged to its
 * base. Its one public method lets outside code put an entity on the base class's outbound error
 * queue through the protected AddToOutboundErrorQueue.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client.Sync.Handler;
using SYNOLIO.Mobile.Client.Sync.Handler.Wcf;
using SYNOLIO.Mobile.Client.Sync.Offline;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Security;

namespace SYNOLIO.Mobile.GarvoTra.Client.Sync
{
    public class LiftEventEntityHandler : TwoWayWcfEntityHandler<LiftEventEntity>
    {
        public LiftEventEntityHandler(IBroadcastController broadcastController, ILocalDataManager dataManager, string serverAddress, string deviceName, string applicationVersion, AuthenticationToken authToken, bool sendSeparately, IStringEncryptor stringEncrypter, bool autoSend = true) : base(broadcastController, dataManager, serverAddress, deviceName, applicationVersion, authToken, sendSeparately, stringEncrypter, autoSend)
        {
        }

        public void AddInboundToOutboundErrorQueue(LiftEventEntity entity)
        {
            AddToOutboundErrorQueue(entity);
        }
    }
}
