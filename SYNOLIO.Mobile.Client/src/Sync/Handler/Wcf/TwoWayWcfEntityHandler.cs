/*
 * Builds a two-way sync handler for plain mobile entities. It creates a new inbound and a new
 * outbound WCF handler that share the same server, device, version, token and encryptor, and
 * passes both to the base class.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Sync.Offline;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Security;

namespace SYNOLIO.Mobile.Client.Sync.Handler.Wcf
{
    public class TwoWayWcfEntityHandler<T> : TwoWayEntityHandler<T> where T : SYNOLIO.Mobile.Entity.MobileEntity, new()
    {
        /// <summary>
        /// isDownloadRequired defaults to true and is passed only to the inbound handler. The
        /// outbound handler always gets false as its last argument.
        /// </summary>
        public TwoWayWcfEntityHandler(IBroadcastController broadcastController, ILocalDataManager dataManager, string serverAddress, string deviceName, string applicationVersion, AuthenticationToken authToken, bool sendSeparately, IStringEncryptor stringEncrypter, bool isDownloadRequired = true, bool useFileCache = false)
            : base(broadcastController, new InboundWcfEntityHandler<T>(broadcastController, dataManager, serverAddress, deviceName, applicationVersion, authToken, stringEncrypter, isDownloadRequired), new OutboundWcfEntityHandler<T>(broadcastController, dataManager, serverAddress, deviceName, applicationVersion, authToken, sendSeparately, stringEncrypter, false))
        {
        }
    }
}
