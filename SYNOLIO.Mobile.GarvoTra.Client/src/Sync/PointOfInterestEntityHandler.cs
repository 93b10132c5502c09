/*
 * Declares a point-of-interest sync handler that adds no members or overrides of its own, so every
 * pull and local-store step is the inherited InboundWcfEntityHandler behaviour for
 * PointOfInterestEntity.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Sync.Handler.Wcf;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client.Sync.Offline;
using SYNOLIO.Security;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Mobile.Entity.Util;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.GarvoTra.Client.Sync.RemoteCommands;
using SYNOLIO.Mobile.GarvoTra.Client.Services;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.GarvoTra.Client;
using SYNOLIO.Mobile.Client.Persistance;
using SYNOLIO.Mobile.Client;

namespace SYNOLIO.Mobile.GarvoTra.Client.Sync
{
    /// <summary>
    /// Inbound-only handler: point-of-interest data is pulled from the server and never sent back.
    /// </summary>
    public class PointOfInterestEntityHandler : InboundWcfEntityHandler<PointOfInterestEntity>
    {
        /// <summary>
        /// Passes every argument to the base unchanged. It omits the trailing boolean that
        /// RouteExclusionEntityHandler passes as true, so the base handler's own setting for that
        /// option applies here.
        /// </summary>
        public PointOfInterestEntityHandler(IBroadcastController broadcastController, ILocalDataManager dataManager, string serverAddress, string deviceName, string applicationVersion, AuthenticationToken authToken, IStringEncryptor stringEncrypter) : base(broadcastController, dataManager, serverAddress, deviceName, applicationVersion, authToken, stringEncrypter)
        {
        }
    }
}
