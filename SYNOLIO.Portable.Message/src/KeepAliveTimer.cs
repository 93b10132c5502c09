/*
 * Both timers are built idle. Start arms the ping timer as periodic and the acknowledgement timer
 * as one-shot. Restart re-arms both from now, Stop idles them and Dispose ends them. One lock
 * guards the timeouts and the two flags. A timeout set while the timers are running takes effect
 * only at the next Start or Restart.
 */
using System;
using System.Threading;

namespace SYNOLIO.Portable.Message
{
    // Two timers for a channel's keep alive. While started, KeepAliveTimedout is raised every
    // keep alive timeout (time to ping), and KeepAliveAcknowledgementTimedout once the
    // acknowledgement timeout passes without a Restart (the peer has gone quiet).
    public class KeepAliveTimer : IDisposable
    {
        public event EventHandler KeepAliveTimedout;
        public event EventHandler KeepAliveAcknowledgementTimedout;

        private readonly object _lock = new object();
        private readonly Timer _keepAliveTimer;
        private readonly Timer _acknowledgementTimer;
        private bool _isStarted;
        private bool _isDisposed;
        /// <summary>
        /// Infinite by default, so Start without SetKeepAliveTimeout leaves the ping timer idle.
        /// </summary>
        private TimeSpan _keepAliveTimeout = Timeout.InfiniteTimeSpan;

        public KeepAliveTimer()
        {
            KeepAliveAcknowledgementTimeout = Timeout.InfiniteTimeSpan;
            // The events are raised on thread-pool threads, outside the lock.
            _keepAliveTimer = new Timer(s => KeepAliveTimedout?.Invoke(this, EventArgs.Empty));
            _acknowledgementTimer = new Timer(s => KeepAliveAcknowledgementTimedout?.Invoke(this, EventArgs.Empty));
        }

        public TimeSpan KeepAliveAcknowledgementTimeout { get; private set; }

        public void SetKeepAliveTimeout(TimeSpan timeout)
        {
            lock (_lock)
                _keepAliveTimeout = timeout;
        }

        public void SetTimeout(TimeSpan timeout)
        {
            lock (_lock)
                KeepAliveAcknowledgementTimeout = timeout;
        }

        public void Start()
        {
            lock (_lock)
            {
                // After Dispose, Start returns instead of letting Timer.Change throw
                // ObjectDisposedException.
                if (_isDisposed)
                    return;

                _isStarted = true;
                // The period equals the due time: a 10 s timeout fires at 10, 20 and 30 s while
                // the timer runs.
                _keepAliveTimer.Change(_keepAliveTimeout, _keepAliveTimeout);
                // One-shot: with a 30 s acknowledgement timeout and no Restart, the event fires
                // once, at 30 s.
                _acknowledgementTimer.Change(KeepAliveAcknowledgementTimeout, Timeout.InfiniteTimeSpan);
            }
        }

        // Starts both timers again from zero, if they are running.
        public void Restart()
        {
            lock (_lock)
            {
                // Calling Start while holding the lock is allowed because the Monitor lock is
                // re-entrant.
                if (_isStarted)
                    Start();
            }
        }

        public void Stop()
        {
            lock (_lock)
            {
                if (_isDisposed)
                    return;

                _isStarted = false;
                _keepAliveTimer.Change(Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);
                _acknowledgementTimer.Change(Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);
            }
        }

        public void Dispose()
        {
            lock (_lock)
            {
                _isStarted = false;
                _isDisposed = true;
                _keepAliveTimer.Dispose();
                _acknowledgementTimer.Dispose();
            }
        }
    }
}
