/*
 * Fixes the delay sequence of Backoff and the stopping rules of RetryPolicy.
 */
using System;
using System.Linq;
using SYNOLIO.CommsServer.Policies;
using Xunit;

namespace GarvoTra.Tests
{
    public class RetryTests
    {
        [Fact]
        public void BackoffRepeatsInitialThenDoublesUpToMax()
        {
            var backoff = new Backoff(new BackoffProfile(TimeSpan.FromSeconds(1), 3, TimeSpan.FromSeconds(5)));

            var delays = Enumerable.Range(0, 7).Select(_ => backoff.GetNext().TotalSeconds);

            // With 1 s repeated 3 times and a 5 s maximum, the delays are 1, 1, 1, then doubling
            // gives 2 and 4, and 8 is held to 5.
            Assert.Equal(new double[] { 1, 1, 1, 2, 4, 5, 5 }, delays);
        }

        [Fact]
        public void RetryRunsUntilTheActionSucceeds()
        {
            var policy = RetryPolicy.Handle<Exception>().Backoff(new BackoffProfile(TimeSpan.FromMilliseconds(1), 3, TimeSpan.FromMilliseconds(5)));
            var calls = 0;

            var result = policy.Retry(() => { if (++calls < 3) throw new InvalidOperationException(); });

            Assert.True(result);
            Assert.Equal(3, calls);
        }

        [Fact]
        public void RetryGivesUpAfterMaxRetries()
        {
            var calls = 0;

            Assert.Throws<InvalidOperationException>(() =>
                RetryPolicy.Handle<InvalidOperationException>().MaxRetries(2).Retry(() => { calls++; throw new InvalidOperationException(); }));
            // MaxRetries(2) allows the first call plus two retries, three calls in all, after
            // which the last exception reaches the caller instead of being swallowed.
            Assert.Equal(3, calls);
        }
    }
}
