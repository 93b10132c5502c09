/*
 * Clone copies only the latitude and longitude of a Position into a new LocationEntity, returned
 * typed as object.
 */
using System;
using SYNOLIO.Location.Geography;

namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    [Serializable()]
    public class LocationEntity : Location
    {
    }

    public static class PositionExtensions
    {
        public static object Clone(this Position position)
        {
            return new LocationEntity { Latitude = position.Latitude, Longitude = position.Longitude };
        }
    }
}
