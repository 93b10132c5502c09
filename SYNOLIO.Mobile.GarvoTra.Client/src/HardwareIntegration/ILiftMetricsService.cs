/*
 * Defines the lift metrics service contract and an internal snapshot of its counters. The service
 * records received, matched, synced and blocked lifts, and it can raise or lower an unmatched
 * count. It tags metrics with a device, user and server through SetDimensions, flushes pending
 * values all at once or one counter at a time, and is disposable.
 */
using System;
using System.Collections.Generic;
using OpenTelemetry;
using OpenTelemetry.Metrics;
using OpenTelemetry.Resources;
using OpenTelemetry.Exporter;

namespace SYNOLIO.Mobile.GarvoTra.Client.HardwareIntegration
{
    public interface ILiftMetricsService : IDisposable
    {
        void SetDimensions(string deviceId, string loggedInUser, string serverAddress);
        void FlushPendingMetrics();
        void FlushPendingReceived();
        void FlushPendingMatched();
        void FlushPendingUnmatched();
        void FlushPendingSynced();
        void FlushPendingBlocked();

        void RecordReceived();
        void RecordMatched();
        void IncrementUnmatched();
        void DecrementUnmatched();
        void RecordSynced();
        void RecordBlocked();
    }

    /// <summary>
    /// Holds the values of every counter together with their tags.
    /// </summary>
    internal struct LiftMetricsSnapshot
    {
        public int Received;
        public int Matched;
        /// <summary>
        /// Mirrors the unmatched count, the only counter the service can lower as well as raise.
        /// </summary>
        public int Unmatched;
        public int Synced;
        public int Blocked;
        public KeyValuePair<string, object>[] Tags;
    }

}
