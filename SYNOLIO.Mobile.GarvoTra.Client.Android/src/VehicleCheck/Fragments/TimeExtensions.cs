/*
 * Rebuilds a TimeSpan from its hours, minutes and seconds, so milliseconds and whole days are
 * dropped: 1.02:03:04.5 becomes 02:03:04.
 */
using System;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.VehicleCheck.Fragments
{
    public static class TimeExtensions
    {
        public static TimeSpan StripMilliseconds(this TimeSpan time)
        {
            return new TimeSpan(time.Hours, time.Minutes, time.Seconds);
        }
    }
}
