/*
 * Fronts an ISyncController: re-raises the controller's events, starts it on a background thread,
 * and keeps its own list of the handlers registered with it. Start needs at least one registered
 * handler, and the offline flag is copied to each handler at registration and whenever it changes.
 * A stop requested during a sync is deferred through one-shot CycleComplete subscriptions. These
 * may force one further sync before the controller is stopped, sent queues are cleared and
 * handlers are unregistered.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client.Sync.Handler;
using SYNOLIO.Mobile.Entity;
using Autofac;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace SYNOLIO.Mobile.Client.Sync
{
    public class SyncManager : Broadcaster, ISyncManager
    {
        public event EventHandler SynchroniserStarted;
        public event EventHandler SynchroniserStopped;
        public event EventHandler CycleComplete;
        public event EventHandler<EntityEventArgs> NewOutboundError;
        public event ExceptionThrownEventHandler SynchronisationException;

        public bool IsStarted { get; private set; }
        public DateTime LastStartTime { get; private set; }

        /// <summary>
        /// Returns false when no controller is set. Otherwise it reads the controller's flag on
        /// each call, so the value can change between calls.
        /// </summary>
        public bool IsSyncInProgress { get { return syncController != null && syncController.IsSyncInProgress; } } 

        public bool IsStopListSyncInProgress { get { return syncController != null && syncController.IsStopListSyncInProgress; } }

        public bool IsWorkingOffline { get; private set; }

        private readonly ISyncController syncController;

        /// <summary>
        /// Mirrors every handler passed to the controller, normal and stop-list alike. It backs the
        /// Start check, offline updates, queue clearing and outbox copies.
        /// </summary>
        private readonly IList<IEntityHandler> entityHandlers = new List<IEntityHandler>();

        /// <summary>
        /// Both Start and StartStopListSync overwrite this field, so it holds only the most
        /// recently started thread.
        /// </summary>
        private Thread synchroniserThread;

        public SyncManager(IBroadcastController broadcastController, ISyncController syncController) : base(broadcastController)
        {
            this.syncController = syncController;
            // Subscribed once here for the manager's lifetime. The forwarders below pass the
            // controller's sender through, so subscribers see the controller rather than this
            // manager as the sender.
            this.syncController.ExceptionThrown += OnSynchronisationException;
            this.syncController.CycleComplete += OnCycleComplete;
            this.syncController.NewOutboundError += OnNewOutboundError;
            this.syncController.Stopped += OnSynchroniserStopped;
        }

        private void OnSynchronisationException(object sender, ExceptionThownEventArgs e)
        {
            if (SynchronisationException != null) { SynchronisationException(sender, e); }
        }

        private void OnCycleComplete(object sender, EventArgs e)
        {
            if (CycleComplete != null) { CycleComplete(sender, e); }
        }

        private void OnNewOutboundError(object sender, EntityEventArgs e)
        {
            if (NewOutboundError != null) { NewOutboundError(sender, e); }
        }

        private void OnSynchroniserStopped(object sender, EventArgs e)
        {
            if (SynchroniserStopped != null)
            {
                SynchroniserStopped(sender, e);
            }
        }

        private void StartSyncController(bool skipFirstSync)
        {
            synchroniserThread = new Thread(() =>
            {
                // SkipFirstSync is set on the background thread just before Start.
                // SynchroniserStarted is raised on that same thread once Start returns, not on the
                // caller's thread.
                syncController.SkipFirstSync = skipFirstSync;
                syncController.Start();
                if (SynchroniserStarted != null)
                {
                    SynchroniserStarted(this, new EventArgs());
                }
            });
            // A background thread does not keep the process alive when the application exits.
            synchroniserThread.IsBackground = true;
            synchroniserThread.Start();
        }

        public void Start()
        {
            Start(false);
        }

        public void Start(bool skipFirstSync)
        {
            // With no handlers this throws before any thread is created.
            if (entityHandlers == null || entityHandlers.Count == 0) { throw new Exception("No handlers are registered with the synchroniser."); }

            StartSyncController(skipFirstSync);

            // IsStarted and LastStartTime are set as soon as the thread is launched, possibly
            // before the controller has started. LastStartTime is in local time.
            IsStarted = true;
            LastStartTime = DateTime.Now;
        }

        public void StartStopListSync()
        {
            // Runs the stop-list sync on its own background thread and leaves IsStarted and
            // LastStartTime unchanged.
            synchroniserThread = new Thread(() =>
            {
                syncController.StartStopListSync();
            });
            synchroniserThread.IsBackground = true;
            synchroniserThread.Start();
        }

        public void StopStopListSync()
        {
            syncController.StopStopListSync();
        }

        public void Stop(bool runUntilNextSync)
        {
            // While either sync is running, stopping waits for the controller's next
            // CycleComplete. Otherwise it happens now.
            if (IsSyncInProgress || IsStopListSyncInProgress)
            {
                if (runUntilNextSync)
                {
                    // Example: with runUntilNextSync true and a sync in progress, the next
                    // CycleComplete calls DoStop(true). That forces another sync and stops after
                    // the following cycle.
                    syncController.CycleComplete += OnCycleCompleteDoStopAfterFurtherSync;
                }
                else
                {
                    syncController.CycleComplete += OnCycleCompleteDoStop;
                }
            }
            else
            {
                DoStop(runUntilNextSync);
            }
        }

        public void ForceSync()
        {
            if (!IsSyncInProgress || !IsStopListSyncInProgress)
            {
                syncController.ForceSync();
            }
        }

        public void PauseSync()
        {
            syncController.PauseSync();
        }

        public void ResumeSync()
        {
            syncController.ResumeSync();
        }

        public void StopSync()
        {
            // Unlike the deferred stop, this also cancels inbound queues. Clearing and cancelling
            // run before UnregisterAllHandlers because they iterate the handler list that
            // unregistering empties.
            syncController.Stop();
            ClearSentQueues();
            CancelInboundQueues();
            UnregisterAllHandlers();
            IsStarted = false;
        }

        private void OnCycleCompleteDoStop(object sender, EventArgs e)
        {
            // Unsubscribing first makes this handler one-shot, so later cycles do not trigger
            // another stop.
            syncController.CycleComplete -= OnCycleCompleteDoStop;
            DoStop(false);
        }

        private void OnCycleCompleteDoStopAfterFurtherSync(object sender, EventArgs e)
        {
            syncController.CycleComplete -= OnCycleCompleteDoStopAfterFurtherSync;
            DoStop(true);
        }

        private void DoStop(bool runUntilNextSync)
        {
            // The extra sync happens only when at least one handler is online. If every handler is
            // offline, or none is registered, Any returns false and the controller stops at once.
            if (runUntilNextSync && GetEntityHandlers().Any(handler => !handler.IsWorkingOffline))
            {
                syncController.ForceSync();
                // The follow-up stop calls DoStop(false), so the chain ends after one further
                // cycle.
                syncController.CycleComplete += OnCycleCompleteDoStop;
            }
            else
            {
                syncController.Stop();
                ClearSentQueues();
                UnregisterAllHandlers();
                IsStarted = false;
            }
        }
        public void RegisterHandler(IEntityHandler handler, bool isMinorSync = false)
        {
            Broadcast(new NotificationMessage(String.Format(Resources.strings.BeingRegisteredWith, handler.GetType().FullName, this.GetType().FullName)));
            // A new handler takes the manager's current offline flag, and SetIsWorkingOffline
            // later updates it along with the rest.
            handler.IsWorkingOffline = IsWorkingOffline;

            syncController.RegisterHandler(handler, isMinorSync);
            entityHandlers.Add(handler);
        }

        public void RegisterStopListHandler(IEntityHandler handler)
        {
            Broadcast(new NotificationMessage(String.Format(Resources.strings.BeingRegisteredWith, handler.GetType().FullName, this.GetType().FullName)));
            handler.IsWorkingOffline = IsWorkingOffline;

            // Stop-list handlers join the same local list, so they count toward Start's check and
            // receive offline changes.
            syncController.RegisterStopListHandler(handler);
            entityHandlers.Add(handler);
        }

        public void UnregisterHandler(IEntityHandler handler)
        {
            Broadcast(new NotificationMessage(String.Format(Resources.strings.BeingUnregisteredWith, handler.GetType().FullName, this.GetType().FullName)));

            syncController.UnregisterHandler(handler);
            // List.Remove drops the first matching entry and does nothing if the handler is
            // absent.
            entityHandlers.Remove(handler);
        }

        public void UnregisterStopListHandler(IEntityHandler handler)
        {
            Broadcast(new NotificationMessage(String.Format(Resources.strings.BeingUnregisteredWith, handler.GetType().FullName, this.GetType().FullName)));

            syncController.UnregisterStopListHandler(handler);
            entityHandlers.Remove(handler);
        }

        public void UnregisterAllHandlers()
        {
            // Each call unregisters the first handler and then recurses, ending when the list is
            // empty. The recursion depth equals the handler count.
            if (entityHandlers?.Count > 0)
            {
                UnregisterHandler(entityHandlers[0]); // Remove list is modified during UnregisterHandler
                UnregisterAllHandlers();
            }
        }

        public bool ContainsHandlerOfType(Type handlerType)
        {
            return entityHandlers.Any(x => x.GetType() == handlerType);
        }

        public IList<MobileEntity> GetOutboxCopy()
        {
            return GetOutboundBoxCopy(false);
        }

        public IList<MobileEntity> GetSentboxCopy()
        {
            return GetOutboundBoxCopy(true);
        }

        private IList<MobileEntity> GetOutboundBoxCopy(bool isSentBoxRequired)
        {
            // Concatenates copies from each outbound handler in registration order, taking
            // outbound queues when isSentBoxRequired is false and sent queues when it is true.
            // Other handlers add nothing, and with no handlers the result is an empty list.
            List<MobileEntity> JSONifiedCopies = new List<MobileEntity>();
            if (entityHandlers?.Count > 0)
            {
                foreach (IEntityHandler handler in entityHandlers)
                {
                    if (handler is IOutboundEntityHandler)
                    {
                        if (!isSentBoxRequired)
                        {
                            JSONifiedCopies.AddRange(((IOutboundEntityHandler)handler).GetOutboundQueueCopy());
                        }
                        else
                        {
                            JSONifiedCopies.AddRange(((IOutboundEntityHandler)handler).GetSentQueueCopy());
                        }
                    }
                }
            }
            return JSONifiedCopies;
        }

        public IList<IEntityHandler> GetEntityHandlers()
        {
            // Returns the manager's own list, not a copy, so changes made through it affect
            // registration tracking.
            return entityHandlers;
        }

        public void CancelInboundQueues()
        {
            if (entityHandlers?.Count > 0)
            {
                foreach (IEntityHandler handler in entityHandlers)
                {
                    // Only handlers implementing IInboundEntityHandler are cancelled; the rest are
                    // skipped.
                    IInboundEntityHandler ieh = handler as IInboundEntityHandler;
                    if (ieh != null)
                    {
                        ieh.Cancel();
                    }
                }
            }
        }

        public void ClearSentQueues()
        {
            if (entityHandlers?.Count > 0)
            {
                // Iterates a snapshot taken by ToList, so the loop is not disturbed if the list
                // changes while queues are cleared.
                foreach (IEntityHandler handler in entityHandlers.ToList())
                {
                    if (handler is IOutboundEntityHandler)
                    {
                        ((IOutboundEntityHandler)handler).ClearSentQueue();
                    }
                }
            }
        }

        public void SetIsWorkingOffline(bool isWorkingOffline)
        {
            // The manager's flag is kept for handlers registered later, and current handlers are
            // updated now. DoStop reads their flags to decide whether a final sync is needed.
            IsWorkingOffline = isWorkingOffline;
            foreach (IEntityHandler handler in entityHandlers)
            {
                handler.IsWorkingOffline = isWorkingOffline;
            }
        }
    }
}
