using System;

namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    [Serializable]
    public class AccessTime
    {
        /// <summary>
        /// The time the site opens
        /// </summary>
        public DateTime UtcOpeningTime { get; set; }

        /// <summary>
        /// The time the site closes
        /// </summary>
        public DateTime UtcClosingTime { get; set; }

        /// <summary>
        /// True if this time is from an exclusion
        /// </summary>
        public bool IsFromExclusion { get; set; }

        /// <summary>
        /// The day of the week this access time is for
        /// If IsFromExclusion is true this day of the week will never match due to the day being stored with a date
        /// This check only needs doing once for the original object at the persistance layer
        /// </summary>
        public DayOfWeek DayOfWeek { get; set; }

        /// <summary>
        /// The contact mentioned in the access time e.g. Security
        /// </summary>
        public string Contact { get; set; }

        /// <summary>
        /// Notes for the access time
        /// </summary>
        public string Notes { get; set; }

        /// <summary>
        /// Formats opening and closing times as a range, e.g. 08:00 - 17:30 in 24-hour form or
        /// 08:00 AM - 05:30 PM otherwise. The values are formatted as stored, with no conversion to
        /// local time.
        /// </summary>
        public string ToRequestedTimeFormat(bool is24HourFormat)
        {
            return is24HourFormat
                      ? UtcOpeningTime.ToString("HH:mm") + " - " + UtcClosingTime.ToString("HH:mm")
                      : UtcOpeningTime.ToString("hh:mm tt") + " - " + UtcClosingTime.ToString("hh:mm tt");
        }

        /// <summary>
        /// Equality covers opening time, closing time, day of week and the exclusion flag. Contact
        /// and Notes are ignored, so two times that differ only in notes count as equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            AccessTime other = obj as AccessTime;
            if (other != null)
            {
                if (UtcOpeningTime.Equals(other.UtcOpeningTime))
                {
                    if (UtcClosingTime.Equals(other.UtcClosingTime) && DayOfWeek == other.DayOfWeek)
                    {
                        return IsFromExclusion == other.IsFromExclusion;
                    }
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Combines the same four fields that Equals compares, so equal access times always hash
        /// alike. The arithmetic may wrap on overflow, which is harmless for a hash.
        /// </summary>
        public override int GetHashCode()
        {
            return (((((unchecked(13 * 7) + UtcOpeningTime.GetHashCode()) * 7) + UtcClosingTime.GetHashCode()) * 7) + DayOfWeek.GetHashCode()) * 7 + IsFromExclusion.GetHashCode();
        }
    }
}
