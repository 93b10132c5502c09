/*
 * Implements the lift metrics interface with empty methods, so callers can record, flush and set
 * dimensions while no counts are kept and no timers are started.
 */
using System;

namespace SYNOLIO.Mobile.GarvoTra.Client.HardwareIntegration
{
    /// <summary>
    /// No-op implementation of the lift metrics service.
    /// </summary>
    public sealed class NullLiftMetricsService : ILiftMetricsService, IDisposable
    {
        /// <summary>
        /// All arguments are ignored, null ones included.
        /// </summary>
        public void SetDimensions(string deviceId, string loggedInUser, string serverAddress) { }
        public void FlushPendingMetrics() { }
        public void FlushPendingReceived() { }
        public void FlushPendingMatched() { }
        public void FlushPendingUnmatched() { }
        public void FlushPendingSynced() { }
        public void FlushPendingBlocked() { }
        public void RecordReceived() { }
        public void RecordMatched() { }
        public void IncrementUnmatched() { }
        public void DecrementUnmatched() { }
        public void RecordSynced() { }
        public void RecordBlocked() { }
        public void Dispose() { }
    }
}
