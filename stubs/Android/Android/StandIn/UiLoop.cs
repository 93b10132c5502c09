// Stand-in of Mono.Android (.NET for Android): the main looper; the host pumps it on its UI thread.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace Android.StandIn
{
    public static class UiLoop
    {
        private static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        private static int uiThreadId = -1;

        public static bool IsUiThread => Environment.CurrentManagedThreadId == uiThreadId;

        // Makes the calling thread the UI thread: awaits started on it resume on it.
        public static void Attach()
        {
            uiThreadId = Environment.CurrentManagedThreadId;
            SynchronizationContext.SetSynchronizationContext(new UiSynchronizationContext());
        }

        public static void Post(Action action) => queue.Add(action);

        // Runs the action now on the UI thread, or queues it from any other thread.
        public static void Run(Action action)
        {
            if (IsUiThread) action();
            else Post(action);
        }

        // Runs queued actions; waits up to `wait` for the first one, then until the queue stays
        // empty for `settle`. Returns how many ran.
        public static int Pump(TimeSpan wait, TimeSpan settle)
        {
            int count = 0;
            var timeout = wait;
            while (queue.TryTake(out var action, timeout))
            {
                Execute(action);
                count++;
                timeout = settle;
            }
            return count;
        }

        private static void Execute(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e) when (Android.Runtime.AndroidEnvironment.RaiseUnhandled(e))
            {
            }
        }

        private sealed class UiSynchronizationContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => UiLoop.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state)
            {
                if (IsUiThread) { d(state); return; }
                using var done = new ManualResetEventSlim();
                UiLoop.Post(() => { try { d(state); } finally { done.Set(); } });
                done.Wait();
            }

            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
