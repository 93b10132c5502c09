/*
 * Provides shortcuts that retry on every exception type with the given backoff and no retry limit,
 * so attempts continue until success or cancellation.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace SYNOLIO.CommsServer.Policies
{
    public static class Retryer
    {
        /// <summary>
        /// Returns true on success and false once the token is cancelled. A null profile means
        /// retries happen back to back with no delay.
        /// </summary>
        public static bool Retry(Action action, BackoffProfile backoffProfile, CancellationToken cancellationToken = new CancellationToken())
        {
            return RetryPolicy.Handle<Exception>().Backoff(backoffProfile).Retry(action, cancellationToken);
        }

        public static Task<bool> RetryAsync(Func<Task> action, BackoffProfile backoffProfile, CancellationToken cancellationToken = new CancellationToken())
        {
            return RetryPolicy.Handle<Exception>().Backoff(backoffProfile).RetryAsync(action, cancellationToken);
        }
    }
}
