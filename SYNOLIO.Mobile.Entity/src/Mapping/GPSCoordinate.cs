namespace SYNOLIO.Mobile.Entity.Mapping
{
    /// <summary>
    /// Held GPS coordinates
    /// </summary>
    public class GPSCoordinate
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public GPSCoordinate()
        { }

        /// <summary>
        /// Constructor with latitude and longitude
        /// </summary>
        public GPSCoordinate(double lat, double lng)
        {
            // The order of the parameters is latitude first, then longitude.
            this.Lat = lat;
            this.Lng = lng;
        }

        /// <summary>
        /// Fixed latitude for this point
        /// </summary>
        public double Lat { get; set; }

        /// <summary>
        /// Fixed longitude for this point
        /// </summary>
        public double Lng { get; set; }
    }
}
