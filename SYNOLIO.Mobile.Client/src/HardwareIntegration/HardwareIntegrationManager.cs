/*
 * Connects the mobile client to the hardware services over TCP and turns the records they publish
 * into events for the rest of the app. The constructor works out the server address, Start asks
 * the broadcaster to create and connect a HardwareServicesClient, and Messenger_Connected then
 * pushes stoplist settings, subscribes to four record kinds, sends the ERP URL and only then
 * attaches Messenger_RecordPublished. Lift, status and triggered records are each guarded so one
 * of a kind is handled at a time, filtered against the last one handled, raised or passed to the
 * lift handler, and acknowledged. Stop detaches the connection handlers and clears the client.
 */
namespace SYNOLIO.Mobile.Client.HardwareIntegration
{
    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.Net.NetworkInformation;
    using System.Text;
    using SYNOLIO.Broadcast;
    using SYNOLIO.Mobile.Broadcast.Notification;
    using SYNOLIO.Mobile.Client.Configuration;
    using SYNOLIO.Mobile.Client.Sync.Handler.TCPIP;
    using SYNOLIO.Mobile.Entity;
    using SYNOLIO.Mobile.Hardware.Services.Integration.Client;
    using SYNOLIO.Mobile.Hardware.Services.Integration.Client.Messaging.v1;
    using SYNOLIO.Mobile.Hardware.Services.Integration.Messaging.Messages.v1;
    using SYNOLIO.Mobile.Hardware.Services.Interface;

    /// <summary>
    /// Public members other than UpdateStopList wrap their work in try/catch and report exceptions
    /// as broadcast notifications instead of throwing them to the caller.
    /// </summary>
    public class HardwareIntegrationManager : IHardwareIntegrationManager
    {
        /// <summary>
        /// Connection status is raised with the client as sender from the client's handlers, but
        /// with this manager as sender from Start and from the settings senders.
        /// </summary>
        public event EventHandler<HardwareServicesConnectionStatus> HWServicesConnectionStatusUpdated;
        public event EventHandler<HardwareStatusEventEntity> HWServicesHardwareStatusUpdated;
        public event EventHandler<HardwareTriggeredEventEntity> HWServicesHardwareTriggeredEventReceived;
        public event EventHandler<StopListTriggeredEvent> StopListStatusUpdated;

        private readonly IBroadcastController broadcaster;
        private readonly IHardwareEventHandler liftEventHandler;
        private readonly string serverAddress;
        private readonly string userName;
        private readonly string password;
        private readonly string erpServiceURL;
        /// <summary>
        /// Last stoplist version and running flag passed on to listeners; a status event is raised
        /// only when either differs. They start as null and false.
        /// </summary>
        private string currentStopListVersion;
        private bool runningOK;
        /// <summary>
        /// Starts at DateTime.MinValue, so the first status update always passes the newer-than
        /// check.
        /// </summary>
        private DateTime lastReceivedStatusUpdate;
        /// <summary>
        /// Each is created on the first record of its kind, keyed by that record's IType text, and
        /// holds the last export reference handled so a repeat is acknowledged without being
        /// processed again.
        /// </summary>
        private ExportReferencePersister lastLiftRecord;
        private ExportReferencePersister lastTriggeredEvent;
        /// <summary>
        /// Used only for stoplist updates, as the time AcknowledgeRecord waits for the server's
        /// response.
        /// </summary>
        private TimeSpan defaultTimeoutForStopList = TimeSpan.FromSeconds(10);

        /// <summary>
        /// Sent as the cycle id with every stoplist update command; nothing in this class changes
        /// it.
        /// </summary>
        private int defaultCycleId = 1;
        /// <summary>
        /// Failure counts per export reference; a record is acknowledged despite its error once its
        /// count passes 5.
        /// </summary>
        private readonly Dictionary<string, int> liftRecordErrors = new Dictionary<string, int>();
        private readonly Dictionary<string, int> triggeredEventErrors = new Dictionary<string, int>();

