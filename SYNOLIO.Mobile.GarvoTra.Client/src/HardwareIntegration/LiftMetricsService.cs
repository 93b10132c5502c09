/*
 * Counts lift events in five categories: received, matched, unmatched, synced and blocked. The
 * counters are static, so every instance shares them. Record and Increment calls only raise a
 * pending counter. Each FlushPending call restarts a one-second one-shot timer, and its callback
 * moves that category's pending count into its total in one atomic step. GetSnapshot reads the
 * totals, GetSnapshotAndReset takes them and zeroes them, and ReAddSnapshot adds a taken
 * snapshot's counts back. SetDimensions swaps in a new array of three tags, which every snapshot
 * carries along.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Metrics;
using System.Threading;

namespace SYNOLIO.Mobile.GarvoTra.Client.HardwareIntegration
{
    public sealed class LiftMetricsService : ILiftMetricsService, IDisposable
    {
        public const string MeterName = "GarvoTraApp.LiftMetrics";

        /// <summary>
        /// The whole array is replaced, never edited, so a reader holding the old array never sees
        /// a partly built set; volatile makes the new reference visible to other threads.
        /// </summary>
        internal static volatile KeyValuePair<string, object>[] currentTags = System.Array.Empty<KeyValuePair<string, object>>();

        public void SetDimensions(string deviceId, string loggedInUser, string serverAddress)
        {
            ApplyDimensions(deviceId, loggedInUser, serverAddress);
        }

        internal static void ApplyDimensions(string deviceId, string loggedInUser, string serverAddress)
        {
            // Null arguments become empty strings, so each of the three tags always has a non-null
            // value.
            currentTags = new KeyValuePair<string, object>[]
            {
                new("DeviceId", deviceId ?? string.Empty),
                new("LoggedInUser", loggedInUser ?? string.Empty),
                new("ServerAddress", serverAddress ?? string.Empty)
            };
        }

        /// <summary>
        /// Each counter is read separately, so the five values can come from slightly different
        /// moments. Pending counts that have not been flushed are left out.
        /// </summary>
        internal static LiftMetricsSnapshot GetSnapshot()
        {
            return new LiftMetricsSnapshot
            {
                Received = Volatile.Read(ref receivedCount),
                Matched = Volatile.Read(ref matchedCount),
                Unmatched = Volatile.Read(ref unmatchedCount),
                Synced = Volatile.Read(ref syncedCount),
                Blocked = Volatile.Read(ref blockedCount),
                Tags = currentTags
            };
        }

        /// <summary>
        /// Each total is swapped with zero atomically, so a flush that runs at the same time lands
        /// either in this snapshot or in the next one. Across the five counters the snapshot is not
        /// one single instant.
        /// </summary>
        internal static LiftMetricsSnapshot GetSnapshotAndReset()
        {
            return new LiftMetricsSnapshot
            {
                Received = Interlocked.Exchange(ref receivedCount, 0),
                Matched = Interlocked.Exchange(ref matchedCount, 0),
                Unmatched = Interlocked.Exchange(ref unmatchedCount, 0),
                Synced = Interlocked.Exchange(ref syncedCount, 0),
                Blocked = Interlocked.Exchange(ref blockedCount, 0),
                Tags = currentTags
            };
        }

        /// <summary>
        /// It adds instead of setting, so counts flushed after the snapshot was taken are kept. For
        /// example, a snapshot of 5 received added to a total that has since reached 2 gives 7.
        /// Tags are not restored.
        /// </summary>
        internal static void ReAddSnapshot(LiftMetricsSnapshot s)
        {
            Interlocked.Add(ref receivedCount, s.Received);
            Interlocked.Add(ref matchedCount, s.Matched);
            Interlocked.Add(ref unmatchedCount, s.Unmatched);
            Interlocked.Add(ref syncedCount, s.Synced);
            Interlocked.Add(ref blockedCount, s.Blocked);
        }

        #region Received
        private static int receivedCount;
        private static int pendingReceivedCount;
        public void RecordReceived()
        {
            // Only the pending count changes; the total moves when the received timer fires.
            Interlocked.Increment(ref pendingReceivedCount);
        }
        #endregion

        #region Matched
        private static int matchedCount;
        private static int pendingMatchedCount;
        public void RecordMatched()
        {
            Interlocked.Increment(ref pendingMatchedCount);
        }
        #endregion

        #region Unmatched
        private static int unmatchedCount;
        private static int pendingUnmatchedCount;
        public void IncrementUnmatched()
        {
            Interlocked.Increment(ref pendingUnmatchedCount);
        }
        /// <summary>
        /// The pending count stays at zero or above. A decrement cannot lower a count that has
        /// already been flushed into the total.
        /// </summary>
        public void DecrementUnmatched()
        {
            DecrementIfPositive(ref pendingUnmatchedCount);
        }

        private static void DecrementIfPositive(ref int counter)
        {
            int current;
            // The loop reads the value and stops at zero or below; if another thread changed the
            // value between the read and the swap, it retries. For example, with a value of 1 and
            // two callers, one swaps it to 0 and the other rereads 0 and returns.
            do
            {
                current = Volatile.Read(ref counter);
                if (current <= 0)
                {
                    return;
                }
            }
            while (Interlocked.CompareExchange(ref counter, current - 1, current) != current);
        }
        #endregion

        #region Synced
        private static int syncedCount;
        private static int pendingSyncedCount;
        public void RecordSynced()
        {
            Interlocked.Increment(ref pendingSyncedCount);
        }
        #endregion

        #region Blocked
        private static int blockedCount;
        private static int pendingBlockedCount;
        public void RecordBlocked()
        {
            Interlocked.Increment(ref pendingBlockedCount);
        }
        #endregion

        /// <summary>
        /// Delay in milliseconds before a scheduled flush runs.
        /// </summary>
        private const int FlushDebounceMs = 1000;

        /// <summary>
        /// Static one-shot timers that start stopped, with Infinite due time and period. They live
        /// as long as the process, and Dispose does not stop them.
        /// </summary>
        private static readonly Timer flushReceivedTimer = new(_ => DoFlushReceived(), null, Timeout.Infinite, Timeout.Infinite);
        private static readonly Timer flushMatchedTimer = new(_ => DoFlushMatched(), null, Timeout.Infinite, Timeout.Infinite);
        private static readonly Timer flushUnmatchedTimer = new(_ => DoFlushUnmatched(), null, Timeout.Infinite, Timeout.Infinite);
        private static readonly Timer flushSyncedTimer = new(_ => DoFlushSynced(), null, Timeout.Infinite, Timeout.Infinite);
        private static readonly Timer flushBlockedTimer = new(_ => DoFlushBlocked(), null, Timeout.Infinite, Timeout.Infinite);

        /// <summary>
        /// Change resets the due time on every call, so repeated calls within a second push the
        /// flush back. While calls keep arriving faster than once per second, the flush keeps being
        /// postponed.
        /// </summary>
        public void FlushPendingReceived() => flushReceivedTimer.Change(FlushDebounceMs, Timeout.Infinite);
        public void FlushPendingMatched() => flushMatchedTimer.Change(FlushDebounceMs, Timeout.Infinite);
        public void FlushPendingUnmatched() => flushUnmatchedTimer.Change(FlushDebounceMs, Timeout.Infinite);
        public void FlushPendingSynced() => flushSyncedTimer.Change(FlushDebounceMs, Timeout.Infinite);
        public void FlushPendingBlocked() => flushBlockedTimer.Change(FlushDebounceMs, Timeout.Infinite);

        /// <summary>
        /// Exchange takes and zeroes the pending count in one step, so any increment made during
        /// the flush stays pending for the next one.
        /// </summary>
        internal static void DoFlushReceived() { Interlocked.Add(ref receivedCount, Interlocked.Exchange(ref pendingReceivedCount, 0)); }
        internal static void DoFlushMatched() { Interlocked.Add(ref matchedCount, Interlocked.Exchange(ref pendingMatchedCount, 0)); }
        internal static void DoFlushUnmatched() { Interlocked.Add(ref unmatchedCount, Interlocked.Exchange(ref pendingUnmatchedCount, 0)); }
        internal static void DoFlushSynced() { Interlocked.Add(ref syncedCount, Interlocked.Exchange(ref pendingSyncedCount, 0)); }
        internal static void DoFlushBlocked() { Interlocked.Add(ref blockedCount, Interlocked.Exchange(ref pendingBlockedCount, 0)); }

        /// <summary>
        /// This only schedules the five timers; none of the counts move until each timer fires one
        /// second later.
        /// </summary>
        public void FlushPendingMetrics()
        {
            FlushPendingReceived();
            FlushPendingMatched();
            FlushPendingSynced();
            FlushPendingBlocked();
            FlushPendingUnmatched();
        }

        /// <summary>
        /// Only finalization is suppressed; the static timers and counters stay live.
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
    }
}
