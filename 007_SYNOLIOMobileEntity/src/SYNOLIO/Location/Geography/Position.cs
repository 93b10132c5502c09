namespace SYNOLIO.Location.Geography
{
    /// <summary>
    /// A point on the earth in decimal degrees.
    /// </summary>
    public class Position
    {
        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }

        public double Longitude { get; set; }
    }
}
