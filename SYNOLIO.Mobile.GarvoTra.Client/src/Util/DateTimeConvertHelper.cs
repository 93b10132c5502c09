/*
 * Converts an optional timestamp to the device's local offset and passes null through unchanged.
 */
using System;

namespace SYNOLIO.Mobile.GarvoTra.Client.Util
{
    public static class DateTimeConvertHelper
    {
        public static DateTimeOffset? DateTimeToLocalTime(DateTimeOffset? dateTime)
        {
            return dateTime?.ToLocalTime();
        }
    }
}
