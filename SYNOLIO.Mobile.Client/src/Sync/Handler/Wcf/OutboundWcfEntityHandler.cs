/*
 * Sends queued entities of type T to a remote entity service by serialising them to XML and
 * calling SaveEntities. One override makes one call per entity and the other sends the whole queue
 * in one call; the sendSeparately flag is passed to the base. Each returns the entities it counts
 * as sent. Failures go through NotifyOnError broadcasts and the base OnItemFailedToSend. Clients
 * come from GetClient, which uses TestClient when one is set.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client.Resources;
using SYNOLIO.Mobile.Client.Sync.Offline;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Mobile.Entity.Util;
using SYNOLIO.Security;
using System;
using System.Collections.Generic;

namespace SYNOLIO.Mobile.Client.Sync.Handler.Wcf
{
    public class OutboundWcfEntityHandler<T> : OutboundEntityHandler<T>
        where T : MobileEntity, new()
    {
        private readonly string webServiceUrl;
        private readonly string device;
        private readonly string appVersion;
        private readonly AuthenticationToken authToken;
        /// <summary>
        /// When true, a failed entity whose send-fail count has reached the configured resend limit
        /// gets its serialised payload attached to the error broadcast.
        /// </summary>
        private readonly bool logFailedRecordInLogs;

        public OutboundWcfEntityHandler(IBroadcastController broadcastController, ILocalDataManager dataManager, string serverAddress,
            string deviceName, string applicationVersion, AuthenticationToken authToken, bool sendSeparately, IStringEncryptor stringEncrypter, bool logFailedRecordInLogs = false, bool useFileCache = false)
            : base(broadcastController, dataManager, sendSeparately)
        {
            this.webServiceUrl = serverAddress;
            this.device = deviceName;
            this.appVersion = applicationVersion;
            this.authToken = authToken;
            this.logFailedRecordInLogs = logFailedRecordInLogs;
        }

        public IMobileEntityServiceCommunicator TestClient { get; set; }

        protected override IList<T> PushItemsOneAtATime(Queue<T> itemsToSend)
        {
            var sentItems = new List<T>();

            // One client serves the whole loop, but each entity still gets its own SaveEntities
            // call.
            using (var client = GetClient())
            {
                var serialiser = new CompactSerialiser(typeof(T[]));

                // The loop dequeues, so the caller's queue is empty when this returns, whether the
                // items succeeded or failed.
                while (itemsToSend.Count > 0)
                {
                    var entity = itemsToSend.Dequeue();
                    // This stays empty if serialisation throws, so the error notification then
                    // carries empty content.
                    var content = string.Empty;
                    var isSuccess = false;

                    try
                    {
                        if (ShouldLogTelemetry())
                        {
                            var telemetryInformation = new Dictionary<string, string>{{"EntityId", entity.GetId().ToString()},
                                {"EntityType", typeof(T).Name}
                            };

                            Broadcast(new NotificationMessage($"Started syncing item with Id: {entity.GetId()} and type: {typeof(T).Name}", telemetryInformation));
                        }

                        var list = new T[] { entity };
                        content = serialiser.SerialiseToXmlString(list);

                        client.SaveEntities(authToken, device, appVersion, content);
                        isSuccess = true;
                    }
                    catch (Exception ex)
                    {
                        // A failure whose message contains this text is broadcast with the entity
                        // id and type and then counted as sent. The entity is returned in
                        // sentItems, and OnItemFailedToSend is not called for it.
                        if (ex.Message.Contains("UK_VehicleCheck"))
                        {
                            var telemetryInformation = new Dictionary<string, string>{{"EntityId", entity.GetId().ToString()},
                                {"EntityType", typeof(T).Name}
                            };

                            Broadcast(new NotificationMessage(ex, nameof(PushItemsOneAtATime),telemetryInformation));
                            isSuccess = true;
                        }
                        else
                        {
                            NotifyOnError(ex, entity, content);
                            OnItemFailedToSend(entity, ex);
                        }
                    }

                    if (isSuccess)
                    {
                        sentItems.Add(entity);
                    }

                    if (ShouldLogTelemetry())
                    {
                        Broadcast(new NotificationMessage($"Finished syncing item with Id: {entity.GetId()} and type: {typeof(T).Name}, syncedStatus: {isSuccess}"));
                    }


                }
            }

            return sentItems;
        }

        /// <summary>
        /// This depends only on the type name of T, so it gives the same answer for every call on a
        /// given closed generic type.
        /// </summary>
        static bool ShouldLogTelemetry() => typeof(T).Name.Contains("VehicleTrailEntity");

        protected virtual void NotifyOnError(Exception ex, T entity, string content)
        {
            var extraInfo = GetExtraParams(entity);
            var notificationMessage = new NotificationMessage(string.Format(strings.ProblemSendingItemOfTypeToServer, typeof(T).FullName, ex.Message),
                                                              ex, extraInfo);

            // With the flag on and, say, a limit of 3, an entity whose send-fail count is 3 or
            // more gets the payload attached. Batch failures pass a null entity, so they never
            // attach one.
            if (logFailedRecordInLogs && entity != null && entity.GetMetadata().SendFailCount >= ApplicationManager.Instance.GetConfiguration().EntitySendFailMaxResendLimit)
            {
                notificationMessage.AddAttachment(content);
            }

            Broadcast(notificationMessage);
        }

        /// <summary>
        /// The Entity value is the entity's JSON compressed by CompressString. EntityId is null
        /// when entity is null.
        /// </summary>
        public virtual Dictionary<string, string> GetExtraParams(T entity)
        {
            return new Dictionary<string, string>
            {
                { "EntityType", typeof(T).FullName },
                { "EntityId", entity?.GetId().ToString() },
                { "Entity", JsonSerialization.ToJsonString(entity).CompressString() }
            };
        }

        protected override IList<T> PushItemsAtOnce(Queue<T> itemsToSend)
        {
            var sentItems = new List<T>();

            using (var client = GetClient())
            {
                string content = null;
                try
                {
                    // itemsToSend is only read, not dequeued, so the caller's queue keeps its
                    // items whether the call succeeds or fails.
                    content = new CompactSerialiser(typeof(T[])).SerialiseToXmlString(itemsToSend.ToArray());
                    client.SaveEntities(authToken, device, appVersion, content);
                    Broadcast(new NotificationMessage(string.Format(strings.SentItemsToServer, typeof(T).FullName)));
                    //as we are notified syncing result in callbacks we need to do it here to consitantly update the
                    //sent queue to only include items confirmed as been saved by the service
                    foreach (var entity in itemsToSend)
                    {
                        sentItems.Add(entity);
                    }

                }
                catch (Exception ex)
                {
                    // All or nothing: one failed call marks every queued entity as failed and
                    // sends a single error notification with no entity, so sentItems stays empty.
                    foreach (var entity in itemsToSend)
                    {
                        OnItemFailedToSend(entity, ex);
                    }
                    NotifyOnError(ex, null, content);
                }
            }

            return sentItems;
        }

        private IMobileEntityServiceCommunicator GetClient()
        {
            var uploadTimeout = ApplicationManager.Instance.GetConfiguration().EntityUploadTimeout < 1
                        ? -1
                        : ApplicationManager.Instance.GetConfiguration().EntityUploadTimeout;

            // The using blocks in both push methods dispose whatever this returns, TestClient
            // included.
            return TestClient ?? new MobileEntityService(webServiceUrl, uploadTimeout);
        }
    }
}
