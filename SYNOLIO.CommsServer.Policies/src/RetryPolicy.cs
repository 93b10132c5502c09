/*
 * Runs an action repeatedly until it succeeds, using an immutable policy built fluently from
 * Handle, then Backoff, MaxRetries and Success. Each of those builder calls copies every setting
 * into a new instance. The retry loop catches a failure only while the retry count allows it,
 * rethrows exceptions of other types, and calls the exception callback for matching ones. It then
 * waits a Backoff delay, or none, before the next attempt. Cancellation ends the loop with false
 * or default(T) instead of throwing.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace SYNOLIO.CommsServer.Policies
{
    public class RetryPolicy
    {
        private readonly Type exceptionType;
        private readonly Action successAction;
        private readonly Action<Exception> exceptionAction;
        private readonly BackoffProfile backoffProfile;
        /// <summary>
        /// A null value means attempts repeat until success or cancellation.
        /// </summary>
        private readonly int? maxRetries;

        public static RetryPolicy Handle<T>()
            where T : Exception
        {
            return Handle<T>(null);
        }

        public static RetryPolicy Handle<T>(Action<T> action) where T : Exception
        {
            Action<Exception> exceptionAction = null;

            if (action != null)
            {
                // The cast to T cannot fail, because every Retry variant invokes exceptionAction
                // only after IsInstanceOfType has matched the exception against typeof(T).
                exceptionAction = p => action((T)p);
            }

            return new RetryPolicy(typeof(T), null, exceptionAction, null, null);
        }

        private RetryPolicy(Type exceptionType, Action successAction, Action<Exception> exceptionAction, BackoffProfile backoffProfile, int? maxRetries)
        {
            this.exceptionType = exceptionType;
            this.successAction = successAction;
            this.exceptionAction = exceptionAction;
            this.backoffProfile = backoffProfile;
            this.maxRetries = maxRetries;
        }

        public RetryPolicy Backoff(BackoffProfile backoffProfile)
        {
            return new RetryPolicy(exceptionType, successAction, exceptionAction, backoffProfile, maxRetries);
        }

        public RetryPolicy MaxRetries(int maxRetries)
        {
            return new RetryPolicy(exceptionType, successAction, exceptionAction, backoffProfile, maxRetries);
        }

        /// <summary>
        /// The iteration counts failures already absorbed, starting at 0. With MaxRetries(2),
        /// failures at iterations 0 and 1 are retried, but the third failure makes this false. That
        /// exception then passes the catch filter and propagates, so there are three attempts in
        /// total.
        /// </summary>
        private bool CanRetry(int iteration)
        {
            return maxRetries == null || iteration < maxRetries.Value;
        }

        public RetryPolicy Success(Action successAction)
        {
            return new RetryPolicy(exceptionType, successAction, exceptionAction, backoffProfile, maxRetries);
        }

        public bool Retry(Action action, CancellationToken cancellationToken = new CancellationToken())
        {
            // A new Backoff is created on each call, so the delay sequence starts from Initial on
            // every call and is not shared between concurrent callers.
            var backoff = backoffProfile == null ? null : new Backoff(backoffProfile);
            var iteration = 0;

            while (true)
            {
                try
                {
                    action();

                    successAction?.Invoke();

                    return true;
                }
                catch (TaskCanceledException) when (cancellationToken.IsCancellationRequested)
                {
                    // A TaskCanceledException thrown without cancellation on this token does not
                    // match this filter. It is treated like any other exception by the next catch.
                    break;
                }
                catch (Exception ex) when (CanRetry(iteration))
                {
                    // A non-matching exception is rethrown at once with its stack intact, whatever
                    // the retry count. The retry limit is checked first in the filter, so after
                    // the limit is reached even matching exceptions escape unhandled.
                    if (!exceptionType.IsInstanceOfType(ex))
                    {
                        throw;
                    }

                    exceptionAction?.Invoke(ex);
                }

                if (backoff != null)
                {
                    var next = backoff.GetNext();

                    // WaitOne returns true as soon as the token is cancelled, which cuts the delay
                    // short and makes Retry return false.
                    if (cancellationToken.WaitHandle.WaitOne(next))
                    {
                        break;
                    }
                }
                else
                {
                    // Without a backoff profile the next attempt starts immediately. The only
                    // exits are success, cancellation or an escaping exception.
                    if (cancellationToken.IsCancellationRequested)
                    {
                        break;
                    }
                }

                iteration++;
            }

            return false;
        }

        public T Retry<T>(Func<T> action, CancellationToken cancellationToken = new CancellationToken())
        {
            var backoff = backoffProfile == null ? null : new Backoff(backoffProfile);
            var iteration = 0;

            while (true)
            {
                try
                {
                    var result = action();

                    successAction?.Invoke();

                    return result;
                }
                catch (TaskCanceledException) when (cancellationToken.IsCancellationRequested)
                {
                    break;
                }
                catch (Exception ex) when (CanRetry(iteration))
                {
                    if (!exceptionType.IsInstanceOfType(ex))
                    {
                        throw;
                    }

                    exceptionAction?.Invoke(ex);
                }

                if (backoff != null)
                {
                    var next = backoff.GetNext();

                    if (cancellationToken.WaitHandle.WaitOne(next))
                    {
                        break;
                    }
                }
                else
                {
                    if (cancellationToken.IsCancellationRequested)
                    {
                        break;
                    }
                }

                iteration++;
            }

            // Reached only through cancellation, so callers cannot tell this result from a real
            // default value.
            return default(T);
        }

        public async Task<bool> RetryAsync(Func<Task> action, CancellationToken cancellationToken = new CancellationToken())
        {
            var backoff = backoffProfile == null ? null : new Backoff(backoffProfile);
            var iteration = 0;

            while (true)
            {
                try
                {
                    await action();

                    successAction?.Invoke();

                    return true;
                }
                catch (TaskCanceledException) when (cancellationToken.IsCancellationRequested)
                {
                    break;
                }
                catch (Exception ex) when (CanRetry(iteration))
                {
                    if (!exceptionType.IsInstanceOfType(ex))
                    {
                        throw;
                    }

                    exceptionAction?.Invoke(ex);
                }

                if (backoff != null)
                {
                    var next = backoff.GetNext();
                    
                    try
                    {
                        // Passing the token makes Task.Delay end early with a
                        // TaskCanceledException when cancellation is requested, and that exception
                        // ends the loop.
                        await Task.Delay(next, cancellationToken);
                    }
                    catch (TaskCanceledException)
                    {
                        break;
                    }
                }

                // This check runs whether or not a backoff exists, so cancellation requested
                // during a failed attempt stops the loop before another attempt.
                if (cancellationToken.IsCancellationRequested)
                {
                    break;
                }

                iteration++;
            }

            return false;
        }

        public async Task<T> RetryAsync<T>(Func<Task<T>> action, CancellationToken cancellationToken = new CancellationToken())
        {
            var backoff = backoffProfile == null ? null : new Backoff(backoffProfile);
            var iteration = 0;

            while (true)
            {
                try
                {
                    var result = await action();

                    successAction?.Invoke();

                    return result;
                }
                catch (TaskCanceledException) when (cancellationToken.IsCancellationRequested)
                {
                    break;
                }
                catch (Exception ex) when (CanRetry(iteration))
                {
                    if (!exceptionType.IsInstanceOfType(ex))
                    {
                        throw;
                    }

                    exceptionAction?.Invoke(ex);
                }

                if (backoff != null)
                {
                    var next = backoff.GetNext();
                    
                    try
                    {
                        await Task.Delay(next, cancellationToken);
                    }
                    catch (TaskCanceledException)
                    {
                        break;
                    }
                }

                if (cancellationToken.IsCancellationRequested)
                {
                    break;
                }

                iteration++;
            }

            // Reached only through cancellation, as in the synchronous Retry<T>.
            return default(T);
        }
    }
}
