/*
 * Builds a two-way sync handler for status-aware entities by pairing an inbound and an outbound
 * WCF handler and passing both to the base class. The first constructor creates both inner
 * handlers from the same connection settings. The second accepts a caller-supplied inbound handler
 * and builds only the outbound one.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Sync.Offline;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Security;

namespace SYNOLIO.Mobile.Client.Sync.Handler.Wcf
{
    public class StatusAwareTwoWayWcfEntityHandler<T> : StatusAwareTwoWayEntityHandler<T> where T : SYNOLIO.Mobile.Entity.StatusAwareMobileEntity, new()
    {
        /// <summary>
        /// Both inner handlers get the same server address, device, version, token and encryptor.
        /// The inbound one is given true as its last argument and the outbound one false.
        /// </summary>
        public StatusAwareTwoWayWcfEntityHandler(IBroadcastController broadcastController, ILocalDataManager dataManager, string serverAddress, string deviceName, string applicationVersion, AuthenticationToken authToken, bool sendSeparately, IStringEncryptor stringEncrypter)
            : base(broadcastController, new InboundWcfEntityHandler<T>(broadcastController, dataManager, serverAddress, deviceName, applicationVersion, authToken, stringEncrypter, true), new OutboundWcfEntityHandler<T>(broadcastController, dataManager, serverAddress, deviceName, applicationVersion, authToken, sendSeparately, stringEncrypter, false))
        {
        }

        /// <summary>
        /// Lets the inbound side be replaced by any IInboundEntityHandler, while the outbound side
        /// is still a WCF handler built with false as its last argument.
        /// </summary>
        public StatusAwareTwoWayWcfEntityHandler(IBroadcastController broadcastController, ILocalDataManager localDataManager, string webServiceUrl, string device, string appVersion, AuthenticationToken authToken, bool sendOutboundItemsIndividually, IStringEncryptor encryptor, IInboundEntityHandler<T> inboundHandler)
            : base(broadcastController, inboundHandler, new OutboundWcfEntityHandler<T>(broadcastController, localDataManager, webServiceUrl, device, appVersion, authToken, sendOutboundItemsIndividually, encryptor, false))
        {
        }
    }
}
