/*
 * Keeps an in-memory inventory validation list in step with the server and with locally saved
 * data, reaching storage and notifications through the broadcast controller.
 * GetInventoryValidationList loads the stored version and asks the server for a list against it.
 * When a different version comes back, it saves the version, then the list XML, then swaps the
 * list in under listLock, raises the update event and tells the server the list was received.
 * LoadExistingInventoryValidationList fills the list from the saved XML only. Two in-progress
 * flags block overlapping calls, and each cancellation check clears both flags before returning.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Broadcast.IO;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Broadcast.Notification;
using System;
using System.Threading;

namespace SYNOLIO.Mobile.GarvoTra.Client.Util
{
    public class InventoryValidationListHelper
    {
        /// <summary>
        /// Storage keys for the saved version and the saved list XML, so each can be loaded on its
        /// own.
        /// </summary>
        private const string ListVersionString = "InventoryValidationListVersion";
        private const string ListString = "InventoryValidationList";
        /// <summary>
        /// The serialisers and listLock are static, so every instance of this helper shares them,
        /// and the lock guards list swaps across instances too.
        /// </summary>
        private static CompactSerialiser versionSerializer = new CompactSerialiser(typeof(InventoryValidationListVersion));
        private static CompactSerialiser listSerializer = new CompactSerialiser(typeof(InventoryValidationList));
        private static object listLock = new object();

        /// <summary>
        /// Raised with no arguments after the list is replaced, whether the new list came from the
        /// server or from local storage, unless cancellation was requested.
        /// </summary>
        public event InventoryValidationListUpdatedEventHandler InventoryValidationListUpdated;

        /// <summary>
        /// Starts as an empty list, so it holds an instance before any load has completed.
        /// </summary>
        public InventoryValidationList InventoryValidationList { get; private set; } = new InventoryValidationList();
        /// <summary>
        /// Set to true only in NotifyInventoryValidationListUpdated, and nothing in this class sets
        /// it back to false.
        /// </summary>
        public bool IsInventoryValidationListReady { get; private set; }

        /// <summary>
        /// Version sent to the server: replaced by the stored copy when one exists and updated when
        /// the server returns a different version.
        /// </summary>
        private InventoryValidationListVersion currentVersion = new InventoryValidationListVersion();
        private int requestFailCount;
        private bool isServerRequestInProgress;
        private bool isLocalLoadRequestInProgress;
        private readonly IBroadcastController broadcastController;

        public InventoryValidationListHelper(IBroadcastController broadcastController)
        {
            this.broadcastController = broadcastController;
        }

        /// <summary>
        /// Skips the call when a server request is already in progress. Any exception clears the
        /// flags, posts an error notification and, unless cancelled, may schedule a retry.
        /// </summary>
        public void GetInventoryValidationList(CancellationToken cancellationToken)
        {
            try
            {
                if (!isServerRequestInProgress)
                {
                    isServerRequestInProgress = true;

                    // Loads the stored version before the request so the server is asked against
                    // the version already held; if nothing is stored, the default from the field
                    // initialiser is sent.
                    GetCurrentValidationListVersion(cancellationToken);

                    using (GarvoTraService client = new GarvoTraService(SYNOLIO.Mobile.Client.ApplicationManager.Instance.GetConfiguration().ServerAddress, 120000))
                    {
                        string xml = client.GetInventoryValidationList(SYNOLIO.Mobile.Client.ApplicationManager.Instance.AuthToken, SYNOLIO.Mobile.Client.ApplicationManager.Instance.DeviceName, SYNOLIO.Mobile.Client.ApplicationManager.Instance.ApplicationVersion, string.Empty, currentVersion.Version);

                        // A null or empty response leaves the list untouched, and the flag is
                        // still cleared after the using block.
                        if (!string.IsNullOrEmpty(xml))
                        {
                            if (cancellationToken.IsCancellationRequested)
                            {
                                isServerRequestInProgress = false;
                                isLocalLoadRequestInProgress = false;
                                return;
                            }

                            InventoryValidationList deserializedInventoryValidationList = (InventoryValidationList)listSerializer.DeserializeFromXmlString(xml);

                            // A matching version means nothing new: nothing is saved and no event
                            // is raised.
                            if (!deserializedInventoryValidationList.Version.Equals(currentVersion.Version))
                            {
                                if (cancellationToken.IsCancellationRequested)
                                {
                                    isServerRequestInProgress = false;
                                    isLocalLoadRequestInProgress = false;
                                    return;
                                }

                                currentVersion.Version = deserializedInventoryValidationList.Version;

                                // The saves are chained: the list XML is saved only in the version
                                // save's completion callback, and the list is swapped in only in
                                // the list save's callback.
                                broadcastController.BroadcastMessage(new SaveDataMessage(ListVersionString, versionSerializer.SerialiseToXmlString(currentVersion), () =>
                                {
                                    broadcastController.BroadcastMessage(new SaveDataMessage(ListString, xml, () =>
                                    {
                                        // The lock keeps this swap from overlapping a swap done by
                                        // LoadExistingInventoryValidationList.
                                        lock (listLock)
                                        {
                                            InventoryValidationList = deserializedInventoryValidationList;
                                            NotifyInventoryValidationListUpdated(cancellationToken);

                                            // Uses the same service client created above, captured
                                            // by this callback.
                                            NotifyInventoryValidationListReceived(client, cancellationToken);
                                        }
                                    }));
                                }));
                            }
                        }
                    }

                    isServerRequestInProgress = false;
                }
            }
            catch (Exception ex)
            {
                // Clearing both flags lets a later call, including the retry below, start a new
                // request.
                isServerRequestInProgress = false;
                isLocalLoadRequestInProgress = false;

                // A cancelled run posts no notification and schedules no retry.
                if (cancellationToken.IsCancellationRequested)
                {
                    return;
                }

                broadcastController.BroadcastMessage(new NotificationMessage(ex.Message, true, null));

                // With the count at 0, 1 and 2 a retry is scheduled and the count rises; after the
                // third increment it is 3 and no further timer is created.
                if (requestFailCount < 3)
                {
                    requestFailCount++;
                    // Wait 10 mins before retrying
                    System.Timers.Timer timer = new System.Timers.Timer(600000);
                    // The handler runs the request again with the same token, then stops and
                    // disposes its timer.
                    timer.Elapsed += (s, e) =>
                    {
                        GetInventoryValidationList(cancellationToken);
                        timer.Stop();
                        timer.Dispose();
                    };
                    timer.Start();
                }
            }
        }

        /// <summary>
        /// Fills the list from the saved XML without contacting the server; the stored version is
        /// not read here.
        /// </summary>
        public void LoadExistingInventoryValidationList(CancellationToken cancellationToken)
        {
            if (!isLocalLoadRequestInProgress)
            {
                isLocalLoadRequestInProgress = true;
                broadcastController.BroadcastMessage(new LoadDataMessage(ListString, (listData) =>
                {
                    // Missing or empty stored data leaves the current list and the ready flag
                    // unchanged.
                    if (!string.IsNullOrEmpty(listData))
                    {
                        lock (listLock)
                        {
                            if (cancellationToken.IsCancellationRequested)
                            {
                                isServerRequestInProgress = false;
                                isLocalLoadRequestInProgress = false;
                                return;
                            }

                            // Replacing the list and raising the event happen under the shared
                            // lock, as in the server path.
                            InventoryValidationList = (InventoryValidationList)listSerializer.DeserializeFromXmlString(listData);

                            NotifyInventoryValidationListUpdated(cancellationToken);
                        }
                    }
                }));
                isLocalLoadRequestInProgress = false;
            }
        }

        /// <summary>
        /// Replaces currentVersion with the deserialised stored version when stored data exists.
        /// </summary>
        private void GetCurrentValidationListVersion(CancellationToken cancellationToken)
        {
            broadcastController.BroadcastMessage(new LoadDataMessage(ListVersionString, (versionData) =>
            {
                if (!string.IsNullOrEmpty(versionData))
                {
                    if (cancellationToken.IsCancellationRequested)
                    {
                        isServerRequestInProgress = false;
                        isLocalLoadRequestInProgress = false;
                        return;
                    }

                    currentVersion = (InventoryValidationListVersion)versionSerializer.DeserializeFromXmlString(versionData);
                }
            }));
        }

        /// <summary>
        /// On cancellation it clears both flags instead of marking the list ready and raising the
        /// event.
        /// </summary>
        private void NotifyInventoryValidationListUpdated(CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested)
            {
                isServerRequestInProgress = false;
                isLocalLoadRequestInProgress = false;
                return;
            }

            IsInventoryValidationListReady = true;
            InventoryValidationListUpdated?.Invoke();
        }

        /// <summary>
        /// Failures here are posted as notifications and not rethrown, so they never reach the
        /// retry logic in GetInventoryValidationList.
        /// </summary>
        private void NotifyInventoryValidationListReceived(GarvoTraService client, CancellationToken cancellationToken)
        {
            try
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    isServerRequestInProgress = false;
                    isLocalLoadRequestInProgress = false;
                    return;
                }

                client.NotifyInventoryValidationListReceived(SYNOLIO.Mobile.Client.ApplicationManager.Instance.AuthToken, SYNOLIO.Mobile.Client.ApplicationManager.Instance.DeviceName, SYNOLIO.Mobile.Client.ApplicationManager.Instance.ApplicationVersion, string.Empty, currentVersion.Version);
            }
            catch (Exception ex)
            {
                broadcastController.BroadcastMessage(new NotificationMessage(ex.Message, true, null));
            }
        }
    }
}
