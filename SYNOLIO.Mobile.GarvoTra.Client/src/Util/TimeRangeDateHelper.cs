/*
 * Extension helpers that convert the start and end timestamps of time-range and break entities to
 * UTC in place, by calling ToUniversalTime on each.
 */
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Util
{
    public static class TimeRangeDateHelper
    {
        /// <summary>
        /// Null timestamps are left untouched. Each non-null one is cleared to null before the
        /// converted value is assigned.
        /// </summary>
        public static void SetUtcDates(this TimeRangeMobileEntity timeRangeEntity)
        {
            if (timeRangeEntity.StartTimestamp != null)
            {
                var startTime = timeRangeEntity.StartTimestamp;
                timeRangeEntity.StartTimestamp = null;
                timeRangeEntity.StartTimestamp = startTime?.ToUniversalTime();
            }

            if (timeRangeEntity.EndTimestamp != null)
            {
                var endTime = timeRangeEntity.EndTimestamp;
                timeRangeEntity.EndTimestamp = null;
                timeRangeEntity.EndTimestamp = endTime?.ToUniversalTime();
            }
        }

        /// <summary>
        /// Both timestamps here are converted without a null check; this overload is a plain static
        /// method, not an extension.
        /// </summary>
        public static void SetUtcDates(SysUserBreakEntity timeRangeEntity)
        {
            timeRangeEntity.StartTimestamp = timeRangeEntity.StartTimestamp.ToUniversalTime();
            timeRangeEntity.EndTimestamp = timeRangeEntity.EndTimestamp.ToUniversalTime();
        }
    }
}
