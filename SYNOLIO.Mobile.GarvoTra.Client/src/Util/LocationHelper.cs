using SYNOLIO.Mobile.Entity;
using System;
using SYNOLIO.Location;
using SYNOLIO.Location.Geography;
using System.Linq;

namespace SYNOLIO.Mobile.GarvoTra.Client.Util
{
    public static class LocationHelper
    {
        /// <summary>
        /// Set Location Approximate Distance from Mobile Device 
        /// </summary>
        /// <param name="locationEntity"></param>
        /// <param name="deviceLocation"></param>
        public static void SetLocationDistance(this ILocationEntity locationEntity, DeviceLocation deviceLocation, bool isUnitsDisplayedInImperial, int? round)
        {
            // When there is no device location, Distance is left as it was and not set to zero.
            if (deviceLocation != null)
                locationEntity.Distance = CalculateDistance(locationEntity, deviceLocation, isUnitsDisplayedInImperial, round);
        }

        /// <summary>
        /// Get the distance between to locations
        /// </summary>
        /// <param name="locationEntity"></param>
        /// <param name="deviceLocation"></param>
        public static double CalculateDistance(this ILocationEntity locationEntity, DeviceLocation deviceLocation, bool isUnitsDisplayedInImperial, int? round)
        {
            // A missing coordinate becomes 0. For example, a stop with no latitude is measured
            // from latitude 0, which gives a large distance rather than an error.
            var resultDistanceAccurateAsPossible = GetDistance(deviceLocation.Location?.Latitude ?? 0, deviceLocation.Location?.Longitude ?? 0, locationEntity.Latitude ?? 0, locationEntity.Longitude ?? 0, isUnitsDisplayedInImperial);
            // When round is null the full precision is kept; for example, round 2 turns 1.23456
            // into 1.23.
            return !round.HasValue ? resultDistanceAccurateAsPossible : System.Math.Round(resultDistanceAccurateAsPossible, round.Value);
        }
        /// <summary>
        /// Returns distance in miles if isUnitsDisplayedInImperial true else returns distance in kilometres
        /// </summary>
        /// <param name="sourceLatitude"></param>
        /// <param name="sourceLongitude"></param>
        /// <param name="destinationLatitude"></param>
        /// <param name="destinationLongitude"></param>
        /// <param name="isUnitsDisplayedInImperial"></param>
        /// <returns></returns>
        public static double GetDistance(double sourceLatitude, double sourceLongitude, double destinationLatitude, double destinationLongitude, bool isUnitsDisplayedInImperial)
        {
            var sourcePosition = new Position(sourceLatitude, sourceLongitude);
            var destinationPosition = new Position(destinationLatitude, destinationLongitude);

            // Miles is Geography.GetDistance's default unit, which is why only the metric branch
            // passes a unit.
            return isUnitsDisplayedInImperial ? Geography.GetDistance(sourcePosition, destinationPosition) //This Default unit of measurements is Miles, so no need to specifically mention here
                : Geography.GetDistance(sourcePosition, destinationPosition, DistanceUnit.Kilometer);
        }
    }
}
