/*
 * Client for the maintained-inbound handler. It pulls all entities of type T as XML with no
 * request parameters and sends the whole notify queue in one call. Each call opens its own
 * MobileEntityService with the configured upload or download timeout. On any failure it aborts
 * that client before rethrowing, and the using block then disposes it. A pull whose first entity
 * has the Cancel sync type sets a private flag, after which pulls on this instance return null.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Sync.Offline;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Security;
using System.Collections.Generic;
using System.Linq;

namespace SYNOLIO.Mobile.Client.Sync.Handler.Wcf
{
    public class MaintainedInboundWcfEntityHandler<T> : MaintainedInboundEntityHandler<T>
        where T : MobileEntity, new()
    {
        private bool isSyncingCancelled = false;
        private readonly AuthenticationToken authToken;
        private readonly string device;
        private readonly string appVersion;
        private readonly string webServiceUrl;

        public MaintainedInboundWcfEntityHandler(IBroadcastController broadcastController,
            ILocalDataManager dataManager,
            string serverAddress,
            string deviceName,
            string applicationVersion,
            AuthenticationToken authToken,
            IStringEncryptor stringEncrypter)
            : base(broadcastController, dataManager)
        {
            this.webServiceUrl = serverAddress;
            this.device = deviceName;
            this.appVersion = applicationVersion;
            this.authToken = authToken;
        }

        protected override IList<T> PullInboundEntities()
        {
            //if sync is cancelled we dont pull inbound.
            if (isSyncingCancelled)
            {
                return null;
            }

            // Configuration values below 1 map to -1. The value is read on every pull, so a
            // configuration change takes effect on the next call.
            var timeout = ApplicationManager.Instance.GetConfiguration().EntityDownloadTimeout < 1
                    ? -1
                    : ApplicationManager.Instance.GetConfiguration().EntityDownloadTimeout;

            using (var client = new MobileEntityService(webServiceUrl, timeout))
            {
                try
                {
                    var stringEntities = client.GetEntitiesAsXml(authToken, device, appVersion, typeof(T).FullName, null);
                    IList<T> entities = null;
                    if (stringEntities != null)
                    {
                        entities = (T[])new CompactSerialiser(typeof(T[])).DeserializeFromXmlString(stringEntities);
                        if (entities != null && entities.Count > 0)
                        {
                            isSyncingCancelled = entities[0].GetSyncType() == SyncTypeEnum.Cancel;
                        }
                    }

                    return entities;
                }
                catch
                {
                    // Abort runs before the rethrow, so the caller gets the original exception
                    // after the client has been aborted and then disposed.
                    client.Abort();
                    throw;
                }
            }
        }

        public override IList<T> PullInboundEntities(object requestParams)
        {
            // The request parameters are ignored, so every pull asks the service with null
            // parameters.
            return PullInboundEntities();
        }

        protected override void PushNotifyQueue()
        {
            var timeout = ApplicationManager.Instance.GetConfiguration().EntityUploadTimeout < 1 
                ? -1 
                : ApplicationManager.Instance.GetConfiguration().EntityUploadTimeout;

            using (var client = new MobileEntityService(webServiceUrl, timeout))
            {
                try
                {
                    // There is no chunking here: the whole notify queue, whatever its size, goes
                    // in a single NotifyReceived call.
                    client.NotifyReceived(authToken, device, appVersion, typeof(T).FullName, NotifyQueue.Cast<object>().ToArray());
                }
                catch
                {
                    client.Abort();
                    throw;
                }
            }
        }
    }
}
