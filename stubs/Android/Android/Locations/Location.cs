// Stand-in of Mono.Android (.NET for Android): Android.Locations; the position comes from the host.
using System;

namespace Android.Locations
{
    public class Location : Java.Lang.Object
    {
        public Location(string provider) { Provider = provider; }

        public string Provider { get; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double Altitude { get; set; }
        public float Speed { get; set; }
        public float Bearing { get; set; }
        /// <summary>
        /// A new Location starts with accuracy 5 and the current time here; Android starts both at
        /// zero.
        /// </summary>
        public float Accuracy { get; set; } = 5f;
        public long Time { get; set; } = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
    }

    public class Criteria : Java.Lang.Object
    {
    }

    public class LocationProvider : Java.Lang.Object
    {
        internal LocationProvider(string name) { Name = name; }
        public string Name { get; }
    }

    public class LocationManager : Java.Lang.Object
    {
        public const string GpsProvider = "gps";
        public const string NetworkProvider = "network";

        public LocationProvider GetProvider(string name) => new LocationProvider(name);
    }
}
