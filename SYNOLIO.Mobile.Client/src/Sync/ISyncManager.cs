/*
 * Higher-level sync contract: registering handlers with a lookup by Type, starting and stopping
 * main and stop-list sync, pausing, resuming and forcing runs, copying queues and switching
 * offline mode. It exposes when it last started and whether it is running.
 */
using SYNOLIO.Mobile.Client.Sync.Handler;
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.Client.Sync
{
    public interface ISyncManager
    {
        event EventHandler CycleComplete;
        event EventHandler SynchroniserStopped;
        
        event ExceptionThrownEventHandler SynchronisationException;
        
        event EventHandler<EntityEventArgs>? NewOutboundError;

        bool IsStarted { get; }
        bool IsSyncInProgress { get; }
        DateTime LastStartTime { get; }

        /// <summary>
        /// isMinorSync is false when the caller omits it.
        /// </summary>
        void RegisterHandler(IEntityHandler handler, bool isMinorSync = false);

        void RegisterStopListHandler(IEntityHandler handler);

        void UnregisterHandler(IEntityHandler handler);

        void UnregisterStopListHandler(IEntityHandler handler);

        /// <summary>
        /// Looks handlers up by Type rather than by instance.
        /// </summary>
        bool ContainsHandlerOfType(Type handlerType);

        void Start();

        void Start(bool skipFirstSync);

        void StartStopListSync();

        void StopStopListSync();

        /// <summary>
        /// The bool chooses whether to run until the next sync; StopSync is a separate call that
        /// takes no arguments.
        /// </summary>
        void Stop(bool runUntilNextSync);

        void ForceSync();

        void PauseSync();

        void ResumeSync();

        /// <summary>
        /// Returns MobileEntity lists, the same element type as the queue copies on
        /// IOutboundEntityHandler.
        /// </summary>
        IList<MobileEntity> GetOutboxCopy();

        IList<MobileEntity> GetSentboxCopy();

        IList<IEntityHandler> GetEntityHandlers();

        void SetIsWorkingOffline(bool isWorkingOffline);

        void ClearSentQueues();
        public void StopSync();
    }
}
