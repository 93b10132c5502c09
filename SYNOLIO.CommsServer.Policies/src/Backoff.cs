/*
 * Computes retry delays: the first call after a reset and the next BackoffDelay-1 calls return
 * Initial, and each later call doubles the previous delay up to Max. GetNext and Reset share the
 * delay and count under one lock, so a single instance can be used from several threads.
 */
using System;

namespace SYNOLIO.CommsServer.Policies
{
    public class Backoff
    {
        /// <summary>
        /// Supplies Initial, the doubling threshold and the cap that GetNext reads on every call.
        /// </summary>
        private readonly BackoffProfile profile;
        private int initialCount;
        /// <summary>
        /// Holds the last delay returned; TimeSpan.MinValue marks that nothing has been returned
        /// since the last Reset.
        /// </summary>
        private TimeSpan next;
        private readonly object syncRoot = new object();

        public Backoff(BackoffProfile profile)

        {
            this.profile = profile;
            Reset();
        }

        public void Reset()
        {
            lock (syncRoot)
            {
                next = TimeSpan.MinValue;
                initialCount = 0;
            }
        }

        public TimeSpan GetNext()
        {
            lock (syncRoot)
            {
                // The count is not incremented on the first call because of the short-circuit.
                // With BackoffDelay 3, Initial 1s and Max 5s, the calls return 1s, 1s, 1s, 2s, 4s,
                // 5s, 5s. With a BackoffDelay of 0 or less, only the first call returns Initial.
                if (next == TimeSpan.MinValue || ++initialCount < profile.BackoffDelay)
                {
                    next = profile.Initial;
                }
                else
                {
                    next += next;

                    if (next > profile.Max)
                    {
                        next = profile.Max;
                    }
                }

                return next;
            }
        }
    }

    public class BackoffProfile
    {
        public TimeSpan Initial { get; }

        public int BackoffDelay { get; }

        public TimeSpan Max { get; }

        public BackoffProfile(TimeSpan initial, int backoffDelay, TimeSpan max)
        {
            Initial = initial;
            BackoffDelay = backoffDelay;
            Max = max;
        }
    }
}
