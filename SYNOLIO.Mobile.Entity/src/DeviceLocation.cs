using SYNOLIO.Location.Geography;

namespace SYNOLIO.Mobile.Entity
{
    /// <summary>
    /// Device location.
    /// </summary>
    public class DeviceLocation
    {
        /// <summary>
        /// Gets or sets Location.
        /// </summary>
        public Position Location { get; set; }

        /// <summary>
        /// Gets a value indicating whether IsLocationValid.
        /// </summary>
        public bool IsLocationValid
        {
            get
            {
                // Zero on either axis counts as invalid, so a fix exactly on the equator or prime
                // meridian is rejected along with an unset (0, 0) position.
                return this.Location != null
                    && this.Location.Latitude >= -90
                    && this.Location.Latitude <= 90
                    && this.Location.Latitude != 0.00
                    && this.Location.Longitude >= -180
                    && this.Location.Longitude <= 180
                    && this.Location.Longitude != 0.00;
            }
        }

        /// <summary>
        /// Gets or sets Accuracy.
        /// </summary>
        public double Accuracy { get; set; }

        /// <summary>
        /// Gets or sets TimeStampUTC.
        /// </summary>
        public DateTime TimeStampUTC { get; set; }

        /// <summary>
        /// Gets or sets Speed.
        /// </summary>
        public double Speed { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceLocation"/> class.
        /// </summary>
        public DeviceLocation(double latitude, double longitude, double accuracy, DateTime timeStampUTC, double speed)
        {
            this.Location = new Position(latitude, longitude);
            this.Accuracy = accuracy;
            this.TimeStampUTC = timeStampUTC;
            this.Speed = speed;
        }

        /// <summary>
        /// Determines whether the GPS location that was last captured is still recent.
        /// </summary>
        ///<param name="durationInSeconds">The duration in seconds (from current time) to check if last position is still recent i.e.5 sec.</param>
        /// <returns>true/false.</returns>
        public bool IsLocationRecent(int durationInSeconds)
        {
            // With no Location the answer is false regardless of the timestamp.
            var result = false;

            if (this.Location != null)
            {
                // The timestamp must be UTC to compare with UtcNow. For example, a fix at 10:00:00
                // with durationInSeconds of 5 is recent until 10:00:05.
                result = this.TimeStampUTC.AddSeconds(durationInSeconds) >= DateTime.UtcNow;
            }

            return result;
        }
    }
}
