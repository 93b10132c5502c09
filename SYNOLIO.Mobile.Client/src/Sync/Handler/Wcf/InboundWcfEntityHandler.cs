/*
 * Pulls entities of type T from a remote entity service as XML, deserialises them, and sends the
 * handler's notify queue back to the same service. Each call opens its own MobileEntityService
 * with the stored address, device name, app version and auth token, passes the full name of T to
 * pick the entity type, and reads its timeout from configuration at call time. A pull whose first
 * entity has the Cancel sync type sets a private flag, and later pulls on this instance then
 * return null.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client.Sync.Offline;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Security;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SYNOLIO.Mobile.Client.Sync.Handler.Wcf
{
    public class InboundWcfEntityHandler<T> : InboundEntityHandler<T>
        where T : MobileEntity, new()
    {
        /// <summary>
        /// Only the pull assigns this, and once it is true the pull returns before reaching that
        /// assignment, so it stays true for the life of this instance.
        /// </summary>
        private bool isSyncingCancelled = false;
        private readonly AuthenticationToken authToken;
        private readonly string device;
        private readonly string appVersion;
        private readonly string webServiceUrl;

        public InboundWcfEntityHandler(IBroadcastController broadcastController,
            ILocalDataManager dataManager,
            string serverAddress,
            string deviceName,
            string applicationVersion,
            AuthenticationToken authToken,
            IStringEncryptor stringEncrypter,
            bool isDownloadRequired = true,
            bool useFileCache = false,
            bool isResendOnPingCompleteSupported = false)
            : base(broadcastController, dataManager, isDownloadRequired)
        {
            this.webServiceUrl = serverAddress;
            this.device = deviceName;
            this.appVersion = applicationVersion;
            this.authToken = authToken;
        }

        /// <summary>
        /// Read from configuration on each access, and values below 1 become -1: 0 gives -1, while
        /// 30 stays 30. It is virtual so a subclass can supply its own download timeout.
        /// </summary>
        protected virtual int EntityDownloadTimeout => ApplicationManager.Instance.GetConfiguration().EntityDownloadTimeout < 1
                    ? -1
                    : ApplicationManager.Instance.GetConfiguration().EntityDownloadTimeout;

        protected override IList<T> PullInboundEntities()
        {
            return PullInboundEntities(null);
        }

        public override IList<T> PullInboundEntities(object requestParameters)
        {
            //if sync is cancelled we dont pull inbound.
            if (isSyncingCancelled)
            {
                return null;
            }

            using (var client = new MobileEntityService(webServiceUrl, EntityDownloadTimeout))
            {
                try
                {
                    var stringEntities = client.GetEntitiesAsXml(authToken, device, appVersion, typeof(T).FullName, requestParameters);
                    IList<T> entities = null;
                    if (stringEntities != null)
                    {
                        entities = (T[])new CompactSerialiser(typeof(T[])).DeserializeFromXmlString(stringEntities);
                        if (entities != null && entities.Count > 0)
                        {
                            // Only the first entity is checked. A batch whose first item has the
                            // Cancel sync type sets the flag, while Cancel on the second item
                            // alone does not.
                            isSyncingCancelled = entities[0].GetSyncType() == SyncTypeEnum.Cancel;
                        }
                    }

                    return entities;
                }
                catch
                {
                    throw;
                }
            }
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
                    // Under 1000 items, the whole queue goes in one call, and an empty queue sends
                    // an empty array. At exactly 1000 or more, the chunked path is taken.
                    if (NotifyQueue.Count < 1000)
                    {
                        client.NotifyReceived(authToken, device, appVersion, typeof(T).FullName, NotifyQueue.Cast<object>().ToArray());
                    }
                    else
                    {
                        Broadcast(new NotificationMessage($"PushNotifyQueue for {typeof(T).Name} : More than 1000 items in notify queue will upload in chunks: "));
                        const int chunkSize = 1000;

                        var notifyQueueIndex = 0;
                        var isCompleted = false;
                        // Chunks come from this copy, so removing sent items leaves NotifyQueue
                        // unchanged, and the progress message still reads its full count as the
                        // total.
                        var notifyList = NotifyQueue.ToList();
                        while (!isCompleted)
                        {
                            var size = chunkSize;
                            if (notifyList.Count < chunkSize)
                            {
                                size = notifyList.Count;
                            }

                            // This is a running total used only for progress. With 2500 items the
                            // loop sends 1000, 1000 and then 500, and reports 1000, 2000 and 2500
                            // of 2500.
                            notifyQueueIndex += size;

                            Broadcast(new NotificationMessage(string.Format($"Push Notify Queue for {typeof(T).Name} uploading " + notifyQueueIndex + " of " + NotifyQueue.Count)));

                            var chunkToSend = notifyList.Take(size).Cast<object>().ToArray();

                            //send to the server
                            client.NotifyReceived(authToken, device, appVersion, typeof(T).FullName, chunkToSend);
                            // Dropping the sent chunk from the front makes the next Take start at
                            // the first unsent item. If NotifyReceived throws, the rest stay
                            // unsent and the exception propagates.
                            notifyList.RemoveRange(0, size);

                            if (notifyList.Count <= 0)
                            {
                                isCompleted = true;
                            }
                        }
                    }
                }
                catch
                {
                    throw;
                }
            }
        }
    }
}
