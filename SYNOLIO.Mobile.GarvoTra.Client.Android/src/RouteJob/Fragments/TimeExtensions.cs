/*
 * Time helpers: StripMilliseconds rebuilds a span from its hour, minute and second parts, and Ceil
 * rounds a time up to the next multiple of a span.
 */
using System;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Fragments
{
    public static class TimeExtensions
    {
        public static TimeSpan StripMilliseconds(this TimeSpan time)
        {
            return new TimeSpan(time.Hours, time.Minutes, time.Seconds);
        }

        public static DateTime Ceil(this DateTime time, TimeSpan span)
        {
            var ticks = (time.Ticks + span.Ticks - 1) / span.Ticks;
            return new DateTime(ticks * span.Ticks);
        }
    }
}
