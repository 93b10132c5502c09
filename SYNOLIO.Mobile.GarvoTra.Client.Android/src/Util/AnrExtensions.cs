/*
 * Cuts the main thread's section out of an ANR watchdog error's stack trace text, and returns an
 * empty string when there is no trace or no main-thread line.
 */
using System;
using System.Linq;
using Xamarin.ANRWatchDog;
using System.Runtime.CompilerServices;
namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Util
{
    public static class AnrExtensions
    {
        public static string GetMainStackTrace(this ANRError error)
        {
            if (error == null || error.StackTrace == null)
            {
                return string.Empty;
            }

            var lines = error.StackTrace.Split(new[] { Environment.NewLine }, StringSplitOptions.None);

            // FirstOrDefault yields null when no line matches, so IndexOf returns -1 and the check
            // below returns empty.
            var mainThreadStart = Array.IndexOf(lines, lines.FirstOrDefault(line => line.Contains("Thread: main")));
            if (mainThreadStart < 0)
            {
                return string.Empty;
            }

            var nextAnrCause = Array.FindIndex(lines, mainThreadStart + 1, line => line.StartsWith("Caused by:"));

            var mainThreadStack = nextAnrCause >= 0
                                      ? string.Join(Environment.NewLine, lines[mainThreadStart..nextAnrCause])
                                      : string.Join(Environment.NewLine, lines.Skip(mainThreadStart));

            return $"Main thread:{Environment.NewLine}{mainThreadStack}{Environment.NewLine}";
        }
    }
}
