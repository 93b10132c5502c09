/*
 * Sync loop contract with two cycles, main and stop-list, each with its own register, unregister,
 * start and stop calls, plus pause, resume and forced runs. Progress, cycle completion, stopping
 * and exceptions are reported through events rather than return values.
 */
using SYNOLIO.Mobile.Client.Sync.Handler;
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.Client.Sync
{
    public interface ISyncController
    {
        /// <summary>
        /// Uses the same delegate type as ISyncManager.SynchronisationException, so one can be
        /// forwarded to the other.
        /// </summary>
        event ExceptionThrownEventHandler ExceptionThrown;
        event EventHandler LoadPersistentDataComplete;
        event EventHandler RequestToNotifyServerOfReceived;
        event RequestInboundEventHandler? RequestToRequestInbound;
        /// <summary>
        /// Typed to match IOutboundEntityHandler.OnRequestToSendOutbound, which can therefore
        /// subscribe directly.
        /// </summary>
        event EventHandler<RequestOutboundEventArgs<MobileEntity>>? RequestToSendOutbound;
        event EventHandler CycleComplete;
        event EventHandler Stopped;
        
        event EventHandler<EntityEventArgs>? NewOutboundError;

        bool IsSyncInProgress { get; }
        bool IsStopListSyncInProgress { get; }
        /// <summary>
        /// Settable here, whereas ISyncManager takes this choice through Start(bool).
        /// </summary>
        bool SkipFirstSync { get; set; }

        /// <summary>
        /// isMinorSync has no default here, unlike in ISyncManager.RegisterHandler.
        /// </summary>
        void RegisterHandler(IEntityHandler handler, bool isMinorSync);

        void RegisterStopListHandler(IEntityHandler handle);

        void UnregisterHandler(IEntityHandler handler);

        void UnregisterStopListHandler(IEntityHandler handler);

        void Start();

        void StartStopListSync();
        void Stop();
        void StopStopListSync();
        void PauseSync();
        void ResumeSync();
        void ForceSync();
    }
}