        /// <summary>
        /// Each flag with its lock forms a try-enter guard: the IsReadyTo method sets it under the
        /// lock, and the handling branch clears it in finally without the lock. Volatile makes that
        /// unlocked reset visible to the next check.
        /// </summary>
        private volatile bool liftProcessingInProgress;
        private readonly object liftProcessingInProgressLock = new object();

        private volatile bool statusUpdateProcessingInProgress;
        private readonly object statusUpdateProcessingInProgressLock = new object();

        private volatile bool triggeredEventProcessingInProgress;
        private readonly object triggeredEventProcessingInProgressLock = new object();

        /// <summary>
        /// Cached by the public setters so the private senders can send them again; the stoplist
        /// pair is resent on every connection.
        /// </summary>
        private bool? noTagStopEnabled;
        private bool? stoplistEnabled;
        private int? zeroWeightAlertLimit;
        private int? noRFIDAlertLimit;
        private HardwareServicesClient hardwareServiceClient;

        /// <summary>
        /// OnDevice uses the loopback address, OnNetwork derives one from this host's first IPv4
        /// address, and any other value only broadcasts a notice. A null or empty result throws
        /// inside the try, so the catch broadcasts it and construction still completes with
        /// serverAddress unset.
        /// </summary>
        public HardwareIntegrationManager(IHardwareEventHandler liftEventHandler, IBroadcastController broadcaster, HardwareServicesLocationEnum serverLocation, string userName, string password, string erpServiceURL = null)
        {
            try
            {
                this.liftEventHandler = liftEventHandler;
                this.broadcaster = broadcaster;
                this.userName = userName;
                this.password = password;
                this.erpServiceURL = erpServiceURL;

                switch (serverLocation)
                {
                    case HardwareServicesLocationEnum.OnDevice:
                        this.serverAddress = "127.0.0.1";
                        break;
                    case HardwareServicesLocationEnum.OnNetwork:
                        IPAddress localAddr = null;
                        // Dns.GetHostEntry throws when the host name cannot be resolved; that
                        // exception is reported by the catch below.
                        IPHostEntry localEntry = Dns.GetHostEntry(Dns.GetHostName());

                        if (localEntry != null)
                        {
                            // first IPv4 address
                            foreach (IPAddress address in localEntry.AddressList)
                            {
                                if (address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                                {
                                    localAddr = address;
                                    break;
                                }
                            }
                        }

                        if (localAddr != null)
                        {
                            byte[] localAddrBytes = localAddr.GetAddressBytes();
                            serverAddress = localAddrBytes[0].ToString() + "." + localAddrBytes[1].ToString() + "." + localAddrBytes[2].ToString() + ".1";
                        }

                        break;
                    case HardwareServicesLocationEnum.NotSet:
                        this.broadcaster.BroadcastMessage(new NotificationMessage("HardwareServicesLocation not set"));
                        break;
                    default:
                        this.broadcaster.BroadcastMessage(new NotificationMessage("Unknown server location provided"));
                        break;
                }

                if (string.IsNullOrEmpty(serverAddress))
                {
                    throw new Exception("Unable to work out hardwareservices location");
                }
            }
            catch (Exception ex)
            {
                this.broadcaster.BroadcastMessage(new NotificationMessage("Exception in HardwareServicesClient()", ex));
            }
        }

        /// <summary>
        /// Startup is two chained broadcast messages: the init message's callback receives the
        /// client, stores it and wires its handlers, and only then sends the connect message.
        /// hardwareServiceClient is null until that callback runs.
        /// </summary>
        public void Start()
        {
            try
            {
                this.broadcaster.BroadcastMessage(new NotificationMessage("TCP - Initialising client"));

                this.broadcaster.BroadcastMessage(
                    new InitialiseTcpHardwareServiceClientMessage(
                        null,
                        serverAddress,
                        userName,
                        password,
                        hwClient =>
                        {
                            this.broadcaster.BroadcastMessage(new NotificationMessage("TCP - Client initialised"));

                            this.hardwareServiceClient = hwClient;
                            // The handlers are attached before the connect message is sent, so a
                            // Connected event raised during connection reaches
                            // Messenger_Connected.
                            this.hardwareServiceClient.Connected += this.Messenger_Connected;
                            this.hardwareServiceClient.Disconnected += this.Messenger_Disconnected;
                            this.hardwareServiceClient.Faulted += this.Messenger_Faulted;

                            this.broadcaster.BroadcastMessage(new NotificationMessage("TCP - Connecting client"));

                            this.broadcaster.BroadcastMessage(new ConnectTcpHardwareServiceClientMessage(null, connectComplete =>
                            {
                                // This outcome is only broadcast;
                                // HWServicesConnectionStatusUpdated is raised from the client's
                                // Connected, Disconnected and Faulted handlers.
                                if (connectComplete)
                                {
                                    this.broadcaster.BroadcastMessage(new NotificationMessage("TCP - Connected client successfully"));
                                }
                                else
                                {
                                    this.broadcaster.BroadcastMessage(new NotificationMessage("TCP - Problem connecting client"));
                                }
                            }));
                        }));
            }
            catch (Exception ex)
            {
                this.broadcaster.BroadcastMessage(new NotificationMessage("Exception in HardwareServicesClient.Start()", ex));
                // Only exceptions thrown while sending the init message reach here, and they are
                // reported to listeners as Disconnected.
                this.HWServicesConnectionStatusUpdated?.Invoke(this, HardwareServicesConnectionStatus.Disconnected);
            }
        }

        /// <summary>
        /// False when no client exists yet. A false result also broadcasts a notice, so each failed
        /// check in Messenger_Connected logs this line followed by its own message.
        /// </summary>
        private bool IsConnected()
        {
            var connected = false;
            if (this.hardwareServiceClient != null)
            {
                connected = this.hardwareServiceClient.IsConnected;
            }

            if (!connected)
            {
                this.broadcaster.BroadcastMessage(new NotificationMessage("TCP - Client not connected"));
            }

            return connected;
        }

        /// <summary>
        /// Steps run in a fixed order: stoplist settings, four subscriptions, the ERP URL, and last
        /// the RecordPublished handler, so no record is handled before every subscription has been
        /// made. Connectivity is rechecked after each step, and Connected is raised only after all
        /// of them.
        /// </summary>
        private void Messenger_Connected(object sender, EventArgs e)
        {
            try
            {
                this.broadcaster.BroadcastMessage(new NotificationMessage("TCP - Connection established"));

                // Resends the cached stoplist flags; when none have been set yet, both are sent as
                // False.
                this.SendHwServicesStoplistSettings();

                this.broadcaster.BroadcastMessage(new NotificationMessage("TCP - Subscribing to lift events"));

                this.hardwareServiceClient.Subscribe(Subscription.IncomingLiftRecord);
                if (!this.IsConnected())
                {
                    this.broadcaster.BroadcastMessage(new NotificationMessage("TCP - Failed during lift events subscription - Not Connected"));
                    if (this.HWServicesConnectionStatusUpdated != null)
                    {
                        this.HWServicesConnectionStatusUpdated.Invoke(sender, HardwareServicesConnectionStatus.Disconnected);
                        return;
                    }
                }

                this.broadcaster.BroadcastMessage(new NotificationMessage("TCP - Subscribing to status updates"));

                this.hardwareServiceClient.Subscribe(Subscription.IncomingStatusUpdate);
                if (!this.IsConnected())
                {
                    this.broadcaster.BroadcastMessage(new NotificationMessage("TCP - Failed subscribing to status updates - Not Connected"));
                    if (this.HWServicesConnectionStatusUpdated != null)
                    {
                        this.HWServicesConnectionStatusUpdated.Invoke(sender, HardwareServicesConnectionStatus.Disconnected);
                        return;
                    }
                }

                this.broadcaster.BroadcastMessage(new NotificationMessage("TCP - Subscribing to Incoming Triggered Events"));

                this.hardwareServiceClient.Subscribe(Subscription.IncomingTriggeredEvent);
                if (!this.IsConnected())
                {
                    this.broadcaster.BroadcastMessage(new NotificationMessage("TCP - Failed subscribing to Incoming Triggered Events - Not Connected"));
                    if (this.HWServicesConnectionStatusUpdated != null)
                    {
                        this.HWServicesConnectionStatusUpdated.Invoke(sender, HardwareServicesConnectionStatus.Disconnected);
                        return;
                    }
                }

                this.broadcaster.BroadcastMessage(new NotificationMessage("TCP - Subscribing to stoplist events"));

                this.hardwareServiceClient.Subscribe(Subscription.StoplistUpdate);
                if (!this.IsConnected())
                {
                    this.broadcaster.BroadcastMessage(new NotificationMessage("TCP - Failed during stoplist events subscription - Not Connected"));
                    if (this.HWServicesConnectionStatusUpdated != null)
                    {
                        this.HWServicesConnectionStatusUpdated.Invoke(sender, HardwareServicesConnectionStatus.Disconnected);
                        return;
                    }
                }

                this.SendERPServiceURL();
                if (!this.IsConnected())
                {
                    this.broadcaster.BroadcastMessage(new NotificationMessage("TCP - Error sending ERP Service URL - Not Connected"));
                    if (this.HWServicesConnectionStatusUpdated != null)
                    {
                        this.HWServicesConnectionStatusUpdated.Invoke(sender, HardwareServicesConnectionStatus.Disconnected);
                        return;
                    }
                }

                // Attached here and detached in Messenger_Disconnected, so a reconnect does not
                // add a second subscription as long as Disconnected was raised in between.
                this.hardwareServiceClient.RecordPublished += this.Messenger_RecordPublished;

                this.HWServicesConnectionStatusUpdated?.Invoke(sender, HardwareServicesConnectionStatus.Connected);
            }
            catch (Exception ex)
            {
                // An exception after connecting is reported as ConnectedWithError when the link is
                // still up and as Disconnected otherwise.
                this.broadcaster.BroadcastMessage(new NotificationMessage("TCP - Error in Messenger_Connected", ex));
                if (this.HWServicesConnectionStatusUpdated != null)
                {
                    if (this.IsConnected())
                    {
                        this.HWServicesConnectionStatusUpdated.Invoke(sender, HardwareServicesConnectionStatus.ConnectedWithError);
                    }
                    else
                    {
                        this.HWServicesConnectionStatusUpdated.Invoke(sender, HardwareServicesConnectionStatus.Disconnected);
                    }
                }
            }
        }

        private void Messenger_Disconnected(object sender, EventArgs e)
        {
            try
            {
                this.broadcaster.BroadcastMessage(new NotificationMessage("TCP disconnected"));

                if (this.hardwareServiceClient != null)
                {
                    // Detaching stops record handling until the next Connected event attaches the
                    // handler again.
                    this.hardwareServiceClient.RecordPublished -= this.Messenger_RecordPublished;
                }

                this.HWServicesConnectionStatusUpdated?.Invoke(sender, HardwareServicesConnectionStatus.Disconnected);
            }
            catch (Exception ex)
            {
                this.broadcaster.BroadcastMessage(new NotificationMessage("TCP - Error disconnecting", ex));
                this.HWServicesConnectionStatusUpdated?.Invoke(sender, HardwareServicesConnectionStatus.Disconnected);
            }
        }

        private void Messenger_Faulted(object sender, Exception e)
        {
            try
            {
                this.broadcaster.BroadcastMessage(new NotificationMessage("TCP FAULTED", e));
                // A fault is passed to listeners as a plain Disconnected status; the exception
                // itself only goes into the notification.
                this.HWServicesConnectionStatusUpdated?.Invoke(sender, HardwareServicesConnectionStatus.Disconnected);
            }
            catch (Exception ex)
            {
                this.broadcaster.BroadcastMessage(new NotificationMessage("Exception in HardwareServicesClient.Messenger_Faulted()", ex));
            }
        }

        private void SendERPServiceURL()
        {
            try
            {
                // A null, empty or whitespace URL sends nothing; otherwise it goes as the single
                // ERPServiceUrl configuration entry.
                if (!string.IsNullOrWhiteSpace(this.erpServiceURL))
                {
                    this.broadcaster.BroadcastMessage(new NotificationMessage($"TCP - Sending ERP Service URL: {this.erpServiceURL}"));
                    this.hardwareServiceClient.SetHardwareConfiguration(
                        new Dictionary<string, string>()
                        {
                            { "ERPServiceUrl", this.erpServiceURL },
                        });
                }
            }
            catch (Exception ex)
            {
                this.broadcaster.BroadcastMessage(new NotificationMessage("Exception in HardwareServicesClient.SendERPServiceURL()", ex));
            }
        }

        /// <summary>
        /// Stores the flags before sending so later connections resend the same values; a null flag
        /// is kept as null and sent as False.
        /// </summary>
        public void SendHwServicesStoplistSettings(bool? hardwareNoTagStopEnabled, bool? hardwareStoplistEnabled)
        {
            this.noTagStopEnabled = hardwareNoTagStopEnabled;
            this.stoplistEnabled = hardwareStoplistEnabled;
            this.SendHwServicesStoplistSettings();
        }

        private void SendHwServicesStoplistSettings()
        {
            try
            {
                // The notice shows a null flag as empty text, while the dictionary below sends it
                // as False.
                this.broadcaster.BroadcastMessage(new NotificationMessage($"TCP - Sending Stoplist Settings [NoTagStop = {this.noTagStopEnabled.ToString()}] [StoplistEnabled = {this.stoplistEnabled.ToString()}]"));

                var dict = new Dictionary<string, string>
                {
                    { "NoTagStopEnabled", this.noTagStopEnabled.GetValueOrDefault().ToString() },
                    { "StoplistEnabled", this.stoplistEnabled.GetValueOrDefault().ToString() },
                };
                this.hardwareServiceClient.SetHardwareConfiguration(dict);
            }
            catch (Exception ex)
            {
                this.broadcaster.BroadcastMessage(new NotificationMessage("TCP - Error sending Stoplist Settings", ex));
                // Disconnected is raised only when the send failed and IsConnected also reports no
                // connection; a send error on a live link is only logged.
                if (!this.IsConnected())
                {
                    this.HWServicesConnectionStatusUpdated?.Invoke(this, HardwareServicesConnectionStatus.Disconnected);
                }
            }
        }

        /// <summary>
        /// Runs synchronously with no catch, so failures reach the caller; the returned text is the
        /// server response's Status. Each call sends a fresh Guid and the fixed defaultCycleId.
        /// </summary>
        public string UpdateStopList(string fileData, string deviceGuid)
        {
            // Need to generate CRC for file in same method as HWS uses
            var crc = Encoding.ASCII.GetBytes(fileData).ComputeCRC(0u).ToShort();

            ApplicationManager.Instance.Broadcast(new NotificationMessage("Sending stoplist to HWS."));
            var response = this.hardwareServiceClient.StoplistUpdateCommand(fileData, Guid.NewGuid(), crc, defaultCycleId, null, deviceGuid);

            ApplicationManager.Instance.Broadcast(new NotificationMessage("Stoplist Send Status: " + response.Status));

            return response.Status;
        }

        /// <summary>
        /// Stores the limits and sends them once; unlike the stoplist flags, Messenger_Connected
        /// does not resend them.
        /// </summary>
        public void SendHwServicesTriggeredEventsSettings(int? zeroWeightAlertLimit, int? noRFIDAlertLimit)
        {
            this.zeroWeightAlertLimit = zeroWeightAlertLimit;
            this.noRFIDAlertLimit = noRFIDAlertLimit;
            this.SendHwServicesTriggeredEventsSettings();
        }

        private void SendHwServicesTriggeredEventsSettings()
        {
            try
            {
                this.broadcaster.BroadcastMessage(new NotificationMessage($"TCP - Sending HS Triggered Events Settings [ZeroWeightAlertLimit = {this.zeroWeightAlertLimit.ToString()}] [NoRFIDAlertLimit = {this.noRFIDAlertLimit.ToString()}]"));

                // Null limits are interpolated as empty strings, not 0; e.g. limits 3 and null
                // send "3" and "".
                var dict = new Dictionary<string, string>
                {
                    { "ZeroWeightCount", $"{this.zeroWeightAlertLimit}" },
                    { "NoRFIDReadCount", $"{this.noRFIDAlertLimit}" },
                };
                this.hardwareServiceClient.SetHardwareConfiguration(dict);
            }
            catch (Exception ex)
            {
                this.broadcaster.BroadcastMessage(new NotificationMessage("TCP - Error sending HS Triggered Events Settings", ex));
                if (!this.IsConnected())
                {
                    this.HWServicesConnectionStatusUpdated?.Invoke(this, HardwareServicesConnectionStatus.Disconnected);
                }
            }
        }

        /// <summary>
        /// Returns true and marks lift handling busy only if it was idle. A caller that gets false
        /// must not clear the flag, since the thread already handling a lift owns it.
        /// </summary>
        private bool IsReadyToProcessLift()
        {
            lock (this.liftProcessingInProgressLock)
            {
                if (this.liftProcessingInProgress)
                {
                    return false;
                }

                this.liftProcessingInProgress = true;

                return true;
            }
        }

        /// <summary>
        /// Same guard as IsReadyToProcessLift, for status updates.
        /// </summary>
        private bool IsReadyToProcessStatusUpdate()
        {
            lock (this.statusUpdateProcessingInProgressLock)
            {
                if (this.statusUpdateProcessingInProgress)
                {
                    return false;
                }

                this.statusUpdateProcessingInProgress = true;

                return true;
            }
        }

        /// <summary>
        /// Same guard as IsReadyToProcessLift, for triggered events.
        /// </summary>
        private bool IsReadyToProcessTriggeredEvent()
        {
            lock (this.triggeredEventProcessingInProgressLock)
            {
                if (this.triggeredEventProcessingInProgress)
                {
                    return false;
                }

                this.triggeredEventProcessingInProgress = true;

                return true;
            }
        }

        /// <summary>
        /// Dispatches on the record's exact runtime type, so subclasses of the three incoming types
        /// fall to the final branch. A record that meets a busy guard is dropped without
        /// acknowledgement. Lift and triggered records are filtered by export reference, status
        /// updates by timestamp; stoplist updates are neither guarded nor filtered.
        /// </summary>
        private void Messenger_RecordPublished(object sender, IOutboundRecord e)
        {
            try
            {
                if (e.GetType() == typeof(IncomingLiftRecord))
                {
                    if (!this.IsReadyToProcessLift())
                    {
                        // Returning here leaves the record unacknowledged.
                        return;
                    }

                    this.broadcaster.BroadcastMessage(new NotificationMessage("TCP - Published Lift: " + e.IType + " #" + e.ExportReference));

                    try
                    {
                        if (this.lastLiftRecord == null)
                        {
                            // Built once, from the first lift record's IType, and reused for all
                            // later lift records.
                            this.lastLiftRecord = new ExportReferencePersister(this.broadcaster, e.IType.ToString());
                        }

                        // An equal reference means this record was already handled, so it is only
                        // acknowledged again.
                        if (e.ExportReference != this.lastLiftRecord.GetExportReference())
                        {
                            // Processing comes before saving the reference, so if ProcessReceipt
                            // throws the reference is not stored and the record is not treated as
                            // handled.
                            this.liftEventHandler.ProcessReceipt((IncomingLiftRecord)e);
                            this.lastLiftRecord.SaveExportReference(e.ExportReference);

                            this.broadcaster.BroadcastMessage(new NotificationMessage("TCP - Processed " + e.IType + " #" + e.ExportReference));
                        }

                        this.AcknowledgeRecord(e);
                    }
                    catch (Exception exInner)
                    {
                        // Failures 1 to 5 for a reference leave the record unacknowledged; the
                        // sixth raises the count to 6, which is over 5, and acknowledges the
                        // record despite the error.
                        this.liftRecordErrors.TryGetValue(e.ExportReference, out var errorCount);
                        this.liftRecordErrors[e.ExportReference] = errorCount + 1;

                        if (this.liftRecordErrors[e.ExportReference] > 5)
                        {
                            this.AcknowledgeRecord(e);
                        }

                        this.broadcaster.BroadcastMessage(new NotificationMessage(exInner, "Messenger_RecordPublished"));
                    }
                    finally
                    {
                        // Cleared in finally so an exception cannot leave lift handling marked
                        // busy.
                        this.liftProcessingInProgress = false;
                    }
                }
                else if (e.GetType() == typeof(IncomingStatusUpdate))
                {
                    if (!this.IsReadyToProcessStatusUpdate())
                    {
                        return;
                    }

                    this.broadcaster.BroadcastMessage(new NotificationMessage("TCP - Published Status: " + e.IType + " #" + e.ExportReference));

                    try
                    {
                        var update = (IncomingStatusUpdate)e;
                        // Updates no newer than the last accepted timestamp are acknowledged
                        // without raising anything.
                        if (update.Timestamp > this.lastReceivedStatusUpdate)
                        {
                            this.lastReceivedStatusUpdate = update.Timestamp;
                            var statusEvent = new HardwareStatusEventEntity()
                            {
                                ExportReference = update.ExportReference,
                                HardwareStatus = new HardwareStatus(update.HardwareStatus),
                                InstallationGuid = update.InstallationGuid,
                                Timestamp = update.Timestamp,
                                StatusEventId = 0,
                            };

                            // Raised only on a change; e.g. a newer update with the same version
                            // and RunningOk true after an earlier true raises nothing but still
                            // moves the stored timestamp forward.
                            if (statusEvent.HardwareStatus.StoplistVersion != this.currentStopListVersion || statusEvent.HardwareStatus.RunningOk != this.runningOK)
                            {
                                this.currentStopListVersion = statusEvent.HardwareStatus.StoplistVersion;
                                this.runningOK = statusEvent.HardwareStatus.RunningOk;
                                this.HWServicesHardwareStatusUpdated?.Invoke(sender, statusEvent);
                            }
                        }

                        this.AcknowledgeRecord(e);
                    }
                    catch (Exception exInner)
                    {
                        // Status failures are neither counted nor acknowledged.
                        this.broadcaster.BroadcastMessage(new NotificationMessage(exInner, "Messenger_RecordPublished"));
                    }
                    finally
                    {
                        this.statusUpdateProcessingInProgress = false;
                    }
                }
                else if (e.GetType() == typeof(IncomingTriggeredEvent))
                {
                    if (!this.IsReadyToProcessTriggeredEvent())
                    {
                        return;
                    }

                    this.broadcaster.BroadcastMessage(new NotificationMessage("TCP - Published Triggered Event: " + e.IType + " #" + e.ExportReference));

                    try
                    {
                        if (this.lastTriggeredEvent == null)
                        {
                            this.lastTriggeredEvent = new ExportReferencePersister(this.broadcaster, e.IType.ToString());
                        }

                        // The event is raised before the reference is saved, so a throwing
                        // subscriber leaves the reference unsaved and the failure is counted below
                        // like a lift failure.
                        if (e.ExportReference != this.lastTriggeredEvent.GetExportReference())
                        {
                            var incomingEvent = (IncomingTriggeredEvent)e;
                            var triggeredEvent = new HardwareTriggeredEventEntity()
                            {
                                HardwareTriggeredEventId = 0,
                                Timestamp = incomingEvent.HardwareTriggeredEventTimestamp,
                                AdditionalInfo = incomingEvent.AdditionalInfo,
                                ExportReference = incomingEvent.ExportReference,
                                IType = incomingEvent.IType,
                                Latitude = incomingEvent.Latitude,
                                Longitude = incomingEvent.Longitude,
                                GpsTimestamp = incomingEvent.GpsTimestamp,
                                EventType = incomingEvent.EventType,
                            };
                            this.HWServicesHardwareTriggeredEventReceived?.Invoke(sender, triggeredEvent);
                            this.lastTriggeredEvent.SaveExportReference(e.ExportReference);
                        }

                        this.AcknowledgeRecord(e);
                    }
                    catch (Exception exInner)
                    {
                        this.triggeredEventErrors.TryGetValue(e.ExportReference, out var errorCount);
                        this.triggeredEventErrors[e.ExportReference] = errorCount + 1;

                        if (this.triggeredEventErrors[e.ExportReference] > 5)
                        {
                            this.AcknowledgeRecord(e);
                        }

                        this.broadcaster.BroadcastMessage(new NotificationMessage(exInner, "Messenger_RecordPublished"));
                    }
                    finally
                    {
                        this.triggeredEventProcessingInProgress = false;
                    }
                }
                else
                {
                    // A type pattern is used here, so derived stoplist types also match. These
                    // records are acknowledged with the stoplist response wait.
                    if (e is StoplistUpdate stoplistUpdate)
                    {
                        this.broadcaster.BroadcastMessage(new NotificationMessage("TCP - StopList Update Status: " + e.IType + " #" + e.ExportReference));

                        var stoplistTriggeredEvent = new StopListTriggeredEvent() { Status = stoplistUpdate.Status, FileName = stoplistUpdate.FileData, Date = stoplistUpdate.Date };
                        this.StopListStatusUpdated?.Invoke(this, stoplistTriggeredEvent);
                        this.AcknowledgeRecord(e, this.defaultTimeoutForStopList);
                    }
                    else
                    {
                        // Other record types are logged but not acknowledged.
                        this.broadcaster.BroadcastMessage(new NotificationMessage("TCP - Unhandled record type published: " + e.IType + " #" + e.ExportReference));
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches failures outside the inner handlers, such as one in the stoplist branch
                // or an acknowledgement that throws inside an inner catch.
                this.broadcaster.BroadcastMessage(new NotificationMessage("TCP - Error processing RecordPublished record: " + e.IType + " #" + e.ExportReference, ex));
            }
        }

        /// <summary>
        /// Acknowledges a single record; only the stoplist branch supplies a wait, others pass
        /// null. The notice is broadcast only after AcknowledgeRecords returns.
        /// </summary>
        private void AcknowledgeRecord(IOutboundRecord e, TimeSpan? waitForResponse = null)
        {
            this.hardwareServiceClient.AcknowledgeRecords([e], waitForResponse);
            this.broadcaster.BroadcastMessage(new NotificationMessage("TCP - Acknowledged " + e.IType + " #" + e.ExportReference));
        }

        /// <summary>
        /// Handlers are removed and the client cleared only when the disconnect message reports
        /// success; on failure the client and its handlers stay in place. RecordPublished is
        /// removed by Messenger_Disconnected, not here.
        /// </summary>
        public void Stop()
        {
            try
            {
                this.broadcaster.BroadcastMessage(new NotificationMessage("TCP - Disconnecting client"));

                this.broadcaster.BroadcastMessage(new DisconnectTcpHardwareServiceClientMessage(null, disconnectComplete =>
                {
                    if (disconnectComplete)
                    {
                        this.broadcaster.BroadcastMessage(new NotificationMessage("TCP - Disconnected client successfully"));

                        this.hardwareServiceClient.Connected -= this.Messenger_Connected;
                        this.hardwareServiceClient.Disconnected -= this.Messenger_Disconnected;
                        this.hardwareServiceClient.Faulted -= this.Messenger_Faulted;
                        this.hardwareServiceClient = null;
                    }
                    else
                    {
                        this.broadcaster.BroadcastMessage(new NotificationMessage("TCP - Problem disconnecting client"));
                    }
                }));
            }
            catch (Exception ex)
            {
                this.broadcaster.BroadcastMessage(new NotificationMessage("Exception in HardwareServicesClient.Stop()", ex));
            }
        }

        /// <summary>
        /// Sends the enum member's name as the command text; any exception, including one from an
        /// unset client, is broadcast and reported as false.
        /// </summary>
        public bool TriggerCalvariaCommand(CalvariaCommand type)
        {
            try
            {
                return this.hardwareServiceClient.CalvariaCommand(type.ToString(), 1, "1");
            }
            catch (Exception ex)
            {
                this.broadcaster.BroadcastMessage(new NotificationMessage("Exception in TriggerCalvariaCommand", ex));
                return false;
            }
        }
    }
}
