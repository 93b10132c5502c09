/*
 * Runs two polling loops that move entity data between the device and a server by raising events
 * that registered entity handlers subscribe to. Start repeats a cycle: probe the server, ask
 * inbound handlers to notify the server of received items, ask outbound handlers to send, then
 * request full or minor inbound data, and sleep between cycles. StartStopListSync follows the same
 * pattern on its own schedule, timed from a persisted last-sync time. Both loops share one
 * ManualResetEvent that PauseSync and ResumeSync close and open, and that registered handlers also
 * receive; both end when _isStopped is set, and ForceSync cuts their waits short.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client.Sync.Handler;
using SYNOLIO.Mobile.Entity;
using CommonServiceLocator;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;

namespace SYNOLIO.Mobile.Client.Sync
{
    public class SyncController : Broadcaster, INotifyPropertyChanged, ISyncController
    {
        /// <summary>
        /// Set after the first cycle that finishes without an exception, so SkipFirstSync only
        /// suppresses the transfer steps of the first such cycle.
        /// </summary>
        private bool syncedOnce;
        private bool isSyncInProgress;
        private bool isStopListSyncInProgress;
        /// <summary>
        /// Total wait between main cycles, spent in slices of snoozePeriod; both are passed
        /// straight to Thread.Sleep, so they are in milliseconds.
        /// </summary>
        private int synchronisePeriod;
        private int snoozePeriod;
        /// <summary>
        /// Set by ForceSync and polled between snoozes in Sleep to end the wait early; Sleep clears
        /// it on exit.
        /// </summary>
        private bool wakeThread;
        /// <summary>
        /// Polled by StopListSleep to end the stop-list wait early; cleared when it is honoured.
        /// </summary>
        private bool wakeStopListThread;

        /// <summary>
        /// When true, the first cycle still probes, raises CycleComplete and sleeps, but sends and
        /// requests nothing.
        /// </summary>
        public bool SkipFirstSync { get; set; }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public event EventHandler RequestToNotifyServerOfReceived;

        public event RequestInboundEventHandler RequestToRequestInbound;

        public event RequestInboundEventHandler RequestToRequestMinorInbound;

        public event RequestInboundEventHandler RequestToRequestStopListInbound;

        public event EventHandler<RequestOutboundEventArgs<MobileEntity>> RequestToSendOutbound;

        public event ExceptionThrownEventHandler ExceptionThrown;

        public event EventHandler LoadPersistentDataComplete;

        public event EventHandler CycleComplete;

        public event EventHandler Stopped;

        public event EventHandler<EntityEventArgs> NewOutboundError;

        /// <summary>
        /// Chooses RequestToRequestMinorInbound instead of RequestToRequestInbound for the next
        /// cycle; Sleep sets it only when a full wait runs out without a wake-up.
        /// </summary>
        private bool IsMinorSync { get; set; }

        /// <summary>
        /// Holds IsMinorSync across a pause, because PauseSync clears it and ResumeSync puts it
        /// back.
        /// </summary>
        private bool PreviousMinorSyncStatus { get; set; }

        /// <summary>
        /// Lets the stop-list loop skip its timed wait once; set by ForceSync and cleared after a
        /// stop-list request is raised or refused.
        /// </summary>
        private bool IsForceStopListSync { get; set; }

        /// <summary>
        /// Local time of the last stop-list request, also written to configuration so the schedule
        /// survives a restart; null means run the stop-list sync without waiting.
        /// </summary>
        private DateTime? StopListSyncTime { get; set; }

        public bool IsSyncInProgress
        {
            get { return isSyncInProgress; }
            set
            {
                if (isSyncInProgress != value)
                {
                    isSyncInProgress = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsSyncInProgress"));
                }
            }
        }

        public bool IsStopListSyncInProgress
        {
            get { return isStopListSyncInProgress; }
            set
            {
                if (isStopListSyncInProgress != value)
                {
                    isStopListSyncInProgress = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsStopListSyncInProgress"));
                }
            }
        }

        //Added this to enable external stopping of the sync process, but not when resuming from a pause
        public bool _isStopped { get; set; }

        /// <summary>
        /// Ends only the stop-list loop, while _isStopped ends both loops.
        /// </summary>
        public bool _isStopListSyncStopped { get; set; }

        /// <summary>
        /// Starts signalled, so WaitOne passes until PauseSync resets it; the same instance is
        /// handed to every registered handler.
        /// </summary>
        private readonly ManualResetEvent manualResetEvent = new(true);

        public SyncController(IBroadcastController broadcastController, int synchronisePeriod, int snoozePeriod) : base(broadcastController)
        {
            try
            {
                this.synchronisePeriod = synchronisePeriod;
                this.snoozePeriod = snoozePeriod;
            }
            catch (Exception exception)
            {
                OnExceptionThrown(this, new ExceptionThownEventArgs(exception));
            }
        }

        private void OnExceptionThrown(object sender, ExceptionThownEventArgs e)
        {
            ExceptionThrown?.Invoke(sender, e);
        }

        private void OnLoadPersistentDataComplete(object sender, EventArgs e)
        {
            LoadPersistentDataComplete?.Invoke(sender, e);
        }

        /// <summary>
        /// Empty hook for subclasses, called once per main cycle after the pause gate and before
        /// the connection probe.
        /// </summary>
        protected virtual void OnBeforeCycle(object sender, EventArgs e)
        {
        }

        protected virtual void OnCycleComplete(object sender, EventArgs e)
        {
            CycleComplete?.Invoke(sender, e);
        }

        private void OnRequestToNotifyServerOfReceived(object sender, EventArgs e)
        {
            RequestToNotifyServerOfReceived?.Invoke(sender, e);
        }

        private void OnRequestToRequestInbound(object sender, RequestInboundEventArgs e)
        {
            RequestToRequestInbound?.Invoke(sender, e);
        }

        /// <summary>
        /// Does nothing unless a stop-list handler is registered.
        /// </summary>
        private void OnRequestToRequestStopListInbound(object sender, RequestInboundEventArgs e)
        {
            if (RequestToRequestStopListInbound != null)
            {
                // The time is saved before the request is raised, so the next wait is measured
                // from the start of this request even if the handler takes long or throws.
                SaveStopListSyncedTime(DateTime.Now);

                RequestToRequestStopListInbound?.Invoke(sender, e);

                // Reached only if the handlers return normally; an exception leaves the force flag
                // set for the next loop pass.
                IsForceStopListSync = false;
            }
        }

        private void OnRequestToRequestMinorInbound(object sender, RequestInboundEventArgs e)
        {
            RequestToRequestMinorInbound?.Invoke(sender, e);
        }

        private void OnRequestToSendOutbound(object sender, RequestOutboundEventArgs<MobileEntity> e)
        {
            RequestToSendOutbound?.Invoke(sender, e);
        }

        private void OnStopped(object sender, EventArgs e)
        {
            Stopped?.Invoke(sender, e);
        }

        /// <summary>
        /// Blocks the calling thread until Stop is called, then raises Stopped; it is meant to run
        /// on its own thread.
        /// </summary>
        public void Start()
        {
            wakeThread = false;
            _isStopped = false;
            IsMinorSync = false;
            while (!_isStopped)
            {
                try
                {
                    DateTime syncStartedDateTime = DateTime.UtcNow;
                    Broadcast(new NotificationMessage("#Stats: Sync Start :" + syncStartedDateTime.ToString()));
                    IsSyncInProgress = true;
                    // Pause gate: blocks here while PauseSync is in effect, and again after each
                    // step, so a pause takes effect between steps rather than in the middle of
                    // one.
                    manualResetEvent.WaitOne();
                    OnBeforeCycle(this, new EventArgs());

                    // The connection is probed before every step, so losing the server partway
                    // through skips the remaining steps and the final message reports CantConnect.
                    bool canConnect = CanConnect();

                    // For example, with SkipFirstSync true the first pass skips this block and
                    // sets syncedOnce, so from the second pass on every step runs.
                    if (!SkipFirstSync || syncedOnce)
                    {
                        if (canConnect)
                        {
                            Broadcast(new NotificationMessage(Resources.strings.NotifyingServerOfReceivedItems));
                            OnRequestToNotifyServerOfReceived(this, new EventArgs());
                            manualResetEvent.WaitOne();
                            canConnect = CanConnect();
                        }

                        if (canConnect)
                        {
                            Broadcast(new NotificationMessage(Resources.strings.SendingOutboundItems));
                            OnRequestToSendOutbound(this, new RequestOutboundEventArgs<MobileEntity>(null));
                            manualResetEvent.WaitOne();
                            canConnect = CanConnect();
                        }

                        if (canConnect)
                        {  
                            Broadcast(new NotificationMessage(Resources.strings.RequestingInboundItems));
                            // A cycle entered after an uninterrupted sleep is minor and reaches
                            // only handlers registered with isMinorSync true; the first cycle and
                            // any cycle woken by ForceSync are full.
                            if (IsMinorSync)
                            {
                                OnRequestToRequestMinorInbound(this, new RequestInboundEventArgs());
                            } 
                            else
                            {
                                OnRequestToRequestInbound(this, new RequestInboundEventArgs());
                            } 
                        }
                    }

                    // Raised on every pass, including skipped first syncs and passes that could
                    // not connect.
                    OnCycleComplete(this, new EventArgs());

                    if (canConnect)
                    {
                        Broadcast(new NotificationMessage(Resources.strings.Idle));
                    }
                    else
                    {
                        Broadcast(new NotificationMessage(string.Format(Resources.strings.CantConnect, DateTime.Now.ToLongTimeString())));
                    }

                    IsSyncInProgress = false;
                    syncedOnce = true;
                    // Reset before sleeping so that only Sleep decides whether the next cycle is
                    // minor.
                    IsMinorSync = false;
                    Sleep();
                }
                catch (ThreadAbortException)
                {
                    break;
                }
                catch (Exception e)
                {
                    // Errors thrown by listeners while reporting the exception are swallowed so
                    // the loop can sleep and retry rather than end.
                    try
                    {
                        Broadcast(new NotificationMessage(Resources.strings.ExceptionDuringPoll, e));
                        OnExceptionThrown(this, new ExceptionThownEventArgs(e));
                        OnCycleComplete(this, new EventArgs());
                    }
                    catch
                    {
                    }

                    IsMinorSync = false;
                    Sleep();
                }
            }

            OnStopped(this, new EventArgs());
        }

        /// <summary>
        /// Blocks the calling thread until StopStopListSync or Stop is called.
        /// </summary>
        public void StartStopListSync()
        {
            wakeStopListThread = false;
            _isStopListSyncStopped = false;
            // Read once per call, so a change to EnforceStopListSync takes effect only on the next
            // StartStopListSync.
            bool isEnforceStopListSync = ApplicationManager.Instance.GetConfiguration().EnforceStopListSync;
            while (!_isStopped && !_isStopListSyncStopped)
            {
                try
                {
                    // Skips the pass while another stop-list pass is still marked in progress.
                    if (IsStopListSyncInProgress)
                    {
                        continue;
                    }

                    // When enforcement is off, a ForceSync request is dropped and the loop returns
                    // to its timed schedule on the next pass.
                    if (IsForceStopListSync && !isEnforceStopListSync)
                    {
                        IsForceStopListSync = false;
                        continue;
                    }

                    if (!IsForceStopListSync)
                    {
                        // A false result (woken, stopped, or no positive polling period) restarts
                        // the pass without syncing; if the wake came from ForceSync, the force
                        // flag set with it then bypasses the wait on the next pass.
                        if (StopListSyncTime != null && !StopListSleep())
                        {
                            continue;
                        }
                    }
                    
                    DateTime syncStartedDateTime = DateTime.UtcNow;
                    Broadcast(new NotificationMessage("#Stats: Stop List Sync Start :" + syncStartedDateTime.ToString()));
                    
                    IsStopListSyncInProgress = true;
                    // Shares the pause gate with the main loop, so PauseSync holds both loops.
                    manualResetEvent.WaitOne();
                    bool canConnect = CanConnect();

                    if (canConnect)
                    {
                        Broadcast(new NotificationMessage(Resources.strings.NotifyingServerOfReceivedItems));
                        OnRequestToNotifyServerOfReceived(this, new EventArgs());
                        manualResetEvent.WaitOne();
                        canConnect = CanConnect();
                    }

                    if (canConnect)
                    {
                    
                        Broadcast(new NotificationMessage(Resources.strings.RequestingInboundItems));
                        // The stop-list handler also subscribes to
                        // RequestToNotifyServerOfReceived, so the notify step above reaches it,
                        // and the main loop's notify step reaches it too.
                        OnRequestToRequestStopListInbound(this, new RequestInboundEventArgs());
                    }

                    OnCycleComplete(this, new EventArgs());

                    if (canConnect)
                    {
                        Broadcast(new NotificationMessage(Resources.strings.Idle));

                    }
                    else
                    {
                        Broadcast(new NotificationMessage(string.Format(Resources.strings.CantConnect, DateTime.Now.ToLongTimeString())));
                    }
                }
                catch (ThreadAbortException)
                {
                    break;
                }
                catch (Exception e)
                {

                    try
                    {
                        Broadcast(new NotificationMessage(Resources.strings.ExceptionDuringPoll, e));
                        OnExceptionThrown(this, new ExceptionThownEventArgs(e));
                        OnCycleComplete(this, new EventArgs());
                    }
                    catch
                    {
                    }
                }
                finally
                {
                    // Runs on every exit from the try block, including the continue paths, so the
                    // in-progress flag never stays set after a pass.
                    IsStopListSyncInProgress = false;
                }
            }
        }

        /// <summary>
        /// Waits up to synchronisePeriod in snoozePeriod slices, checking Stop and ForceSync
        /// between slices.
        /// </summary>
        private void Sleep()
        {
            // For example, 60000 / 1000 gives 60 one-second snoozes; a period shorter than the
            // snooze gives 0 and no wait, and snoozePeriod must not be 0.
            int sleeps = synchronisePeriod / snoozePeriod;

            for (var i = 0; i < sleeps; i++)
            {
                if (_isStopped)
                {
                    break;
                }

                // A wake-up ends the wait with IsMinorSync false, so the forced cycle is a full
                // one.
                if (wakeThread)
                {
                    IsMinorSync = false;
                    IsSyncInProgress = true;
                    break;
                }

                Thread.Sleep(snoozePeriod);
                IsSyncInProgress = false;

                // IsSyncInProgress was just set false, so this holds on the last snooze; only a
                // wait that runs to completion marks the next cycle minor.
                if (i + 1 == sleeps && !IsSyncInProgress)
                {
                    IsMinorSync = true;
                }
            }

            // Clears any wake request that arrived during the last slice or after the loop ended,
            // so it does not shorten the following wait.
            wakeThread = false;
        }

        /// <summary>
        /// Returns true only after waiting out the rest of the stop-list polling period; returns
        /// false straight away when there is nothing to wait for, or when the wait is stopped or
        /// woken.
        /// </summary>
        private bool StopListSleep()
        {
            int stopListCallPeriod = ApplicationManager.Instance.StopListPollingPeriod.GetValueOrDefault();
            // StopListPollingPeriod is in minutes; a missing or non-positive value returns false
            // on every pass, so no timed stop-list sync happens.
            if (stopListCallPeriod <= 0)
            {
                return false;
            }

            if (StopListSyncTime == null)
            {
                return false;
            }

            // For example, a period of 5 gives 5 * 60 * 1000 = 300000 ms.
            int stopListCallPeriodInMilliseconds = stopListCallPeriod * 60 * 1000;
            TimeSpan timeSinceStopListSync = DateTime.Now - StopListSyncTime.Value;
            int elapsedMilliseconds = (int)timeSinceStopListSync.TotalMilliseconds;

            // Time left until the next due sync: a request made 120000 ms ago with a 300000 ms
            // period leaves about 180000 ms, and an overdue request leaves 0.
            int sleepTime = elapsedMilliseconds < stopListCallPeriodInMilliseconds ? (int)(StopListSyncTime.Value.AddMilliseconds(stopListCallPeriodInMilliseconds) - DateTime.Now).TotalMilliseconds : 0;

            // 180000 / 1000 gives 180 snoozes; a remainder shorter than one snooze gives 0 and the
            // method returns true at once.
            int sleeps = sleepTime / snoozePeriod;

            for (int index = 0; index < sleeps; index++)
            {
                if (_isStopped || _isStopListSyncStopped)
                {
                    return false;
                }

                // The wake flag is consumed here, so a single ForceSync wakes this wait only once.
                if (wakeStopListThread)
                {
                    wakeStopListThread = false;
                    return false;
                }

                Thread.Sleep(snoozePeriod);
            }
            return true;

        }

        /// <summary>
        /// Keeps the in-memory time and the stored configuration value in step, so a restart
        /// resumes the same schedule.
        /// </summary>
        private void SaveStopListSyncedTime(DateTime? savingValue)
        {
            StopListSyncTime = savingValue;

            Configuration.ConfigurationHelper.WriteConfiguration(config =>
            {
                config.ConfigurationCollection.StopListSyncedTime = savingValue;
            });
        }

        /// <summary>
        /// Only raises flags; the loops act on them at their next check between snoozes, so a cycle
        /// already running is not interrupted.
        /// </summary>
        public void ForceSync()
        {
            Broadcast(new NotificationMessage("Force Sync"));
            wakeThread = true;

            // The stop-list loop is woken and forced only when a stop-list handler is registered.
            if (RequestToRequestStopListInbound != null)
            {
                wakeStopListThread = true;
                IsForceStopListSync = true;
            }
        }

        /// <summary>
        /// The main loop finishes its current pass, leaves Sleep at the next slice and raises
        /// Stopped; the stop-list loop also checks this flag.
        /// </summary>
        public void Stop()
        {
            _isStopped = true;
            IsMinorSync = false;
        }

        public void StopStopListSync()
        {
            _isStopListSyncStopped = true;
        }

        /// <summary>
        /// Restores the minor flag saved by PauseSync, then opens the gate for both loops and for
        /// handlers waiting on it.
        /// </summary>
        public void ResumeSync()
        {
            IsMinorSync = PreviousMinorSyncStatus;
            Broadcast(new NotificationMessage("Resume Sync"));
            manualResetEvent.Set();
        }

        /// <summary>
        /// Saves and clears IsMinorSync before closing the gate; the loops block at their next
        /// WaitOne.
        /// </summary>
        public void PauseSync()
        {
            PreviousMinorSyncStatus = IsMinorSync;
            IsMinorSync = false;
            Broadcast(new NotificationMessage("Pause Sync"));
            manualResetEvent.Reset();
        }

        /// <summary>
        /// Builds a new service client for each probe, using the server address from the current
        /// configuration.
        /// </summary>
        protected bool CanConnect()
        {
            string webServiceAddress = ApplicationManager.Instance.GetConfiguration().ServerAddress;
            bool isConnected = false;
            using (MobileEntityService mobileEntityService = new(webServiceAddress, 10000))
            {
                try
                {
                    isConnected = mobileEntityService.ProbeConnection();
                }
                catch (Exception ex)
                {
                    // Checks device connectivity only for the message, so the log shows whether
                    // the network or the web service was unreachable.
                    bool isConnectionAvailable = ApplicationManager.Instance.ConnectivityService.IsConnected();
                    Broadcast(new NotificationMessage($"Could not connect to web service in SyncController, Is Connected: {isConnectionAvailable}", ex));
                    isConnected = false;
                }
            }

            return isConnected;
        }

        /// <summary>
        /// Inbound handlers always take full inbound requests and notify requests; isMinorSync also
        /// adds them to minor cycles, and outbound handlers also have their errors forwarded
        /// through NewOutboundError.
        /// </summary>
        public void RegisterHandler(IEntityHandler handler, bool isMinorSync)
        { 
            // Handlers get the controller's pause gate, so a pause affects them as well.
            handler.ManualResetEvent = manualResetEvent;
            if (handler is IInboundEntityHandler)
            {
                RequestToRequestInbound += (handler as IInboundEntityHandler).OnRequestToRequestInbound;
                if (isMinorSync)
                {
                    RequestToRequestMinorInbound += (handler as IInboundEntityHandler).OnRequestToRequestInbound;
                }
                RequestToNotifyServerOfReceived += (handler as IInboundEntityHandler).OnRequestToNotifyServerOfReceived;
            }

            if (handler is IOutboundEntityHandler)
            {
                RequestToSendOutbound += (handler as IOutboundEntityHandler).OnRequestToSendOutbound;
                (handler as IOutboundEntityHandler).NewOutboundError += OnNewOutboundError;
            }
        }

        /// <summary>
        /// Only one stop-list handler can be registered; while one is subscribed, further calls are
        /// ignored.
        /// </summary>
        public void RegisterStopListHandler(IEntityHandler handler)
        {
            if (RequestToRequestStopListInbound == null)
            {
                // Restores the last stop-list time from configuration, so the first wait continues
                // the saved schedule.
                StopListSyncTime = ApplicationManager.Instance.GetConfiguration().StopListSyncedTime;
                handler.ManualResetEvent = manualResetEvent;
                RequestToRequestStopListInbound += (handler as IInboundEntityHandler).OnRequestToRequestInbound; RequestToNotifyServerOfReceived += (handler as IInboundEntityHandler).OnRequestToNotifyServerOfReceived;
            }
        }

        /// <summary>
        /// Removes the handler from both full and minor inbound events; removing a delegate that
        /// was never added does nothing in C#.
        /// </summary>
        public void UnregisterHandler(IEntityHandler handler)
        {
            if (handler is IInboundEntityHandler)
            {
                RequestToRequestInbound -= (handler as IInboundEntityHandler).OnRequestToRequestInbound;
                RequestToRequestMinorInbound -= (handler as IInboundEntityHandler).OnRequestToRequestInbound;
                RequestToNotifyServerOfReceived -= (handler as IInboundEntityHandler).OnRequestToNotifyServerOfReceived;
            }

            if (handler is IOutboundEntityHandler)
            {
                RequestToSendOutbound -= (handler as IOutboundEntityHandler).OnRequestToSendOutbound;
                (handler as IOutboundEntityHandler).NewOutboundError -= OnNewOutboundError;
            }
        }

        /// <summary>
        /// Removes the stop-list handler from both stop-list requests and notify requests, which
        /// lets RegisterStopListHandler accept a new handler afterwards.
        /// </summary>
        public void UnregisterStopListHandler(IEntityHandler handler)
        {
            if (RequestToRequestStopListInbound != null)
            {
                RequestToRequestStopListInbound -= (handler as IInboundEntityHandler).OnRequestToRequestInbound;
                RequestToNotifyServerOfReceived -= (handler as IInboundEntityHandler).OnRequestToNotifyServerOfReceived;
            }                      
        }

        /// <summary>
        /// Passes outbound handler errors on to the controller's own NewOutboundError subscribers.
        /// </summary>
        private void OnNewOutboundError(object sender, EntityEventArgs e)
        {
            NewOutboundError?.Invoke(sender, e);
        }
    }
}
