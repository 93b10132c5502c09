/*
 * GetDistance converts the latitudes and the longitude difference to radians and applies the
 * haversine formula on a mean earth radius to get kilometres. It then converts to miles unless
 * kilometres were asked for.
 */
using System;

namespace SYNOLIO.Location.Geography
{
    // Great-circle distances (haversine) and mile/kilometre conversions.
    public static class Geography
    {
        /// <summary>
        /// International mile, so 10 km is about 6.2137 miles.
        /// </summary>
        private const double KilometersPerMile = 1.609344;
        private const double EarthRadiusInKilometers = 6371.0088;

        // The distance between two positions, in miles unless another unit is given.
        public static double GetDistance(Position from, Position to, DistanceUnit unit = DistanceUnit.Mile)
        {
            var lat1 = ToRadians(from.Latitude);
            var lat2 = ToRadians(to.Latitude);
            var dLat = lat2 - lat1;
            var dLon = ToRadians(to.Longitude - from.Longitude);

            var a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) + Math.Cos(lat1) * Math.Cos(lat2) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            // Example: from (0, 0) to (0, 1), a ≈ 7.615e-5, which gives about 111.2 km. That is
            // returned as about 69.09 miles by default.
            var kilometers = EarthRadiusInKilometers * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));

            return unit == DistanceUnit.Kilometer ? kilometers : ConvertKilometersToMiles(kilometers);
        }

        public static double ConvertMilesToKilometers(double miles)
        {
            return miles * KilometersPerMile;
        }

        public static double ConvertKilometersToMiles(double kilometers)
        {
            return kilometers / KilometersPerMile;
        }

        private static double ToRadians(double degrees)
        {
            return degrees * Math.PI / 180.0;
        }
    }
}
