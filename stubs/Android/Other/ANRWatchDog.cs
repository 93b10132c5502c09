// Stand-in of Xamarin.ANRWatchDog: a thread that reports when the UI loop stops taking work.
using System;
using System.Threading;
using Android.StandIn;

namespace Xamarin.ANRWatchDog
{
    public class ANRError : Java.Lang.Throwable
    {
        public ANRError(string message) : base(message) { }
    }

    public class ANRWatchDog : Java.Lang.Thread
    {
        public interface IANRListener
        {
            void OnAppNotResponding(ANRError error);
        }

        private readonly int timeoutInterval;
        private IANRListener listener;
        private bool ignoreDebugger;
        private int tick;

        public ANRWatchDog() : this(5000) { }

        public ANRWatchDog(int timeoutInterval)
        {
            this.timeoutInterval = timeoutInterval;
            Name = "|ANR-WatchDog|";
        }

        public ANRWatchDog SetANRListener(IANRListener listener)
        {
            this.listener = listener;
            return this;
        }

        public ANRWatchDog SetIgnoreDebugger(bool ignoreDebugger)
        {
            this.ignoreDebugger = ignoreDebugger;
            return this;
        }

        public ANRWatchDog SetLogThreadsWithoutStackTrace(bool logThreadsWithoutStackTrace) => this;

        public override void Run()
        {
            while (true)
            {
                int before = tick;
                UiLoop.Post(() => Interlocked.Increment(ref tick));
                Thread.Sleep(timeoutInterval);
                if (tick != before)
                {
                    continue;
                }

                if (ignoreDebugger && System.Diagnostics.Debugger.IsAttached)
                {
                    continue;
                }

                // With no listener set, nothing happens here, whereas the library's default
                // listener throws the ANRError.
                listener?.OnAppNotResponding(new ANRError("Application Not Responding for at least " + timeoutInterval + " ms."));
                // One report a freeze: watch again once the UI loop moves.
                while (tick == before) Thread.Sleep(100);
            }
        }
    }
}
